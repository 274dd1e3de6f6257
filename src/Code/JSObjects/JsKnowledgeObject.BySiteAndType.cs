/*
 * Two methods fetch knowledge-type data from the server and hand it to both the client model and
 * an embedded browser page. Each copies the view model's request headers into a dictionary, sends
 * a GET to a different endpoint with the account ID, and parses the JSON reply. A successful reply
 * is deserialized into a KnowledgeTypeItem for RefKnowledgeData. Page updates are then posted to
 * the host form's UI thread through BeginInvoke. Any exception is only logged, so the page gets no
 * script in that case.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsKnowledgeObject : JSObject
    {
        /// <summary>
        /// 通过站点、目录、标签获取表达库数据
        /// </summary>
        /// <param name="siteCallBack">回调</param>
        public void GetKnowledgeBySite(string siteCallBack)
        {
            // The lambda captures these locals and reads them later on the UI thread, so whatever
            // values they hold after the request decide which script runs.
            bool success = true;
            string error = string.Empty;
            JObject jData = null;
            try
            {
                Dictionary<string, string> postBody = new Dictionary<string, string>();
                IEnumerable<JProperty> jProperties = __vm.RequestHeaders.Properties();
                foreach (JProperty vaItem in jProperties)
                {
                    // Each header property becomes a key, and its JToken value is turned into text
                    // with ToString.
                    postBody.Add((string) vaItem.Name, vaItem.Value.ToString());
                }
                // The tick count changes on every call, so each request URL is distinct.
                var strUrl = $"{Config.ServerURL}/ServerAPI/knowledge/GetKnowledgeTypeById?guid={Config.AccountID}&bigTime={DateTime.Now.Ticks}";
                var result = RequestCommon.HttpGetData(strUrl, "UTF-8", postBody);
                // The flags are reset before the reply is checked. An empty reply therefore leaves
                // success false and error empty, and the page then gets the generic failed text.
                success = false;
                jData = null;
                error = string.Empty;
                if (string.Compare("", result) != 0)
                {
                    jData = JsonConvert.DeserializeObject(result) as JObject;
                    // The reply counts as success only when Check_Bool reads the status field as
                    // false. Any other status sends the msg field on as the error.
                    if (!CheckData.Check_Bool(jData["status"]))
                    {
                        success = true;
                        KnowledgeTypeItem knowledgeTypeItem =
                            JsonConvert.DeserializeObject<KnowledgeTypeItem>(jData["data"].ToString());
                        // The typed item reaches RefKnowledgeData on the calling thread, before
                        // any page update is queued.
                        RefKnowledgeData(knowledgeTypeItem);
                    }
                    else
                    {
                        error = CheckData.Check_String(jData["msg"]);
                    }
                }
                // BeginInvoke needs a live window handle. If the form has no handle or is
                // disposed, no script runs, although RefKnowledgeData may already have been
                // called.
                if (HostForm.IsHandleCreated && !HostForm.IsDisposed)
                {
                    HostForm.BeginInvoke(new Action(
                        () =>
                        {
                            if (success)
                            {
                                // Only the data field is passed to knowledgeData, serialized on
                                // one line as a JavaScript argument.
                                HostForm.Chromium.Browser.GetFrame("knowledge").ExecuteJavaScript("knowledgeData("
                                    + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ");");
                                HostForm.Chromium.ExecuteJavascript("(119420,"
                                    + I18NHelper.GetQuerySuccessText() + ",0);");
                            }
                            else
                            {
                                // A server message is serialized as a JSON string, so quotes
                                // inside it are escaped. An empty message falls back to the
                                // localized failed text.
                                HostForm.Chromium.ExecuteJavascript("(43056,"
                                    + (string.IsNullOrEmpty(error) ? I18NHelper.GetFailedText() : JsonConvert.SerializeObject(error)) + ",0);");
                            }
                        }));
                }
            }
            catch (Exception ex)
            {
                // Network, parse and lookup failures all end here, including a reply that is not a
                // JSON object, since jData is then null.
                LogHelper.Log("obtain knowledge error," + ex.ToString());
            }
        }

        /// <summary>
        /// 根据站点参数返回表达库
        /// </summary>
        /// <param name="siteCallBack">回调</param>
        public void GetKnowledgeByType(string siteCallBack)
        {
            bool success = true;
            string error = string.Empty;
            DateTime begin = DateTime.Now;
            JObject data = null;
            try
            {
                // The same header copy as in GetKnowledgeBySite. This endpoint asks for type 1
                // rather than looking the data up by account alone.
                Dictionary<string, string> headList = new Dictionary<string, string>();
                foreach (JProperty vaItem in __vm.RequestHeaders.Properties())
                {
                    headList.Add(vaItem.Name, vaItem.Value.ToString());
                }
                DateTime end = DateTime.Now;
                var strUrl = Config.ServerURL + "/ServerAPI/knowledge/GetKnowledgeTypeByType?type=1"
                    + "&guid=" + Config.AccountID + "&bigTime=" + DateTime.Now.Ticks;
                string result = WCClient.Code.Common.RequestCommon.HttpGetData(strUrl, "UTF-8", headList);
                success = false;
                data = null;
                error = "";
                if (string.Compare("", result) != 0)
                {
                    data = JsonConvert.DeserializeObject(result) as JObject;
                    // The same inverted status test applies here: a false status means success.
                    if (!CheckData.Check_Bool(data["status"]))
                    {
                        success = true;
                        var knowledgeTypeItem = JsonConvert.DeserializeObject<KnowledgeTypeItem>(data["data"].ToString());
                        RefKnowledgeData(knowledgeTypeItem);
                    }
                    else
                    {
                        error = CheckData.Check_String(data["msg"]);
                    }
                }
                if (HostForm.IsHandleCreated && !HostForm.IsDisposed)
                {
                    HostForm.BeginInvoke(new Action(
                        () =>
                        {
                            if (success)
                            {
                                // Unlike GetKnowledgeBySite, the whole response object, with
                                // status and msg, is passed to knowledgeTypeData rather than just
                                // its data field.
                                HostForm.Chromium.Browser.GetFrame("knowledge").ExecuteJavaScript("knowledgeTypeData("
                                    + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                                // This success notice uses the operate text, not the query text
                                // used by GetKnowledgeBySite.
                                HostForm.Chromium.ExecuteJavascript("(119420,"
                                    + I18NHelper.GetOperateSuccessText() + ",0);");
                            }
                            else
                            {
                                HostForm.Chromium.ExecuteJavascript("(43056,"
                                    + (string.IsNullOrEmpty(error) ? I18NHelper.GetFailedText() : JsonConvert.SerializeObject(error)) + ",0);");
                            }
                        }));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with a distinct tag, so the two methods' failures can be
                // told apart in the log.
                LogHelper.Log("Get knowledge error(AY47-1),"+ex.ToString());
            }
        }
    }
}
