/*
 * Handles calls from page script through V8 handler callbacks on the JsWeChatMediaObject partial
 * class, each taking a JSON string as its first argument. Every handler parses that argument into
 * a JObject and returns silently when it is missing or parses to null, and most handlers also
 * return when userID is empty. The voice, video, image, share and file handlers start a
 * thread-pool delegate. It asks MainForm.SelectFile for a path and passes that path, the userID, a
 * type word and the frmMain and frmMsgDialog handles to aliyunOSS.SendMessageDelegate. The
 * share-material handlers either open frmMPShareMaterial as a child form in the background, or
 * show it modally and, on OK, call the page's openInChat function on the browser control's thread.
 * Exceptions raised on the calling thread are written to LogHelper with a prefix per handler.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using Chromium.Remote.Event;
using System.Web;
using Chromium.Remote;
using WCClient.Forms;
using System.Media;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// JS调用选择音频文件
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void CfrV8Handler_OnHandlerExecute_Voice(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                // A call with no arguments is ignored, and only the first argument is read. Its
                // ToString text must be JSON for an object, otherwise DeserializeObject throws and
                // the catch below logs it.
                if (b.Arguments == null || b.Arguments.Length == 0) 
                {
                    return;
                }
                var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                // JSON text such as null deserializes to a null JObject, which is dropped here
                // without logging.
                if (data == null)
                {
                    return;
                }
                // An empty userID stops the call before any dialog opens. The same token is read
                // again inside the delegate when the message is sent.
                if (string.IsNullOrEmpty(data["userID"].ToString()))
                {
                    return;
                }
                // BeginInvoke on the Action runs the body on a thread-pool thread, so this script
                // call returns before file selection happens. Exceptions thrown inside the
                // delegate never reach this catch, because EndInvoke is never called. The delegate
                // captures data and reads it on that thread.
                new Action(delegate
                {
                    // The word "voice" selects the kind of file. The returned path is passed to
                    // SendMessageDelegate unchanged, together with "voice" as the message type.
                    string filePath = WindowsManager.Instence.MainForm.SelectFile("voice");
                    WindowsManager.aliyunOSS.SendMessageDelegate(data["userID"].ToString(), filePath, "voice"
                    , WindowsManager.frmMain.Handle, WindowsManager.frmMsgDialog.Handle);
                }).BeginInvoke(null, null);
                return;
            }
            catch (Exception ex)
            {
                // Only failures in argument parsing and validation on the calling thread reach
                // this log entry.
                LogHelper.WriteLog("微信语音消息-查找文件:" + ex.ToString());
            }
        }

        /// <summary>
        /// JS调用选择视频文件
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void CfrV8Handler_OnHandlerExecute_Video(object a, CfrV8HandlerExecuteEventArgs b)
        {
            // Same flow as the voice handler, with "video" as both the SelectFile argument and the
            // message type.
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0)
                {
                    return;
                }
                var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(data["userID"].ToString()))
                {
                    return;
                }
                new Action(delegate
                {
                    string filePath = WindowsManager.Instence.MainForm.SelectFile("video");
                    WindowsManager.aliyunOSS.SendMessageDelegate(data["userID"].ToString(), filePath, "video"
                    , WindowsManager.frmMain.Handle, WindowsManager.frmMsgDialog.Handle);
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("微信视频消息-查找文件:" + ex.ToString());
            }
        }

        /// <summary>
        /// JS调用选择图片文件
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void CfrV8Handler_OnHandlerExecute_Image(object a, CfrV8HandlerExecuteEventArgs b)
        {
            // Same flow as the voice handler, with "image" as both the SelectFile argument and the
            // message type.
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0)
                {
                    return;
                }
                var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(data["userID"].ToString()))
                {
                    return;
                }
                new Action(delegate
                {
                    string filePath = WindowsManager.Instence.MainForm.SelectFile("image");
                    WindowsManager.aliyunOSS.SendMessageDelegate(data["userID"].ToString(), filePath, "image"
                    , WindowsManager.frmMain.Handle, WindowsManager.frmMsgDialog.Handle);
                }).BeginInvoke(null, null);
                return;
            }
            catch (Exception ex)
            {
                // The log prefix identifies the image handler, so it can be told apart from the
                // share handler that sends the same kind of message.
                LogHelper.WriteLog("微信图片消息-查找文件:" + ex.ToString());
            }
        }

        /// <summary>
        /// 发送分享文件图片 JS调用本地图片分享消息链接卡片
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void CfrV8Handler_OnHandlerExecute_ShareContent(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0) 
                {
                    return;
                }
                var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(data["userID"].ToString()))
                {
                    return;
                }
                // The body matches the image handler: it selects with "image" and sends with type
                // "image", and only the log prefix differs.
                new Action(delegate
                {
                    var filePath = WindowsManager.Instence.MainForm.SelectFile("image");
                    WindowsManager.aliyunOSS.SendMessageDelegate(data["userID"].ToString(), filePath, "image", WindowsManager.frmMain.Handle, WindowsManager.frmMsgDialog.Handle);
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("微信发送文件-查找文件:" + ex.ToString());
            }
        }

        /// <summary>
        /// JS调用选择一个文件
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void CfrV8Handler_OnHandlerExecute_File(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0)
                {
                    return;
                }
                var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(data["userID"].ToString()))
                {
                    return;
                }
                new Action(delegate
                {
                    // SelectFile is called with no argument here, and the message type passed on
                    // is "file".
                    string filePath = WindowsManager.Instence.MainForm.SelectFile();
                    WindowsManager.aliyunOSS.SendMessageDelegate(data["userID"].ToString(), filePath, "file"
                    , WindowsManager.frmMain.Handle, WindowsManager.frmMsgDialog.Handle);
                }).BeginInvoke(null, null);
                return;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("微信文件消息-查找文件:" + ex.ToString());
            }
        }

        /// <summary>
        /// JS调用打开【复制公众号文章分享链接】
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void CfrV8Handler_OnHandlerExecute_OpenMPShareMaterialArticle(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0)
                {
                    return;
                }
                var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(data["userID"].ToString()))
                {
                    return;
                }
                // The form is created, given the userID and passed to Space.showChildForm on a
                // thread-pool thread rather than on the calling thread. No link data is set on it.
                new Action(delegate
                {
                    var frmmp = new frmMPShareMaterial();
                    frmmp.setUserID(data["userID"].ToString());
                    Space.showChildForm(frmmp);
                }).BeginInvoke(null, null);
                return;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("微信分享公众号文章-列表:" + ex.ToString());
            }
        }

        /// <summary>
        /// JS调用打开【复制公众号文章分享链接-新消息提示】
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void CfrV8Handler_OnHandlerExecute_OpenMPShareMaterialNew(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0)
                {
                    return;
                }
                var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                // Unlike the handlers above, userID is not checked for emptiness, and the form is
                // built and shown on the calling thread.
                var frmmp = new frmMPShareMaterial();
                frmmp.setUserID(data["userID"].ToString());
                // The data and customUrl tokens are turned back into JSON text before being handed
                // to urlGet and urlSet. An absent key becomes the text null.
                frmmp.urlGet(Newtonsoft.Json.JsonConvert.SerializeObject(data["data"]));
                frmmp.urlSet(Newtonsoft.Json.JsonConvert.SerializeObject(data["customUrl"]));
                // ShowDialog blocks this handler until the form closes. Any result other than OK
                // ends the call without touching the page.
                if (frmmp.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // Control.BeginInvoke needs a created window handle, so the script call is skipped
                // when the browser has none or has been disposed.
                if (!browser.IsHandleCreated || browser.IsDisposed)
                {
                    return;
                }
                browser.BeginInvoke(new Action(delegate
                {
                    // Both values are URL-encoded before being placed inside single-quoted script
                    // literals, so a link such as "a b" arrives as "a+b". openInChat receives the
                    // userID, the link text from mpLinkTxt, then 1, true and true.
                    EvaluateScriptAsync("openInChat('" + HttpUtility.UrlEncode(data["userID"].ToString()) + "', '" + HttpUtility.UrlEncode(frmmp.mpLinkTxt) + "', 1, true, true);");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("微信分享公众号文章-列表:" + ex.ToString());
            }
        }

        /// <summary>
        /// JS调用打开【复制公众号文章分享链接-设置链接】
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void CfrV8Handler_OnHandlerExecute_OpenMPShareMaterialUrl(object a, CfrV8HandlerExecuteEventArgs b)
        {
            // The body is identical to the OpenMPShareMaterialNew handler: a modal
            // frmMPShareMaterial filled from data and customUrl, then openInChat on OK.
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0)
                {
                    return;
                }
                var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                var frmmp = new frmMPShareMaterial();
                frmmp.setUserID(data["userID"].ToString());
                frmmp.urlGet(Newtonsoft.Json.JsonConvert.SerializeObject(data["data"]));
                frmmp.urlSet(Newtonsoft.Json.JsonConvert.SerializeObject(data["customUrl"]));
                if (frmmp.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                if (!browser.IsHandleCreated || browser.IsDisposed)
                {
                    return;
                }
                // This queues the call on the browser's thread. frmmp stays reachable through the
                // closure, so mpLinkTxt is read after the dialog has already closed.
                browser.BeginInvoke(new Action(delegate
                {
                    EvaluateScriptAsync("openInChat('" + HttpUtility.UrlEncode(data["userID"].ToString()) + "', '" + HttpUtility.UrlEncode(frmmp.mpLinkTxt) + "', 1, true, true);");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("微信分享公众号文章-列表:" + ex.ToString());
            }
        }

        /// <summary>
        /// JS调用打开【复制公众号文章分享链接】
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void CfrV8Handler_OnHandlerExecute_OpenMPShareMaterial(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0)
                {
                    return;
                }
                var data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(data["userID"].ToString()))
                {
                    return;
                }
                // Same as the OpenMPShareMaterialArticle handler: a background delegate creates
                // the form, sets the userID and passes the form to Space.showChildForm.
                new Action(delegate
                {
                    var frmmp = new frmMPShareMaterial();
                    frmmp.setUserID(data["userID"].ToString());
                    Space.showChildForm(frmmp);
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                // This prefix is shared by all four share-material handlers, so a log entry alone
                // does not tell which of them failed.
                LogHelper.WriteLog("微信分享公众号文章-列表:" + ex.ToString());
            }
        }
    }
}
