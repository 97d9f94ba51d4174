/*
 * Themes a numeric up-down box. Under a non-Normal theme the constructor turns on user painting
 * and hides the built-in spin buttons; OnPaint then draws a replacement button strip with up and
 * down triangles, and the mouse overrides do the button work themselves. The hit tests and the
 * painting use the horizontal extent of Controls[0] and the vertical extent of Controls[1] as the
 * button area. _upControlStatus and _downControlStatus carry hover and press state from the mouse
 * handlers to OnPaint. With AutoSelectAll set, entering the control selects its whole text through
 * a deferred call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Melbeno.Theme;
using Melbeno.Theme.Drawing;

namespace Melbeno.Gui.Ctrl
{
    public class MelbenoNumericUpDown : NumericUpDown
    {
        /// <summary>
        /// Hover/press state of the upper and lower halves of the button strip. OnMouseMove keeps
        /// at most one of them non-Normal, and OnMouseLeave resets both.
        /// </summary>
        private ControlStatus _upControlStatus = ControlStatus.Normal;
        private ControlStatus _downControlStatus = ControlStatus.Normal;
        public MelbenoNumericUpDown()
        {
            // The theme is checked only at construction, so the styles and the hidden buttons stay
            // as set here even if the theme changes later; OnPaint checks the theme on every
            // paint.
            if (MelbenoThemeManager.CurrentTheme != MelbenoTheme.Normal)
            {
                SetStyle(ControlStyles.UserPaint, true);
                // Once the built-in buttons are hidden below, they no longer take mouse input over
                // their area, so this control's own OnMouseDown and OnMouseMove handle it.
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

                //Hide the original up/down buttons.
                Controls[0].Hide();
            }
        }

        /// <summary>
        /// The length is taken from the shown text when this is called, so decimal places and
        /// thousands separators are selected too.
        /// </summary>
        public void SelectAll()
        {
            // Wrapped in BeginInvoke so NumericUpDown's internal composite/child text arrives
            // after Focus() has fully completed on the new control before selecting all its text.
            BeginInvoke(new Action<int, int>((i, j) =>
            {
                Select(i, j);
            }), 0, Text.Length);
        }

        /// <summary>
        /// Returns the selection length of the first TextBox child found among Controls, or -1 if
        /// there is no TextBox child.
        /// </summary>
        public int SelectionLength()
        {
            int iLength = -1;

            foreach (Control c in Controls)
            {
                if (c is TextBox)
                {
                    iLength = ((TextBox)(c as TextBox)).SelectionLength;
                    break;
                }
            }

            return iLength;
        }

        #region Properties

        /// <summary>
        /// Gets or sets whether all text will be selected when the control gets the focus.
        /// </summary>
        [System.ComponentModel.Description("Allow select all when this control get focused."),
        System.ComponentModel.Category("Behavior"),
        System.ComponentModel.DefaultValue(false)]
        public bool AutoSelectAll { get; set; } = false;

        #endregion Properties

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            if (AutoSelectAll)
            {
                SelectAll();
            }
        }

        /// <summary>
        /// Controls[1] is recolored and enabled together with the control. Oscuro uses the Label
        /// theme colors, and every other theme, Normal included, uses the system window-text and
        /// gray-text colors. The base call comes last, after the child is updated and a repaint is
        /// requested.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            if (MelbenoThemeManager.CurrentTheme == MelbenoTheme.Oscuro)
            {
                Controls[1].ForeColor = Enabled ? ThemePaint.ForeColor.Label.Normal() : ThemePaint.ForeColor.Label.Disabled();
            }
            else
            {
                Controls[1].ForeColor = Enabled ? SystemColors.WindowText : SystemColors.GrayText;
            }
            Controls[1].Enabled = Enabled;
            this.Invalidate();
            base.OnEnabledChanged(e);
        }

        /// <summary>
        /// Leaving the control clears both halves so no button stays highlighted.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            _upControlStatus = ControlStatus.Normal;
            _downControlStatus = ControlStatus.Normal;
            base.Invalidate();
        }

        /// <summary>
        /// The vertical middle of the strip is a dead zone. With Controls[1].Top = 2 and Height =
        /// 20, the up half is y 2 to 11 and the down half is y 13 to 22 (20 / 2 is integer
        /// division), so a press at y = 12 changes nothing.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A disabled control ignores presses entirely, without a repaint.
            if (!Enabled)
                return;

            if (e.Button == MouseButtons.Left &&
                e.X >= Controls[0].Left && !(e.X > Controls[0].Left + Controls[0].Width))
            {
                if (e.Y >= Controls[1].Top && !(e.Y > Controls[1].Top + Controls[1].Height / 2 - 1))
                {
                    // The value moves by 1 and is then clamped to Minimum and Maximum: with
                    // Maximum 10 and Value 10, the 11 clamps back to 10.
                    _upControlStatus = ControlStatus.Press;
                    //increase number
                    Value = Math.Min(Maximum, Math.Max(Minimum, Value + 1));
                }
                else if (e.Y >= Controls[1].Top + Controls[1].Height / 2 + 1 && !(e.Y > Controls[1].Top + Controls[1].Height))
                {
                    _downControlStatus = ControlStatus.Press;
                    //down number
                    Value = Math.Min(Maximum, Math.Max(Minimum, Value - 1));
                }
            }
            base.Invalidate();
        }

        /// <summary>
        /// Uses the same horizontal and vertical bands as OnMouseDown. In the middle dead zone both
        /// states keep their previous values; outside the strip's width both reset to Normal.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.X >= Controls[0].Left && !(e.X > Controls[0].Left + Controls[0].Width))
            {
                if (e.Y >= Controls[1].Top && !(e.Y > Controls[1].Top + Controls[1].Height / 2 - 1))
                {
                    _upControlStatus = e.Button == MouseButtons.Left ? ControlStatus.Press : ControlStatus.Hover;
                    _downControlStatus = ControlStatus.Normal;
                }
                else if (e.Y >= Controls[1].Top + Controls[1].Height / 2 + 1 && !(e.Y > Controls[1].Top + Controls[1].Height))
                {
                    _downControlStatus = e.Button == MouseButtons.Left ? ControlStatus.Press : ControlStatus.Hover;
                    _upControlStatus = ControlStatus.Normal;
                }
            }
            else
            {
                _upControlStatus = ControlStatus.Normal;
                _downControlStatus = ControlStatus.Normal;
            }
            base.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (MelbenoThemeManager.CurrentTheme == MelbenoTheme.Normal)
            {
                base.OnPaint(e);
                return;
            }

            Graphics graphics = e.Graphics;

            graphics.Clear(ThemePaint.BackColor.ComboBox.EditRegion.Normal());
            graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // Both halves of the strip share one fill color: Hover on either half wins over Press,
            // and Press wins over Normal.
            Color colorRect = ThemePaint.BackColor.ComboBox.ControlRegion.Normal();
            if (_upControlStatus == ControlStatus.Hover || _downControlStatus == ControlStatus.Hover)
            {
                colorRect = ThemePaint.BackColor.ComboBox.ControlRegion.Hover();
            }
            else if (_upControlStatus == ControlStatus.Press || _downControlStatus == ControlStatus.Press)
            {
                colorRect = ThemePaint.BackColor.ComboBox.ControlRegion.Press();
            }
            // The split line drawn after this fill uses (Top + Height) / 2 + 1 with integer
            // division, so Top 2 and Height 20 put it at y = 12, the dead-zone row between the
            // halves.
            graphics.FillRectangle(new SolidBrush(colorRect), new RectangleF(Controls[0].Left, Controls[1].Top, Controls[0].Width, Controls[1].Height));

            //draw splite line
            graphics.DrawLine(new Pen(ThemePaint.BackColor.ComboBox.EditRegion.Normal()), Controls[0].Left, (Controls[1].Top + Controls[1].Height) / 2 + 1,
                Controls[0].Left + Controls[0].Width, (Controls[1].Top + Controls[1].Height) / 2 + 1);

            // 繪製上下兩個三角形
            Color colorUpArrow = Enabled ? ThemePaint.BackColor.ComboBox.Arrow.Normal() : ThemePaint.BackColor.ComboBox.Arrow.Disabled();
            Color colorDownArrow = Enabled ? ThemePaint.BackColor.ComboBox.Arrow.Normal() : ThemePaint.BackColor.ComboBox.Arrow.Disabled();
            // Arrow colors change with hover or press only while the control is enabled; a
            // disabled control keeps both arrows in the Disabled color.
            if (Enabled)
            {
                if (_upControlStatus == ControlStatus.Hover) colorUpArrow = ThemePaint.BackColor.ComboBox.Arrow.Hover();
                else if (_upControlStatus == ControlStatus.Press) colorUpArrow = ThemePaint.BackColor.ComboBox.Arrow.Press();

                if (_downControlStatus == ControlStatus.Hover) colorDownArrow = ThemePaint.BackColor.ComboBox.Arrow.Hover();
                else if (_downControlStatus == ControlStatus.Press) colorDownArrow = ThemePaint.BackColor.ComboBox.Arrow.Press();
            }

            //Up arrow
            PointF p1 = new PointF
            {
                X = Controls[0].Left + (float)Math.Ceiling((double)Controls[0].Width / 3) - 1,
                Y = Controls[1].Top + (float)Math.Ceiling((double)Controls[1].Height / 3) - 1,
            };
            // Up arrow for Controls[0] at Left L with Width 16, and Controls[1] at Top 2 with
            // Height 20: p1 = (L+5, 8), p2 = (L+11, 8), p3 = (L+8, 5), so the apex is on top.
            PointF p2 = new PointF
            {
                X = Controls[0].Left + (float)Math.Ceiling((double)Controls[0].Width * 2 / 3),
                Y = p1.Y,
            };
            PointF p3 = new PointF
            {
                X = Controls[0].Left + (float)Math.Ceiling((double)Controls[0].Width / 2),
                Y = Controls[1].Top + (float)Math.Ceiling((double)Controls[1].Height / 6) - 1,
            };
            PointF[] arrowUpPoints = { p1, p2, p3 };
            graphics.FillPolygon(new SolidBrush(colorUpArrow), arrowUpPoints);

            //Down arrow
            p1.Y = Controls[1].Top + (float)Math.Ceiling((double)Controls[1].Height * 2 / 3) - 1;
            // PointF is a struct, so the up-arrow array already holds copies and changing p1, p2
            // and p3 here does not alter it; only the Y values are replaced and the X values are
            // reused. With the same numbers the down arrow has its base at y 15 and its apex at y
            // 18.
            p2.Y = Controls[1].Top + (float)Math.Ceiling((double)Controls[1].Height * 2 / 3) - 1;
            p3.Y = Controls[1].Top + (float)Math.Ceiling((double)Controls[1].Height * 5 / 6) - 1;
            PointF[] arrowDownPoints = { p1, p2, p3 };
            graphics.FillPolygon(new SolidBrush(colorDownArrow), arrowDownPoints);
        }

        private void SelectRange(int i, int j) => Select(i, j);
    }
}
