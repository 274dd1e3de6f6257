/*
 * Two browser-callable actions share one pattern: post a named action and its fields to the
 * server's web interface, read the reply, then queue a script call into the embedded page through
 * owner.BeginInvoke. A reply equal to the Done string counts as failure; any other reply is parsed
 * as JSON, and a false "Success" field sets the local success flag. Any exception is only logged,
 * so the page then receives no prompt.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsKnowledgeObject : JSObject
    {

        /// <summary>
        ///  提交调查问卷
        /// </summary>
        public void SubmitQuestionnaire(string id,string passed)
        {
            try
            {
                bool success = false;
                // The Key parameter is the current tick count, so it differs between calls.
                string url = Config.ServerURL + "/WebInterface/LorraNex.WebInterface.ashx?UserName=" + Config.AccountID + "&Key=" + DateTime.Now.Ticks;
                Dictionary<string, string> perm = new Dictionary<string, string>();
                perm.Add("Id", id);
                perm.Add("Passed", passed);
                string Response = RequestCommon.HttpGetData(url, "Submit_Questionnaire", perm);
                // An exact, case-sensitive match with the Done string skips parsing and leaves
                // success false, giving the error prompt.
                bool isResultSuccess = string.Compare(CheckData.Check_String(Action.Done), Response) == 0;

                if (!isResultSuccess)
                {
                    // A reply that is not a JSON object makes jsonData null, and the next line
                    // then throws into the catch below.
                    JObject jsonData = Newtonsoft.Json.JsonConvert.DeserializeObject(Response) as JObject;
                    bool resultFlag = CheckData.Check_Bool(jsonData["Success"]);
                    if (!resultFlag)
                    {
                        success = true;
                    }
                }
                // Without a live, undisposed owner the result is silently dropped.
                if (owner.IsHandleCreated && !owner.IsDisposed)
                {
                    owner.BeginInvoke(new System.Action(() =>
                    {
                        if (success)
                        {
                            // The id and passed values are echoed back as an object literal, e.g.
                            // {"Id":"3","Passed":"1"}.
                            string data = Newtonsoft.Json.JsonConvert.SerializeObject(new { Id = id, Passed = passed });
                            owner.Chromium.Browser.GetFrame("rightFrame").ExecuteJavaScript(string.Format("QuestionnaireSubmitted({0});", data));
                        }
                        else
                        {
                            // The tip text is placed inside single quotes as is.
                            owner.Chromium.ExecuteJavascript(string.Format("PromptContent('{0}','error');", TipText.QuestionnaireFailure()));
                        }
                    }));
                }

            }
            catch (Exception f)
            {
                LogHelper.Log(string.Concat("JS调用知识报错", f.ToString()));
            }
        }
        /// <summary>
        ///  获取知识
        /// </summary>
        public void GetKnowledgeDatat(string ids)
        {
            try
            {
                bool success = false;
                // Holds the server's Error field, read only when Success is true.
                string error = string.Empty;
                string url = Config.ServerURL + "/WebInterface/LorraNex.WebInterface.ashx?UserName=" + Config.AccountID + "&Key=" + DateTime.Now.Ticks;
                Dictionary<string, string> perm = new Dictionary<string, string>();
                perm.Add("Id", ids);
                string response = RequestCommon.HttpGetData(url, "Get_Knowledge_Data", perm);
                bool isResultSuccess = string.Compare(CheckData.Check_String(Action.Done), response) == 0;
                if (!isResultSuccess)
                {
                    JObject jsonData = Newtonsoft.Json.JsonConvert.DeserializeObject(response) as JObject;
                    bool resultFlag = CheckData.Check_Bool(jsonData["Success"]);
                    if (!resultFlag)
                    {
                        success = true;
                        // ids is a '|'-separated list; empty entries are dropped, so "5||7"
                        // requests 5 and 7.
                        string[] arr = ids.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string id in arr)
                        {
                            // Each id is requested one at a time, before the UI callback is
                            // queued.
                            RequestKnowledgeOne(CheckData.Check_Long(id));
                        }
                    }
                    else
                    {
                        // Reached only when Success is true; the text picks the failure message
                        // below.
                        error = CheckData.Check_String(jsonData["Error"]);
                    }
                }
                if (owner.IsHandleCreated && !owner.IsDisposed)
                {
                    owner.BeginInvoke(new System.Action(() =>
                    {
                        if (success)
                        {
                            // ids is passed as a single-quoted, escaped JavaScript string literal.
                            owner.Chromium.Browser.GetFrame("rightFrame").ExecuteJavaScript(string.Format("LoadKnowledge({0});", Newtonsoft.Json.JsonConvert.ToString(ids, '\'')));
                            owner.Chromium.ExecuteJavascript(string.Format("PromptContent('{0}','{1}');", TipText.KnowledgeSuccess(), "success"));
                            // Synchronisation runs inside the queued callback, after the page
                            // scripts.
                            SynchCommonData.SynchKnowledge();
                        }
                        else
                        {
                            string message = TipText.KnowledgeFailure();
                            // An exact "NoData" error selects the special failure text; any other
                            // error uses the general one.
                            if (string.Compare(error, "NoData") == 0)
                            {
                                message = TipText.KnowledgeSpecialFailure();
                            }
                            owner.Chromium.ExecuteJavascript(string.Format("PromptContent('{0}','error');", message));
                        }
                    }));
                }
            }
            catch (Exception f)
            {
                LogHelper.Log(string.Concat("JS调用获取知识报错", f.ToString()));
            }
        }
      
    }
}
