/*
 * Keeps a list of virtual-input mappings, each tying a virtual input number to a server and its
 * DVR input, sorted by virtual input number. Settings are loaded from and saved to an XML file
 * under the program's local app-data folder, whose name depends on ManagedByVCM. Lookups,
 * wrap-around previous and next steps, and the choice of the next free input all rely on the
 * ascending order of the sorted list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Melbeno.Utils;
using Melbeno.Utils.Extensions.String;

namespace Melbeno.Core
{
    public class CVirtualSwitchSettings
    {
        #region Constructor
        public CVirtualSwitchSettings()
        {
        }
        #endregion

        #region Variables
        /// <summary>
        /// Keyed by VirtualInput, so each virtual input can hold only one mapping; adding a second
        /// one with the same number throws ArgumentException.
        /// </summary>
        private SortedList<int, VirtualInputMappingItem> _switchMaps = new SortedList<int, VirtualInputMappingItem>();
        private static readonly string SETTINGS_FILE = "VirtualSwitchSettings.dat";
        #endregion

        #region Public properties
        public string VCMFileName
        { get; set; }
        public bool ManagedByVCM
        { get; set; }
        public string AppDataPath
        { get; set; }
        #endregion

        #region Private properties
        /// <summary>
        /// AppDataPath and, when ManagedByVCM is set, VCMFileName must be set before loading or
        /// saving; otherwise the fixed settings file name is used.
        /// </summary>
        private string DataFileName
        {
            get
            {
                if (ManagedByVCM)
                {
                    return SpecialFolderHelper.GetProgramLocalAppDataPath(AppDataPath).MakePathWithCombine(VCMFileName);
                }
                else
                {
                    return SpecialFolderHelper.GetProgramLocalAppDataPath(AppDataPath).MakePathWithCombine(SETTINGS_FILE);
                }
            }
        }
        #endregion

        #region Public settings Methods
        public IEnumerable<VirtualInputMappingItem> AllMuxMappings
        {
            get
            {
                return _switchMaps.Values;
            }
            set
            {
                // Clears first; an item whose VirtualInput is already present throws part-way and
                // leaves only the items added before it.
                _switchMaps.Clear();
                foreach (VirtualInputMappingItem var in value)
                {
                    _switchMaps.Add(var.VirtualInput, var);
                }
            }
        }

        public int Count
        {
            get { return _switchMaps.Count; }
        }

        #region Legacy File IO

        /// <summary>
        /// 讀取VirtualSwitchSettings.dat檔案
        /// </summary>
        public void LoadSettings()
        {
            // Clears first, so a missing file leaves the list empty rather than keeping earlier
            // mappings.
            _switchMaps.Clear();

            try
            {
                XmlDocument xMuxMapping = new XmlDocument();
                if (File.Exists(DataFileName)) { xMuxMapping.Load(DataFileName); } else { return; }

                XmlNodeList eMux = xMuxMapping.SelectNodes("VirtualSwitchSettings/VirtualInputMappings/Mapping");
                if (eMux != null)
                {
                    for (int ii = 0; ii < eMux.Count; ii++)
                    {
                        var xMapping = new VirtualInputMappingItem();
                        // Unparseable numbers become 0; a missing attribute throws, and the empty
                        // catch keeps only the mappings added before the failure, as does a
                        // repeated virtualInput.
                        xMapping.DvrInput = NoneExceptionConvert.ToInt32WithDefault(eMux.Item(ii).Attributes.GetNamedItem("dvrInput").InnerText, 0);
                        xMapping.VirtualInput = NoneExceptionConvert.ToInt32WithDefault(eMux.Item(ii).Attributes.GetNamedItem("virtualInput").InnerText, 0);
                        xMapping.ServerGuid = eMux.Item(ii).Attributes.GetNamedItem("serverGUID").InnerText;
                        xMapping.CameraName = eMux.Item(ii).Attributes.GetNamedItem("cameraName").InnerText;

                        _switchMaps.Add(xMapping.VirtualInput, xMapping);

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 寫入VirtualSwitchSettings.dat檔案
        /// </summary>
        public void SaveSettings()
        {
            // Rebuilds the file from scratch with the path
            // VirtualSwitchSettings/VirtualInputMappings/Mapping, the same path LoadSettings
            // selects. Exceptions from Save are not caught. The serverID attribute is written only
            // in managed mode and is not read back by LoadSettings.
            XmlDocument vsSettings = new XmlDocument();
            XmlElement eMuxes = vsSettings.CreateElement("VirtualInputMappings");
            foreach (VirtualInputMappingItem mapping in _switchMaps.Values)
            {
                XmlElement eMuxInput = vsSettings.CreateElement("Mapping");
                eMuxInput.SetAttribute("dvrInput", mapping.DvrInput.ToString());
                eMuxInput.SetAttribute("virtualInput", mapping.VirtualInput.ToString());
                if (ManagedByVCM)
                {
                    eMuxInput.SetAttribute("serverID", mapping.ServerIp + "-" + mapping.ServerPort);
                }
                // Those "ManagedByVCM" may be set after File initial save, so it is set anyway
                eMuxInput.SetAttribute("serverGUID", mapping.ServerGuid.ToString());

                eMuxInput.SetAttribute("cameraName", mapping.CameraName);
                eMuxes.AppendChild(eMuxInput);
            }
            // A new XmlDocument has no root element yet, so this removal only runs if one was
            // present.
            if (vsSettings.DocumentElement != null)
            {
                vsSettings.RemoveChild(vsSettings.DocumentElement);
            }


            vsSettings.AppendChild(vsSettings.CreateElement("VirtualSwitchSettings"));
            vsSettings.DocumentElement.AppendChild(eMuxes);
            vsSettings.Save(DataFileName);
        }
        #endregion Legacy File IO

        /// <summary>
        /// get input mapping
        /// </summary>
        /// <param name="nVirtualInput"></param>
        /// <returns></returns>
        public VirtualInputMappingItem GetMuxMapping(int nVirtualInput)
        {
            VirtualInputMappingItem mapping = VirtualInputMappingItem.Empty;
            if (_switchMaps.ContainsKey(nVirtualInput))
            {
                mapping = _switchMaps[nVirtualInput];
            }
            return mapping;
        }

        /// <summary>
        /// get input mapping
        /// </summary>
        /// <param name="serverGUID"></param>
        /// <returns></returns>
        public VirtualInputMappingItem GetMuxMapping(string serverGUID)
        {
            VirtualInputMappingItem mapping = VirtualInputMappingItem.Empty;
            // Returns the first match in ascending virtual-input order, or Empty when no mapping
            // has that server GUID.
            foreach (VirtualInputMappingItem m in _switchMaps.Values)
            {
                if (m.ServerGuid == serverGUID)
                {
                    return m;
                }
            }
            return mapping;
        }

        /// <summary>
        /// remove virtual input mapping
        /// </summary>
        /// <param name="nVirtualInput"></param>
        /// <returns></returns>
        public VirtualInputMappingItem RemoveMuxMapping(int nVirtualInput)
        {
            VirtualInputMappingItem mapping = VirtualInputMappingItem.Empty;
            if (_switchMaps.ContainsKey(nVirtualInput))
            {
                mapping = _switchMaps[nVirtualInput];
                _switchMaps.Remove(nVirtualInput);
            }
            return mapping;
        }

        /// <summary>
        /// get previous input mapping
        /// </summary>
        /// <param name="oMapping"></param>
        /// <returns></returns>
        public VirtualInputMappingItem GetPreviousMapping(VirtualInputMappingItem oMapping)
        {
            // Steps backward and wraps around: with inputs 1, 3 and 7, the mapping at 3 (index 1)
            // gives the one at 1, and the mapping at 1 (index 0) gives the one at 7. Empty or an
            // item not in the list (index -1, stepped to -2) also gives the last mapping; an empty
            // list gives Empty.
            VirtualInputMappingItem mapping = VirtualInputMappingItem.Empty;
            if (_switchMaps.Count > 0)
            {
                if (oMapping != VirtualInputMappingItem.Empty)
                {
                    var nidx = _switchMaps.IndexOfValue(oMapping);
                    var nidx2 = nidx - 1;
                    if ((nidx2 >= 0) && (nidx2 < _switchMaps.Count))
                    {
                        mapping = _switchMaps.Values[nidx2];
                    }
                    else
                    {
                        mapping = _switchMaps.Values[(_switchMaps.Values.Count - 1)];
                    }
                }
                else
                {
                    mapping = _switchMaps.Values[(_switchMaps.Values.Count - 1)];
                }
            }
            return mapping;
        }

        /// <summary>
        /// get next input mapping
        /// </summary>
        /// <param name="oMapping"></param>
        /// <returns></returns>
        public VirtualInputMappingItem GetNextMapping(VirtualInputMappingItem oMapping)
        {
            // Steps forward and wraps around: with inputs 1, 3 and 7, the mapping at 7 (index 2,
            // stepped to 3) gives the one at 1. An item not in the list has index -1, so it steps
            // to 0 and also gives the first mapping.
            VirtualInputMappingItem mapping = VirtualInputMappingItem.Empty;
            if (_switchMaps.Count > 0)
            {
                if (oMapping != VirtualInputMappingItem.Empty)
                {
                    var nidx = _switchMaps.IndexOfValue(oMapping);
                    var nidx2 = nidx + 1;
                    if ((nidx2 >= 0) && (nidx2 < _switchMaps.Count))
                    {
                        mapping = _switchMaps.Values[nidx2];
                    }
                    else
                    {
                        mapping = _switchMaps.Values[0];
                    }
                }
                else
                {
                    mapping = _switchMaps.Values[0];
                }
            }
            return mapping;
        }

        /// <summary>
        /// add input mapping
        /// </summary>
        /// <param name="oMapping"></param>
        /// <returns></returns>
        public bool AddMuxMapping(VirtualInputMappingItem oMapping)
        {
            bool bAdd = false;
            try
            {
                // An item already in the list counts as added and returns true; a different item
                // with the same VirtualInput makes Add throw, which gives false.
                if (!_switchMaps.ContainsValue(oMapping))
                {
                    _switchMaps.Add(oMapping.VirtualInput, oMapping);
                }
                bAdd = true;
            }
            catch (ArgumentException)
            {
                bAdd = false;
            }
            return bAdd;
        }

        public CVirtualSwitchSettings Clone()
        {
            // The clone gets its own sorted list, so adding or removing mappings in one leaves the
            // other's list unchanged.
            CVirtualSwitchSettings clone = new CVirtualSwitchSettings();
            clone.AppDataPath = AppDataPath;
            clone.VCMFileName = VCMFileName;
            clone.ManagedByVCM = ManagedByVCM;

            foreach (VirtualInputMappingItem m in _switchMaps.Values)
            {
                clone._switchMaps.Add(m.VirtualInput, m);
            }
            return clone;
        }

        /// <summary>
        /// Judge the server GUID / DVR input is Mapped?
        /// </summary>
        /// <param name="serverGUID"></param>
        /// <param name="nDvrInput"></param>
        /// <returns></returns>
        public bool IsMapped(string serverGUID, int nDvrInput)
        {
            foreach (VirtualInputMappingItem m in _switchMaps.Values)
            {
                if (m.ServerGuid == serverGUID && m.DvrInput == nDvrInput)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get the Virtual Input is Mapped with server GUID / DVR input
        /// </summary>
        /// <param name="serverGUID"></param>
        /// <param name="nDvrInput"></param>
        /// <returns></returns>
        public int GetInput(string serverGUID, int nDvrInput)
        {
            foreach (VirtualInputMappingItem m in _switchMaps.Values)
            {
                if (m.ServerGuid == serverGUID && m.DvrInput == nDvrInput)
                {
                    return m.VirtualInput;
                }
            }
            // 0 means no match; LoadSettings also stores 0 for a virtualInput it cannot parse.
            return 0;
        }

        /// <summary>
        /// get next avaliable virtual input for auto mapping
        /// </summary>
        /// <returns></returns>
        public int GetNextAvailableVirtualInput()
        {
            VirtualInputMappingItem maxItem = VirtualInputMappingItem.Empty;
            if (_switchMaps.Count > 0)
            {
                // The last entry of the sorted list has the largest virtual input, so gaps are
                // never reused: inputs 1, 2 and 5 give 6, and an empty list gives 1.
                maxItem = _switchMaps.ElementAt(_switchMaps.Count - 1).Value;
                return maxItem.VirtualInput + 1;
            }
            else
            {
                return 1;
            }
        }
        #endregion

    }
}
