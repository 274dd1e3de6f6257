using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.OpenXmlFormats.Dml.WordProcessing;
using NPOI.POIFS.Properties;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.Util;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using ThoughtWorks.QRCode.Codec;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Properties;

namespace WCClient.Forms
{
    public partial class frmMain
    {
        /// <summary>
        /// Sends a message to the server on a worker thread, first replacing its content with a
        /// machine translation when every condition below holds.
        /// </summary>
        public void FastTranslate2(SessionItem session, MessageModel msg)
        {
            Thread working = new Thread(delegate ()
            {
                try
                {
                    string content = msg.Content;
                    // Translation runs only for MsgType 0 with TranslateOMsg set to 1, non-empty
                    // content and the k32 permission; otherwise the original content is sent.
                    if (msg.MsgType == 0
                        && Config.UserSetting.TranslateOMsg == 1
                        && content.HasValue()
                        && Config.AccountPermission.HasFlag(EnumAccountPermission.k32))
                    {
                        string text = content.ToPlainText();
                        string src_lng = "auto";
                        string dst_lng = Config.UserSetting.TranslateOLng;
                        string translated = TranslateHelper.Translate(text, src_lng, dst_lng);
                        // An empty translation falls back to the original content rather than
                        // sending nothing.
                        if (!string.IsNullOrEmpty(translated))
                        {
                            content = translated;
                        }
                    }

                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add("msgId", msg.MsgId);
                    param.Add("content", content.ToSendContent());
                    param.Add("msgType", msg.MsgType.ToString());
                    param.Add("createTime", msg.CreateTime.ToString());
                    param.Add("custom_id", session.Custom_ID);
                    param.Add("sessionType", session.SessionType.ToString());
                    param.Add("isShowProcess", Config.UserSetting.AnnotateMode.ToString());
                    string url = Config.ServerURL + "V1/User/getFastTranslateInfo?aid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                    string ret = RequestCommon.HttpGetData(url, "", param);

                    bool success = false;
                    JObject json = null;
                    string errMsg = string.Empty;
                    // A null or empty reply leaves success false, so the window is not activated.
                    if (!string.IsNullOrEmpty(ret) && string.Compare(string.Empty, ret) != 0)
                    {
                        json = JsonConvert.DeserializeObject(ret) as JObject;
                        if (!CheckData.Check_Bool(json["success"]))
                        {
                            success = true;
                        }
                        else
                        {
                            errMsg = CheckData.Check_String(json["msg"]);
                            // Only these two exact server messages start session recovery; any
                            // other message leads to no action.
                            if (string.Compare("会话不存在", errMsg) == 0 || string.Compare("会话已失效", errMsg) == 0)
                            {
                                HandleSessionError(session.Custom_UID, errMsg);
                                // The session is re-read on the UI thread after HandleSessionError
                                // returns, then pushed to the page through updateSession.
                                this.BeginInvoke(new Action(delegate ()
                                {
                                    // Cache key example: Custom_ID "42" gives "Session_42_Item".
                                    session = SessionCacheManager.GetCacheModel<SessionItem>("Session_" + session.Custom_ID + "_Item", "");
                                    this.Chromium.Browser.GetFrame("main").ExecuteJavascript("updateSession(" + JsonConvert.SerializeObject(session, Newtonsoft.Json.Formatting.None) + ")");
                                }));
                            }
                        }
                    }

                    // The form may have closed during the request, and BeginInvoke would throw on
                    // a disposed form or one without a handle.
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(delegate ()
                        {
                            if (success)
                            {
                                this.Activate();
                            }
                        }));
                    }
                }
                catch (Exception exp)
                {
                    // Any failure, including a reply that is not a JSON object, is only logged,
                    // and nothing is shown to the user.
                    LogHelper.Log("翻译出错:" + exp.ToString());
                }
            });
            working.IsBackground = true;
            working.Start();
        }
    }
}
