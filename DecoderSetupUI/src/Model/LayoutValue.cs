/*
 * Carries the cells chosen on the camera page; SettingManager creates this list.
 */
using System.Collections.Generic;

namespace DecoderSetup.UI.Model
{
    public class LayoutValue
    {
        #region Public Properties

        public List<SuperBorderValue> SelectedCameras { get; set; }

        #endregion Public Properties
    }
}
