/*
 * Handles traffic between this form and its browser page. Outgoing page messages are serialized to
 * JSON, Base64-encoded, sent with Response or ResponseAsync, and each outcome is logged.
 * Background loops sleep in fixed steps: one polls account online status and updates three label
 * panels through BeginInvoke. Session loading subscribes to backWindow.SessionAction, requests
 * serialization, then polls the hascached flag for up to 20 seconds, while the handler replays a
 * cached page request for the matching visitor. Chat and transfer messages are built as
 * PageMessage objects from shared form state such as updateContent and sent through
 * AsynchronizedApis.SendMessageAsync, whose callbacks refresh backWindow caches or queue the
 * message with UsingList.
 */
using System;

using System.Collections.Generic;

using System.Data;

using System.Security.Cryptography;


using System.Windows.Forms;

using Net.HtmlUI;



using WCClient.Code;

using WCClient.Code.Models;

using WCClient.Code.Common;

using System.Runtime.Serialization.Formatters.Binary;

using System.Linq;

using System.Data.SQLite;

using WCClient.Properties;

using Newtonsoft.Json;

using System.Threading;



using NPOI.XSSF.UserModel;

using NPOI.SS.UserModel;

using System.Web;


using WCClient.UITasks;

using WCClient.Apis;



namespace WCClient.Forms

{
    using System.Runtime.CompilerServices;



    #region 用于本窗体消息通知中的参数化传递



    #endregion



    public partial class frmMain : Formium

    {

        #region 维持浏览器连接



        /// <summary>

        /// 客户端与浏览器端的链接维持线程

        /// </summary>

        private void Thread_HoldConnection()

        {

            // The loop below has no exit condition, so the thread leaves it only through an
            // exception, which is swallowed before the finally block runs.
            try

            {

                // Does no work per pass; it only sleeps in steps of 120000 ms, which is two
                // minutes.
                while (true)

                {

                    Thread.Sleep(120000);

                }

            }

            catch { }

            finally

            {

                // Aborts the thread that is running this method, so the thread ends itself once
                // the try block is left.
                Thread.CurrentThread.Abort();

            }

        }



        /// <summary>
        /// Blocks the calling thread until the form is disposed, checking IsDisposed once every
        /// 30000 ms, so the return can come up to 30 seconds after disposal.
        /// </summary>
        private void HoldConnection(string response)

        {

            do

            {

                if (IsDisposed)

                {

                    break;

                }

                Thread.Sleep(30000);

            } while (true);

        }



        /// <summary>

        /// 浏览器端是否处于被激活状态

        /// </summary>

        private bool IsPageActive = false;



        /// <summary>

        /// 消息传递客户端

        /// </summary>

        private AsyncResponseClient pageclient;



        /// <summary>
        /// Meant to run on its own thread: it sends one AskActivePage request to the page, discards
        /// any failure, and then aborts its own thread.
        /// </summary>
        private void Thread_PageMessage()

        {

            try

            {

                // Only the action code is set; the page needs no data to answer this request.
                ShowMessageToPage(new MessageModel()

                {

                    Action = (int)MessageAction.AskActivePage

                });

            }

            catch

            {

            }

            finally

            {

                Thread.CurrentThread.Abort();

            }

        }



        /// <summary>

        /// 显示消息到浏览器端

        /// </summary>

        /// <param name="message"></param>

        public void ShowMessageToPage(MessageModel message)

        {

            // The log entry here holds the plain JSON, while ResponseSynch logs the Base64-encoded
            // form of the same message.
            string jsonmsg = JSONHelper.ModelToJson(message);

            LogHelper.Log("|ShowMessageToPage|" + jsonmsg);

            ResponseSynch(jsonmsg);

        }



        /// <summary>

        /// 同步给浏览器端发送信息

        /// </summary>

        /// <param name="data"></param>

        public void ResponseSynch(string data)

