using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Forms;

// JSObject函数调用的对象
namespace BrowserBridge
{
    internal partial class WeChatJsBridge : Chromium.WebBrowser.JSObject
    {
        private sealed partial class CallbackState
        {
            /// <summary>
            /// Posts the token request and reports one of three statuses to the window.
            /// </summary>
            internal void FetchToken()
            {
                try
                {
                    string api = ((frmSetting)this.Bridge.Host).WeChat_Token_WbHttpRequest(GetResourceString(141004), this.data, "");

                    // A reply equal to this resource string ends the call with no status report.
                    if (string.Compare(GetResourceString(25222), api) == 0)
                    {
                        return;
                    }

                    JObject data_result = JsonConvert.DeserializeObject(api) as JObject;
                    if (data_result == null)
                    {
                        this.Bridge.Host.BeginInvoke(new Action(this.Bridge.SendTertiaryStatus));
                        return;
                    }

                    // A true errno means failure.
                    bool request_ok = !CheckData.Check_Bool(data_result[Consts.result_key_errno]);

                    if (!this.Bridge.Host.IsHandleCreated || this.Bridge.Host.IsDisposed)
                    {
                        return;
                    }

                    if (request_ok)
                    {
                        this.Bridge.Host.BeginInvoke(new Action(this.Bridge.SendAlternateStatus));
                    }
                    else
                    {
                        this.Bridge.Host.BeginInvoke(new Action(this.Bridge.SendQuaternaryStatus));
                    }
                }
                catch (System.Exception ex)
                {
                    LogHelper.Log(GetResourceString(141288) + ex.ToString());
                }
            }

            private static string GetResourceString(int id)
            {
                return (string)StringResources.StringTable.uh64Pyi0bfp(id);
            }
        }

        private sealed class PageDataSyncWorker
        {
            public JObject data;
            public WeChatJsBridge Bridge;

            internal void SyncPageData()
            {
                try
                {
                    this.Bridge.Host.Chromium.Browser.GetFrame(Consts.js_root_frame_name).ExecuteJavaScript(GetResourceString(396110));

                    // Reuse the cached first-page result only when both the page key and multicall
                    // are zero, so the server round trip is skipped.
                    if (this.Bridge.previewPayload != null
                        && CheckData.Check_Int(this.data[GetResourceString(396162)]) == 0
                        && CheckData.Check_Long(this.data[Consts.api_request_key_multicall]) == 0)
                    {
                        this.Bridge.Host.BeginInvoke(new Action(this.PushNodeData));
                        return;
                    }

                    string api = ((frmSetting)this.Bridge.Host).WeChat_Token_WbHttpRequest(Consts.Server_PortalCommon, this.data, "");

                    if (string.Compare(GetResourceString(25222), api) == 0)
                    {
                        return;
                    }

                    JObject data_result = JsonConvert.DeserializeObject(api) as JObject;
                    if (data_result == null)
                    {
                        this.Bridge.Host.BeginInvoke(new Action(this.Bridge.SendCompletionStatus));
                        return;
                    }

                    // A true errno means failure.
                    bool request_ok = !CheckData.Check_Bool(data_result[Consts.result_key_errno]);

                    // This is checked after the request returns, since the form may have closed
                    // meanwhile and BeginInvoke needs a live handle.
                    if (!this.Bridge.Host.IsHandleCreated || this.Bridge.Host.IsDisposed)
                    {
                        return;
                    }

                    if (!request_ok)
                    {
                        this.Bridge.Host.BeginInvoke(new Action(this.Bridge.SendErrorStatus));
                        return;
                    }

                    // A data field that is not a JSON object ends the call here without calling
                    // the page.
                    JObject node = JsonConvert.DeserializeObject(data_result[Consts.result_errdata_key_data].ToString()) as JObject;
                    if (node == null)
                    {
                        return;
                    }

                    // Cache under exactly the condition checked above, so only a first-page,
                    // non-multicall result is ever reused.
                    if (CheckData.Check_Int(this.data[GetResourceString(396162)]) == 0
                        && CheckData.Check_Long(this.data[Consts.api_request_key_multicall]) == 0)
                    {
                        this.Bridge.previewPayload = node;
                    }

                    // The result is inserted as a JSON literal. The callback name sits inside
                    // single quotes, which is why it is escaped.
                    this.Bridge.Host.Chromium.Browser.GetFrame(Consts.js_root_frame_name).ExecuteJavaScript(@"javascript:LoadResource("
                           + JsonConvert.SerializeObject(node, Formatting.None, Consts.DateTimeConverter)
                           + @",'" + EscapeJsString(this.data[Consts.api_request_key_callback]) + @"');");
                }
                catch (System.Exception ex)
                {
                    LogHelper.Log(GetResourceString(141360) + ex.ToString());
                }
            }

            /// <summary>
            /// Sends the cached result with this request's callback, not the callback of the call
            /// that filled the cache.
            /// </summary>
            internal void PushNodeData()
            {
                this.Bridge.Host.Chromium.Browser.GetFrame(Consts.js_root_frame_name).ExecuteJavaScript(@"javascript:LoadResource("
                       + JsonConvert.SerializeObject(this.Bridge.previewPayload, Formatting.None, Consts.DateTimeConverter)
                       + @",'" + EscapeJsString(this.data[Consts.api_request_key_callback]) + @"');");
            }

            /// <summary>
            /// Backslashes are doubled first so the escapes added afterwards are not doubled again;
            /// for example a'b becomes a\'b. Null gives an empty string.
            /// </summary>
            private static string EscapeJsString(object value)
            {
                string text = Convert.ToString(value) ?? string.Empty;
                return text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
            }

            private static string GetResourceString(int id)
            {
                return (string)StringResources.StringTable.uh64Pyi0bfp(id);
            }
        }

        private sealed partial class ReadyWorker
        {
            public JObject data;
            public WeChatJsBridge Bridge;
        }
    }
}
