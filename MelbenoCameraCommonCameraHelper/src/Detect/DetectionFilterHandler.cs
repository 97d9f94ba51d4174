/*
 * Decides whether a detected camera passes a configured list of filter rules. AddFilter stores
 * rules in insertion order, and Handle walks them in that order, sending each to PreventCam,
 * RequireCam or ContainCam according to its type. Each helper compares the camera's IPv4 address
 * or device type description with the rule's content. The first failing Prevent rejects at once,
 * and the first matching Require or Contain accepts at once, so the order of AddFilter calls can
 * change the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melbeno.CameraCommon.CameraHelper.Detect
{
    public class DetectionFilterHandler
    {
        /// <summary>
        /// Kept in insertion order with no deduplication, so adding the same rule twice evaluates
        /// it twice.
        /// </summary>
        private readonly List<DetectionFilterItem> _filterItems = new List<DetectionFilterItem>();
 
        public void AddFilter(DetectionFilterItem filterItem)
        {
            _filterItems.Add(filterItem);
        }

        /// <summary>
        /// An empty list returns true. When no rule short-circuits, the result is that of the last
        /// rule evaluated. For example, with [Require ip A, Prevent ip B] and a camera at C,
        /// Require gives false, then Prevent gives true, so Handle returns true. A filter type
        /// outside the three cases leaves the result unchanged.
        /// </summary>
        public bool Handle(Camera cam)
        {
            bool result = true;
            foreach (var item in _filterItems)
            {
                switch (item.FilterType)
                {
                    case DetectionFilterType.Prevent:
                        result=PreventCam(item.FilterOption,item.FilterContent,cam);
                        if (!result)
                        {
                            return false;
                        }
                        break;
                    case DetectionFilterType.Require:
                        result = RequireCam(item.FilterOption, item.FilterContent, cam);
                        if (result)
                        {
                            return true;
                        }
                        break;
                    case DetectionFilterType.Contain:
                        result = ContainCam(item.FilterOption, item.FilterContent, cam);
                        if (result)
                        {
                            return true;   
                        }
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses a Contains test instead of the equality used by RequireCam and PreventCam; any
        /// option outside the two known values returns false.
        /// </summary>
        private bool ContainCam(DetectionFilterOption filterOption, string filterContent, Camera cam)
        {
            switch (filterOption)
            {
                case DetectionFilterOption.IpAddress:
                    if (cam.NetworkConfig.IpAddressV4.Contains(filterContent))
                    {
                        return true;
                    }
                    break;
                case DetectionFilterOption.CamType:
                    if (cam.DeviceTypeDescription.Contains(filterContent))
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// True only when the selected camera field equals the content exactly; any other option
        /// returns false.
        /// </summary>
        private bool RequireCam(DetectionFilterOption filterOption, string filterContent, Camera cam)
        {
            switch (filterOption)
            {
                case DetectionFilterOption.IpAddress:
                    if (cam.NetworkConfig.IpAddressV4 == filterContent)
                    {
                        return true;
                    }
                    break;
                case DetectionFilterOption.CamType:
                    if (cam.DeviceTypeDescription == filterContent)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Inverted sense: false when the selected field equals the content, and true otherwise,
        /// including for unknown options, so a Prevent rule never blocks on a field it does not
        /// test.
        /// </summary>
        private bool PreventCam(DetectionFilterOption filterOption, string filterContent, Camera cam)
        {
            switch (filterOption)
            {
                case DetectionFilterOption.IpAddress:
                    if (cam.NetworkConfig.IpAddressV4 == filterContent)
                    {
                        return false;
                    }
                    break;
                case DetectionFilterOption.CamType:
                    if (cam.DeviceTypeDescription == filterContent)
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }
    }
}