        {

            // The text is Base64-encoded through EncodeBase64 with a null first argument, so every
            // string sent through this path and logged below is in encoded form.
            data = EncodeBase64(null, data);

            // Failure is reported only as false from Response; it is logged, and nothing retries
            // or throws.
            bool result = Response(data);

            LogHelper.Log("|ResponseSynch|" + data + "|" + (result ? "SUCCESS" : "FAILED"));

            try

            {

                // Runs after every send whether it succeeded or not; any exception here, including
                // one raised when backWindow is null, is discarded so the send itself never fails
                // because of it.
                backWindow.delWiteSendHandle();

            }

            catch

            {

            }

        }



        /// <summary>

        /// 异步给浏览器端发送信息

        /// </summary>

        /// <param name="data"></param>

        public void ResponseAsync(string data)

        {

            // Uses the same encoding as ResponseSynch, but sends on the context of pageclient.
            data = EncodeBase64(null, data);

            // pageclient must be assigned before this call; otherwise reading its Context throws
            // before anything is sent or logged.
            bool result = ResponseAsync((ulong)pageclient.Context, data);

            LogHelper.Log("|ResponseAsync|" + data + "|" + (result ? "SUCCESS" : "FAILED"));

            try

            {

                backWindow.delWiteSendHandle();

            }

            catch

            {

            }

        }



        private void resetPageMessage(string resetData = "")

        {

        }



        /// <summary>

        /// 用于安全访问业务的访问凭证

        /// </summary>

        private int RequestToken = 0;



        /// <summary>
        /// Replays every page message held by usingList. Each message is classified by
        /// MessageActionTool as a PROCESS message and passed to ResponseToBrowser tagged as
        /// HTTP_POLL.
        /// </summary>
        private void DelayPageMessage()

        {

            try

            {

                string[] resends = usingList.GetAllPageMessages();

                // If GetAllPageMessages returns null, reading Length throws and the catch below
                // ends the replay quietly.
                LogHelper.Log("Page Connect Por:" + thisPort + ",find resend size " + resends.Length);

                for (int i = 0, len = resends.Length; i < len; i++)

                {

                    string newsend = (string)resends[i].Clone();

                    // The replay is sequential: an exception on one message stops it for every
                    // later message and is swallowed.
                    ResponseToBrowser(newsend, MessageActionTool.GetMessageAction(newsend, MessageSource.PROCESS), MessageSource.HTTP_POLL);

                }

            }

            catch

            {

            }

            finally

            {

            }

        }



        #endregion



        #region 站点在线时长



        /// <summary>

        /// 当前站点已访问时长

        /// </summary>

        private int alreadycounter = 0;



        /// <summary>

        /// 还在素材访问模式中

        /// </summary>

        private bool independentaccessmedium = false;



        private Thread thread_VisitorOnline;



        /// <summary>

        /// 短时间若干个用户进入访客端

        /// </summary>

        private void Thread_VisitorOnline()

        {

            // Each pass sleeps 7200000 ms (two hours) in the finally block, so the wait also
            // happens after an exception or a failed check. The only exit is the IsDisposed test
            // at the start of a pass, so disposal can go unnoticed for up to two hours.
            while (true)

            {

                try

                {

                    if (IsDisposed)

                    {

                        break;

                    }

                    // 在线检测

                    if (CheckData.IsValidMailString(AppGlobal.Account))

                    {

                        // Only accounts that CheckData accepts as a mail string are checked.
                        // onlineresult is dynamic, so status, msg, msginfo and mannedinfo are
                        // bound at runtime, and a missing member throws a binder exception.
                        dynamic onlineresult = AsynchronizedApis.AccountOnline(AppGlobal.Token, AppGlobal.EQID, AppGlobal.Account);



                        LogHelper.Log(onlineresult.ToString());



                        // A binder error in this test or in the logging above is caught by the
                        // surrounding catch, and the loop goes on to its sleep.
                        if (onlineresult.status == true)



                        {

                            // The loop runs off the UI thread, so each panel update is posted with
                            // BeginInvoke. An error raised inside these lambdas occurs later on
                            // the UI thread, not inside this try block.
                            BeginInvoke(new Action(() =>

                            {

                                pnlWxText.BackgroundImage = Code.Resources.text;

                                lblWxText.Text = onlineresult.msg;

                            }));



                            // The second post sets the welcome panel from msginfo, independently
                            // of the first post.
                            BeginInvoke(new Action(() =>

                            {

                                pnlWxWecomeText.BackgroundImage = Code.Resources.welcome;

                                lblWxWecomeText.Text = onlineresult.msginfo;

                            }));



                            // The third post sets the work panel from mannedinfo; the three posts
                            // run in order on the UI thread.
                            BeginInvoke(new Action(() =>

                            {

                                pnlWxWorkText.BackgroundImage = Code.Resources.work;

                                lblWxWorkText.Text = onlineresult.mannedinfo;

                            }));

                        }

                    }

                }

                catch

                {

                }

                finally

                {

                    Thread.Sleep(7200000);

                }

            }

        }



