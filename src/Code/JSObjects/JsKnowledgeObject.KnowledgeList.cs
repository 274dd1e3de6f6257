/*
 * Fetches the account's knowledge catalogs from the server and passes them to the embedded
 * Chromium page. Each method builds a parameter dictionary and performs a blocking GET on the
 * calling thread. It then parses the JSON reply and marshals the outcome to the UI thread with
 * BeginInvoke. On success the reply's "data" is injected as a JavaScript call in the "knowledge"
 * frame; otherwise an alert is shown.
 */
using Chromium.Remote;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using WCClient.Properties;
namespace WCClient.Code.JSObjects
{
    public partial class JsKnowledgeObject : JSObject
    {
        #region 获取知识库列表    
        internal void GetKnowledgeList(int id)
        {
            try
            {
                var cooika = new Dictionary<string, string>();
                cooika.Add("id", id.ToString());
                // The query string holds the account id and a tick-based value that makes each URL
                // distinct; the id goes only into the parameter dictionary.
                string strCompanyInfoUrl = Config.ServerURL + "/xqy/kyxqyapi/getAccountCatalogs?xqyid=" + Config.AccountID.ToString() + "&_=" + DateTime.Now.Ticks.ToString();
                string rDate = string.Empty;
                rDate = RequestCommon.HttpGetData(strCompanyInfoUrl, Config.LoginUrl, cooika);
                var success = false;
                JObject jData = null;
                // string.Compare returns 0 only when the reply is exactly "0". That reply skips
                // parsing and leaves success false.
                int inconn = string.Compare("0", rDate);
                bool blconn = inconn != 0;
                if (blconn)

                {
                    jData = JsonConvert.DeserializeObject(rDate) as JObject;
                    // A reply whose "error" field Check_Bool reads as false counts as success.
                    // jData is captured by the lambda below for use on the UI thread.
                    bool isError = CheckData.Check_Bool(jData["error"]);

                    if (!isError)
                    {
                        //成功返回
                        success = true;

                    }
                }

                // BeginInvoke needs a live window handle, so the result is dropped without any log
                // if the form has none or is disposed.
                if (this.MainForm.IsHandleCreated && !this.MainForm.IsDisposed)
                {
                    this.MainForm.BeginInvoke(new System.Action(() =>
                    {
                        if (success)
                        {
                            // The data token is serialized compactly and spliced in as the page
                            // function's argument, so it arrives as a JavaScript object literal.
                            string strKys = JsonConvert.SerializeObject(jData["data"], Formatting.None);
                            this.MainForm.Chromium.Browser.GetFrame("knowledge").ExecuteJavaScript("vmKnowledge._updateList" + "(" + strKys + ");");
                        }
                        else
                        {
                            string message = MessageHelper.GetErrorMessage();
                            // SerializeObject turns the message into a quoted, escaped JavaScript
                            // string literal.
                            this.MainForm.Chromium.ExecuteJavascript("alert(" + JsonConvert.SerializeObject(message) + ");");
                        }

                    }));

                }
            }
            catch (Exception ex)
            {
                // A reply that is not a JSON object ends here, because jData is then null. The
                // page gets no alert.
                LogHelper.Log("初始化知识库列表" + ex.ToString());
            }
        }

        #endregion

        #region 获取知识库目录
        /// <summary>
        /// 获取知识库目录信息
        /// </summary>
        /// <param name="data">请求参数</param>
        internal void GetWebPageSyncCommand(JObject data)
        {
            try
            {
                var cooika = new Dictionary<string, string>();
                // A missing kyName or tagid key makes ToString throw, and the exception is logged
                // below.
                cooika["kyName"] = data["kyName"].ToString();
                cooika["tagid"] = data["tagid"].ToString();
                string strCompanyInfoUrl = Config.ServerURL + "/xqy/kyxqyapi/getAccountCatalogs?xqyid=" + Config.AccountID.ToString() + "&_=" + DateTime.Now.Ticks.ToString();
                string rDate = string.Empty;
                rDate = RequestCommon.HttpGetData(strCompanyInfoUrl, Config.LoginUrl, cooika);
                var success = false;
                JObject jData = null;
                string error = string.Empty;
                // For a reply of exactly "0", error stays empty, so the alert below shows an empty
                // string.
                int inconn = string.Compare("0", rDate);
                bool blconn = inconn != 0;
                if (blconn)

                {
                    jData = JsonConvert.DeserializeObject(rDate) as JObject;

                    if (!CheckData.Check_Bool(jData["error"]))
                    {
                        //成功返回
                        success = true;

                    }
                    else
                    {
                        //失败返回
                        error = CheckData.Check_String(jData["msg"]);


                    }
                }

                if (this.MainForm.IsHandleCreated && !this.MainForm.IsDisposed)
                {
                    this.MainForm.BeginInvoke(new System.Action(() =>
                    {
                        if (success)
                        {
                            string strKys = JsonConvert.SerializeObject(jData["data"], Formatting.None);
                            // A kyName of "xqy_" sends the list to vmKnowledge; any other kyName
                            // sends it to vmSubscribeKey in the same frame.
                            if (CheckData.Check_String(data["kyName"]) == "xqy_")
                            {
                                this.MainForm.Chromium.Browser.GetFrame("knowledge").ExecuteJavaScript("vmKnowledge._updateMenuList" + "(" + strKys + ");");

                            }
                            else
                            {

                                this.MainForm.Chromium.Browser.GetFrame("knowledge").ExecuteJavaScript("vmSubscribeKey._updateMenuList" + "(" + strKys + ");");

                            }
                        }
                        else
                        {
                            this.MainForm.Chromium.ExecuteJavascript("alert(" + JsonConvert.SerializeObject(error) + ");");
                        }
                        
                    }));

                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("初始化知识库目录" + ex.ToString());
            }
        }
        #endregion
    }
}
