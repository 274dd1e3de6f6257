/*
 * Parses the JSON result that the embedded page reports for a send, decides whether it succeeded,
 * and reports failures back to the page by calling g_webPlugin.OperationResultStyle with a text.
 * It also fetches the quick-message send list over HTTP and hands it to the page's reply
 * component. Every page update goes through formium.Chromium.ExecuteJavascript, with the text
 * spliced into a single-quoted JavaScript literal. QuickRecentChatMessage makes its request on the
 * calling thread, then queues the script call onto the form's thread.
 */
using System;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using Net.HtmlUI;
using System.Windows.Forms;
using WCClient.Forms;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 近期会话
    /// </summary>
    public partial class JsRecentChatOperationObject : JSObject
    {
        #region 发送文字

        private JObject ProcessData(string message_data,string text_message)
        {
            // Stays false unless the parsed is_error is false, so every failure path returns
            // "result": false.
            bool result = false;
            JObject dataJson;
            string action_type, error_text;
            bool is_empty, is_select;

            dataJson = new JObject();
            action_type = string.Empty;
            // Fetched up front because both early exits and the final fallback branch show this
            // same text.
            error_text = (string)TextHelper.GetText();

            // Only an exact empty string takes this exit; any other input goes on to the "select"
            // check and then to JSON parsing.
            is_empty = message_data == "";
            if (is_empty)
            {
                formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + error_text + "');");
                dataJson["result"] = result;
                return dataJson;
            }
            else
            {
                // string.Compare is case-sensitive, so "Select" does not match and would go on to
                // be parsed as JSON.
                is_select = string.Compare("select", message_data) == 0;
                if (is_select)
                {
                    dataJson["result"] = result;
                    formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + error_text + "');");
                    return dataJson;
                }
            }

            // The input must be a JSON object carrying a boolean is_error; otherwise the cast or
            // the index below throws rather than returning a result.
            dataJson = JsonConvert.DeserializeObject(message_data) as JObject;
            if (!(bool)dataJson["is_error"])
            {
                result = true;
            }
            else
            {
                // Used only by the log line; the branches below re-read action_type through
                // Convert.ToString.
                action_type = (string)CheckData.Check_String(dataJson["action_type"]);
                if (Convert.ToString(dataJson["action_type"]) == "web_file")
                {
                    // A text_message of exactly "mf" routes the failure to
                    // HandleSelectSendFailure, and any other value routes it to HandleSendFailure.
                    // Both cases then show the send-failed text.
                    if (string.Compare("mf", text_message) == 0)
                    {
                        HandleSelectSendFailure();
                    }
                    else
                    {
                        HandleSendFailure();
                    }
                    formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + GetSendFailedText() + "');");
                }
                else if (Convert.ToString(dataJson["action_type"]) == "photo")
                {
                    // A photo failure always uses HandleSendFailure, whatever text_message is.
                    HandleSendFailure();
                    formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + GetSendFailedText() + "');");
                }
                else if (Convert.ToString(dataJson["action_type"]) == "video_file")
                {
                    // A video_file failure calls no failure handler; it only shows the unsupported
                    // text.
                    formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + GetUnsupportedText() + "');");
                }
                else
                {
                    formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + error_text + "');");
                }
                // Logged for every is_error response, including unknown action types.
                LogHelper.Log("recent chat operation failed: " + action_type);
            }
            // The returned object is the parsed response itself, with "result" added or
            // overwritten.
            dataJson["result"] = result;
            return dataJson;
        }

        /// <summary>
        /// Shows the current TextHelper text through the same page call that ProcessData uses.
        /// </summary>
        private void ShowErrorText1()
        {
            formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + TextHelper.GetText() + "');");
        }

        private void ShowErrorText2()
        {
            formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + TextHelper.GetText() + "');");
        }

        private void ShowErrorText3()
        {
            formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + TextHelper.GetText() + "');");
        }

        private void ShowErrorText4()
        {
            formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + TextHelper.GetText() + "');");
        }

        private void ShowErrorText5()
        {
            formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + TextHelper.GetText() + "');");
        }

        private void ShowErrorText6()
        {
            // Unlike the others in this group, this one shows GetOtherErrorText instead of the
            // TextHelper text.
            formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + GetOtherErrorText() + "');");
        }

        private void ShowErrorText7()
        {
            formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + TextHelper.GetText() + "');");
        }
        #endregion

        #region 发送快消息

        private void QuickRecentChatMessage()
        {
            JObject dataJson;
            var aResultMsg = "";
            WCClient.Code.Models.TokenItem res;

            dataJson = new JObject();
            res = SettingCacheManager.GetWAccessToken(true);
            dataJson["access_token"] = res.access_token;
            // Blocks until the reply arrives. The reply is pasted unquoted into the script, so it
            // must be a valid JavaScript expression such as JSON.
            aResultMsg = formium.WeChatKfHttpRequest(REQ_RECENTLY_CHOICE_MESSAGE_SENDLIST, "GET", dataJson, "");
            // Checked after the request because the form can close while waiting, and BeginInvoke
            // on a form with no handle or a disposed form throws.
            if (!formium.IsHandleCreated || formium.IsDisposed)
            {
                return;
            }
            // Queues the script call on the form's thread and returns without waiting for it to
            // run.
            formium.BeginInvoke(new Action(delegate () {
                formium.Chromium.ExecuteJavascript("app.reply.setMsgData(" + aResultMsg + ");");
            }));
        }

        private void ShowErrorText8()
        {
            formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + TextHelper.GetText() + "');");
        }

        private void ShowErrorText9()
        {
            formium.Chromium.ExecuteJavascript("g_webPlugin.OperationResultStyle('" + TextHelper.GetText() + "');");
        }
        #endregion
    }
}
