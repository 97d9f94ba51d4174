/*
 * Replaces the standard list view's look with custom drawing for the Details, Tile and LargeIcon
 * views, using theme colors from ThemePaint. Column headers are drawn per header event, and the
 * row area is drawn in OnPaint by walking the items and mapping each sub-item to its column's
 * on-screen rectangle through DisplayIndex. Group collapse state is read and written through
 * native group messages, kept by group name in a dictionary, and toggled by clicks on a
 * fixed-height band per group. Each paint ends by restarting a short timer whose callback moves
 * back onto the UI thread and fills the header strip to the right of the last column.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows.Forms;
using Melbeno.PInvoke;
using static Melbeno.PInvoke.Win32;
using Melbeno.Properties;
using Melbeno.Theme;
using Melbeno.Theme.Drawing;
using Timer = System.Timers.Timer;

namespace Melbeno.Gui.Controls
{
    public class MelbenoListView : ListView
    {
        /// <summary>
        /// Used both as the header height and as the horizontal space set aside for a check box in
        /// the first column.
        /// </summary>
        private const int CHECKBOX_OFFSET = 24;

        /// <summary>
        /// Last native group state read per group Name; OnMouseDown and RestoreGroupState read it,
        /// and only SaveGroupState rewrites it.
        /// </summary>
        private readonly Dictionary<string, uint> groupState = new Dictionary<string, uint>();
        /// <summary>
        /// Index into Columns (creation order, not display order) of the last clicked header; -1
        /// means no sort arrow is drawn.
        /// </summary>
        private int clickedColumnIndex = -1;
        private object tag;

        /// <summary>
        /// A System.Timers.Timer elapses on a thread-pool thread, so its handler must marshal to
        /// the UI thread before touching the header.
        /// </summary>
        private readonly System.Timers.Timer tmrPaintTopRightCorner = new System.Timers.Timer();
        /// <summary>
        /// Set while a header fill is queued on the UI thread, so timer ticks that come in
        /// meanwhile do not queue a second one.
        /// </summary>
        private bool paintTopRightCornerInvoking = false;
        private bool suspendPaint = false;

        public MelbenoListView()
        {
            // UserPaint routes all row drawing through OnPaint, and OptimizedDoubleBuffer draws it
            // off screen first to avoid flicker.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);

            OwnerDraw = true;
            BorderStyle = BorderStyle.FixedSingle;

            // An 8 ms delay combined with the restart in PaintTopRightCorner merges a burst of
            // paints into one header fill.
            tmrPaintTopRightCorner.Interval = 8;
            tmrPaintTopRightCorner.Elapsed += TmrPaintTopRightCorner_Elapsed;
        }

        /// <summary>
        /// Re-sorted on each enumeration, so every use sees the current column order after the user
        /// drags headers around.
        /// </summary>
        private IEnumerable<ColumnHeader> ColumnsByDisplayOrder => Columns.Cast<ColumnHeader>().OrderBy(col => col.DisplayIndex);

        public object Tag
        {
            get => tag;
            // The value "LV_GROUP" switches this instance back to native drawing: user painting
            // and owner drawing are turned off and a light gray background is used; any other
            // value only stores the object.
            set
            {
                tag = value;

                if (value != null && value.Equals("LV_GROUP"))
                {
                    SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, false);
                    BackColor = Color.LightGray;
                    ForeColor = DefaultForeColor;
                    OwnerDraw = false;
                }
            }
        }

        public override sealed Color BackColor
        {
            get => base.BackColor;
            set => base.BackColor = value;
        }

        /// <summary>
        /// While set, OnPaint returns at once, so the caller can make many changes without a
        /// repaint for each one.
        /// </summary>
        public void SuspendPaint()
        {
            suspendPaint = true;
        }

        public void ResumePaint()
        {
            suspendPaint = false;
            // Refresh repaints at once instead of waiting for the next paint message, so the
            // changes made while suspended show straight away.
            Refresh();
        }

        public void MakeGroupCollapsible(ListViewGroup g)
        {
            SetGroupState(g, 8); // LVGS_COLLAPSIBLE
        }

        public void CollapseGroup(ListViewGroup g)
        {
            SetGroupState(g, 9); // LVGS_COLLAPSED | LVGS_COLLAPSIBLE = 8 + 1
        }

        public void ExpandGroup(ListViewGroup g)
        {
            SetGroupState(g, 8); // LVGS_COLLAPSIBLE
        }

        /// <summary>
        /// Rebuilds the dictionary from the native control, so groups removed since the last call
        /// drop out; groups sharing a Name overwrite each other and the last one wins.
        /// </summary>
        public void SaveGroupState()
        {
            groupState.Clear();

            foreach (var g in Groups.Cast<ListViewGroup>())
            {
                // The stateMask asks the control to report only the collapsible and collapsed
                // bits, so the stored value is some combination of those two bits.
                var lvg = new LVGROUP
                {
                    cbSize = (uint) Marshal.SizeOf(typeof(LVGROUP)),
                    mask = (uint) ListViewGroupMask.LVGF_STATE,
                    stateMask = (uint) ListViewGroupState.LVGS_COLLAPSIBLE | (uint) ListViewGroupState.LVGS_COLLAPSED
                };

                // The group is addressed by the native id read through reflection, not by its
                // index in Groups.
                Win32.SendMessage(Handle, (uint) MessageType.LVM_GETGROUPINFO, (IntPtr) GetGroupId(g), ref lvg);

                groupState[g.Name] = lvg.state;
            }
        }

        /// <summary>
        /// Groups whose Name was never saved keep their current native state.
        /// </summary>
        public void RestoreGroupState()
        {
            foreach (var g in Groups.Cast<ListViewGroup>())
            {
                if (groupState.ContainsKey(g.Name))
                    SetGroupState(g, groupState[g.Name]);
            }
        }

        private void SetGroupState(ListViewGroup g, uint state)
        {
            // Only LVGF_STATE is set in the mask, so this call changes the group's state and
            // leaves its header text and alignment as they are.
            var lvg = new LVGROUP
            {
                cbSize = (uint) Marshal.SizeOf(typeof(LVGROUP)),
                state = state,
                mask = (uint) ListViewGroupMask.LVGF_STATE,
                iGroupId = GetGroupId(g)
            };

            Win32.SendMessage(Handle, (uint) MessageType.LVM_SETGROUPINFO, (IntPtr) lvg.iGroupId, ref lvg);
        }

        private int GetGroupId(ListViewGroup g)
        {
            // ListViewGroup keeps its native id in a non-public instance property named ID; if
            // that property is not found, the null-forgiving accesses end in an exception here.
            return (int) g.GetType().GetProperty("ID", BindingFlags.NonPublic | BindingFlags.Instance)!
                .GetValue(g, null)!;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only left clicks toggle groups; the base handler above still runs for every button.
            if (e.Button != MouseButtons.Left)
                return;

            if (Groups.Count == 0)
                return;

            // Hit testing assumes the header ends at y = 24 and that each group header takes a 19
            // px band below it, stacked in Groups order.
            var y = CHECKBOX_OFFSET;

            foreach (var g in Groups.Cast<ListViewGroup>())
            {
                // A group with no saved state is treated as collapsed, so the first click on it
                // expands it.
                var state = 9u; // LVGS_COLLAPSED | LVGS_COLLAPSIBLE

                if (groupState.ContainsKey(g.Name))
                    state = groupState[g.Name];

                // The hit area is the rightmost 40 px of the control inside the group's band; for
                // the second group that is y strictly between 43 and 62.
                if (e.X >= Bounds.Width - 40 && e.X <= Bounds.Width && e.Y > y && e.Y < y + 19)
                {
                    if (state == 9u)
                        SetGroupState(g, 8); // LVGS_COLLAPSIBLE
                    else
                        SetGroupState(g, 9); // LVGS_COLLAPSED | LVGS_COLLAPSIBLE = 8 + 1

                    // Re-reads every group from the native control so the next click tests against
                    // the state just set.
                    SaveGroupState();
                    break;
                }

                y += 19; // group height
            }

            // Runs even when no group was hit, so every left click repaints the control.
            Invalidate();
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            
            // Turns owner drawing back on once the handle exists, unless the instance was switched
            // to native drawing by the "LV_GROUP" tag.
            if (Tag == null || !Tag.Equals("LV_GROUP"))
            {
                OwnerDraw = true;
            }
        }

        private void PaintTopRightCorner()
        {
            // Only the Details view has a visible header strip to fill.
            if (View != View.Details || Columns.Count == 0)
                return;

            if (Handle == IntPtr.Zero)
                return;

            // Setting Enabled to false and back to true restarts the countdown, so the fill runs 8
            // ms after the last call of a burst.
            tmrPaintTopRightCorner.Enabled = false;
            tmrPaintTopRightCorner.Enabled = true;
        }

        private void ActualPaintTopRightCorner()
        {
            // Sums widths in creation order; the sum does not depend on display order.
            var rightEdge = 0;

            foreach (ColumnHeader c in Columns)
            {
                rightEdge += c.Width;
            }

            // When the columns reach or pass the control width there is no empty header area to
            // fill.
            if (rightEdge >= Width)
                return;

            // The header is a separate native child window, so its handle is fetched and drawn on
            // through its own device context.
            var header = Win32.SendMessage(Handle, (uint) MessageType.LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
            var dc = Win32.GetDC(header);

            // Uses the same colors that OnDrawColumnHeader uses for header backgrounds, so the
            // filled strip matches the drawn headers.
            var bgColor = MelbenoThemeManager.CurrentTheme == MelbenoTheme.OriginalTheme
                ? SystemColors.Menu
                : ThemePaint.BackColor.ListView.Title();

            using (var g = Graphics.FromHdc(dc))
            {
                using (var bg = new SolidBrush(bgColor))
                {
                    // A fixed height of 50 covers the header strip; drawing below the header
                    // window's own area is clipped by its device context.
                    g.FillRectangle(bg, new Rectangle(rightEdge, 0, Width - rightEdge, 50));
                }
            }

            // Each GetDC must be matched by ReleaseDC after the Graphics built on it has been
            // disposed, which the using block above has already done.
            Win32.ReleaseDC(header, dc);
        }

        private void TmrPaintTopRightCorner_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stops the timer so this tick runs once until the next paint restarts it.
            tmrPaintTopRightCorner.Enabled = false;

            if (!paintTopRightCornerInvoking)
            {
                paintTopRightCornerInvoking = true;

                try
                {
                    // BeginInvoke queues the fill on the UI thread that owns the header window and
                    // returns without waiting.
                    BeginInvoke(new System.Windows.Forms.MethodInvoker(() =>
                    {
                        ActualPaintTopRightCorner();
                        paintTopRightCornerInvoking = false;
                    }));
                }
                catch
                {
                    // If BeginInvoke throws, for example when the control has no handle, the flag
                    // is cleared so later ticks can try again.
                    paintTopRightCornerInvoking = false;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (suspendPaint)
                return;

            // Instances tagged "LV_GROUP" leave drawing to the native control.
            if (Tag != null && Tag.Equals("LV_GROUP"))
                return;
     
            if (View == View.Tile || View == View.Details)
            {
                // Clears the whole client area first, because the code below draws only item
                // content and not empty space.
                e.Graphics.Clear(Enabled ? ThemePaint.BackColor.ListView.Normal() : ThemePaint.BackColor.ListView.Disabled());

                var columns = ColumnsByDisplayOrder;

                // Keyed by display position 0..n-1, each holding that column's x range; widths 100
                // and 50 give cols[0] at x 0 to 100 and cols[1] at x 100 to 150.
                var cols = new Dictionary<int, Rectangle>();

                var left = 0;

                foreach (ColumnHeader col in columns)
                {
                    cols.Add(cols.Count, new Rectangle(left, 0, col.Width, CHECKBOX_OFFSET));

                    left += col.Width;
                }

                var visibleItems = 0;

                // In Tile view this stays 0, so no items are skipped below.
                if ((View == View.Details || View == View.List) && TopItem != null && ClientRectangle.Height > 0 && TopItem.Bounds.Height > 0)
                {
                    // Rows that fit in the client area plus 20 extra; a height of 400 and rows of
                    // 20 px give 40.
                    visibleItems = ClientRectangle.Height / TopItem.Bounds.Height + 20;
                }

                using (var brush = new SolidBrush(Enabled ? ThemePaint.SelectedColor.Normal() : ThemePaint.SelectedColor.Disabled()))
                using (var brushText = new SolidBrush(Enabled ? ThemePaint.ForeColor.GroupBox.Normal() : ThemePaint.ForeColor.GroupBox.Disabled()))
                using (var font = new Font(Font.Name, Font.Size, FontStyle.Regular))
                using (var fontb = new Font(Font.Name, Font.Size, FontStyle.Bold))
                using (var penLine = new Pen(Enabled ? ThemePaint.BorderColor.ListView.Body() : ThemePaint.BorderColor.GroupBox.Disabled()))
                {
                    foreach (ListViewItem item in Items)
                    {
                        if (item == null)
                        {
                            continue;
                        }

                        // With TopItem at index 50 and 40 visible rows, items 31 through 90 are
                        // drawn and the rest are skipped.
                        if (visibleItems > 0 && (item.Index <= TopItem.Index - 20 || item.Index > TopItem.Index + visibleItems))
                        {
                            continue;
                        }

                        if (Enabled && item.Selected)
                        {
                            // With check boxes the highlight starts past the box column, and it is
                            // at least as wide as the client area so it covers the full row.
                            e.Graphics.FillRectangle(brush, new Rectangle(CheckBoxes ? item.Bounds.X + CHECKBOX_OFFSET : item.Bounds.X, item.Bounds.Y, Math.Max(item.Bounds.Width, ClientRectangle.Width), item.Bounds.Height));
                        }

                        var left2 = item.Bounds.Left;

                        // The image is drawn only when the first column is wider than the image
                        // plus a 4 px gap; left2 then moves past whatever was drawn.
                        if (item.ImageList != null && !string.IsNullOrEmpty(item.ImageKey) && Columns[0].Width > item.ImageList.ImageSize.Width + 4)
                        {
                            try
                            {
                                e.Graphics.DrawImage(item.ImageList.Images[item.ImageKey], new Point { X = item.Bounds.X, Y = item.Bounds.Y + (item.Bounds.Height - item.ImageList.ImageSize.Height) / 2 });

                                left2 += item.ImageList.ImageSize.Width + 4;
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                        else if (CheckBoxes && Columns[0].Width > CHECKBOX_OFFSET)
                        {
                            // A 13 × 13 box centered vertically in the row, placed 6 px into the
                            // reserved check box space.
                            e.Graphics.DrawImageUnscaledAndClipped(item.Checked ? Resources.checkbox_new_selected : Resources.checkbox_new_unselected, new Rectangle(left2 + 6, item.Bounds.Y + (item.Bounds.Height - 13) / 2, 13, 13));

                            left2 += CHECKBOX_OFFSET;
                        }

                        try
                        {
                            // Sub-item 0 normally carries the item text, so in Details view this
                            // draws only when the two texts differ, and otherwise the sub-item
                            // loop below draws it.
                            if (!string.IsNullOrEmpty(item.Text) && (View == View.Tile || (columns != null && columns.Any() && columns.ElementAt(0).Width > 0 && !item.Text.Equals(item.SubItems[0].Text))))
                            {
                                e.Graphics.DrawString(item.Text, item.Font.Bold ? fontb : font, brushText,
                                    new RectangleF(left2 + 3, item.Bounds.Y, item.Bounds.Width, item.Bounds.Height),
                                    new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center });
                            }

                        }
                        catch
                        {
                            // ignored
                        }

                        // Tile view shows only the image and the item text, so sub-items and grid
                        // lines are skipped.
                        if (View == View.Tile)
                        {
                            continue;
                        }

                        // The item's left edge shifts as the list scrolls sideways, so adding it
                        // to column offsets keeps the text in step with the header.
                        var left3 = item.Bounds.Left;

                        // Sub-items are paired with Columns by creation index, and each is then
                        // placed by its column's DisplayIndex.
                        for (var i = 0; i < item.SubItems.Count; i++)
                        {
                            if (i >= Columns.Count)
                            {
                                break;
                            }

                            var subItem = item.SubItems[i];
                            var col = Columns[i];

                            if (subItem.Text != null && !string.IsNullOrEmpty(subItem.Text))
                            {
                                // Drawn only when the column has width and its start is not left
                                // of where the image or check box ended, so text does not overlap
                                // them.
                                if (cols[col.DisplayIndex].Width > 0 && (col.DisplayIndex == 0 ? cols[col.DisplayIndex].Width > left2 : left3 + cols[col.DisplayIndex].Left >= left2))
                                {
                                    // A sub-item color that differs from the control's ForeColor
                                    // wins; otherwise the theme's text color is used.
                                    var color = subItem.ForeColor != ForeColor
                                        ? subItem.ForeColor
                                        : Enabled ? ThemePaint.ForeColor.GroupBox.Normal() : ThemePaint.ForeColor.GroupBox.Disabled();
                                    // Content starts 3 px inside the column; the first displayed
                                    // column also skips the check box space or the image width.
                                    var left4 = cols[col.DisplayIndex].Left + 3;

                                    if (col.DisplayIndex == 0)
                                    {
                                        if (CheckBoxes)
                                        {
                                            left4 += CHECKBOX_OFFSET;
                                        }
                                        else if (item.ImageList != null && !string.IsNullOrEmpty(item.ImageKey))
                                        {
                                            left4 += item.ImageList.ImageSize.Width;
                                        }
                                    }

                                    // The width is trimmed by the same indent: a column at x 100,
                                    // 80 px wide, gives x 103 and width 77; with check boxes the
                                    // first column at x 0 gives x 27 and width 53.
                                    var rect = new RectangleF(left4 + left3, item.Bounds.Y, cols[col.DisplayIndex].Width - (left4 - cols[col.DisplayIndex].Left), item.Bounds.Height);

                                    if (rect.Width > 0)
                                    {
                                        using (var brushText2 = new SolidBrush(color))
                                        {
                                            // The last displayed column is always left aligned;
                                            // NoWrap keeps the text on one line.
                                            e.Graphics.DrawString(subItem.Text, subItem.Font.Bold ? fontb : font, brushText2, rect, new StringFormat { Alignment = col.TextAlign == HorizontalAlignment.Left || col.DisplayIndex == Columns.Count - 1 ? StringAlignment.Near : col.TextAlign == HorizontalAlignment.Center ? StringAlignment.Center : StringAlignment.Far, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap });
                                        }
                                    }
                                }
                            }
                            else if (subItem.BackColor != BackColor)
                            {
                                // An empty sub-item with its own back color still has its cell
                                // filled so the color shows.
                                using (var brushText2 = new SolidBrush(subItem.BackColor))
                                {
                                    e.Graphics.FillRectangle(brushText2, new RectangleF(left3 + cols[col.DisplayIndex].Left, item.Bounds.Y, cols[col.DisplayIndex].Width, item.Bounds.Height));
                                }
                            }

                            if (GridLines && col.DisplayIndex < cols.Count)
                            {
                                // Each line runs from the item's top to the bottom of the client
                                // area, at one pixel left of the column start.
                                e.Graphics.DrawLine(penLine, new Point(left3 + cols[col.DisplayIndex].Left - 1, item.Bounds.Y), new Point(left3 + cols[col.DisplayIndex].Left - 1, ClientRectangle.Y + ClientRectangle.Height));

                                // Only the last displayed column gets a line on its right edge as
                                // well.
                                if (col.DisplayIndex == Columns.Count - 1)
                                {
                                    e.Graphics.DrawLine(penLine, new Point(left3 + cols[col.DisplayIndex].Left + cols[col.DisplayIndex].Width - 1, item.Bounds.Y), new Point(left3 + cols[col.DisplayIndex].Left + cols[col.DisplayIndex].Width - 1, ClientRectangle.Y + ClientRectangle.Height));
                                }
                            }
                        }
                    }
                }

                if (GridLines && Items.Count > 0)
                {
                    using (var penLine = new Pen(Enabled ? ThemePaint.BorderColor.ListView.Body() : ThemePaint.BorderColor.GroupBox.Disabled()))
                    {
                        // If the top row's top is not positive, the lines start one row lower;
                        // with no TopItem they start at 16 with a 16 px step.
                        var top = TopItem != null ? TopItem.Bounds.Top > 0 ? TopItem.Bounds.Top : TopItem.Bounds.Top + TopItem.Bounds.Height : 16;
                        var height = TopItem?.Bounds.Height ?? 16;

                        // A zero row height would keep top from ever growing, so no lines are
                        // drawn in that case.
                        if (height > 0)
                        {
                            while (top < ClientRectangle.Height)
                            {
                                e.Graphics.DrawLine(penLine, new Point(ClientRectangle.X, top), new Point(ClientRectangle.X + ClientRectangle.Width, top));

                                top += height;
                            }
                        }
                    }
                }
            }
            else if (View == View.LargeIcon)
            {
                using (var brush = new SolidBrush(Enabled ? ThemePaint.SelectedColor.Normal() : ThemePaint.SelectedColor.Disabled()))
                using (var brushText = new SolidBrush(Enabled ? ThemePaint.ForeColor.GroupBox.Normal() : ThemePaint.ForeColor.GroupBox.Disabled()))
                {
                    foreach (ListViewItem item in Items)
                    {
                        if (item == null)
                        {
                            continue;
                        }

                        if (Enabled && item.Selected)
                        {
                            // A fixed 100 px high highlight, whatever the item's own bounds
                            // height.
                            e.Graphics.FillRectangle(brush, new Rectangle(item.Bounds.X, item.Bounds.Y, item.Bounds.Width, 100));
                        }

                        if (item.ImageList != null && !string.IsNullOrEmpty(item.ImageKey))
                        {
                            try
                            {
                                // The icon is centered horizontally in the item's bounds and
                                // placed at its top.
                                e.Graphics.DrawImage(item.ImageList.Images[item.ImageKey], new Point { X = item.Bounds.X + (item.Bounds.Width - item.ImageList.ImageSize.Width) / 2, Y = item.Bounds.Y });
                            }
                            catch
                            {
                                // ignored
                            }
                        }

                        if (!string.IsNullOrEmpty(item.Text))
                        {
                            try
                            {
                                // With no ImageList the label is placed as for an image of height 0.
                                int imageHeight = item.ImageList?.ImageSize.Height ?? 0;
                                e.Graphics.DrawString(item.Text, Font, brushText,
                                    new RectangleF(item.Bounds.X + 3, item.Bounds.Y + imageHeight - 5, item.Bounds.Width, 100 - imageHeight),
                                    new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Near });

                               
                            }
                            catch
                            {
                                // ignore
                            }

                               
                        }
                    }
                }
            }

            // Header drawing can leave the area past the last column unpainted, so every paint
            // schedules a fill of that strip.
            PaintTopRightCorner();
        }

        protected override void OnItemSelectionChanged(ListViewItemSelectionChangedEventArgs e)
        {
            // Selection highlights are drawn in OnPaint, so a selection change needs a full
            // repaint.
            Invalidate();
            base.OnItemSelectionChanged(e);
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            Invalidate();
            base.OnColumnWidthChanged(e);
        }

        protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e)
        {
            // Repainting while the drag is still going keeps the rows lined up with the header.
            Invalidate();
            base.OnColumnWidthChanging(e);
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            // Only records the column; the sort arrow is drawn in the next header paint, using the
            // Sorting value as it is then.
            clickedColumnIndex = e.Column;

            // Passing true invalidates child windows too, so the header gets redrawn along with
            // the rows.
            Invalidate(true);

            base.OnColumnClick(e);
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            // The original theme draws only the column in e.Bounds, with system colors and a
            // separator on its left.
            if (MelbenoThemeManager.CurrentTheme == MelbenoTheme.OriginalTheme)
            {
                e.Graphics.FillRectangle(SystemBrushes.Menu, e.Bounds);
                e.Graphics.DrawLine(SystemPens.GradientInactiveCaption, e.Bounds.X - 1, 0, e.Bounds.X - 1, e.Bounds.Height);

                if (Columns[e.ColumnIndex].DisplayIndex == Columns.Count - 1)
                {
                    e.Graphics.DrawLine(SystemPens.GradientInactiveCaption, e.Bounds.X + e.Bounds.Width - 1, 0, e.Bounds.X + e.Bounds.Width - 1, e.Bounds.Height);
                }

                var alignHeader = new StringFormat
                {
                    Alignment = e.Header.TextAlign == HorizontalAlignment.Left || e.Header.DisplayIndex == Columns.Count - 1 ? StringAlignment.Near : e.Header.TextAlign == HorizontalAlignment.Center ? StringAlignment.Center : StringAlignment.Far,
                    LineAlignment = StringAlignment.Center,
                    FormatFlags = StringFormatFlags.NoWrap
                };

                // A 3 px indent for left and right aligned text; centered text needs none.
                var indent = alignHeader.Alignment != StringAlignment.Center ? 3 : 0;

                var headerRect = new RectangleF(e.Bounds.X + indent, 0, e.Bounds.Width - indent, e.Bounds.Height);

                if (headerRect.Width > 0)
                {
                    using (var headerFont = new Font(Font.Name, Font.Size))
                    using (var headerBrush = new SolidBrush(ForeColor))
                    {
                        e.Graphics.DrawString(e.Header.Text, headerFont, headerBrush, headerRect, alignHeader);
                    }
                }
            }
            else
            {
                // The other themes clear the header and redraw every column in display order on
                // each call, moving x along by each column's width.
                e.Graphics.Clear(ThemePaint.BackColor.ListView.Title());

                var x = ClientRectangle.Left;

                var columnsd = ColumnsByDisplayOrder;

                using (var brush = new SolidBrush(Enabled ? ThemePaint.ForeColor.GroupBox.Normal() : ThemePaint.ForeColor.GroupBox.Disabled()))
                using (var sortarrowbrush = new SolidBrush(Enabled ? ThemePaint.BackColor.ComboBox.Arrow.Normal() : ThemePaint.BackColor.ComboBox.Arrow.Disabled()))
                {
                    foreach (ColumnHeader col in columnsd)
                    {
                        if (col.Width > 0)
                        {
                            var aligndch = new StringFormat
                            {
                                Alignment = col.TextAlign == HorizontalAlignment.Left || col.DisplayIndex == columnsd.Count() - 1 ? StringAlignment.Near : col.TextAlign == HorizontalAlignment.Center ? StringAlignment.Center : StringAlignment.Far,
                                LineAlignment = StringAlignment.Center,
                                FormatFlags = StringFormatFlags.NoWrap
                            };

                            var xindent = aligndch.Alignment != StringAlignment.Center ? 3 : 0;

                            var rect = new RectangleF(x + xindent, 0, col.Width - xindent, e.Bounds.Height);

                            if (rect.Width > 0)
                            {
                                using (var font = new Font(Font.Name, Font.Size))
                                {
                                    e.Graphics.DrawString(col.Text, font, brush, rect, aligndch);
                                }
                            }
                        }

                        // Compared against col.Index because ColumnClickEventArgs.Column is a
                        // creation index, not a display position.
                        if (clickedColumnIndex == col.Index)
                        {
                            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                            if (Sorting == SortOrder.Ascending)
                            {
                                // The arrow sits in a 7 × 4 box at the top of the header, starting
                                // just past the column's middle.
                                using (var path = BuildTriangleUp(new Rectangle(x + 1 + col.Width/2, 0, 7, 4)))
                                {
                                    e.Graphics.FillPath(sortarrowbrush, path);
                                }
                            }
                            else if (Sorting == SortOrder.Descending)
                            {
                                using (var path = BuildTriangleDown(new Rectangle(x + 1 + col.Width/2, 0, 7, 4)))
                                {
                                    e.Graphics.FillPath(sortarrowbrush, path);
                                }
                            }
                        }

                        x += col.Width;

                        using (var pen = new Pen(ThemePaint.BorderColor.ListView.Title(), 1F))
                        {
                            // The separator is drawn 1 px left of the next column's start, after x
                            // has moved past this column.
                            e.Graphics.DrawLine(pen, new Point(x - 1, e.Bounds.Y), new Point(x - 1, e.Bounds.Y + e.Bounds.Height));
                        }
                    }

                    PaintTopRightCorner();
                }
            }
        }

        /// <summary>
        /// The caller owns and disposes the returned path. Integer division makes both margins 0
        /// below a 10 px width or height.
        /// </summary>
        private GraphicsPath BuildTriangleDown(Rectangle bounds)
        {
            var per = bounds.Width / 10;
            var heightper = bounds.Height / 10;
            // For the 7 × 4 arrow box, per and heightper are 0 and halfWidth is 3, so the corners
            // are (L, T), (L+6, T) and (L+3, T+4).
            var halfWidth =  Math.Max(0, (bounds.Width / 2) - per);

            var pathCastIcon = new GraphicsPath();

            pathCastIcon.AddLine(new Point(bounds.Left + per, bounds.Top + heightper), new Point(bounds.Left + per + 2 * halfWidth, bounds.Top + heightper));
            pathCastIcon.AddLine(new Point(bounds.Left + per + 2 * halfWidth, bounds.Top + heightper), new Point(bounds.Left + per + halfWidth, bounds.Bottom - heightper));

            // Closing the figure adds the third side, joining the tip back to the first corner.
            pathCastIcon.CloseAllFigures();

            return pathCastIcon;
        }

        /// <summary>
        /// Mirrors BuildTriangleDown: the base runs along the bottom and the tip is at the top.
        /// </summary>
        private GraphicsPath BuildTriangleUp(Rectangle bounds)
        {
            var per = bounds.Width / 10;
            var heightper = bounds.Height / 10;
            var halfWidth = Math.Max(0, (bounds.Width / 2) - per);

            var pathCastIcon = new GraphicsPath();
            // For the 7 × 4 box the corners are (L, T+4), (L+6, T+4) and (L+3, T).
            pathCastIcon.AddLine(new Point(bounds.Left + per, bounds.Bottom - heightper), new Point(bounds.Left + per + 2 * halfWidth, bounds.Bottom - heightper));
            pathCastIcon.AddLine(new Point(bounds.Left + per + 2 * halfWidth, bounds.Bottom - heightper), new Point(bounds.Left + per + halfWidth, bounds.Top + heightper));

            pathCastIcon.CloseAllFigures();

            return pathCastIcon;
        }
    }
}
