/*
 * Describes one discovered decoder with text fields, a port and an activation flag;
 * ColumnNameAttribute gives display labels to most of its properties. CompareTo only tests
 * equality and does not order.
 */
using System;
namespace Melbeno.DecoderSetup.Core
{
    public class DecoderProperty : IComparable
    {
        public string? ID { get; set; }
        [ColumnName("Device Type")]
        public string? DeviceType { get; set; }
        [ColumnName("IPv4 Address")]
        public string? IPv4 { get; set; }
        public int Port { get; set; }
        [ColumnName("Activated")]
        public bool IsActivated { get; set; }
        [ColumnName("Software Version")]
        public string? SoftwareVersion { get; set; }
        [ColumnName("Serial Number")]
        public string? SerialNumber { get; set; }
        [ColumnName("IPv4 Gateway")]
        public string? IPv4Gateway { get; set; }
        [ColumnName("Subnet Mask")]
        public string? SubnetIp { get; set; }
        [ColumnName("MAC Address")]
        public string? Mac { get; set; }
        public string? OldId {get; set;}
        /// <summary>
        /// Returns 0 when all eleven properties match and 1 otherwise, never -1, so it can tell
        /// equal from different but cannot sort. A null argument gives 1, and any other type throws
        /// ArgumentException. Static Equals compares the boxed Port and IsActivated by value.
        /// </summary>
        public int CompareTo(object? obj)
        {
            if (obj == null)
                return 1;
        
            if (obj is DecoderProperty decoderProperty)
            {
                return Equals(decoderProperty.ID, ID)
                       && Equals(decoderProperty.DeviceType, DeviceType)
                       && Equals(decoderProperty.IPv4, IPv4)
                       && Equals(decoderProperty.Port, Port)
                       && Equals(decoderProperty.IsActivated, IsActivated)
                       && Equals(decoderProperty.SoftwareVersion, SoftwareVersion)
                       && Equals(decoderProperty.SerialNumber, SerialNumber)
                       && Equals(decoderProperty.IPv4Gateway, IPv4Gateway)
                       && Equals(decoderProperty.SubnetIp, SubnetIp)
                       && Equals(decoderProperty.Mac, Mac)
                       && Equals(decoderProperty.OldId, OldId)
                    ? 0
                    : 1;
            }

            throw new ArgumentException("Object is not a DecoderProperty");
        }
    }
    
    /// <summary>
    /// Holds a label string for a property; ID, Port and OldId carry none.
    /// </summary>
    public class ColumnNameAttribute : Attribute
    {
        public ColumnNameAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; set; }
    }
    
}
