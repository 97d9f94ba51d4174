/*
 * A system-style tool strip renderer that draws no border around the strip.
 */
using System.Windows.Forms;

namespace Melbeno.Gui
{
    public class NoneWhiteLineToolStripRenderer : ToolStripSystemRenderer
    {
        public NoneWhiteLineToolStripRenderer() { }
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e){}
    }
}
