/*
 * Shows a shared suggestion ListBox under whichever registered control the user is typing in.
 * SetSourceData attaches key and focus handlers once per control. Each KeyUp runs
 * UpdateAutoComplete, which filters that control's list by case-insensitive substring and then
 * positions and sizes the box. While the box is visible, the form's accept and cancel buttons are
 * cleared so Enter and Escape reach the list, and HideAutoComplete restores them. A mouse hook on
 * the current thread, installed in the constructor and removed by Dispose, tracks hover selection
 * and closes the box on outside clicks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Melbeno.PInvoke;

namespace Melbeno.Gui
{
    public class MelbenoAutoCompleter : IDisposable
    {
        private readonly Dictionary<Control, List<string>> sourceData = new Dictionary<Control, List<string>>();
        /// <summary>
        /// Text last seen per control, so that key releases that did not change the text skip
        /// refiltering.
        /// </summary>
        private readonly Dictionary<Control, string> lastControlValues = new Dictionary<Control, string>();
        private readonly Form form;
        /// <summary>
        /// These buttons are captured at construction. HideAutoComplete writes them back, replacing
        /// any buttons assigned to the form later.
        /// </summary>
        private readonly IButtonControl formAcceptButton;
        private readonly IButtonControl formCancelButton;
        private readonly ListBox suggestionsBox;
        private Control currentControl = null;
        private IntPtr mouseHook = IntPtr.Zero;
        /// <summary>
        /// The delegate is held in a field so the garbage collector cannot collect it while the
        /// native hook still calls it.
        /// </summary>
        private readonly Win32.HookProc mouseProcDelegate;
        private bool disposedValue;
        /// <summary>
        /// This is true only around a hover-driven selection, so that SelectedIndexChanged does not
        /// copy the hovered item into the control.
        /// </summary>
        private bool indexChangedByHover = false;

        public MelbenoAutoCompleter(Form form)
        {
            this.form = form;
            formAcceptButton = form.AcceptButton;
            formCancelButton = form.CancelButton;
            suggestionsBox = new ListBox { Visible = false, TabStop = false, IntegralHeight = false };
            suggestionsBox.Click += ListBox_Click;
            suggestionsBox.KeyUp += ListBox_KeyUp;
            suggestionsBox.Leave += ListBox_Leave;
            suggestionsBox.SelectedIndexChanged += ListBox_SelectedIndexChanged;
            form.Controls.Add(suggestionsBox);
            mouseProcDelegate = MouseProc;
            // A WH_MOUSE hook with no module handle, scoped to this thread, sees only mouse
            // messages for this UI thread's windows.
            mouseHook = Win32.SetWindowsHookEx(Win32.HookType.WH_MOUSE, mouseProcDelegate, IntPtr.Zero, Win32.GetCurrentThreadId());
        }

        public void SetSourceData(Control control, List<string> data)
        {
            if (control == null || data == null)
            {
                return;
            }
            // Handlers are attached only on the first registration. A repeat call just replaces
            // the stored list, which is kept by reference, so later edits to that list change the
            // suggestions.
            if (!sourceData.ContainsKey(control))
            {
                // Seeding an empty value lets UpdateAutoComplete index lastControlValues without a
                // missing-key exception.
                lastControlValues[control] = "";
                control.KeyDown += Control_KeyDown;
                control.KeyUp += Control_KeyUp;
                control.Leave += Control_Leave;
            }
            sourceData[control] = data;
        }

        private void UpdateAutoComplete(Control control)
        {
            // Records which control the shared list belongs to. Show, hide, click and selection
            // handlers all write back through currentControl.
            currentControl = control;

            // Keys such as arrows or Shift raise KeyUp without editing, so an unchanged text
            // returns here before any work is done.
            if (lastControlValues[currentControl] == currentControl.Text)
            {
                return;
            }
            else
            {
                lastControlValues[currentControl] = currentControl.Text;
            }

            if (string.IsNullOrEmpty(currentControl.Text))
            {
                HideAutoComplete();
                return;
            }

            suggestionsBox.Items.Clear();

            string searchText = currentControl.Text.ToLower();
            foreach (var item in sourceData[control])
            {
                var lowerCaseItem = item.ToLower();
                // Example: typing "ap" with the source Apple, Grape, ap lists Apple and Grape,
                // which both contain "ap", and drops "ap" because it equals the typed text.
                if (lowerCaseItem.Contains(searchText) && lowerCaseItem != searchText)
                {
                    suggestionsBox.Items.Add(item);
                }
            }

            if (suggestionsBox.Items.Count > 0)
            {
                ShowAutoComplete();
            }
            else
            {
                HideAutoComplete();
            }
        }

        private void ShowAutoComplete()
        {
            // Set the position of the ListBox directly below the control
            var location = form.PointToClient(currentControl.Parent.PointToScreen(currentControl.Location));
            // Location is relative to the parent, so the line above converts through screen
            // coordinates into form-client coordinates. Adding Height puts the list's top edge at
            // the control's bottom edge.
            location.Y += currentControl.Height;
            suggestionsBox.Location = location;

            // Calculate the width that the ListBox should expand to
            float width = 0;
            using (var g = suggestionsBox.CreateGraphics())
            {
                foreach (var item in suggestionsBox.Items)
                {
                    width = Math.Max(width, g.MeasureString(item.ToString(), suggestionsBox.Font).Width);
                }
            }
            // Adds room for the vertical scrollbar so the widest item is not clipped when the list
            // scrolls.
            width += SystemInformation.VerticalScrollBarWidth;
            var maxWidth = Math.Max(0, form.ClientSize.Width - suggestionsBox.Left - form.Padding.Horizontal);
            // Example: for a control 120 wide, a widest item of 80 plus a 17-pixel scrollbar gives
            // 120. A widest item of 300 with a maxWidth of 250 gives 250. The control's width
            // always wins, even beyond maxWidth.
            suggestionsBox.Width = Math.Max(currentControl.Width, Math.Min(maxWidth, (int)width));

            // Set the height that the ListBox should expand to
            var maxHeight = Math.Max(0, form.ClientSize.Height - suggestionsBox.Top - form.Padding.Vertical);
            // PreferredHeight fits every item. Capping it at the space left to the form's bottom
            // makes long lists scroll, and IntegralHeight being false allows a partial last row.
            suggestionsBox.Height = Math.Min(maxHeight, suggestionsBox.PreferredHeight);

            suggestionsBox.Visible = true;
            form.AcceptButton = null;
            form.CancelButton = null;
            // Brings the list in front of sibling controls that it overlaps.
            suggestionsBox.BringToFront();
        }

        private void HideAutoComplete()
        {
            suggestionsBox.Visible = false;
            form.AcceptButton = formAcceptButton;
            form.CancelButton = formCancelButton;
        }

        #region ListBox event handlers

        private void ListBox_Click(object sender, EventArgs e)
        {
            // Hovering already selected the clicked item without copying it; the click copies it.
            ListBox_SelectedIndexChanged(sender, e);
            HideAutoComplete();
            currentControl.Focus();
        }

        private void ListBox_KeyUp(object sender, KeyEventArgs e)
        {
            // The Enter or Escape key-up only closes the list. The selected text was already
            // copied by SelectedIndexChanged while the user moved through the list.
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                HideAutoComplete();
                currentControl.Focus();
            }
        }

        private void ListBox_Leave(object sender, EventArgs e)
        {
            HideAutoComplete();
        }

        #endregion

        #region Control Event handlers

        private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keyboard movement copies each newly selected item into the control. Recording it in
            // lastControlValues stops the next KeyUp from treating it as new typing and
            // refiltering.
            if (suggestionsBox.SelectedIndex >= 0 && !indexChangedByHover)
            {
                string selectedValue = (string)suggestionsBox.SelectedItem;
                currentControl.Text = selectedValue;
                lastControlValues[currentControl] = selectedValue;
            }
        }

        private void Control_Leave(object sender, EventArgs e)
        {
            // Pressing Down moves focus into the list and fires Leave here, so the list stays open
            // when it is the new active control.
            if (form.ActiveControl != suggestionsBox)
            {
                HideAutoComplete();
            }
        }

        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Down || e.KeyCode == Keys.Right) && suggestionsBox.Visible)
            {
                // Marking the key handled keeps Down or Right from moving the caret. Selecting
                // index 0 copies the first suggestion into the control.
                e.Handled = true;
                suggestionsBox.Focus();
                suggestionsBox.SelectedIndex = 0;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                HideAutoComplete();
            }
        }

        private void Control_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Tab)
            {
                UpdateAutoComplete((Control)sender);
            }
        }
        #endregion

        #region Mouse hook procedure
        private IntPtr MouseProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            try
            {
                // A negative nCode must go straight to the next hook, and nothing is done while
                // the list is hidden.
                if (nCode >= 0 && suggestionsBox.Visible)
                {
                    int msg = wParam.ToInt32();
                    // ClientRectangle excludes the scrollbar, so a pointer over the scrollbar
                    // counts as outside and reaches the click branch below.
                    Rectangle screenRect = suggestionsBox.ClientRectangle;
                    Point lpMousePos = suggestionsBox.PointToClient(Cursor.Position);
                    bool mouseOverlistBox = screenRect.Contains(lpMousePos);
                    if (mouseOverlistBox)
                    {
                        // Focusing on hover lets wheel messages scroll the list.
                        suggestionsBox.Focus();
                        if (msg == (int)Win32.WM.WM_MOUSEWHEEL)
                        {
                            suggestionsBox.SelectedIndex = -1;
                        }
                        else
                        {
                            indexChangedByHover = true;
                            // The setter raises SelectedIndexChanged synchronously, inside the
                            // flag. Below the last item IndexFromPoint returns ListBox.NoMatches,
                            // which clears the selection.
                            suggestionsBox.SelectedIndex = suggestionsBox.IndexFromPoint(lpMousePos);
                            indexChangedByHover = false;
                        }
                    }
                    else if (msg == (int)Win32.WM.WM_LBUTTONDOWN)
                    {
                        // Get around issue where scrollbar hasn't factored into
                        // client area above for comparison
                        screenRect.Width += SystemInformation.VerticalScrollBarWidth;
                        if (!screenRect.Contains(lpMousePos))
                        {
                            // A left press outside both the list and its scrollbar closes the
                            // list.
                            HideAutoComplete();
                        }
                    }
                }
            }
            catch(Exception)
            {
                //ignore
            }
            // This runs even after a swallowed exception, so other hooks in the chain always get
            // the message.
            return Win32.CallNextHookEx(mouseHook, nCode, wParam, lParam);
        }
        #endregion

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Zeroing the handle after unhooking ensures the hook is removed only once.
                    if (mouseHook != IntPtr.Zero)
                    {
                        Win32.UnhookWindowsHookEx(mouseHook);
                        mouseHook = IntPtr.Zero;
                    }
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
