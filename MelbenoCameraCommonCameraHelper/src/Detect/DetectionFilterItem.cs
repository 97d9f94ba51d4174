/*
 * One filter rule: its type says how it acts, its option names the camera field it tests, and
 * FilterContent holds the string to compare; the public constructor sets all three.
 */
namespace Melbeno.CameraCommon.CameraHelper.Detect
{
    public class DetectionFilterItem
    {
        public DetectionFilterType FilterType { get; set; }
        public DetectionFilterOption FilterOption { get; set; }
        public string FilterContent { get; set; }

        private DetectionFilterItem()
        {
        }
        public DetectionFilterItem(DetectionFilterType filterType, DetectionFilterOption filterOption, string content)
        {
            FilterType = filterType;
            FilterOption = filterOption;
            FilterContent = content;
        }
    }

}