        #endregion



        #region 消息接收处理



        /// <summary>

        /// 最后一次记录页面访问的“当前会话-消息”的时刻，以便于存储页面消息。

        /// </summary>

        private long lastVisitingTicks = 0;







        #endregion



        /// <summary>

        /// 浏览器页面

        /// </summary>

        private string HtmlPage = "main";



        #region F1用户轨迹部分



        #endregion



        #region 处理浏览器端发向服务器端的请求



        #endregion



        /// <summary>

        /// 设置访客在场控台中当前会话区的显示时间

        /// </summary>

        /// <param name="time"></param>

        private void SetVisitorTime(DateTime time)

        {

            // The time is formatted by CheckData.FormatDateTime and sent as the data of a
            // SetVisitorTime action.
            ShowMessageToPage(new BrowerData()

            {

                action = (int)MessageAction.SetVisitorTime,

                data = CheckData.FormatDateTime(time)

            });

        }



        #region 离开会话窗口的清理



        #endregion



        #region 清理数据



        int cleardatac = 0;



        private void frmMain_Load(Object sender, EventArgs e)

        {

        }



        #endregion



        #region 显示提示菜单



        #endregion



        #region 消息通知处理



        #endregion



        #region 等级

        /// <summary>

        /// 检查当前是否允许处理某种操作

        /// </summary>

        /// <param name="value"></param>

        /// <param name="permission"></param>

        /// <returns></returns>

        private bool CheckPermission(long value, EnumOperatorPermission permission)

        {



            // The decision rests entirely on PermissionHelper; value is passed through unchanged.
            return PermissionHelper.CheckPermission(value, permission);

        }

        #endregion



        #region 已弃用 页面访问轨迹



        private void SendVisitorPageFlow(string visitorid, string msg, string operatorid, string sitename)

        {

        }



        #endregion



        #region 消息业务传输



        #region 这部分采用 POST 传递参数的方式



        /// <summary>

        /// 以消息的形式传递本次传递的参数和方法

        /// 调用的回调方式是发关键消息，然后收到调用CallBackResponse，之后以json传递真实数据

        /// </summary>

        /// <param name="url"></param>

        /// <param name="postdata"></param>

        /// <param name="method"></param>

        /// <param name="callback"></param>

        private void PublishMessage(string url, string postdata,

            string method = "GET", CallBack callback = null)

        {

            // A new GUID in "N" format (32 hex digits, no hyphens) is made on each call and sent
            // to the page as the request key.
            string key = Guid.NewGuid().ToString("N");

            if (callback != null)

            {

                // In this message, status carries the AjaxInspect code, title the URL, action the
                // post data, and other the HTTP method.
                ShowMessageToPage(new BrowerJsonData()

                {

                    status = (int)MessageAction.AjaxInspect,

                    data = key,

                    msg = "",

                    title = url,

                    action = postdata,

                    other = method

                });

            }

            else

            {

                // Without a callback the request is not forwarded at all; the page only shows a
                // notice.
                ShowMessageToPage(new MessageModel()

                {

                    Action = (int)MessageAction.ShowMessage,

                    Data = "此功能暂时建议不使用!"

                });

            }

        }



        #endregion



        #region 音频播放

        public const string DirectSoundNotSupported = "无法创建WDM DirectSound设备，您的计算机支持并已安装DirectX 8.0或更新的版本吗?";

        #endregion



        #endregion



        private void CheckVisitorAlert(long maybealertoperator)

        {

        }



        /// <summary>

