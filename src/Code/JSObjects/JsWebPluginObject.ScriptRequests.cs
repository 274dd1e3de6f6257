/*
 * Sends a JSON payload to a server endpoint and passes the outcome back to the form's UI thread.
 * Both methods follow the same path: a synchronous HTTP call through the current form, parsing the
 * reply into a JObject, and reading a flag key to decide success. They then stop if the form no
 * longer has a live handle, and otherwise queue work with BeginInvoke. RequestAndRunScript runs
 * result scripts in the browser itself, while RequestAndShowResult hands the outcome to
 * OnRequestResult.
 */
using System;
using System.Windows.Forms;
using Chromium;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 自定义的Js操作对象
    /// </summary>
    public partial class JsWebPluginObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// 调用服务器后，在界面线程中运行结果脚本
        /// </summary>
        private void RequestAndRunScript(JObject data)
        {
            string sRet = "";
            try
            {
                //调用服务器获取对应数据
                sRet = CurrentWinform.WeChatProgramHttpRequest("<api_path_a>", data, "");

                // success stays false unless the flag check clears it, and error holds the
                // server's code only on failure.
                bool success = false;
                JObject jData = null;
                string error = string.Empty;

                //解析转化Json格式
                jData = JsonConvert.DeserializeObject(sRet) as JObject;

                // A true flag marks a failed call, so the code key is kept as the error text; any
                // other flag value counts as success.
                if (CheckData.Check_Bool(jData["<result_flag_key>"]))
                {
                    error = CheckData.Check_String(jData["<result_code_key>"]);
                }
                else
                {
                    success = true;
                }

                //窗口已关闭则不再回调
                if (!CurrentWinform.IsHandleCreated || CurrentWinform.IsDisposed)
                {
                    // Returning here avoids calling BeginInvoke on a form without a live handle,
                    // which would throw.
                    return;
                }

                // BeginInvoke queues the lambda and returns at once, so this path never waits for
                // the scripts; the closure captures success, jData and error.
                CurrentWinform.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        //运行JS脚本（一个成功）
                        CurrentWinform.Chromium.ExecuteJavascript("<success_script_begin>" + MessageTexts.GetSuccessText() + "<script_end>");
                        // The result data is turned into text with ToString and spliced into a
                        // script for the named frame, separate from the page-level message above.
                        CurrentWinform.Chromium.Browser.GetFrame("<frame_name>").ExecuteJavaScript("<frame_script_begin>" + jData["<result_data_key>"].ToString() + "<frame_script_end>");

                        //上报日志
                        SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_qdjr, EnumActionSub.update, "<report_text>", "");
                        // This return skips the error handling below.
                        return;
                    }

                    // The default message is used when the code matches none of the three known
                    // codes.
                    string sDefaultError = MessageTexts.GetDefaultErrorText();

                    //运行JS脚本（一个错误）
                    if (jData["<result_code_key>"].ToString() == "<error_code_a>")
                    {
                        CurrentWinform.Chromium.ExecuteJavascript("<error_script_begin>" + MessageTexts.GetErrorTextA() + "<script_end>");
                    }
                    else if (jData["<result_code_key>"].ToString() == "<error_code_b>")
                    {
                        CurrentWinform.Chromium.ExecuteJavascript("<error_script_begin>" + MessageTexts.GetErrorTextB() + "<script_end>");
                    }
                    else if (jData["<result_code_key>"].ToString() == "<error_code_c>")
                    {
                        CurrentWinform.Chromium.ExecuteJavascript("<error_script_begin>" + MessageTexts.GetErrorTextC() + "<script_end>");
                    }
                    else
                    {
                        CurrentWinform.Chromium.ExecuteJavascript("<error_script_begin>" + sDefaultError + "<script_end>");
                    }

                    // Each failure produces both a page message and a log entry holding the
                    // server's code.
                    LogHelper.Log("<request_log_prefix_a>" + error);
                }));
            }
            catch (System.Exception e)
            {
                // The catch only covers work up to BeginInvoke; the queued lambda runs later on
                // the UI thread, outside this try.
                LogHelper.Log("<request_log_prefix_a>" + e.ToString());
            }
        }

        /// <summary>
        /// 调用服务器后，在界面线程中处理结果
        /// </summary>
        private void RequestAndShowResult(JObject data)
        {
            string sRet = "";
            try
            {
                //调用服务器获取对应数据
                sRet = CurrentWinform.WeChatProgramHttpRequest("<api_path_b>", data, "");

                bool success = false;
                JObject jData = null;
                string error = string.Empty;

                //解析转化Json格式
                jData = JsonConvert.DeserializeObject(sRet) as JObject;

                if (CheckData.Check_Bool(jData["<result_flag_key>"]))
                {
                    error = CheckData.Check_String(jData["<result_code_key>"]);
                }
                else
                {
                    success = true;
                }

                //窗口已关闭则不再回调
                if (!CurrentWinform.IsHandleCreated || CurrentWinform.IsDisposed)
                {
                    return;
                }

                // OnRequestResult receives the same three values that RequestAndRunScript uses
                // inline.
                CurrentWinform.BeginInvoke(new Action(() => OnRequestResult(success, jData, error)));
            }
            catch (System.Exception e)
            {
                // Errors in the request or parsing are logged and not rethrown, and
                // OnRequestResult is not called.
                LogHelper.Log("<request_log_prefix_b>" + e.ToString());
            }
        }
    }


}
