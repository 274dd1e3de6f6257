/*
 * Bridges calls from the hosted browser page to an HTTP backend and reports each outcome back to
 * the page. Each method reads its arguments from a string dictionary, calls
 * dyMainForm.DoYinHttpRequest with a path and those values, and reads a JSON reply whose boolean
 * "success" field decides the result. It then queues a call to the page's JavaScript function of
 * the same name on the form's UI thread. The image and video senders run on a thread-pool task;
 * the other three block the calling thread until the request returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Chromium.WebBrowser;
using Net.HtmlUI;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web;
using ThoughtWorks.QRCode.Codec;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.TalkControl;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Collections.Concurrent;
using Chromium;

namespace WCClient.Code.JSObjects
{
    public partial class JsDouyinObject : JSObject
    {
        
        /// <summary>
        /// Sends a "query" request for one id plus the connection id and the shared PubData server
        /// name, device code and token, then passes {success, authoinfo} to the page. authoinfo is
        /// the reply's "data" field on success; a thrown exception, an unparsable reply or a false
        /// "success" all leave success false and authoinfo empty.
        /// </summary>
        public void DyInitParamFromAcctWxid(Dictionary<string, string> dic)
        {
            var valueok = new { success = false, authoinfo= "" };
            // Read before the try block, so a dictionary without "@line1" raises to the caller and
            // no callback reaches the page.
            string wxid = CheckData.Check_String(dic["@line1"]);
            
            try
            {
                string json = dyMainForm.DoYinHttpRequest("query",new Dictionary<string, string>() { { "wxid", wxid }, { "accountid", DyMainForm.ins.conId }, { "servername", PubData.ServerName }, { "devicecode", PubData.DeviceCode }, { "token", PubData.Token } }, "");
                JObject m_jData = JsonConvert.DeserializeObject<JObject>(json);
                if (m_jData != null)
                {
                    if (CheckData.Check_Bool(m_jData["success"]))
                    {
                        valueok = new { success = true, authoinfo = CheckData.Check_String(m_jData["data"]) };
                    }
                }
            }
            catch (Exception)
            {

            }
            // The page callback is queued with BeginInvoke because the browser frame is driven
            // from the form's thread; if the form has no window handle yet, the result is dropped.
            if (dyMainForm.IsHandleCreated)
            {
                dyMainForm.BeginInvoke(new Action(() =>
                {
                    if (!dyMainForm.IsDisposed)
                    {
                        JavascriptContext.GetFrameByName(dyMainForm.Browser, "").ExecuteJavaScript("DyInitParamFromAcctWxid("+ JsonConvert.SerializeObject(valueok) + ");");
                    }
                }));
            }
        }
       
        /// <summary>
        /// Sends an image message without blocking the caller and reports the result through tips
        /// and the page callback. The dictionary passed in is changed in place before it is posted.
        /// </summary>
        public void DySendImageMessageFromUrl(Dictionary<string, string> dic)
        {
            Task.Factory.StartNew(() =>
            {
                bool success = false;

                try
                {
                    if (dic.ContainsKey("msgidbuffer"))
                    {
                        // Base64 text never contains '{', while a JSON buffer always does. Only a
                        // base64 buffer is decoded, as UTF-8 text, and converted by
                        // DyConvertImageMessage; a buffer that already holds JSON is posted as it
                        // is. When "msgidbuffer" is present, "buffertype" must be too, or the
                        // lookup throws and the exception is logged.
                        if (dic["buffertype"].ToString() == "base64" && dic["msgidbuffer"].ToString().IndexOf("{") == -1)
                        {
                            string buffer = Encoding.UTF8.GetString(Convert.FromBase64String(dic["msgidbuffer"]));
                            JObject imageData = JsonConvert.DeserializeObject<JObject>(DyConvertImageMessage(CheckData.Check_String(dic["imagebase64"]), buffer));
                            SendImageResult resultImageMessage = new SendImageResult();
                            resultImageMessage.imageurl = CheckData.Check_String(imageData["imageurl"]);
                            // The thumbnail URL is filled with the full image URL, as the
                            // converted data supplies no separate one.
                            resultImageMessage.thumburl = CheckData.Check_String(imageData["imageurl"]);
                            resultImageMessage.mediaid = CheckData.Check_String(imageData["mediaid"]);
                            dic["msgidbuffer"] = JsonConvert.SerializeObject(resultImageMessage);
                        }
                        // Applied whether or not the buffer was converted above, so the posted
                        // value is always HTML-encoded.
                        dic["msgidbuffer"] = HttpUtility.HtmlEncode(dic["msgidbuffer"]);
                    }
                    string json2 = dyMainForm.DoYinHttpRequest("/conversation/sendimagemessagefromurl", dic, "");
                    JObject m_jData = null;
                    // An empty reply leaves m_jData null, so neither success nor an error tip is
                    // shown for it.
                    if (json2 != "")
                    {
                        m_jData = JsonConvert.DeserializeObject<JObject>(json2);
                        if (m_jData != null && CheckData.Check_Bool(m_jData["success"]))
                        {
                            success = true;
                        }
                    }
                    if (dyMainForm.IsHandleCreated && !dyMainForm.IsDisposed)
                    {
                        dyMainForm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                dyMainForm.Chromium.ExecuteJavascript("showSuccessTip('" + TipText.SendSucceeded() + "');");
                                // The reply's "data" token is inserted as raw JSON text into the
                                // call; a missing "data" produces a call with no argument.
                                dyMainForm.Chromium.Browser.GetFrame("").ExecuteJavaScript("DySendImageMessageFromUrl(" + m_jData["data"]?.ToString() + ");");
                            }
                            else if (m_jData != null)
                            {
                                string code = CheckData.Check_String(m_jData["code"]);
                                // A reply code of "-1" gets the send-limited tip; any other
                                // failure code gets the generic send-failed tip.
                                if (code == "-1")
                                {
                                    dyMainForm.Chromium.ExecuteJavascript("showErrorTip('" + TipText.SendLimited() + "');");
                                }
                                else
                                {
                                    dyMainForm.Chromium.ExecuteJavascript("showErrorTip('" + TipText.SendFailed() + "');");
                                }
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("DySendImageMessageFromUrl " + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Runs synchronously on the caller's thread and posts the message as an async app message.
        /// It copies "to_user_id" into "wxid" and "info" into "content" in the caller's dictionary
        /// before posting.
        /// </summary>
        public void DySendFileMessageFromUrl(Dictionary<string, string> dic)
        {
            var valueok = new { success = false };

            try
            {
                dynamic m_jData = valueok;

                bool sucess = true;
                dic["wxid"] = CheckData.Check_String(dic["to_user_id"]);
                dic["content"] = CheckData.Check_String(dic["info"]);
                string json2 = dyMainForm.DoYinHttpRequest("/conversation/sendasyncappmessage", dic, "");
                // An empty reply skips this check and leaves sucess true, so it is reported to the
                // page as success.
                if (json2 != "")
                {
                    m_jData = JsonConvert.DeserializeObject<JObject>(json2);
                    if (!CheckData.Check_Bool(m_jData["success"]))
                    {
                        sucess = false;
                    }
                }

                if (sucess)
                {
                    valueok = new { success = true };
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("DySendFileMessageFromUrl " + ex.ToString());
            }

            if (dyMainForm.IsHandleCreated)
            {
                dyMainForm.BeginInvoke(new Action(() =>
                {
                    if (!dyMainForm.IsDisposed)
                    {
                        JavascriptContext.GetFrameByName(dyMainForm.Browser, "").ExecuteJavaScript("DySendFileMessageFromUrl(" + JsonConvert.SerializeObject(valueok) + ");");
                    }
                }));
            }
        }
        
        /// <summary>
        /// Posts the dictionary unchanged to the video endpoint on a thread-pool task. The page
        /// receives only {success}, which is false for an empty or unsuccessful reply.
        /// </summary>
        public void DySendVideoMessageFromUrl(Dictionary<string, string> dic)
        {
            Task.Factory.StartNew(() =>
            {
                bool success = false;

                try
                {
                    string json2 = dyMainForm.DoYinHttpRequest("/conversation/sendvideomessage", dic, "");
                    JObject m_jData = null;
                    if (json2 != "")
                    {
                        m_jData = JsonConvert.DeserializeObject<JObject>(json2);
                        if (m_jData != null && CheckData.Check_Bool(m_jData["success"]))
                        {
                            success = true;
                        }
                    }

                    // IsDisposed is checked again inside the queued action because the form can
                    // close between queuing the call and running it.
                    if (dyMainForm.IsHandleCreated && !dyMainForm.IsDisposed)
                    {
                        dyMainForm.BeginInvoke(new Action(() =>
                        {
                            if (!dyMainForm.IsDisposed)
                            {
                                JavascriptContext.GetFrameByName(dyMainForm.Browser, "").ExecuteJavaScript("DySendVideoMessageFromUrl(" + JsonConvert.SerializeObject(new { success = success }) + ");");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("DySendVideoMessageFromUrl " + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Synchronous counterpart for voice messages, following the same pattern as the file
        /// sender. An empty reply is treated as success, and an exception is logged and reported to
        /// the page as failure.
        /// </summary>
        public void DySendVoiceMessageFromUrl(Dictionary<string, string> dic)
        {
            var valueok = new { success = false };

            try
            {
                dynamic m_jData = valueok;

                bool sucess = true;
                string json2 = dyMainForm.DoYinHttpRequest("/conversation/sendvoicemessage", dic, "");
                if (json2 != "")
                {
                    m_jData = JsonConvert.DeserializeObject<JObject>(json2);
                    if (!CheckData.Check_Bool(m_jData["success"]))
                    {
                        sucess = false;
                    }
                }

                if (sucess)
                {
                    valueok = new { success = true };
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("DySendVoiceMessageFromUrl " + ex.ToString());
            }

            if (dyMainForm.IsHandleCreated)
            {
                dyMainForm.BeginInvoke(new Action(() =>
                {
                    if (!dyMainForm.IsDisposed)
                    {
                        JavascriptContext.GetFrameByName(dyMainForm.Browser, "").ExecuteJavaScript("DySendVoiceMessageFromUrl(" + JsonConvert.SerializeObject(valueok) + ");");
                    }
                }));
            }
        }
    }
}
