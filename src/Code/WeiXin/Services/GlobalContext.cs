using System.Collections.Generic;
using System.Linq;
using WCClient.Code.WeiXin.Models;

namespace WCClient.Code.WeiXin.Services
{
    /// <summary>
    /// 已登录微信号的聊天上下文（按 uin）与待写入本地的消息
    /// </summary>
    public static class GlobalContext
    {
        private static readonly Dictionary<string, ChatContext> _contexts = new Dictionary<string, ChatContext>();
        private static readonly List<CacheMsgItem> _cacheMsgs = new List<CacheMsgItem>();

        public static ChatContext GetChatContext(string uin)
        {
            lock (_contexts)
            {
                ChatContext context;
                _contexts.TryGetValue(uin ?? string.Empty, out context);
                return context;
            }
        }

        /// <summary>
        /// 不是离线状态的上下文
        /// </summary>
        public static List<ChatContext> GetAllOnlineChatContexts()
        {
            lock (_contexts)
            {
                return _contexts.Values.Where(c => c.Status != ChatStatus.offline).ToList();
            }
        }

        public static void AddChatContext(string uin, ChatContext context)
        {
            lock (_contexts)
            {
                _contexts[uin ?? string.Empty] = context;
            }
        }

        public static void RemoveChatContext(string uin)
        {
            lock (_contexts)
            {
                _contexts.Remove(uin ?? string.Empty);
            }
        }

        public static void RemoveAll()
        {
            lock (_contexts)
            {
                _contexts.Clear();
            }
        }

        /// <summary>
        /// 停止所有上下文的同步检查线程
        /// </summary>
        public static void StopThreadCheck()
        {
            List<ChatContext> list;
            lock (_contexts)
            {
                list = _contexts.Values.ToList();
            }
            foreach (ChatContext context in list)
            {
                context.StopSyncCheck();
            }
        }

        public static void AddToCacheMsgs(CacheMsgItem item)
        {
            lock (_cacheMsgs)
            {
                _cacheMsgs.Add(item);
            }
        }
    }
}
