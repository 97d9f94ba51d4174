/*
 * Wraps a MelbenoComboBox so it can sit in a tool strip. Each property reads or writes the hosted
 * combo box directly, so the host keeps no list state of its own.
 */
using System.Windows.Forms;

namespace Melbeno.Gui.Ctrl
{
    /// <summary>
    /// Hosts a MelbenoComboBox in a tool strip and forwards the common list members to it.
    /// </summary>
    public class MelbenoToolStripComboBox : ToolStripControlHost
    {
        /// <summary>
        /// The hosted control is created here and handed to ToolStripControlHost, which exposes it
        /// through Control.
        /// </summary>
        public MelbenoToolStripComboBox() : base(new MelbenoComboBox())
        {
        }

        public MelbenoComboBox MelbenoComboBoxControl
        {
            // The `as` cast yields null only if Control is not a MelbenoComboBox; the constructor
            // always supplies one.
            get { return Control as MelbenoComboBox; }
        }

        public ComboBox.ObjectCollection Items
        {
            get { return MelbenoComboBoxControl.Items; }
        }

        public object SelectedItem
        {
            get { return MelbenoComboBoxControl.SelectedItem; }
            set { MelbenoComboBoxControl.SelectedItem = value; }
        }

        public int SelectedIndex
        {
            get { return MelbenoComboBoxControl.SelectedIndex; }
            set { MelbenoComboBoxControl.SelectedIndex = value; }
        }

        public ComboBoxStyle DropDownStyle
        {
            get { return MelbenoComboBoxControl.DropDownStyle; }
            set { MelbenoComboBoxControl.DropDownStyle = value; }
        }
    }
}
