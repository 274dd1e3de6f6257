/*
 * These frmMain methods are called with a visitor id, message id or payload, check the visitor's
 * cached SessionItem where needed, and pass the real work on to other frmMain methods: uploads,
 * resends, undos, evaluations, blacklist changes and opening chats. The session is read from
 * SessionCacheManager under SETTING_SESSION__ followed by the visitor id. Most methods start that
 * work with Action.BeginInvoke, so they return before it finishes, and their try blocks only cover
 * the lookup and the scheduling. Feedback to the user is JavaScript run in the embedded page.
 * CancelCountDown is the exception: it runs its work on the UI thread with Invoke and waits for
 * it.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Models;
using Net.HtmlUI;


namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        //发送文件
        public void SendFile(string visitorid)
        {
            var session = SessionCacheManager.GetCacheModel<SessionItem>($"SETTING_SESSION__{visitorid}", string.Empty);
            if (session == null)
            {
                // When no session is cached, the chat frame shows a session_fail box.
                // JsonConvert.ToString turns the visitor id into a quoted JavaScript string
                // literal.
                Chromium.Browser.GetFrame("chatframe").ExecuteJavaScript("ShowMessageBox('session_fail', " + Newtonsoft.Json.JsonConvert.ToString(visitorid) + ")");
                return;
            }
            // A status of 0 with session 0 or 1 ends here silently, before the file dialog opens.
            if (session.status == 0 && (session.session == 0 || session.session == 1))
                return;

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "所有文件(*.*)|*.*";
            dialog.Multiselect = true;
            if (dialog.ShowDialog() != DialogResult.OK || dialog.FileNames.Length == 0)
                return;

            string[] uploads = dialog.FileNames;
            // At most five files can be sent at once. Choosing six shows upload_too_many and
            // uploads nothing.
            if (uploads.Length > 5) { showMessageBox(Lang.upload_too_many); return; }

            string filename = string.Empty;
            bool isimage = false;
            FileInfo fi = null;

            // Every file is checked before any upload starts, so one oversized file rejects the
            // whole selection.
            for (int i = 0; i < uploads.Length; i++)
            {
                filename = uploads[i];
                isimage = isImage(Path.GetExtension(filename).ToLower());

                //文件大小
                fi = new FileInfo(filename);
                if (isimage && fi.Length > Config.Send_Pic_Size_Max) { showMessageBox(Lang.pic_too_large_this); return; }
                if (isMp4(Path.GetExtension(filename).ToLower()) && fi.Length > Config.MP4_Size_Max) { showMessageBox(Lang.mp4_too_large); return; }
                // This limit applies to every file, images and MP4s included. An image within
                // Send_Pic_Size_Max is still rejected if it is larger than Doc_Size_Max.
                if (fi.Length > Config.Doc_Size_Max) { showMessageBox(Lang.file_too_large_this); return; }
            }

            // The upload runs on a thread-pool thread, using the session and file list captured
            // here, so the dialog's caller is not blocked.
            new System.Action(() => UploadFiles(visitorid, session, uploads)).BeginInvoke(null, null);

            void showMessageBox(string message)
            {
                // The message is put between single quotes in the script and runs in the main
                // page, not in chatframe as the session error does.
                ExecuteJavascript("ShowMessageBox('" + message + "')");
            }
        }

        //内部聊天页面
        public void StartInnerChat(long receiver)
        {
            try
            {
                // Unlike the session-based methods, this one and the two that follow check nothing
                // first and only schedule the work.
                new System.Action(() => ShowInnerChat(receiver)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }
        //跳转到微信
        public void StartWeChat(JObject data)
        {
            try
            {
                new System.Action(() => OpenWeChat(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }
        //重发消息
        public void ResendMsg(SessionItem session, string clientmsgid)
        {
            try
            {
                new System.Action(() => ResendMessage(clientmsgid, session)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }
        //撤回消息
        public void UndoMsg(SessionItem session, string clientmsgid)
        {
            try
            {
                new System.Action(() => UndoMessage(clientmsgid, session)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }
        //评价客服
        public void EvaluateChat(string visitorid, int evaluateid, string evaluate, string remark)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"SETTING_SESSION__{visitorid}", string.Empty);
                if (session == null) return;

                new System.Action(() => SendEvaluate(session, evaluateid, evaluate, remark)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }
        public void ShowChatEvaluate(string visitorid)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"SETTING_SESSION__{visitorid}", string.Empty);

                JObject group;
                if (session == null)
                    return;
                else
                {
                    // The JSON is written with Formatting.None so that it fits on one line as the
                    // ShowEvaluate argument. It is built and run on the calling thread.
                    group = new JObject();
                    group.Add("visitorid", session.visitorid);
                    group.Add("evaluateid", session.EvaluateID);
                    group.Add("evaluate", session.Evaluate);
                }

                ExecuteJavascript("ShowEvaluate(" + group.ToString(Newtonsoft.Json.Formatting.None) + ")");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }
        public void AddVisitorBlack(string visitorid)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"SETTING_SESSION__{visitorid}", string.Empty);
                if (session == null) return;

                // With no cached session, nothing is sent. RemoveVisitorBlack below follows the
                // same steps for removal.
                new System.Action(() => SendAddBlack(visitorid, session)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }
        public void CancelCountDown(string visitorid)
        {
            try
            {
                // When TurnoffWaiting is 1, there is no countdown to cancel.
                if (Config.UserSetting.TurnoffWaiting == 1)
                {
                    return;
                }
                // Invoke needs a created window handle on a form that is not disposed, so the call
                // is skipped otherwise.
                if (!IsHandleCreated || IsDisposed)
                    return;

                // Invoke blocks until CancelWaitingCountDown has finished on the UI thread.
                Invoke(new System.Action(() => CancelWaitingCountDown(visitorid)));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }
        public void RemoveVisitorBlack(string visitorid)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"SETTING_SESSION__{visitorid}", string.Empty);
                if (session == null) return;

                new System.Action(() => SendRemoveBlack(visitorid, session)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("" + ex.ToString());
            }
        }
    }
}
