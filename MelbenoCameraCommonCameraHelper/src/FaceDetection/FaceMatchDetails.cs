/*
 * Pairs a face match event with the library person it matched.
 */
namespace Melbeno.CameraCommon.CameraHelper.FaceDetection
{
   public class FaceMatchDetails
    {
        public FaceLibPerson Person { get; set; }

        public FaceMatchEvent MatchEvent { get; set; }
    }
}
