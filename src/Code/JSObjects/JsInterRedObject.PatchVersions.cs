/*
 * Bridges calls from the embedded Chromium page's JavaScript into the .NET side and pushes data
 * back into the page. Most handlers read the first argument, parse it as a JSON object with
 * Json.NET and pass it to a matching Handle method on a thread-pool thread through
 * Action.BeginInvoke, so the V8 callback returns without waiting for the work. Each handler's try
 * block covers only parsing and queuing, and any failure there is logged with a handler-specific
 * prefix instead of reaching the page. OnReportVersion builds a configuration snapshot and calls
 * the page's receiveData function, while the Send methods insert JSON text into page function
 * calls run through ExecuteJavascript.
 */
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using WCClient.Code;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsInterRedObject : global::Chromium.WebBrowser.JSObject
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNotifyMessage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call with no arguments does nothing and logs nothing, so the page gets no sign
                // that it was ignored.
                if (e.Arguments != null && e.Arguments.Length >= 1)
                {
                    // The argument's string form must be a JSON object; any other JSON, such as an
                    // array, makes Json.NET throw, and the catch below logs it.
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // Deserializing the JSON literal null yields a null JObject, which is dropped
                    // here without a log entry.
                    if (data != null)
                    {
                        // The lambda captures data, and HandleNotifyMessage runs later on a pool
                        // thread, so it must not assume it is on the browser or UI thread, and its
                        // exceptions are not caught by this try.
                        new Action(() => this.HandleNotifyMessage(data)).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // The prefix names the handler, so log entries from these near-identical methods
                // can be told apart.
                Logger.LogError("jsInter_redObject_FnNotifyMessage:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPatchVersion(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length >= 1)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        // Same parse-then-queue pattern as OnNotifyMessage, dispatching to
                        // HandlePatchVersion.
                        new Action(() => this.HandlePatchVersion(data)).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("jsInter_redObject_FnPatchVersion:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnQueryPatch(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length >= 1)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        // Queued like the others, so the page cannot get a query result as this
                        // call's return value.
                        new Action(() => this.HandleQueryPatch(data)).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("jsInter_redObject_FnQueryPatch:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRequestWeb(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length >= 1)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        // HandleRequestWeb runs asynchronously, and this method returns before
                        // that work starts or ends.
                        new Action(() => this.HandleRequestWeb(data)).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("jsInter_redObject_FnRequestWeb:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnReceiveMessage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length >= 1)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        // Same pattern, dispatching to HandleReceiveMessage.
                        new Action(() => this.HandleReceiveMessage(data)).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("jsInter_redObject_FnReceiveMessage:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnReloadSimpleOperator(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Arguments are ignored entirely, so any call, even one with no arguments, starts
                // a reload.
                new Action(this.ReloadSimpleOperators).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Logger.LogError("jsInter_redObject_FnReloadSimpleOperator:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnReportReadingResult(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length >= 1)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        // Same pattern, dispatching to HandleReportReadingResult.
                        new Action(() => this.HandleReportReadingResult(data)).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("jsInter_redObject_FnReportReadingResult:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnReportUpdatePatch(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length >= 1)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        // Same pattern, dispatching to HandleReportUpdatePatch.
                        new Action(() => this.HandleReportUpdatePatch(data)).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("jsInter_redObject_FnReportUpdatePatch:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnReportVersion(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Unlike the other handlers, this one runs synchronously on the callback thread
                // and ignores its arguments.
                JObject result = new JObject();
                result["Version"] = global::WCClient.Code.Version.GetVersion();
                result["AccountID"] = Config.AccountID;
                result["OperatorID"] = Config.OperatorID;
                result["OperatorName"] = Config.OperatorName;
                result["GroupID"] = Config.GroupID;
                result["ServerURL"] = Config.ServerURL;
                result["ClientValue1"] = GetClientValue1();
                result["ClientValue2"] = GetClientValue2();
                result["ClientValue3"] = GetClientValue3();
                result["MPHost"] = Config.MPHost;
                result["Host"] = Config.WeChatHost;
                result["Avatar"] = Config.Avatar;
                // The cache key is built from the role id, so RoleID 5 looks up "Role_5"; if
                // nothing is found, RoleName is sent as an empty string.
                RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>("Role_" + Config.RoleID.ToString(), "");
                result["RoleName"] = role == null ? "" : role.Name;
                // Convert.ToString sends these settings to the page as strings rather than as JSON
                // numbers or booleans.
                result["AccountPermission"] = Convert.ToString(Config.AccountPermission);
                result["IPlatformModule"] = Convert.ToString(Config.IPlatformModule);
                result["IPlatformHost"] = Config.IPlatformHost;
                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                // If there are no cached operators, the key is still present with a JSON null
                // value.
                result["Operators"] = operators == null ? null : JToken.FromObject(operators);
                // IPAccount is left out of the object when null, unlike Operators, so the page
                // must check for a missing key rather than a null value.
                if (mainForm.IPAccount != null)
                {
                    result["IPAccount"] = JToken.FromObject(mainForm.IPAccount);
                }
                // A compact JSON object is also a valid JavaScript object literal, so it can be
                // passed directly as the argument of receiveData.
                mainForm.Chromium.ExecuteJavascript("receiveData(" + JsonConvert.SerializeObject(result, Formatting.None) + ")");
            }
            catch (Exception ex)
            {
                Logger.LogError("jsInter_redObject_FnReportVersion:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSaveHotList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A missing argument returns early without saving and without a log entry.
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                // Convert.ToString takes the V8 value's string form as is, without JSON parsing.
                string str = Convert.ToString(e.Arguments[0]);
                mainForm.SaveHotList(str);
            }
            catch (Exception ex)
            {
                Logger.LogError("jsInter_redObject_FnSaveHotList:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendUsers()
        {
            // GetUsersJson output is placed verbatim into the script, so it must be a valid
            // JavaScript expression or the page call fails.
            mainForm.Chromium.ExecuteJavascript("insertUsers2Sql(" + GetUsersJson() + ");");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendUsersToIPlatform()
        {
            // Builds exactly the same script as SendUsers.
            mainForm.Chromium.ExecuteJavascript("insertUsers2Sql(" + GetUsersJson() + ");");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendDevelopers()
        {
            mainForm.Chromium.ExecuteJavascript("insertDevelopers2Sql(" + GetDevelopersJson() + ");");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendPermissions()
        {
            mainForm.Chromium.ExecuteJavascript("insertPermissions2Sql(" + GetPermissionsJson() + ");");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendPermissionsToIPlatform()
        {
            // Builds exactly the same script as SendPermissions.
            mainForm.Chromium.ExecuteJavascript("insertPermissions2Sql(" + GetPermissionsJson() + ");");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendIPlatformPermissions()
        {
            // Uses the same page function as SendPermissions but fills it from
            // GetIPlatformPermissionsJson.
            mainForm.Chromium.ExecuteJavascript("insertPermissions2Sql(" + GetIPlatformPermissionsJson() + ");");
        }
    }
}
