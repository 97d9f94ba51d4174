using System;

namespace Melbeno.CameraCommon.CameraHelper.FaceDetection
{
   /// <summary>
   /// Event payload that carries one face match.
   /// </summary>
   public class FaceMatchEventArgs: EventArgs
   {
       public FaceMatchEvent FaceMatchData { get; set; }
   }
}