        /// 是否从重新加载当前会话显示数据

        /// </summary>

        private bool allowresetwindow = false;



        #region 更新在线人数统计

        /// <summary>

        /// 更新访客端的在线人数信息

        /// </summary>

        private void UpdateWaitCount()

        {



            // The current waitremind value is sent as text under the WaitCount action.
            ShowMessageToPage(new MessageModel()

            {

                Action = (int)MessageAction.WaitCount,

                Data = waitremind.ToString()

            });

        }

        #endregion



        #region 聊天回复定时输入

        /// <summary>
        /// Scans autoreadhis in order and keeps each entry that starts with input, using
        /// culture-sensitive StartsWith. An empty input matches every entry, and a null input
        /// throws ArgumentNullException.
        /// </summary>
        private List<string> SearchhisMatches(string input)

        {

            List<string> result = new List<string>();

            for (int i = 0, len = autoreadhis.Length; i < len; i++)

            {

                if (autoreadhis[i].StartsWith(input))

                {

                    result.Add(autoreadhis[i]);

                }

            }

            return result;

        }

        #endregion



        #region 访客离开进入会话窗口判断

        /// <summary>

        /// 访客端连接检测时钟

        /// </summary>

        private System.Windows.Forms.Timer clocker = null;



        /// <summary>

        /// 关闭访客连接检测时钟

        /// </summary>

        private void CloseClocker()

        {

            // The timer is only stopped, not disposed or cleared, so a later Start on the same
            // clocker can resume it; a null clocker is skipped.
            if (clocker != null)

            {

                clocker.Stop();

            }

        }

        #endregion



        /// <summary>

        /// 加载一些需要长时间占有cpu的方法

        /// </summary>

        private void LoadCpuInvoker()

        {

        }



        /// <summary>

        /// 检测并执行给坐席发送提示信息

        /// </summary>

        private void Checker_SendAlertTip()

        {

        }



        /// <summary>
        /// Runs when backWindow raises SessionAction, and is subscribed only while
        /// RequestSessionData is waiting.
        /// </summary>
        private void BackWin_SessionAction(object sender, SessionActionEventArgs e)

        {

            // Hands the session to RequestSessionCache, which replays any cached browser request
            // for that visitor.
            RequestSessionCache(e.Session);

        }



        #region 缓冲消息

        /// <summary>

        /// 展现访客会话中堆积的数据

        /// </summary>

        /// <param name="visitorid"></param>

        private void ShowHeapMsgs(string visitorid)

        {

            // A visitor's heaped message is moved into updatemessages, keyed by its Msg text, and
            // then removed from AppGlobal.HeapMsgs, so it is shown at most once.
            if (AppGlobal.HeapMsgs.ContainsKey(visitorid))

            {

                UnreadMessage model = AppGlobal.HeapMsgs[visitorid];

                updatemessages.Add(model.Msg, model);

                AppGlobal.HeapMsgs.Remove(visitorid);

            }

        }

        #endregion



        /// <summary>

        /// 来自客户端浏览器的请求

        /// </summary>

        private List<PageMessage> cachedPageRequest = new List<PageMessage>();



        private void RequestSessionCache(SessionItem sessionitem)

        {

            // With no cached requests the method returns at once without searching.
            if (cachedPageRequest.Count > 0)

            {

                PageMessage to = null;



                try

                {

                    // Single throws when no request matches or when more than one request exists
                    // for the same visitor. Either way the exception is swallowed, to stays null,
                    // and nothing is replayed.
                    to = cachedPageRequest.Single(e => e.visitorid == sessionitem.visitorid);

                }

                catch { }



                if (to != null)

                {

                    // The request is removed before handling, so each cached request is processed
                    // at most once, even if handling it fails.
                    cachedPageRequest.Remove(to);

                    // The replayed request is marked as coming from FORM.
                    ToHandleBrowserMessage(to.js, MessageSource.FORM);

                }

            }


        }



        /// <summary>

        /// 被调用会话是否完成加载并被缓存

        /// </summary>

        private bool hascached = false;



        /// <summary>

        /// 会话模块缓存业务

        /// </summary>

        /// <param name="param"></param>

        /// <returns></returns>

