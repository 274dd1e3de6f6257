using System.Collections.Generic;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;

namespace WCClient.Code.WeiXin.Services
{
    /// <summary>
    /// 已登录微信号的聊天服务（按 uin）
    /// </summary>
    public static class GlobalService
    {
        private static readonly Dictionary<string, object> _services = new Dictionary<string, object>();

        public static object GetService(string uin)
        {
            lock (_services)
            {
                object service;
                _services.TryGetValue(uin ?? string.Empty, out service);
                return service;
            }
        }

        public static void AddService(string uin, object service)
        {
            lock (_services)
            {
                _services[uin ?? string.Empty] = service;
            }
        }

        public static void RemoveService(string uin)
        {
            lock (_services)
            {
                _services.Remove(uin ?? string.Empty);
            }
        }
    }
}
