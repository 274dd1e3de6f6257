/*
 * Saves customer-service reply rules and pushes the result into the embedded Chromium page.
 * SetWXKFReplyRule sends the rule data with mainForm.WXKFHttpRequest, parses the reply, and queues
 * the UI update on the form's thread with BeginInvoke. ApplyWXKFReplyRule does a similar update
 * from a reply object that has already been parsed. Both methods read an "items" flag: when it is
 * set, they send a full rule list to the page and stop. Otherwise they put the returned rule at
 * the front of the shared wxkfReplyRules list when its replytype is 2, refresh the page list, and
 * pass the rule JSON to a named frame.
 */
using System;
using Net.HtmlUI;
using Chromium;
using Chromium.WebBrowser;
using System.Collections.Generic;
using WCClient.Code.Common;

using System.Linq;
using System.Windows.Forms;
using WCClient.Code.Models;
using static System.Windows.Forms.AxHost;
using Newtonsoft.Json.Linq;
using WCClient.Properties;
using Newtonsoft.Json;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using static System.Net.Mime.MediaTypeNames;
using static System.Resources.ResXFileRef;
using System.Management.Instrumentation;
using StringTable = ResourceLookup.StringTable;


namespace WCClient.Code.JSObjects
{
    public partial class JsWXKFObject : JSObject
    {
        

        /// <summary>
        /// 保存客服回复规则，成功后在界面线程刷新规则列表
        /// </summary>
        /// <param name="data"></param>
        public void SetWXKFReplyRule(JObject data)
        {
            // Exceptions from the request, the parsing or the guard checks are logged, not
            // rethrown; exceptions inside the BeginInvoke delegate are raised later on the UI
            // thread and are not caught here.
            try
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                // The whole incoming object goes to the server as one JSON string under a single
                // form parameter.
                param[StringTable.Get(10712)] = JsonConvert.SerializeObject(data);
                string result = mainForm.WXKFHttpRequest(StringTable.Get(153014), param, "");

                // A reply equal to this fixed table string ends the method with no UI work, not
                // even the empty-result callback.
                if (string.Compare(StringTable.Get(27596), result) != 0)
                {
                    // The as-cast yields null when the reply parses to an array or a bare value
                    // instead of an object, which leads to the empty-result path.
                    JObject jobj = JsonConvert.DeserializeObject(result) as JObject;

                    // BeginInvoke needs a live window handle, so the method returns quietly when
                    // the form has no handle yet or is disposed.
                    if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                    {
                        return;
                    }

                    if (jobj == null)
                    {
                        mainForm.BeginInvoke(new Action(OnWXKFReplyRuleResultEmpty));
                        return;
                    }

                    mainForm.BeginInvoke(new Action(() => {

                        // When "items" reads as true, the page gets every rule and the single-rule
                        // update is skipped.
                        bool refreshAll = CheckData.Check_Bool(jobj["items"]);
                        if (refreshAll)
                        {
                            mainForm.Chromium.ExecuteJavascript(StringTable.Get(43056) + ReplyRuleStore.GetAllRules() + StringTable.Get(8526));
                            return;
                        }

                        ReplyRuleItem replyRuleItem = JsonConvert.DeserializeObject<ReplyRuleItem>(jobj["replyrule"].ToString());

                        // Only rules with replytype 2 enter the local list; other rules still
                        // reach the page through the scripts below.
                        if (replyRuleItem != null && replyRuleItem.replytype == 2)
                        {
                            // The first entry with the same id is removed before the insert, so
                            // saving rule id 7 again moves it to index 0 instead of keeping two
                            // copies.
                            for (int j = 0; j < wxkfReplyRules.Count; j++)
                            {
                                if (wxkfReplyRules[j].id == replyRuleItem.id)
                                {
                                    wxkfReplyRules.RemoveAt(j);//去掉老的
                                    break;
                                }
                            }
                            wxkfReplyRules.Insert(0, replyRuleItem);
                        }

                        mainForm.Chromium.ExecuteJavascript(StringTable.Get(119420) + ReplyRuleStore.GetReplyRuleList() + StringTable.Get(8526));
                        CfxFrame frameHandle = mainForm.Chromium.Browser.GetFrame(StringTable.Get(19246));//表示当前页面
                        // The raw "replyrule" JSON text is joined straight into the script, so the
                        // frame gets the rule exactly as the server returned it.
                        frameHandle.ExecuteJavaScript(StringTable.Get(461726) + jobj["replyrule"].ToString() + StringTable.Get(702));
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(StringTable.Get(211580) + ex.ToString());
            }



        }

        /// <summary>
        /// 根据返回的规则数据更新客服回复规则列表并刷新页面
        /// </summary>
        /// <param name="jobj"></param>
        private void ApplyWXKFReplyRule(JObject jobj)
        {
            bool refreshAll = CheckData.Check_Bool(jobj["items"]);
            if (refreshAll)
            {
                // This field picks keyword rules only when its text is exactly "KeyWord"; any
                // other value refreshes all rules.
                bool found = jobj[StringTable.Get(27640)].ToString() == "KeyWord";
                if (found)
                {
                    mainForm.Chromium.ExecuteJavascript(StringTable.Get(43056) + ReplyRuleStore.GetKeywordRules() + StringTable.Get(8526));
                }
                else
                {
                    mainForm.Chromium.ExecuteJavascript(StringTable.Get(43056) + ReplyRuleStore.GetAllRules() + StringTable.Get(8526));
                }
                return;
            }

            ReplyRuleItem replyRuleItem = JsonConvert.DeserializeObject<ReplyRuleItem>(jobj["replyrule"].ToString());

            // This prepends the rule without removing an entry with the same id, and it assigns a
            // new list to the field instead of changing the old one in place.
            if (replyRuleItem != null && replyRuleItem.replytype == 2)
            {
                List<ReplyRuleItem> items = new List<ReplyRuleItem>();
                items.Add(replyRuleItem);
                wxkfReplyRules = items.Concat(wxkfReplyRules).ToList();
            }

            mainForm.Chromium.ExecuteJavascript(StringTable.Get(119420) + ReplyRuleStore.GetWXKFRuleList() + StringTable.Get(8526));
            CfxFrame frameHandle = mainForm.Chromium.Browser.GetFrame(StringTable.Get(19246));//表示当前页面
            frameHandle.ExecuteJavaScript(StringTable.Get(461666) + jobj["replyrule"].ToString() + StringTable.Get(702));
        }
    }

  

}
