/*
 * Handles the chat page's per-visitor requests: sending files, score invitations and evaluation
 * data, inner and WeChat chats, resending and undoing messages, blacklisting, and cancelling a
 * queue countdown. Most methods first look up the visitor's session in SessionCacheManager under
 * the key "g" followed by the visitor id, and stop if it is absent. Otherwise they answer the page
 * by calling a JavaScript handler, usually window.clientFuncCallBack.handler, with a numeric code,
 * an argument and the callback name handlerclientfunccallback. Most of these script calls run on a
 * delegate started with BeginInvoke, so the caller returns before the page is updated.
 */
using WCClient.Code;
using WCClient.Code.Models;
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Net.HtmlUI;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Serialises value as a JavaScript string literal delimited by single quotes, escaping
        /// embedded quotes and control characters, so visitor ids and JSON text can be spliced into
        /// a script; for example it's becomes 'it\'s'.
        /// </summary>
        private static string ToJsString(string value)
        {
            return JsonConvert.ToString(value, '\'');
        }

        public void SendFile(string visitorid)
        {
            string[] uploads = null;
            FileInfo fi = null;
            string filename = string.Empty;
            bool isimage = false;
            // The session key is the visitor id prefixed with "g", so visitor 123 is looked up as
            // "g123".
            SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("g{0}", visitorid), string.Empty);
            if (session == null)
            {
                // An unknown visitor is reported with code 100 straight to the frame named
                // ChatFrameName, and no file dialog is shown.
                this.Chromium.Browser.GetFrame(ChatFrameName).ExecuteJavascript(string.Format("{0}.handler(100,{1},'{2}')", "window.clientFuncCallBack", ToJsString(visitorid), "handlerclientfunccallback"));
                return;
            }
            // A session with IsInner 0 and State 0 or 1 returns silently before the dialog opens;
            // inner sessions and other states continue.
            if (session.IsInner == 0 && (session.State == 0 || session.State == 1))
            {
                return;
            }

            OpenFileDialog ofile = new OpenFileDialog();
            ofile.Filter = Lang.SendFileFilter;
            ofile.Multiselect = true;
            if (ofile.ShowDialog() != DialogResult.OK || ofile.FileNames.Length == 0)
            {
                return;
            }
            uploads = ofile.FileNames;
            // More than five selected files rejects the whole selection with code 124; exactly
            // five is accepted.
            if (uploads.Length > 5)
            {
                this.RunJavaScript(string.Format("{0}.handler(124,'{1}','{2}')", "window.clientFuncCallBack", Lang.SendFileCountOver, "handlerclientfunccallback"));
                return;
            }

            filename = string.Empty;
            isimage = false;
            fi = null;
            // Every file is validated before any is sent, and the first file over its limit
            // reports a message and aborts the whole batch. The extension is lowercased first, so
            // ".PNG" is treated like ".png".
            foreach (string upload in uploads)
            {
                filename = upload;
                isimage = FileHelper.IsImage(Path.GetExtension(filename.ToLower()));
                fi = new FileInfo(filename);
                if (isimage && fi.Length > Config.Send_Pic_Size_Max)
                {
                    this.RunJavaScript(string.Format("{0}.handler(124,'{1}','{2}')", "window.clientFuncCallBack", Lang.SendPicSizeOver, "handlerclientfunccallback"));
                    return;
                }
                if (FileHelper.IsVideo(Path.GetExtension(filename.ToLower())) && fi.Length > Config.MP4_Size_Max)
                {
                    this.RunJavaScript(string.Format("{0}.handler(124,'{1}','{2}')", "window.clientFuncCallBack", Lang.SendVideoSizeOver, "handlerclientfunccallback"));
                    return;
                }
                // This limit applies to every file, so an image or video must also fit within
                // Doc_Size_Max besides its own limit.
                if (fi.Length > Config.Doc_Size_Max)
                {
                    this.RunJavaScript(string.Format("{0}.handler(124,'{1}','{2}')", "window.clientFuncCallBack", Lang.SendDocSizeOver, "handlerclientfunccallback"));
                    return;
                }
            }

            // Files are queued on a background delegate, one MsgTask per file in selection order
            // with an empty clientmsgid. isimage is recomputed per file because the captured
            // variables still hold the last validated file's values.
            new Action(
                () =>
                {
                    foreach (string upload in uploads)
                    {
                        filename = upload;
                        isimage = FileHelper.IsImage(Path.GetExtension(filename.ToLower()));
                        LocalFormChild.SendMsg(new MsgTask
                        {
                            visitorid = visitorid,
                            isimage = isimage,
                            filename = filename,
                            clientmsgid = string.Empty,
                        });
                    }
                }
                ).BeginInvoke(null, null);
        }

        /// <summary>
        /// The try covers only the session lookup and starting the delegate; anything thrown inside
        /// the delegate happens later on another thread and is not caught here.
        /// </summary>
        public void InviteScore(string visitorid)
        {
            try
            {
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("g{0}", visitorid), string.Empty);
                if (session == null)
                {
                    this.Chromium.Browser.GetFrame(ChatFrameName).ExecuteJavascript(string.Format("{0}.handler(100,{1},'{2}')", "window.clientFuncCallBack", ToJsString(visitorid), "handlerclientfunccallback"));
                }
                else
                {
                    //发送评价邀请
                    new Action(
                        () =>
                        {
                            // Unlike the other requests, the invitation goes to
                            // window.chatFuncCallBack.invitescorehandler, with the quoted visitor
                            // id as its only argument.
                            this.RunJavaScript(string.Format("{0}.invitescorehandler({1})", "window.chatFuncCallBack", ToJsString(visitorid)));
                        }
                        ).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }

        #region 内部聊天

        public void StartInnerChat(long receiver)
        {
            try
            {
                new Action(
                    () =>
                    {
                        // The numeric receiver is written inside quotes, so the page gets it as a
                        // string: receiver 42 becomes '42'.
                        this.RunJavaScript(string.Format("{0}.handler(101,'{1}','{2}')", "window.clientFuncCallBack", receiver, "handlerclientfunccallback"));
                    }
                    ).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }

        public void StartWeChat(JObject data)
        {
            try
            {
                new Action(
                    () =>
                    {
                        // The object is serialised without indentation and then quoted, so the
                        // page receives the JSON as a string it must parse.
                        this.RunJavaScript(string.Format("{0}.handler(106,{1},'{2}')", "window.clientFuncCallBack", ToJsString(data.ToString(Formatting.None)), "handlerclientfunccallback"));
                    }
                    ).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }
        #endregion

        #region 消息撤回与重发

        /// <summary>
        /// 重发消息
        /// </summary>
        /// <param name="sessionid"></param>
        /// <param name="clientmsgid"></param>
        public void ResendMsg(long sessionid, string clientmsgid)
        {
            try
            {
                new Action(
                    () =>
                    {
                        // Only sessionid reaches the page, as a quoted string under code 111; for
                        // example session 7 becomes '7'.
                        this.RunJavaScript(string.Format("{0}.handler(111,'{1}','{2}')", "window.clientFuncCallBack", sessionid, "handlerclientfunccallback"));
                    }
                    ).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }

        /// <summary>
        /// 撤回消息
        /// </summary>
        /// <param name="sessionid"></param>
        /// <param name="clientmsgid"></param>
        public void UndoMsg(long sessionid, string clientmsgid)
        {
            try
            {
                new Action(
                    () =>
                    {
                        // Same shape as ResendMsg but with code 108, again carrying only the
                        // quoted session id.
                        this.RunJavaScript(string.Format("{0}.handler(108,'{1}','{2}')", "window.clientFuncCallBack", sessionid, "handlerclientfunccallback"));
                    }
                    ).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }
        #endregion
        #region 访客评价

        public void EvaluateChat(string visitorid, int evaluateid, string evaluate, string remark)
        {
            try
            {
                // Without a cached session the request is dropped without notifying the page,
                // unlike SendFile and InviteScore, which report code 100.
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("g{0}", visitorid), string.Empty);
                if (session == null)
                {
                    return;
                }
                else
                {
                    new Action(
                        () =>
                        {
                            // The page receives only the quoted visitor id under code 107;
                            // evaluateid, evaluate and remark do not appear in the script.
                            this.RunJavaScript(string.Format("{0}.handler(107,{1},'{2}')", "window.clientFuncCallBack", ToJsString(visitorid), "handlerclientfunccallback"));
                        }
                        ).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }

        public void ShowChatEvaluate(string visitorid)
        {
            try
            {
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("g{0}", visitorid), string.Empty);
                if (session == null)
                {
                    return;
                }
                // The three session timestamps are converted with ToString, so the page gets them
                // as strings under the keys shown, spelled exactly as the page expects them.
                JObject data = new JObject();
                data.Add("starttalktime", session.askserviceutc.ToString());
                data.Add("selectseviceutc", session.selectseviceutc.ToString());
                data.Add("firstreplyutc", session.FirstReplyUtc.ToString());
                // This script runs directly on the calling thread rather than through a background
                // delegate, and reuses code 124 with the JSON passed as a quoted string.
                this.RunJavaScript(string.Format("{0}.handler(124,{1},'{2}')", "window.clientFuncCallBack", ToJsString(data.ToString(Formatting.None)), "handlerclientfunccallback"));
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }

        #endregion

        #region 黑名单
        public void AddVisitorBlack(string visitorid)
        {
            try
            {
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("g{0}", visitorid), string.Empty);
                if (session == null)
                {
                    return;
                }
                else
                {
                    new Action(
                        () =>
                        {
                            // Code 109 with the quoted visitor id; as in EvaluateChat, a missing
                            // session ends the request silently.
                            this.RunJavaScript(string.Format("{0}.handler(109,{1},'{2}')", "window.clientFuncCallBack", ToJsString(visitorid), "handlerclientfunccallback"));
                        }
                        ).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }
        #endregion
        #region 取消排队等待
        public void CancelCountDown(string visitorid)
        {
            try
            {
                // A TurnoffWaiting value of 1 ignores the request entirely; any other value lets
                // the cancel through.
                bool turnoffwaiting = Code.Config.UserSetting.TurnoffWaiting == 1;
                if (turnoffwaiting == true)
                {
                    return;
                }
                // Control.BeginInvoke needs a window handle, so the call is only queued when the
                // form has one and is not disposed; otherwise the request is dropped without
                // error.
                if (this.IsHandleCreated && this.IsDisposed == false)
                {
                    // The script is posted to the form's UI thread and this method returns without
                    // waiting for it to run.
                    this.BeginInvoke(new Action(
                        () =>
                        {
                            // Code 111 carries the quoted visitor id here, whereas ResendMsg sends
                            // a session id under the same code.
                            this.RunJavaScript(string.Format("{0}.handler(111,{1},'{2}')", "window.clientFuncCallBack", ToJsString(visitorid), "handlerclientfunccallback"));
                            return;
                        }
                        ));
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }
        #endregion
        #region 解除黑名单
        public void RemoveVisitorBlack(string visitorid)
        {
            try
            {
                // As with AddVisitorBlack, only a visitor with a cached session is passed on.
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format("g{0}", visitorid), string.Empty);
                if (session == null)
                {
                    return;
                }
                else
                {
                    new Action(
                        () =>
                        {
                            // Code 112 with the quoted visitor id is the counterpart of code 109
                            // sent by AddVisitorBlack.
                            this.RunJavaScript(string.Format("{0}.handler(112,{1},'{2}')", "window.clientFuncCallBack", ToJsString(visitorid), "handlerclientfunccallback"));
                            return;
                        }
                        ).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex);
            }
        }
        #endregion
    }
}
