/*
 * Keeps one tab-order manager per container in a static dictionary. The first call for a container
 * creates the manager, applies the scheme and registers it. Later calls reapply a new scheme to
 * the existing manager. Disposing the container removes its entry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Melbeno.Gui
{
    public static class AutoTabOrderProvider
    {
        public enum TabScheme
        {
            None,
            AcrossFirst,
            DownFirst
        }

        private static Dictionary<Control, TabOrderManager> _hookedContainers = new Dictionary<Control, TabOrderManager>();

        public static void AutoTabOrder(Control ctrlContainer, TabScheme tapOrderScheme = TabScheme.AcrossFirst)
        {
            if (_hookedContainers.ContainsKey(ctrlContainer))
            {
                // The cast maps by underlying value, so a member's position here must match its
                // counterpart in TabOrderManager.TabScheme: None is 0, AcrossFirst 1, DownFirst 2.
                _hookedContainers[ctrlContainer].SetTabOrder((TabOrderManager.TabScheme)tapOrderScheme);
            }
            else
            {
                var tabOrderManager = new TabOrderManager(ctrlContainer);
                tabOrderManager.SetTabOrder((TabOrderManager.TabScheme)tapOrderScheme);
                _hookedContainers[ctrlContainer] = tabOrderManager;
                // The static dictionary holds a strong reference to each container, so this
                // handler is what releases it.
                ctrlContainer.Disposed += ctrlContainer_Disposed;
            }
        }

        private static void ctrlContainer_Disposed(object sender, EventArgs e)
        {
            if (sender is Control ctrlContainer)
            {
                // Unhooking before removal keeps the static handler from holding any link to a
                // disposed control.
                ctrlContainer.Disposed -= ctrlContainer_Disposed;
                _hookedContainers.Remove(ctrlContainer);
            }
        }
    }
}
