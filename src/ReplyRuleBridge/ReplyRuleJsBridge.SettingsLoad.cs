/*
 * Loads settings data into a Chromium-hosted page. aol.exl asks the frmSetting host for data
 * through WeChat_Token_WbHttpRequest. It can reuse or fill the cached object exk.xu7RImqyOWj, and
 * it sends the result as JavaScript to one named frame. aom.exo sends a second request and passes
 * the parsed reply to aon.ApplyResult. Page and UI work is posted to the host control with
 * BeginInvoke.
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

namespace ReplyRuleBridge
{
    internal partial class ReplyRuleJsBridge : JSObject
    {
        /// <summary>
        /// Every JSON key, request argument, frame name and script fragment in these classes comes
        /// from this integer-id lookup, so a wrong id changes behaviour without a compile error.
        /// </summary>
        private static string GetText(int id)
        {
            return (string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(id);
        }

        private sealed partial class aol
        {
            internal void exl()
            {
                try
                {
                    ((WinFormium)exk.GOORILdwHvl).Chromium.Browser.GetFrame(GetText(19118)).ExecuteJavaScript(GetText(418952));

                    // A true reload flag clears both cached fields, so the reuse check below
                    // cannot return older data.
                    bool reload = CheckData.Check_Bool(data[GetText(418868)]);
                    if (reload)
                    {
                        exk.rW5RIn4wpiL = null;
                        exk.xu7RImqyOWj = null;
                    }

                    // The cache is reused only when there is no reload, a cache exists and all
                    // three filter values are zero. For example, if the first int filter is 3, a
                    // fresh request is always sent.
                    if (!reload
                        && exk.xu7RImqyOWj != null
                        && CheckData.Check_Int(data[GetText(418738)]) == 0
                        && CheckData.Check_Int(data[GetText(419050)]) == 0
                        && CheckData.Check_Long(data[GetText(418774)]) == 0L)
                    {
                        ((Control)exk.GOORILdwHvl).BeginInvoke(new Action(SendCachedResult));
                        // Returning here stops a second request from also writing to the page.
                        return;
                    }

                    string result = ((frmSetting)exk.GOORILdwHvl).WeChat_Token_WbHttpRequest(GetText(152066), data, "");
                    bool showData = false;
                    // A result equal to this sentinel text ends the call quietly, with no page
                    // update.
                    if (string.Compare(GetText(27406), result) == 0)
                    {
                        return;
                    }

                    // Invalid JSON throws and goes to the catch below. A JSON array or plain value
                    // becomes null through the as-cast.
                    JObject response = JsonConvert.DeserializeObject(result) as JObject;
                    if (response == null)
                    {
                        ((Control)exk.GOORILdwHvl).BeginInvoke(new Action(exk.MnSRI9Atbmc));
                        return;
                    }

                    // A false status means the payload is shown. A true status whose code matches
                    // this string resets the stored Weibo token before the handler below runs.
                    if (!CheckData.Check_Bool(response[GetText(27432)]))
                    {
                        showData = true;
                    }
                    else if (response[GetText(27450)].ToString() == GetText(27460))
                    {
                        SettingCacheManager.ResetWeiboAccessToken();
                    }

                    // Checked before any BeginInvoke, because posting to a control with no handle,
                    // or a disposed one, would throw.
                    if (!((Control)exk.GOORILdwHvl).IsHandleCreated || ((Control)exk.GOORILdwHvl).IsDisposed)
                    {
                        return;
                    }

                    if (!showData)
                    {
                        ((Control)exk.GOORILdwHvl).BeginInvoke(new Action(exk.oG1RI4ilUB9));
                        return;
                    }

                    JObject userData = JsonConvert.DeserializeObject(response[GetText(27486)].ToString()) as JObject;
                    if (userData == null)
                    {
                        return;
                    }

                    // Only an unfiltered result, with all three values zero, is stored, which
                    // matches the reuse test above. Filtered results never replace the cache.
                    if (CheckData.Check_Int(data[GetText(418738)]) == 0
                        && CheckData.Check_Int(data[GetText(419050)]) == 0
                        && CheckData.Check_Long(data[GetText(418774)]) == 0L)
                    {
                        exk.xu7RImqyOWj = userData;
                    }

                    ((WinFormium)exk.GOORILdwHvl).Chromium.Browser.GetFrame(GetText(19118)).ExecuteJavaScript(string.Concat(new object[]
                    {
                        GetText(419082),
                        JsonConvert.SerializeObject(userData, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }),
                        GetText(398348),
                        data[GetText(418856)],
                        GetText(8428)
                    }));
                }
                catch (Exception ex)
                {
                    // Exceptions are only logged, so the page gets no reply on failure.
                    LogHelper.Log(GetText(152892) + ex.ToString());
                }
            }

            /// <summary>
            /// Builds the same script as exl, but from the cached object. It also echoes the
            /// request's value for the same key, so the page can match the reply to its call.
            /// </summary>
            internal void SendCachedResult()
            {
                ((WinFormium)exk.GOORILdwHvl).Chromium.Browser.GetFrame(GetText(19118)).ExecuteJavaScript(string.Concat(new object[]
                {
                    GetText(419082),
                    JsonConvert.SerializeObject(exk.xu7RImqyOWj, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }),
                    GetText(398348),
                    data[GetText(418856)],
                    GetText(8428)
                }));
            }
        }

        private sealed class aom
        {
            public JObject data;
            public ReplyRuleJsBridge exn;

            internal void exo()
            {
                try
                {
                    // A sentinel result ends the call without touching the UI, as in exl.
                    string result = ((frmSetting)exn.GOORILdwHvl).WeChat_Token_WbHttpRequest(GetText(152006), data, "");
                    if (string.Compare(GetText(27406), result) == 0)
                    {
                        return;
                    }

                    // The handler keeps the parsed reply and a back-reference to this object, so
                    // ApplyResult can reach the host later on the UI thread.
                    aon handler = new aon();
                    handler.owner = this;
                    handler.jobj = JsonConvert.DeserializeObject(result) as JObject;

                    if (!((Control)exn.GOORILdwHvl).IsHandleCreated || ((Control)exn.GOORILdwHvl).IsDisposed)
                    {
                        return;
                    }

                    // A null parse result is reported only after the handle check, so nothing is
                    // posted to a dead control.
                    if (handler.jobj == null)
                    {
                        ((Control)exn.GOORILdwHvl).BeginInvoke(new Action(exn.dGCRIr7Wpl7));
                        return;
                    }

                    ((Control)exn.GOORILdwHvl).BeginInvoke(new Action(handler.ApplyResult));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(GetText(152976) + ex.ToString());
                }
            }
        }

        private sealed partial class aon
        {
            public JObject jobj;
            public aom owner;

            internal void ApplyResult()
            {
                // A true status runs a single script that embeds a string from the helper call and
                // stops there.
                if (CheckData.Check_Bool(jobj[GetText(27432)]))
                {
                    ((WinFormium)owner.exn.GOORILdwHvl).Chromium.ExecuteJavascript(GetText(42766) + (string)eslSGY2aQl3Z6mnO3s.nnnBNf9h5mMQxMZnoU.XdR9IMpVDT() + GetText(8428));
                    return;
                }

                ((WinFormium)owner.exn.GOORILdwHvl).Chromium.ExecuteJavascript(GetText(118184) + (string)Qi8yMu0AYgqWG3hoxR0u() + GetText(8428));
                // Otherwise a second script goes to the named frame, embedding the raw ToString
                // text of the reply's payload field.
                rjFlMu0AsZfsIW3v8TLk(
                    eNo79f0ASoyIiI9INvjJ(mWWTTV0AkxSioNwY8juG(((WinFormium)owner.exn.GOORILdwHvl).Chromium), GetText(19118)),
                    GetText(419134) + jobj[GetText(27486)].ToString() + GetText(702));
            }
        }
    }
}
