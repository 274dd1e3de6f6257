/*
 * Deletes and renames operation groups for pages in the embedded Chromium browser. Each public
 * method starts a background task that sends a GET to the operativegroup endpoint, with the
 * account ID as sign and the current tick count as t, and then parses the JSON reply. The outcome
 * is passed to hostForm.BeginInvoke so that alerts and script calls run on the form's UI thread.
 * Exceptions inside the task are only logged, and the page gets no alert for them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 运营组管理
    /// </summary>
    public partial class JsOperatorGroupObject : JSObject
    {
        /// <summary>
        /// 删除运营组
        /// </summary>
        public void DeleteOperaGroup(int id)
        {
            // The method returns before the request finishes.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("id", id.ToString());

                    // Ticks gives each call a distinct URL.
                    string url = Config.ServerURL + "/apiseller/operativegroup?sign=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                    string strResults = RequestCommon.HttpGetData(url, "删除运营组", parameters);
                    bool success = false;
                    JObject result = null;//先置空，防止数据量太大导致内存泄漏
                    string error = string.Empty;
                    // If HttpGetData returns the literal "error", success stays false and error
                    // stays empty, which later shows the unknown-error alert.
                    if (strResults != "error")
                    {
                        result = JsonConvert.DeserializeObject(strResults) as JObject;
                        // A truthy success field takes the failure branch and keeps msg as the
                        // error code. Any other value counts as deleted, and the group is dropped
                        // locally via RemoveOperaGroupItem.
                        if (CheckData.Check_Bool(result["success"]))
                        {
                            error = CheckData.Check_String(result["msg"]);
                        }
                        else
                        {
                            success = true;
                            RemoveOperaGroupItem(id);
                        }
                    }

                    // BeginInvoke needs a live window handle, so when the form is gone the result
                    // is dropped without an alert.
                    if (!hostForm.IsHandleCreated || hostForm.IsDisposed)
                    {
                        return;
                    }
                    hostForm.BeginInvoke(new Action(() =>
                    {
                        if (success == true)
                        {
                            // The group row is removed in the mainFrame page first; then the alert
                            // is shown and an action log entry is written with the group id.
                            hostForm.Chromium.Browser.GetFrame("mainFrame").ExecuteJavaScript("RemoveGroup(" + id.ToString() + ")");
                            hostForm.Chromium.ExecuteJavascript("alert('" + LanguageResource.DeleteSuccess() + "');");
                            SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_kfyfz, EnumActionSub.delete, "运营组管理", id.ToString());
                        }
                        else
                        {
                            // Only great_than_1 maps to the group-not-empty message. Any other
                            // msg, including the empty string left by a failed request, maps to
                            // the unknown-error message.
                            if (error != "great_than_1")
                            {
                                error = LanguageResource.UnknownError();
                            }
                            else
                            {
                                error = LanguageResource.GroupNotEmpty();
                            }
                            hostForm.Chromium.ExecuteJavascript("alert('" + error + "');");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // A reply that is not a JSON object, or that lacks a key, ends here and is
                    // only logged.
                    LogHelper.Log("DeleteOperaGroup:" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 修改运营组
        /// </summary>
        public void UpdateOperaGroup(JObject result)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    // A missing name or id key throws here, so no request is sent and the catch
                    // below only logs it.
                    parameters.Add("name", result["name"].ToString());
                    parameters.Add("id", result["id"].ToString());

                    string url = Config.ServerURL + "/apiseller/operativegroup?sign=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                    string strResults = RequestCommon.HttpGetData(url, "修改运营组", parameters);
                    bool success = false;
                    JObject response = null;//先置空，防止数据量太大导致内存泄漏
                    if (strResults != "error")
                    {
                        response = JsonConvert.DeserializeObject(strResults) as JObject;
                        // This uses the same branching as delete: a truthy success field is
                        // treated as failure, its msg is only logged, and the page gets the
                        // generic update-failed alert.
                        if (CheckData.Check_Bool(response["success"]))
                        {
                            LogHelper.Log("UpdateOperaGroup:" + CheckData.Check_String(response["msg"]));
                        }
                        else
                        {
                            success = true;
                        }
                    }

                    if (!hostForm.IsHandleCreated || hostForm.IsDisposed)
                    {
                        return;
                    }
                    hostForm.BeginInvoke(new Action(() =>
                    {
                        if (success == true)
                        {
                            // The success alert runs in the mainFrame frame, while the failure
                            // alert runs in the top-level browser.
                            hostForm.Chromium.Browser.GetFrame("mainFrame").ExecuteJavaScript("alert('" + LanguageResource.UpdateSuccess() + "');");
                            SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_kfyfz, EnumActionSub.update, "修改运营组", result["id"].ToString());
                        }
                        else
                        {
                            hostForm.Chromium.ExecuteJavascript("alert('" + LanguageResource.UpdateFailed() + "');");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("UpdateOperaGroup:" + ex.ToString());
                }
            });
        }
    }
}
