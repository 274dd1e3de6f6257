/*
 * Holds the chat-session handlers of the main form, which a Chromium-hosted page drives. They read
 * cached sessions and contacts from SessionCacheManager and GlobalContext, update chat state, and
 * push results back into the page by running JavaScript on the browser's frame. Browser work that
 * may be requested off the UI thread is marshalled through BeginInvoke. The handlers are guarded
 * by a handle-created and not-disposed check where one is present, because WinForms BeginInvoke
 * throws when the form has no window handle. Chat state lives in ChatContext objects keyed by
 * visitor id, and SendStatus and WaitTalk both read and change the Status of those objects.
 */
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using ICSharpCode.SharpZipLib.Zip;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {

        /// <summary>
        /// Loads the cached session for the current stor field's visitor into this.session,
        /// refreshes the today count, and hands the session to the page's viewModel.loadData as
        /// compact JSON, so a missing cache entry reaches the page as null.
        /// </summary>
        public void LoadSession()
        {
            this.session = SessionCacheManager.GetCacheModel<SessionItem>("_wcsession_" + stor.visitorid, "");
            this.UpdateTodayChatCount();

            this.Chromium.GetFrame().ExecuteJavaScript("viewModel.loadData(" + JsonConvert.SerializeObject(this.session, Newtonsoft.Json.Formatting.None) + ");");
        }

        /// <summary>
        /// Navigates the browser to the server's im.aspx page for this operator and visitor, and
        /// the appended tick count makes every generated URL distinct.
        /// </summary>
        public void StartView(Storage stor)
        {
            (Chromium.GetFrame().Browser as Chromium.WebBrowser.CfxBrowser).StartUrl(string.Format("{0}/client/im.aspx?operator_id={1}&visitorid={2}&time={3}", WCClient.Code.Config.ServerURL, WCClient.Code.Config.OperatorID, stor.visitorid, DateTime.Now.Ticks));
        }

        /// <summary>
        /// 根据客人ID获取一个未查看的会话
        /// </summary>
        public void StartSession(Guid receiver, Action<bool> success)
        {
            // The cache key joins operator and receiver ids in both orders inside one string, so
            // any lookup must build exactly the same concatenation to hit this entry.
            String key = "_wcsession_" + WCClient.Code.Config.OperatorID + "_" + receiver + "" + receiver + "_" + WCClient.Code.Config.OperatorID + "";

            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(key, "");

            this.BeginInvoke(new Action(() =>
            {
                // A missing cached session yields an empty script string, so nothing runs in the
                // page.
                this.Chromium.GetFrame().ExecuteJavaScript("" + (session == null ? "" : session.visitorid) + "");
            }));

            Dictionary<string, string> parms = new Dictionary<string, string>();
            parms.Add("receiver", receiver.ToString());

            string url = WCClient.Code.Config.ServerURL + "/Services/API/Cfx/Session.ashx?type=startsession&aid=" + WCClient.Code.Config.AccountID + "&time=" + DateTime.Now.Ticks;

            // The receiver goes out as a request parameter alongside the account id and
            // tick-stamped query string; a reply of exactly "-1" is treated as no session.
            string data = RequestCommon.HttpGetData(url, "cookies", parms);

            JObject rev = null;
            string sessionid = string.Empty;

            bool exits = string.Compare("-1", data) != 0;
            if (exits)
            {
                // Only a non-"-1" reply is parsed, and sessionid is filled just when the reply's
                // success flag is true.
                rev = JsonConvert.DeserializeObject(data) as JObject;

                if (CheckData.Check_Bool(rev["success"]))
                    sessionid = CheckData.Check_String(rev["data"]);
            }

            return;

        }







        public void LoadWXContacts(string json)
        {
            // Contact parsing is delegated entirely to FormatWXInfo.LoadContact, which receives
            // the raw JSON string.
            WCClient.FormatWXInfo.LoadContact(json);

            return;
        }



        /// <summary>
        /// 获取聊天记录
        /// </summary>
        public void GetChatSessionMessage(SessionItem session, WXUser user, int pindex, int psize)
        {
            // A missing user or a page size below one ends the call before any page work; session
            // itself must be non-null because its visitorid is read next.
            if (user == null || psize < 1)
                return;

            string receiver = user.Id;

            // The page identifies this chat by "<userId>_<visitorid>", and the same id keys
            // lastSessionMsg below.
            String id = receiver + "_" + session.visitorid;


            if (this.Chromium.GetFrame() == null)
            {
                return;
            }
            if (this.IsHandleCreated && !this.IsDisposed)
                this.BeginInvoke(new Action(() =>
                {
                    // The page is told there is no "load more" for this chat, then receives the
                    // whole session.data list as one chatlist batch with the user's small avatar,
                    // then wxchat.end closes the batch.
                    this.Chromium.GetFrame().ExecuteJavaScript(
                            string.Format("wxchat.setStartMore('{0}',{1});", id,
                            false.ToString().ToLower())
                       );

                    this.Chromium.GetFrame().ExecuteJavaScript(
                            "wxchat.addlist(" + JsonConvert.SerializeObject(new
                            {
                                type = "chatlist",
                                data = session.data,
                                href = user.HeadSmallImgUrl,
                            }) + ");"
                       );

                    this.Chromium.GetFrame().ExecuteJavaScript(
                            string.Format("wxchat.end();", id,
                            false.ToString().ToLower())
                       );

                    string m = null;
                    List<string> sfiles = new List<string>();

                    if (session.data != null && session.data.Count > 0)
                    {
                        int k = 0;
                        int j = session.data.Count - 1;
                        // Walks session.data from the newest (last) item backwards, appending each
                        // message text and collecting each attachment URL, and skips null entries.
                        while (j >= 0)
                        {
                            // k counts steps taken, so j is the index k places before the end;
                            // with 3 items, j runs 2, 1, 0.
                            j = session.data.Count - 1 - k;

                            if (session.data[j] != null)
                            {
                                if (!String.IsNullOrEmpty(session.data[j].message))
                                    m += session.data[j].message;

                                if (!String.IsNullOrEmpty(session.data[j].attachurl))
                                    sfiles.Add(session.data[j].attachurl);
                            }
                            k++;

                            // Stops early once more than 250 characters and more than 5
                            // attachments are gathered; otherwise it stops after visiting every
                            // item.
                            if (m != null && m.Length > 250 && sfiles.Count > 5)
                                break;

                            if (k >= session.data.Count)
                                break;

                        }
                    }

                    string cm = m;
                    List<string> fs = new List<string>();
                    try
                    {
                        fs.AddRange(sfiles);
                    }
                    catch { }

                    if (cm == null)
                        cm = "";
                    // The preview is cut to 100 characters plus "...", so a 250-character
                    // concatenation shows its first 100 characters with the suffix.
                    if (cm.Length > 100)
                        cm = cm.Substring(0, 100) + "...";

                    // Serializing the preview as JSON turns it into a quoted, escaped JS string
                    // literal that can be embedded in the call below.
                    string content = JsonConvert.SerializeObject(cm);

                    this.Chromium.GetFrame().ExecuteJavaScript(string.Format("wxchat.loadToDetails('{0}', {1},{2}, true, {3});", this.RuleJsString(id), content, true, false));
                    if (fs.Count > 0)
                    {
                        // Attachment URLs are remembered per chat id only when at least one was
                        // found, replacing any earlier list for that id.
                        lastSessionMsg[id] = fs;
                        this.Chromium.GetFrame().ExecuteJavaScript(string.Format("wxchat.loadFilesToDetails('{0}', {1});", this.RuleJsString(id), JsonConvert.SerializeObject(fs)));
                    }
                }));

            // Runs right after queuing the work, so the layout update can happen before the queued
            // script calls execute.
            base.UpdateLayout();

        }



        public void WaitTalk(string json)
        {
            JObject data = JsonConvert.DeserializeObject(json) as JObject;
            if (data == null)
                return;

            // Both ids come from the same "visitorid" field, so the contact is looked up by the
            // visitor's own id.
            string visitorid = data["visitorid"].ToString();
            string contactid = data["visitorid"].ToString();

            WXUser user = null;
            ChatContext context = GlobalContext.GetChatContext(visitorid);
            if (context != null)
            {
                // An offline chat hands control to OnChatOffline on the UI thread and skips the
                // contact update.
                if (context.Status == ChatStatus.offline)
                {
                    this.BeginInvoke(new Action(this.OnChatOffline));
                    return;
                }

                user = context.GetContactInAll(contactid) as WXUser;
            }

            // With no context or no matching contact nothing changes; past this point context is
            // known to be non-null.
            if (user == null)
                return;
            // Stamping the time before AddToLatest gives the latest list the current moment for
            // this contact, and the page is then asked to refresh that contact's entry.
            user.LastMsgTime = DateTime.Now;
            context.AddToLatest(user);

            this.BeginInvoke(new Action(() =>
            {
                this.Chromium.GetFrame().ExecuteJavaScript("wxchat.updateList(" + JsonConvert.SerializeObject(user.Id, Newtonsoft.Json.Formatting.None) + ");");
            }));
        }





        public void StopMedia()
        {
            Utils.Media.WavePlayer.StopMedia();
        }



        #region 在线状态


        /// <summary>
        /// 在线状态
        /// </summary>
        /// <param name="json"></param>
        public void SendStatus(string json)
        {
            JObject data = JsonConvert.DeserializeObject(json) as JObject;

            // A missing visitorid is passed through Check_String, and its result is used as both
            // the context key and the contact id.
            string visitorid = WCClient.Code.Common.CheckData.Check_String(data["visitorid"]).ToString();


            ChatContext statusContext = GlobalContext.GetChatContext(visitorid);
            WXUser user = statusContext == null ? null : statusContext.GetContactInAll(visitorid) as WXUser;
            // An unknown visitor gets a timeout alert asking for a page refresh, and nothing else
            // happens.
            if (user == null)
            {
                if (this.IsHandleCreated && !this.IsDisposed)
                    this.BeginInvoke(new Action(() =>
                    {
                        this.Chromium.GetFrame().ExecuteJavaScript(
                            "alert('网络超时请重新刷新页面!');"
                            );
                    }));
                return;
            }

            if (user == null || user.ws == null || GlobalContext.GetChatContext(visitorid).Status == ChatStatus.offline)
                return;
            // An Overtime chat is alerted once and then set offline, so the check above makes
            // every later status call for it return early.
            if (GlobalContext.GetChatContext(visitorid).Status == ChatStatus.Overtime)
            {
                if (this.IsHandleCreated && !this.IsDisposed)
                    this.BeginInvoke(new Action(() =>
                    {
                        this.Chromium.GetFrame().ExecuteJavaScript(
                            "alert('对话已终止,请刷新页面!');"
                            );
                    }));

                GlobalContext.GetChatContext(visitorid).Status = WCClient.Code.WeiXin.Services.ChatStatus.offline;
                return;
            }


            // An unrecognised type string falls through the switch without any effect.
            switch (data["type"].ToString())
            {
                case "online":
                    AppNotifys.GetInstance.showStateMsg(user.Text + "连接在线..", AppNotifyStates.InfoType.Success, 3500);
                    break;
                case "offline":
                    // Marking the chat offline first means WaitTalk and later SendStatus calls see
                    // the new state even if the user keeps the dialog open.
                    GlobalContext.GetChatContext(visitorid).Status = WCClient.Code.WeiXin.Services.ChatStatus.offline;
                    AppNotifys.GetInstance.showStateMsg(user.Text + "下线!", AppNotifyStates.InfoType.Error, 3500);

                    if (this.IsHandleCreated && !this.IsDisposed)
                        this.BeginInvoke(new Action(() =>
                        {
                            this.Chromium.GetFrame().ExecuteJavaScript(
                                "if(confirm('客人已经下线，您是否要关闭对话框?')){$('#mobileDialog').remove();}"
                                );
                        }));

                    // Any playing sound is stopped, and the offline notice is then shown again.
                    this.StopMedia();

                    AppNotifys.GetInstance.showStateMsg(user.Text + "下线!", AppNotifyStates.InfoType.Error, 3500);
                    break;
                case "sent":
                    // A sent message puts the chat back into Chatting and records the send time on
                    // the context.
                    GlobalContext.GetChatContext(visitorid).Status = WCClient.Code.WeiXin.Services.ChatStatus.Chatting;
                    GlobalContext.GetChatContext(visitorid).LastSentTime = DateTime.Now;
                    break;

            }
        }

        #endregion


    }
}
