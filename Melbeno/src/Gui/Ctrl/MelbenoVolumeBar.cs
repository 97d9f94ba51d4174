/*
 * Progress bar reused as a level meter with Maximum 200. Under a theme it draws a 2-pixel outline
 * and a bar filled in ForeColor in proportion to Value. The Value and IsActive setters choose
 * ForeColor: the theme label color when inactive, dark cyan when active, and red when active and
 * above half the range.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Melbeno.Theme;
using Melbeno.Theme.Drawing;

namespace Melbeno.Gui.Ctrl
{
    public class MelbenoVolumeBar : ProgressBar
    {
        /// <summary>
        /// Backing field for IsActive, read by the Value setter to choose the meter color.
        /// </summary>
        bool _IsActive;

        private void InitializeComponent()
        {
            SuspendLayout();
            Maximum = 200;
            Style = ProgressBarStyle.Continuous;
            ResumeLayout(false);
        }

        public MelbenoVolumeBar()
        {
            // Sets Maximum to 200, which the fill width in OnPaint assumes.
            InitializeComponent();

            if (MelbenoThemeManager.CurrentTheme != MelbenoTheme.Unknown)
            {
                SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint, true);
            }
        }

        [Browsable(false)]
        public bool IsActive
        {
            get { return _IsActive; }
            set
            {
                // Activating always picks dark cyan, even when Value is above the red threshold;
                // red appears only on the next Value set.
                if (value)
                {
                    ForeColor = Color.DarkCyan;
                }
                else
                {
                    ForeColor = ThemePaint.ForeColor.Label.Normal();
                }

                _IsActive = value;
                Invalidate();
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
                using (var pen = new Pen(Enabled ? ThemePaint.BorderColor.GroupBox.Normal() : ThemePaint.BorderColor.GroupBox.Disabled(), 2))
                {
                    using (var path = CreateRoundRectPath(e.ClipRectangle))
                    {
                        e.Graphics.DrawPath(pen, path);
                    }
                }

                using (var brush = new SolidBrush(ForeColor))
                {
                    // The fill width is Value/200 of the clip width, minus 4 for the 2-pixel inset
                    // on each side. For example, Value 100 with a clip width of 104 gives 48.
                    e.Graphics.FillRectangle(brush, e.ClipRectangle.X + 2, e.ClipRectangle.Y + 2, (float)Value / 200 * e.ClipRectangle.Width - 4, e.ClipRectangle.Height - 4);
                }
            }
        }

        public GraphicsPath CreateRoundRectPath(Rectangle rect)
        {
            // Builds the outline from four straight lines along the edges of rect. The caller owns
            // and disposes the returned path.
            GraphicsPath roundRect = new GraphicsPath();

            roundRect.AddLine(rect.Left, rect.Top, rect.Right, rect.Top);
            roundRect.AddLine(rect.Right, rect.Top, rect.Right, rect.Bottom);
            roundRect.AddLine(rect.Left, rect.Bottom, rect.Right, rect.Bottom);
            roundRect.AddLine(rect.Left, rect.Bottom, rect.Left, rect.Top);

            return roundRect;
        }

        new public int Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // The base setter throws ArgumentOutOfRangeException for values outside
                // Minimum..Maximum, before any color changes.
                base.Value = value;

                if (IsActive)
                {
                    // The threshold is half the range, 100 for 0..200, so Value 101 turns red and
                    // 100 stays dark cyan. base.Value is compared directly, without subtracting
                    // Minimum.
                    if (base.Value > ((Maximum - Minimum) * 0.5f))
                    {
                        ForeColor = Color.Red;
                    }
                    else
                    {
                        ForeColor = Color.DarkCyan;
                    }
                }
                else
                {
                    ForeColor = ThemePaint.ForeColor.Label.Normal();
                }

                Invalidate();
            }
        }
    }
}
