/*
 * Text box with two switches: AutoSelectAll selects all text when the box is entered, and
 * AcceptOnlyNumber limits key presses to characters NoneExceptionConvert.IsNumeric accepts, a
 * single decimal point and backspace.
 */
using System;
using System.Windows.Forms;
using Melbeno.Utils;

namespace Melbeno.Gui.Ctrl
{
    public class MelbenoTextBox : TextBox
    {
        private bool bAutoSelectAll;
        private bool bAcceptOnlyNumber;

        public void SelectAll()
        {
            // When called from another thread, the selection is posted to the UI thread with
            // BeginInvoke instead of running directly.
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action(base.SelectAll));
            }
            else
            {
                base.SelectAll();
            }
        }

        //使用者進入控件時，觸發TextBox.Enter事件
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            if (AutoSelectAll)
            {
                SelectAll();
            }
        }

        #region Properties

        /// <summary>
        /// 選取原來的文字
        /// </summary>
        public bool AutoSelectAll
        {
            get
            {
                return bAutoSelectAll;
            }
            set
            {
                bAutoSelectAll = value;
            }
        }

        /// <summary>
        /// 僅允許輸入數字
        /// </summary>
        public bool AcceptOnlyNumber
        {
            get
            {
                return bAcceptOnlyNumber;
            }
            set
            {
                bAcceptOnlyNumber = value;
            }
        }

        #endregion Properties

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            // Enter is marked handled, and other rejected keys are replaced with character 0 so
            // nothing is inserted. A '.' is rejected whenever Text already holds one, even if that
            // one is inside the selection being typed over.
            if (AcceptOnlyNumber)
            {
                if (e.KeyChar == '\r')
                {
                    e.Handled = true;
                    return;
                }
                else if (e.KeyChar == '.' && Text.Contains("."))
                {
                    e.KeyChar = (char)0;
                    return;
                }
                else if (NoneExceptionConvert.IsNumeric(e.KeyChar.ToString()) == false && e.KeyChar != '.' && e.KeyChar != 8)
                {
                    //去掉不是數字且不是小數點的鍵值
                    e.KeyChar = (char)0;
                    return;
                }
            }
        }
    }
}
