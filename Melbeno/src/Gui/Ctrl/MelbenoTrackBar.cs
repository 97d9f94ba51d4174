/*
 * Track bar that, under an active theme, draws its own flat bar and thumb and maps mouse positions
 * straight to values. With no theme it paints as the stock control. Arrow keys start a 20 ms timer
 * that raises ValueChanged once, and value changes and input events trigger repaints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Melbeno.Theme;
using Melbeno.Theme.Drawing;

namespace Melbeno.Gui.Ctrl
{
    public class MelbenoTrackBar : TrackBar
    {
        /// <summary>
        /// One-shot timer. Arrow keys start it in OnKeyDown, and its first tick raises ValueChanged
        /// and stops it.
        /// </summary>
        readonly Timer _valueChangedTimer = null;
        public MelbenoTrackBar()
        {
            if (MelbenoThemeManager.CurrentTheme != MelbenoTheme.Unknown)
            {
                // UserPaint is needed for OnPaint to draw the control itself, and double buffering
                // keeps the frequent Invalidate calls from flickering.
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            }

            _valueChangedTimer = new Timer
            {
                Interval = 20
            };

            _valueChangedTimer.Tick += _valueChangedTimer_Tick;
        }

        private void _valueChangedTimer_Tick(object sender, EventArgs e)
        {
            // Stopping right after the raise makes the timer fire only once per Start.
            OnValueChanged(new EventArgs());
            _valueChangedTimer.Stop();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (MelbenoThemeManager.CurrentTheme == MelbenoTheme.Unknown)
            {
                base.OnPaint(e);
            }
            else
            {
                var g = e.Graphics;

                g.Clear(ThemePaint.BackColor.Form.Normal());

                var tickWidth = 6;
                // The thumb's left edge is scaled from Value and clamped so the 6-pixel thumb
                // stays inside the width. With width 200 and range 0..100, Value 50 gives 100,
                // while Value 100 gives 200, which is clamped to 194. Math.Max(1, …) avoids
                // dividing by zero when Minimum equals Maximum.
                var tickLeft = Math.Min(Math.Max(0, e.ClipRectangle.Width - tickWidth), (int)((double)e.ClipRectangle.Width * (Value - Minimum) / Math.Max(1, (Maximum - Minimum))));

                using var barBrush = new SolidBrush(Enabled ? ThemePaint.BorderColor.GroupBox.Normal() : ThemePaint.BackColor.GroupBox.Disabled());
                using var timeBrush = new SolidBrush(Enabled ? ThemePaint.SelectedColor.Normal() : ThemePaint.SelectedColor.Disabled());
                // The bar is a 4-pixel strip at y 6 to 9 across the full width. The thumb is 6
                // pixels wide and 16 tall.
                g.FillRectangle(barBrush, new Rectangle(0, 6, Width, 4));
                g.FillRectangle(timeBrush, new Rectangle(tickLeft, 0, tickWidth, 16));
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Key presses only trigger a repaint; base.OnKeyPress is not called.
            Invalidate();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Right) || (e.KeyCode == Keys.Down) || (e.KeyCode == Keys.Left))
            {
                _valueChangedTimer.Start();
            }

            Invalidate(false);
            Invalidate(true);

            base.OnKeyDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Only a left-button drag with X from 0 to Width sets the value, so X=Width gives
            // Maximum. With range 0..10 and width 200, X=50 gives Math.Round(2.5), which is 2
            // because Math.Round rounds halves to even.
            if ((e.Button == MouseButtons.Left) && (e.X > -1) && (e.X < Width + 1))
            {
                Value = Minimum + (int)Math.Round((double)(Maximum - Minimum) * e.X / Width);
                OnScroll(new EventArgs());
            }
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            Invalidate();

            base.OnMouseUp(e);
        }

        protected override void OnMouseHover(EventArgs e)
        {
            Invalidate();

            base.OnMouseHover(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Any mouse button pressed within the width jumps the value straight to the pointer
            // position. base.OnMouseDown is not called.
            if ((e.X > -1) && (e.X < Width + 1))
            {
                Value = Minimum + (int)Math.Round((double)(Maximum - Minimum) * e.X / Width);
                OnScroll(new EventArgs());
            }
            Invalidate();
        }

        protected override void OnValueChanged(EventArgs e)
        {
            // The control repaints before the base raises ValueChanged to subscribers.
            Invalidate(false);
            Invalidate(true);

            base.OnValueChanged(e);
        }

        protected override void OnScroll(EventArgs e)
        {
            base.OnScroll(e);
        }
    }
}
