/*
 * Handles the add and delete flows for auto-reply entries and reports each outcome to the embedded
 * browser pages. AutoReplyAdd builds form fields from the incoming JSON plus the operator ID,
 * sends them to the server's AIAutoReply handler, and parses the reply. It then hands the UI
 * update to the form's thread through BeginInvoke. On success, both the add and delete paths push
 * data into the "szzxzdhfFrame" frame, show a success message on the main page and report an
 * action log. On failure they show an operation-failed message instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Chromium.WebBrowser;
using Chromium;
using Chromium.Remote;
using WCClient.Code.JSObjects;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Net.HtmlUI;
using System.Web;
using WCClient.Code.Common;
using RES = ResourceLookup.StringTable;


namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 和JS交互的JS对象--自动回复
    /// </summary>
    public partial class JsAutoReplyObject : JSObject
    {

        //删除结果，更新js
        private void AutoReplyDeleteCallback(bool success, int id)
        {
            if (success)
            {
                // The deleted entry's id is spliced directly into the script text that runs in the
                // settings frame.
                HostForm.Chromium.Browser.GetFrame("szzxzdhfFrame").ExecuteJavaScript(RES.GetString(407860) + id.ToString() + RES.GetString(8526));
                HostForm.Chromium.ExecuteJavascript(RES.GetString(119420) + MessageText.DeleteSucceeded() + RES.GetString(8526));

                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_zdhf, EnumActionSub.delete, RES.GetString(407636), "");
            }
            else
            {
                HostForm.Chromium.ExecuteJavascript(RES.GetString(43056) + MessageText.OperationFailed() + RES.GetString(8526));
            }
        }

        //添加
        public void AutoReplyAdd(JObject data)
        {
            try
            {
                System.Collections.Generic.Dictionary<string, string> data1 = new System.Collections.Generic.Dictionary<string, string>();
                data1.Add("mname", Config.OperatorID.ToString());
                data1.Add(RES.GetString(388460), data[RES.GetString(388460)].ToString());
                data1.Add(RES.GetString(25554), data[RES.GetString(25554)].ToString());
                // Only this field is URL-encoded before sending; the other fields go out as the
                // raw string form of their JSON tokens.
                data1.Add(RES.GetString(8346), HttpUtility.UrlEncode(data[RES.GetString(8346)].ToString()));

                // The current tick count changes on every call, so each request URL differs.
                string url = Config.ServerURL + "/ws/crm_PagePublic/AIAutoReply.ashx?maccount=" + Config.AccountID.ToString() + "&randomNumber= " + DateTime.Now.Ticks.ToString();
                string str = "";
                str = RequestCommon.HttpGetData(url, RES.GetString(407662), data1);

                JObject jData = null;
                bool success = false;
                // If the reply equals this resource string, parsing is skipped and success stays
                // false.
                if (string.Compare(RES.GetString(27596), str) != 0)
                {
                    jData = JsonConvert.DeserializeObject(str) as JObject;
                    // Success means the flag checked by Check_Bool reads false.
                    if (!CheckData.Check_Bool(jData[RES.GetString(27622)]))
                    {
                        success = true;
                    }
                }

                //发送成功，更新js
                if (HostForm.IsHandleCreated && !HostForm.IsDisposed)
                {
                    HostForm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // The returned token is serialized without indentation so it fits on
                            // one line as a script argument.
                            HostForm.Chromium.Browser.GetFrame("szzxzdhfFrame").ExecuteJavaScript("autoReplyLoadNewAction(" + JsonConvert.SerializeObject(jData[RES.GetString(27676)], Formatting.None) + ");");
                            HostForm.Chromium.ExecuteJavascript(RES.GetString(119420) + MessageText.SaveSucceeded() + RES.GetString(8526));
                            SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_zdhf, EnumActionSub.add, "自动回复添加操作数据", "");
                        }
                        else
                        {
                            HostForm.Chromium.ExecuteJavascript(RES.GetString(43056) + MessageText.OperationFailed() + RES.GetString(8526));
                        }

                    }));
                }
            }
            catch (Exception ex)
            {
                // Any exception here is logged and swallowed, so the page gets no failure message.
                LogHelper.Log(RES.GetString(123436) + ex.ToString());
            }

        }

    }
}
