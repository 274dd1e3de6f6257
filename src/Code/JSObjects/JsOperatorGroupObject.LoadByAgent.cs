/*
 * Sends operator-group fields, taken from a JObject handed over by the embedded browser page, to a
 * server handler, then reports the outcome back to that page. Each method builds the request URL
 * from Config.ServerURL and Config.AccountID and passes the fields to RequestCommon.HttpGetData. A
 * reply equal to the quoted string "success" is left unparsed. The page is updated on the main
 * form's thread through BeginInvoke, and only while the form has a handle and is not disposed.
 * Exceptions are caught and logged, so a failure before BeginInvoke leaves the page without any
 * callback.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using WCClient.Code.Common;
using ICSharpCode.SharpZipLib.Zip.Compression;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsOperatorGroupObject : JSObject
    {
        public void OperatorGroup_Update(JObject data)
        {
            try
            {
                // success and msg are captured by the BeginInvoke delegate below, so both must be
                // settled before it is queued.
                bool success = false;
                string msg = string.Empty;
                // ts carries DateTime.Now.Ticks, so each request URL differs from the last.
                string url = Config.ServerURL + "/Ashx/SZZX/OperatorGroup.ashx?action=update&accountID=" + Config.AccountID + "&ts=" + DateTime.Now.Ticks;
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // data must contain "id" and "name"; a missing key throws here, and the catch only
                // logs it.
                dic.Add("id", data["id"].ToString());
                dic.Add("name", data["name"].ToString());
                string responseStr = RequestCommon.HttpGetData(url, RequestCommon.InFile.开发员分组管理更新单个, dic);
                JObject jo = null;
                // When the reply is exactly "\"success\"", nothing is parsed, success stays false
                // and the page shows the failure message.
                if (string.Compare("\"success\"", responseStr) != 0)
                {
                    jo = (JObject)JsonConvert.DeserializeObject(responseStr);
                    if (!CheckData.Check_Bool(jo["success"]))
                    {
                        success = true;
                        // The local callback receives the request data itself, deserialized as
                        // OperatorGroupItem, not anything from the server reply.
                        OperatorGroup_Update_Callback(JsonConvert.DeserializeObject<OperatorGroupItem>(data.ToString()));
                    }
                    else
                    {
                        msg = CheckData.Check_String(jo["msg"]);
                    }
                }
                // BeginInvoke needs a created handle, and a disposed form has no page left to
                // update.
                if (!this.mainForm.IsHandleCreated || this.mainForm.IsDisposed)
                {
                    return;
                }
                this.mainForm.BeginInvoke(new Action(delegate {
                    if (success)
                    {
                        Chromium.CfxFrame frame = this.mainForm.Chromium.Browser.GetFrame("");
                        // The page callback gets the original data object serialized on a single
                        // line.
                        frame.ExecuteJavaScript("WcClient.OperatorGroup.update_callback(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                        this.mainForm.Chromium.ExecuteJavascript("WcClient.Common.showSuccess(\"" + LangText.UpdateSucceeded() + "\");");
                        // The group name is recorded as the detail of the logged action.
                        SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_kfyfz, EnumActionSub.update, RequestCommon.InFile.开发员分组管理WEB管理端全部, data["name"].ToString());
                    }
                    else
                    {
                        this.mainForm.Chromium.ExecuteJavascript("WcClient.Common.showError(\"" + LangText.UpdateFailed() + "\");");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("OperatorGroup_Update Error:" + ex.ToString());
            }
        }

        public void OperatorGroup_LoadByAgent(JObject obj)
        {
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // Every property of the incoming object becomes a request field; JObject property
                // names are unique, so Add meets no duplicate key.
                foreach (JProperty property in obj.Properties())
                {
                    dic.Add(property.Name, property.Value.ToString());
                }
                string url = Config.ServerURL + "/Ashx/SZZX/OperatorGroup.ashx?action=update&accountID=" + Config.AccountID + "&ts=" + DateTime.Now.Ticks;
                string responseStr = RequestCommon.HttpGetData(url, RequestCommon.InFile.获取开发员组单个, dic);

                bool success = false;
                JObject jData = null;
                string error = string.Empty;

                if (string.Compare("\"success\"", responseStr) != 0)
                {
                    jData = (JObject)JsonConvert.DeserializeObject(responseStr);
                    if (!CheckData.Check_Bool(jData["success"]))
                    {
                        success = true;
                        // The reply's "data" member is read as a SimpleOperatorItem and handed to
                        // OperatorBaseInfo_Callback.
                        OperatorBaseInfo_Callback(JsonConvert.DeserializeObject<SimpleOperatorItem>(jData["data"].ToString()));
                    }
                    else
                    {
                        error = CheckData.Check_String(jData["msg"]);
                    }
                }
                if (!this.mainForm.IsHandleCreated || this.mainForm.IsDisposed)
                {
                    return;
                }
                this.mainForm.BeginInvoke(new Action(delegate {
                    Chromium.CfxFrame frame = this.mainForm.Chromium.Browser.GetFrame("");
                    // The error text goes through JsonConvert.SerializeObject, so it reaches the
                    // script as a quoted string.
                    frame.ExecuteJavaScript("WcClient.OperatorGroup.update_callback(" + success.ToString() + "," + JsonConvert.SerializeObject(error) + ");");
                }));
            }
            catch (Exception ex)
            {

                LogHelper.Log("OperatorGroup_Update Error:" + ex.ToString());
            }
        }
    }
}
