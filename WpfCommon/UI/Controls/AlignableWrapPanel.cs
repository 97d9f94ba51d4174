using System.Windows.Controls;

namespace Melbeno.WpfCommon.UI.Controls
{
    /// <summary>
    /// A panel that lays its children out in rows, wrapping to the next row when one is full.
    /// </summary>
    public class AlignableWrapPanel : WrapPanel
    {
    }
}
