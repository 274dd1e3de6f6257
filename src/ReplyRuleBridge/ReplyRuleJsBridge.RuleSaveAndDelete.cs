/*
 * Sends reply-rule save and delete requests from the embedded page to the server through the
 * frmSetting request method, then reflects the response back into the page. Each method posts the
 * incoming JObject synchronously on the calling thread and parses the reply as a JObject. All
 * later work on the form's cached list gIRRIbITHuo and on Chromium is queued with BeginInvoke, so
 * it runs on the form's UI thread. The two methods follow the same path and differ only in the
 * request key, whether a cached item is replaced or removed, and the script prefix sent to the
 * frame.
 */
using System;
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using System.Windows.Forms;
using WCClient.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace ReplyRuleBridge
{
    internal partial class ReplyRuleJsBridge : JSObject
    {
        public void RULE_SAVE(Newtonsoft.Json.Linq.JObject data)
        {
            try
            {
                var json = ((frmSetting)GOORILdwHvl).WeChat_Token_WbHttpRequest(Ini.GetUpperLowerCase(151980), data, "");
                // If the response equals the fixed string from Ini, nothing else happens: the
                // cache and the page are left as they are.
                if (string.Compare(Ini.GetUpperLowerCase(27406), json) != 0)
                {
                    var jo = JsonConvert.DeserializeObject(json) as JObject;
                    // BeginInvoke needs a window handle, so the method returns quietly before the
                    // form's handle exists.
                    if (!this.GOORILdwHvl.IsHandleCreated)
                    {
                        return;
                    }
                    if (!this.GOORILdwHvl.IsDisposed)
                    {
                        if (jo == null)
                        {
                            // A response that does not parse to a JSON object is passed to
                            // bTXRIBA2tJe on the UI thread instead.
                            this.GOORILdwHvl.BeginInvoke(new Action(bTXRIBA2tJe));
                            return;
                        }
                        this.GOORILdwHvl.BeginInvoke(new Action(delegate
                        {
                            // When this flag is true, only the rules list is re-sent to the page,
                            // and the cache is left alone.
                            if (CheckData.Check_Bool(jo[Ini.GetUpperLowerCase(27432)]))
                            {
                                GOORILdwHvl.Chromium.ExecuteJavascript(Ini.GetUpperLowerCase(42766) + ReplyCore.GetRulesJsonStr() + Ini.GetUpperLowerCase(8428));
                                return;
                            }

                            var itemResult = JsonConvert.DeserializeObject<ReplyRuleItem>(jo[Ini.GetUpperLowerCase(27486)].ToString());

                            //替换本地缓存
                            if (itemResult != null && itemResult.replytype == 2)
                            {
                                // Only replytype 2 items are touched, and only the first entry
                                // with a matching id is replaced. With ids [3,7,7] and item id 7,
                                // index 1 is replaced and index 2 is kept. If no id matches,
                                // nothing is appended.
                                for (var i = 0; i < gIRRIbITHuo.Count; i++)
                                {
                                    if (gIRRIbITHuo[i].id == itemResult.id)
                                    {
                                        gIRRIbITHuo[i] = itemResult;
                                        break;
                                    }
                                }
                            }

                            //刷新前端
                            GOORILdwHvl.Chromium.ExecuteJavascript(Ini.GetUpperLowerCase(118184) + ReplyCore.GetReplyJsonStr() + Ini.GetUpperLowerCase(8428));
                            // The main page gets the refreshed reply list first, and then the raw
                            // item JSON from the response is spliced into a script run in the
                            // named frame.
                            GOORILdwHvl.Chromium.Browser.GetFrame(Ini.GetUpperLowerCase(19118)).ExecuteJavaScript(Ini.GetUpperLowerCase(419210) + jo[Ini.GetUpperLowerCase(27486)].ToString() + Ini.GetUpperLowerCase(702));
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the request, the parsing or the cast are logged and swallowed. Code
                // inside the BeginInvoke delegate runs later, so this catch does not cover it.
                LogHelper.Log(Ini.GetUpperLowerCase(153052) + ex.ToString());
            }
        }
        /// <summary>
        /// Mirrors RULE_SAVE with its own request key, but it removes the matching cached item
        /// instead of replacing it.
        /// </summary>
        public void RULE_DELETE(Newtonsoft.Json.Linq.JObject data)
        {
            try
            {
                var json = ((frmSetting)GOORILdwHvl).WeChat_Token_WbHttpRequest(Ini.GetUpperLowerCase(151954), data, "");
                if (string.Compare(Ini.GetUpperLowerCase(27406), json) != 0)
                {
                    var jo = JsonConvert.DeserializeObject(json) as JObject;
                    if (!this.GOORILdwHvl.IsHandleCreated)
                    {
                        return;
                    }
                    if (!this.GOORILdwHvl.IsDisposed)
                    {
                        if (jo == null)
                        {
                            this.GOORILdwHvl.BeginInvoke(new Action(zIkRIXEKt6Z));
                            return;
                        }
                        this.GOORILdwHvl.BeginInvoke(new Action(delegate
                        {
                            if (CheckData.Check_Bool(jo[Ini.GetUpperLowerCase(27432)]))
                            {
                                GOORILdwHvl.Chromium.ExecuteJavascript(Ini.GetUpperLowerCase(42766) + ReplyCore.GetRulesJsonStr() + Ini.GetUpperLowerCase(8428));
                                return;
                            }

                            var itemResult = JsonConvert.DeserializeObject<ReplyRuleItem>(jo[Ini.GetUpperLowerCase(27486)].ToString());

                            //删除本地缓存
                            if (itemResult != null && itemResult.replytype == 2)
                            {
                                for (int i = 0; i < gIRRIbITHuo.Count; i++)
                                {
                                    if (gIRRIbITHuo[i].id == itemResult.id)
                                    {
                                        // RemoveAt shifts later entries down, so the loop stops
                                        // right after the first match. With ids [3,7,9] and id 7,
                                        // the list becomes [3,9].
                                        gIRRIbITHuo.RemoveAt(i);
                                        break;
                                    }
                                }
                            }

                            //刷新前端
                            GOORILdwHvl.Chromium.ExecuteJavascript(Ini.GetUpperLowerCase(118184) + ReplyCore.GetReplyJsonStr() + Ini.GetUpperLowerCase(8428));
                            // Same frame call as in the save path, but with its own script prefix.
                            GOORILdwHvl.Chromium.Browser.GetFrame(Ini.GetUpperLowerCase(19118)).ExecuteJavaScript(Ini.GetUpperLowerCase(419278) + jo[Ini.GetUpperLowerCase(27486)].ToString() + Ini.GetUpperLowerCase(702));
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged with a prefix distinct from the save path's.
                LogHelper.Log(Ini.GetUpperLowerCase(153120) + ex.ToString());
            }
        }
    }
}
