/*
 * Themed replacement for the WinForms tool strip. When a theme is active it paints through a
 * nested professional renderer whose colors and item drawing come from ThemePaint; otherwise it
 * uses system rendering. The nested color table sends every selected, pressed and checked color to
 * one theme color. The nested renderer overrides border, arrow, background, overflow and text
 * drawing, and OnPaint installs it lazily after the first themed paint. WndProc changes the
 * WM_MOUSEACTIVATE answer so that a click on an inactive window also reaches the strip's items.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Melbeno.Theme;
using Melbeno.Theme.Drawing;
using static Melbeno.Gui.Ctrl.NativeConstants;

namespace Melbeno.Gui.Ctrl
{
    public class MelbenoToolStrip : ToolStrip
    {
        /// <summary>
        /// Read in WndProc. The constructor sets it to true only when a theme is active, so under
        /// the Unknown theme it stays false whatever the DefaultValue attribute says.
        /// </summary>
        [DefaultValue(true)]
        public bool ClickThrough { get; set; }

        /// <summary>
        /// Set once the owner-draw renderer has been installed, so OnPaint creates that renderer at
        /// most once per instance.
        /// </summary>
        bool firstTime = false;

        public MelbenoToolStrip()
        {
            // With a theme, the strip paints through the manager renderer until OnPaint swaps in
            // the owner-draw renderer. With no theme it uses plain system rendering and
            // ClickThrough stays false.
            if (MelbenoThemeManager.CurrentTheme != MelbenoTheme.Unknown)
            {
                ClickThrough = true;
                RenderMode = ToolStripRenderMode.ManagerRenderMode;
            }
            else
            {
                RenderMode = ToolStripRenderMode.System;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (MelbenoThemeManager.CurrentTheme == MelbenoTheme.Unknown)
            {
                base.OnPaint(e);
            }
            else
            {
                var count = 0;

                // Tries the base paint up to three times. An exception is swallowed and followed
                // by a short spin wait before the next try. After a third failure the paint is
                // abandoned without rethrowing.
                while (count++ < 3)
                {
                    try
                    {
                        base.OnPaint(e);
                        break;
                    }
                    catch (Exception)
                    {
                        Thread.SpinWait(100);
                    }
                }

                // Runs after the first themed paint, so that paint uses the manager renderer and
                // later paints use the owner-draw renderer with the custom color table.
                if (!firstTime)
                {
                    Renderer = new OwnerDrawToolStripRender(new CustomProfessionalColorTable());
                    firstTime = true;
                }
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first so that m.Result holds the default answer to inspect.
            base.WndProc(ref m);

            // MA_ACTIVATEANDEAT activates the window but discards the click. Replacing it with
            // MA_ACTIVATE keeps the activation and passes the same click on, so one click both
            // activates the form and presses the item.
            if (ClickThrough && m.Msg == WM_MOUSEACTIVATE && m.Result == (IntPtr)MA_ACTIVATEANDEAT)
            {
                m.Result = (IntPtr)MA_ACTIVATE;
            }
        }

        /// <summary>
        /// Supplies theme colors to the professional renderer. The selected, pressed, checked and
        /// highlight variants, and pressed menu items, all resolve to ButtonSelectedGradientBegin,
        /// so that one theme color restyles them all. Gradients come out flat because begin, middle
        /// and end are equal.
        /// </summary>
        class CustomProfessionalColorTable : ProfessionalColorTable
        {

            public override Color ButtonSelectedGradientBegin
            {
                get { return ThemePaint.BackColor.ToolStrip.SelectedButtonBackground(); }
            }

            public override Color ButtonSelectedGradientMiddle => ButtonSelectedGradientBegin;

            public override Color ButtonSelectedGradientEnd => ButtonSelectedGradientBegin;


            public override Color ButtonSelectedBorder
            {
                get { return ThemePaint.BorderColor.ToolStrip.SelectedButtonBorder(); }
            }

            public override Color ButtonPressedGradientBegin => ButtonSelectedGradientBegin;

            public override Color ButtonPressedGradientMiddle => ButtonPressedGradientBegin;

            public override Color ButtonPressedGradientEnd => ButtonPressedGradientBegin;

            public override Color ButtonCheckedGradientBegin => ButtonSelectedGradientBegin;

            public override Color ButtonCheckedGradientMiddle => ButtonCheckedGradientBegin;

            public override Color ButtonCheckedGradientEnd => ButtonCheckedGradientBegin;

            public override Color ButtonPressedHighlight => ButtonSelectedGradientBegin;

            public override Color ButtonSelectedHighlight => ButtonSelectedGradientBegin;

            /// <summary>
            /// Separators use the form background as the dark line and the form foreground as the
            /// light line.
            /// </summary>
            public override Color SeparatorDark => ThemePaint.BackColor.Form.Normal();

            public override Color SeparatorLight => ThemePaint.ForeColor.Form.Normal();

            public override Color ButtonCheckedHighlight => ButtonSelectedGradientBegin;

            public override Color MenuItemPressedGradientBegin => ButtonSelectedGradientBegin;

            public override Color MenuItemPressedGradientMiddle => MenuItemPressedGradientBegin;

            public override Color MenuItemPressedGradientEnd => MenuItemPressedGradientBegin;

            /// <summary>
            /// Menu borders reuse the selected-button border color.
            /// </summary>
            public override Color MenuBorder => ButtonSelectedBorder;
        }

        /// <summary>
        /// Professional renderer that recolors items with ThemePaint. The parameterless constructor
        /// keeps the default color table; OnPaint uses the overload that takes
        /// CustomProfessionalColorTable.
        /// </summary>
        class OwnerDrawToolStripRender : ToolStripProfessionalRenderer
        {

            public OwnerDrawToolStripRender()
            {
            }

            public OwnerDrawToolStripRender(ProfessionalColorTable colorTable) : base(colorTable)
            {
            }

            /// <summary>
            /// Left empty, so no border is drawn around the tool strip.
            /// </summary>
            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
            {
            }

            protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
            {
                // Every arrow is forced to the form foreground color before the base draws it.
                e.ArrowColor = ThemePaint.ForeColor.Form.Normal();
                base.OnRenderArrow(e);
            }

            protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e)
            {
                // The base draws the split button background first, then a down arrow is drawn
                // over the drop-down part in the form foreground color. The cast relies on this
                // hook being called only for split button items.
                base.OnRenderSplitButtonBackground(e);
                base.DrawArrow(new ToolStripArrowRenderEventArgs(e.Graphics, e.Item, ((ToolStripSplitButton)e.Item).DropDownButtonBounds, ThemePaint.ForeColor.Form.Normal(), ArrowDirection.Down));
            }

            protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
            {
                // The item's BackColor is set to the form background before the base draws, so
                // buttons blend with the strip.
                e.Item.BackColor = ThemePaint.BackColor.Form.Normal();
                base.OnRenderButtonBackground(e);
            }

            protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
            {
                base.OnRenderToolStripBackground(e);
                // The overflow drop-down is filled again with the form background after the base
                // has painted it.
                if (e.ToolStrip is ToolStripOverflow)
                {
                    using var b = new SolidBrush(ThemePaint.BackColor.Form.Normal());
                    e.Graphics.FillRectangle(b, e.AffectedBounds);
                }
            }

            protected override void OnRenderOverflowButtonBackground(ToolStripItemRenderEventArgs e)
            {
                // Replaces the default overflow button drawing entirely. The base is not called;
                // instead a "»" glyph in 14-point Segoe UI is centered in the item's bounds in the
                // form foreground color.
                using var f = new Font("Segoe UI", 14);
                using Brush b = new SolidBrush(ThemePaint.ForeColor.Form.Normal());

                var rectangle = new Rectangle(0, 0, e.Item.Width, e.Item.Height);
                using var format = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                e.Graphics.DrawString("»", f, b, rectangle, format);
            }

            protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
            {
                // Enabled items get the label's normal color and disabled items its disabled
                // color.
                e.TextColor = e.Item.Enabled ? ThemePaint.ForeColor.Label.Normal() : ThemePaint.ForeColor.Label.Disabled();
                base.OnRenderItemText(e);
            }

            protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
            {
                // Fills the whole e.Graphics surface with the form background; the margin bounds
                // in the event arguments are not used.
                e.Graphics.Clear(ThemePaint.BackColor.Form.Normal());
            }

            protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
            {

                using Brush b = new SolidBrush(e.Item.Selected ? ThemePaint.SelectedColor.Normal() : ThemePaint.BackColor.Form.Normal());
                // Selected items use the theme selected color. The fill starts at x=2 and is 3
                // pixels narrower than the item, so a 100-pixel item is filled from x=2 through
                // x=98, leaving its edges unpainted.
                e.Graphics.FillRectangle(b, 2, 0, e.Item.Width - 3 /* Border */, e.Item.Height);
            }
        }
    }
}
