/*
 * Win32 values for WM_MOUSEACTIVATE and its four return codes, which MelbenoToolStrip imports with
 * using static for its WndProc.
 */
namespace Melbeno.Gui.Ctrl
{
    public sealed class NativeConstants
    {
        /// <summary>
        /// Private constructor, so the class is only a holder for constants.
        /// </summary>
        private NativeConstants() { }

        #region WindowMessages

        internal const uint WM_MOUSEACTIVATE = 0x0021;

        #endregion

        #region MouseActivateReturn

        internal const uint MA_ACTIVATE = 1;
        internal const uint MA_ACTIVATEANDEAT = 2;
        internal const uint MA_NOACTIVATE = 3;
        internal const uint MA_NOACTIVATEANDEAT = 4;

        #endregion
    }
}
