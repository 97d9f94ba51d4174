/*
 * Holds one DVR channel's entry as plain data: its channel number, camera name, NodeType,
 * credentials, and main and sub-stream URLs. It has no logic of its own.
 */
namespace Melbeno.DecoderSetup.Core
{
    public class CameraInfoInDvr
    {
        public int Channel
        {
            get;
            set;
        }

        public string CameraName
        {
            get;
            set;
        }

        public NodeType Type
        {
            get;
            set;
        }

        public string Username
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public string Url
        {
            get;
            set;
        }

        public string SubStreamUrl
        {
            get;
            set;
        }
    }
}
