/*
 * Lets script in the embedded Chromium page call the server's WebServiceController and get the
 * answer back through a named JavaScript function. WebService runs its request on the calling
 * thread, while the two knowledge searches wrap theirs in a delegate started with BeginInvoke, so
 * those return before the request finishes. Each method builds a request URL from the server
 * address and account, posts a field dictionary through RequestCommon.HttpGetData, and reads
 * "success" plus "data" or "error" from the JSON reply. The script call is then marshalled onto
 * the main form's UI thread with BeginInvoke.
 */
using System;

using System.Collections.Generic;



using System.Windows.Forms;

using Chromium;

using Chromium.WebBrowser;

using Newtonsoft.Json;

using Newtonsoft.Json.Linq;


using WCClient.Code.Common;



namespace WCClient.Code.JSObjects

{
    public partial class JsKnowledgeObject : JSObject

    {

        #region 通用方法

        /// <summary>

        /// WebService请求

        /// </summary>

        /// <param name="actionName">业务逻辑名称</param>

        /// <param name="data">请求参数</param>

        /// <param name="callBack">回调函数</param>

        public void WebService(string actionName, string data, string callBack)

        {

            // Any exception, including a reply that is not a JSON object, is caught below and only
            // logged, so the page's callback is not called in that case.
            try

            {

                //缓存防伪

                string md5Sign = ConvertCommon.MD5(DateTime.Now.Ticks.ToString());

                // The trailing "&_=" tick count gives every request URL a different value.
                string strUrl = Config.ServerURL + WebPort.GetDataAPI + "agentcode=" + Config.AccountID + "&controlername=WebServiceController&actionname=" + actionName + "&_=" + DateTime.Now.Ticks;

                Dictionary<string, string> txtParams = new Dictionary<string, string>();

                // An MD5 of the current tick count travels as an extra field beside the page's
                // fields.
                txtParams.Add("HttpHeader_md5", md5Sign);

                // The page's own data is posted field by field, as the searches below post theirs.
                JObject param = JsonConvert.DeserializeObject(data ?? "") as JObject;
                // If data is not a JSON object, the `as` cast gives null and only the MD5 field is
                // sent. Dictionary.Add throws on a repeated key, so a page field named
                // HttpHeader_md5 ends in the catch.
                if (param != null)
                {
                    foreach (JProperty property in param.Properties())
                    {
                        // Values are sent in their ToString form, so nested objects or arrays go
                        // as JSON text.
                        txtParams.Add(property.Name, property.Value.ToString());
                    }
                }

                string strResult = RequestCommon.HttpGetData(strUrl, "", txtParams);



                bool success = false;

                JObject jData = null;

                string error = string.Empty;

                // An empty reply skips parsing and leaves success false, so the callback gets the
                // fallback message.
                if (strResult.CompareTo("") != 0)

                {

                    jData = JsonConvert.DeserializeObject(strResult) as JObject;

                    // A reply such as {"success":true,"data":[1,2]} leads to callBack(true,[1,2]);
                    // being run in the page.
                    if (CheckData.Check_Bool(jData["success"]))

                    {

                        success = true;

                    }

                    else

                    {

                        // When success is not true, the server's "error" text is kept for the
                        // failure callback.
                        error = CheckData.Check_String(jData["error"]);

                    }

                }



                // BeginInvoke needs a live window handle, so no callback is sent once the form is
                // gone or before it exists.
                if (mainForm.IsHandleCreated && !mainForm.IsDisposed)

                {

                    mainForm.BeginInvoke(new Action(

                        delegate

                        {

                            if (success)

                            {

                                // Only the "data" member is passed, serialized as a JavaScript
                                // literal in the main frame.
                                mainForm.Chromium.Browser.GetFrame(GlobalVariable.jsMainFrame).ExecuteJavaScript(callBack + "(true," + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ");");

                            }

                            else

                            {

                                // SerializeObject quotes the message, so an error "timeout" runs
                                // callBack(false,"timeout");. An empty error is replaced by
                                // localized text 19192.
                                mainForm.Chromium.ExecuteJavascript(callBack + "(false," + JsonConvert.SerializeObject(string.IsNullOrEmpty(error) ? SystemLang.GetSystemLang().GetCommnetText("19192") : error) + ");");

                            }

                        }));

                }

            }

            catch (Exception ex)

            {

                // The log line starts with localized text 158987 and holds the full exception.
                LogHelper.Log(SystemLang.GetSystemLang().GetCommnetText("158987") + ex.ToString());

            }

        }

        #endregion



        #region 调度名录搜索

        /// <summary>

        /// 按参数搜索调度名录

        /// </summary>

        /// <param name="data">请求参数</param>

        public void SearchGlobalKnowledge(JObject data)

