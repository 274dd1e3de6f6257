/*
 * Bridges a settings page in the embedded Chromium browser to server calls made by the host
 * settings form. ScriptContext.ProcessResponse requests settings, caches the unfiltered result on
 * the bridge and pushes it into a named frame as a script call. TokenContext.FetchToken runs a
 * second request and hands the parsed reply to BrowserCallHelpers.ReportResult on the UI thread.
 * Browser work after each request goes through BeginInvoke on the host control, and each request
 * path writes exceptions to the log instead of rethrowing them.
 */
using System;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Forms;

namespace BrowserBridge
{
    internal partial class WeChatJsBridge : JSObject
    {
        private sealed partial class ScriptContext
        {
            internal void ProcessResponse()
            {
                try
                {
                    ((WinFormium)Bridge.Host).Chromium.Browser.GetFrame(GetResourceString(16998)).ExecuteJavaScript(GetResourceString(396376));

                    // A true flag in the request clears both bridge-level caches, so the check
                    // below cannot reuse an older config.
                    if (CheckData.Check_Bool(data[GetResourceString(396292)]))
                    {
                        Bridge.currentPayload = null;
                        Bridge.cachedConfig = null;
                    }

                    // A cached config is reused only when all three numeric request fields are
                    // zero, the same condition under which it is stored below; any nonzero value
                    // always makes a fresh request.
                    if (Bridge.cachedConfig != null
                        && CheckData.Check_Int(data[GetResourceString(396162)]) == 0
                        && CheckData.Check_Int(data[GetResourceString(396474)]) == 0
                        && CheckData.Check_Long(data[GetResourceString(396198)]) == 0L)
                    {
                        ((Control)Bridge.Host).BeginInvoke(new Action(SendSettingsToPage));
                        return;
                    }

                    // A response equal to this resource string ends the call silently, with no
                    // status sent to the page.
                    string response = ((frmSetting)Bridge.Host).WeChat_Token_WbHttpRequest(GetResourceString(140786), data, "");
                    bool success = false;
                    if (string.Compare(GetResourceString(25222), response) == 0)
                    {
                        return;
                    }

                    // The cast gives null when the response does not parse to a JSON object, such
                    // as an array. That null case reports failure to the page.
                    JObject result = JsonConvert.DeserializeObject(response) as JObject;
                    Control host = (Control)Bridge.Host;
                    if (result == null)
                    {
                        host.BeginInvoke(new Action(Bridge.SendFailedStatus));
                        return;
                    }

                    // A false flag means success. When the flag is set, a matching code
                    // additionally resets the stored Weibo token, and the page is then told the
                    // call was skipped.
                    if (!CheckData.Check_Bool(result[GetResourceString(25248)]))
                    {
                        success = true;
                    }
                    else if (result[GetResourceString(25266)].ToString() == GetResourceString(25276))
                    {
                        SettingCacheManager.ResetWeiboAccessToken();
                    }

                    // This check comes after the network call, because the form can close or lose
                    // its handle while the request is running, and BeginInvoke needs a live
                    // handle.
                    if (!host.IsHandleCreated || host.IsDisposed)
                    {
                        return;
                    }

                    if (!success)
                    {
                        host.BeginInvoke(new Action(Bridge.SendSkippedStatus));
                        return;
                    }

                    // The settings field is read as text and parsed again, so it may hold a JSON
                    // string as well as an object.
                    JObject settings = JsonConvert.DeserializeObject(result[GetResourceString(25302)].ToString()) as JObject;
                    if (settings == null)
                    {
                        return;
                    }

                    // Only the query with all three fields at zero is cached, so filtered results
                    // never replace the default config.
                    if (CheckData.Check_Int(data[GetResourceString(396162)]) == 0
                        && CheckData.Check_Int(data[GetResourceString(396474)]) == 0
                        && CheckData.Check_Long(data[GetResourceString(396198)]) == 0L)
                    {
                        // Caching this object lets the early return above skip the next identical
                        // unfiltered request.
                        Bridge.cachedConfig = settings;
                    }

                    ((WinFormium)Bridge.Host).Chromium.Browser.GetFrame(GetResourceString(16998)).ExecuteJavaScript(string.Concat(
                        GetResourceString(396506),
                        JsonConvert.SerializeObject(settings, Formatting.None, new JsonConverter[] { WCClient.Code.Consts.DateTimeConverter }),
                        GetResourceString(378506),
                        data[GetResourceString(396280)],
                        GetResourceString(7868)));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(string.Concat(GetResourceString(141670), ex.ToString()));
                }
            }

