/*
 * Walks a Windows Forms control tree depth-first, returning each control before its children and
 * descending into group boxes, panels, tab controls, picture boxes, menu strips and tool strip
 * item wrappers through a child instance held in currentNestedEnumerator. The object is both the
 * sequence and its own cursor, so GetEnumerator returns this. The name indexer, int indexer, Count
 * and GetControls all call Reset and rewind that shared cursor before building their results. Menu
 * strips and tool strip items are walked through a ContainerHelper.MenuItemControl wrapper that
 * the instance creates and disposes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Melbeno.Gui
{
    public class NestedControlEnumerator : IEnumerator<System.Windows.Forms.Control>, IEnumerable<System.Windows.Forms.Control>
    {
        /// <summary>
        /// Walks the given control's Controls collection; the control is not owned, so Dispose
        /// leaves it alone.
        /// </summary>
        public NestedControlEnumerator(System.Windows.Forms.Control control)
        {
            this.control = control;
            controlEnumerator = control.Controls.GetEnumerator();
        }

        /// <summary>
        /// The wrapper is created here, so mustDisposeControl makes Dispose release it.
        /// </summary>
        public NestedControlEnumerator(MenuStrip menu)
        {
            mustDisposeControl = true;
            control = new ContainerHelper.MenuItemControl(menu);
            controlEnumerator = ((ContainerHelper.MenuItemControl)control).Controls.GetEnumerator();
        }

        public NestedControlEnumerator(ToolStripItem menuItem)
        {
            mustDisposeControl = true;
            control = new ContainerHelper.MenuItemControl(menuItem);
            controlEnumerator = ((ContainerHelper.MenuItemControl)control).Controls.GetEnumerator();
        }

        /// <summary>
        /// While a child walk is active, its item is returned instead of this level's item.
        /// </summary>
        System.Windows.Forms.Control IEnumerator<System.Windows.Forms.Control>.Current
        {
            get
            {
                if (currentNestedEnumerator != null)
                    return (System.Windows.Forms.Control)currentNestedEnumerator.Current;
                else
                    return (System.Windows.Forms.Control)controlEnumerator.Current;
            }
        }

        public object Current
        {
            get
            {
                if (currentNestedEnumerator != null)
                    return (System.Windows.Forms.Control)currentNestedEnumerator.Current;
                else
                    return (System.Windows.Forms.Control)controlEnumerator.Current;
            }
        }

        /// <summary>
        /// Dispose(false) releases nothing and only sets the disposed flag.
        /// </summary>
        ~NestedControlEnumerator()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, the active child walk is disposed, and it disposes its own child in
        /// turn. The owned wrapper is also disposed. The disposed flag makes repeat calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
                if (disposing)
                {
                    if (currentNestedEnumerator != null)
                        currentNestedEnumerator.Dispose();
                    if (mustDisposeControl)
                        if (control != null)
                            control.Dispose();
                }
            disposed = true;
        }

        private System.Windows.Forms.Control control;
        private NestedControlEnumerator currentNestedEnumerator = null;
        private IEnumerator controlEnumerator = null;
        private bool disposed;
        /// <summary>
        /// True when the last MoveNext stopped on an item at this level, so the next call may
        /// descend into that item.
        /// </summary>
        private bool currentIsValid = false;
        private bool mustDisposeControl = false;

        /// <summary>
        /// Example: for a form holding Panel P with children A and B, followed by button C, the
        /// calls return P, then A and B through a child walk, then C.
        /// </summary>
        public bool MoveNext()
        {
            bool result = false;
            if (currentNestedEnumerator != null)
            {
                // Once the child walk runs out, it is dropped, and control falls through to
                // advance this level.
                if (!(result = currentNestedEnumerator.MoveNext()))
                {
                    currentNestedEnumerator.Dispose();
                    currentNestedEnumerator = null;
                }
            }
            else
            {
                if (currentIsValid)
                {
                    // Controls of any other type are returned but never descended into.
                    if ((controlEnumerator.Current is GroupBox) || (controlEnumerator.Current is Panel) || (controlEnumerator.Current is TabControl) || (controlEnumerator.Current is MenuStrip) || controlEnumerator.Current is PictureBox)
                    {
                        // The recursive call fetches the first child of the new child walk.
                        // A menu strip is walked through its items, which its Controls collection lacks.
                        currentNestedEnumerator = controlEnumerator.Current is MenuStrip menuStrip
                            ? new NestedControlEnumerator(menuStrip)
                            : new NestedControlEnumerator((System.Windows.Forms.Control)controlEnumerator.Current);
                        result = MoveNext();
                    }
                    else if (currentIsValid && (controlEnumerator.Current is ContainerHelper.MenuItemControl) && ((ContainerHelper.MenuItemControl)controlEnumerator.Current).IsToolStripItem)
                    {
                        // A wrapper flagged as a tool strip item gets a child walk built from the
                        // ToolStripItem it is cast to.
                        currentNestedEnumerator = new NestedControlEnumerator((ToolStripItem)(ContainerHelper.MenuItemControl)controlEnumerator.Current);
                        result = MoveNext();
                    }
                }
            }

            // Runs when no child walk produced an item.
            if (!result)
                result = controlEnumerator.MoveNext(); // Continue with current control enumerator

            // An MdiClient ends the walk of the level where it appears, so its later siblings are
            // not returned.
            if (result)
                if (Current is MdiClient)
                    result = false;
            // This is set before the TabPage check so that the recursive call treats the tab page
            // as valid. Because TabPage derives from Panel, that call descends into it, and the
            // tab page's children are returned without the page itself.
            currentIsValid = result;

            if (result)
                if (Current is TabPage)
                    result = MoveNext();
            
            return result;
        }
        /// <summary>
        /// Only the walk position is cleared; the owned wrapper stays alive.
        /// </summary>
        public void Reset()
        {
            if (currentNestedEnumerator != null)
                currentNestedEnumerator.Dispose();
            currentNestedEnumerator = null;
            controlEnumerator.Reset();
            currentIsValid = false;
        }

        /// <summary>
        /// Returning this means only one pass can run at a time. A foreach over the object disposes
        /// it when the loop ends.
        /// </summary>
        System.Collections.Generic.IEnumerator<System.Windows.Forms.Control> IEnumerable<System.Windows.Forms.Control>.GetEnumerator()
        {
            return this;
        }

        public IEnumerator GetEnumerator()
        {
            return this;
        }

        /// <summary>
        /// Looks up a direct child by key first, then searches every nested control by Name. If
        /// both fail, it looks for a public field of that name on the control's type and wraps an
        /// array value in a ControlArray. Otherwise it returns null.
        /// </summary>
        public System.Windows.Forms.Control this[string name]
        {
            get
            {
                System.Windows.Forms.Control foundControl = control.Controls[name];
                if (foundControl == null)
                {
                    // Rebuilding the dictionary resets the shared cursor, so any walk in progress
                    // restarts.
                    IDictionary<string, System.Windows.Forms.Control> nestedControls = GetNestedControls();

                    if (nestedControls.ContainsKey(name))
                        foundControl = nestedControls[name];

                    if (foundControl == null)
                    {
                        System.Type typeControl = control.GetType();
                        System.Reflection.FieldInfo fieldControl = typeControl.GetField(name);
                        if (fieldControl != null)
                        {
                            object value = fieldControl.GetValue(control);
                            if (value is System.Array)
                                return new ContainerHelper.ControlArray((Array)value);
                        }
                    }

                }
                return foundControl;
            }
        }

        /// <summary>
        /// The flattened list is rebuilt on each call, and an index out of range throws from the
        /// list.
        /// </summary>
        public System.Windows.Forms.Control this[int index]
        {
            get
            {
                IList<System.Windows.Forms.Control> nestedControls = GetIndexedNestedControls();
                return nestedControls[index];
            }
        }
        
        public int Count
        {
            get
            {
                return GetIndexedNestedControls().Count;
            }
        }
        
        /// <summary>
        /// The index refers to the Controls collection of the deepest active child walk, not to a
        /// position in the flattened order.
        /// </summary>
        public void RemoveAt(int i)
        {
            if (currentNestedEnumerator != null)
            {
                currentNestedEnumerator.RemoveAt(i);
            }
            else
            {
                control.Controls.RemoveAt(i);
            }

        }
        /// <summary>
        /// Keys are control names, so a later control overwrites an earlier one with the same name,
        /// and unnamed controls share one key.
        /// </summary>
        private IDictionary<string, System.Windows.Forms.Control> GetNestedControls()
        {
            IDictionary<string, System.Windows.Forms.Control> nestedControls = new SortedDictionary<string, System.Windows.Forms.Control>();
            // Reset is needed because the loop below reuses this same instance.
            this.Reset();

            // MoveNext, not foreach: foreach would dispose this instance and the wrapper it owns.
            while (this.MoveNext())
                nestedControls[((System.Windows.Forms.Control)this.Current).Name] = (System.Windows.Forms.Control)this.Current;
            

            return nestedControls;
        }

        /// <summary>
        /// The list follows walk order, so index 0 is the first child of the root control.
        /// </summary>
        private IList<System.Windows.Forms.Control> GetIndexedNestedControls()
        {
            IList<System.Windows.Forms.Control> nestedControls = new List<System.Windows.Forms.Control>();
            WeakReference gcCollectWeakReference = new WeakReference(nestedControls);
            this.Reset();

            while (this.MoveNext())
                nestedControls.Add((System.Windows.Forms.Control)this.Current);
            

            return nestedControls;
        }

        /// <summary>
        /// Same walk as GetIndexedNestedControls, returned as a non-generic IList.
        /// </summary>
        public IList GetControls()
        {
            IList nestedControls = new List<System.Windows.Forms.Control>();
            WeakReference gcCollectWeakReference = new WeakReference(nestedControls);
            this.Reset();

            while (this.MoveNext())
                nestedControls.Add((System.Windows.Forms.Control)this.Current);
            

            return nestedControls;
        }
    }
}
