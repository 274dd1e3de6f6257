/*
 * Marshals mini-app requests between page-supplied JSON and an HTTP call made through the settings
 * form, then reports results back into the embedded browser. The nested classes ti and tk each
 * copy selected fields from obj into a string dictionary and send it with MiniHttpRequest. They
 * record success and parsed data in a state object. They then queue that object's callback onto
 * the form's UI thread with BeginInvoke. The static one-line wrappers cover casts, string joins
 * and library calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Chromium;
using Chromium.WebBrowser;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Net.HtmlUI;
using Chromium.Remote;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;
using System.Runtime.CompilerServices;
using System.Web;

namespace MiniAppBridge
{
    internal partial class MiniAppJsBridge : Chromium.WebBrowser.JSObject
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object cqJbsD7nsH1VddiO1oGb(object a, object b)
        {
            // Plain concatenation; a null operand acts as an empty string, but an object that is
            // not a string throws InvalidCastException.
            return ((string)a) + ((string)b);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object B03mND7nO6LmmSDpdDuD(object a, object b)
        {
            return System.IO.Path.Combine((string)a, (string)b);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object XY2iUH7ncm7rTVIWibP8()
        {
            return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.p0tSBTGZBY();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult AkJ5To7nK0olTgXtx9m9(object a)
        {
            return ((Form)a).ShowDialog();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool KFbl3F7nkSTyl6CIxi2a(object a)
        {
            return System.IO.File.Exists((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object X7vrB57nFpQDyDr3rXJC()
        {
            return dPLra1TnifENTVx3da.HEshcCKRJchEuMRVOB.Ntc3nrhSKc();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object MhKakT7nDi5e5ZCXhC6y(object a)
        {
            // Uses Json.NET's explicit string conversion, which wraps the string in a JValue
            // rather than parsing it as JSON.
            return (JToken)((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void cxdcDV7nY5UiKHNROjWN(object a, object b, object c)
        {
            ((JObject)a).Add((string)b, (JToken)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int Rprkj37nBRG1LCBfobFl(object a)
        {
            return ((List<OperatorItem>)a).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object NKyyCD7njHg4kMV599NV(object a)
        {
            // Serializes any object into a token tree with the default JsonSerializer settings.
            return JToken.FromObject(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool YjHaVY7nQt7ixpfmf56r(object a)
        {
            return ((Control)a).IsHandleCreated;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CmtOti7n4nbXJVPFfySF(object a)
        {
            return ((Control)a).IsDisposed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object wXT5WM7nnhqkOFAgvbml(object a, object b)
        {
            // Queues the delegate on the thread that owns the control's handle and returns at once
            // without waiting for it to run.
            return ((Control)a).BeginInvoke((Delegate)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void VpA1Bt7nXHCbxo6I9yvZ(object a)
        {
            LogHelper.Log((string)a);
        }

        /// <summary>
        /// Carries the request JSON (obj) and the bridge (dkb) into dkc; dkc is built to run as a
        /// single job.
        /// </summary>
        private sealed class ti
        {
            public JObject obj;
            public MiniAppJsBridge dkb;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void dkc()
            {
                // Any exception here, such as a missing key making obj[...] null before ToString,
                // is only logged, and no script reaches the page.
                try
                {
                    PostResultState result = new PostResultState();
                    result.owner = this;

                    // Five fields are copied by key from obj, with each JSON value turned into its
                    // string form.
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add(GetText(9410), obj[GetText(9410)].ToString());
                    dictionary.Add(GetText(261628), obj[GetText(261628)].ToString());
                    dictionary.Add(GetText(9448), obj[GetText(9448)].ToString());
                    dictionary.Add(GetText(392776), obj[GetText(392776)].ToString());
                    dictionary.Add(GetText(59376), obj[GetText(59376)].ToString());

                    // The same bridge object is later cast to WinFormium in PostResult, so it must
                    // be both types or a cast throws.
                    frmSetting form = (frmSetting)this.dkb.OtBm3wPiLJk;
                    string value = form.MiniHttpRequest(GetText(401776), dictionary, "", "");

                    result.success = false;
                    result.jData = null;

                    // A reply equal to this fixed string counts as a failed request, so jData
                    // stays null and success stays false.
                    if (string.Compare(GetText(27596), value) != 0)
                    {
                        result.jData = JsonConvert.DeserializeObject(value) as JObject;
                        // A true flag marks an error reply. One particular error code also clears
                        // the cached access token.
                        if (CheckData.Check_Bool(result.jData[GetText(27622)]))
                        {
                            string code = CheckData.Check_String(result.jData[GetText(27640)]);
                            if (code == GetText(27650))
                            {
                                SettingCacheManager.ResetAPPKFAccessToken();
                            }
                        }
                        else
                        {
                            // On success, the nested payload field replaces the whole reply as
                            // jData.
                            result.jData = JsonConvert.DeserializeObject<JObject>(result.jData[GetText(27676)].ToString());
                            long num = CheckData.Check_Long(result.jData[GetText(65190)]);
                            long num2 = CheckData.Check_Long(result.jData[GetText(59376)]);
                            // Ceiling division gives the page count. For example, 25 items with 10
                            // per page gives 25 % 10 = 5, so 25 / 10 + 1 = 3 pages, while 20 items
                            // gives exactly 2. A zero page size throws DivideByZeroException,
                            // which the catch below logs.
                            if (num % num2 != 0L)
                            {
                                result.jData.Add(GetText(204502), num / num2 + 1L);
                            }
                            else
                            {
                                result.jData.Add(GetText(204502), num / num2);
                            }
                            result.success = true;
                        }
                    }

                    // BeginInvoke throws if the handle does not exist yet, so in that case, or
                    // after disposal, the result is silently dropped.
                    if (form.IsHandleCreated && !form.IsDisposed)
                    {
                        form.BeginInvoke(new Action(result.PostResult));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(GetText(401802) + ex.ToString());
                }
            }

            private static string GetText(int id)
            {
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }

        private sealed class PostResultState
        {
            public bool success;
            public JObject jData;
            public ti owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void PostResult()
            {
                WinFormium form = (WinFormium)this.owner.dkb.OtBm3wPiLJk;
                if (this.success)
                {
                    form.Chromium.Browser.GetFrame(GetText(19246)).ExecuteJavaScript(GetText(401866) + JsonConvert.SerializeObject(this.jData) + GetText(702));
                }
                else
                {
                    form.Chromium.ExecuteJavascript(GetText(43056) + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.MQJ6C9iUfv() + GetText(8526));
                }
            }

            private static string GetText(int id)
            {
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }

        private sealed partial class tk
        {
            /// <summary>
            /// Same pattern as ti, but it sends seven fields to a different endpoint.
            /// </summary>
            public JObject obj;
            public MiniAppJsBridge dkf;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void dkg()
            {
                try
                {
                    tm result = new tm();
                    result.dkh = this;

                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add(GetText(9410), obj[GetText(9410)].ToString());
                    dictionary.Add(GetText(261628), obj[GetText(261628)].ToString());
                    dictionary.Add(GetText(9448), obj[GetText(9448)].ToString());
                    dictionary.Add(GetText(8364), obj[GetText(8364)].ToString());
                    dictionary.Add(GetText(122654), obj[GetText(122654)].ToString());
                    dictionary.Add(GetText(25554), obj[GetText(25554)].ToString());
                    // Only this field is URL-encoded before sending; the other six go as raw
                    // strings.
                    dictionary.Add(GetText(8346), HttpUtility.UrlEncode(obj[GetText(8346)].ToString()));

                    frmSetting form = (frmSetting)this.dkf.OtBm3wPiLJk;
                    string value = form.MiniHttpRequest(GetText(401928), dictionary, "", "");

                    result.success = false;
                    result.jData = null;

                    // The arguments are in the opposite order from ti, which does not matter
                    // because only inequality is tested.
                    if (string.Compare(value, GetText(27596)) != 0)
                    {
                        result.jData = JsonConvert.DeserializeObject<JObject>(value);
                        // Here jData keeps the whole reply even when the error flag is set, so the
                        // callback receives the error body as well.
                        if (!CheckData.Check_Bool(result.jData[GetText(27622)]))
                        {
                            result.success = true;
                        }
                    }

                    if (form.IsHandleCreated && !DQdxGkonBcNPrUjc49Sb(form))
                    {
                        GrPgA1onjskqrZHNf56b(form, new Action(result.dki));
                    }
                }
                catch (Exception exception)
                {
                    // Failures are logged through wrapper helpers with a fixed prefix plus the
                    // exception text.
                    QymXXBon4TkEwYfAn2N3(E9s3N5onQLFYNva5llEY(GetText(401946), exception.ToString()));
                }
            }

            private static string GetText(int id)
            {
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }
    }

}
