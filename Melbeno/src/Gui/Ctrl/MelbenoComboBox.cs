/*
 * Themes a combo box. When the current theme is not Normal, it switches to user and owner drawing,
 * paints its own field, border and drop-down arrow strip, and draws the list items itself; under
 * the Normal theme each paint path falls back to the base control. Theme colors are applied once,
 * after the first window handle exists, by work queued from the HandleCreated handler. The mouse
 * overrides keep a hover/press state in _controlStatus and invalidate, and OnPaint reads that
 * state to color the arrow strip and arrow. Enabling or disabling swaps the fore and back colors
 * between the ComboBox Normal and Disabled theme colors.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Melbeno.Theme;
using Melbeno.Theme.Drawing;

namespace Melbeno.Gui.Ctrl
{
    public class MelbenoComboBox : ComboBox
    {
        /// <summary>
        /// Pointer state for the arrow strip. The mouse overrides set it and only OnPaint reads it,
        /// using the Hover or Press color when set and otherwise the color chosen by Enabled.
        /// </summary>
        ControlStatus _controlStatus = ControlStatus.Normal;
        /// <summary>
        /// Set once InitializeTheme has queued its work, so later HandleCreated events (a window
        /// handle can be created more than once) do not queue that work again.
        /// </summary>
        private bool _themeInitialized = false;

        public MelbenoComboBox()
        {
            // Both handlers are wired here, before any handle exists; OnEnabledChanged ignores
            // changes until a handle has been created.
            EnabledChanged += OnEnabledChanged;
            HandleCreated += OnHandleCreated;
        }

        private void OnHandleCreated(object sender, EventArgs e)
        {
            // Exceptions from InitializeTheme are swallowed, so a failure leaves the control with
            // its default look instead of failing handle creation.
            try
            {
                InitializeTheme();
            }
            catch (Exception)
            {
                // Ignore initialization exceptions
            }
        }

        private void InitializeTheme()
        {
            if (_themeInitialized) return;

            // The theme is read when the handle is created. Under a non-Normal theme the control
            // turns on user painting and owner-drawn items so OnPaint and OnDrawItem take over;
            // otherwise it keeps standard drawing with the ComboBox Normal colors.
            if (MelbenoThemeManager.CurrentTheme != MelbenoTheme.Normal)
            {
                // BeginInvoke runs the style and property changes on the UI thread after the
                // HandleCreated handler has returned, not while the handle is still being set up.
                BeginInvoke(new Action(() =>
                {
                    try
                    {
                        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
                        BackColor = ThemePaint.BackColor.ComboBox.EditRegion.Normal();
                        ForeColor = ThemePaint.ForeColor.ComboBox.Normal();
                        FlatStyle = FlatStyle.Flat;
                        // OwnerDrawFixed makes the control raise OnDrawItem for each list item,
                        // which is where the themed item drawing happens.
                        DrawMode = DrawMode.OwnerDrawFixed; // Add owner draw for theme
                    }
                    catch (Exception)
                    {
                        // Ignore theme initialization exceptions
                    }
                }));
            }
            else
            {
                BeginInvoke(new Action(() =>
                {
                    try
                    {
                        BackColor = ThemePaint.BackColor.ComboBox.Normal();
                        ForeColor = ThemePaint.ForeColor.ComboBox.Normal();
                        FlatStyle = FlatStyle.Standard;
                        DrawMode = DrawMode.Normal;
                    }
                    catch (Exception)
                    {
                        // Ignore theme initialization exceptions
                    }
                }));
            }

            // The flag is set as soon as the work is queued, before the queued delegate has run.
            _themeInitialized = true;
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            // Before a handle exists the colors are left alone; InitializeTheme sets them when the
            // handle is created.
            if (!IsHandleCreated) return;

            // The same ComboBox Normal and Disabled colors are used under every theme.
            if (Enabled)
            {
                BackColor = ThemePaint.BackColor.ComboBox.Normal();
                ForeColor = ThemePaint.ForeColor.ComboBox.Normal();
            }
            else
            {
                BackColor = ThemePaint.BackColor.ComboBox.Disabled();
                ForeColor = ThemePaint.ForeColor.ComboBox.Disabled();
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
        }

        /// <summary>
        /// Sealed overrides that pass straight to the base property, so derived classes cannot
        /// override them.
        /// </summary>
        public sealed override Color ForeColor
        {
            get => base.ForeColor;
            set { base.ForeColor = value; }
        }

        public sealed override Color BackColor
        {
            get => base.BackColor;
            set { base.BackColor = value; }
        }

        /// <summary>
        /// A disabled control gets Disable. A move inside the client bounds with no button held
        /// gives Hover, and a move outside or with any button held gives Normal. Bounds are
        /// inclusive at both ends, so with a 120-pixel width X = 120 still counts as inside.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!Enabled)
                _controlStatus = ControlStatus.Disable;
            else
                if (e.Button == MouseButtons.None && e.X >= ClientRectangle.X && e.X <= ClientRectangle.X + ClientRectangle.Width && e.Y >= ClientRectangle.Y && e.Y <= ClientRectangle.Y + ClientRectangle.Height)
            {
                _controlStatus = e.Button == MouseButtons.Left ? ControlStatus.Press : ControlStatus.Hover;
            }
            else
            {
                _controlStatus = ControlStatus.Normal;
            }
            // Every move repaints so OnPaint can recolor the arrow strip.
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving always drops back to Normal, or to Disable when the control is disabled.
            _controlStatus = Enabled ? ControlStatus.Normal : ControlStatus.Disable;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A left press inside the inclusive client bounds gives Press; any other button or
            // position resets the state to Normal.
            if (e.Button == MouseButtons.Left && e.X >= ClientRectangle.X && e.X <= ClientRectangle.X + ClientRectangle.Width && e.Y >= ClientRectangle.Y && e.Y <= ClientRectangle.Y + ClientRectangle.Height)
            {
                _controlStatus = ControlStatus.Press;
            }
            else
            {
                _controlStatus = ControlStatus.Normal;
            }
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Releasing the left button inside the bounds returns to Hover, since the pointer is
            // still over the control; otherwise the state is Normal.
            if (e.Button == MouseButtons.Left && e.X >= ClientRectangle.X && e.X <= ClientRectangle.X + ClientRectangle.Width && e.Y >= ClientRectangle.Y && e.Y <= ClientRectangle.Y + ClientRectangle.Height)
            {
                _controlStatus = ControlStatus.Hover;
            }
            else
            {
                _controlStatus = ControlStatus.Normal;
            }
            Invalidate();
        }

        /// <summary>
        /// Called for each list item only when DrawMode is owner drawn, which InitializeTheme sets
        /// under non-Normal themes.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (MelbenoThemeManager.CurrentTheme == MelbenoTheme.Normal)
            {
                base.OnDrawItem(e);
                return;
            }

            Graphics graphics = e.Graphics;
            graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            try
            {
                // Selected items get the theme's selection color. Other items use the edit-region
                // back color, the same color InitializeTheme gives the control.
                using (SolidBrush backBrush = new SolidBrush((e.State & DrawItemState.Selected) == DrawItemState.Selected ?
                        ThemePaint.SelectedColor.Normal() : ThemePaint.BackColor.ComboBox.EditRegion.Normal()))
                {
                    using (SolidBrush foreBrush = new SolidBrush(ThemePaint.ForeColor.ComboBox.Normal()))
                    {
                        // drawFont takes only the name and size of Font, so the style of Font is
                        // not carried over.
                        using (Font drawFont = new Font(Font.Name, Font.Size))
                        {
                            // The background is filled before the item text is looked up. If
                            // Items[e.Index] throws (e.Index is -1 when there is no item), the
                            // rectangle is still filled and the empty catch ends the call.
                            graphics.FillRectangle(backBrush, e.Bounds);
                            graphics.DrawString(GetItemText(Items[e.Index]), drawFont,
                                foreBrush, e.Bounds, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center });
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Under a non-Normal theme the whole control is painted here in order: background, text,
        /// border, then a 16-pixel arrow strip on the right with a filled down-pointing triangle.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (MelbenoThemeManager.CurrentTheme == MelbenoTheme.Normal)
            {
                base.OnPaint(e);
                return;
            }

            Graphics graphics = e.Graphics;
            graphics.Clear(ThemePaint.BackColor.ComboBox.Normal());
            // The rectangle is one pixel narrower and shorter than the control because
            // DrawRectangle draws a border one pixel wider and taller than the rectangle it is
            // given. A 120 by 24 control gets a border from (0,0) to (119,23).
            Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
            graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            // The field back color, border and text use the GroupBox theme colors, each chosen by
            // Enabled.
            using (SolidBrush backBrush = new SolidBrush(Enabled ?
                    ThemePaint.BackColor.GroupBox.Normal() : ThemePaint.BackColor.GroupBox.Disabled()))
            {
                using (Pen borderPen = new Pen(Enabled ?
                    ThemePaint.BorderColor.GroupBox.Normal() : ThemePaint.BorderColor.GroupBox.Disabled()))
                {
                    using (SolidBrush foreBrush = new SolidBrush(Enabled ?
                    ThemePaint.ForeColor.GroupBox.Normal() : ThemePaint.ForeColor.GroupBox.Disabled()))
                    {
                        using (Font drawFont = ThemePaint.NewFont.Normal(Font.Size, false, false))
                        {
                            graphics.FillRectangle(backBrush, rect);

                            graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                            // The text box starts at x = 1, is as wide as the measured text plus
                            // one pixel, and is centered vertically over the full height.
                            graphics.DrawString(Text, drawFont,
                                foreBrush, new Rectangle(1, 0, (int)(graphics.MeasureString(Text, drawFont).Width + 1), Height - 1), new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center });

                            // The border is drawn after the fill and the text so it stays on top
                            // of them.
                            graphics.DrawRectangle(borderPen, rect);

                            // The strip sits inside the border. For a 120 by 24 control it covers
                            // x 103 to 118 and y 1 to 22, leaving the border column at x 119 and
                            // the rows at y 0 and 23 untouched.
                            Rectangle rect2 = new Rectangle(Width - 17, 1, 16, Height - 2);
                            // Hover and Press override the Enabled-based color; Normal and Disable
                            // keep it.
                            var colorRect2 = Enabled ? ThemePaint.BackColor.ComboBox.ControlRegion.Normal() : ThemePaint.BackColor.ComboBox.ControlRegion.Disabled();
                            if (_controlStatus == ControlStatus.Hover) colorRect2 = ThemePaint.BackColor.ComboBox.ControlRegion.Hover();
                            else if (_controlStatus == ControlStatus.Press) colorRect2 = ThemePaint.BackColor.ComboBox.ControlRegion.Press();
                            graphics.FillRectangle(new SolidBrush(colorRect2), rect2);

                            // 繪製倒三角 ▼
                            var colorArrow = Enabled ? ThemePaint.BackColor.ComboBox.Arrow.Normal() : ThemePaint.BackColor.ComboBox.Arrow.Disabled();
                            if (_controlStatus == ControlStatus.Hover) colorArrow = ThemePaint.BackColor.ComboBox.Arrow.Hover();
                            else if (_controlStatus == ControlStatus.Press) colorArrow = ThemePaint.BackColor.ComboBox.Arrow.Press();

                            // The triangle points are placed at thirds of the strip. For the 16 by
                            // 22 strip at x 103, y 1, this gives p1 = (108, 10), p2 = (114, 10)
                            // and p3 = (111, 13), a triangle pointing down.
                            PointF p1 = new PointF
                            {
                                X = rect2.Left + (float)Math.Ceiling((double)rect2.Width / 3) - 1,
                                Y = rect2.Top + (float)Math.Ceiling((double)rect2.Height / 3) + 1,
                            };
                            PointF p2 = new PointF
                            {
                                X = rect2.Left + (float)Math.Ceiling((double)rect2.Width * 2 / 3),
                                Y = p1.Y,
                            };
                            PointF p3 = new PointF
                            {
                                X = rect2.Left + (float)Math.Ceiling((double)rect2.Width / 2),
                                Y = rect2.Top + (float)Math.Ceiling((double)rect2.Height * 5 / 9) - 1,
                            };
                            PointF[] arrowPoints ={ p1, p2, p3 };
                            // Anti-aliasing is switched on just before the arrow so its slanted
                            // edges are smoothed.
                            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                            graphics.FillPolygon(new SolidBrush(colorArrow), arrowPoints);
                        }
                    }
                }
            }
        }
    }
}
