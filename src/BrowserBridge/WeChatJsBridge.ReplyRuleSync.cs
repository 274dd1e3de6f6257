/*
 * Fetches staff reply-rule data through the host settings form's HTTP helpers and pushes the
 * results into the embedded Chromium page by running JavaScript. ReplyRuleSyncTask requests the
 * rules, splits them by reply type, keeps the type-2 rules in the bridge's shared replyRules list
 * and renders the first page of ten with pager figures. RequestContext2 sends a separate request
 * and posts a callback state to the host's thread. TokenRequestState2 writes a status into the
 * page, taking one branch when its success flag is set and another when it is not. Each request
 * class reads its data and owning bridge fields, so both must be set before its method runs.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace BrowserBridge
{
    internal partial class WeChatJsBridge : JSObject
    {
        /// <summary>
        /// Carries one reply-rule request; the caller sets data and Bridge before calling
        /// SyncReplyRules.
        /// </summary>
        private sealed class ReplyRuleSyncTask
        {
            /// <summary>
            /// Request payload passed unchanged to the host's HTTP helper.
            /// </summary>
            public JObject data;
            public WeChatJsBridge Bridge;

            /// <summary>
            /// 获取微商回复规则及基本信息
            /// </summary>
            internal void SyncReplyRules()
            {
                try
                {
                    // Host must be a frmSetting or this cast throws, and the exception is logged
                    // by the catch below.
                    string response = ((frmSetting)this.Bridge.Host).WeChat_Token_WbHttpRequest("WbHttpRequest_253.txt", this.data, "");
                    bool showReplies = false;
                    JObject result = null;
                    string message = string.Empty;
                    // An exact "{ssss}" response skips all processing, so the page is neither
                    // updated nor reset.
                    if (string.Compare("{ssss}", response) != 0)
                    {
                        result = JsonConvert.DeserializeObject(response) as JObject;
                        // Non-JSON text throws inside DeserializeObject and ends up logged, while
                        // valid JSON that is not an object (for example an array) takes this reset
                        // path instead.
                        if (result == null)
                        {
                            this.Bridge.Host.BeginInvoke(new Action(this.Bridge.SendResetStatus));
                            return;
                        }
                        else
                        {
                            // The reply list is rendered only when the response's ok field is
                            // false; when it is true, data is read into message and nothing more
                            // is done with it.
                            bool ok = CheckData.Check_Bool(result["ok"]);
                            if (!ok)
                            {
                                showReplies = true;
                            }
                            else
                            {
                                message = CheckData.Check_String(result["data"]);
                            }
                            // Stops quietly if the host form has no window handle or is already
                            // disposed, before any browser script runs.
                            if (!this.Bridge.Host.IsHandleCreated || this.Bridge.Host.IsDisposed)
                                return;

                            if (showReplies)
                            {

                                JObject detail = new JObject();
                                // The data field holds a JSON string that is parsed a second time
                                // to get the avatar, nickname and alias.
                                detail = JsonConvert.DeserializeObject(result["data"].ToString()) as JObject;
                                if (detail != null)
                                {
                                    string avatar = CheckData.Check_String(detail["WbAvatar"]);
                                    string nickname = CheckData.Check_String(detail["nickname"]);
                                    string alias = CheckData.Check_String(detail["Alias"]);
                                    JObject replyJson = new JObject();
                                    List<ReplyRuleItem> keywordReplies = new List<ReplyRuleItem>();
                                    // Replaces the bridge's shared list on every sync, so later
                                    // paging works from the most recent type-2 rules only.
                                    this.Bridge.replyRules = new List<ReplyRuleItem>();
                                    List<ReplyRuleItem> otherReplies = new List<ReplyRuleItem>();
                                    // A response without StaffReply makes ToString fail on null,
                                    // and the exception is caught and logged.
                                    List<ReplyRuleItem> allReplies = JsonConvert.DeserializeObject<List<ReplyRuleItem>>(result["StaffReply"].ToString());
                                    foreach (var item in allReplies)
                                    {
                                        // Items whose replytype is not 1, 2 or 3 fall through and
                                        // are dropped.
                                        switch (item.replytype)
                                        {
                                            case 1:
                                                keywordReplies.Add(item);
                                                break;
                                            case 2:
                                                this.Bridge.replyRules.Add(item);
                                                break;
                                            case 3:
                                                otherReplies.Add(item);
                                                break;
                                        }
                                    }
                                    // Only type-2 rules are paged; types 1 and 3 are sent in full
                                    // as tag1 and tag2.
                                    var firstPage = this.Bridge.replyRules.Skip(0).Take(10);
                                    replyJson.Add("tag1", JToken.FromObject(keywordReplies));
                                    replyJson.Add("tag3", JToken.FromObject(firstPage));
                                    replyJson.Add("tag2", JToken.FromObject(otherReplies));
                                    int total = this.Bridge.replyRules.Count;
                                    // Rounds up so a partial page counts: 23 rules give 2.3, which
                                    // becomes 3 pages, and 0 rules give 0 pages.
                                    int tpage = (int)Math.Ceiling(total / 10.0);
                                    replyJson.Add("pager_selected", (JToken)1);
                                    replyJson.Add("pager_page_size", (JToken)10);
                                    replyJson.Add("pager_page_count", (JToken)tpage);
                                    replyJson.Add("pager_total_size", (JToken)total);
                                    // Each argument is escaped with JavaScriptStringEncode so
                                    // quotes in the JSON or the names cannot end the single-quoted
                                    // literals, and it runs directly on this thread rather than
                                    // through BeginInvoke.
                                    this.Bridge.Host.Chromium.Browser.GetFrame("tabs_html").ExecuteJavaScript("AddWbFunReplyText('" + HttpUtility.JavaScriptStringEncode(replyJson.ToString()) + "','" + HttpUtility.JavaScriptStringEncode(avatar) + "','" + HttpUtility.JavaScriptStringEncode(nickname) + "','" + HttpUtility.JavaScriptStringEncode(alias) + "');");
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("保存微商基本功能信息：" + e.ToString());
                }
            }
        }

        /// <summary>
        /// Chooses which status script to run from success and jData; Owner2 supplies the browser.
        /// </summary>
        private sealed class TokenRequestState2
        {
            public bool success;
            public JObject jData;
            public WeChatJsBridge Owner2;

            internal void Execute()
            {
                if (this.success)
                {
                    // Passes the response's data text to the page frame's StaffReplyDiagStatus
                    // function.
                    this.Owner2.Host.Chromium.Browser.GetFrame("tabs_html").ExecuteJavaScript("StaffReplyDiagStatus('" + HttpUtility.JavaScriptStringEncode(CheckData.Check_String(this.jData["data"])) + "');");
                    return;
                }
                string current = (string)AppContextHolder.Context.GetCurrentInstance();
                // When success is false, the script goes to the main browser rather than the
                // tabs_html frame, with the current instance string appended to a fixed prefix.
                this.Owner2.Host.Chromium.ExecuteJavascript("__STRING_40136__" + current + "');");
            }
        }

        /// <summary>
        /// Carries the request that loads basic data; the caller sets data and Owner first.
        /// </summary>
        private sealed class RequestContext2
        {
            public JObject data;
            public WeChatJsBridge Owner;

            /// <summary>
            /// 加载基本数据
            /// </summary>
            internal void ExecuteWbRequest()
            {
                try
                {
                    // The callback state starts as not successful and links back to this context.
                    CallbackState2 state = new CallbackState2();
                    state.Context = this;
                    state.success = false;
                    string response = ((frmSetting)this.Owner.Host).WeChatWbHttpRequest("WbHttpRequest_251.txt", this.data, "");
                    JObject result = null;
                    string message = string.Empty;
                    result = JsonConvert.DeserializeObject(response) as JObject;
                    // A non-object JSON response ends the call silently, with no callback posted.
                    if (result == null)
                        return;
                    // As with the reply sync, success is set when ok is false.
                    bool ok = CheckData.Check_Bool(result["ok"]);
                    if (!ok)
                    {
                        state.success = true;
                    }
                    else
                    {
                        message = CheckData.Check_String(result["data"]);
                    }
                    // Control.BeginInvoke throws without a live handle, so a closing or unbuilt
                    // form gets no callback.
                    if (!this.Owner.Host.IsHandleCreated || this.Owner.Host.IsDisposed)
                        return;
                    // Queues the callback on the host's thread instead of running it on the thread
                    // that made the request.
                    this.Owner.Host.BeginInvoke(new Action(state.Execute));
                }
                catch (Exception e)
                {
                    LogHelper.Log("保存基本数据错误：" + e.ToString());
                }
            }
        }
    }
}
