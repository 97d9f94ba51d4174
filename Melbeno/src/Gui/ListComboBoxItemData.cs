/*
 * Wraps a display value and an attached value so a WinForms ListBox or ComboBox can hold both, and
 * offers static helpers that fill such controls and read the selection back. Callers usually fill
 * a control with InitializeCtrlWithData, then call GetCurrentSelectedData, GetCurrentSelectedItem,
 * GetCurrentSelectedItemData or FindItemDataIndex. Every reader casts with `as` to this exact
 * closed generic type, so the type arguments used to read must match those used to fill. The Data
 * reader falls back to a default value, while the Item and ItemData readers throw
 * NoneItemDataIsSetException.
 */
using System;
using System.Windows.Forms;

namespace Melbeno.Gui
{
    /// <summary>
    /// Pairs a displayed item with an attached value. List and combo boxes show the ToString of
    /// Item.
    /// </summary>
    public class ListComboBoxItemData<TObject, TAppendData>
    {
        /// <summary>
        /// Thrown by the Item and ItemData readers when SelectedItem is null or is not a wrapper
        /// with these exact type arguments.
        /// </summary>
        public class NoneItemDataIsSetException : ApplicationException
        {
            public NoneItemDataIsSetException(string message) : base(message) { }
            public NoneItemDataIsSetException() { }
        }


        public TObject Item
        {
            get { return _item; }
            set { _item = value; }
        }
        public TAppendData Data
        {
            get { return _data; }
            set { _data = value; }
        }

        TObject _item;
        TAppendData _data;

        public ListComboBoxItemData(TObject item, TAppendData data)
        {
            _item = item;
            _data = data;
        }
        /// <summary>
        /// Leaves Item at its default, which is null for a reference type, so ToString would throw
        /// once a control tries to display this entry.
        /// </summary>
        public ListComboBoxItemData()
        {
            _item = default(TObject);
            _data = default(TAppendData);
        }
        /// <summary>
        /// List and combo controls call this to get the text they show, so a null Item throws
        /// NullReferenceException when the entry is drawn.
        /// </summary>
        public override string ToString()
        {
            return Item.ToString();
        }

        /// <summary>
        /// Returns defaultData when nothing is selected or the selected entry is not this exact
        /// generic type.
        /// </summary>
        public static TAppendData GetCurrentSelectedData(ListBox lstboxCtrl, TAppendData defaultData = default)
        {
            // The cast yields null both when nothing is selected and when the entry has other type
            // arguments, for example a wrapper of string and int read as string and long.
            ListComboBoxItemData<TObject, TAppendData>? result = lstboxCtrl.SelectedItem as ListComboBoxItemData<TObject, TAppendData>;
            if (result == null)
            {
                return defaultData;
            }

            // A stored Data that is itself the default cannot be told apart from the fallback
            // value.
            return result.Data;
        }
        public static TAppendData GetCurrentSelectedData(ComboBox comboxCtrl, TAppendData defaultData = default)
        {
            ListComboBoxItemData<TObject, TAppendData>? result = comboxCtrl.SelectedItem as ListComboBoxItemData<TObject, TAppendData>;
            if (result == null)
            {
                return defaultData;
            }

            return result.Data;
        }


        /// <summary>
        /// Unlike GetCurrentSelectedData, this throws when there is no matching selection.
        /// </summary>
        public static TObject GetCurrentSelectedItem(ListBox lstboxCtrl)
        {
            ListComboBoxItemData<TObject, TAppendData>? result = lstboxCtrl.SelectedItem as ListComboBoxItemData<TObject, TAppendData>;
            if (result == null)
            {
                throw new NoneItemDataIsSetException("ListBox is NOT set ListComboBoxItemData");
            }

            return result.Item;
        }
        public static TObject GetCurrentSelectedItem(ComboBox comboxCtrl)
        {
            ListComboBoxItemData<TObject, TAppendData>? result = comboxCtrl.SelectedItem as ListComboBoxItemData<TObject, TAppendData>;
            if (result == null)
            {
                throw new NoneItemDataIsSetException("ComboBox is NOT set ListComboBoxItemData");
            }

            return result.Item;
        }


        /// <summary>
        /// Returns the wrapper itself, so Item and Data can both be read from a single selection.
        /// </summary>
        public static ListComboBoxItemData<TObject, TAppendData> GetCurrentSelectedItemData(ListBox listboxCtrl)
        {
            ListComboBoxItemData<TObject, TAppendData>? result = listboxCtrl.SelectedItem as ListComboBoxItemData<TObject, TAppendData>;
            if (result == null)
            {
                throw new NoneItemDataIsSetException("ListBox is NOT set ListComboBoxItemData");
            }

            return result;
        }
        public static ListComboBoxItemData<TObject, TAppendData> GetCurrentSelectedItemData(ComboBox comboxCtrl)
        {
            ListComboBoxItemData<TObject, TAppendData>? result = comboxCtrl.SelectedItem as ListComboBoxItemData<TObject, TAppendData>;
            if (result == null)
            {
                throw new NoneItemDataIsSetException("ComboBox is NOT set ListComboBoxItemData");
            }

            return result;
        }


        /// <summary>
        /// Selects the first entry whose Data equals appendData and returns its index. With no
        /// match it returns -1 and leaves the selection unchanged.
        /// </summary>
        public static int FindItemDataIndex(ComboBox comboxCtrl, TAppendData appendData)
        {
            // -1 is the same value the control's SelectedIndex reports when nothing is selected.
            int iIndex=-1;
            for (int index = 0; index < comboxCtrl.Items.Count; index++)
            {
                ListComboBoxItemData<TObject, TAppendData>? ctrlData = comboxCtrl.Items[index] as ListComboBoxItemData<TObject, TAppendData>;
                // The static object.Equals is true when both values are null and otherwise calls
                // Data's own Equals. For example, with Data values 5, 7, 7 and appendData 7, index
                // 1 is selected and returned.
                if (ctrlData != null && Equals(ctrlData.Data, appendData))
                {
                    // Setting SelectedIndex raises the control's selection-change event, so its
                    // handlers run before this method returns.
                    comboxCtrl.SelectedIndex = index;
                    iIndex = index;
                    break;
                }
            }
            return iIndex;
        }


        public static void InitializeCtrlWithData(ComboBox cboBox, ListComboBoxItemData<TObject, TAppendData>[] itemDatas)
        {
            // All existing entries are replaced, not appended to.
            cboBox.Items.Clear();
            // BeginUpdate holds back redrawing while each Add runs, and EndUpdate redraws once at
            // the end. With a null array, the control has already been cleared when the loop
            // throws.
            cboBox.BeginUpdate();
            foreach (ListComboBoxItemData<TObject, TAppendData> itemData in itemDatas)
            {
                // The wrapper itself is stored as the item, so SelectedItem later returns it and
                // the readers can cast it back.
                cboBox.Items.Add(itemData);
            }
            cboBox.EndUpdate();
        }
        /// <summary>
        /// Like the ComboBox overload, this replaces every existing entry rather than appending to
        /// them.
        /// </summary>
        public static void InitializeCtrlWithData(ListBox listboxCtrl, ListComboBoxItemData<TObject, TAppendData>[] itemDatas)
        {
            listboxCtrl.Items.Clear();
            listboxCtrl.BeginUpdate();
            foreach (ListComboBoxItemData<TObject, TAppendData> itemData in itemDatas)
            {
                listboxCtrl.Items.Add(itemData);
            }
            listboxCtrl.EndUpdate();
        }

    }


}
