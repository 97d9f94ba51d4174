using System.Windows;
using Melbeno.Log;

namespace DecoderSetup.UI
{
    /// <summary>
    /// The program's start: opens the wizard's main window.
    /// </summary>
    public partial class App : Application
    {
        public static readonly ILogger Logger = LogService.GetLogger();
    }
}
