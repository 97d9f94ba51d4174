/*
 * Gives each class its own logger, named after the caller's type, and every logger writes to one
 * shared file in the program's base directory. All writes go through Write, which builds a
 * timestamped line and appends it under a single lock so lines from different threads do not
 * interleave. Failures of the stack walk, the file write or a bad format string are swallowed, not
 * thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace Melbeno.Log
{
    /// <summary>
    /// Hands out loggers that append "time level class message" lines to one log file beside the
    /// executable. Loggers are built in static field initialisers, so nothing here throws.
    /// </summary>
    public static class LogService
    {
        private static readonly object FileLock = new object();

        public static string LogFilePath { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DecoderSetup.log");

        /// <summary>
        /// NoInlining keeps this method in its own stack frame, so frame 1 is its caller. In a
        /// static field initialiser that caller is the type's static constructor, whose
        /// DeclaringType is the class itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILogger GetLogger()
        {
            Type caller = null;
            try
            {
                caller = new StackFrame(1, false).GetMethod()?.DeclaringType;
            }
            catch
            {
            }
            return GetLogger(caller);
        }

        public static ILogger GetLogger(Type type)
        {
            // A null type gives the name "Unknown".
            return new FileLogger(type?.FullName ?? "Unknown");
        }

        internal static void Write(string level, string className, string message)
        {
            try
            {
                // The timestamp is local time, with milliseconds.
                string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {className} {message}{Environment.NewLine}";
                lock (FileLock)
                {
                    File.AppendAllText(LogFilePath, line);
                }
            }
            catch
            {
            }
        }

        private class FileLogger : ILogger
        {
            private readonly string _className;

            public FileLogger(string className)
            {
                _className = className;
            }

            public void Info(string message) => Write("INFO", _className, message);

            public void Warn(string message) => Write("WARN", _className, message);

            public void Error(string message) => Write("ERROR", _className, message);

            public void InfoFormat(string format, params object[] args) => Info(Format(format, args));

            public void ErrorFormat(string format, params object[] args) => Error(Format(format, args));

            private static string Format(string format, object[] args)
            {
                try
                {
                    return string.Format(format, args);
                }
                catch (FormatException)
                {
                    // A format string that does not fit its arguments is logged as it stands.
                    return format;
                }
            }
        }
    }
}
