namespace DecoderSetup.UI
{
    /// <summary>
    /// Interface of UpdatePage class to reset the Page when we switch the page.
    /// </summary>
    public interface IPageFunction
    {
        /// <summary>
        /// Verify returns a pass or fail result for the page.
        /// </summary>
        bool Verify();
        string GetTitleLabel();
        /// <summary>
        /// Restores the page to its initial state.
        /// </summary>
        void Reset();
    }

    /// <summary>
    /// Denote layout mode.
    /// </summary>
    public enum LayoutMode
    {
        /// <summary>
        /// Initialized value of this LayoutMode.
        /// </summary>
        Unselected = 0,
        /// <summary>
        /// Denote a single-view layout.
        /// </summary>
        Layout1 = 1,
        /// <summary>
        /// Denote a 1-plus-1 dual-view layout.
        /// </summary>
        Layout2 = 2,
        /// <summary>
        /// Denote a quad-view layout.
        /// </summary>
        Layout4 = 4,
        /// <summary>
        /// Denote a 6-view layout.
        /// </summary>
        Layout6 = 6,
        /// <summary>
        /// Denote a 1-plus-7/8 view layout with primary cell on the top-left corner.
        /// </summary>
        Layout8Withprimary = 8,
        /// <summary>
        /// Denote a 1-plus-8/9 view layout with primary cell on the top-left corner.
        /// </summary>
        Layout9WithPrimary = 9,
        /// <summary>
        /// Denote a 10-camera layout without primary cell.
        /// </summary>
        Layout10 = 10,
        /// <summary>
        /// Denote a 12-camera layout without primary cell.
        /// </summary>
        Layout12 = 12,
        /// <summary>
        /// Denote a 13-camera layout with primary cell on the position 3.
        /// </summary>
        Layout13 = 13,
        /// <summary>
        /// Denote a 16-view layout.
        /// </summary>
        Layout16 = 16
    }

    /// <summary>
    /// Values are cell counts, the same numbers LayoutMode uses where names overlap; there is no 2
    /// or 12 here. Keep the numbers unchanged, because layout values are stored as their numeric
    /// value.
    /// </summary>
    public enum LayoutModeDorlezo
    {
        /// <summary>
        /// Initialized value of this LayoutMode.
        /// </summary>
        Unselected = 0,
        /// <summary>
        /// Denote a single-cell layout.
        /// </summary>
        Layout1 = 1,
        /// <summary>
        /// Denote a 4-camera layout.
        /// </summary>
        Layout4 = 4,
        /// <summary>
        /// Denote a 6-camera layout.
        /// </summary>
        Layout6 = 6,
        /// <summary>
        /// Denote a 1-plus-7 layout without primary cell.
        /// </summary>
        Layout8 = 8,
        /// <summary>
        /// Denote a 1-plus-8 layout without primary cell.
        /// </summary>
        Layout9 = 9,
        /// <summary>
        /// Denote a 1-plus-9 layout without primary cell.
        /// </summary>
        Layout10 = 10,
        /// <summary>
        /// Denote a 1-plus-12 layout without primary cell.
        /// </summary>
        Layout13 = 13,
        /// <summary>
        /// Denote a 16-view layout.
        /// </summary>
        Layout16 = 16
    }
}
