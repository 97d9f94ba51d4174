/*
 * Pins the address and URL helpers to fixed inputs and expected outputs: RTSP URL parsing, IPv4
 * arithmetic, subnet checks, profile list matching and device model mapping. Each assertion is a
 * worked example, so a change to a helper's rule shows up as a concrete wrong value. One test also
 * runs adds, clears and searches on a DeviceProfileCollection from two threads at once.
 */
using DecoderLib;
using Melbeno.DecoderSetup.Core;
using Melbeno.DecoderSetup.Core.Imported;
using Xunit;

namespace DecoderSetup.Tests.Core
{
    public class AddressRulesTests
    {
        [Fact]
        public void UrlHelper_FindsAddressAndChannelAndSwitchesStreams()
        {
            Assert.Equal("127.0.0.61", UrlHelper.FindIP("rtsp://admin:pw@127.0.0.61:554/main"));
            Assert.Equal("127.0.0.62", UrlHelper.FindIP("rtsp://127.0.0.62/ch1?stream=1"));
            Assert.Equal("127.0.0.63", UrlHelper.FindIP("127.0.0.63"));
            // A host name is not an address, so FindIP gives an empty string rather than null.
            Assert.Equal("", UrlHelper.FindIP("rtsp://camera.local/ch1"));
            Assert.Equal("", UrlHelper.FindIP("not an address"));

            Assert.Equal(12, UrlHelper.FindChannelNumber("rtsp://127.0.0.1:557/ch12?stream=2"));
            // This path holds ch1 but still yields -1, the no-channel result, so callers must
            // handle -1.
            Assert.Equal(-1, UrlHelper.FindChannelNumber("rtsp://127.0.0.1/h264/ch1/main/av_stream"));

            // Three sub stream forms: stream=1 is changed to stream=2, a URL with no query gets
            // ?stream=2 appended, and a main path segment becomes sub.
            Assert.Equal("rtsp://127.0.0.1/ch3?stream=2", UrlHelper.ConvertToSubStream("rtsp://127.0.0.1/ch3?stream=1"));
            Assert.Equal("rtsp://127.0.0.1/live?stream=2", UrlHelper.ConvertToSubStream("rtsp://127.0.0.1/live"));
            Assert.Equal("rtsp://127.0.0.1/h264/ch1/sub/av_stream", UrlHelper.ConvertToSubStream("rtsp://127.0.0.1/h264/ch1/main/av_stream"));
            Assert.False(UrlHelper.IsMainStream("rtsp://127.0.0.1/live?stream=2"));

            // Both credential forms are stripped: user:pass@ before the host, with the port kept,
            // and the username and password query tail.
            Assert.Equal("rtsp://127.0.0.1:554/main", UrlHelper.RemoveUsernameAndPassword("rtsp://u:p@127.0.0.1:554/main"));
            Assert.Equal("rtsp://127.0.0.1/ch1", UrlHelper.RemoveUsernameAndPassword("rtsp://127.0.0.1/ch1?username=u?password=p"));
            Assert.Equal(NodeType.HikCamera, UrlHelper.ConvertToType("rtsp://127.0.0.1/h264/ch1/main/av_stream"));
        }

        [Fact]
        public void CameraNodeClone_KeepsTheSubStreamUrlThatAPlacedCellUses()
        {
            var node = new CameraNode
            {
                UrlOrIp = "rtsp://127.0.0.1/stream/main?username=u?password=p",
                SubStreamUrl = "rtsp://127.0.0.1/stream/sub?username=u?password=p",
                Children = new System.Collections.ObjectModel.ObservableCollection<CameraNode>()
            };

            Assert.Equal(node.SubStreamUrl, ((CameraNode)node.Clone()).SubStreamUrl);
            // A leaf camera node has no children collection.
            Assert.Empty(((CameraNode)new CameraNode { UrlOrIp = "127.0.0.5" }.Clone()).Children);
        }

