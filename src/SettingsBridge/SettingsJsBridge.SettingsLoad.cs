/*
 * Loads settings into a browser-hosted settings page and pushes them into it as script. `aoy.faj`
 * runs an opening script and may clear two cached objects on `fai`. It then either replays the
 * cached settings through `fak` or sends a request through the form's HTTP helper. It parses the
 * JSON reply and injects the settings by executing a script in a named frame. Page updates from a
 * reply are marshalled to the form's UI thread with `BeginInvoke`. `aoz.fam` sends a second kind
 * of request and hands the parsed reply to an `apa`, whose `fao` runs on the UI thread and picks
 * its script by a flag in the reply.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;

namespace SettingsBridge
{
    internal partial class SettingsJsBridge : Chromium.WebBrowser.JSObject
    {
        private sealed partial class aoy
        {
            /// <summary>
            /// Its result is only side effects on the page and on `fai`'s cached objects; it
            /// returns nothing.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void faj()
            {
                try
                {
                    // This script runs before the cache check and before any request.
                    RunScript(GetString(424616));
                    // A true flag in `data` drops both cached objects, so the request below is
                    // always sent.
                    if (CheckData.Check_Bool(data[GetString(424532)]))
                    {
                        fai.a28ml3QC8qe = null;
                        fai.zLGmlqumgs4 = null;
                    }
                    Control form = (Control)fai.cqGmlQ9xE9S;
                    // The cache is replayed only when all three counters in `data` are zero, which
                    // is the same condition under which it is stored below; no request is sent in
                    // that case.
                    if (fai.zLGmlqumgs4 != null && AllCountersZero())
                    {
                        form.BeginInvoke(new Action(fak));
                        return;
                    }

                    // This call blocks, and a reply equal to the looked-up sentinel string ends
                    // the method silently.
                    string result = ((WCClient.Forms.frmSetting)fai.cqGmlQ9xE9S).WeChat_Token_WbHttpRequest(GetString(153126), data, "");
                    if (string.Compare(GetString(27596), result) == 0)
                        return;

                    JObject jobject = JsonConvert.DeserializeObject(result) as JObject;
                    // A reply that is not a JSON object is handed to a form method on the UI
                    // thread instead.
                    if (jobject == null)
                    {
                        form.BeginInvoke(new Action(fai.I7DmZsvyZpm));
                        return;
                    }

                    // `failed` is the negation of the reply's boolean field.
                    bool failed = !CheckData.Check_Bool(jobject[GetString(27622)]);
                    if (!failed && jobject[GetString(27640)].ToString() == GetString(27650))
                        SettingCacheManager.ResetWeiboAccessToken();

                    // `BeginInvoke` needs a live window handle, so nothing is queued once the form
                    // is gone.
                    if (!form.IsHandleCreated || form.IsDisposed)
                        return;

                    if (!failed)
                    {
                        form.BeginInvoke(new Action(fai.cq3mZaPHctf));
                        return;
                    }

                    // This field holds JSON text, so it is parsed a second time; anything that is
                    // not an object stops here.
                    JObject settings = JsonConvert.DeserializeObject(jobject[GetString(27676)].ToString()) as JObject;
                    if (settings == null)
                        return;

                    if (AllCountersZero())
                    {
                        fai.zLGmlqumgs4 = new JObject();
                        fai.zLGmlqumgs4 = settings;
                    }
                    // The script is built from a prefix, the compact settings JSON with the shared
                    // date converter, a separator, a value from `data` and a suffix. If that value
                    // is null, it joins as an empty string.
                    RunScript(string.Concat(new string[]
                    {
                        GetString(424746),
                        JsonConvert.SerializeObject(settings, Newtonsoft.Json.Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }),
                        GetString(404250),
                        data[GetString(424520)]?.ToString(),
                        GetString(8526)
                    }));
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed, so the page receives no settings on
                    // failure.
                    LogHelper.Log(GetString(153952) + ex.ToString());
                }
            }

            /// <summary>
            /// `fak` builds the same script as the end of `faj`, but from the cached object. It is
            /// queued to the UI thread.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void fak()
            {
                RunScript(string.Concat(new string[]
                {
                    GetString(424746),
                    JsonConvert.SerializeObject(fai.zLGmlqumgs4, Newtonsoft.Json.Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }),
                    GetString(404250),
                    data[GetString(424520)]?.ToString(),
                    GetString(8526)
                }));
            }

            /// <summary>
            /// Two ints and one long are read from `data`; all must be zero.
            /// </summary>
            private bool AllCountersZero()
            {
                return CheckData.Check_Int(data[GetString(424402)]) == 0
                    && CheckData.Check_Int(data[GetString(424714)]) == 0
                    && CheckData.Check_Long(data[GetString(424438)]) == 0L;
            }

            /// <summary>
            /// The script runs in the named frame of the browser held by the form's Chromium host.
            /// </summary>
            private void RunScript(string script)
            {
                Chromium.CfxBrowser browser = (Chromium.CfxBrowser)((Chromium.WebBrowser.BrowserCore)((Net.HtmlUI.WinFormium)fai.cqGmlQ9xE9S).Chromium).Browser;
                browser.GetFrame(GetString(19246)).ExecuteJavaScript(script);
            }

            /// <summary>
            /// Looks up a string by its numeric id.
            /// </summary>
            private static string GetString(int id)
            {
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }

        private sealed class aoz
        {
            public JObject data;
            public SettingsJsBridge fal;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void fam()
            {
                try
                {
                    // The same helper is used with a different request id from `faj`.
                    string str = ((WCClient.Forms.frmSetting)fal.cqGmlQ9xE9S).WeChat_Token_WbHttpRequest(GetString(153066), data, "");
                    if (string.Compare(GetString(27596), str) == 0)
                        return;

                    // An `apa` carries this instance and the parsed reply across to the UI-thread
                    // callback.
                    apa apa = new apa();
                    apa.fan = this;
                    apa.jobj = JsonConvert.DeserializeObject(str) as JObject;

                    Control form = (Control)fal.cqGmlQ9xE9S;
                    // The form is checked before the null reply, so nothing is queued after
                    // disposal even for a bad reply.
                    if (!form.IsHandleCreated || form.IsDisposed)
                        return;

                    if (apa.jobj == null)
                    {
                        form.BeginInvoke(new Action(fal.M1wmZccGKH8));
                        return;
                    }
                    form.BeginInvoke(new Action(apa.fao));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(GetString(154036) + ex.ToString());
                }
            }

            private static string GetString(int id)
            {
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }

        private sealed partial class apa
        {
            public JObject jobj;
            public SettingsJsBridge.aoz fan;

            /// <summary>
            /// When the flag is true, a single script with an externally supplied value runs.
            /// Otherwise, one script runs, then a second that embeds the reply field's text
            /// unescaped.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void fao()
            {
                if (CheckData.Check_Bool(jobj[GetString(27622)]))
                {
                    A99ogBV6dARVNT7nsm70(GetChromium(), string.Concat(GetString(43056), (string)LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S(), GetString(8526)));
                    return;
                }
                A99ogBV6dARVNT7nsm70(GetChromium(), string.Concat(GetString(119420), (string)JPi8asV6hNcIbgGxxDKj(), GetString(8526)));
                CF6vdpV65Qkn7prFy9ty(IYH9CVV6HLxG9gylDaD4(XCHOK3V6wWyiTd0XHdG6(GetChromium()), GetString(19246)), string.Concat(GetString(424798), jobj[GetString(27676)].ToString(), GetString(702)));
            }

            /// <summary>
            /// Reaches the form through the owning `aoz`'s bridge.
            /// </summary>
            private object GetChromium()
            {
                return ((Net.HtmlUI.WinFormium)fan.fal.cqGmlQ9xE9S).Chromium;
            }

            private static string GetString(int id)
            {
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }
    }
}
