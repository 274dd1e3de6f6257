/*
 * Nested helper classes of JsWeChatMediaObject hold state for work that ends by pushing a message
 * back into the embedded Chromium page. bbi.fyx reads request fields from the data JObject and the
 * file chosen in ofd, then builds a compact JSON header and a URL stamped with the current time.
 * It checks file size against limits picked by the request type and uploads the file as it is,
 * compressed, or as a thumbnail. It then parses the reply and hands one of four callbacks to the
 * host control. bbh.fyv checks a reply's status field and runs one of two scripts in the page;
 * callers must set the public fields before calling either method.
 */
namespace WCClient.Code.JSObjects
{
    using Chromium;
    using Chromium.WebBrowser;
    using Net.HtmlUI;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Web;
    using System.Windows.Forms;
    using WCClient.Code.Common;

    public partial class JsWeChatMediaObject : JSObject
    {
        private sealed partial class bbg
        {
            /// <summary>
            /// Each bbg wrapper takes plain object arguments and casts them to the browser types,
            /// so a wrong argument type throws InvalidCastException at run time instead of failing
            /// to compile.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool ExecuteJavascript(object a, object b) => ((BrowserCore)a).ExecuteJavascript((string)b);
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetBrowser(object a) => ((BrowserCore)a).Browser;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetFrame(object a, object b) => ((CfxBrowser)a).GetFrame((string)b);
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void ExecuteFrameJavaScript(object a, object b) => ((Chromium.CfxFrame)a).ExecuteJavaScript((string)b);
        }
        private sealed partial class bbh
        {
            /// <summary>
            /// Reply that fyv inspects; it must be set before fyv runs, because casting a null
            /// field and indexing it throws NullReferenceException.
            /// </summary>
            public JObject jobj;
            /// <summary>
            /// fyv follows fyu.fys.fyq.t91mn9Y1bgq to reach the WinFormium whose Chromium runs the
            /// script, so every link in that chain must be non-null.
            /// </summary>
            public JsWeChatMediaObject.bbg fyu;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bbh()
            {
                // The shared static setup runs first, and both the bbh and bbi constructors call
                // it in the same order before their second step.
                InitializeRuntime();
                BIIBrBLh3MRZd0VMIhCd(this);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void fyv()
            {
                // The same key is read and checked twice, once for each allowed value; a match on
                // either one picks the result message, and any other value, including a missing
                // item, falls through to the fallback.
                if (StringEquals(CheckString(GetItem(jobj, GetString(27640))), GetString(111918))
                    || StringEquals(CheckString(GetItem(jobj, GetString(27640))), GetString(111874)))
                {
                    // Every script in this file is built as the prefix GetString(43056), then a
                    // message, then the suffix GetString(8526); returning here keeps the fallback
                    // script from running too.
                    ExecuteJavascript(GetChromium(fyu.fys.fyq.t91mn9Y1bgq), Concat(GetString(43056), GetResultMessage(), GetString(8526)));
                    return;
                }

                ExecuteJavascript(GetChromium(fyu.fys.fyq.t91mn9Y1bgq), Concat(GetString(43056), GetFallbackMessage(), GetString(8526)));
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeRuntime()
            {
                xH9tvwxJnsDCtkH0Lky.o10EGHx5vXlCcljxNex.S2w9VvgzN5M4q();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetString(int a)
            {
                return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(a);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetItem(object a, object b) => ((JObject)a)[(string)b];
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CheckString(object a)
            {
                return WCClient.Code.Common.CheckData.Check_String(a);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool StringEquals(object a, object b)
            {
                // String == is an ordinal, case-sensitive comparison; two nulls compare equal, and
                // null never equals a non-null string.
                return (string)a == (string)b;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetChromium(object a) => ((WinFormium)a).Chromium;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetResultMessage()
            {
                return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.UoPABbvbAW();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object Concat(object a, object b, object c)
            {
                return string.Concat((string)a, (string)b, (string)c);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool ExecuteJavascript(object a, object b) => ((BrowserCore)a).ExecuteJavascript((string)b);
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetFallbackMessage()
            {
                return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S();
            }
        }
        private sealed partial class bbi
        {
            /// <summary>
            /// Request fields sent from the page; fyx reads eight values from it by key.
            /// </summary>
            public JObject data;
            /// <summary>
            /// Dialog whose FileName gives the full path that is uploaded and whose SafeFileName
            /// gives the name sent in the JSON header.
            /// </summary>
            public OpenFileDialog ofd;
            /// <summary>
            /// Owning object; its t91mn9Y1bgq control is both the browser host for error scripts
            /// and the target for the final callbacks.
            /// </summary>
            public JsWeChatMediaObject fyw;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bbi()
            {
                InitializeRuntime();
                oW92joLhiFdktAMNiDUS(this);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void fyx()
            {
                // request_base keeps the request type and a link back to this object, so the
                // closure object built after the upload can reach both.
                JsWeChatMediaObject.bbj request_base = new JsWeChatMediaObject.bbj();
                request_base.fyy = this;

                // value3 is read under key 417910 but written into json under key 105738, the same
                // key later used to read request_base.type from data.
                string value1 = (string)CheckString(GetItem(data, GetString(9410)));
                string value2 = (string)CheckString(GetItem(data, GetString(137564)));
                string value3 = (string)CheckString(GetItem(data, GetString(417910)));
                string value4 = (string)CheckString(GetItem(data, GetString(38230)));
                string value5 = (string)CheckString(GetItem(data, GetString(9424)));
                string value6 = (string)CheckString(GetItem(data, GetString(12492)));

                string title = string.Empty;
                // title is SafeFileName with its last extension removed: for "photo.v2.jpg"
                // LastIndexOf gives 8 and Substring(0, 8) gives "photo.v2"; a name with no dot
                // leaves title empty, and ".jpg" also gives an empty title.
                if (LastIndexOf(GetSafeFileName(ofd), '.') > -1)
                {
                    title = (string)Substring(GetSafeFileName(ofd), 0, LastIndexOf(GetSafeFileName(ofd), '.'));
                }

                // JObject.Add throws ArgumentException when a key is already present, so the nine
                // keys below must all be distinct.
                JObject json = new JObject();
                AddProperty(json, GetString(9410), ToStringToken(value1));
                AddProperty(json, GetString(137564), ToStringToken(value2));
                AddProperty(json, GetString(38230), ToStringToken(value4));
                AddProperty(json, GetString(105738), ToStringToken(value3));
                AddProperty(json, GetString(8364), ToStringToken(GetSafeFileName(ofd)));
                AddProperty(json, GetString(59440), ToStringToken(title));
                AddProperty(json, GetString(9424), ToStringToken(value5));
                AddProperty(json, GetString(12492), ToStringToken(value6));
                // OperatorID goes in as a numeric token, not a string, so it serializes without
                // quotes.
                AddProperty(json, GetString(401604), ToLongToken(Config.OperatorID));

                Dictionary<string, string> headers = new Dictionary<string, string>();
                // The JSON is serialized without indentation and then URL-encoded, which escapes
                // spaces, quotes and non-ASCII characters before it goes into a header value.
                headers.Add((string)GetString(10712), (string)((json == null) ? null : UrlEncode(Serialize(json, Formatting.None))));
                // The URL ends with DateTime.Now.Ticks (100-nanosecond units), so two calls made
                // at different moments get different URLs.
                string[] parts = new string[] { Config.ServerURL, (string)GetString(10726), Config.AccountID.ToString(), (string)GetString(10802), GetNow().Ticks.ToString() };
                string url = (string)ConcatAll(parts);

                string response = string.Empty;
                // The type decides which size limits apply and whether any image processing
                // happens.
                request_base.type = (string)CheckString(GetItem(data, GetString(105738)));
                string path = (string)GetFileName(ofd);
                // FileInfo.Length throws FileNotFoundException if the chosen path no longer exists
                // when the size is read.
                FileInfo picinfo = new FileInfo(path);

                // A type that matches GetString(121272) only checks KF_Size_Max and sends the file
                // unchanged; every other type goes through the picture size tiers.
                if (StringEquals(request_base.type, GetString(121272)))
                {
                    // The check is strictly greater-than, so a file exactly at the limit is still
                    // uploaded.
                    if (GetLength(picinfo) > Config.KF_Size_Max)
                    {
                        // When the file is too large, only a script message is shown, and the
                        // method returns before any request is sent.
                        ExecuteJavascript(GetChromium(fyw.t91mn9Y1bgq), Concat(GetString(43056), GetKfSizeExceededMessage(), GetString(8526)));
                        return;
                    }

                    response = RequestCommon.HttpGetData(url, (string)GetString(137582), path, headers);
                }
                else
                {
                    // The rejection check comes first, so compression and thumbnailing only ever
                    // apply to files at or under Send_Pic_Size_Max.
                    if (GetLength(picinfo) > Config.Send_Pic_Size_Max)
                    {
                        ExecuteJavascript(GetChromium(fyw.t91mn9Y1bgq), Concat(GetString(43056), GetSizeExceededMessage(), GetString(8526)));
                        return;
                    }

                    // Files above Pic_Normal_Size_Max are reworked before upload: above
                    // Pic_Size_Max they become an 800 by 1024 thumbnail, otherwise they are
                    // recompressed at level 50.
                    if (GetLength(picinfo) > Config.Pic_Normal_Size_Max)
                    {
                        byte[] buff = null;
                        if (GetLength(picinfo) > Config.Pic_Size_Max)
                        {
                            buff = CImageLibrary.GetThumbnail(path, 800, 1024);
                        }
                        else
                        {
                            buff = (byte[])CompressToBytes(path, 50L);
                        }

                        // This overload sends the processed bytes but still receives the original
                        // path along with them.
                        response = RequestCommon.HttpGetData(url, (string)GetString(137582), buff, path, headers);
                    }
                    else
                    {
                        response = RequestCommon.HttpGetData(url, (string)GetString(137582), path, headers);
                    }
                }

                // string.Compare returns 0 on a match and uses the current culture; a reply equal
                // to GetString(27596) ends the method without any callback or message.
                if (CompareStrings(GetString(27596), response) == 0)
                {
                    return;
                }

                // cs pairs the parsed reply with request_base so that cs.fza can use both when it
                // runs later.
                JsWeChatMediaObject.bbk cs = new JsWeChatMediaObject.bbk();
                cs.fyz = request_base;
                // DeserializeObject returns a JObject only for a JSON object, so an array or a
                // bare value leaves jobj null through "as". Malformed text throws
                // JsonReaderException instead.
                cs.jobj = Deserialize(response) as JObject;

                // Nothing is handed to the control if its window handle does not exist or if the
                // second check on the same control returns true.
                if (!IsHandleCreated(fyw.t91mn9Y1bgq) || QM7gwKLwaZripjl89Vm2(fyw.t91mn9Y1bgq))
                {
                    return;
                }

                // A reply that is not a JSON object routes to fyw.xL2m5Rd8K6o.
                if (cs.jobj == null)
                {
                    jHihqxLwLcXtP6meNYXd(fyw.t91mn9Y1bgq, new Action(fyw.xL2m5Rd8K6o));
                    return;
                }

                // When the check on the item under key 27622 fails, cs.fza runs, and it receives
                // the reply and the request type through cs.
                if (!SXybA5LwR6BQu8bAswFq(GetItem(cs.jobj, GetString(27622))))
                {
                    jHihqxLwLcXtP6meNYXd(fyw.t91mn9Y1bgq, new Action(cs.fza));
                    return;
                }

                // The status key and the value 111874 are the same pair bbh.fyv accepts, and the
                // two branches here pick between two separate methods on fyw.
                if (StringEquals(CheckString(GetItem(cs.jobj, GetString(27640))), GetString(111874)))
                {
                    jHihqxLwLcXtP6meNYXd(fyw.t91mn9Y1bgq, new Action(fyw.nDtm5yVjfoP));
                }
                else
                {
                    jHihqxLwLcXtP6meNYXd(fyw.t91mn9Y1bgq, new Action(fyw.bxUm5tWXvCD));
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeRuntime()
            {
                xH9tvwxJnsDCtkH0Lky.o10EGHx5vXlCcljxNex.S2w9VvgzN5M4q();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetString(int a)
            {
                return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(a);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetItem(object a, object b) => ((JObject)a)[(string)b];
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CheckString(object a)
            {
                return WCClient.Code.Common.CheckData.Check_String(a);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSafeFileName(object a) => ((OpenFileDialog)a).SafeFileName;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int LastIndexOf(object a, char b) => ((string)a).LastIndexOf(b);
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object Substring(object a, int b, int c) => ((string)a).Substring(b, c);
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ToStringToken(object a)
            {
                // The implicit string-to-JToken conversion wraps the value in a JValue, and it
                // does not parse it as JSON.
                return (JToken)(string)a;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void AddProperty(object a, object b, object c) => ((JObject)a).Add((string)b, (JToken)c);
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ToLongToken(long a)
            {
                // A long becomes an integer JValue, and JSON output writes it without quotes.
                return (JToken)a;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object Serialize(object a, Formatting b)
            {
                return JsonConvert.SerializeObject(a, b);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object UrlEncode(object a)
            {
                return HttpUtility.UrlEncode((string)a);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static System.DateTime GetNow()
            {
                // Local time is used; only its Ticks value reaches the URL.
                return DateTime.Now;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ConcatAll(object a)
            {
                // The parts are joined with no separator, so ServerURL and the fixed segments must
                // carry any slashes or query characters themselves.
                return string.Concat((string[])a);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetFileName(object a) => ((FileDialog)a).FileName;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool StringEquals(object a, object b)
            {
                return (string)a == (string)b;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static long GetLength(object a) => ((System.IO.FileInfo)a).Length;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetChromium(object a) => ((WinFormium)a).Chromium;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetKfSizeExceededMessage()
            {
                return dPLra1TnifENTVx3da.HEshcCKRJchEuMRVOB.vfN3ygb6IP();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object Concat(object a, object b, object c)
            {
                return string.Concat((string)a, (string)b, (string)c);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool ExecuteJavascript(object a, object b) => ((BrowserCore)a).ExecuteJavascript((string)b);
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSizeExceededMessage()
            {
                return dPLra1TnifENTVx3da.HEshcCKRJchEuMRVOB.NB2hQnQZ0I();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object CompressToBytes(object a, long level)
            {
                // The level is passed through unchanged; fyx always passes 50.
                return WCClient.Code.Common.CImageLibrary.CompressToBytes((string)a, level);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int CompareStrings(object a, object b)
            {
                return string.Compare((string)a, (string)b);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object Deserialize(object a)
            {
                return JsonConvert.DeserializeObject((string)a);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsHandleCreated(object a) => ((System.Windows.Forms.Control)a).IsHandleCreated;
        }
    }
}
