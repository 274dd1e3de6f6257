/*
 * Handlers here are called from page JavaScript through V8 execute events, with the page's values
 * in e.Arguments. One handler sends the message as text for non-WeChat kinds; for WeChat it lets
 * the user pick a file and sends it to a chat member after size and session checks. Another
 * fetches the agent's own favorites from the server while Config.SelfFavoriteLoaded is 0, caches
 * them, and hands the cached list back to the page on the UI thread. The rest load a URL or open
 * developer tools in the same browser.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using System.Web;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using System.Security.Cryptography;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace WCClient.Code.JSObjects
{
    public partial class JsMainDialogueObject : JSObject
    {
        #region 选择文件发送
        private void isMinimumViewOrNotAsync(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // The first argument is a JSON string carrying "message" and "selectedkind".
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            JObject datajson = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());//解码并反序列化为JSON对象
            string message = datajson["message"].ToString();
            int kindid = CheckData.Check_Int(datajson["selectedkind"]);
            EnumSelectedKind selkind = (EnumSelectedKind)kindid;
            // Any kind other than wchat sends the message as plain text and opens no file dialog.
            if (selkind != EnumSelectedKind.wchat)
            {
                SendTextMessage(this.GetBrowser(), message);
                return;
            }
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = FileDialogHelper.GetFilter();
            if (fileDialog.ShowDialog() != DialogResult.OK)
                return;
            string fileName = fileDialog.FileName;
            FileInfo file = new FileInfo(fileName);
            // FileInfo.Length is the size in bytes; a file larger than Config.Pic_Size_Max gets an
            // alert and nothing is sent.
            if (file.Length > Config.Pic_Size_Max)
            {
                this.GetBrowser().ExecuteJavascript("Alert('" + GetFileTooLargeTip() + "')");
                return;
            }
            // The message holds two names separated by '|': for "a|b", tousername is "a" and
            // wxusername is "b".
            string[] strarrock = message.Split(new char[] { '|' });
            string tousername = strarrock[0];
            string wxusername = strarrock[1];
            ChatContext context = ChatService.GetContextOrNull(tousername);
            // When no chat context exists for the name, the handler returns without any alert.
            if (context == null)
                return;
            if (context.Status == ChatStatus.offline)
            {
                this.GetBrowser().ExecuteJavascript("Alert('" + GetSessionOfflineTip() + "');");
                return;
            }
            // The as cast yields null when the member is not a WXUser, and then nothing is sent.
            WXUser wxuser = context.GetMember(wxusername) as WXUser;
            if (wxuser != null)
            {
                WeiXinApp.Instance.SendFileToWXUser(fileName, wxuser, context.me, "");
            }
        }
        #endregion
        #region 加载自己的收藏
        private void GetSelfFavoriteAsync(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The username both builds the session cache key "session_<name>_" and is
                    // echoed back to the page when no session is cached.
                    string tencentUsername = CheckData.Check_String(e.Arguments[0]);
                    SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>("session_" + tencentUsername + "_", "");
                    if (session == null)
                    {
                        // JsonConvert.ToString with a single-quote delimiter wraps and escapes the
                        // name as a single-quoted JavaScript string literal.
                        this.GetBrowser().BrowserHost.Browser.GetFrame(MainDialoguePannelObject.strMainDialoguePannelName).ExecuteJavaScript("noSessionCallback(" + JsonConvert.ToString(tencentUsername, '\'') + ")", null, 0);
                        return;
                    }
                    // Sessions with accessway 0 or 1 load no favorites unless their contacttype is
                    // 3.
                    if ((session.accessway == 0 || session.accessway == 1) && session.contacttype != 3)
                        return;
                    // BeginInvoke runs the work on a thread-pool thread, so the HTTP call does not
                    // block the V8 callback; its errors are caught and logged inside.
                    new Action(() =>
                    {
                        try
                        {
                            List<SelfFavoriteItem> selfFavoriteList = null;
                            if (Config.SelfFavoriteLoaded == 0)
                            {
                                // The tick count makes every request URL different.
                                string url = Config.ServerURL + "/CenterHandler/RefreshCodeHandler.ashx?action=refreshself&agentid=" + Config.AccountID + "&sno=" + DateTime.Now.Ticks;
                                string value = RequestCommon.HttpGetData(url, "POST", null);
                                JObject refeshdata = null;
                                // Only a response exactly equal to {"result":-1} leaves the flag
                                // at 0 so a later call retries; any other response is parsed.
                                if (string.Compare("{\"result\":-1}", value) != 0)
                                {
                                    Config.SelfFavoriteLoaded = 1;
                                    refeshdata = JsonConvert.DeserializeObject(value) as JObject;
                                    if (!CheckData.IsNullOrEmpty(refeshdata["result"]))
                                    {
                                        selfFavoriteList = JsonConvert.DeserializeObject<List<SelfFavoriteItem>>(refeshdata["selfList"].ToString());
                                        SettingCacheManager.AddListToCache<SelfFavoriteItem>(selfFavoriteList);
                                    }
                                }
                            }
                            // The list is always read back from the cache, so after loading, or
                            // when the server call is skipped, whatever the cache holds is
                            // returned.
                            selfFavoriteList = SettingCacheManager.GetCacheList<SelfFavoriteItem>("", "");
                            JObject data = new JObject();
                            data["selfFavoriteList"] = selfFavoriteList == null ? null : selfFavoriteList.ToJsonString();
                            // Invoke needs a live window handle, so a closed or not yet created
                            // browser is skipped.
                            if (this.GetBrowser().IsHandleCreated && !this.GetBrowser().IsDisposed)
                            {
                                this.GetBrowser().Invoke(new Action(() => ShowSelfFavoriteCallback(data)));
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("GetSelfFavoriteAsync：" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetSelfFavoriteAsync：" + ex.ToString());
            }
        }
        #endregion
        #region 打开链接
        private void LoadUrlAsync(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                // The first argument is loaded as a URL in this same browser.
                this.GetBrowser().LoadUrl(CheckData.Check_String(e.Arguments[0]));
            }
        }
        #endregion
        #region 各种辅助功能--显示开发者工具
        private void showDevToolsAsync(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // Any arguments passed from the page are ignored.
            this.GetBrowser().ShowDevTools();
        }
        #endregion
    }
}
