using System;
using System.IO;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;
using WCClient.Forms;
using System.Runtime.CompilerServices;

namespace WCClient.Code.JSObjects
{
    public partial class JsMainObject : JSObject
    {
        private WeiXinLogin _weiXinLogin = null;
        private bool _chooseFile = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal JsMainObject(frmMain frm)
        {
            _frmMain = frm;
            // Each name passed to AddFunction is the function the page calls, so renaming one
            // breaks the page's calls until the script is changed to match.
            AddFunction("login").Execute += new CfrV8HandlerExecuteEventHandler(login);
            AddFunction("getExportDataList").Execute += new CfrV8HandlerExecuteEventHandler(getExportDataList);
            AddFunction("getSessionCacheJsonString").Execute += new CfrV8HandlerExecuteEventHandler(getSessionCacheJsonString);
            AddFunction("getItemWithSQLiteJsonString").Execute += new CfrV8HandlerExecuteEventHandler(getItemWithSQLiteJsonString);
            AddFunction("getAJsCookies").Execute += new CfrV8HandlerExecuteEventHandler(getAJsCookiesString);

            AddFunction("openForm").Execute += new CfrV8HandlerExecuteEventHandler(openForm);
            AddFunction("enablekjcfun").Execute += new CfrV8HandlerExecuteEventHandler(enablekjcfun);
            AddFunction("enableredbagfun").Execute += new CfrV8HandlerExecuteEventHandler(enableredbagfun);
            AddFunction("openBrowser").Execute += new CfrV8HandlerExecuteEventHandler(openBrowser);
            AddFunction("syncInitContact").Execute += new CfrV8HandlerExecuteEventHandler(syncInitContact);
            AddFunction("getHandBookJsonList").Execute += new CfrV8HandlerExecuteEventHandler(getHandBookJsonList);
            AddFunction("getGDanJsonList").Execute += new CfrV8HandlerExecuteEventHandler(getGDanJsonList);
            AddFunction("searchLatestContactJsonList").Execute += new CfrV8HandlerExecuteEventHandler(searchLatestContactJsonList);
            AddFunction("getBindUsers").Execute += new CfrV8HandlerExecuteEventHandler(getBindUsers);

            AddFunction("gotoSearch").Execute += new CfrV8HandlerExecuteEventHandler(gotoSearch);
            AddFunction("doSendFile").Execute += new CfrV8HandlerExecuteEventHandler(doSendFile);
            AddFunction("writeText").Execute += new CfrV8HandlerExecuteEventHandler(writeText);
            AddFunction("updateTradeSelectParams").Execute += new CfrV8HandlerExecuteEventHandler(updateTradeSelectParams);
            AddFunction("getTransferJsonList").Execute += new CfrV8HandlerExecuteEventHandler(getTransferJsonList);
            AddFunction("clearSessionCache").Execute += new CfrV8HandlerExecuteEventHandler(clearSessionCache);
            AddFunction("logout").Execute += new CfrV8HandlerExecuteEventHandler(logout);
            AddFunction("closeForm").Execute += new CfrV8HandlerExecuteEventHandler(closeForm);
            AddFunction("showMessage").Execute += new CfrV8HandlerExecuteEventHandler(showMessage);
            AddFunction("getConfigJsonString").Execute += new CfrV8HandlerExecuteEventHandler(getConfigJsonString);
            AddFunction("setConfig").Execute += new CfrV8HandlerExecuteEventHandler(setConfig);
            AddFunction("resendTransferItems").Execute += new CfrV8HandlerExecuteEventHandler(resendTransferItems);
            AddFunction("removeTransferItems").Execute += new CfrV8HandlerExecuteEventHandler(removeTransferItems);
            AddFunction("cancelTransferItems").Execute += new CfrV8HandlerExecuteEventHandler(cancelTransferItems);
            AddFunction("uploadImage").Execute += new CfrV8HandlerExecuteEventHandler(uploadImage);
            AddFunction("sendMessage").Execute += new CfrV8HandlerExecuteEventHandler(sendMessage);
            AddFunction("openChat").Execute += new CfrV8HandlerExecuteEventHandler(openChat);
            AddFunction("minimizeForm").Execute += new CfrV8HandlerExecuteEventHandler(minimizeForm);
            AddFunction("maximizeForm").Execute += new CfrV8HandlerExecuteEventHandler(maximizeForm);
        }

        /// <summary>
        /// Argument 0 must be a JSON object string with an "id" field; without one the call returns
        /// without doing anything.
        /// </summary>
        private void openChat(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data["id"] == null)
                {
                    return;
                }
                string id = data["id"].ToString();
                // The delegate runs on a thread-pool thread, so this returns to the page at once;
                // exceptions thrown there are not caught by this try block.
                new Action(() => OpenChatWindow(id)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("openChat error:" + ex.ToString());
            }
        }

        private void sendMessage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                // All four fields must be present or nothing is sent.
                if (data == null || data["userName"] == null || data["msgType"] == null || data["content"] == null)
                {
                    return;
                }
                new Action(() => SendMessageData(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("sendMessage error:" + ex.ToString());
            }
        }

        /// <summary>
        /// The "callback" field is required before any dialog opens; the page hears nothing back
        /// when it is missing, empty, cancelled or too large.
        /// </summary>
        private void uploadImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data["callback"] == null)
                {
                    return;
                }
                string successCallBack = Convert.ToString(data["callback"]);
                if (string.IsNullOrEmpty(successCallBack))
                {
                    return;
                }
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = Config.GetImageFilter();
                // ShowDialog blocks this handler until the user closes the dialog.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                string filename = dialog.FileName;
                FileInfo fi = new FileInfo(filename);
                // The check is strictly greater than, so a file exactly Pic_Size_Max bytes long is
                // accepted.
                if (fi.Length > Config.Pic_Size_Max)
                {
                    _frmMain.ShowTip("The picture may not be larger than " + Config.GetPicSizeMaxText() + "!");
                    return;
                }
                // Only the upload itself leaves this thread; the dialog and size check above run
                // before the handler returns.
                new Action(() => UploadImageFile(filename, fi, data, successCallBack)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("uploadImage error:" + ex.ToString());
            }
        }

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
