/*
 * Reports the result of a request made through the owning form back into the embedded Chromium
 * page as JavaScript. PageHideState sends the request, reads the JSON reply and records success or
 * an error text in a ResponseCallback, which it queues onto the form's UI thread. ResultHolder
 * runs the same success/failure scripting for its own context. Each script is assembled from
 * looked-up string pieces wrapped around a value.
 */
using System;
using System.Windows.Forms;
using WCClient.Forms;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using StringTable = n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu;
namespace ScriptBridge
{
    internal partial class JsonCallbackBridge : JSObject
    {
        private sealed partial class ResultHolder
        {
            internal void Run()
            {
                WinFormium form = (WinFormium)this.Context.Owner.GOORILdwHvl;
                bool flag = this.success;
                if (flag)
                {
                    // On success, a script runs on the main page, then the context data goes as
                    // compact JSON to a frame fetched by name.
                    form.Chromium.ExecuteJavascript(LookupString(118184) + ValueProvider.ouD9dECSnb() + LookupString(8428));
                    form.Chromium.Browser.GetFrame(LookupString(19118)).ExecuteJavaScript(LookupString(419564) + JsonConvert.SerializeObject(this.Context.data, Formatting.None) + LookupString(702));
                    return;
                }
                // The failure path runs a single script and leaves the frame untouched.
                string back = ValueProvider.XdR9IMpVDT();
                form.Chromium.ExecuteJavascript(LookupString(42766) + back + LookupString(8428));
            }

            private static string LookupString(int id)
            {
                // The table returns an object, so the cast assumes every id maps to a string.
                return (string)StringTable.Mp4RidGITrB(id);
            }
        }

        private sealed class PageHideState
        {
            public JObject data;
            public JsonCallbackBridge Owner;

            internal void Execute()
            {
                try
                {
                    ResponseCallback callback = new ResponseCallback();
                    callback.Parent = this;
                    callback.success = false;
                    string back = ((frmSetting)this.Owner.GOORILdwHvl).WeChatWbHttpRequest(LookupString(135782), this.data, "");
                    JObject jObject = null;
                    callback.error = string.Empty;
                    // If the reply parses to a token other than an object, "as" yields null and
                    // nothing is queued, so the page receives no script.
                    jObject = JsonConvert.DeserializeObject(back) as JObject;
                    if (jObject == null)
                    {
                        return;
                    }
                    // A false value in this field counts as success, and only a failed reply reads
                    // the error text.
                    bool flag = !CheckData.Check_Bool(jObject[LookupString(27432)]);
                    if (flag)
                    {
                        callback.success = true;
                    }
                    else
                    {
                        callback.error = CheckData.Check_String(jObject[LookupString(27450)]);
                    }
                    // BeginInvoke needs a live window handle, so a form closed during the request
                    // is skipped rather than throwing.
                    if (!this.Owner.GOORILdwHvl.IsHandleCreated || this.Owner.GOORILdwHvl.IsDisposed)
                    {
                        return;
                    }
                    // The page's scripts are run from the form's UI thread, not from the thread
                    // that made the request.
                    this.Owner.GOORILdwHvl.BeginInvoke(new Action(callback.Callback));
                }
                catch (Exception ex)
                {
                    // Failures, including unparseable replies, are only logged, and the page is
                    // not notified.
                    LogHelper.Log(LookupString(153530) + ex.ToString());
                }
            }

            private static string LookupString(int id)
            {
                return (string)StringTable.Mp4RidGITrB(id);
            }
        }

        private sealed class ResponseCallback
        {
            public bool success;
            public string error;
            public PageHideState Parent;

            internal void Callback()
            {
                WinFormium form = (WinFormium)this.Parent.Owner.GOORILdwHvl;
                bool flag = this.success;
                if (flag)
                {
                    form.Chromium.ExecuteJavascript(LookupString(118184) + ValueProvider.bbK9P2itSU() + LookupString(8428));
                    form.Chromium.Browser.GetFrame(LookupString(19118)).ExecuteJavaScript(LookupString(419626) + JsonConvert.SerializeObject(this.Parent.data, Formatting.None) + LookupString(702));
                    return;
                }
                // One exact error text selects its own message; any other error falls through to
                // the generic failure script.
                if (this.error == LookupString(111368))
                {
                    form.Chromium.ExecuteJavascript(LookupString(42766) + ValueProvider.wFGrtq62M8() + LookupString(8428));
                    return;
                }
                form.Chromium.ExecuteJavascript(LookupString(42766) + ValueProvider.XdR9IMpVDT() + LookupString(8428));
            }

            private static string LookupString(int id)
            {
                return (string)StringTable.Mp4RidGITrB(id);
            }
        }

        private sealed partial class ImportState
        {
            /// <summary>
            /// These fields hold the data and the dialog's chosen file and type, shared between
            /// steps of an import.
            /// </summary>
            public JObject data;
            public OpenFileDialog FileDialog;
            public string filename;
            public string type;
            public JsonCallbackBridge Owner;
        }
    }
}
