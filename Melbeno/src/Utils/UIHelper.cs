/*
 * UI helpers for WinForms input checks, a record-mode colour mapping and tool strip item lookup by
 * name. ValidateNumericTextBox both checks a TextBox and rewrites its text when the check fails.
 * The two lookup methods share one pattern: an exact name lookup first, then a suffix match.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Melbeno.Utils
{
    public static class UIHelper
    {
        /// <summary>
        /// Codes below 32 are control keys such as backspace (8) and pass through unchanged.
        /// Printable codes pass only when they are the digits '0' to '9' (48 to 57); any other code
        /// is set to 0.
        /// </summary>
        public static void CheckNumKey(ref int keyAscii)
        {
            // Only accept numbers

            if ((keyAscii >= 32))
            {
                if (((keyAscii <= 57)) && ((keyAscii >= 48)))
                {
                    // OK
                }
                else
                {
                    keyAscii = 0;
                }
            }
        }

        /// <summary>
        /// Bits are tested in priority order, so a mode with both 8 and 2 set is red. Mode 0 is
        /// green, bit 8 or bit 4 gives red, bit 2 gives blue, and other values such as 1 give lime.
        /// </summary>
        public static System.Windows.Media.Color GetRecordModeColor(int nMode)
        {
            if (nMode == 0)
            {
                return System.Windows.Media.Colors.Green;
            }
            else if ((nMode & 8) == 8)
            {
                // red
                return System.Windows.Media.Colors.Red;
            }
            else if ((nMode & 4) == 4)
            {
                //red
                return System.Windows.Media.Colors.Red;
            }
            else if ((nMode & 2) == 2)
            {
                return System.Windows.Media.Colors.Blue;
            }
            else
            {
                return System.Windows.Media.Colors.Lime;
            }
        }

        /// <summary>
        /// A limit of 0 turns that bound off, so zero itself can't be enforced as a limit. Returns
        /// true only when the text parses in the current culture and lies within the active bounds;
        /// otherwise the text is replaced.
        /// </summary>
        public static bool ValidateNumericTextBox(
            System.Windows.Forms.TextBox txt,
            int nMin = 0,
            int nMax = 0,
            string sDefault = "",
            bool bDefaultToClosestLimit = false)
        {
            bool isNumeric = false;
            // Records the limit that was broken. It stays 0 when the text isn't a number, which
            // makes the reset fall back to sDefault.
            int outOfRangeDefaultRotation = 0;

            if (
                double.TryParse(
                txt.Text,
                NumberStyles.Number,
                CultureInfo.CurrentCulture.NumberFormat,
                out _))
            {
                isNumeric = true;

                if (!nMin.Equals(0))
                {
                    if (double.Parse(txt.Text, NumberStyles.Number, CultureInfo.CurrentCulture.NumberFormat) < nMin)
                    {
                        isNumeric = false;
                        outOfRangeDefaultRotation = nMin;
                    }
                }

                if (!nMax.Equals(0))
                {
                    if (double.Parse(txt.Text, NumberStyles.Number, CultureInfo.CurrentCulture.NumberFormat) > nMax)
                    {
                        isNumeric = false;
                        outOfRangeDefaultRotation = nMax;
                    }
                }
            }

            if (!isNumeric)
            {
                // Example with nMin 1 and nMax 10: "15" sets the limit to 10, so the box shows
                // "10" when bDefaultToClosestLimit is set and sDefault otherwise. For "abc" the
                // box always shows sDefault.
                if (bDefaultToClosestLimit
                    && !outOfRangeDefaultRotation.Equals(0)
                    && double.TryParse(
                    outOfRangeDefaultRotation.ToString(),
                    NumberStyles.Number,
                    CultureInfo.CurrentCulture.NumberFormat,
                    out _))
                {
                    txt.Text = outOfRangeDefaultRotation.ToString();
                }
                else
                {
                    txt.Text = sDefault;
                }
            }
            return isNumeric;
        }

        /// <summary>
        /// Returns null for a null button. When the exact key misses, any item whose name ends with
        /// key matches, and since the loop doesn't stop, the last match wins.
        /// </summary>
        public static ToolStripItem GetToolStripDropDownItem(ToolStripSplitButton tsButton, string key)
        {
            ToolStripItem item = null;
            if (tsButton is not null)
            {
                item = tsButton.DropDownItems[key];
                if (item is null)
                {
                    foreach (ToolStripItem it in tsButton.DropDownItems)
                    {
                        if (it.Name.EndsWith(key))
                        {
                            item = it;
                        }
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Same lookup as GetToolStripDropDownItem, applied to a tool strip's top-level items.
        /// </summary>
        public static ToolStripItem GetToolStripItem(ToolStrip tbr, string key)
        {
            ToolStripItem item = null;
            if (tbr is not null)
            {
                item = tbr.Items[key];
                if (item is null)
                {
                    foreach (ToolStripItem it in tbr.Items)
                    {
                        if (it.Name.EndsWith(key))
                        {
                            item = it;
                        }
                    }
                }
            }
            return item;
        }
    }
}
