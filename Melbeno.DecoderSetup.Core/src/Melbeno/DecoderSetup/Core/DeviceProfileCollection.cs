/*
 * Stores DeviceProfile objects in a dictionary keyed by their Guid string and adds lookups by MAC
 * address and by IPv4 address. Every public method takes the same Locker, so DeviceManager's found
 * handlers and its lookups share the data under one lock. The duplicate checks compare MAC or IP
 * values, not the dictionary key.
 */
using System.Collections.Generic;
using System.Linq;

namespace Melbeno.DecoderSetup.Core
{
    /// <summary>
    /// 设备选项集类
    /// </summary>
    public class DeviceProfileCollection
    {
        /// <summary>
        /// 设备选项集类
        /// </summary>
        private readonly Dictionary<string, DeviceProfile> _deviceProfileMapping;
        //设备选项表
        private object Locker = new();

        /// <summary>
        /// 构造函数
        /// </summary>
        public DeviceProfileCollection()
        {
            _deviceProfileMapping = new Dictionary<string, DeviceProfile>();
        }

        /// <summary>
        /// 判断设备选项集类中是否包含指定的键
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(string key)
        {
            // Locker guards each access to the dictionary. The LINQ scans below also run inside
            // it, so no Add or Clear can change the dictionary mid-enumeration.
            lock (Locker)
            {
                return _deviceProfileMapping.ContainsKey(key);
            }
        }
        /// <summary>
        /// 根据key值得到本类保存的摄像机接入信息
        /// </summary>
        /// <param name="itemGuid">guid</param>
        /// <returns>null 或 更新过IP的摄像机信息</returns>
        public DeviceProfile GetDeviceProfileEx(string itemGuid)
        {
            lock (Locker)
            {
                // A missing key returns null instead of throwing.
                return !_deviceProfileMapping.ContainsKey(itemGuid) ? null : _deviceProfileMapping[itemGuid];
            }
        }
        /// <summary>
        /// 移除一个摄像机
        /// </summary>
        /// <param name="itemGuid"></param>
        public void Remove(string itemGuid)
        {
            lock (Locker)
            {
                // Removing a key that is not present does nothing.
                if (!_deviceProfileMapping.ContainsKey(itemGuid))
                {
                    return;
                }
                _deviceProfileMapping.Remove(itemGuid);
            }
        }

        /// <summary>
        /// 清空摄像机字典
        /// </summary>
        public void Clear()
        {
            lock (Locker)
            {
                _deviceProfileMapping.Clear();
            }
        }

        /// <summary>
        /// 添加摄像机
        /// </summary>
        /// <param name="itemGuid"></param>
        /// <param name="deviceProfile"></param>
        public void Add(string itemGuid, DeviceProfile deviceProfile)
        {
            lock (Locker)
            {
                // Dictionary.Add throws on a duplicate or null Guid. HasSameCamera and HasSameDvr
                // do not check the key, only MAC or IP.
                _deviceProfileMapping.Add(itemGuid, deviceProfile);
            }
        }

        /// <summary>
        /// 查找指定的摄像机
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        public bool HasSameCamera(DeviceProfile profile)
        {
            lock (Locker)
            {
                // Exact, case-sensitive MAC comparison, so "5C2476F18AC0" and "5c2476f18ac0"
                // differ. Stored entries with an empty MAC never match, so two MAC-less profiles
                // are both kept.
                return _deviceProfileMapping.Values.Any(device => device.MacAddress == profile.MacAddress && !string.IsNullOrEmpty(device.MacAddress));
            }
        }

        /// <summary>
        /// 通过ip获取摄像机
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public DeviceProfile GetDeviceProfileExByIP(string ip)
        {
            lock (Locker)
            {
                // Returns the first profile with exactly that IP, or null. When several share an
                // IP, dictionary enumeration order decides which one is returned.
                return _deviceProfileMapping.Values.FirstOrDefault(deviceProfile => deviceProfile.IPv4Address == ip);
            }
        }

        /// <summary>
        /// 获取摄像机数量
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            lock (Locker)
            {
                return _deviceProfileMapping.Count;
            }
        }

        /// <summary>
        /// 查找指定的摄像机
        /// </summary>
        /// <param name="ipv4Address"></param>
        /// <returns></returns>
        public bool HasSameDvr(string ipv4Address)
        {
            lock (Locker)
            {
                // A null or empty query IP never matches, so a DVR without an address is never
                // treated as a duplicate.
                return _deviceProfileMapping.Values.Any(device => device.IPv4Address == ipv4Address && !string.IsNullOrEmpty(ipv4Address));
            }
        }
    }
}
