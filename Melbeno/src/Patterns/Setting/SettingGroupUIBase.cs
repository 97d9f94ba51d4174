/*
 * Base user control for a settings page bound to one or more setting groups. The constructors fill
 * the group list, skipping nulls and duplicates, and Apply, Cancel, Save and IsDirty forward to
 * every group in it. When the control loads, InitializeControls sets the tab order, then the
 * resource strings and character set, and loads icons only under the traditional theme. Derived
 * pages override these hooks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Windows.Forms;
using System.Linq;
using Melbeno.Gui;
using Melbeno.Theme;

namespace Melbeno.Patterns.Setting
{
  public class SettingGroupUIBase : UserControl, IRevertible
  {
    List<SettingGroupBase> _allSettings = null;
    private System.ComponentModel.IContainer components = null;
    public bool DisableAutoTabOrder { get; set; }

    /// <summary>
    /// CategoryUI Constructor with a Category parameter.
    /// </summary>
    public SettingGroupUIBase(SettingGroupBase setting)
      : this()
    {
      InjectSetting(setting);
    }

    public SettingGroupUIBase(SettingGroupBase[] settings)
      : this()
    {
      InjectSettings(settings);
    }

    protected SettingGroupUIBase()
    {
      _allSettings = new List<SettingGroupBase>();
      InitializeComponent();
    }

    protected void InjectSetting(SettingGroupBase setting)
    {
      // Because nulls are filtered here, the list never holds a null entry, and IsDirty reads
      // every entry without a null check.
      if (!_allSettings.Contains(setting) && setting != null)
      {
        _allSettings.Add(setting);
      }
    }

    protected void InjectSettings(SettingGroupBase[] settings)
    {
      // A null array throws here, while null elements are skipped by InjectSetting.
      foreach (SettingGroupBase setting in settings)
      {
        InjectSetting(setting);
      }
    }

    public event EventHandler<EventArgs> Changing;

    /// <summary>
    /// Changing is raised only when there is a subscriber and at least one group has pending edits.
    /// </summary>
    protected virtual void OnChanging(EventArgs arg)
    {
      if (Changing != null)
      {
        if (IsDirty)
        {
          Changing(this, arg);
        }
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      // base.OnLoad raises the Load event first, so Load handlers run before the controls are
      // initialized.
      base.OnLoad(e);
      InitializeControls();
    }

    protected virtual void InitializeControls()
    {
      AutoTabOrder();
      LoadResourceStrings();
      ApplyCharSet();
      if (MelbenoThemeManager.CurrentTheme == MelbenoTheme.TraditionalTheme)
      {
        LoadResourceIcons();
      }
    }

    /// <summary>
    /// CSettingDefaultUI,Automatically setting tabindex order
    /// </summary>       
    public virtual void AutoTabOrder()
    {
      // Setting DisableAutoTabOrder before load leaves the page's own tab indices untouched.
      if (!this.DisableAutoTabOrder)
      {
        AutoTabOrderProvider.AutoTabOrder(this, AutoTabOrderProvider.TabScheme.AcrossFirst);
      }
    }

    /// <summary>
    /// Resource String
    /// </summary>
    public virtual void ApplyCharSet()
    { }

    protected virtual void LoadResourceStrings()
    { }



    protected virtual void LoadResourceIcons()
    { }

    public event EventHandler<IRevertibleChangedEventArgs> Changed;

    public virtual void Cancel()
    {
      //cancel all setting items.
      foreach (SettingGroupBase setting in _allSettings)
      {
        if (setting != null) setting.Cancel();
      }
    }

    public virtual void Apply()
    {
      //apply all setting items.
      foreach (SettingGroupBase setting in _allSettings)
      {
        if (setting != null) setting.Apply();
      }
    }

    public virtual bool IsDirty
    {
      get
      {
        return _allSettings.Any(settingGroup => settingGroup.IsDirty);
      }
    }

    public virtual void Save()
    {
      foreach (SettingGroupBase setting in _allSettings)
      {
        if (setting != null)
        {
          // Apply runs first so staged values are committed and raise Changed. That sets the
          // group's unsaved flag, which Save checks.
          setting.Apply();
          setting.Save();
        }
      }
    }

    public virtual void Unload()
    {

    }

    public virtual bool Verify(bool bShowMessage)
    {
      return true;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Name = "SettingCategory";
      this.Size = new Size(365, 336);
      this.ResumeLayout(false);
    }
  }
}