        private int RequestSessionData(SessionActionRequest param)

        {

            // The flag is reset before subscribing, so a value left over from an earlier request
            // cannot end the wait at once.
            hascached = false;

            // The handler is subscribed before serialization is requested, so an event raised
            // during the request is not missed.
            backWindow.SessionAction += BackWin_SessionAction;

            RequestSessionCacheSerialization(param.session);

            int result = 0;

            DateTime last = DateTime.Now;

            // Polls every 100 ms. It returns 0 when hascached becomes true or the form is
            // disposed, and -1 once more than 20000 ms have passed. For example, if caching
            // finishes after 350 ms, about the fourth poll sees the flag and the result is 0. The
            // calling thread is blocked for the whole wait.
            while (true)

            {

                try

                {

                    if (IsDisposed)

                    {

                        break;

                    }

                    if (hascached)

                    {

                        break;

                    }

                    // Elapsed time is measured from the moment just before the loop and converted
                    // to long by CheckData.Check_Long before the comparison.
                    if (CheckData.Check_Long((DateTime.Now - last).TotalMilliseconds) > 20000)

                    {

                        result = -1;

                        // 超过20秒 取消等待并记录为失败

                        break;

                    }

                    Thread.Sleep(100);

                }

                catch

                {

                }

                finally

                {

                }

            }

            // Each call adds exactly one subscription and removes it here, so repeated calls do
            // not stack handlers.
            backWindow.SessionAction -= BackWin_SessionAction;

            return result;
        }



        #region 获取会话数据相关

        /// <summary>

        /// 规范化消息表述

        /// </summary>

        /// <param name="msginfo"></param>

        /// <param name="visitorid"></param>

        private void Normalization(MessageItem msginfo, string visitorid)

        {

        }

        #endregion



        /// <summary>
        /// When backWindow.ReadCache is set, waiting sessions newer than the cache's last version
        /// marker are read locally and pushed to the page in one BackSessionData message. Otherwise
        /// the chat server is asked for waiting visitors, and this method sends nothing to the
        /// page.
        /// </summary>
        private void PullVisitor()

        {

            if (backWindow.ReadCache)

            {

                string lastticks = SessionCacheManager.GetLastVersion();

                var list = GetSessionData(SessionStatus.WAITING, lastticks);

                ShowMessageToPage(new MessageModel()

                {

                    Action = (int)MessageAction.BackSessionData,

                    Data = list

                });

            }

            else

            {

                //获取队列 当前时间向前推30天，之后根据描述拿以前的数据

                ChatServer.GetVisitorOnStatus(SessionStatus.WAITING);

            }

        }



        /// <summary>

        /// 根据状态信息获取访客列表类型数据

        /// </summary>

        /// <param name="status"></param>

        /// <returns></returns>

        private List<SessionItem> GetSessionData(SessionStatus status, string lastticks)

        {

            // Loads sessions for the current user ID and EQID. Every value in the returned
            // collection is cast to SessionItem, so a value of another type throws
            // InvalidCastException during ToList.
            return SessionCacheManager.LoadSessionForOperator(AppGlobal.USERID.ToString(), AppGlobal.EQID, status, lastticks).Values.Cast<SessionItem>().ToList();

        }



        #region 快捷短语回复

        /// <summary>

        /// 快捷短语在上一次搜索后没有变化的情况下重复屏蔽搜索

        /// </summary>

        private string lastShortWord = null;



        /// <summary>

        /// 快捷短语回复时存储的状态

        /// </summary>

        private bool inShorting = false;



        /// <summary>

        /// 处理快捷短语匹配的逻辑

        /// 

        /// 有少量数据量的变动没有缓存，系统设计的时候注意。

        /// </summary>

        /// <param name="input"></param>

        private void ShowSearchedShortword(string input)

        {

        }

        #endregion



        #region 备忘录编辑



        #endregion



        #region 查看历史存根消息

        /// <summary>

        /// 查看历史存根消息

        /// </summary>

        public void LookMessage()

