using System;
using Melbeno.DecoderSetup.Core;
using Melbeno.Log;
using MELBENODecoderSetupUtility;

namespace DecoderSetup.UI
{
    /// <summary>
    /// What the pages share: the main window, the decoder accesser and the device manager.
    /// </summary>
    public static class DecoderSetupContext
    {
        private static readonly ILogger Logger = LogService.GetLogger();

        public static MainWindow MainWin { get; set; }

        public static DecoderAccesser Decoder => DecoderAccesser.GetInstance();

        public static DeviceManager DevManager => DeviceManager.GetInstance();

        /// <summary>
        /// Stops every finder; the recorder finder is disposed, which frees UDP 4112. Runs more
        /// than once on close and never throws.
        /// </summary>
        public static void StopDetect()
        {
            try
            {
                DevManager.DevDetector?.StopDetect();
                DevManager.MelbenoDvrDetector.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error("StopDetect " + ex.Message);
            }
        }

        /// <summary>
        /// Drops the decoder session and the finders. Runs more than once on close and never throws.
        /// </summary>
        public static void ReleaseResource()
        {
            try
            {
                Decoder.ReleaseResource();
                DevManager.ReleaseResource();
            }
            catch (Exception ex)
            {
                Logger.Error("ReleaseResource " + ex.Message);
            }
        }
    }
}
