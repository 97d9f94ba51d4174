/*
 * Two themed WinForms controls. MelbenoDateTimePicker paints a DateTimePicker itself: the text, a
 * highlight behind the field it takes as selected, and a 16-pixel arrow strip on the right. The
 * native control does not report which field has the caret, so the picker probes for it. It sends
 * an Up then a Down keystroke, and OnValueChanged, with _checkSelectPart set, turns the size of
 * the change into a DatePart; Left and Right keys then move that part within the date or time
 * fields. MelbenoEditableComboBox lays a borderless TextBox over a MelbenoComboBox, copies text
 * between them both ways, and forwards list properties and events to the inner combo.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Melbeno.Gui.Ctrl;
using Melbeno.Theme;
using Melbeno.Theme.Drawing;

namespace Melbeno.Gui.Controls;

/// <summary>
/// In Time format the right 16-pixel strip is split at half height into an up half and a down half,
/// each with its own status; in other formats the strip is one button driven by _controlStatus.
/// </summary>
public class MelbenoDateTimePicker : DateTimePicker
{
    /// <summary>
    /// None means no highlight is drawn. HalfDay is chosen for a change of 12 hours or more that is
    /// still under a day.
    /// </summary>
    private enum DatePart { None, Year, Month, Day, Hour, Minute, Second, HalfDay }

    /// <summary>
    /// Value as of the last OnValueChanged; the next change is measured against it to pick the
    /// field.
    /// </summary>
    private DateTime _previousDateTime;
    private DatePart _selectedDatePart = DatePart.None;
    /// <summary>
    /// While true, OnValueChanged treats a change as a probe step: it sets the part and raises no
    /// ValueChanged.
    /// </summary>
    private bool _checkSelectPart = false;
    /// <summary>
    /// _controlStatus drives the single button of date formats; the two fields below drive the up
    /// and down halves in Time format.
    /// </summary>
    private ControlStatus _controlStatus;
    private ControlStatus _upControlStatus;
    private ControlStatus _downControlStatus;

    public MelbenoDateTimePicker()
    {
        // UserPaint makes OnPaint replace the native drawing; double buffering keeps the many
        // Invalidate calls from flickering.
        this.SetStyle(ControlStyles.UserPaint, true);
        this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        // Seeded so the first change is measured against the starting value.
        _previousDateTime = this.Value;
    }

    protected override void OnMouseHover(EventArgs e)
    {
        Invalidate();
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        // Only the date-format button is reset here; the Time-format halves keep their state until
        // the pointer moves over the text area.
        _controlStatus = ControlStatus.Enable;
        Invalidate();
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        // Hit test on the rightmost 16 pixels: with a width of 120, any X of 104 or more is on the
        // strip.
        if (e.X >= this.ClientRectangle.X + this.ClientRectangle.Width - 16)   // right arrow
        {
            // Moves with the left button held fall to the else branch. With a height of 22, Y up
            // to 11 is the up half.
            if (this.Format == DateTimePickerFormat.Time && e.Button != MouseButtons.Left)
            {
                if (e.Y <= this.ClientRectangle.Y + this.ClientRectangle.Height / 2)
                {
                    _upControlStatus = ControlStatus.Hover;
                    _downControlStatus = ControlStatus.Enable;
                }
                else
                {
                    _upControlStatus = ControlStatus.Enable;
                    _downControlStatus = ControlStatus.Hover;
                }
            }
            else
            {
                _controlStatus = ControlStatus.Hover;
            }
        }
        else
        {
            _controlStatus = ControlStatus.Enable;
            _upControlStatus = ControlStatus.Enable;
            _downControlStatus = ControlStatus.Enable;
        }
        Invalidate();
    }

    protected override void WndProc(ref Message m)
    {
        const int WM_LBUTTONDOWN = 0x0201;
        // In Time format a left click on the strip is turned into an Up or Down keystroke and is
        // not passed to base, so the native control never handles it. Clicks elsewhere, and all
        // clicks in other formats, go through unchanged.
        if (m.Msg == WM_LBUTTONDOWN && this.Format == DateTimePickerFormat.Time)
        {
            var pos = this.PointToClient(Cursor.Position);
            if (pos.X >= this.ClientRectangle.X + this.ClientRectangle.Width - 16) // right arrow
            {
                if (pos.Y <= this.ClientRectangle.Y + this.ClientRectangle.Height / 2)
                {
                    _upControlStatus = ControlStatus.Press;
                    _downControlStatus = ControlStatus.Enable;
                    // SendWait blocks until the key is processed; the value change it causes
                    // reaches OnValueChanged, which then probes for the part.
                    System.Windows.Forms.SendKeys.SendWait("{UP}");
                }
                else
                {
                    _upControlStatus = ControlStatus.Enable;
                    _downControlStatus = ControlStatus.Press;
                    System.Windows.Forms.SendKeys.SendWait("{DOWN}");
                }
                return;
            }
        }
        base.WndProc(ref m);
    }

    /// <summary>
    /// OnMouseDown is raised from base message handling, so it does not run for Time-format strip
    /// clicks, which WndProc returns early on.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        if (e.X >= this.ClientRectangle.X + this.ClientRectangle.Width - 16)
        {
            _controlStatus = ControlStatus.Press;
        }
        else
        {
            // The click has moved the native caret to a field. Up then Down steps that field once
            // each way, so the value ends where it started. With the flag set, OnValueChanged sets
            // the part: moving day 15 of a 31-day month up one month gives a 31-day gap, so Month.
            _checkSelectPart = true;
            System.Windows.Forms.SendKeys.SendWait("{UP}");
            System.Windows.Forms.SendKeys.SendWait("{DOWN}");
            _checkSelectPart = false;
        }
        Invalidate();
    }

    protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
    {
        // The native control moves its caret on these keys; the same move is tracked here so the
        // highlight follows.
        if (e.KeyData == Keys.Right)
        {
            SelectedRightMove();
        }
        else if (e.KeyData == Keys.Left)
        {
            SelectedLeftMove();
        }
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        base.OnKeyPress(e);
        // Repaint so typed digits appear at once in the owner-drawn text.
        Invalidate();
    }

    protected override void OnGotFocus(EventArgs e)
    {
        Invalidate();
    }

    protected override void OnLostFocus(EventArgs e)
    {
        // The next repaint then draws no highlight.
        _selectedDatePart = DatePart.None;
    }

    protected override void OnValueChanged(EventArgs eventargs)
    {
        if (_checkSelectPart)
        {
            _selectedDatePart = DatePart.None;

            // The absolute gap is used, so Up and Down steps give the same part. A year step is
            // 365 or 366 days, a month step 28 to 31, a day step 1.
            var diffDateTime = Value - _previousDateTime;
            double totalDays = Math.Abs(diffDateTime.TotalDays);
            if (totalDays >= 365)
            {
                _selectedDatePart = DatePart.Year;
            }
            else if (totalDays >= 28)
            {
                _selectedDatePart = DatePart.Month;
            }
            else if (totalDays >= 1)
            {
                _selectedDatePart = DatePart.Day;
            }
            else
            {
                // Under a day, seconds decide: an AM/PM toggle is 43200 s (HalfDay), an hour step
                // 3600 s, a minute 60, a second 1. A change under one second leaves None.
                double totalseconds = Math.Abs(diffDateTime.TotalSeconds);
                if (totalseconds >= 3600 * 12)
                {
                    _selectedDatePart = DatePart.HalfDay;
                }
                else if (totalseconds >= 3600)
                {
                    _selectedDatePart = DatePart.Hour;
                }
                else if (totalseconds >= 60)
                {
                    _selectedDatePart = DatePart.Minute;
                }
                else if (totalseconds >= 1)
                {
                    _selectedDatePart = DatePart.Second;
                }
            }
        }
        else
        {
            // Subscribers hear of the change itself, not of the probe steps.
            base.OnValueChanged(eventargs);
            // Any other change, such as typing or a click on the arrows, probes with Up/Down. Each
            // probe re-enters this method with the flag set, and that call sets the part. The
            // keys go to the focused control, so only a focused picker is probed.
            if (Focused)
            {
                _checkSelectPart = true;
                System.Windows.Forms.SendKeys.SendWait("{UP}");
                System.Windows.Forms.SendKeys.SendWait("{DOWN}");
                _checkSelectPart = false;
            }
        }
        // Updated on both paths, so after an Up/Down pair the stored value equals the restored
        // value.
        _previousDateTime = this.Value;
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // The whole face is redrawn each time: background and border, then the highlight, text and
        // arrow strip in the branch for the current format.
        var g = e.Graphics;
        g.Clear(this.Enabled ? ThemePaint.BackColor.TextBox.Normal() : ThemePaint.BackColor.TextBox.Disabled());
        g.FillRectangle(new SolidBrush(this.Enabled ? ThemePaint.BackColor.TextBox.Normal() : ThemePaint.BackColor.TextBox.Disabled()), this.ClientRectangle);
        g.DrawRectangle(new Pen(this.Enabled ? ThemePaint.BorderColor.GroupBox.Normal() : ThemePaint.BorderColor.GroupBox.Disabled()), new Rectangle(0, 0, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1));
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;

        // A 1×1 rectangle means no highlight; only a branch that matches the part makes it wider,
        // and only then is it filled.
        var r = new RectangleF(0, 0, 1, 1);
        if (this.Format == DateTimePickerFormat.Time)
        {
            // The native up-down buttons are turned off; the strip drawn below and WndProc's click
            // handling take their place.
            this.ShowUpDown = false;
            if (_selectedDatePart == DatePart.Hour)
            {
                var textSize = g.MeasureString(this.Value.Day.ToString("D2"), this.Font);
                // Highlight X positions and widths are fixed pixel values; only the height comes
                // from the measured text, centred vertically. A 22-pixel control with 15-pixel
                // text gives Y 3.5.
                r = new RectangleF(7, (this.ClientRectangle.Height - textSize.Height) / 2, 13, textSize.Height);
            }
            else if (_selectedDatePart == DatePart.Minute)
            {
                var textSize = g.MeasureString(this.Value.Minute.ToString("D2"), this.Font);
                r = new RectangleF(25, (this.ClientRectangle.Height - textSize.Height) / 2, 12, textSize.Height);
            }
            else if (_selectedDatePart == DatePart.Second)
            {
                var textSize = g.MeasureString(this.Value.Second.ToString("D2"), this.Font);
                r = new RectangleF(42, (this.ClientRectangle.Height - textSize.Height) / 2, 12, textSize.Height);
            }
            else if (_selectedDatePart == DatePart.HalfDay)
            {
                var textSize = g.MeasureString(this.Value.Second.ToString("D2"), this.Font);
                r = new RectangleF(57, (this.ClientRectangle.Height - textSize.Height) / 2, 14, textSize.Height);
            }

            if (r.Width > 1)
            {
                g.FillRectangle(new SolidBrush(ThemePaint.SelectedColor.Normal()), r);
            }

            var s = this.Text.Split(':');
            // When the text before the first ':' is one character (a one-digit hour), drawing
            // starts at X 13 instead of 7.
            if (s.Length > 0 && s[0].Length == 1)
            {
                g.DrawString(this.Text, this.Font, new SolidBrush(ThemePaint.ForeColor.Label.Normal()), new PointF(13, 4));
            }
            else
            {
                g.DrawString(this.Text, this.Font, new SolidBrush(ThemePaint.ForeColor.Label.Normal()), new PointF(7, 4));
            }

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            var arrowRegionColor = ThemePaint.BackColor.ComboBox.ControlRegion.Normal();
            // Hover on either half takes precedence over press when choosing the strip colour.
            if (_upControlStatus == ControlStatus.Hover || _downControlStatus == ControlStatus.Hover)
            {
                arrowRegionColor = ThemePaint.BackColor.ComboBox.ControlRegion.Hover();
            }
            else if (_upControlStatus == ControlStatus.Press || _downControlStatus == ControlStatus.Press)
            {
                arrowRegionColor = ThemePaint.BackColor.ComboBox.ControlRegion.Press();
            }

            var arrowRegion = new RectangleF(this.ClientRectangle.Left + this.ClientRectangle.Width - 16, this.ClientRectangle.Top, 16, this.ClientRectangle.Height);
            g.FillRectangle(new SolidBrush(arrowRegionColor), arrowRegion);
            // The divider is drawn at (Top + Height) / 2 + 1; Top is 0 in client coordinates, so a
            // height of 22 puts it at Y 12.
            g.DrawLine(new Pen(ThemePaint.BackColor.ComboBox.EditRegion.Normal()), arrowRegion.Left, (arrowRegion.Top + arrowRegion.Height) / 2 + 1, arrowRegion.Left + arrowRegion.Width, (arrowRegion.Top + arrowRegion.Height) / 2 + 1);

            var upArrowColor = this.Enabled ? ThemePaint.BackColor.ComboBox.Arrow.Normal() : ThemePaint.BackColor.ComboBox.Arrow.Disabled();
            var downArrowColor = this.Enabled ? ThemePaint.BackColor.ComboBox.Arrow.Normal() : ThemePaint.BackColor.ComboBox.Arrow.Disabled();
            if (this.Enabled)
            {
                if (_upControlStatus == ControlStatus.Hover)
                    upArrowColor = ThemePaint.BackColor.ComboBox.Arrow.Hover();
                else if (_upControlStatus == ControlStatus.Press)
                    upArrowColor = ThemePaint.BackColor.ComboBox.Arrow.Press();
                if (_downControlStatus == ControlStatus.Hover)
                    downArrowColor = ThemePaint.BackColor.ComboBox.Arrow.Hover();
                else if (_downControlStatus == ControlStatus.Press)
                    downArrowColor = ThemePaint.BackColor.ComboBox.Arrow.Press();
            }

            // For a 16×22 strip the up triangle's base runs from (5, 7) to (11, 7) with its apex
            // at (8, 3), so it points up.
            var left = new PointF
            {
                X = arrowRegion.Left + (float)Math.Ceiling(arrowRegion.Width / 3.0) - 1,
                Y = arrowRegion.Top + (float)Math.Ceiling(arrowRegion.Height / 3.0) - 1
            };
            var right = new PointF
            {
                X = arrowRegion.Left + (float)Math.Ceiling(arrowRegion.Width * 2 / 3.0),
                Y = left.Y
            };
            var middle = new PointF
            {
                X = arrowRegion.Left + (float)Math.Ceiling(arrowRegion.Width / 2.0),
                Y = arrowRegion.Top + (float)Math.Ceiling(arrowRegion.Height / 6.0) - 1
            };
            var points = new PointF[3];
            points[0] = left;
            points[1] = right;
            points[2] = middle;
            g.FillPolygon(new SolidBrush(upArrowColor), points);

            // X values are reused; only Y moves. For 16×22 the base lies at Y 16 and the apex at Y
            // 19, so this triangle points down.
            left.Y = arrowRegion.Top + (float)Math.Ceiling(arrowRegion.Height * 2 / 3.0) + 1;
            right.Y = arrowRegion.Top + (float)Math.Ceiling(arrowRegion.Height * 2 / 3.0) + 1;
            middle.Y = arrowRegion.Top + (float)Math.Ceiling(arrowRegion.Height * 5 / 6.0);
            var points1 = new PointF[3];
            points1[0] = left;
            points1[1] = right;
            points1[2] = middle;
            g.FillPolygon(new SolidBrush(downArrowColor), points1);
        }
        else
        {
            if (_selectedDatePart == DatePart.Year)
            {
                var textSize = g.MeasureString(this.Value.Year.ToString(), this.Font);
                r = new RectangleF(7, (this.ClientRectangle.Height - textSize.Height) / 2, 26, textSize.Height);
            }
            else if (_selectedDatePart == DatePart.Month)
            {
                var textSize = g.MeasureString(this.Value.Month.ToString("D2"), this.Font);
                r = new RectangleF(38, (this.ClientRectangle.Height - textSize.Height) / 2, 11, textSize.Height);
            }
            else if (_selectedDatePart == DatePart.Day)
            {
                var textSize = g.MeasureString(this.Value.Day.ToString("D2"), this.Font);
                r = new RectangleF(54, (this.ClientRectangle.Height - textSize.Height) / 2, 11, textSize.Height);
            }

            if (r.Width > 1)
            {
                g.FillRectangle(new SolidBrush(ThemePaint.SelectedColor.Normal()), r);
            }

            g.DrawString(this.Text, this.Font, new SolidBrush(ThemePaint.ForeColor.Label.Normal()), new PointF(7, 4));
            // Inset by one pixel at top and bottom to stay inside the border; it uses Width and
            // Height rather than the client rectangle.
            var r1 = new Rectangle(this.Width - 16, 1, 16, this.Height - 2);
            var mainColor = this.Enabled ? ThemePaint.BackColor.ComboBox.ControlRegion.Normal() : ThemePaint.BackColor.ComboBox.ControlRegion.Disabled();
            if (_controlStatus == ControlStatus.Hover)
            {
                mainColor = ThemePaint.BackColor.ComboBox.ControlRegion.Hover();
            }
            else if (_controlStatus == ControlStatus.Press)
            {
                mainColor = ThemePaint.BackColor.ComboBox.ControlRegion.Press();
            }
            g.FillRectangle(new SolidBrush(mainColor), r1);

            var arrowColor = this.Enabled ? ThemePaint.BackColor.ComboBox.Arrow.Normal() : ThemePaint.BackColor.ComboBox.Arrow.Disabled();
            if (_controlStatus == ControlStatus.Hover)
            {
                arrowColor = ThemePaint.BackColor.ComboBox.Arrow.Hover();
            }
            else if (_controlStatus == ControlStatus.Press)
            {
                arrowColor = ThemePaint.BackColor.ComboBox.Arrow.Press();
            }

            // For a 16×22 button the base runs from (5, 9) to (11, 9) and the apex is at (8, 12),
            // below the base, so the triangle points down.
            var left = new PointF
            {
                X = r1.Left + (float)Math.Ceiling(r1.Width / 3.0) - 1,
                Y = r1.Top + (float)Math.Ceiling(r1.Height / 3.0) + 1
            };
            var right = new PointF
            {
                X = r1.Left + (float)Math.Ceiling(r1.Width * 2 / 3.0),
                Y = left.Y
            };
            var middle = new PointF
            {
                X = r1.Left + (float)Math.Ceiling(r1.Width / 2.0),
                Y = r1.Top + (float)Math.Ceiling(r1.Height * 5 / 9.0) - 1
            };
            var points = new PointF[3];
            points[0] = left;
            points[1] = right;
            points[2] = middle;

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.FillPolygon(new SolidBrush(arrowColor), points);
        }
    }

    /// <summary>
    /// Moves the highlight one field right and wraps: Year→Month→Day→Year and
    /// Hour→Minute→Second→Hour. None and HalfDay stay as they are.
    /// </summary>
    private void SelectedRightMove()
    {
        if (_selectedDatePart == DatePart.Year)
        {
            _selectedDatePart = DatePart.Month;
        }
        else if (_selectedDatePart == DatePart.Month)
        {
            _selectedDatePart = DatePart.Day;
        }
        else if (_selectedDatePart == DatePart.Day)
        {
            _selectedDatePart = DatePart.Year;
        }
        else if (_selectedDatePart == DatePart.Hour)
        {
            _selectedDatePart = DatePart.Minute;
        }
        else if (_selectedDatePart == DatePart.Minute)
        {
            _selectedDatePart = DatePart.Second;
        }
        else if (_selectedDatePart == DatePart.Second)
        {
            _selectedDatePart = DatePart.Hour;
        }
    }

    /// <summary>
    /// Same cycles as SelectedRightMove, in reverse.
    /// </summary>
    private void SelectedLeftMove()
    {
        if (_selectedDatePart == DatePart.Year)
        {
            _selectedDatePart = DatePart.Day;
        }
        else if (_selectedDatePart == DatePart.Month)
        {
            _selectedDatePart = DatePart.Year;
        }
        else if (_selectedDatePart == DatePart.Day)
        {
            _selectedDatePart = DatePart.Month;
        }
        else if (_selectedDatePart == DatePart.Hour)
        {
            _selectedDatePart = DatePart.Second;
        }
        else if (_selectedDatePart == DatePart.Minute)
        {
            _selectedDatePart = DatePart.Hour;
        }
        else if (_selectedDatePart == DatePart.Second)
        {
            _selectedDatePart = DatePart.Minute;
        }
    }
}

/// <summary>
/// A borderless TextBox is laid over a MelbenoComboBox. The TextBox owns the text and the combo
/// supplies the list and the arrow.
/// </summary>
public sealed class MelbenoEditableComboBox : Control
{
    /// <summary>
    /// These events belong to this class. TextChanged is raised from the inner combo's text change,
    /// and the drop-down events are forwarded from the combo.
    /// </summary>
    public event EventHandler? TextChanged;
    public event EventHandler? DropDown;
    public event EventHandler? DropDownClosed;

    /// <summary>
    /// The TextBox takes the user's typing; the combo sits behind it and supplies the list and
    /// arrow.
    /// </summary>
    private readonly TextBox _textBox;
    private readonly MelbenoComboBox _melbenoComboBox;

    public MelbenoEditableComboBox()
    {
        // AutoSize is off so the layout handler can set its height to the combo's ItemHeight plus
        // 2.
        _textBox = new TextBox
        {
            AutoSize = false,
            Tag = "MelbenoEditableComboBox",
            TextAlign = HorizontalAlignment.Left,
            BorderStyle = BorderStyle.None
        };
        // Key events are raised again as this control's own KeyDown and KeyUp with the same
        // argument objects, so a handler that sets Handled affects the TextBox's event too.
        _textBox.TextChanged += TextBox_TextChanged;
        _textBox.KeyUp += TextBox_KeyUp;
        _textBox.KeyDown += TextBox_KeyDown;

        _melbenoComboBox = new MelbenoComboBox
        {
            DropDownStyle = ComboBoxStyle.DropDown,
        };
        // Typing reaches the combo through TextBox_TextChanged, so it also raises this control's
        // TextChanged.
        _melbenoComboBox.TextChanged += MelbenoComboBox_TextChanged;
        _melbenoComboBox.DropDown += MelbenoComboBox_DropDown;
        _melbenoComboBox.DropDownClosed += MelbenoComboBox_DropDownClosed;
        _melbenoComboBox.SelectedIndexChanged += MelbenoComboBox_SelectedIndexChanged;
        Controls.Add(_textBox);
        Controls.Add(_melbenoComboBox);

        // With the WhiteEvening theme the TextBox keeps its default colours and font. Otherwise
        // the font size and bold flag come from this control's Font when it is constructed.
        if (MelbenoThemeManager.CurrentTheme != Theme.Theme.WhiteEvening)
        {
            _textBox.BackColor = ThemePaint.BackColor.TextBox.Normal();
            _textBox.ForeColor = ThemePaint.ForeColor.Label.Normal();
            _textBox.Font = ThemePaint.NewFont.Normal(this.Font.Size, this.Font.Bold, false);
        }

        // Layout only happens on client size changes; the children keep default bounds until the
        // first one.
        ClientSizeChanged += MelbenoEditableComboBox_ClientSizeChanged;
    }

    private void TextBox_KeyDown(object sender, KeyEventArgs e)
    {
        this.OnKeyDown(e);
    }

    private void TextBox_KeyUp(object sender, KeyEventArgs e)
    {
        this.OnKeyUp(e);
    }

    private void MelbenoEditableComboBox_ClientSizeChanged(object sender, EventArgs e)
    {
        // The combo fills the client area and goes to the back so the TextBox draws over it.
        _melbenoComboBox.Size = new Size(this.ClientRectangle.Width, this.ClientRectangle.Height);
        _melbenoComboBox.Location = new Point(0, 0);
        _melbenoComboBox.SendToBack();

        // The TextBox leaves 21 pixels on the right for the arrow and is centred vertically. Width
        // 150, combo height 24 and ItemHeight 15 give a 129×17 box at (3, 3), by integer division
        // of (24 − 17) / 2.
        _textBox.Size = new Size(this.ClientRectangle.Width - 21, _melbenoComboBox.ItemHeight + 2);
        _textBox.Location = new Point(3, (_melbenoComboBox.Height - _textBox.Height) / 2);
    }

    public override string Text
    {
        // Setting the text goes through the TextBox, whose TextChanged handler then copies it into
        // the combo.
        get => _textBox.Text;
        set => _textBox.Text = value;
    }

    private void MelbenoComboBox_SelectedIndexChanged(object? sender, EventArgs e)
    {
        // Picking a list item copies its text into the TextBox. The inequality checks here and in
        // TextBox_TextChanged stop the two handlers from echoing each other.
        if (_textBox.Text != _melbenoComboBox.Text)
        {
            _textBox.Text = _melbenoComboBox.Text;
        }
    }

    private void MelbenoComboBox_TextChanged(object? sender, EventArgs e)
    {
        // A new EventArgs is raised with this control as sender, not the inner combo.
        TextChanged?.Invoke(this, new EventArgs());
    }

    private void TextBox_TextChanged(object? sender, EventArgs e)
    {
        if (_melbenoComboBox.Text != _textBox.Text)
        {
            // Only a real difference is copied, so a change that came from the combo is not
            // written back to it.
            _melbenoComboBox.Text = _textBox.Text;
        }
    }

    private void MelbenoComboBox_DropDownClosed(object? sender, EventArgs e)
    {
        // Subscribers are told before the chosen item's text is copied, so at that moment Text can
        // still show the old value.
        DropDownClosed?.Invoke(this, new EventArgs());
        if (_textBox.Text != _melbenoComboBox.Text)
        {
            _textBox.Text = _melbenoComboBox.Text;
        }
    }

    private void MelbenoComboBox_DropDown(object? sender, EventArgs e)
    {
        DropDown?.Invoke(this, new EventArgs());
    }

    [Browsable(true)]
    [EditorBrowsable(EditorBrowsableState.Always)]
    [DefaultValue(AutoCompleteSource.None)]
    public AutoCompleteSource AutoCompleteSource
    {
        get => _melbenoComboBox.AutoCompleteSource;
        set => _melbenoComboBox.AutoCompleteSource = value;
    }

    [Browsable(true)]
    [EditorBrowsable(EditorBrowsableState.Always)]
    [DefaultValue(AutoCompleteMode.None)]
    public AutoCompleteMode AutoCompleteMode
    {
        get => _melbenoComboBox.AutoCompleteMode;
        set => _melbenoComboBox.AutoCompleteMode = value;
    }

    public void SelectAll()
    {
        // Selects in both children so whichever one has focus shows a full selection.
        _textBox.SelectAll();
        _melbenoComboBox.SelectAll();
    }

    public int MaxLength
    {
        // The getter reads the TextBox only; the setter keeps both limits equal.
        get => _textBox.MaxLength;
        set
        {
            _textBox.MaxLength = value;
            _melbenoComboBox.MaxLength = value;
        }
    }

    public int SelectedIndex
    {
        get => _melbenoComboBox.SelectedIndex;
        set
        {
            // Out-of-range values, and any value on an empty list, are ignored without error, so
            // -1 cannot clear the selection here. With 3 items, setting 3 does nothing.
            if (_melbenoComboBox.Items.Count > 0 && value >= 0 && value < _melbenoComboBox.Items.Count)
            {
                _melbenoComboBox.SelectedIndex = value;
            }
        }
    }

    /// <summary>
    /// Items is the combo's own collection, not a copy; the designer attributes let the designer
    /// edit its contents and save them.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
    [Localizable(true)]
    [MergableProperty(false)]
    public ComboBox.ObjectCollection Items => _melbenoComboBox.Items;

    [DefaultValue(DrawMode.Normal)]
    [RefreshPropertiesAttribute(RefreshProperties.Repaint)]
    public DrawMode DrawMode
    {
        // DrawMode, FlatStyle and Sorted pass straight through to the inner combo.
        get => _melbenoComboBox.DrawMode;
        set => _melbenoComboBox.DrawMode = value;
    }

    [DefaultValue(FlatStyle.Standard)]
    [Localizable(true)]
    public FlatStyle FlatStyle
    {
        get => _melbenoComboBox.FlatStyle;
        set => _melbenoComboBox.FlatStyle = value;
    }

    [DefaultValue(false)]
    public bool Sorted
    {
        get => _melbenoComboBox.Sorted;
        set => _melbenoComboBox.Sorted = value;
    }

    protected override void OnCreateControl()
    {
        // The border is set to None again before the control's handle is built.
        _textBox.BorderStyle = BorderStyle.None;
        base.OnCreateControl();
    }
}