        {

            // The id is the UTC time with six fractional digits followed by the timestamp, and
            // every Sensitive record made in this call shares it.
            string msgid = DateTime.UtcNow.ToString("yyyyMMddHHmmssffffff") + CheckData.GetTimestamp(DateTime.UtcNow).ToString();

            string msgContent = CheckData.ClearInVisibleChar(updateContent);

            List<string> SensWords = new List<string>();

            // Every text inside braces becomes a word. For example, "hi {a} and {b}" splits into
            // "hi ", "a} and " and "b}", which gives MsgInfo2 "hi " and words "a" and "b". Segment
            // 0 is checked too, so "x}y{z}" yields "x" and "z".
            string[] tipResult = msgContent.Split('{');

            string MsgInfo2 = "";

            if (tipResult.Length > 1)

            {

                MsgInfo2 = tipResult[0];

                for (int i = 0; i < tipResult.Length; i++)

                {

                    if (tipResult[i].IndexOf("}") >= 0)

                    {

                        // Only the text up to the first "}" is taken, so "a}b}" gives "a". An
                        // empty pair "{}" adds an empty word.
                        SensWords.Add(tipResult[i].Substring(0, tipResult[i].IndexOf("}")));

                    }

                }



            }

            else

            {

                // Content without '{' adds no words, so no Sensitive records are sent.
                MsgInfo2 = msgContent;

            }

            string[] sCon = SensWords.ToArray();



            if (sCon != null && sCon.Length > 0)

            {

                // One record is sent per word through a separate InsertSensitive call, with type 1
                // and the current user, visitor and back window label; repeated words produce
                // repeated records.
                for (int i = 0, len = sCon.Length; i < len; i++)

                {

                    Sensitive sitiveinfo = new Sensitive();

                    sitiveinfo.qqid = sCon[i];

                    sitiveinfo.msgid = msgid;

                    sitiveinfo.opid = AppGlobal.USERID.ToString();

                    sitiveinfo.visitorid = updateCurrentVisitor;

                    sitiveinfo.visitorname = backWindow.CurrentVisitLabel;

                    sitiveinfo.type = 1;

                    ChatServer.InsertSensitive(sitiveinfo, AppGlobal.EQID);

                }

            }



        }

        #endregion



        #region 执行访客转接
        /// <summary>

        /// 转接信息发送给访客

        /// </summary>

        private void SendTransferInfo(SessionItem session, string otherinfo)

