/*
 * Static helpers cast object arguments to concrete WinForms, Chromium, file, string and JSON
 * types, and each forwards a single member access or call. The two nested request classes use the
 * settings form held in owner.cqGmlQ9xE9S to send their data over HTTP, then report the outcome
 * back on the form's UI thread through BeginInvoke. SaveRequest only chooses an owner callback
 * from the response. QueryRequest also renders the returned payload into a named page frame. It
 * keeps that payload in owner.sanmlUywkMP, so a later query whose two numeric fields are zero can
 * render it without a new request.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Chromium;
using Chromium.Remote;
using Chromium.Event;
using System.IO;
using System.Xml;
using System.Runtime.CompilerServices;

namespace DalmeRia.Webform
{
    internal partial class SettingScriptObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Casting fails with InvalidCastException for any object that is not a FileDialog, and a
        /// null argument fails with NullReferenceException when FileName is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDialogFileName(object dialog)
        {
            return ((System.Windows.Forms.FileDialog)dialog).FileName;
        }

        /// <summary>
        /// Length is the file size in bytes, read from the FileInfo passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetFileLength(object file)
        {
            return ((System.IO.FileInfo)file).Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetChromium(object form)
        {
            return ((Net.HtmlUI.WinFormium)form).Chromium;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHostValueA()
        {
            return dPLra1TnifENTVx3da.HEshcCKRJchEuMRVOB.IiDqINbMEt();
        }

        /// <summary>
        /// string.Concat treats a null part as empty, so ("a", null, "c") gives "ac". A non-string
        /// argument throws InvalidCastException before concatenation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThree(object first, object second, object third)
        {
            return string.Concat(((string)first), ((string)second), ((string)third));
        }

        /// <summary>
        /// Returns the boolean result of ExecuteJavascript unchanged, so callers decide what a
        /// false result means.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ExecuteBrowserScript(object browserCore, object script)
        {
            return ((Chromium.WebBrowser.BrowserCore)browserCore).ExecuteJavascript(((string)script));
        }

        /// <summary>
        /// String equality compares by value and ordinally. Two nulls are equal, but null and ""
        /// are not.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TextEquals(object left, object right)
        {
            return ((string)left) == ((string)right);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHostValueB()
        {
            return dPLra1TnifENTVx3da.HEshcCKRJchEuMRVOB.vfN3ygb6IP();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppValueA()
        {
            return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppValueB()
        {
            return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.bKG6DM7QKo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppValueC()
        {
            return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.MQJ6C9iUfv();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBrowser(object browserCore)
        {
            return ((Chromium.WebBrowser.BrowserCore)browserCore).Browser;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFrame(object browser, object frameName)
        {
            // Looks the frame up by name on the browser, passing through whatever GetFrame returns
            // for a name that is not present.
            return ((Chromium.CfxBrowser)browser).GetFrame(((string)frameName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExecuteFrameScript(object frame, object script)
        {
            ((Chromium.CfxFrame)frame).ExecuteJavaScript(((string)script));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppValueD()
        {
            return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.aYQJLogsEj();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ParseJson(object json)
        {
            // Without a target type, DeserializeObject returns a JObject, a JArray or a primitive,
            // depending on the JSON text, so callers must check the type they get.
            return Newtonsoft.Json.JsonConvert.DeserializeObject(((string)json));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ToBool(object value)
        {
            return WCClient.Code.Common.CheckData.Check_Bool(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool HasHandle(object control)
        {
            // Control.BeginInvoke throws when the control's handle has not been created, so this
            // and IsControlDisposed are the checks to make before marshalling work to it.
            return ((System.Windows.Forms.Control)control).IsHandleCreated;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsControlDisposed(object control)
        {
            return ((System.Windows.Forms.Control)control).IsDisposed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BeginInvokeOn(object control, object method)
        {
            // Queues the delegate on the control's UI thread and returns an IAsyncResult at once,
            // without waiting for the delegate to run.
            return ((System.Windows.Forms.Control)control).BeginInvoke(((System.Delegate)method));
        }

        private static string ResourceText(int id)
        {
            // Looks a text up by its numeric id and casts the result to string. Every use of the
            // same id in this class yields the same text.
            return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
        }

        /// <summary>
        /// Holds the JSON to send and the script object whose form and callbacks Run uses.
        /// </summary>
        private sealed class SaveRequest
        {
            public Newtonsoft.Json.Linq.JObject data;
            public SettingScriptObject owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void Run()
            {
                // The whole request path sits in this try, so any exception, including invalid
                // JSON in the response, is logged instead of escaping Run.
                try
                {
                    WCClient.Forms.frmSetting form = (WCClient.Forms.frmSetting)owner.cqGmlQ9xE9S;
                    string response = form.WeChat_Token_WbHttpRequest(ResourceText(153344), data, "");
                    // A response equal to this fixed text ends Run with no callback at all.
                    if (string.Compare(ResourceText(27596), response) == 0)
                    {
                        return;
                    }

                    // The "as" cast turns a response that parses to an array or a primitive into
                    // null, which then takes the failure callback.
                    Newtonsoft.Json.Linq.JObject result = Newtonsoft.Json.JsonConvert.DeserializeObject(response) as Newtonsoft.Json.Linq.JObject;
                    if (result == null)
                    {
                        form.BeginInvoke(new System.Action(owner.PVKmZ2MwW0v));
                        return;
                    }

                    bool flagNotSet = !WCClient.Code.Common.CheckData.Check_Bool(result[ResourceText(27622)]);
                    // If the form is closing or was never shown, no callback is queued, because
                    // BeginInvoke would throw on it.
                    if (!form.IsHandleCreated || form.IsDisposed)
                    {
                        return;
                    }

                    // Only one of the two owner callbacks is queued, chosen by the boolean read
                    // from the response.
                    if (flagNotSet)
                    {
                        form.BeginInvoke(new System.Action(owner.IsnmZ8k3mXt));
                    }
                    else
                    {
                        form.BeginInvoke(new System.Action(owner.vjYmZeC2tT5));
                    }
                }
                catch (System.Exception ex)
                {
                    // Logs a fixed prefix followed by the full exception text, including the stack
                    // trace.
                    WCClient.Code.Common.LogHelper.Log(ResourceText(153570) + ex.ToString());
                }
            }
        }

        private sealed partial class QueryRequest
        {
            /// <summary>
            /// Request data. Two of its numeric fields decide whether the cached payload can be
            /// reused, and a third is passed to the page script.
            /// </summary>
            public Newtonsoft.Json.Linq.JObject data;
            public SettingScriptObject owner;

            /// <summary>
            /// Resolves the frame by name each time it is called, so it uses the browser the
            /// owner's form holds at that moment.
            /// </summary>
            private Chromium.CfxFrame GetPageFrame()
            {
                return ((Net.HtmlUI.WinFormium)owner.cqGmlQ9xE9S).Chromium.Browser.GetFrame(ResourceText(19246));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void Run()
            {
                try
                {
                    // Runs this script in the frame before any cache check or request.
                    GetPageFrame().ExecuteJavaScript(ResourceText(424350));

                    // Example: after one successful query with both fields zero, a second query
                    // whose two fields are also zero skips the HTTP call and renders the cached
                    // payload on the UI thread.
                    if (owner.sanmlUywkMP != null
                        && WCClient.Code.Common.CheckData.Check_Int(data[ResourceText(424402)]) == 0
                        && WCClient.Code.Common.CheckData.Check_Long(data[ResourceText(424438)]) == 0L)
                    {
                        ((System.Windows.Forms.Control)owner.cqGmlQ9xE9S).BeginInvoke(new System.Action(RenderCached));
                        return;
                    }

                    WCClient.Forms.frmSetting form = (WCClient.Forms.frmSetting)owner.cqGmlQ9xE9S;
                    // Uses the same request, empty-response and parse checks as SaveRequest, but
                    // with a different resource id.
                    string response = form.WeChat_Token_WbHttpRequest(ResourceText(153310), data, "");
                    if (string.Compare(ResourceText(27596), response) == 0)
                    {
                        return;
                    }

                    Newtonsoft.Json.Linq.JObject result = Newtonsoft.Json.JsonConvert.DeserializeObject(response) as Newtonsoft.Json.Linq.JObject;
                    if (result == null)
                    {
                        form.BeginInvoke(new System.Action(owner.uI9mZRvlM6s));
                        return;
                    }

                    bool flagNotSet = !WCClient.Code.Common.CheckData.Check_Bool(result[ResourceText(27622)]);
                    if (!form.IsHandleCreated || form.IsDisposed)
                    {
                        return;
                    }

                    // When the response flag reads true, the owner callback is queued and nothing
                    // is rendered. The payload is used only when the flag is false.
                    if (!flagNotSet)
                    {
                        form.BeginInvoke(new System.Action(owner.ljEmZypBwIt));
                        return;
                    }

                    // The field holds JSON as text, so it is parsed a second time. If the field is
                    // missing, the indexer returns null and ToString throws, and the catch handles
                    // it.
                    Newtonsoft.Json.Linq.JObject payload = Newtonsoft.Json.JsonConvert.DeserializeObject(result[ResourceText(27676)].ToString()) as Newtonsoft.Json.Linq.JObject;
                    if (payload == null)
                    {
                        return;
                    }

                    // Only a query whose two fields are both zero replaces the cache. Other
                    // queries render their payload but leave the cache as it was.
                    if (WCClient.Code.Common.CheckData.Check_Int(data[ResourceText(424402)]) == 0
                        && WCClient.Code.Common.CheckData.Check_Long(data[ResourceText(424438)]) == 0L)
                    {
                        owner.sanmlUywkMP = payload;
                    }

                    // The script is built from a prefix, the compact payload JSON with dates
                    // written by DateTimeConverter, a separator, the data field's text (empty when
                    // missing), and a suffix. It runs directly from this thread rather than
                    // through BeginInvoke.
                    GetPageFrame().ExecuteJavaScript(string.Concat(
                        ResourceText(424454),
                        Newtonsoft.Json.JsonConvert.SerializeObject(payload, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonConverter[] { WCClient.Code.Consts.DateTimeConverter }),
                        ResourceText(404250),
                        data[ResourceText(424520)]?.ToString(),
                        ResourceText(8526)));
                }
                catch (System.Exception ex)
                {
                    hrBry0VvdxqDqsFrSlM2(WvE1ySVvJCCfH98DQ31c(ResourceText(153642), ex.ToString()));
                }
            }

            /// <summary>
            /// Builds the same script as the live path, but from the cached payload. It is queued
            /// with BeginInvoke and has no try block, so any error surfaces on the form's UI
            /// thread.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void RenderCached()
            {
                GetPageFrame().ExecuteJavaScript(string.Concat(
                    ResourceText(424454),
                    Newtonsoft.Json.JsonConvert.SerializeObject(owner.sanmlUywkMP, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonConverter[] { WCClient.Code.Consts.DateTimeConverter }),
                    ResourceText(404250),
                    data[ResourceText(424520)]?.ToString(),
                    ResourceText(8526)));
            }
        }
    }
}
