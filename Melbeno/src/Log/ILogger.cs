/*
 * Logging calls at three levels; the Format pair take a format string and its arguments.
 */
namespace Melbeno.Log
{
    public interface ILogger
    {
        void Info(string message);

        void Warn(string message);

        void Error(string message);

        void InfoFormat(string format, params object[] args);

        void ErrorFormat(string format, params object[] args);
    }
}
