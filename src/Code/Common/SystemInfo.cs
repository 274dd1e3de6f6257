using System;
using System.Management;
using System.Net.NetworkInformation;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 本机信息：网卡地址、硬盘序列号。取不到时返回空字符串
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// 第一块已启用的物理网卡(非回环)的MAC地址
        /// </summary>
        public static string GetMacAddress()
        {
            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback || ni.OperationalStatus != OperationalStatus.Up)
                    {
                        continue;
                    }
                    string mac = ni.GetPhysicalAddress().ToString();
                    if (!string.IsNullOrEmpty(mac) && mac.Trim('0').Length > 0)
                    {
                        return mac;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetMacAddress error:" + ex.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// 第一块硬盘的序列号
        /// </summary>
        public static string GetDiskNumber()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_PhysicalMedia"))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        object serial = mo["SerialNumber"];
                        if (serial != null && serial.ToString().Trim().Length > 0)
                        {
                            return serial.ToString().Trim();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetDiskNumber error:" + ex.ToString());
            }
            return string.Empty;
        }
    }
}