        {

            // A null session sends nothing.
            if (session != null)

            {

                // This id takes its date part from local time (DateTime.Now) and appends a
                // UTC-based timestamp.
                string msgid = DateTime.Now.ToString("yyyyMMddHHmmssffffff") + CheckData.GetTimestamp(DateTime.UtcNow).ToString();

                string messageInfo = "您已转接到：" + session.GetVisitorName();

                // The visitor id joined with "::" and AppGlobal.MEID is what the message carries
                // as operatorid.
                string visitorid = session.visitorid + "::" + AppGlobal.MEID;

                // The emoji-tagged form is used for the stored and displayed copy; the plain
                // messageInfo is what is sent.
                string transform = Net.HtmlUI.Emoji.EmojiTranslate.TranslateToTag(messageInfo);



                string operatorid = visitorid;

                string sendid = AppGlobal.USERID.ToString();

                string msg = messageInfo;

                DateTime time = DateTime.UtcNow;

                int msgtype = MsgType.MSG_TYPE_TEXT;

                int contenttype = 0;

                int sessionstatus = SessionStatus.WAITING;

                // sessionstatus is always WAITING; status depends on the session: OPERATOR while
                // chatting, QUEUE_OPERATOR otherwise.
                int status = (session.status == SessionStatus.CHATTING ? MessageStatus.OPERATOR : MessageStatus.QUEUE_OPERATOR);

                // A null otherinfo throws here before anything is sent.
                string extend = otherinfo.ToString();

                int type = 4;

                int cache = 1;

                int synmark = 88;

                string sendname = AppGlobal.NICKNAME;

                long triggerid = CheckData.Check_Long(AppGlobal.USERID);

                int triggertype = (int)TriggerType.OPERATOR;

                String senderwx = AppGlobal.NICKNAME;

                String token = AppGlobal.Token;

                PageMessage message = new PageMessage();

                message.operatorid = operatorid;

                message.sendid = sendid;

                message.sendname = sendname;

                message.token = token;

                message.msg = msg;

                message.time = time;

                message.msgtype = msgtype;

                message.contenttype = contenttype;

                message.sessionstatus = sessionstatus;

                message.status = status;

                message.extend = extend;

                message.type = type;

                message.cache = cache;

                message.synmark = synmark;

                message.eqid = AppGlobal.EQID;

                message.triggerid = triggerid;

                message.triggertype = triggertype;

                message.sessionid = session.sessionid;

                message.senderwx = senderwx;

                message.name = "";

                // The callback continues only when status is 1; any other result is dropped
                // without notice.
                AsynchronizedApis.SendMessageAsync(message, (pageresult) =>

                {

                    if (pageresult.status == 1)

                    {

                        Dictionary<string, object> content = new Dictionary<string, object>();



                        try

                        {

                            var others = new

                            {

                                ext = messageInfo,

                                other = new

                                {

                                    text = messageInfo

                                }

                            };



                            content.Add("other", others);

                        }

                        catch

                        {

                        }



                        // The local record starts as UNSENDED and reuses the msgid built above.
                        var olmsgs = new OLMsgs

                        {

                            sessionid = session.sessionid,

                            visitorid = session.visitorid,

                            opid = AppGlobal.USERID.ToString(),

                            isread = 0,

                            msgid = msgid,

                            status = OLStatus.UNSENDED,

                            sendtime = DateTime.UtcNow,

                            temp = 2,

                            other = JSONHelper.ModelToJson(content),

                            msgtype = MsgType.MSG_TYPE_TEXT,

                            msg = transform,

                            badge = 1,

                            eqid = AppGlobal.EQID,

                            readtime = DateTime.UtcNow,

                            token = AppGlobal.Token,

                            sendname = AppGlobal.NICKNAME

                        };



                        // The display item is added before storage, keyed by the emoji-tagged
                        // text.
                        this.updatemessages.Add(transform, olmsgs.ToMessageItem());

                        //同步存储

                        try

                        {

                            // other is overwritten after ToMessageItem was called. It is replaced
                            // by the server's pageresult.other as compact JSON, or by an empty
                            // string when that is null.
                            olmsgs.other = pageresult.other != null ? JSONHelper.ModelToJson(pageresult.other, Formatting.None) : "";

                            // UsingList is given a callback that queues the message on
                            // OfflineChainManager; any exception during storage is swallowed.
                            UsingList.AddMessage(olmsgs, () =>
								
                                OfflineChainManager.Instance.EnqueuePendingMessage(olmsgs.ToMessageData())

                            );
                        }

                        catch (Exception pe)

                        {

                        }

                    }

                });

            }
        }

        #endregion



        #region 摄像头

        /// <summary>

        /// 打开摄像头

        /// </summary>

        /// <param name="showimgname"></param>

        /// <param name="showsound"></param>

        private void CameraOpen(string showimgname, string showsound)

        {

        }



        #endregion



        #region 弹窗

        /// <summary>

        /// 慎入当前会话

        /// </summary>

        private void ToggleShenRu()

        {

            // The toggle carries no data; the page acts on the action code alone.
            ShowMessageToPage(new MessageModel()

            {

                Action = (int)MessageAction.ToggleShenRu,

                Data = ""

            });



        }

        #endregion



        #region 发送聊天内容

        /// <summary>

        /// 发送消息，并返回key

        /// </summary>

        public void

            SendMessageContent()

