/*
 * Fetches the account's knowledge-base Q&A data from the server, then switches to the form's UI
 * thread to hand the data to the page's ViewFrame, or to run a fallback script when the fetch
 * fails. The two other methods only run scripts built by KnowledgeScripts on the main browser.
 */
using System;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using Net.HtmlUI;
using Chromium;

using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsKnowledgeObject : JSObject
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadKnowledgeQuestions()
        {
            try
            {
                // Appending the current tick count makes each request URL distinct.
                string url = Config.ServerURL + "api/client/?op=3&accountid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                string strrtn = RequestCommon.HttpGetData(url, "UTF-8", null);

                var success = false;
                JObject jData = null;
                // A body of exactly "error" counts as failure and is never parsed.
                if (String.Compare("error", strrtn) != 0)
                {
                    jData = JsonConvert.DeserializeObject(strrtn) as JObject;
                    success = CheckData.Check_Bool(jData["success"]);
                }
                else
                    success = false;

                // BeginInvoke needs a live window handle, so skip the update if the form is not
                // ready or is already gone.
                if (!HostForm.IsHandleCreated || HostForm.IsDisposed)
                    return;
                HostForm.BeginInvoke(new Action(delegate()
                {
                    if (success)
                    {
                        // The data is serialized twice: [1] becomes the text [1], then the JS
                        // string literal "[1]". The page function therefore receives a string, not
                        // an object.
                        string strdata = JsonConvert.SerializeObject(jData["data"], Formatting.None);
                        HostForm.Chromium.Browser.GetFrame("ViewFrame").ExecuteJavaScript("jslxtz_knowledegep_recive_data(" + JsonConvert.SerializeObject(strdata) + ");");
                    }
                    else
                    {
                        // On failure the script runs on the main browser, not on ViewFrame.
                        HostForm.Chromium.ExecuteJavascript("jslxtz_knowledege_" + KnowledgeScripts.QuestionsUnavailable() + "');");
                    }
                }));
            }
            catch (Exception ex)
            {
                // Errors from the request or the parsing are logged here. The page gets no script
                // call in that case.
                string eventText = "获取知识库问答数据发生异常：" + ex.ToString();
                LogHelper.Log(eventText);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadMenu()
        {
            HostForm.Chromium.ExecuteJavascript("jslxtz_knowledege_" + KnowledgeScripts.ReloadMenu() + "');");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadPersonalStudy()
        {
            HostForm.Chromium.ExecuteJavascript("jslxtz_knowledege_" + KnowledgeScripts.PersonalStudy() + "');");
        }
    }
}
