/*
 * Converts dotted IPv4 strings to and from 32-bit unsigned values with the first octet in the high
 * byte, and derives subnet facts from them. ParseIp and ToIpString are inverses. The network,
 * broadcast, host-count and host-range methods parse both arguments, combine them with AND and
 * NOT, and format the result. ReturnSubnetmask instead picks a classful mask from the first octet
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Melbeno.DecoderSetup.Core.Imported
{
    /// <summary>
    /// https://stackoverflow.com/questions/19129213/generating-ipaddresses-for-subnet
    /// </summary>
    public static class IpHelpers
    {
        public static string ToIpString(this uint value)
        {
            // The mask starts on the top octet and moves down eight bits each pass, so octets come
            // out high byte first.
            uint part1 = 255u << 24;

            var octets = new string[4];
            for (int i = 0; i < 4; i++)
            {
                // The shift brings the masked octet down to 0–255. For 0xC0A80101 the first pass
                // gives 0xC0000000 >> 24 = 192, and the result is 192.168.1.1.
                var octet = (value & part1) >> (3 - i) * 8;
                part1 = part1 >> 8;
                octets[i] = octet.ToString(CultureInfo.InvariantCulture);
            }

            return String.Join(".", octets);
        }
        /// <summary>
        /// Inverse of ToIpString. It needs at least four dot-separated numbers, or it throws.
        /// </summary>
        public static uint ParseIp(this string ipAddress)
        {
            var octets = ipAddress.Split('.');

            uint ip = 0;
            for (int i = 0; i < 4; i++)
            {
                // Each pass shifts the earlier octets up eight bits. Parts after the fourth are
                // ignored.
                ip = (ip << 8) + uint.Parse(octets[i]);
            }

            return ip;
        }

        public static string ReturnSubnetmask(string ipaddress)
        {
            uint firstOctet = ReturnFirstOctet(ipaddress);

            // Classful ranges are used: 0–127 gives /8, 128–191 gives /16 and 192–223 gives /24.
            // Anything above 223 falls through to 0.0.0.0.
            if (firstOctet >= 0u && firstOctet <= 127u)
                return @"255.0.0.0";
            if (firstOctet >= 128u && firstOctet <= 191u)
                return @"255.255.0.0";
            if (firstOctet >= 192u && firstOctet <= 223u)
                return @"255.255.255.0";
            else return @"0.0.0.0";
        }

        public static uint ReturnFirstOctet(string ipAddress)
        {
            byte[] bytes = IPAddress.Parse(ipAddress).GetAddressBytes();
            return bytes[0];
        }

        public static string GetNumberOfHosts(string mask)
        {
            return ToIpString(~ParseIp(mask) + 1);
        }

        public static string GetNetworkAddress(string ip, string mask)
        {
            var _ip = ParseIp(ip);
            var _mask = ParseIp(mask);

            return ToIpString(_ip & _mask);
        }

        public static string GetBroadcastAddress(string ip, string mask)
        {
            var _ip = ParseIp(ip);
            var _mask = ParseIp(mask);

            return ToIpString((_ip & _mask) + ~_mask);
        }

        /// <summary>
        /// Lazily yields network+1 up to broadcast-1, so a /24 gives 254 values and a /31 or /32
        /// gives none. Parsing waits until enumeration starts.
        /// </summary>
        public static IEnumerable<uint> Hosts(string ip, string mask)
        {
            uint _ip = ParseIp(ip);
            uint _mask = ParseIp(mask);

            uint host = (_ip & _mask) + 1;

            while (host < (_ip & _mask) + ~_mask)
            {
                yield return host;
                host++;
            }
        }
    }
}
