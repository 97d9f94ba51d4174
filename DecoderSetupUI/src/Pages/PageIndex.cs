namespace DecoderSetup.UI.Pages
{
    /// <summary>
    /// Enumerate value used as the key of dictionary which stores pages.
    /// </summary>
    public enum PageIndex
    {
        /// <summary>
        /// The decode page.
        /// </summary>
        DecodePage,
        /// <summary>
        /// The activate page.
        /// </summary>
        ActivatePage,
        /// <summary>
        /// The camera page.
        /// </summary>
        CameraPage
    }
}
