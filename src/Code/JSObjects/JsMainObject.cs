/*
 * Exposes native functions to the page in the main form's Chromium browser: the constructor
 * registers each name with an Execute handler, and the page's calls arrive here with their
 * arguments. Most handlers parse the first argument as a JSON object, check the keys they need,
 * look the visitor's session up in the session cache and pass the work to the main form. Slow work
 * such as sending, uploading or opening a chat runs on a thread-pool thread through delegate
 * BeginInvoke, so the page call returns at once. Anything that touches the page or the chat window
 * is queued back to the UI thread with the form's BeginInvoke. Getters hand JSON strings back
 * through SetReturnValue, and parse errors are written to the log rather than thrown into the
 * page.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;
using WCClient.Forms;
using System.Runtime.CompilerServices;

namespace WCClient.Code.JSObjects
{
    public partial class JsMainObject : JSObject
    {
        private WeiXinLogin _weiXinLogin = null;
        /// <summary>
        /// Every handler reaches the form through this field and never checks it for null; it is
        /// assigned only in the constructor.
        /// </summary>
        private frmMain _frmMain;
        private bool _chooseFile = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal JsMainObject(frmMain frm)
        {
            _frmMain = frm;
            // Each name passed to AddFunction is the function the page calls, so renaming one
            // breaks the page's calls until the script is changed to match.
            // 注释掉的函数不绑定：它们的处理方法哪里都没有，主窗体也没有做同一件事的方法(绑定用户列表、
            // 手册、GDan 列表、交易筛选、导出、本地库查询、搜索、写文本、两个功能开关)，绑定即是编造；
            // 个人微信扫码登录及其联系人见 JsMainObject.WeiXin.cs；
            // 传输列表的重发/移除/取消见 JsMainObject.Transfer.cs(不编译)
            AddFunction("login").Execute += new CfrV8HandlerExecuteEventHandler(login);
            // AddFunction("getExportDataList").Execute += new CfrV8HandlerExecuteEventHandler(getExportDataList);
            AddFunction("getSessionCacheJsonString").Execute += new CfrV8HandlerExecuteEventHandler(getSessionCacheJsonString);
            // AddFunction("getItemWithSQLiteJsonString").Execute += new CfrV8HandlerExecuteEventHandler(getItemWithSQLiteJsonString);
            AddFunction("getAJsCookies").Execute += new CfrV8HandlerExecuteEventHandler(getAJsCookiesString);

            // AddFunction("openForm").Execute += new CfrV8HandlerExecuteEventHandler(openForm);
            // AddFunction("enablekjcfun").Execute += new CfrV8HandlerExecuteEventHandler(enablekjcfun);
            // AddFunction("enableredbagfun").Execute += new CfrV8HandlerExecuteEventHandler(enableredbagfun);
            AddFunction("openBrowser").Execute += new CfrV8HandlerExecuteEventHandler(openBrowser);
            AddFunction("syncInitContact").Execute += new CfrV8HandlerExecuteEventHandler(syncInitContact);
            // AddFunction("getHandBookJsonList").Execute += new CfrV8HandlerExecuteEventHandler(getHandBookJsonList);
            // AddFunction("getGDanJsonList").Execute += new CfrV8HandlerExecuteEventHandler(getGDanJsonList);
            AddFunction("searchLatestContactJsonList").Execute += new CfrV8HandlerExecuteEventHandler(searchLatestContactJsonList);
            // AddFunction("getBindUsers").Execute += new CfrV8HandlerExecuteEventHandler(getBindUsers);

            // AddFunction("gotoSearch").Execute += new CfrV8HandlerExecuteEventHandler(gotoSearch);
            AddFunction("doSendFile").Execute += new CfrV8HandlerExecuteEventHandler(doSendFile);
            // AddFunction("writeText").Execute += new CfrV8HandlerExecuteEventHandler(writeText);
            // AddFunction("updateTradeSelectParams").Execute += new CfrV8HandlerExecuteEventHandler(updateTradeSelectParams);
            AddFunction("getTransferJsonList").Execute += new CfrV8HandlerExecuteEventHandler(getTransferJsonList);
            AddFunction("clearSessionCache").Execute += new CfrV8HandlerExecuteEventHandler(clearSessionCache);
            AddFunction("logout").Execute += new CfrV8HandlerExecuteEventHandler(logout);
            AddFunction("closeForm").Execute += new CfrV8HandlerExecuteEventHandler(closeForm);
            AddFunction("showMessage").Execute += new CfrV8HandlerExecuteEventHandler(showMessage);
            AddFunction("getConfigJsonString").Execute += new CfrV8HandlerExecuteEventHandler(getConfigJsonString);
            AddFunction("setConfig").Execute += new CfrV8HandlerExecuteEventHandler(setConfig);
            // AddFunction("resendTransferItems").Execute += new CfrV8HandlerExecuteEventHandler(resendTransferItems);
            // AddFunction("removeTransferItems").Execute += new CfrV8HandlerExecuteEventHandler(removeTransferItems);
            // AddFunction("cancelTransferItems").Execute += new CfrV8HandlerExecuteEventHandler(cancelTransferItems);
            AddFunction("uploadImage").Execute += new CfrV8HandlerExecuteEventHandler(uploadImage);
            AddFunction("sendMessage").Execute += new CfrV8HandlerExecuteEventHandler(sendMessage);
            AddFunction("openChat").Execute += new CfrV8HandlerExecuteEventHandler(openChat);
            AddFunction("endSessionRequest").Execute += new CfrV8HandlerExecuteEventHandler(endSessionRequest);
            AddFunction("batchInviteToChatAsync").Execute += new CfrV8HandlerExecuteEventHandler(batchInviteToChatAsync);
            AddFunction("minimizeForm").Execute += new CfrV8HandlerExecuteEventHandler(minimizeForm);
            AddFunction("maximizeForm").Execute += new CfrV8HandlerExecuteEventHandler(maximizeForm);
        }

        private void openChat(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Arguments[0] must be the text of a JSON object. With no argument the index
                // throws, and JSON that isn't an object fails to deserialize; the catch logs both
                // cases. The literal text null gives a null data, which is why the check follows.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                // The indexer gives C# null only when the key is absent; a key present with JSON
                // null passes, and id then becomes an empty string.
                if (data == null || data["id"] == null)
                {
                    return;
                }
                string id = data["id"].ToString();
                // Delegate BeginInvoke queues OpenChatWindow on a pool thread and returns at once;
                // the try block covers only the parsing above, not that queued work.
                new Action(() => OpenChatWindow(id)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("openChat error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 结束会话：参数0 为访客编号(主窗体的 EndSessionRequest)
        /// </summary>
        private void endSessionRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // A call with no argument is ignored here, while the JSON handlers rely on their catch
            // for that case.
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                _frmMain.EndSessionRequest(Convert.ToString(e.Arguments[0]));
            }
        }

        /// <summary>
        /// 邀请客服加入会话(主窗体的 BatchInviteToChatAsync)：参数0 为 {"visitorid":访客编号,"targetoperatorid":客服编号,"remark":备注}，
        /// 缺访客编号或没有缓存会话时不发
        /// </summary>
        private void batchInviteToChatAsync(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data["visitorid"] == null)
                {
                    return;
                }
                string visitorid = data["visitorid"].ToString();
                // An unknown visitor ends the call quietly, with nothing logged.
                SessionItem session = frmMain.GetCachedSession(visitorid);
                if (session == null)
                {
                    return;
                }
                // A missing remark becomes an empty string, because Convert.ToString of a null
                // object returns empty. This call runs on the page's calling thread, not on a pool
                // thread.
                _frmMain.BatchInviteToChatAsync(session, visitorid, CheckData.Check_Int(data["targetoperatorid"]), Convert.ToString(data["remark"]));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("batchInviteToChatAsync error:" + ex.ToString());
            }
        }

        private void sendMessage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                // All three keys must be present. SendMessageData reads them again without
                // checking, so it depends on this test for non-null tokens.
                if (data == null || data["userName"] == null || data["msgType"] == null || data["content"] == null)
                {
                    return;
                }
                // The whole send, including the session lookup, runs on a pool thread.
                new Action(() => SendMessageData(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("sendMessage error:" + ex.ToString());
            }
        }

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
                // A callback key that is present but empty or JSON null gives an empty string and
                // stops here, before any dialog opens.
                if (string.IsNullOrEmpty(successCallBack))
                {
                    return;
                }
                // The dialog blocks this handler until the user closes it; cancelling returns
                // without calling the page's callback.
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = Config.GetImageFilter();
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                string filename = dialog.FileName;
                FileInfo fi = new FileInfo(filename);
                // Only files strictly larger than Pic_Size_Max are refused, so a file exactly at
                // the limit is sent. The session is looked up later, so an unknown visitor still
                // gets the dialog and this check.
                if (fi.Length > Config.Pic_Size_Max)
                {
                    AppGlobal.DisplayTip("The picture may not be larger than " + Config.GetPicSizeMaxText() + "!", false);
                    return;
                }
                // filename, fi, data and the callback name are captured by the closure and used on
                // the pool thread.
                new Action(() => UploadImageFile(filename, fi, data, successCallBack)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("uploadImage error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 打开访客的聊天：主窗体的 OnSelectVisitorChat(显示窗口并告诉页面)，在界面线程
        /// </summary>
        private void OpenChatWindow(string id)
        {
            // Runs on whichever thread calls it (a pool thread when it comes from openChat) and
            // queues the selection on the form's UI thread without waiting for it.
            _frmMain.BeginInvoke(new Action(() => AppGlobal.SelectVisitorChat(id)));
        }

        /// <summary>
        /// 发送消息：userName 为访客编号，msgType 为内容类型；不是缓存的会话时，userName 为 "微信号uin|联系人" 的个人微信
        /// 联系人经其微信号发出(WXUser.SendMsg)，两者都不是时不发
        /// </summary>
        private void SendMessageData(JObject data)
        {
            string visitorid = data["userName"].ToString();
            SessionItem session = frmMain.GetCachedSession(visitorid);
            if (session == null)
            {
                SendWeiXinMessage(visitorid, CheckData.Check_Int(data["msgType"]), data["content"].ToString());
                return;
            }
            // Here content comes before msgType, while SendWeiXinMessage above takes the type
            // before the content.
            _frmMain.SendMaterialMsg(data["content"].ToString(), CheckData.Check_Int(data["msgType"]), session, null);
        }

        /// <summary>
        /// 发送选中的图片到 userName 的会话，发完调用页面的回调
        /// </summary>
        private void UploadImageFile(string filename, FileInfo fi, JObject data, string successCallBack)
        {
            // uploadImage never checks for userName. If no session is found for this id, the
            // method returns and the page's callback is never called.
            string visitorid = Convert.ToString(data["userName"]);
            SessionItem session = frmMain.GetCachedSession(visitorid);
            if (session == null)
            {
                return;
            }
            // The callback is queued only after uploadFile returns, and it runs on the UI thread
            // through the form's ExecuteJavascript. A callback named onDone runs as onDone().
            _frmMain.uploadFile(new string[] { filename }, session, visitorid);
            _frmMain.BeginInvoke(new Action(() => _frmMain.ExecuteJavascript(successCallBack + "()")));
        }

        /// <summary>
        /// 发送文件：参数0 为 {"userName":访客编号,"files":[文件路径...]}，缺一项或没有缓存会话时不发
        /// </summary>
        private void doSendFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data["userName"] == null || data["files"] == null)
                {
                    return;
                }
                string visitorid = data["userName"].ToString();
                SessionItem session = frmMain.GetCachedSession(visitorid);
                if (session == null)
                {
                    return;
                }
                // If files isn't an array, ToObject throws and the catch logs it.
                string[] files = data["files"].ToObject<string[]>();
                // session and visitorid are resolved on the calling thread; only the upload runs
                // on the pool thread.
                new Action(() => _frmMain.uploadFile(files, session, visitorid)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("doSendFile error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 缓存的会话(JSON 数组)
        /// </summary>
        private void getSessionCacheJsonString(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Formatting.None gives compact single-line JSON. The list is read at the moment of
            // the call, so the page must call again to see later changes.
            e.SetReturnValue(JsonConvert.SerializeObject(SessionCacheManager.GetCacheList<SessionItem>(null, ""), Formatting.None));
        }

        /// <summary>
        /// 缓存的转接会话(JSON 数组)
        /// </summary>
        private void getTransferJsonList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            e.SetReturnValue(JsonConvert.SerializeObject(SessionCacheManager.GetCacheList<TransferItem>(null, ""), Formatting.None));
        }

        private void clearSessionCache(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Sets no return value for the page.
            SessionCacheManager.Clear();
        }

        /// <summary>
        /// 页面加载完时主窗体交给页面的同一个 Cookie 摘要
        /// </summary>
        private void getAJsCookiesString(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            e.SetReturnValue(CipherUtil.CookieToSHA1());
        }

        /// <summary>
        /// 个人设置(JSON)，即主窗体 OnSettingUpdate 交给页面的 userSetting
        /// </summary>
        private void getConfigJsonString(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Serialized at call time; the handler reads no arguments.
            e.SetReturnValue(JsonConvert.SerializeObject(Config.UserSetting, Formatting.None));
        }

        /// <summary>
        /// 写入一项个人设置：参数0 为 {"paramname":...,"paramvalue":...}(个人设置页的写法)
        /// </summary>
        private void setConfig(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data["paramname"] == null)
                {
                    return;
                }
                // paramvalue may be absent: Convert.ToString turns a missing token into an empty
                // string, so the setting is written as empty rather than skipped.
                Config.UpdateSetting(data["paramname"].ToString(), Convert.ToString(data["paramvalue"]));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("setConfig error:" + ex.ToString());
            }
        }

        private void openBrowser(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                // Only the first argument is used, passed as text; any further arguments are
                // ignored.
                CheckData.OpenBrowser(Convert.ToString(e.Arguments[0]));
            }
        }

        private void showMessage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                // Passing the form as owner makes the box modal to the main window, and this
                // handler blocks until the box is dismissed.
                MessageBox.Show(_frmMain, Convert.ToString(e.Arguments[0]));
            }
        }

        private void logout(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            _frmMain.Logout();
        }

        private void closeForm(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Close goes through the form's normal closing path, including any FormClosing
            // handlers.
            _frmMain.Close();
        }

        private void minimizeForm(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Set directly on the handler's thread, unlike the chat and callback paths, which go
            // through the form's BeginInvoke.
            _frmMain.WindowState = FormWindowState.Minimized;
        }

        private void maximizeForm(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            _frmMain.WindowState = FormWindowState.Maximized;
        }
    }
}
