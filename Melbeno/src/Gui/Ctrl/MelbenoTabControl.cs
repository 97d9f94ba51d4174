/*
 * Extends the tab control with hiding and disabling of pages by name, optional suppression of
 * selection events, and themed painting of the tabs. The first call to SetTabPageVisible or
 * SetTabPageEnabled snapshots the current pages into dicVisibleTabPage and records each page's
 * starting index in dicKeyIndex. Hiding a page moves it to dicInvisibleTabPage, and
 * ArrangeTabPagesOrder then rebuilds TabPages from the visible dictionary. Disabled pages cannot
 * be selected because OnSelecting cancels the change. Under a non-Normal theme OnPaint draws the
 * separator line and each tab itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Melbeno.Theme;
using Melbeno.Theme.Drawing;

namespace Melbeno.Gui.Ctrl
{
    public class MelbenoTabControl : TabControl
    {
        /// <summary>
        /// When true, OnSelectedIndexChanged returns before the base call, so SelectedIndexChanged
        /// handlers are not raised.
        /// </summary>
        public bool IsSuppressSelectedIndexChangedEvent { get; set; }
        /// <summary>
        /// When true, OnSelecting cancels every tab change.
        /// </summary>
        public bool IsSuppressSelectingEvent { get; set; }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (IsSuppressSelectedIndexChangedEvent)
                return;

            base.OnSelectedIndexChanged(e);
        }

        private Dictionary<string, TabPage> dicVisibleTabPage = new Dictionary<string, TabPage>();
        private Dictionary<string, TabPage> dicInvisibleTabPage = new Dictionary<string, TabPage>();
        /// <summary>
        /// Maps each page name to its index in TabPages at the first Initialize call. Only
        /// Initialize fills it, and it fixes both the order used by ArrangeTabPagesOrder and the
        /// meaning of the index passed to SetTabPageEnabled.
        /// </summary>
        private Dictionary<string, int> dicKeyIndex = new Dictionary<string, int>();
        private List<TabPage> lstDisabledTabPage = new List<TabPage>();
        private bool blnInitialized = false;

        public MelbenoTabControl()
        {
            if (MelbenoThemeManager.CurrentTheme != MelbenoTheme.Normal)
            {
                SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
                IsSuppressSelectedIndexChangedEvent = false;
                IsSuppressSelectingEvent = false;
            }
        }

        /// <summary>
        /// Runs once. Page names become dictionary keys, so they must be unique, or Add throws and
        /// blnInitialized stays false. Pages added to TabPages after this call are not tracked, so
        /// the next rebuild drops them.
        /// </summary>
        private void Initialize()
        {
            if (!blnInitialized)
            {
                dicVisibleTabPage.Clear();
                dicInvisibleTabPage.Clear();
                for (int i = 0; i < TabPages.Count; i++)
                {
                    dicVisibleTabPage.Add(TabPages[i].Name, TabPages[i]);
                    dicKeyIndex.Add(TabPages[i].Name, i);
                }
                blnInitialized = true;
            }
        }

        public void SetTabPageVisible(string key, bool visible)
        {
            Initialize();
            // Only a real state change does anything; an unknown key, or a page already in the
            // requested state, is ignored.
            if (visible && HasTabPageInDicInvisible(key))
            {
                SetTabPageVisibleHandler(key, true);
            }
            else if (!visible && HasTabPageInDicVisible(key))
            {
                SetTabPageVisibleHandler(key, false);
            }
        }

        private void SetTabPageVisibleHandler(string key, bool visible)
        {
            if (visible)
            {
                // The page moves between the two dictionaries before the rebuild, so the rebuild
                // sees it in its new state.
                dicVisibleTabPage.Add(key, dicInvisibleTabPage[key]);
                dicInvisibleTabPage.Remove(key);
                ArrangeTabPagesOrder();
            }
            else
            {
                dicInvisibleTabPage.Add(key, dicVisibleTabPage[key]);
                dicVisibleTabPage.Remove(key);
                ArrangeTabPagesOrder();
            }
        }

        private void ArrangeTabPagesOrder()
        {
            // TabPages is emptied and then refilled by walking the keys of dicKeyIndex and adding
            // each page found in dicVisibleTabPage; hidden pages stay only in dicInvisibleTabPage.
            TabPages.Clear();
            foreach (string key in dicKeyIndex.Keys)
            {
                TabPage tab1 = null;
                if (dicInvisibleTabPage.TryGetValue(key, out tab1))
                {
                    TabPages.RemoveByKey(key);
                }

                TabPage tab2 = null;
                if (dicVisibleTabPage.TryGetValue(key, out tab2))
                {
                    TabPages.Add(tab2);
                }
            }
        }

        public void SetTabPageEnabled(string key, bool enabled)
        {
            Initialize();
            // Only visible pages are changed; a hidden page's enabled state is left as it is.
            if (HasTabPageInDicVisible(key))
            {
                SetTabPageEnabledHandler(dicVisibleTabPage[key], enabled);
            }
        }

        /// <summary>
        /// The index is the page's position when Initialize ran, not its current position: with
        /// pages A, B and C and B hidden, index 2 still means C.
        /// </summary>
        public void SetTabPageEnabled(int index, bool enabled)
        {
            Initialize();
            if (!dicKeyIndex.ContainsValue(index))
                return;

            foreach (var item in dicKeyIndex)
            {
                if (item.Value == index)
                {
                    SetTabPageEnabled(item.Key, enabled);
                    break;
                }
            }
        }

        /// <summary>
        /// Disabling a page twice adds it to lstDisabledTabPage twice, and one later enable removes
        /// only one of those entries.
        /// </summary>
        private void SetTabPageEnabledHandler(TabPage tab, bool enabled)
        {
            tab.Enabled = enabled;
            if (enabled)
            {
                lstDisabledTabPage.Remove(tab);
            }
            else
            {
                lstDisabledTabPage.Add(tab);
            }
            Invalidate();
        }

        private bool HasTabPageInDicVisible(string key)
        {
            return dicVisibleTabPage.ContainsKey(key);
        }

        private bool HasTabPageInDicInvisible(string key)
        {
            return dicInvisibleTabPage.ContainsKey(key);
        }

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            if (IsSuppressSelectingEvent)
            {
                e.Cancel = true;
                return;
            }

            // Selecting a disabled page is cancelled before the base call, so Selecting handlers
            // already see Cancel set to true.
            if (e.TabPage != null && !e.TabPage.Enabled)
            {
                e.Cancel = true;
            }
            base.OnSelecting(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (MelbenoThemeManager.CurrentTheme == MelbenoTheme.Normal)
            {
                base.OnPaint(e);
                return;
            }
           
            Graphics graphics = e.Graphics;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            graphics.Clear(Enabled ? ThemePaint.BackColor.TabControl.Normal() : ThemePaint.BackColor.TabControl.Disabled());

            using (Pen pen = new Pen(ThemePaint.BorderColor.TabControl.Normal(), 1))
            {
                // For Top alignment the separator sits below the tab strip, so an ItemSize.Height
                // of 24 gives y = 25. Every other alignment draws the line at Height -
                // ItemSize.Height - 2.
                int y = Alignment == TabAlignment.Top ? ItemSize.Height + 1 : Height - ItemSize.Height - 2;
                graphics.DrawLine(pen, 2, y, Width - 3, y);
            }

            for (int i = 0; i < TabCount; i++)
            {
                Rectangle rect = GetTabRect(i);

                // Each tab rectangle is trimmed by 6 pixels of width. The selected tab is filled
                // with the selection color; the others are only outlined and are one pixel shorter
                // so the outline fits.
                if (i == SelectedIndex)
                {
                    rect = new Rectangle(rect.X, rect.Y, rect.Width - 6, rect.Height);
                    using (SolidBrush backBrush = new SolidBrush(
                        Enabled ? ThemePaint.SelectedColor.Normal() : ThemePaint.SelectedColor.Disabled()))
                    {
                        graphics.FillRectangle(backBrush, rect);
                    }
                }
                else
                {
                    rect = new Rectangle(rect.X, rect.Y, rect.Width - 6, rect.Height - 1);
                    using (Pen borderPen = new Pen(ThemePaint.BorderColor.TabControl.Normal()))
                    {
                        graphics.DrawRectangle(borderPen, rect);
                    }
                }

                // Text is white on the selected tab of an enabled control and uses the TabControl
                // Normal color on the other tabs; when the control is disabled, every tab uses the
                // Disabled color.
                using (SolidBrush foreBrush = new SolidBrush(
                        Enabled ? i == SelectedIndex ? Color.White : ThemePaint.ForeColor.TabControl.Normal() : ThemePaint.ForeColor.TabControl.Disabled()))
                {
                    graphics.DrawString(TabPages[i].Text, Font, foreBrush,
                        rect, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                }
            }
        }

        /// <summary>
        /// Cleans up only once. After disposal the collections are null, so the page methods must
        /// not be called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    dicVisibleTabPage.Clear();
                    dicVisibleTabPage = null;
                    dicInvisibleTabPage.Clear();
                    dicInvisibleTabPage = null;
                    dicKeyIndex.Clear();
                    dicKeyIndex = null;
                    lstDisabledTabPage.Clear();
                    lstDisabledTabPage = null;
                }
                base.Dispose(disposing);
            }
        }
    }
}
