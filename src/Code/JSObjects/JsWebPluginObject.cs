/*
 * These handlers answer calls from page script, passed in as CfrV8HandlerExecuteEventArgs. Each
 * one reads the first argument where it needs one. It then either calls a function under the
 * Config.WXKFHost object in the page or passes the work through Invoke to a helper whose name
 * starts with an underscore. Permission checks share one pattern: IsPermiss is evaluated for one
 * EnumAccountPermission value, and the result goes to a named page function. Handlers wrapped in
 * try/catch send failures to MainBll.WriteLog, so the failure ends in a log entry instead of
 * reaching the script call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
        /// <summary>
        /// Returns without calling the page when the argument parses to a null JObject (for example
        /// the text "null") or when no token comes back. Otherwise it builds and runs a call such
        /// as kf.accessTokenCallback('12','abc'); when WXKFHost is "kf", AccountID is 12 and the
        /// token is abc.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void getAccessToken(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The Arguments length is not checked here, so an empty argument list throws
                // inside the try and is logged by the catch.
                JObject callbackJobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                if (callbackJobj == null) return;

                TokenItem tokenItem = SettingCacheManager.GetWXKFAccessToken(true);

                if (tokenItem == null) return;

                var js = new StringBuilder();
                // WXKFHost is joined into the format string before formatting, and only {0} and
                // {1} are then filled with AccountID and the token.
                js.AppendFormat(Config.WXKFHost + ".accessTokenCallback('{0}','{1}');", Config.AccountID, tokenItem.AccessToken);
                ExecuteJavascript(js.ToString());
            }
            catch (Exception ex)
            {
                MainBll.WriteLog("addZyRecord.error: " + ex.ToString());
            }
        }


        /// <summary>
        /// A missing "appid" property gives a null token, and the string cast yields null.
        /// IsNullOrEmpty then stops the handler, so _addZyRecord only ever receives a non-empty
        /// appid together with the whole parsed object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addZyRecord(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {

                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                    if (data == null)
                        return;

                    if (string.IsNullOrEmpty((string)data["appid"]))
                        return;

                    string appid = (string)data["appid"];

                    Invoke(() => _addZyRecord(appid, data));
                }
            }
            catch (Exception ex)
            {
                MainBll.WriteLog("addZyRecord.error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Unlike the other checks, this passes the literal true, so VCardSendFlag receives true
        /// whatever the account's permissions are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkSendACardPermiss(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            Invoke(() => ExecuteFunction(Config.WXKFHost + ".VCardSendFlag", true, null, null));

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkATagPermiss(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            Invoke(() => ExecuteFunction(Config.WXKFHost + ".ATagFlag", IsPermiss(EnumAccountPermission.k37), null, null));

        }


         /// <summary>
         /// This handler and checkDeletePermiss both send the IsPermiss result for k1 to the same
         /// IsDeletePermiss page function, so the page sees the same result from either call.
         /// </summary>
         [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkODeletePermiss(object sender, CfrV8HandlerExecuteEventArgs e)
         {
             Invoke(() => ExecuteFunction(Config.WXKFHost + ".IsDeletePermiss", IsPermiss(EnumAccountPermission.k1), null, null));
        }

         [MethodImpl(MethodImplOptions.NoInlining)]
         private void checkDeletePermiss(object sender, CfrV8HandlerExecuteEventArgs e)
         {
             Invoke(() => ExecuteFunction(Config.WXKFHost + ".IsDeletePermiss", IsPermiss(EnumAccountPermission.k1), null, null));
         }

        /// <summary>
        /// Does nothing when no argument is given; otherwise the first argument's text is handed to
        /// _openById unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void openById(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                string id = e.Arguments[0].ToString();

                Invoke(() => _openById(id));
            }
            catch (Exception ex)
            {
                MainBll.WriteLog("openById.error: " + ex.ToString());
            }
        }

        /// <summary>
        /// The JSON text is not parsed here; it is passed as a raw string to _sendJson.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void sendJson(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                string json = e.Arguments[0].ToString();

                Invoke(() => _sendJson(json));
            }
            catch (Exception ex)
            {
                MainBll.WriteLog("openById.error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Ignores the script arguments entirely and only queues _refreshPage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void refreshPage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                Invoke(() => _refreshPage());
            }
            catch (Exception ex)
            {
                MainBll.WriteLog("refreshPage.error: " + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void reloadPage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                Invoke(() => _reloadPage());
            }
            catch (Exception ex)
            {
                MainBll.WriteLog("reloadPage.error: " + ex.ToString());
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkBatchTag(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            Invoke(() => ExecuteFunction(Config.WXKFHost + ".BatchTagFlag", IsPermiss(EnumAccountPermission.k21), null, null));
        }

        /// <summary>
        /// Calls the page function by name alone, with no arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addCustomerNote(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            Invoke(() => ExecuteFunction(Config.WXKFHost + ".addCustomerNote"));

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void changeCustomerAcount(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            Invoke(() => ExecuteFunction(Config.WXKFHost + ".IsSetPermiss", IsPermiss(EnumAccountPermission.k25), null, null));
        }

        /// <summary>
        /// There is no try/catch here, so an exception from ToString or Invoke is not logged by
        /// this handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void openContractPage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;

            string appid = e.Arguments[0].ToString();

            Invoke(() => _openContractPage(appid));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void saveLog(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;

            // A null parse result, from the text "null", is still passed to _saveLog. Invalid JSON
            // throws out of the handler because there is no catch.
            JObject obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

            Invoke(() => _saveLog(obj));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void saveLogWeb(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;

            JObject obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

            Invoke(() => _saveLogWeb(obj));
        }

        /// <summary>
        /// Runs directly rather than through Invoke. The string cast throws for a non-string value,
        /// and that error is logged. A null or empty value skips OpenPendingValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void openPendingValue(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                string value = (string)MainBll.GetPendingValue();

                if (!string.IsNullOrEmpty(value))
                    MainBll.OpenPendingValue(value);
            }
            catch (Exception ex)
            {
                MainBll.WriteLog("openPendingValue.error: " + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void stopApp(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                if (data == null)
                    return;

                // The host is read before Invoke, but onlineType is looked up inside the lambda,
                // so its lookup runs when the delegate runs. If GetPropValue yields null for host,
                // ToString throws and the error is logged.
                string host = JsonHelper.GetPropValue(data, "host").ToString();

                Invoke(() => _stopApp(host, JsonHelper.GetPropValue(data, "onlineType").ToString()));
            }
            catch (Exception ex)
            {
                MainBll.WriteLog("readInfo.error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Sends the IsPermiss result for k19 to OtherPermissFlag. This is the only permission
        /// check here that wraps its call in try/catch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkOtherPermiss(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                Invoke(() => ExecuteFunction(Config.WXKFHost + ".OtherPermissFlag", IsPermiss(EnumAccountPermission.k19), null, null));
            }
            catch (Exception ex)
            {
                MainBll.WriteLog("checkOtherPermiss.error: " + ex.ToString());
            }
        }
    }
}
