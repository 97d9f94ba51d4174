// Stand-in for devices on the network, for runs and tests on this machine only: a VH-DECODER-4K
// (its UDP search reply and its HTTP interface) and a recorder server. Every address it
// uses is on this machine.
using System;
using System.Collections.Generic;

namespace DeviceSimulator
{
    public static class Program
    {
        /// <summary>
        /// Arguments are key=value pairs, e.g. "ip=127.0.0.1 model=VH-DECODER-4K http_port=80";
        /// see DecoderSettings for the keys, and recorder_port (4200) for the recorder server.
        /// </summary>
        public static int Main(string[] args)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string arg in args)
            {
                int index = arg.IndexOf('=');
                if (index > 0)
                {
                    values[arg.Substring(0, index)] = arg.Substring(index + 1);
                }
            }

            var settings = DecoderSettings.FromValues(values);
            using (var announcer = new DecoderAnnouncer(settings))
            using (var decoder = new DorlezoHttpDecoder(settings))
            using (var recorder = new RecorderServer(values.ContainsKey("recorder_port") ? int.Parse(values["recorder_port"]) : 4200))
            {
                decoder.Start();
                recorder.Start();
                announcer.Start();
                Console.WriteLine("Device simulator running; press Enter to stop.");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