        [Fact]
        public void IpHelpers_ComputeNetworkBroadcastAndClassMask()
        {
            Assert.Equal(0x7F000001u, "127.0.0.1".ParseIp());
            Assert.Equal("10.1.2.3", 0x0A010203u.ToIpString());
            Assert.Equal("172.16.5.0", IpHelpers.GetNetworkAddress("172.16.5.77", "255.255.255.0"));
            Assert.Equal("172.16.5.255", IpHelpers.GetBroadcastAddress("172.16.5.77", "255.255.255.0"));
            // The class mask follows the first octet: 10 gives class A, 172 class B and 192 class
            // C.
            Assert.Equal("255.0.0.0", IpHelpers.ReturnSubnetmask("10.0.0.1"));
            Assert.Equal("255.255.0.0", IpHelpers.ReturnSubnetmask("172.16.0.1"));
            Assert.Equal("255.255.255.0", IpHelpers.ReturnSubnetmask("192.168.0.1"));
            // A /24 holds 256 addresses, and leaving out the network and broadcast addresses
            // leaves 254 hosts.
            Assert.Equal(254, System.Linq.Enumerable.Count(IpHelpers.Hosts("10.0.0.5", "255.255.255.0")));
        }

        [Fact]
        public void NetworkUtility_ChecksSubnetAndMask()
        {
            Assert.True(NetworkUtility.CheckIPIsInner("10.0.0.5", "10.0.0.200", "255.255.255.0"));
            Assert.False(NetworkUtility.CheckIPIsInner("10.0.1.5", "10.0.0.200", "255.255.255.0"));
            Assert.True(NetworkUtility.CheckIpIsValidSubnetMask("255.255.254.0"));
            Assert.False(NetworkUtility.CheckIpIsValidSubnetMask("255.0.255.0"));
            // The spare address stays in the same /24: from .10 it is .9, and from .2 it is .3.
            Assert.Equal("10.0.0.9", NetworkUtility.FindAFakeIPInSameNetwork("10.0.0.10"));
            Assert.Equal("10.0.0.3", NetworkUtility.FindAFakeIPInSameNetwork("10.0.0.2"));
        }

        [Fact]
        public void DeviceProfileCollection_MatchesCamerasByMacAndRecordersByAddress()
        {
            var list = new DeviceProfileCollection();
            list.Add("a", new DeviceProfile { Guid = "a", MacAddress = "001122334455", IPv4Address = "127.0.0.5" });

            Assert.True(list.HasSameCamera(new DeviceProfile { MacAddress = "001122334455" }));
            Assert.False(list.HasSameCamera(new DeviceProfile { MacAddress = "001122334456" }));
            Assert.True(list.HasSameDvr("127.0.0.5"));
            Assert.False(list.HasSameDvr(""));

            var noMac = new DeviceProfileCollection();
            noMac.Add("b", new DeviceProfile { Guid = "b", MacAddress = "" });
            // An empty MAC never counts as a match, even against another empty one.
            Assert.False(noMac.HasSameCamera(new DeviceProfile { MacAddress = "" }));

            // The finders add from their threads while the lists are searched.
            var shared = new DeviceProfileCollection();
            // One task adds 20000 profiles and clears the list on every hundredth index while this
            // thread searches it in a loop. The test passes when no exception escapes either side.
            var finder = System.Threading.Tasks.Task.Run(() =>
            {
                for (int i = 0; i < 20000; i++)
                {
                    shared.Add(i.ToString(), new DeviceProfile { MacAddress = i.ToString() });
                    if (i % 100 == 0)
                    {
                        shared.Clear();
                    }
                }
            });
            while (!finder.IsCompleted)
            {
                shared.HasSameCamera(new DeviceProfile { MacAddress = "none" });
            }
            // Wait rethrows any exception from the task, so a failure on the adding side also
            // fails the test.
            finder.Wait();
        }

        [Fact]
        public void ConvertDeviceModel_MapsLongerCodesFirstAndPassesUnknownThrough()
        {
            // The longer code IPN6702HD-6311 must map to its own model, not to the one for its
            // prefix IPN6702HD. A name already in model form passes through, and null stays null.
            Assert.Equal("VX-2A-B-RIWD", DeviceDetector.ConvertDeviceModel("IPN6702HD-6311"));
            Assert.Equal("VX-2A-B-IWD", DeviceDetector.ConvertDeviceModel("IPN6702HD"));
            Assert.Equal("VH-DECODER-4K", DeviceDetector.ConvertDeviceModel("VH-DECODER-4K"));
            Assert.Null(DeviceDetector.ConvertDeviceModel(null));
        }
    }
}
