using System;
using System.Data;
using System.Threading;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;

namespace WCClient.Code
{
    /// <summary>
    /// 会话置顶的缓存管理：首次使用时从本地置顶表(ChatTopData)载入，置顶/取消置顶先写本地表再改缓存
    /// </summary>
    public class ChatTopCacheManager
    {
        private static readonly ReaderWriterLockSlim LockCache = new ReaderWriterLockSlim();
        static DataTable dataCache;

        private static DataTable Load()
        {
            if (dataCache == null)
            {
                dataCache = new ChatTopData().GetChatTopItemTable() ?? new DataTable();
            }
            return dataCache;
        }

        /// <summary>
        /// 获取置顶项
        /// </summary>
        public static ChatTopItem GetCacheModel(string where = null)
        {
            ChatTopItem model = null;
            LockCache.EnterWriteLock();
            try
            {
                DataTable table = Load();
                if (table.Rows.Count == 0) return model;
                model = table.Select(where).RowsToModel<ChatTopItem>();
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取置顶缓存异常:" + ex.ToString());
            }
            finally
            {
                LockCache.ExitWriteLock();
            }
            return model;
        }

        /// <summary>
        /// 设置置顶
        /// </summary>
        public static bool SetChatTop(string visitorid, long istop, int operatorid)
        {
            ChatTopItem item = new ChatTopItem();
            item.visitorid = visitorid;
            item.istop = istop;
            item.operatorid = operatorid;
            if (!new ChatTopData().SetChatTopItem(item))
            {
                return false;
            }
            Reload();
            return true;
        }

        /// <summary>
        /// 取消置顶
        /// </summary>
        public static bool CancelChatTop(string visitorid)
        {
            if (!new ChatTopData().RemoveChatTopItem(visitorid))
            {
                return false;
            }
            Reload();
            return true;
        }

        private static void Reload()
        {
            LockCache.EnterWriteLock();
            try
            {
                dataCache = null;
            }
            finally
            {
                LockCache.ExitWriteLock();
            }
        }
    }
}
