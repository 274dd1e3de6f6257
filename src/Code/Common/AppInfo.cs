using System;
using System.Drawing;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 程序信息：标题、缓存文件夹名、图标，以及从配置文件(Properties.Settings)读取的服务器地址
    /// </summary>
    public static class AppInfo
    {
        public static string AppTitle = "WCClient";
        public static string CacheFolderName = "WCClient";
        /// <summary>
        /// 客户端版本类型(3、5为私有化部署版本)
        /// </summary>
        public static int Version = 0;

        /// <summary>
        /// 私有化部署的服务器地址，为空时登录从调度服务器获取
        /// </summary>
        public static string GetPrivateHost()
        {
            return (WCClient.Properties.Settings.Default.PrivateHost ?? string.Empty).Trim();
        }

        public static int GetPrivateSsl()
        {
            return WCClient.Properties.Settings.Default.PrivateSsl;
        }

        /// <summary>
        /// 调度服务器地址(不以/结尾)
        /// </summary>
        public static string GetDispatchHost()
        {
            return (WCClient.Properties.Settings.Default.DispatchHost ?? string.Empty).Trim().TrimEnd('/');
        }

        public static Icon GetIcon()
        {
            return WCClient.Properties.Resources.AppIcon;
        }
    }
}