        {

            // Runs the request off the caller's thread. The page learns the result only through
            // SearchGlobalKnowledge_Callback.
            Action action = delegate

            {

                try

                {

                    Dictionary<string, string> txtParams = new Dictionary<string, string>();

                    // Every property of data becomes a form field, so keys must be distinct and
                    // data must not be null.
                    foreach (JProperty property in data.Properties())

                    {

                        txtParams.Add(property.Name, property.Value.ToString());

                    }

                    // Uses the same server action as SearchGlobalKnowledgeJSCommon, but with the
                    // caller's full field set.
                    string strUrl = Config.ServerURL + WebPort.GetDataAPI + "agentcode=" + Config.AccountID + "&controlername=WebServiceController&actionname=SearchGlobalKnowledgeJSCommon&_=" + DateTime.Now.Ticks;

                    string strResult = RequestCommon.HttpGetData(strUrl, "", txtParams);



                    bool success = false;

                    JObject jData = null;

                    string error = string.Empty;

                    if (strResult.CompareTo("") != 0)

                    {

                        jData = JsonConvert.DeserializeObject(strResult) as JObject;

                        if (CheckData.Check_Bool(jData["success"]))

                        {

                            success = true;

                        }

                        else

                        {

                            error = CheckData.Check_String(jData["error"]);

                        }

                    }



                    // Success and failure go to different script routes, as in WebService.
                    if (mainForm.IsHandleCreated && !mainForm.IsDisposed)

                    {

                        mainForm.BeginInvoke(new Action(

                            delegate

                            {

                                if (success)

                                {

                                    mainForm.Chromium.Browser.GetFrame(GlobalVariable.jsMainFrame).ExecuteJavaScript("SearchGlobalKnowledge_Callback(true," + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ");");

                                }

                                else

                                {

                                    mainForm.Chromium.ExecuteJavascript("SearchGlobalKnowledge_Callback(false," + JsonConvert.SerializeObject(string.IsNullOrEmpty(error) ? SystemLang.GetSystemLang().GetCommnetText("19192") : error) + ");");

                                }

                            }));

                    }

                }

                catch (Exception ex)

                {

                    LogHelper.Log(SystemLang.GetSystemLang().GetCommnetText("429920") + ex.ToString());

                }

            };

            // Starts the delegate asynchronously; nothing waits on it or collects its result.
            action.BeginInvoke(null, null);

        }



        /// <summary>

        /// 搜索调度名录

        /// </summary>

        /// <param name="keyword"></param>

        /// <param name="callback"></param>

        public void SearchGlobalKnowledgeJSCommon(string keyword, string callback)

        {

            // Sends only one field, keyword, to the same search action. Its callback name comes
            // from the method, not from the callback argument.
            Action action = delegate

            {

                try

                {

                    Dictionary<string, string> txtParams = new Dictionary<string, string>();

                    // A null keyword is still added as a field with a null value.
                    txtParams.Add("keyword", keyword);

                    string strUrl = Config.ServerURL + WebPort.GetDataAPI + "agentcode=" + Config.AccountID + "&controlername=WebServiceController&actionname=SearchGlobalKnowledgeJSCommon&_=" + DateTime.Now.Ticks;

                    string strResult = RequestCommon.HttpGetData(strUrl, "", txtParams);



                    bool success = false;

                    JObject jData = null;

                    if (strResult.CompareTo("") != 0)

                    {

                        // Any "error" from the server is ignored here; failure always reports
                        // localized text 19192.
                        jData = JsonConvert.DeserializeObject(strResult) as JObject;

                        if (CheckData.Check_Bool(jData["success"]))

                        {

                            success = true;

                        }

                    }



                    if (mainForm.IsHandleCreated && !mainForm.IsDisposed)

                    {

                        mainForm.BeginInvoke(new Action(

                            delegate

                            {

                                if (success)

                                {

                                    // Unlike the other methods, this passes the whole reply
                                    // object, including "success", not just "data".
                                    ExecuteJs("SearchGlobalKnowledgeJSCommon_Callback(true," + JsonConvert.SerializeObject(jData, Formatting.None) + ");");

                                }

                                else

                                {

                                    // The message is put between double quotes by concatenation,
                                    // not by SerializeObject.
                                    ExecuteJs("SearchGlobalKnowledgeJSCommon_Callback(false,\"" + SystemLang.GetSystemLang().GetCommnetText("19192") + "\");");

                                }

                            }));

                    }

                }

                catch (Exception ex)

                {

                    LogHelper.Log(SystemLang.GetSystemLang().GetCommnetText("159484") + ex.ToString());

                }

            };

            // The method returns right away; the search and its callback finish later on other
            // threads.
            action.BeginInvoke(null, null);

        }

        #endregion

    }

}
