using System;
using System.Threading;
using System.Windows.Forms;

namespace Melbeno.Utils
{
  public sealed class MessageBoxCrossUiThreadSafe
  {
    /// <summary>
    /// Shows the box on the UI thread through uiSyncContext and blocks until it is closed; with a
    /// null context it shows on the calling thread.
    /// </summary>
    public static DialogResult Show(
        SynchronizationContext uiSyncContext,
        IWin32Window owner,
        string text,
        string caption,
        MessageBoxButtons buttons,
        MessageBoxIcon icon)
    {
      // Send is synchronous, so retval is already set when it is returned.
      var retval = DialogResult.None;

      Action executor = () =>
      {
        // This code will be executed in the correct thread causing the activation of modality.
        retval = MessageBox.Show(owner, text, caption, buttons, icon);
      };

      if (uiSyncContext != null)
      {
        // Transfers the processing to the UI thread of the controlling object/form, and waits for the process end.
        uiSyncContext.Send(_ => executor(), null);
      }
      else
      {
        // Easier but unsafe.
        executor();
      }

      return retval;
    }
  }
}
