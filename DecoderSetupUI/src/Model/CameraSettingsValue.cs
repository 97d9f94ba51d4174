/*
 * Holds the camera page state: the camera tree, the chosen layout and a list of cameras reported
 * by DVRs. GetCameraName looks up a DVR camera's name from a stream URL by matching its IP and
 * channel number against that list. AddNewList, ClearCameraList and GetCameraName all take the
 * same lock around the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DecoderLib;
using Melbeno.DecoderSetup.Core;
using Melbeno.Log;

namespace DecoderSetup.UI.Model
{
    public class CameraSettingsValue
    {

        #region Public Properties

        public ObservableCollection<CameraNode> CameraNodes { get; set; }

        public LayoutValue Layout { get; set; }

        public List<CameraInfoInDvr> CameraListInDvrs { get; set; }

        private static readonly ILogger Logger = LogService.GetLogger();

        private readonly object locker=new object();

        #endregion Public Properties

        public CameraSettingsValue()
        {
            CameraListInDvrs=new List<CameraInfoInDvr>();
        }

        public string GetCameraName(StreamModeType type, string iporUrl)
        {
            try
            {
                // Only URL-mode streams that UrlHelper recognises as DVR camera URLs are looked
                // up; anything else returns an empty string.
                if (type != StreamModeType.URL || !UrlHelper.IsDvrCameraUrl(iporUrl))
                {
                    return string.Empty;
                }
                var ip = UrlHelper.FindIP(iporUrl);
                var channel = UrlHelper.FindChannelNumber(iporUrl);

                lock (locker)
                {
                    foreach (var cameraInfoInDvr in CameraListInDvrs)
                    {
                        // The entry's Url field is compared with the extracted IP, and the first
                        // entry that matches wins.
                        if (cameraInfoInDvr.Channel == channel && cameraInfoInDvr.Url == ip)
                        {
                            return cameraInfoInDvr.CameraName;
                        }
                    }
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Appends to the list without removing duplicates, so an earlier entry keeps winning the
        /// lookup.
        /// </summary>
        public void AddNewList(List<CameraInfoInDvr> camList)
        {
            lock (locker)
            {
                CameraListInDvrs.AddRange(camList);
            }
        }

        public void ClearCameraList()
        {
            lock (locker)
            {
                CameraListInDvrs.Clear();
            }
        }
    }
}
