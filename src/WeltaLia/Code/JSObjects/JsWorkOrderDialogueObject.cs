/*
 * Exposes a set of named functions to page script in an embedded Chromium browser and turns each
 * call into an action on the owning work-order form, a log line or an external browser launch.
 * Each handler takes its first argument as a JSON or URL-encoded string, parses it and returns
 * quietly when it is missing or empty. The order-changing handlers pass the parsed ids through the
 * form's ExecuteOnUIThread. Every handler catches all exceptions and writes them to LogHelper
 * under its own name, so a bad call from script is only logged.
 */
using System;
using System.Diagnostics;
using System.Web;

using Chromium.WebBrowser;
using Chromium.Remote.Event;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using WeltaLia.Forms;


namespace WeltaLia.Code.JSObjects
{
    public partial class JsWorkOrderDialogueObject : JSObject
    {
        private WorkOrderData workOrderData = null;
        /// <summary>
        /// The form is stored before any function is registered, so the handlers always have a form
        /// to call. Script reaches each handler through the name given to AddFunction.
        /// </summary>
        internal JsWorkOrderDialogueObject(frmWorkOrder frm)
        {
            this.frm = frm;
            workOrderData = new WorkOrderData();

            this.AddFunction("queryOrder").Execute += _queryOrder;
            this.AddFunction("loadOrder").Execute += _loadOrder;
            this.AddFunction("refreshOrder").Execute += _refreshOrder;
            this.AddFunction("setAllotOrderLevel").Execute += _setAllotOrderLevel;
            this.AddFunction("setOrderType").Execute += _setOrderType;
            this.AddFunction("doDispatch").Execute += _doDispatch;
            this.AddFunction("ccOrder").Execute += _ccOrder;
            this.AddFunction("openPage").Execute += _openPage;
            this.AddFunction("openUrl").Execute += _openUrl;
            this.AddFunction("writeLog").Execute += _writeLog;
            this.AddFunction("showOrderData").Execute += _showOrderData;
        }

        void _showOrderData(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                // A call with no arguments is ignored. The first argument is taken as the JSON
                // object and any later ones are not read.
                if (b.Arguments == null || b.Arguments.Length == 0) return;

                // The text "null" gives a null JObject and is caught below. Text that does not
                // parse throws and ends in the catch block.
                JObject data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                if (data == null) return;

                this.frm.ExecuteOnUIThread(() => this.frm.ShowOrderData(data));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("showOrderData failed: " + ex.ToString());
            }
        }

        void _writeLog(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0) return;

                // The text is URL-decoded before printing, so "a%20b+c" is written to the console
                // as "a b c".
                string text = HttpUtility.UrlDecode(b.Arguments[0].ToString());

                Console.Out.WriteLine(text);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("writeLog failed: " + ex.ToString());
            }
        }

        void _openUrl(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0) return;

                string url = HttpUtility.UrlDecode(b.Arguments[0].ToString());

                // Only absolute http or https addresses are started. An empty string, a relative
                // path or another scheme is dropped without logging.
                if (!string.IsNullOrEmpty(url) && IsWebUrl(url))
                    Process.Start(url);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("openUrl failed: " + ex.ToString());
            }
        }

        void _openPage(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0) return;

                JObject data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                if (data == null) return;

                // A missing "url" or "title" key gives a null token, so ToString throws and the
                // call is only logged.
                string url = data["url"].ToString();
                string title = data["title"].ToString();

                // Absolute http or https addresses are used as given. Anything else is treated as
                // a path under Config.WebUrl.
                if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    // For url "report.html" and title "Daily" this builds
                    // "{WebUrl}/report.html?title=Daily&accountid=…&sid=…&operatorid=…" from the
                    // Config values, with title inserted without encoding.
                    url = string.Concat(new string[] { Config.WebUrl, "/", url, "?title=", title, "&accountid=", Config.AccountID.ToString(), "&sid=", Config.SID.ToString(), "&operatorid=", Config.OperatorID.ToString() });
                }

                // The built address is checked again, so nothing opens unless Config.WebUrl makes
                // it an absolute http or https address.
                if (IsWebUrl(url))
                    Process.Start(url);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("openPage failed: " + ex.ToString());
            }
        }

        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        void _ccOrder(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0) return;

                JObject data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                // An empty object "{}" is ignored here rather than failing on the key lookups
                // below.
                if (data == null || data.Count == 0) return;

                string cc = data["cc"].ToString();
                // The explicit cast throws when "orderid" is missing or not numeric, so the form
                // is never called with a made-up id.
                long orderid = (long)data["orderid"];

                this.frm.ExecuteOnUIThread(() => this.frm.CcOrder(orderid, cc));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ccOrder failed: " + ex.ToString());
            }
        }

        void _doDispatch(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0) return;

                JObject data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                if (data == null || data.Count == 0) return;

                // All three values are read before the form call, so one bad field cancels the
                // whole dispatch.
                int allotoperatorid = data["allotoperatorid"].ToInt32();
                int groupid = data["groupid"].ToInt32();
                long orderid = (long)data["orderid"];

                // The ids are captured in the lambda, so the form gets the values parsed here even
                // though the call runs through ExecuteOnUIThread.
                this.frm.ExecuteOnUIThread(() => this.frm.doAllot(orderid, groupid, allotoperatorid));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("doDispatch failed: " + ex.ToString());
            }
        }

        void _setOrderType(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0) return;

                JObject data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                if (data == null || data.Count == 0) return;

                int typeid = data["typeid"].ToInt32();
                // As in the other order handlers, "orderid" is cast to a long and "typeid" goes
                // through ToInt32 before the form is called.
                long orderid = (long)data["orderid"];

                this.frm.ExecuteOnUIThread(() => this.frm.SetOrderType(orderid, typeid));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("setOrderType failed: " + ex.ToString());
            }
        }

        void _setAllotOrderLevel(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments == null || b.Arguments.Length == 0) return;

                JObject data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());

                if (data == null || data.Count == 0) return;

                int level = data["level"].ToInt32();
                // The level is read with ToInt32 and the order id with a long cast, and the pair
                // is then passed to the form's setAllotLevel.
                long orderid = (long)data["orderid"];

                this.frm.ExecuteOnUIThread(() => this.frm.setAllotLevel(orderid, level));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("setAllotOrderLevel failed: " + ex.ToString());
            }
        }
    }
}
