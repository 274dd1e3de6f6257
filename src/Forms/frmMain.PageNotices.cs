/*
 * Pushes cached chat-session changes and notices from the main form into its embedded browser
 * pages. ResetNewSession fetches several named change sets through Run and builds one
 * SynchPageData snapshot. It adds message and track detail only for the selected visitor, sends
 * the snapshot to page script as JSON, then raises unread, sensitive-word and reminder notices.
 * The other public methods use BeginInvoke to queue their script calls on the form's thread. JSON
 * placed inside single-quoted script arguments goes through EscapeJsString, and SwitchServer moves
 * the client to a new server.
 */
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Chromium;
using Chromium.Event;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using WCClient.Code;
using WCClient.Code.Common;
using Newtonsoft.Json;
using ThoughtWorks.QRCode.Codec;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json.Converters;
using WCClient.Code.Models;
using System.Collections.Concurrent;
using WCClient;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        public void ResetNewSession()
        {
            try
            {
                // The selected visitor id; when it is empty, the per-visitor detail step below is
                // skipped and only list-level changes are sent.
                string curid = (string)WCClient.Code.Common.CheckData.Check_String(AppGlobal.CurrentSelected);

                SynchPageData res = new SynchPageData();

                {
                    // The modify sets are read with Contains and no null check, so they must be
                    // non-null whenever a visitor is selected.
                    var modifysessions = Run("modifysessions");
                    var modifytracks = Run("modifytracks");
                    var modifymsgs = Run("modifymsgs");
                    var updates = Run("updates");
                    var unreads = Run("unreads");
                    var updateoperators = Run("updateoperators");
                    var senswordstips = Run("senswordstips");
                    var chatremind = Run("chatremind");
                    var msgremind = Run("msgremind");
                    var visitorremind = Run("visitorremind");
                    var waitremind = Run("waitremind");

                    res.sessions = updates;
                    // An empty unread collection is sent as null rather than as an empty list.
                    res.unreads = unreads != null && unreads.Count > 0 ? unreads.Values.ToList() : null;
                    res.operators = updateoperators;
                    if (!string.IsNullOrEmpty(curid))
                    {
                        // The cache folder is keyed by visitor id, which is why curid is joined
                        // directly into the path.
                        SessionItem cs = SessionCacheManager.GetCacheModel<SessionItem>(VisitorData.cachevisitordir + curid + @"\", "");
                        // Detail is refreshed only when the selected visitor changed.
                        // modifysessions is matched against the visitor id, while modifymsgs and
                        // modifytracks are matched against the session id.
                        if (cs != null && (modifysessions.Contains(curid) || modifymsgs.Contains(cs.sessionid) || modifytracks.Contains(cs.sessionid)))
                        {
                            // The session record is included only when it changed itself; a change
                            // to messages alone leaves CurrentSession null.
                            res.CurrentSession = modifysessions.Contains(curid) ? cs : null;
                            bool bracem = modifymsgs.Contains(cs.sessionid);
                            if (bracem)
                            {
                                // The tick marker is both part of the path and passed by ref, so
                                // GetDisplayMessages can advance it and the next call then reads
                                // from the new position.
                                res.Messages = MessageCacheManager.GetDisplayMessages(VisitorData.cachevisitordir + cs.visitorid + @"\" + AppGlobal.CurrentSelectedMsgTicks, ref AppGlobal.CurrentSelectedMsgTicks, "");
                            }
                            bool bracet = modifytracks.Contains(cs.sessionid);
                            if(bracet)
                            {
                                // Tracks follow the same tick-marker scheme as messages, using
                                // their own marker.
                                res.Tracks = TrackCacheManager.GetDisplayTracks(VisitorData.cachevisitordir + cs.visitorid + @"\" + AppGlobal.CurrentSelectedTrackTicks, ref AppGlobal.CurrentSelectedTrackTicks, "");
                            }
                        }
                    }
                    // When nothing changed, no script call is made at all.
                    if (!res.IsEmpty)
                    {
                        string json = JsonConvert.SerializeObject(res, Formatting.None);
                        ExecuteJavascript("setAllSessions('" + EscapeJsString(json) + "');");
                    }

                    if (unreads != null && unreads.Count > 0)
                    {
                        NotifyUnreads();
                    }

                    SensWordsTipItem swti = null;
                    if (senswordstips != null && senswordstips.Count > 0)
                    {
                        // Only the last tip is shown. If a batch holds three tips, the first two
                        // are dropped and just the third reaches the notice window.
                        swti = senswordstips.LastOrDefault();
                    }

                    if (swti != null)
                    {
                        frmNotice.Instance.ShowNotice(swti.msgid, swti.visitorname + ": " + swti.sensword);
                    }

                    // The reminders are passed on every pass, even when they are null or empty.
                    SetRemindClientTitle(chatremind, msgremind, visitorremind, waitremind);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so a failed pass leaves the page showing its
                // previous data.
                WCClient.Code.Common.LogHelper.Log("处理/ResetNewSession/异常：" + e.ToString());
            }
        }

        private static string EscapeJsString(string text)
        {
            // Backslashes are doubled before quotes are escaped. Reversing the order would double
            // the backslash added for each quote: it's becomes it\'s, and a\b becomes a\\b.
            return text == null ? text : text.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        public void SynchPageJson(object jdata)
        {
            // BeginInvoke returns at once; the frame script runs later on the form's thread.
            BeginInvoke(new MethodInvoker(() =>
            {
                this.Chromium.Browser.GetFrame("pageframe").ExecuteJavaScript("setPageData('" + EscapeJsString(JsonConvert.SerializeObject(jdata, Formatting.None)) + "');");
            }));
        }

        public void LoadAllSessions(object allsessions)
        {
            BeginInvoke(new MethodInvoker(() =>
            {
                this.Chromium.Browser.GetFrame("sessionframe").ExecuteJavaScript("loadAllSessions('" + EscapeJsString(JsonConvert.SerializeObject(allsessions, Formatting.None)) + "');");
                // Synchronization is started only after the full session list has been handed to
                // the session frame.
                synchData.Start(true);
            }));
        }

        public void UnreadNotice(List<UnreadMessage> list, int all)
        {
            BeginInvoke(new MethodInvoker(() =>
            {
                frmUnreadNotice.Instance.ShowNotice(list, all);
            }));
        }

        string _logo = "\uE61E";
        public void ShowTempNotice(CfxV8Context context, CfxV8Value[] arguments)
        {
            BeginInvoke(new MethodInvoker(() =>
            {
                // Reads arguments[0] without a length check, so the script caller must pass at
                // least one argument.
                this.chromeBrowser.MainFrame.ExecuteJavaScript("AddMsgLogo(" + GetItemJson(new {id=3, img=_logo, msg=arguments[0].StringValue,button1="确定", button1id="1" }) + ");");
            }));
        }

        public void NewMsgNotice(string ffroms)
        {
            BeginInvoke(new MethodInvoker(() => {
                // The callback carries script that focuses the #txtcontent element; when it runs
                // is left to the page's AddMsgLogo.
                string jobj = GetItemJson(new { id = 3, img = _logo, callback = "$('#txtcontent').focus()", msg = ffroms, button1 = "确定", button1id = "1" });
                this.chromeBrowser.MainFrame.ExecuteJavaScript("AddMsgLogo(" + jobj + ");");
            }));
        }
        #region 基础功能
        
        #endregion


        #region 自动应答
        private void AddCounter(string v6)
        {
            try
            {
            }
            catch (Exception e)
            {
                WCClient.Code.Common.LogHelper.Log("处理/AddCounter/异常：" + e.ToString());
            }
        }
        #endregion

        #region 随机欢迎
        private void CheckSayHelloRandom(string sitename, string visitorid)
        {
            try
            {
            }
            catch (Exception e)
            {
                WCClient.Code.Common.LogHelper.Log("处理/CheckSayHelloRandom/异常：" + e.ToString());
            }
        }

        private void SynchBlock(SessionItem session, List<string> block)
        {
            // The block list is pushed only when the session belongs to the visitor currently
            // selected in the chat frame.
            if (!string.IsNullOrEmpty((string)AppGlobal.CurrentSelected) && string.Compare((string)AppGlobal.CurrentSelected, (string)session.visitorid) == 0)
            {
                // The JSON array is inserted as a script literal rather than a quoted string, so
                // it is not escaped.
                this.Chromium.Browser.GetFrame("chatframe").ExecuteJavaScript("SynchBlock(" + JsonConvert.SerializeObject(block) + ");");
            }
        }
        #endregion

        #region 快捷回复_manager

        #region 通讯录联想提示
        #endregion

        #region 添加个人黑名单
        #endregion

        #region 批量邀请
        #endregion

        #region 咨询手记
        #endregion

        #region 会话大厅

        #endregion

        #region 修改个人Emoji
        #endregion

        #region 修改共享Emoji
        #endregion
        #region 批量加载待办
        #endregion

        #region 流程操作
        #endregion
        #region 绑定用户信息
        #endregion
        #region 批量初始化快捷回复文件夹
        #endregion 

        #region 个人/共享Emoji单击插入
        #endregion
        #endregion
        
        #region 网站邀请历史
        #endregion

        #region 安排/释放座席
        #endregion

        #region 发送文件
        #endregion

        #region 演示地址区
        #endregion

        #region 重载手机端浏览页面
        #endregion

        #region 网络切换
        public void SwitchServer(string server, string port)
        {
            BeginInvoke((MethodInvoker)(() => {
                // Shows the switching message in every frame before any connection work starts.
                this.Chromium.Frames.ToList().ForEach(f => f.ExecuteJavaScript("getClickAfter('正在切换，请稍后......');"));
                
                // Stops synchronization before the server settings change, so it does not keep
                // running while the configuration is replaced.
                SynchData.Instance.Start(false);

                AppGlobal.DefaultConfigBox.ServerIP = server;
                AppGlobal.DefaultConfigBox.ServerPort = port;
                // The new address is saved before login and before the client URL is built from
                // the configuration.
                ConfigBox.Save(AppGlobal.DefaultConfigBox);

                AppGlobal.Manager.LoginManager();
                AppGlobal.Manager.ClearManager();
                // The current ticks value makes the URL unique on each switch, so the chat window
                // loads fresh instead of reusing a cached page.
                string url = ConfigBox.GetClientUrl() + "?time=" + DateTime.Now.Ticks;
                chromeBrowser.Browser.GetFrame("chatwindow").LoadUrl(url);
      
                
            }));
        }
        #endregion
    }
}
