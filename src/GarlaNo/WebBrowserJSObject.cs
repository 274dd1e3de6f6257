/*
 * Saves or deletes auto-reply rules for the embedded browser page. Each call posts the page's data
 * to a server endpoint on a background task, then hands the reply to the UI thread through
 * BeginInvoke. There the reply chooses between a warning tip and a success path, which updates the
 * shared replyrule list and calls a script in a named frame. Both methods expect owner to be a
 * frmSetting; if it is not, the cast throws and the error is only logged.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace GarlaNo
{
    partial class WebBrowserJSObject : Chromium.WebBrowser.JSObject
    {
        //保存自动回复规则
        public void AutomaticReply(JObject data)
        {
            // The HTTP request runs off the UI thread, so every access to the form or the browser
            // afterwards goes through BeginInvoke.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string jsonstr = ((WCClient.Forms.frmSetting)owner).WeChat_Token_WbHttpRequest(AppConstants.PlusApiRoot + AppConstants.zdhfgz, data, "");

                    // A reply exactly equal to "false" ends the task without any message to the
                    // page.
                    if (String.Compare(jsonstr, "false") != 0)
                    {
                        JObject jobj = JsonConvert.DeserializeObject(jsonstr) as JObject;

                        // BeginInvoke needs a live window handle, so a result that arrives after
                        // the form has closed is dropped.
                        if (!owner.IsHandleCreated || owner.IsDisposed)
                        {
                            return;
                        }

                        // A reply that does not parse to a JSON object goes to the failure handler
                        // instead of the tips.
                        if (jobj == null)
                        {
                            owner.BeginInvoke(new Action(OnSaveReplyRuleFailed));
                            return;
                        }

                        owner.BeginInvoke(new Action(() =>
                        {
                            // When this flag is set, only a warning tip is shown, and neither the
                            // list nor the page changes.
                            if (CheckData.Check_Bool(jobj[AppConstants.was]))
                            {
                                owner.Chromium.ExecuteJavascript(AppConstants.jsWarnBegin + Properties.Resources.ReplyRuleRepeatTip + AppConstants.jsTipEnd);
                                return;
                            }

                            ReplyRuleItem replyRuleItem = JsonConvert.DeserializeObject<ReplyRuleItem>(jobj[AppConstants.value].ToString());

                            //覆盖已存储的同一规则
                            if (replyRuleItem != null && replyRuleItem.replytype == 2)
                            {
                                // Only rules with replytype 2 are mirrored locally. The first
                                // entry with the same id is replaced, and an id that is not
                                // already in the list is not added.
                                for (int i = 0; i < replyrule.Count; i++)
                                {
                                    if (replyrule[i].id == replyRuleItem.id)
                                    {
                                        replyrule[i] = replyRuleItem;
                                        break;
                                    }
                                }
                            }

                            owner.Chromium.ExecuteJavascript(AppConstants.jsSuccessBegin + Properties.Resources.ReplyRuleSaveTip + AppConstants.jsTipEnd);
                            // The server's value object is passed as a JSON literal to the page's
                            // cc function, in the frame named by CheckData.frameName.
                            owner.Chromium.Browser.GetFrame(CheckData.frameName).ExecuteJavaScript("cc(" + jobj[AppConstants.value].ToString() + ");");
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // This catch covers only the background part; the BeginInvoke callbacks run
                    // later on the UI thread, outside this try.
                    LogHelper.Log("自动回复规则保存异常，错误日志：" + ex.ToString());
                }
            });
        }

        //删除自动回复规则
        public void DeleteAutomaticReply(JObject data)
        {
            // This follows the same flow as saving, using a different endpoint, different tips and
            // a different page script.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string jsonstr = ((WCClient.Forms.frmSetting)owner).WeChat_Token_WbHttpRequest(AppConstants.PlusApiRoot + AppConstants.sczdhfgz, data, "");

                    if (String.Compare(jsonstr, "false") != 0)
                    {
                        JObject jobj = JsonConvert.DeserializeObject(jsonstr) as JObject;

                        if (!owner.IsHandleCreated || owner.IsDisposed)
                        {
                            return;
                        }

                        if (jobj == null)
                        {
                            owner.BeginInvoke(new Action(OnDeleteReplyRuleFailed));
                            return;
                        }

                        owner.BeginInvoke(new Action(() =>
                        {
                            if (CheckData.Check_Bool(jobj[AppConstants.was]))
                            {
                                owner.Chromium.ExecuteJavascript(AppConstants.jsWarnBegin + Properties.Resources.ReplyRuleDeleteRepeatTip + AppConstants.jsTipEnd);
                                return;
                            }

                            ReplyRuleItem replyRuleItem = JsonConvert.DeserializeObject<ReplyRuleItem>(jobj[AppConstants.value].ToString());

                            //移除已存储的同一规则
                            if (replyRuleItem != null && replyRuleItem.replytype == 2)
                            {
                                // Breaking right after RemoveAt stops the loop before the shifted
                                // indexes matter. Only the first entry with a matching id is
                                // removed.
                                for (int i = 0; i < replyrule.Count; i++)
                                {
                                    if (replyrule[i].id == replyRuleItem.id)
                                    {
                                        replyrule.RemoveAt(i);
                                        break;
                                    }
                                }
                            }

                            owner.Chromium.ExecuteJavascript(AppConstants.jsSuccessBegin + Properties.Resources.ReplyRuleDeleteTip + AppConstants.jsTipEnd);
                            // The value JSON is appended to the jsDeleteRule script text and
                            // closed with ");", so the page gets the same rule that was removed
                            // here.
                            owner.Chromium.Browser.GetFrame(CheckData.frameName).ExecuteJavaScript(AppConstants.jsDeleteRule + jobj[AppConstants.value].ToString() + ");");
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("自动回复规则删除异常，错误日志：" + ex.ToString());
                }
            });
        }
    }
}
