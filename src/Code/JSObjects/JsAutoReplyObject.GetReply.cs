/*
 * Fetches an auto-reply record or its detail from the server for a given id and reports the
 * outcome to the embedded browser page. Each public method checks that TM8mhXXHygQ has a live
 * handle, then queues its work through BeginInvoke. That work runs a blocking HTTP GET, parses the
 * JSON, and sets a success flag. A second BeginInvoke, made after the handle is checked again,
 * either logs an action or calls the page's layer_show function. Both methods share Config for the
 * server URL, account and operator, and they need no order of calls.
 */
using Chromium;
using Chromium.WebBrowser;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Controls;
using WCClient.Properties;
using ICSharpCode.SharpZipLib.Core;

namespace WCClient.Code.JSObjects
{
    public partial class JsAutoReplyObject : JSObject
    {
        /// <summary>
        /// Returns at once and gives no result to the caller. If the handle is not created yet, or
        /// TM8mhXXHygQ is already disposed, nothing is queued and no message is shown.
        /// </summary>
        public void GetReply(int id)
        {
            if (TM8mhXXHygQ.IsHandleCreated)
            {
                if (!TM8mhXXHygQ.IsDisposed)
                {
                    TM8mhXXHygQ.BeginInvoke(new System.Action(() =>
                        {
                            bool success = false;
                            // DateTime.Now.Ticks makes each URL different, so two calls never
                            // share the same query string. The id and OperatorID go separately as
                            // request parameters in dic.
                            string strURL = Config.ServerURL + "/api/GetReply/?accountid=" + Config.AccountID + "&ts=" + DateTime.Now.Ticks;
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            dic.Add("id", id.ToString());
                            dic.Add("OperatorID", Config.OperatorID.ToString());

                            string result = RequestCommon.HttpGetData(strURL, null, dic);
                            // If the response is not a JSON object, jo is null and the error
                            // layer is shown.
                            JObject jo = JsonConvert.DeserializeObject(result) as JObject;
                            // Only a response whose code reads as the string "200" can set
                            // success. Any other code leaves success false, and the raw response
                            // is shown as an error.
                            if (jo != null && string.Compare(CheckData.Check_String(jo["code"]), "200") == 0)
                            {
                                string s = string.Empty;
                                // Only takes this branch when CheckData.Check_Bool reports the
                                // data token as false. Otherwise success stays false and the error
                                // layer appears even though the code was 200.
                                if (!CheckData.Check_Bool(jo["data"]))
                                {
                                    Dictionary<string, string> dicData = new Dictionary<string, string>();
                                    dicData.Add("ReplyID", jo["data"]["ReplyID"].ToString());
                                    dicData.Add("IsChangeText", jo["data"]["IsChangeText"].ToString());
                                    dicData.Add("IsChangeImage", jo["data"]["IsChangeImage"].ToString());
                                    dicData.Add("IsChangeFile", jo["data"]["IsChangeFile"].ToString());
                                    s = CheckData.Check_String(jo["data"]["RplyName"]);
                                    // The name is URL-encoded before it is stored. The raw value
                                    // read through Check_String is kept separately in s.
                                    dicData.Add("RplyName", HttpUtility.UrlEncode(jo["data"]["RplyName"].ToString()));
                                    dicData.Add("ReplyType", jo["data"]["ReplyType"].ToString());
                                    // After the six Add calls the dictionary always holds entries,
                                    // so this loop sets success to true whenever these reads
                                    // complete.
                                    foreach (var item in dicData)
                                    {
                                        success = true;
                                    }
                                }
                            }

                            // Checked again because TM8mhXXHygQ may have been disposed while the
                            // request was running. Calling BeginInvoke on a disposed control would
                            // throw.
                            if (this.TM8mhXXHygQ.IsHandleCreated && !this.TM8mhXXHygQ.IsDisposed)
                            {
                                this.TM8mhXXHygQ.BeginInvoke(new System.Action(() =>
                                    {
                                        if (success)
                                        {
                                            try
                                            {
                                                // On success this method only records the action log
                                                // and updates nothing on the page. Any exception
                                                // from the logging call is swallowed, so it never
                                                // reaches the message loop.
                                                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_zdhf, EnumActionSub.update, Config.AccountID, "");
                                            }
                                            catch (Exception ex)
                                            {

                                            }
                                        }
                                        else
                                        {
                                            // Escapes quotes and control characters so that the
                                            // server text fits inside the single-quoted JavaScript
                                            // literal passed to layer_show.
                                            string err = HttpUtility.JavaScriptStringEncode(result);
                                            TM8mhXXHygQ.Chromium.ExecuteJavascript("layer_show('获取详情数据出错。data=" + err + "',0);");
                                        }
                                    }));
                            }
                        }));
                }
            }
        }

