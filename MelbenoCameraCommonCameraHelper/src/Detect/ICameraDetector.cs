namespace Melbeno.CameraCommon.CameraHelper.Detect
{
    /// <summary>
    /// Camera discovery contract. Filters added here decide which cameras are accepted.
    /// </summary>
    public interface ICameraDetector
    {
        /// <summary>
        /// 开始检测
        /// </summary>
         void StartDetect();
         /// <summary>
         /// 停止检测
         /// </summary>
         void StopDetect();
        void AddFilterItem(DetectionFilterItem item);
        /// <summary>
        /// 刷新列表
        /// </summary>
         void RefreshList();

         /// <summary>
         /// Final teardown. The shown contract does not define whether the detector can be used
         /// after this.
         /// </summary>
         void Destroy();
    }
}