            /// <summary>
            /// Runs on the UI thread through BeginInvoke. It builds the same script as the end of
            /// ProcessResponse, but from the cached config, and uses this request's field from data
            /// so the reply reaches the caller that asked.
            /// </summary>
            internal void SendSettingsToPage()
            {
                ((WinFormium)Bridge.Host).Chromium.Browser.GetFrame(GetResourceString(16998)).ExecuteJavaScript(string.Concat(
                    GetResourceString(396506),
                    JsonConvert.SerializeObject(Bridge.cachedConfig, Formatting.None, new JsonConverter[] { WCClient.Code.Consts.DateTimeConverter }),
                    GetResourceString(378506),
                    data[GetResourceString(396280)],
                    GetResourceString(7868)));
            }

            internal static string GetResourceString(int id)
            {
                return (string)StringResources.StringTable.uh64Pyi0bfp(id);
            }
        }

        /// <summary>
        /// Carries one token request's payload and its owning bridge into a background call.
        /// </summary>
        private sealed class TokenContext
        {
            public JObject data;
            public WeChatJsBridge Bridge;

            internal void FetchToken()
            {
                try
                {
                    // The request mirrors the settings call, but with a different endpoint string
                    // and the same silent-return sentinel.
                    string response = ((frmSetting)Bridge.Host).WeChat_Token_WbHttpRequest(GetResourceString(140726), data, "");
                    if (string.Compare(GetResourceString(25222), response) == 0)
                    {
                        return;
                    }

                    // The helper carries the parsed reply and this context to the UI-thread
                    // callback, since BeginInvoke here takes a parameterless Action.
                    BrowserCallHelpers helpers = new BrowserCallHelpers();
                    helpers.Parent = this;
                    helpers.jobj = JsonConvert.DeserializeObject(response) as JObject;

                    Control host = (Control)Bridge.Host;
                    if (!host.IsHandleCreated || host.IsDisposed)
                    {
                        return;
                    }

                    // Unlike ProcessResponse, the handle check comes first, so a closed form gets
                    // no status even when parsing failed.
                    if (helpers.jobj == null)
                    {
                        host.BeginInvoke(new Action(Bridge.SendPendingStatus));
                        return;
                    }
                    host.BeginInvoke(new Action(helpers.ReportResult));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(string.Concat(GetResourceString(141754), ex.ToString()));
                }
            }

            internal static string GetResourceString(int id)
            {
                return (string)StringResources.StringTable.uh64Pyi0bfp(id);
            }
        }

        private sealed partial class BrowserCallHelpers
        {
            public JObject jobj;
            public TokenContext Parent;

            /// <summary>
            /// Runs on the UI thread. It branches on the same flag as the settings reply: when the
            /// flag is set, it runs one script; otherwise it runs a different script and then
            /// passes the reply's data field to the named frame.
            /// </summary>
            internal void ReportResult()
            {
                if (CheckData.Check_Bool(jobj[GetResourceString(25248)]))
                {
                    ExecuteScript(GetChromium(Parent.Bridge.Host), ConcatThree(GetResourceString(40136), GetHostInstance(), GetResourceString(7868)));
                    return;
                }

                ExecuteScript(GetChromium(Parent.Bridge.Host), ConcatThree(GetResourceString(109888), GetLatestHost(), GetResourceString(7868)));
                ExecuteJavaScriptOnFrame(
                    GetFrame13(GetBrowser(GetChromium(Parent.Bridge.Host)), GetResourceString(16998)),
                    ConcatThree(GetResourceString(396558), jobj[GetResourceString(25302)].ToString(), GetResourceString(500)));
            }

            internal static string GetResourceString(int id)
            {
                return (string)StringResources.StringTable.uh64Pyi0bfp(id);
            }
        }
    }
}
