/*
 * Keeps a process-wide right-to-left flag in RightToLeftConverter, seeded from the current UI
 * culture before first use. Containers are passed to the converter's recursive conversion.
 */
namespace Melbeno.Gui
{
    public static class RightToLeftProvider
    {
        static RightToLeftProvider()
        {
            RightToLeftConverter.IsRightToLeft =
                System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
        }

        public static bool IsRightToLeft
        {
            get
            {
                return RightToLeftConverter.IsRightToLeft;
            }
            set
            {
                RightToLeftConverter.IsRightToLeft = value;
            }
        }

        public static void FixRTLLayout(System.Windows.Forms.Control container)
        {
            RightToLeftConverter.ConvertRecursive(container);
        }
    }
}
