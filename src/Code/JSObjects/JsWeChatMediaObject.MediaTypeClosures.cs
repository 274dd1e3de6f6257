/*
 * Nested helper classes of JsWeChatMediaObject that carry state for deferred work. bbl.fzc sends a
 * request through its owner's t91mn9Y1bgq.WeChatHttpRequest and parses the JSON reply. Depending
 * on the reply's fields, it posts one of the owner's callbacks, or a bbn's fzf, to the UI thread
 * with BeginInvoke. bbk.fza picks a script prefix by the type tag held in bbj, escapes one or two
 * string fields of its JObject, and runs the joined script in a named frame of the Chromium
 * browser reached through bbj.fyy.fyw.t91mn9Y1bgq. Every literal text comes from a runtime lookup
 * by integer id.
 */
using Chromium.WebBrowser;
using System;
using System.Linq;
using Chromium;
using Net.HtmlUI;
using System.Drawing.Imaging;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code;
using WCClient.Code.Common;


namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        private sealed partial class bbi
        {
        }

        /// <summary>
        /// Pairs the type tag that bbk.fza branches on with the bbi reference that leads to the
        /// browser.
        /// </summary>
        private sealed class bbj
        {
            /// <summary>
            /// Compared with == against looked-up texts, so matching is ordinal and case-sensitive;
            /// a null or unmatched tag falls through to the final else branch of fza.
            /// </summary>
            public string type;
            public JsWeChatMediaObject.bbi fyy;
        }

        private sealed class bbk
        {
            /// <summary>
            /// The source object whose fields are read by key; each value passes through
            /// CheckData.Check_String before the string cast.
            /// </summary>
            public JObject jobj;
            public JsWeChatMediaObject.bbj fyz;

            /// <summary>
            /// Branches come in two shapes: two-field branches join the escaped values of two keys
            /// with a separator text, and one-field branches first strip three substrings from a
            /// single value. For example, a tag equal to the first text yields prefix + escaped
            /// first + separator + escaped second + suffix.
            /// </summary>
            internal void fza()
            {
                if (fyz.type == GetText(86916))
                {
                    string first = (string)CheckData.Check_String(jobj[GetText(27676)]);
                    string second = (string)CheckData.Check_String(jobj[GetText(27640)]);
                    // The script is built by plain concatenation, so the escaping of the inserted
                    // values is what keeps them inside the script's string literals.
                    fyz.fyy.fyw.t91mn9Y1bgq.Chromium.Browser.GetFrame(GetText(19246)).ExecuteJavaScript(
                        string.Concat(new string[] { GetText(438196), EscapeJs(first), GetText(9674), EscapeJs(second), GetText(8526) }));
                }
                else if (fyz.type == GetText(102896))
                {
                    string first = (string)CheckData.Check_String(jobj[GetText(27676)]);
                    string second = (string)CheckData.Check_String(jobj[GetText(27640)]);
                    fyz.fyy.fyw.t91mn9Y1bgq.Chromium.Browser.GetFrame(GetText(19246)).ExecuteJavaScript(
                        string.Concat(new string[] { GetText(425362), EscapeJs(first), GetText(9674), EscapeJs(second), GetText(8526) }));
                }
                else if (fyz.type == GetText(155050))
                {
                    // The three Replace calls remove every occurrence of each substring, in order,
                    // from the raw value before escaping, so they match the unescaped text.
                    string value = ((string)CheckData.Check_String(jobj[GetText(27676)])).Replace(GetText(1028), "").Replace(GetText(412940), "").Replace(GetText(332190), "");
                    fyz.fyy.fyw.t91mn9Y1bgq.Chromium.Browser.GetFrame(GetText(19246)).ExecuteJavaScript(
                        string.Concat(GetText(438230), EscapeJs(value), GetText(8526)));
                }
                else if (fyz.type == GetText(307758))
                {
                    string first = (string)CheckData.Check_String(jobj[GetText(27676)]);
                    string second = (string)CheckData.Check_String(jobj[GetText(27640)]);
                    fyz.fyy.fyw.t91mn9Y1bgq.Chromium.Browser.GetFrame(GetText(19246)).ExecuteJavaScript(
                        string.Concat(new string[] { GetText(438286), EscapeJs(first), GetText(9674), EscapeJs(second), GetText(8526) }));
                }
                else if (fyz.type == GetText(121272))
                {
                    string first = (string)CheckData.Check_String(jobj[GetText(27676)]);
                    string second = (string)CheckData.Check_String(jobj[GetText(27640)]);
                    fyz.fyy.fyw.t91mn9Y1bgq.Chromium.Browser.GetFrame(GetText(19246)).ExecuteJavaScript(
                        string.Concat(new string[] { GetText(438346), EscapeJs(first), GetText(9674), EscapeJs(second), GetText(8526) }));
                }
                else if (fyz.type == GetText(188078))
                {
                    string value = ((string)CheckData.Check_String(jobj[GetText(27676)])).Replace(GetText(1028), "").Replace(GetText(412940), "").Replace(GetText(332190), "");
                    fyz.fyy.fyw.t91mn9Y1bgq.Chromium.Browser.GetFrame(GetText(19246)).ExecuteJavaScript(
                        string.Concat(GetText(438410), EscapeJs(value), GetText(8526)));
                }
                else if (fyz.type == GetText(52192))
                {
                    string first = (string)CheckData.Check_String(jobj[GetText(27676)]);
                    string second = (string)CheckData.Check_String(jobj[GetText(27640)]);
                    fyz.fyy.fyw.t91mn9Y1bgq.Chromium.Browser.GetFrame(GetText(19246)).ExecuteJavaScript(
                        string.Concat(new string[] { GetText(425430), EscapeJs(first), GetText(9674), EscapeJs(second), GetText(8526) }));
                }
                else if (fyz.type == GetText(52198))
                {
                    string value = ((string)CheckData.Check_String(jobj[GetText(27676)])).Replace(GetText(1028), "").Replace(GetText(412940), "").Replace(GetText(332190), "");
                    fyz.fyy.fyw.t91mn9Y1bgq.Chromium.Browser.GetFrame(GetText(19246)).ExecuteJavaScript(
                        string.Concat(GetText(438468), EscapeJs(value), GetText(8526)));
                }
                else
                {
                    // Default branch, reached for any tag not matched above, including null.
                    string value = ((string)CheckData.Check_String(jobj[GetText(27676)])).Replace(GetText(1028), "").Replace(GetText(412940), "").Replace(GetText(332190), "");
                    fyz.fyy.fyw.t91mn9Y1bgq.Chromium.Browser.GetFrame(GetText(19246)).ExecuteJavaScript(
                        string.Concat(GetText(139654), EscapeJs(value), GetText(8526)));
                }
            }

            private static string EscapeJs(string s)
            {
                if (s == null)
                {
                    return s;
                }
                // Starts at the input length; each escaped character adds five extra characters,
                // and the builder grows as needed.
                System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
                foreach (char c in s)
                {
                    if (c < 0x20 || c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
                    {
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
                return sb.ToString();
            }

            /// <summary>
            /// Resolves an integer id to its text through the runtime lookup and casts the result
            /// to string.
            /// </summary>
            private static string GetText(int id)
            {
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }

        private sealed partial class bbl
        {
            /// <summary>
            /// Sent as the body of the WeChatHttpRequest call in fzc.
            /// </summary>
            public JObject data;
            public JsWeChatMediaObject fzb;

            /// <summary>
            /// Runs off the UI thread and hands every UI work item to BeginInvoke; any exception,
            /// including invalid JSON or a missing key, ends in the catch block.
            /// </summary>
            internal void fzc()
            {
                try
                {
                    // Shares the parsed reply and a back-reference to this object with the bbn
                    // created below, which reads them through fze.
                    JsWeChatMediaObject.bbm state = new JsWeChatMediaObject.bbm();
                    state.fzd = this;
                    string response = fzb.t91mn9Y1bgq.WeChatHttpRequest(GetText(152930), data, "");
                    bool showMedia = false;
                    state.jData = null;
                    // A reply equal to the sentinel text ends the call with nothing posted.
                    if (string.Compare(GetText(27596), response) == 0)
                    {
                        return;
                    }
                    // Non-object JSON such as an array becomes null through the as cast, while
                    // text that is not JSON at all throws into the catch.
                    state.jData = JsonConvert.DeserializeObject(response) as JObject;
                    if (state.jData == null)
                    {
                        fzb.t91mn9Y1bgq.BeginInvoke(new Action(fzb.iYpm5W3tOc5));
                        return;
                    }
                    // When Check_Bool yields true but the second field does not match, nothing is
                    // posted and the method ends.
                    if (CheckData.Check_Bool(state.jData[GetText(27622)]))
                    {
                        // A missing key yields a null token, so ToString throws into the catch.
                        if (state.jData[GetText(27640)].ToString() == GetText(150020))
                        {
                            fzb.t91mn9Y1bgq.BeginInvoke(new Action(fzb.saDm5Cb780G));
                            return;
                        }
                    }
                    else
                    {
                        showMedia = true;
                    }
                    // BeginInvoke needs a live window handle, so the media path stops when the
                    // control has none or is disposed.
                    if (!fzb.t91mn9Y1bgq.IsHandleCreated || fzb.t91mn9Y1bgq.IsDisposed)
                    {
                        return;
                    }
                    if (showMedia)
                    {
                        JsWeChatMediaObject.bbn media = new JsWeChatMediaObject.bbn();
                        media.fze = state;
                        media.jother = new JObject();
                        // The nested field is read as text and parsed a second time, so it must
                        // hold a JSON object; a missing field throws, and a non-object result
                        // posts nothing.
                        media.jother = JsonConvert.DeserializeObject(media.fze.jData[GetText(162012)].ToString()) as JObject;
                        if (media.jother != null)
                        {
                            fzb.t91mn9Y1bgq.BeginInvoke(new Action(media.fzf));
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // The full exception text goes, with a looked-up label, to these helpers; fzc
                    // then returns normally and its caller sees no exception.
                    wSFrD1LwsHqh1AC8lm4e(jC7xypLwif20G81C0pjj(GetText(181882), ex.ToString()));
                }
            }

            /// <summary>
            /// Same id-to-text lookup as in bbk.
            /// </summary>
            private static string GetText(int id)
            {
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }
    }
}
