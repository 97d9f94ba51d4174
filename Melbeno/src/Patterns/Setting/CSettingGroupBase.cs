/*
 * Groups revertible setting items so they can be applied, cancelled and checked for pending edits
 * as one unit. Items are registered through Add, which subscribes to their Changed event. A change
 * in any item marks the group as changed without save and is re-raised from the group. Save calls
 * the overridable SaveImpl only while that flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melbeno.Patterns.Setting
{
  public class IRevertibleChangedEventArgs : EventArgs
  {
    public object NewValue { get; set; }
  }

  public class SettingGroupBase : IRevertible, ISettingSerializer
  {
    List<IRevertible> _settingItems = new List<IRevertible>();
    public SettingGroupBase()
    {
      IsChangedWithoutSave = false;
    }

    public virtual void Apply()
    {
      _settingItems.ForEach(item => item.Apply());
    }

    public virtual void Cancel()
    {
      _settingItems.ForEach(item => item.Cancel());
    }

    public virtual bool IsDirty
    {
      get { return _settingItems.Any(item => item.IsDirty); }
    }

    virtual public bool Load()
    {
      return true;
    }

    public bool Save()
    {
      bool saveSuccess = true;
      // A failed SaveImpl keeps the flag set, so the next Save retries. A successful one clears it
      // until another item changes.
      if (IsChangedWithoutSave)
      {
        saveSuccess = SaveImpl();
        IsChangedWithoutSave = !saveSuccess;
      }
      return saveSuccess;
    }

    protected virtual bool SaveImpl()
    {
      return true;
    }

    public event EventHandler<IRevertibleChangedEventArgs> Changed;

    public virtual bool IsChangedWithoutSave
    {
      get;
      protected set;
    }

    protected void Add(IRevertible settingItem)
    {
      // The Contains check keeps an item from being listed or subscribed twice.
      if (!_settingItems.Contains(settingItem))
      {
        _settingItems.Add(settingItem);
        settingItem.Changed += SettingItemChanged;
      }
    }

    protected void AddRange(IEnumerable<IRevertible> range)
    {
      if (range != null)
      {
        foreach (var item in range)
        {
          Add(item);
        }
      }
    }

    protected void Remove(IRevertible settingItem)
    {
      if (_settingItems.Remove(settingItem))
      {
        settingItem.Changed -= SettingItemChanged;
      }
    }

    protected virtual void OnChanged(IRevertibleChangedEventArgs arg)
    {
      if (Changed != null)
      {
        Changed(this, arg);
      }
    }

    /// <summary>
    /// Re-raising through OnChanged passes the group, not the item, as sender, along with the
    /// item's original arguments.
    /// </summary>
    private void SettingItemChanged(object sender, IRevertibleChangedEventArgs arg)
    {
      IsChangedWithoutSave = true;
      OnChanged(arg);
    }
  }
}