        {

            // The message is built from the current form state: updateContent,
            // visitoridupdatecurrent, updateMsgType and updateSessionId.
            var message = new PageMessage();

            message.operatorid = visitoridupdatecurrent;

            message.msg = updateContent;

            message.time = DateTime.UtcNow;

            message.sendname = AppGlobal.NICKNAME;

            message.sendid = AppGlobal.USERID.ToString();

            message.token = AppGlobal.Token;

            message.cache = 1;

            message.msgtype = updateMsgType;

            message.type = 1;

            message.contenttype = 1;

            message.synmark = 0;

            message.eqid = AppGlobal.EQID;

            message.triggerid = AppGlobal.USERID;

            message.sessionid = updateSessionId;

            message.triggertype = (int)TriggerType.OPERATOR;

            // One GUID is both msgid and, wrapped in a one-element JSON array, other; the success
            // branch reuses it for the displayed item.
            string guid = Guid.NewGuid().ToString("N");

            message.other = JSONHelper.ModelToJson(new string[] { guid });

            message.msgid = guid;

            AsynchronizedApis.SendMessageAsync(message, (resultmessage) =>
            {

                try

                {

                    // There are three outcomes. Status 1 shows the message as SENDED; a muted
                    // result shows the server text in a box; any other result stores the message
                    // for later and shows it as UNSENDED.
                    if (resultmessage.status == 1)

                    {

                        MessageItem nextright = new MessageItem().FillMessage(message);

                        // The text is URL-decoded before display.
                        nextright.msg = CheckData.Check_String(HttpUtility.UrlDecode(nextright.msg));

                        nextright.status = OLStatus.SENDED;

                        nextright.sender = AppGlobal.NICKNAME;

                        nextright.sendid = AppGlobal.USERID.ToString();

                        nextright.msgid = guid;

                        CheckData.UpdateTransformContent(nextright);

                        // The message list is refreshed first, then the auto-session list for
                        // AppGlobal.CurrentSelected.
                        backWindow.RefreshCacheMessages2(new MessageItem[] { nextright });

                        backWindow.RefreshCacheAutoSessions(AppGlobal.CurrentSelected);

                    }

                    else if (IsPreviousMuted(resultmessage))

                    {

                        UIHelper.ConfirmMessageBox(this, "", resultmessage.msg, true);

                    }

                    else

                    {

                        // other now holds the msgid returned by the server in place of the local
                        // GUID.
                        message.other = CheckData.TransportJsonArray(new string[] { resultmessage.msgid });

                        UsingList.AddMessage(resultmessage.ToUnreadMessage(),

                            () =>
							OfflineChainManager.Instance.EnqueuePendingMessage(resultmessage.ToMessageData())

							);

                        // resultmessage.other must hold JSON with sessionid and visitorid. If it
                        // is null or malformed, the exception reaches the catch below after the
                        // message has already been handed to UsingList.
                        SessionMessageAPIObject data = JsonConvert.DeserializeObject<SessionMessageAPIObject>(resultmessage.other.ToString());

                        OLMsgsResponseModel olmsgs = new OLMsgsResponseModel()

                        {

                            sessionid = data.sessionid,

                            visitorid = data.visitorid,

                            opid = AppGlobal.USERID.ToString(),

                            isread = 1,

                            msgid = resultmessage.msgid,

                            status = OLStatus.UNSENDED,

                            sendtime = DateTime.UtcNow,

                            temp = 1,

                            other = resultmessage.other.ToString(),

                            msgtype = MsgType.MSG_TYPE_TEXT,

                            msg = resultmessage.msg,

                            badge = 1

                        };

                        List<OLMsgsResponseModel> ts = new List<OLMsgsResponseModel>();

                        ts.Add(olmsgs);

                        backWindow.RefreshCacheMessages(ts.ToArray());

                    }

                }

                catch (Exception pe)

                {

                    // Any exception in this callback is logged and the user sees a "发送失败" box.
                    LogHelper.WriteError("聊天框发送新消息总控", pe);

                    UIHelper.ConfirmMessageBox(this, "", "发送失败", true);

                }

            });




        }

        #endregion



        #region 文件管理

        /// <summary>

        /// 文件管理

        /// </summary>

        private void SendFileData()

        {



        }



        #endregion



        #region 协助邀请相关

        /// <summary>

        /// 存在邀请信息

        /// </summary>

        private void SendInviteData()

        {

        }

        #endregion



        #region 会话好友模糊检索

        private Thread messageCoder;



        #endregion

        /// <summary>

        /// 自动启动标记

        /// </summary>

        private bool hasautologin = false;



        #region 最新标题对象

        /// <summary>

        /// 最新版本号信息

        /// </summary>

        private static VersionInfo versioninfo;



        #endregion

    }

}