        public void GetReplyDetail(int id)
        {
            if (TM8mhXXHygQ.IsHandleCreated)
            {
                if (!TM8mhXXHygQ.IsDisposed)
                {
                    TM8mhXXHygQ.BeginInvoke(new System.Action(() =>
                        {
                            bool success = false;
                            string err = "";
                            string strURL = Config.ServerURL + "/api/GetReplyDetail/?accountid=" + Config.AccountID + "&ts=" + DateTime.Now.Ticks;
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            dic.Add("id", id.ToString());
                            dic.Add("OperatorID", Config.OperatorID.ToString());
                            string result = RequestCommon.HttpGetData(strURL, null, dic);
                            // If the body is not a JSON object, jo is null. The first jo["code"]
                            // access inside the try then throws, and the catch turns that into
                            // success = false.
                            JObject jo = JsonConvert.DeserializeObject(result) as JObject;
                            try
                            {
                            // Each field read below throws if data or that key is absent. The
                            // catch also turns any such response into the failure branch.
                            if (string.Compare(CheckData.Check_String(jo["code"]), "200") == 0)
                            {
                                Dictionary<string, string> dicData = new Dictionary<string, string>();
                                dicData.Add("TextContent", jo["data"]["TextContent"].ToString());
                                dicData.Add("ImageID", jo["data"]["ImageID"].ToString());
                                dicData.Add("ImageType", jo["data"]["ImageType"].ToString());
                                dicData.Add("FileID", jo["data"]["FileID"].ToString());
                                dicData.Add("FileType", jo["data"]["FileType"].ToString());
                                dicData.Add("VideoID", jo["data"]["VideoID"].ToString());
                                dicData.Add("VideoUrl", jo["data"]["VideoUrl"].ToString());

                                dicData.Add("IntervalTime", jo["data"]["IntervalTime"].ToString());
                                dicData.Add("RandomInterval", jo["data"]["RandomInterval"].ToString());
                                dicData.Add("Delay", jo["data"]["Delay"].ToString());
                                dicData.Add("IsTranspond", jo["data"]["IsTranspond"].ToString());
                                dicData.Add("AtMembers", jo["data"]["AtMembers"].ToString());

                                // Works the same way as in GetReply: the entries added above make
                                // this loop set success to true.
                                foreach (var item in dicData)
                                {
                                    success = true;
                                }
                            }
                            }
                            catch (Exception)
                            {
                                success = false;
                            }

                            // Checks the handle and disposed state again before the second
                            // BeginInvoke, for the same reason as in GetReply.
                            if (this.TM8mhXXHygQ.IsHandleCreated && !this.TM8mhXXHygQ.IsDisposed)
                            {
                                this.TM8mhXXHygQ.BeginInvoke(new System.Action(() =>
                                    {
                                        if (success)
                                        {
                                            try
                                            {
                                                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_zdhf, EnumActionSub.update, Config.AccountID, "");
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                            // Sends the whole parsed response, not the collected
                                            // dicData, as a JSON literal to layer_show. The call
                                            // runs in the frame named popform4 rather than the
                                            // main frame that the error path uses.
                                            TM8mhXXHygQ.Chromium.Browser.GetFrame("popform4").ExecuteJavaScript("layer_show(" + JsonConvert.SerializeObject(jo, Formatting.None) + ",0);");
                                        }
                                        else
                                        {
                                            // err is never assigned after its empty initial value,
                                            // so the message shown here has nothing after data=.
                                            TM8mhXXHygQ.Chromium.ExecuteJavascript("layer_show('获取详情数据出错。data=" + err + "',0);");
                                        }
                                    }));
                            }
                        }));
                }
            }
        }
    }
}
