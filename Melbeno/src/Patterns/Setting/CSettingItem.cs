/*
 * Holds a single typed setting with a committed value, a default and a staged pending value.
 * Assigning Value only stages the new value. Apply commits it and raises Changed, Cancel discards
 * it, and IsDirty reports whether the staged value differs from the committed one.
 */
using System;

namespace Melbeno.Patterns.Setting
{
  public class SettingItemChangedEventArgs<T> : IRevertibleChangedEventArgs
  {
    public SettingItemChangedEventArgs(T newValue)
    {
      NewValue = newValue;
    }

    public new T NewValue
    {
      get
      {
        return (T)(base.NewValue);
      }

      set
      {
        base.NewValue = value;
      }
    }
  }

  public class SettingItem<T> : IRevertible
  {
    #region ctors
    public SettingItem()
    { _value = default(T); _defaultValue = default(T); _tempChanged2Value = null; }

    public SettingItem(T itemValue, T itemDefault = default(T))
    {
      _value = itemValue;
      _defaultValue = itemDefault;
      _tempChanged2Value = null;
    }
    public void Initialize(T itemValue, T defaultValue)
    {
      _value = itemValue;
      _defaultValue = defaultValue;
      _tempChanged2Value = null;
    }

    #endregion

    public event EventHandler<IRevertibleChangedEventArgs> Changed;

    private T _value;

    private T _defaultValue;

    /// <summary>
    /// Null means nothing is staged, so assigning null through Value for a reference type leaves
    /// the item not dirty.
    /// </summary>
    private object _tempChanged2Value;

    public T Value
    {
      get
      {
        return _value;
      }

      set
      {
        // Example: on an item holding 3, setting Value to 5 leaves Value at 3, VolatileValue at 5
        // and IsDirty true until Apply or Cancel.
        _tempChanged2Value = value;
      }
    }

    public T VolatileValue
    {
      get
      {
        return _tempChanged2Value == null ? _value : (T)_tempChanged2Value;
      }
    }

    public static implicit operator T(SettingItem<T> settingItem)
    {
      return settingItem.Value;
    }

    public void Apply()
    {
      if (IsDirty)
      {
        _value = (T)_tempChanged2Value;
        OnChanged();
      }
      _tempChanged2Value = null;
    }

    /// <summary>
    /// Commits directly without staging, and raises Changed only when the value differs by
    /// object.Equals. Any staged value is discarded either way.
    /// </summary>
    public void Apply(T newValue)
    {
      if (!object.Equals(_value, newValue))
      {
        _value = newValue;
        OnChanged();
      }
      _tempChanged2Value = null;
    }

    public void Cancel()
    {
      _tempChanged2Value = null;
    }

    protected virtual void OnChanged()
    {
      if (Changed != null)
      {
        Changed(this, new SettingItemChangedEventArgs<T>(_value));
      }
    }

    public bool IsDirty
    {
      get
      {
        // When a value is staged, a null committed value always counts as dirty; otherwise Equals
        // on the committed value decides.
        if (_tempChanged2Value == null)
        {
          return false;
        }
        else if (_value != null)
        {
          return !_value.Equals((T)_tempChanged2Value);
        }
        else
          return true;
      }
    }

    public T DefaultValue
    {
      get { return _defaultValue; }
    }

    /// <summary>
    /// Only stages the default; Apply is still needed to commit it.
    /// </summary>
    public void SetValueToDefault()
    {
      this.Value = this.DefaultValue;
    }

    public override string ToString()
    {
      return _value?.ToString() ?? string.Empty;
    }
  }
}
