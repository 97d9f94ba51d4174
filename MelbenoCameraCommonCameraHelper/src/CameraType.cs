namespace Melbeno.CameraCommon.CameraHelper
{
   /// <summary>
   /// Kinds of camera source. Members are implicitly numbered 0 to 5 in declaration order, so
   /// reordering changes the stored values.
   /// </summary>
   public enum CameraType
   {
       /// <summary>
       /// 海康
       /// </summary>
       Hik,
       /// <summary>
       /// Onvif 设备
       /// </summary>
       ONVIF,
       /// <summary>
       /// UDP 协议设备
       /// </summary>
       UDP,
       /// <summary>
       /// 中心站接入设备
       /// </summary>
       CentralStation,
       /// <summary>
       /// Anav250
       /// </summary>
       Anav250,
        Analog
   }
}
