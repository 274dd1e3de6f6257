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
        /// 常量资源。资源文件不在源码中：返回常量名作为标记(不含原值)
        /// </summary>
        internal static class Constants
        {
            public static object get(string name)
            {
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
