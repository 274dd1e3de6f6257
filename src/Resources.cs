using System.Reflection;

namespace WCClient
{
    /// <summary>
    /// 资源入口：代码中以 Resources.X 使用的资源即 Properties.Resources 的资源；
    /// SchemeHelper 提供页面(Scheme)资源所在的程序集
    /// </summary>
    internal class Resources : WCClient.Properties.Resources
    {
        /// <summary>
        /// 常量资源。资源文件不在源码中：返回常量名作为标记(不含原值)；
        /// 微信网页平台的地址经 HttpService 的主机设置组成(与 HttpService 的其它地址一样)
        /// </summary>
        internal static class Constants
        {
            public static object get(string name)
            {
                switch (name)
                {
                    case "weixin_home_url": return WCClient.Code.WeiXin.Services.HttpService.sync_host + "/";
                    case "weixin_api_host_url": return WCClient.Code.WeiXin.Services.HttpService.sync_host + "/cgi-bin/mmwebwx-bin";
                    case "weixin_push_url": return WCClient.Code.WeiXin.Services.HttpService.push_host + "/cgi-bin/mmwebwx-bin";
                    case "weixin_file_url": return WCClient.Code.WeiXin.Services.HttpService.fileup_host + "/cgi-bin/mmwebwx-bin";
                    case "weixin_sessionid_url": return WCClient.Code.WeiXin.Services.HttpService.login_host + "/jslogin?fun=new&lang=zh_CN&_=";
                    case "weixin_qrcode_url": return WCClient.Code.WeiXin.Services.HttpService.login_host + "/qrcode/";
                    case "weixin_login_check_url": return WCClient.Code.WeiXin.Services.HttpService.login_host + "/cgi-bin/mmwebwx-bin/login?loginicon=true&uuid=";
                }
                return name;
            }
        }

        /// <summary>
        /// 图标资源(资源文件不在源码中：与 Properties.Resources 一样用空白图标占位)
        /// </summary>
        internal static class Icons
        {
            internal static System.Drawing.Icon Logo_Icon
            {
                get { return WCClient.Properties.Resources.AppIcon; }
            }
        }

        internal static class SchemeHelper
        {
            /// <summary>
            /// 页面资源所在的程序集(页面资源随主程序集)
            /// </summary>
            public static Assembly GetSchemeAssembley()
            {
                return typeof(SchemeHelper).Assembly;
            }
        }
    }
}
