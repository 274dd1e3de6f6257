using System;
using Chromium.Remote.Event;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    // 传输列表的重发、移除、取消(原在 JsMainObject.cs)：它们调用的 frmMain.CancelTransfer、ResendTransfer、RefreshTransferList
    // 哪个版本都没有，缓存键 "TransferItem_" + id 也属于另一版本的传输列表；构造函数不绑定这三个函数
    public partial class JsMainObject
    {
        /// <summary>
        /// Argument 0 is a comma-separated list of transfer ids, for example "3,7".
        /// </summary>
        private void cancelTransferItems(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string ids = Convert.ToString(e.Arguments[0]);
                    // The transfer is cancelled before its cache entry is dropped, so
                    // CancelTransfer still sees the cached items.
                    _frmMain.CancelTransfer(ids);
                    removeTransferCache(ids);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("cancelTransferItems error:" + ex.ToString());
            }
        }

        private void removeTransferItems(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string ids = Convert.ToString(e.Arguments[0]);
                    // Only the cached entries are removed; the transfers themselves are not
                    // cancelled here.
                    removeTransferCache(ids);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("removeTransferItems error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Empty entries are skipped, so "3,,7," removes only 3 and 7.
        /// </summary>
        private void removeTransferCache(string ids)
        {
            string[] idList = ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string id in idList)
            {
                // The cache key is "TransferItem_" plus the id, for example "TransferItem_3".
                SessionCacheManager.RemoveCacheModel<TransferItem>("TransferItem_" + id);
            }
            // The list is refreshed even when no id was removed.
            _frmMain.RefreshTransferList();
        }

        private void resendTransferItems(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string ids = Convert.ToString(e.Arguments[0]);
                    // ResendTransfer runs while the old cache entries still exist; they are
                    // removed only after it returns.
                    _frmMain.ResendTransfer(ids);
                    removeTransferCache(ids);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("resendTransferItems error:" + ex.ToString());
            }
        }
    }
}
