/*
 * Handles phone verification codes for Douyin sign-in from the embedded browser. Each public
 * method posts form fields or calls PHPAPI, parses the JSON reply with Newtonsoft, reduces it to a
 * success flag, and reports back by running a jsResultArr callback in the page. GetVerifyCode runs
 * on the caller's thread. The other three start a Task and marshal their callbacks onto the form's
 * UI thread with BeginInvoke, skipping them if the form has no handle or is disposed. Results go
 * either to the jsResultFrameName frame or to the form's own JavaScript executor, chosen by
 * Bot.debug or fixed per method.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsDouyinObject : JSObject
    {

        /// <summary>
        /// Sends a code to phone through DoYinHttpRequest and reports success only when the reply
        /// parses to an object whose data field CheckData.Check_Bool reads as true; an exception is
        /// logged together with the raw reply and leaves success false.
        /// </summary>
        public void GetVerifyCode(string phone)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("phone", phone);

            bool success = false;
            string result = "";
            try
            {
                // This runs on the calling thread, so the caller waits until the request returns.
                result = hostForm.DoYinHttpRequest("https://sso.douyin.com/web/user/mobile/code/send/v1/", dic, "");

                if (result != null)
                {
                    JObject jData = JsonConvert.DeserializeObject<JObject>(result);

                    if (jData != null)
                    {
                        bool b = CheckData.Check_Bool(jData["data"]);

                        if (b)
                        {
                            success = true;
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                LogHelper.Log("抖音获取验证码APi Error:" + result + "  " + ee.ToString());
            }
            finally
            {
                // Because this is a finally block, the page callback fires on every path,
                // including exceptions, with success written as the text True or False inside a
                // quoted JavaScript string.
                if (Bot.debug)
                {
                    hostForm.Chromium.Browser.GetFrame("jsResultFrameName").ExecuteJavaScript(string.Format("jsResultArr.resultOn{0}(\"{1}\");", 10000, success));
                }
                else
                {
                    hostForm.ExecuteJavascript(string.Format("jsResultArr.resultOn{0}(\"{1}\");", 10000, success));
                }
            }

        }

        /// <summary>
        /// Fetches a token through PHPAPI.GetTtWebId on a background task. Success is taken from
        /// the reply's success field, and on success the reply's result field, converted to text
        /// and escaped by JsonConvert.ToString into a JavaScript string literal, is passed to
        /// resultOnGetVerifyCodeNew.
        /// </summary>
        public void GetVerifyCodeNew(string appId,string phone,string web_version)
        {
            Task.Factory.StartNew(() =>
            {
                bool success = false;
                try
                {
                    JObject jData = null;
                    var tokenResult =PHPAPI.GetTtWebId(appId, phone, web_version);
                    LogHelper.Log(tokenResult);

                    if (tokenResult != null)
                    {
                        jData = JsonConvert.DeserializeObject<JObject>(tokenResult); 
                        if (jData != null)
                        {
                            success = CheckData.Check_Bool(jData["success"]);
                        }
                    }

                    // The task can finish after the form has closed; checking the handle and
                    // disposal first avoids BeginInvoke, which throws when the form has no window
                    // handle.
                    if (hostForm.IsHandleCreated && !hostForm.IsDisposed)
                    {
                        // BeginInvoke queues the delegate on the UI thread and returns without
                        // waiting, so the callback runs after this task has moved on.
                        hostForm.BeginInvoke(new Action(delegate
                        {
                            if (success)
                            {
                                hostForm.Chromium.Browser.GetFrame("jsResultFrameName").ExecuteJavaScript("jsResultArr.resultOnGetVerifyCodeNew(" + JsonConvert.ToString(jData["result"]?.ToString()) + ");");
                            }
                            else
                            {
                                // On failure the page receives the generic error text from
                                // JsResultHelper rather than anything from the server reply.
                                hostForm.Chromium.ExecuteJavascript("jsResultArr.resultOnError(\"" + JsResultHelper.GetErrorText() + "\");");
                            }
                        }));
                    }
                }
                catch (Exception ee)
                {
                    // Exceptions are only logged, so when the request or parsing throws, no
                    // callback reaches the page.
                    LogHelper.Log( "抖音获取验证码APi Error:"  + "  " + ee.ToString());
                }
            });

        }


        /// <summary>
        /// Validates code for phone with type set to 1. Unlike GetVerifyCode, success here requires
        /// a non-empty reply whose data field CheckData.Check_Bool reads as false, and the reply's
        /// result field is then forwarded to resultOnCheckVerifyCode.
        /// </summary>
        public void CheckVerifyCode(string phone, string code)
        {
            // The form fields are built before the task starts and are captured by the lambda.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("phone", phone);
            dic.Add("code", code);
            dic.Add("type", "1");

            Task.Factory.StartNew(() =>
            {
                bool success = false;
                try
                {
                    JObject jData = null;
                    string result = hostForm.DoYinHttpRequest("https://sso.douyin.com/web/user/mobile/code/validate/v1/", dic, "");

                    // An empty reply leaves success false and jData null; jData is read only on
                    // the success branch, so it is never dereferenced while null.
                    if (result != "")
                    {
                        jData = JsonConvert.DeserializeObject<JObject>(result);

                        if (jData != null && !CheckData.Check_Bool(jData["data"]))
                        {
                            success = true;
                        }
                    }

                    if (hostForm.IsHandleCreated && !hostForm.IsDisposed)
                    {
                        hostForm.BeginInvoke(new Action(delegate
                        {
                            if (success)
                            {
                                hostForm.Chromium.Browser.GetFrame("jsResultFrameName").ExecuteJavaScript("jsResultArr.resultOnCheckVerifyCode(" + JsonConvert.ToString(jData["result"]?.ToString()) + ");");
                            }
                            else
                            {
                                hostForm.Chromium.ExecuteJavascript("jsResultArr.resultOnError(\"" + JsResultHelper.GetErrorText() + "\");");
                            }
                        }));
                    }
                }
                catch (Exception ee)
                {
                    LogHelper.Log("抖音校验验证码APi Error:" + ee.ToString());
                }
            });
        }


        /// <summary>
        /// Logs in with a phone code against the quick_login endpoint, sending the fields
        /// phone_code, mobile, code_type and mid, and on success moves the page to the creator
        /// publish page.
        /// </summary>
        public void ChangePwdCodeLogin(string appId,string phone, string code,string mid,string web_version)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("phone_code", code);
            dic.Add("mobile", phone);
            dic.Add("code_type", "1");
            dic.Add("mid", mid);

            Task.Factory.StartNew(() =>
            {
                bool success = false;
                try
                {
                    // As in CheckVerifyCode, success means data reads as false; otherwise the
                    // reply's message field, if present, becomes the error text sent to the page.
                    string result = hostForm.DoYinHttpRequest("https://sso.toutiao.com/quick_login/code/validate/v2/?service=https%3A%2F%2Fcreator.douyin.com&need_logout=false&need_account_restrict=false&status_view=true&aid=2154", dic, "");
                    string error = string.Empty;

                    if (result != "")
                    {
                        var dJobj = JsonConvert.DeserializeObject<JObject>(result);
                        if (dJobj != null && !CheckData.Check_Bool(dJobj["data"]))
                        {
                            success = true;
                        }
                        else if (dJobj != null)
                        {
                            error = dJobj["message"]?.ToString();
                        }
                    }

                    if (hostForm.IsHandleCreated && !hostForm.IsDisposed)
                    {
                        hostForm.BeginInvoke(new Action(delegate
                        {
                            if (success)
                            {
                                // The redirect is issued before the result callbacks, both inside
                                // the same UI-thread delegate.
                                hostForm.ExecuteJavascript("(function() {window.location.href = \"https://creator.douyin.com/creator-micro/content/publish?enter_from=publish_page\";})()");
                            }

                            // Two callbacks follow on every completion that reaches the UI thread:
                            // the first gets the success flag as quoted True or False, the second
                            // the error text escaped as a JavaScript string, which is empty when
                            // the login succeeded.
                            if (Bot.debug)
                            {
                                hostForm.Chromium.Browser.GetFrame("jsResultFrameName").ExecuteJavaScript(string.Format("jsResultArr.resultOn{0}(\"{1}\");", 19246, success));
                                hostForm.Chromium.Browser.GetFrame("jsResultFrameName").ExecuteJavaScript(string.Format("jsResultArr.resultOn{0}({1});", 397174, JsonConvert.ToString(error) , 702));
                            }
                            else
                            {
                                hostForm.ExecuteJavascript(string.Format("jsResultArr.resultOn{0}(\"{1}\");", 19246, success));
                                // In this branch the second callback also receives 702 as a quoted
                                // string argument after the error text.
                                hostForm.ExecuteJavascript(string.Format("jsResultArr.resultOn{0}({1},\"{2}\");", 397174, JsonConvert.ToString(error), 702));
                            }
                        }));
                    }
                }
                catch (Exception ee)
                {
                    LogHelper.Log( "抖音修改密码验证码APi Error:" +   "  " + ee.ToString());
                }
            });
        }
    }
}
