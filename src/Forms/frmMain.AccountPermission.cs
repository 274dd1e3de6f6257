/*
 * Nested helper classes of the main form that report a message's delivery result to the local
 * message cache and to the embedded browser page. dd.ccj builds the request parameters, makes a
 * blocking HTTP GET, reads one field of the JSON reply into a de's success flag, and posts de.ccl
 * to the form's UI thread. ccl then either writes 0 into the cached MessageItem or pushes a JSON
 * object carrying the value 2 into a named browser frame. dc.cch does the same with the values 4
 * and 3. db and most static members of dc and dd are thin wrappers that cast object arguments and
 * forward to library or helper calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;

namespace WCClient.Forms
{
    using Chromium;
    using Chromium.WebBrowser;
    using Net.HtmlUI;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Runtime.CompilerServices;
    using WCClient.Code.Models;

    public partial class frmMain : Formium
    {
        /// <summary>
        /// Static forwarders: each casts its object arguments to the concrete type and calls one
        /// library or helper member. A wrong argument type throws InvalidCastException at the cast,
        /// not inside the callee. NoInlining keeps every wrapper a separate call frame.
        /// </summary>
        private sealed class db
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetContent(object a) => ((MessageItem)a).content;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetContentType(object a) => ((MessageItem)a).contenttype;
            
            /// <summary>
            /// A null argument passes the string cast unchanged, so what happens on null is decided
            /// by CheckData.SupportTranslate.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool SupportTranslate(object value)
            {
                return CheckData.SupportTranslate((string)value);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool CheckAccountPermission(long value, EnumAccountPermission permission)
            {
                return PermissionHelper.CheckAccountPermission(value, permission);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object HtmlToText(object value)
            {
                return CheckData.HtmlToText((string)value);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetString(int value)
            {
                // Resolves a text by integer id. Every class here passes ids, never literals, so
                // equal ids such as 24206 in dc and de resolve to the same text through this
                // lookup.
                return eGKGIohuK8adWFBgua2.FOQOSLhbqvC0NQ6NWND.U9fJSWxMdrP(value);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object TextTranslate(object a, object b, object c)
            {
                return Translate.TextTranslate((string)a, (string)b, (string)c);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsNullOrEmpty(object value)
            {
                // True for both null and "". dd relies on this to treat a missing reply body like
                // an empty one.
                return string.IsNullOrEmpty((string)value);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetClientMsgId(object a) => ((MessageItem)a).clientmsgid;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object UrlEncode(object s)
            {
                return System.Web.HttpUtility.UrlEncode((string)s);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static long GetMessageSessionId(object a) => ((MessageItem)a).sessionid;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetVisitorId(object a) => ((SessionItem)a).visitorid;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetAccessWay(object a) => ((SessionItem)a).accessway;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static DateTime GetNow()
            {
                return DateTime.Now;
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ConcatArray(object value)
            {
                // string.Concat(object[]) calls ToString on each element and treats null elements
                // as empty. That is how dd puts a long tick count straight into the URL.
                return string.Concat((object[])value);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int Compare(object strA, object value)
            {
                // Culture-sensitive comparison returning 0 on equality. The callers use it only as
                // an equals test.
                return string.Compare((string)strA, (string)value);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object DeserializeJson(object value)
            {
                // Without a target type Newtonsoft returns a JToken-derived object, a JObject only
                // when the text is a JSON object. Malformed text throws JsonReaderException.
                return Newtonsoft.Json.JsonConvert.DeserializeObject((string)value);
            }
            
            /// <summary>
            /// The JObject indexer returns null when the property is absent rather than throwing.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetJsonValue(object a, object value) => ((JObject)a)[(string)value];
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool CheckBool(object value)
            {
                return CheckData.Check_Bool(value);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object CheckString(object value)
            {
                return CheckData.Check_String(value);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static long GetSessionId(object a) => ((SessionItem)a).sessionid;
            
            /// <summary>
            /// Queues the delegate on the control's UI thread and returns at once. It throws
            /// InvalidOperationException when no window handle exists yet, which is why callers
            /// check IsHandleCreated first.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object BeginInvoke(object a, object value) => ((Control)a).BeginInvoke((Delegate)value);
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsHandleCreated(object p) => ((Control)p).IsHandleCreated;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsDisposed(object p) => ((Control)p).IsDisposed;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object Concat(object a, object b)
            {
                return string.Concat((string)a, (string)b);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void Log(object message)
            {
                LogHelper.Log((string)message);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object Concat(object a, object b, object c)
            {
                return string.Concat((string)a, (string)b, (string)c);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetChromium(object a) => ((Formium)a).Chromium;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetBrowser(object a) => ((BrowserCore)a).Browser;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetFrame(object a, object b) => ((CfxBrowser)a).GetFrame((string)b);
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object SerializeJson(object a, Formatting b)
            {
                // With Formatting.None the JSON comes out on a single line, ready to be spliced
                // between the script prefix and suffix.
                return Newtonsoft.Json.JsonConvert.SerializeObject(a, b);
            }
            
            /// <summary>
            /// Runs the script text in the given frame. No result comes back to the caller.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ExecuteJavaScript(object a, object b) => ((CfxFrame)a).ExecuteJavaScript((string)b);
        }
        
        private sealed partial class dc
        {
            /// <summary>
            /// The constructor must call InitializeRuntime before the generated initializer on the
            /// next line. dd and de follow the same order.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public dc()
            {
                InitializeRuntime();
                eG9n5NT6BjVrecgcVc9t(this);
            }
            
            /// <summary>
            /// Writes the outcome for ccg.msg to the cache, keyed by prefix id 20170 + msgid +
            /// suffix id 584. For example, success == true stores 4 under key id 24206, and false
            /// stores 3.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void cch()
            {
                MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object>
                {
                    {
                        (string)GetString(24206),
                        success ? 4 : 3
                    }
                }, (string)Concat(GetString(20170), GetMsgId(ccg.msg), GetString(584)));
                // On success only the cache changes and the page is not told.
                if (success)
                {
                    return;
                }

                // On failure the page gets {clientmsgid key: clientmsgid, key 24206: 3}. These are
                // the same two keys that de.ccl sends with 2.
                JObject jObject = new JObject();
                AddProperty(jObject, GetString(25226), ToJsonString(GetClientMsgId(ccg.msg)));
                AddProperty(jObject, GetString(24206), ToJsonInt(3));
                // Walks from the form in ccg.ccd to its Chromium core, then its browser, then the
                // frame named by id 19116, and executes prefix 377348 + JSON + suffix 702 there.
                ExecuteJavaScript(GetFrame(GetBrowser(GetChromium(ccg.ccd)), GetString(19116)), Concat(GetString(377348), SerializeJson(jObject, Formatting.None), GetString(702)));
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitializeRuntime()
            {
                TNZvPVhRRm6mMevQi0K.Nj8IavhLShU56yYcATO.T6LZXk7z0jMUh();
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetString(int a)
            {
                return eGKGIohuK8adWFBgua2.FOQOSLhbqvC0NQ6NWND.U9fJSWxMdrP(a);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetMsgId(object a) => ((MessageItem)a).msgid;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object Concat(object a, object b, object c)
            {
                return string.Concat((string)a, (string)b, (string)c);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetClientMsgId(object a) => ((MessageItem)a).clientmsgid;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ToJsonString(object s)
            {
                return (JToken)(string)s;
            }
            
            /// <summary>
            /// JObject.Add throws ArgumentException if the property name is already present, so
            /// each key may be added only once per object.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void AddProperty(object a, object b, object c) => ((JObject)a).Add((string)b, (JToken)c);
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ToJsonInt(int sstate)
            {
                // Wraps the int as a JSON integer value, so the page receives a number, not a
                // string.
                return new JValue(sstate);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetChromium(object a) => ((Formium)a).Chromium;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetBrowser(object a) => ((BrowserCore)a).Browser;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetFrame(object a, object b) => ((CfxBrowser)a).GetFrame((string)b);
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object SerializeJson(object a, Formatting b)
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(a, b);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ExecuteJavaScript(object a, object b) => ((CfxFrame)a).ExecuteJavaScript((string)b);
        }

        private sealed partial class dd
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public dd()
            {
                InitializeRuntime();
                n0AP8kT6bMT9AEaWs0Hj(this);
            }
            
            /// <summary>
            /// Does the network round trip and hands the outcome to a new de on the UI thread. The
            /// HTTP call blocks whichever thread runs this method. Only the later UI work is
            /// marshalled through BeginInvoke.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ccj()
            {
                try
                {
                    frmMain.de dE = new frmMain.de();
                    // Links de back to this object, because ccl later reads clientmsgid and cci
                    // and writes data through cck.
                    dE.cck = this;
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    // Dictionary.Add throws on a duplicate key, so the four id texts must differ.
                    // sessionid is sent in decimal form, e.g. 1024 becomes "1024".
                    dictionary.Add((string)GetString(8570), GetSessionId(session).ToString());
                    dictionary.Add((string)GetString(8504), visitorid);
                    dictionary.Add((string)GetString(25226), clientmsgid);
                    dictionary.Add((string)GetString(14702), GetAccessWay(session).ToString());

                    // URL = ServerURL + text 88590 + AccountID + text 10704 + current tick count.
                    // The ticks make every call's URL different.
                    object[] ab = new object[5];
                    ab[0] = Config.ServerURL;
                    ab[1] = GetString(88590);
                    ab[2] = Config.AccountID;
                    ab[3] = GetString(10704);
                    ab[4] = GetNow().Ticks;
                    string requestURL = (string)ConcatArray(ab);

                    string responseBodyString = WCClient.Code.RequestCommon.HttpGetData(requestURL, (string)GetString(377974), dictionary);
                    // success starts false and stays false when the body is null or empty, when it
                    // equals text 27320, or when field 27346 checks as true.
                    dE.success = false;
                    // Compare(...) != 0 means the body differs from text 27320. Only then is it
                    // parsed as JSON.
                    if (!IsNullOrEmpty(responseBodyString) && Compare(GetString(27320), responseBodyString) != 0)
                    {
                        // If the reply is valid JSON but not an object, the as-cast gives null and
                        // the indexing inside GetJsonValue throws. Malformed JSON also throws.
                        // Either way control jumps to the catch, so no callback is posted.
                        JObject jObject = DeserializeJson(responseBodyString) as JObject;
                        // success becomes true only when field 27346 is present in a form that
                        // Check_Bool reads as false.
                        if (!CheckBool(GetJsonValue(jObject, GetString(27346))))
                        {
                            dE.success = true;
                        }
                    }

                    // Posts ccl only while the form cci has a live window handle. If the form was
                    // closed or never shown, neither the cache nor the page is updated.
                    if (IsHandleCreated(cci) && !IsDisposed(cci))
                    {
                        BeginInvoke(cci, new Action(dE.ccl));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the request, parsing or posting is logged as text 377996
                    // followed by the full exception text. The message's cached value is left
                    // unchanged.
                    Log(Concat(GetString(377996), ex.ToString()));
                }
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitializeRuntime()
            {
                TNZvPVhRRm6mMevQi0K.Nj8IavhLShU56yYcATO.T6LZXk7z0jMUh();
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetString(int a)
            {
                return eGKGIohuK8adWFBgua2.FOQOSLhbqvC0NQ6NWND.U9fJSWxMdrP(a);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static long GetSessionId(object s) => ((SessionItem)s).sessionid;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetAccessWay(object s) => ((SessionItem)s).accessway;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static DateTime GetNow()
            {
                return DateTime.Now;
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ConcatArray(object value)
            {
                return string.Concat((object[])value);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsNullOrEmpty(object value)
            {
                return string.IsNullOrEmpty((string)value);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int Compare(object strA, object value)
            {
                return string.Compare((string)strA, (string)value);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object DeserializeJson(object value)
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject((string)value);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetJsonValue(object a, object value) => ((JObject)a)[(string)value];
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool CheckBool(object value)
            {
                return CheckData.Check_Bool(value);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsHandleCreated(object a) => ((Control)a).IsHandleCreated;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsDisposed(object p) => ((Control)p).IsDisposed;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object BeginInvoke(object a, object b) => ((Control)a).BeginInvoke((Delegate)b);
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object Concat(object a, object b)
            {
                return string.Concat((string)a, (string)b);
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void Log(object message)
            {
                LogHelper.Log((string)message);
            }
        }

        private sealed partial class de
        {
            /// <summary>
            /// Resolves string ids for this class through a lookup separate from the GetString used
            /// by dc and dd. The ids passed to it, such as 24206 and 584, also appear in dc and dd.
            /// </summary>
            private static string tp5dxKTD7udbaMhMPIMO(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
            /// <summary>
            /// Same construction order as dc: runtime setup first, then the generated initializer.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public de()
            {
                InitializeRuntime();
                COiaSyTD8fyXDTpoht0q(this);
            }
            
            /// <summary>
            /// Runs on the UI thread after dd.ccj has set success. Unlike dc.cch, the cache key
            /// uses prefix 24220 with clientmsgid instead of prefix 20170 with msgid.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ccl()
            {
                // On success, key 24206 of the cached message is set to 0 and the page is not
                // notified.
                if (success)
                {
                    MessageCacheManager.UpdateCacheModel<MessageItem>(new Dictionary<string, object>
                    {
                        {
                            (string)tp5dxKTD7udbaMhMPIMO(24206),
                            0
                        }
                    }, (string)XLfIPZTDrpbR8Cg8T3Dv(tp5dxKTD7udbaMhMPIMO(24220), cck.clientmsgid, tp5dxKTD7udbaMhMPIMO(584)));
                    return;
                }

                // Replaces any earlier payload in the shared dd instance. After a failed run
                // cck.data holds exactly the two properties added below.
                cck.data = new JObject();
                yRxCEuTDkt5nUv3XeVuy(cck.data, tp5dxKTD7udbaMhMPIMO(25226), gRrJJKTDTSNMhQVC4vFU(cck.clientmsgid));
                // The value here is 2, where dc.cch sends 3. It is the only field of the payload
                // that differs from dc's.
                yRxCEuTDkt5nUv3XeVuy(cck.data, tp5dxKTD7udbaMhMPIMO(24206), gmFBTETDLYNnXysStw81(2));
                // Serializes cck.data without indentation and wraps it with the ids 377348 and 702
                // that dc.cch also uses. The script then runs in the frame named by 19116 of the
                // form cck.cci.
                t7dDnZTDU65hEGAVQGYT(C0ggNjTDwErpNiCTgDrH(vRnuunTDaTdfuKA3djJ4(SCy4igTDRJTu5h4LVLF9(cck.cci)), tp5dxKTD7udbaMhMPIMO(19116)), XLfIPZTDrpbR8Cg8T3Dv(tp5dxKTD7udbaMhMPIMO(377348), NHXjncTDcdVZftmxI63w(cck.data, Formatting.None), tp5dxKTD7udbaMhMPIMO(702)));
            }
            
            /// <summary>
            /// Identical in all three classes. It must run before a constructor's generated
            /// initializer.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitializeRuntime()
            {
                TNZvPVhRRm6mMevQi0K.Nj8IavhLShU56yYcATO.T6LZXk7z0jMUh();
            }
        }
    }
}
