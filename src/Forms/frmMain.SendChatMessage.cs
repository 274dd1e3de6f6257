/*
 * Sends an operator's chat message on a background thread. It builds a message record, caches it
 * and refreshes the message list on the UI thread, then sends it through RequestCommon.HttpGetData
 * and writes the outcome back into the cached message. If the server reports a closed or invalid
 * session, session error handling runs and the reloaded session is passed to the browser frame as
 * JavaScript. UI work is queued with BeginInvoke, and any exception is only logged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;
using Chromium.WebBrowser;
using System.Web;
using Chromium;
using System.Threading;

namespace WCClient.Forms
{
    /// <summary>
    /// 主界面
    /// </summary>
    public partial class frmMain : Net.HtmlUI.Formium
    {
        #region 方法
        #region 发送消息
        public void SendChatMessage(SessionItem session, string content, int contenttype, string appdata)
        {
            // The network call runs off the UI thread, so the caller returns at once and every
            // form or browser access is marshalled back with BeginInvoke.
            new Thread(delegate()
            {
                try
                {
                    MessageItem msg = new MessageItem();
                    bool success;
                    msg.content = content;
                    msg.sessionid = session.sessionid;
                    msg.msgtype = 2;
                    msg.sender = Config.OperatorID.ToString();
                    msg.sendername = Config.OperatorName;
                    msg.contenttype = contenttype;
                    msg.state = 1;
                    // The message's ticks value is taken from the message cache using the key
                    // formed from BFMESSAGE and this session's id.
                    msg.ticks = MessageCacheManager.GetMaxTicks<MessageItem>(SystemConfig.BFMESSAGE + session.sessionid);
                    MessageCacheManager.AddCacheModel<MessageItem>(msg);//缓存消息
                    // The list is refreshed before the request, so the message appears while still
                    // in state 1 and before any server result.
                    BeginInvoke(new Action(RefreshMessageList));

                    Dictionary<string, string> p = new Dictionary<string, string>();
                    p.Add(SystemConfig.clientmsgid, msg.clientmsgid);
                    // Only the free-text values, content and appdata, are URL-encoded; the
                    // remaining parameters are numbers converted to strings.
                    p.Add(SystemConfig.KeyWord, HttpUtility.UrlEncode(msg.content));//消息内容
                    p.Add(SystemConfig.contenttype, msg.contenttype.ToString());
                    p.Add(SystemConfig.appdata, HttpUtility.UrlEncode(appdata));//客户appdata
                    p.Add(SystemConfig.SessionID, msg.sessionid.ToString());
                    p.Add(SystemConfig.visitorid, session.visitorid.ToString());//客户ID
                    p.Add(SystemConfig.accessway, session.accessway.ToString());//接入类型

                    // Appending the current tick count gives each request a different path.
                    string path = Config.ServerURL + SystemConfig.PathComm + Config.AccountID + SystemConfig.PathUser + DateTime.Now.Ticks;
                    string responseData = RequestCommon.HttpGetData(path, SystemConfig.MessageList, p);
                    success = false;
                    JObject jRespons = null;
                    string str = string.Empty;
                    // An RspEmpty reply skips all parsing, so success stays false and the message
                    // is later marked 2.
                    if (string.Compare(SystemConfig.RspEmpty, responseData) != 0)
                    {
                        jRespons = JsonConvert.DeserializeObject(responseData) as JObject;
                        if (!CheckData.Check_Bool(jRespons[SystemConfig.RspError]))
                        {
                            success = true;
                        }
                        else
                        {
                            // On an error reply, the info text decides whether the session itself
                            // is no longer usable.
                            str = CheckData.Check_String(jRespons[SystemConfig.RspInfo]);
                            if (string.Compare(SystemConfig.RspSessionClosed, str) == 0 || string.Compare(SystemConfig.RspSessionInvalid, str) == 0)
                            {
                                HandleSessionError(session.sessionid, str);
                                BeginInvoke(new Action(delegate()
                                {
                                    // This reassigns the captured session variable with the cached
                                    // entry found under the visitor-id key.
                                    session = SessionCacheManager.GetCacheModel<SessionItem>(SystemConfig.BFSESSION + session.visitorid + SystemConfig.split1, "");
                                    Chromium.Browser.GetFrame(SystemConfig.SearchMessage).ExecuteJavaScript(
                                                            SystemConfig.JsHandleRspPacket
                                                            + JsonConvert.SerializeObject(session)
                                                            + SystemConfig.JsHandleResume);
                                }));
                            }
                        }
                    }

                    // The final status update needs a live window handle, so it is dropped when
                    // the form is gone.
                    if (!IsHandleCreated || IsDisposed)
                    {
                        return;
                    }

                    BeginInvoke(new Action(delegate()
                    {
                        Dictionary<string, object> data = new Dictionary<string, object>();
                        // Success stores result 3 and any failure stores 2, for example an empty
                        // reply gives 2.
                        data.Add("result", success ? 3 : 2);
                        MessageCacheManager.UpdateCacheModel<MessageItem>(data, SystemConfig.BFMESSAGEID + msg.msgid + SystemConfig.split1);
                    }));
                }
                catch (Exception ex)
                {
                    // After an exception the final result update is not reached, so the cached
                    // message keeps its earlier state.
                    LogHelper.Log("业务方法" + ex.ToString());
                }
            }).Start();
        }
        #endregion
        #endregion
    }
}
