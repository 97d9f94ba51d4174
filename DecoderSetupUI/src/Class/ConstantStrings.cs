namespace DecoderSetup.UI.Class
{
    /// <summary>
    /// User-facing message text; changing a value changes what appears in dialogs.
    /// </summary>
    public class ConstantStrings
    {
        #region Error messages

        /// <summary>
        /// This is the error message used when a user enters incorrect username and password
        /// when connecting the DVR.
        /// </summary>
        public const string LoginDvrFailedMessage = "Logon Failure. The user name or password is incorrect. Please check your login settings.";

        public const string NetworkErrorFailedMessage = "Failed to connect to the device. The device is off-line, or connection timeout caused by network.";

        public const string LoginFailedTitle = "Logon Failure";

        public const string InvalidIpAddressMessage = "Please input a valid IP Address and try again.";

        /// <summary>
        /// Display name of the device service, kept with the messages.
        /// </summary>
        public const string DeviceServiceName = "MELBENO Device Service";

        #endregion Error messages
    }
}
