/*
 * Exposes nine functions to the page's script, each of which sends one query to the "weDataSource"
 * service through the settings form and hands the result back to a page callback. Each handler
 * parses its JSON argument on the calling thread. It then builds the request and calls
 * WeChatKfHttpRequest on a background delegate, and marshals back to the form's UI thread to run
 * ParseResponse and call the matching go.Allocation callback in the "JsHost" frame. ParseResponse
 * turns the raw reply into a JObject with an added "success" flag and shows alert prompts on
 * failure. The two Work queries also attach an access token, and FindWorkUsers may add operator
 * limits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient.Forms;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// Bridge object whose registered functions the page calls; every handler shares the one
    /// settings form for HTTP requests, UI-thread marshalling and access to the browser.
    /// </summary>
    public class JsWeChatDataAnalysisObject : JSObject
    {
        /// <summary>
        /// Form used for three things: sending requests (WeChatKfHttpRequest), posting work to the
        /// UI thread (BeginInvoke), and reaching the Chromium browser that runs both callbacks and
        /// alerts.
        /// </summary>
        private frmSetting settingForm;

        /// <summary>
        /// Registers each page-visible function by name and wires it to its handler; the names
        /// given to AddFunction are what the script calls, so renaming one breaks the page side.
        /// </summary>
        internal JsWeChatDataAnalysisObject(frmSetting frm)
        {
            this.settingForm = frm;

            // The page invokes this as GetUserDetail(json); the reply arrives asynchronously
            // through go.Allocation.GetUserDetailCallback, not as a return value.
            var JSGetUserDetail = this.AddFunction("GetUserDetail");
            JSGetUserDetail.Execute += JSGetUserDetail_Execute;

            var JSFindUsers = this.AddFunction("FindUsers");
            JSFindUsers.Execute += JSFindUsers_Execute;

            var JSGetAccountSummary = this.AddFunction("GetAccountSummary");
            JSGetAccountSummary.Execute += JSGetAccountSummary_Execute;

            var JSGetTransStatistics = this.AddFunction("GetTransStatistics");
            JSGetTransStatistics.Execute += JSGetTransStatistics_Execute;

            var JSGetTransList = this.AddFunction("GetTransList");
            JSGetTransList.Execute += JSGetTransList_Execute;

            var JSGetAccountInfo = this.AddFunction("GetAccountInfo");
            JSGetAccountInfo.Execute += JSGetAccountInfo_Execute;

            var JSGetGroupList = this.AddFunction("GetGroupList");
            JSGetGroupList.Execute += JSGetGroupList_Execute;

            var JSFindWorkUsers = this.AddFunction("FindWorkUsers");
            JSFindWorkUsers.Execute += JSFindWorkUsers_Execute;

            var JSFindWorkGroups = this.AddFunction("FindWorkGroups");
            JSFindWorkGroups.Execute += JSFindWorkGroups_Execute;
        }

        /// <summary>
        /// Looks up one user by WXID and UserName and passes the reply's "data" member to
        /// GetUserDetailCallback; the handler returns at once and the page learns the outcome only
        /// through that callback.
        /// </summary>
        void JSGetUserDetail_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call with no arguments does nothing: no request is sent and no callback fires.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The first argument must be a JSON object string; a literal null yields a
                    // null JObject and an early return, while malformed text throws and lands in
                    // the catch below.
                    var param = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (param == null)
                        return;

                    // The HTTP request blocks, so it runs on a thread-pool delegate through
                    // Action.BeginInvoke to keep the UI thread free; the surrounding try only
                    // covers the work done before this delegate is queued.
                    new Action(() =>
                    {
                        string WXID = CheckData.Check_String(param["WXID"]);
                        string UserName = CheckData.Check_String(param["UserName"]);

                        // The service name, method name and an empty final argument are passed as
                        // they are; the JObject holds only the fields the service reads for this
                        // method.
                        var ret = settingForm.WeChatKfHttpRequest("weDataSource", "getuserdetail", new JObject {
                            { "WXID", WXID },
                            { "UserName", UserName }
                        }, "");
                        // BeginInvoke on a form without a live window handle throws, so a form
                        // that is closed or not yet shown drops the reply silently.
                        if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                        {
                            // ParseResponse and ExecuteJavaScript touch the browser control, so
                            // they run on the form's UI thread, not on the worker thread that made
                            // the request.
                            settingForm.BeginInvoke(new Action(() =>
                            {
                                // ParseResponse shows its own alert on failure and returns success
                                // false, so failures never reach the page callback.
                                var data = ParseResponse(ret);
                                if (CheckData.Check_Bool(data["success"]))
                                    settingForm.Chromium.Browser.GetFrame("JsHost").ExecuteJavaScript("go.Allocation.GetUserDetailCallback(" + data["data"]?.ToString() + ");");
                            }));
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // Logs the full exception text; the page gets no callback in this case.
                LogHelper.Log("[描述]JsWeChatDataAnalysisObject.JSGetUserDetail_Execute[catch]:" + ex.ToString());
            }
        }

        /// <summary>
        /// Pages through users matching WXID and UserName and forwards the reply's "data" member to
        /// FindUsersCallback. If "data" is missing, null concatenates as empty and the page runs
        /// FindUsersCallback() with no argument.
        /// </summary>
        void JSFindUsers_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var param = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (param == null)
                        return;

                    new Action(() =>
                    {
                        // When Check_Int yields 0 for PageSize, the page size falls back to 10, so
                        // {"Index":2} is sent as Index 2, CountPerPage 10.
                        int CountPerPage = CheckData.Check_Int(param["PageSize"]);
                        if (CountPerPage == 0)
                            CountPerPage = 10;
                        // Index is forwarded without any range check; its meaning (page number or
                        // offset) is left to the service.
                        int Index = CheckData.Check_Int(param["Index"]);
                        string WXID = CheckData.Check_String(param["WXID"]);
                        string UserName = CheckData.Check_String(param["UserName"]);

                        var ret = settingForm.WeChatKfHttpRequest("weDataSource", "findusers", new JObject {
                            { "Index", Index },
                            { "CountPerPage", CountPerPage },
                            { "WXID", WXID },
                            { "UserName", UserName }
                        }, "");
                        if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                        {
                            settingForm.BeginInvoke(new Action(() =>
                            {
                                var data = ParseResponse(ret);
                                if (CheckData.Check_Bool(data["success"]))
                                    settingForm.Chromium.Browser.GetFrame("JsHost").ExecuteJavaScript("go.Allocation.FindUsersCallback(" + data["data"]?.ToString() + ");");
                            }));
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[描述]JsWeChatDataAnalysisObject.JSFindUsers_Execute[catch]:" + ex.ToString());
            }
        }

        /// <summary>
        /// Fetches the account summary for one WXID and forwards the reply's "data" member to
        /// GetAccountSummaryCallback.
        /// </summary>
        void JSGetAccountSummary_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var param = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (param == null)
                        return;

                    new Action(() =>
                    {
                        string WXID = CheckData.Check_String(param["WXID"]);

                        var ret = settingForm.WeChatKfHttpRequest("weDataSource", "getaccountsummary", new JObject {
                            { "WXID", WXID }
                        }, "");
                        if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                        {
                            settingForm.BeginInvoke(new Action(() =>
                            {
                                var data = ParseResponse(ret);
                                if (CheckData.Check_Bool(data["success"]))
                                    settingForm.Chromium.Browser.GetFrame("JsHost").ExecuteJavaScript("go.Allocation.GetAccountSummaryCallback(" + data["data"]?.ToString() + ");");
                            }));
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[描述]JsWeChatDataAnalysisObject.JSGetAccountSummary_Execute[catch]:" + ex.ToString());
            }
        }

        /// <summary>
        /// Requests transaction statistics filtered by account, user, type and a time range. It
        /// passes both the reply data and the requested TransType back, so the page can tell which
        /// type a result belongs to.
        /// </summary>
        void JSGetTransStatistics_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var param = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (param == null)
                        return;

                    new Action(() =>
                    {
                        string WXID = CheckData.Check_String(param["WXID"]);
                        string UserName = CheckData.Check_String(param["UserName"]);
                        // Kept in a local because the UI-thread lambda echoes it back to the page
                        // after the request returns.
                        string transtype = CheckData.Check_String(param["TransType"]);
                        // StartTime and EndTime are sent as strings in whatever format the page
                        // supplied; no parsing or validation happens here.
                        string StartTime = CheckData.Check_String(param["StartTime"]);
                        string EndTime = CheckData.Check_String(param["EndTime"]);

                        var ret = settingForm.WeChatKfHttpRequest("weDataSource", "gettransstatistics", new JObject {
                            { "WXID", WXID },
                            { "UserName", UserName },
                            { "TransType", transtype },
                            { "StartTime", StartTime },
                            { "EndTime", EndTime }
                        }, "");
                        if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                        {
                            settingForm.BeginInvoke(new Action(() =>
                            {
                                var data = ParseResponse(ret);
                                // JsonConvert.ToString with a single-quote delimiter yields an
                                // escaped single-quoted JS literal, so TransType "in" produces
                                // GetTransStatisticsCallback({...},'in').
                                if (CheckData.Check_Bool(data["success"]))
                                    settingForm.Chromium.Browser.GetFrame("JsHost").ExecuteJavaScript("go.Allocation.GetTransStatisticsCallback(" + data["data"]?.ToString() + "," + JsonConvert.ToString(transtype, '\'') + ");");
                            }));
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[描述]JsWeChatDataAnalysisObject.JSGetTransStatistics_Execute[catch]:" + ex.ToString());
            }
        }

        /// <summary>
        /// Pages through the transaction list with the same filters as GetTransStatistics and
        /// forwards the reply's "data" member to GetTransListCallback.
        /// </summary>
        void JSGetTransList_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var param = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (param == null)
                        return;

                    new Action(() =>
                    {
                        // Same fallback as FindUsers: a PageSize read as 0 becomes 10 rows per
                        // page.
                        int CountPerPage = CheckData.Check_Int(param["PageSize"]);
                        if (CountPerPage == 0)
                            CountPerPage = 10;
                        int Index = CheckData.Check_Int(param["Index"]);
                        string WXID = CheckData.Check_String(param["WXID"]);
                        string UserName = CheckData.Check_String(param["UserName"]);
                        string TransType = CheckData.Check_String(param["TransType"]);
                        string StartTime = CheckData.Check_String(param["StartTime"]);
                        string EndTime = CheckData.Check_String(param["EndTime"]);

                        var ret = settingForm.WeChatKfHttpRequest("weDataSource", "gettranslist", new JObject {
                            { "Index", Index },
                            { "CountPerPage", CountPerPage },
                            { "WXID", WXID },
                            { "UserName", UserName },
                            { "TransType", TransType },
                            { "StartTime", StartTime },
                            { "EndTime", EndTime }
                        }, "");
                        if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                        {
                            settingForm.BeginInvoke(new Action(() =>
                            {
                                var data = ParseResponse(ret);
                                if (CheckData.Check_Bool(data["success"]))
                                    settingForm.Chromium.Browser.GetFrame("JsHost").ExecuteJavaScript("go.Allocation.GetTransListCallback(" + data["data"]?.ToString() + ");");
                            }));
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[描述]JsWeChatDataAnalysisObject.JSGetTransList_Execute[catch]:" + ex.ToString());
            }
        }

        /// <summary>
        /// Fetches account info for one WXID and forwards the reply's "data" member to
        /// GetAccountInfoCallback.
        /// </summary>
        void JSGetAccountInfo_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var param = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (param == null)
                        return;

                    new Action(() =>
                    {
                        string WXID = CheckData.Check_String(param["WXID"]);

                        var ret = settingForm.WeChatKfHttpRequest("weDataSource", "getaccountinfo", new JObject {
                            { "WXID", WXID }
                        }, "");
                        if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                        {
                            settingForm.BeginInvoke(new Action(() =>
                            {
                                var data = ParseResponse(ret);
                                if (CheckData.Check_Bool(data["success"]))
                                    settingForm.Chromium.Browser.GetFrame("JsHost").ExecuteJavaScript("go.Allocation.GetAccountInfoCallback(" + data["data"]?.ToString() + ");");
                            }));
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[描述]JsWeChatDataAnalysisObject.JSGetAccountInfo_Execute[catch]:" + ex.ToString());
            }
        }

        /// <summary>
        /// Pages through the group list for one WXID, with a default page size of 10, and forwards
        /// the reply's "data" member to GetGroupListCallback.
        /// </summary>
        void JSGetGroupList_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var param = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (param == null)
                        return;

                    new Action(() =>
                    {
                        int CountPerPage = CheckData.Check_Int(param["PageSize"]);
                        if (CountPerPage == 0)
                            CountPerPage = 10;
                        int Index = CheckData.Check_Int(param["Index"]);
                        string WXID = CheckData.Check_String(param["WXID"]);

                        var ret = settingForm.WeChatKfHttpRequest("weDataSource", "getgrouplist", new JObject {
                            { "Index", Index },
                            { "CountPerPage", CountPerPage },
                            { "WXID", WXID }
                        }, "");
                        if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                        {
                            settingForm.BeginInvoke(new Action(() =>
                            {
                                var data = ParseResponse(ret);
                                if (CheckData.Check_Bool(data["success"]))
                                    settingForm.Chromium.Browser.GetFrame("JsHost").ExecuteJavaScript("go.Allocation.GetGroupListCallback(" + data["data"]?.ToString() + ");");
                            }));
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[描述]JsWeChatDataAnalysisObject.JSGetGroupList_Execute[catch]:" + ex.ToString());
            }
        }

        /// <summary>
        /// Searches work users by keyword and tags, adding an access token and, for operators
        /// without k4, operator limits. Unlike the earlier handlers it reads the reply's "Data"
        /// member and normalises its Users list before calling FindWorkUsersCallback.
        /// </summary>
        void JSFindWorkUsers_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var param = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (param == null)
                        return;

                    new Action(() =>
                    {
                        int CountPerPage = CheckData.Check_Int(param["PageSize"]);
                        // This query falls back to 20 rows per page when PageSize reads as 0, not
                        // the 10 used by the earlier handlers.
                        if (CountPerPage == 0)
                            CountPerPage = 20;
                        int Index = CheckData.Check_Int(param["Index"]);
                        string Tags = CheckData.Check_String(param["Tags"]);
                        string Keyword = CheckData.Check_String(param["Keyword"]);
                        string WXID = CheckData.Check_String(param["WXID"]);
                        string UserName = CheckData.Check_String(param["UserName"]);

                        // Built as a variable, not inline, because Token and possibly
                        // OperatorID/GroupID are appended after construction.
                        var request = new JObject {
                            { "Index", Index },
                            { "CountPerPage", CountPerPage },
                            { "Keyword", Keyword },
                            { "Tags", Tags },
                            { "WXID", WXID },
                            { "UserName", UserName }
                        };
                        // If no token can be obtained, the worker returns before any request, so
                        // the page gets neither a callback nor an alert.
                        var token = SettingCacheManager.GetWAccessToken(true);
                        if (token == null)
                            return;
                        request.Add("Token", token.token);

                        // Operators without k4 (query all operators' data) get OperatorID and GroupID added, which
                        // limits the search to their own operator and group. Operators with it
                        // send neither field.
                        if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k4))
                        {
                            request.Add("OperatorID", Config.OperatorID);
                            request.Add("GroupID", Config.GroupID);
                        }

                        var ret = settingForm.WeChatKfHttpRequest("weDataSource", "FindWorkUsers", request, "");
                        if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                        {
                            settingForm.BeginInvoke(new Action(() =>
                            {
                                var data = ParseResponse(ret);
                                // On failure ParseResponse has already shown the alert, so the
                                // callback is skipped.
                                if (!CheckData.Check_Bool(data["success"]))
                                    return;

                                // This reply carries its payload under "Data" with a capital D;
                                // JObject lookups are case-sensitive, so this differs from the
                                // "data" read by the earlier handlers.
                                var result = JsonConvert.DeserializeObject<JObject>(data["Data"].ToString());
                                // Users arrives as a JSON string. It is deserialized into
                                // WUserItem objects and serialized back, so only the properties
                                // WUserItem maps survive. The result is stored again as a string,
                                // not an array.
                                if (CheckData.Check_String(result["Users"]) != "")
                                {
                                    var users = JsonConvert.DeserializeObject<List<WUserItem>>(CheckData.Check_String(result["Users"]));
                                    result["Users"] = JsonConvert.SerializeObject(users);
                                }
                                // The whole result object, not one member of it, is passed to the
                                // page callback.
                                settingForm.Chromium.Browser.GetFrame("JsHost").ExecuteJavaScript("go.Allocation.FindWorkUsersCallback(" + result?.ToString() + ");");
                            }));
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[描述]JsWeChatDataAnalysisObject.JSFindWorkUsers_Execute[catch]:" + ex.ToString());
            }
        }

        /// <summary>
        /// Searches work groups by keyword and sort order with an access token; unlike
        /// FindWorkUsers it adds no operator or group limits and passes "Data" through unchanged.
        /// </summary>
        void JSFindWorkGroups_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var param = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (param == null)
                        return;

                    new Action(() =>
                    {
                        int CountPerPage = CheckData.Check_Int(param["PageSize"]);
                        // This query falls back to 21 rows per page when PageSize reads as 0.
                        if (CountPerPage == 0)
                            CountPerPage = 21;
                        int Index = CheckData.Check_Int(param["Index"]);
                        string Sort = CheckData.Check_String(param["Sort"]);
                        string Keyword = CheckData.Check_String(param["Keyword"]);
                        string UserName = CheckData.Check_String(param["UserName"]);

                        var request = new JObject {
                            { "Index", Index },
                            { "CountPerPage", CountPerPage },
                            { "Keyword", Keyword },
                            { "Sort", Sort },
                            { "UserName", UserName }
                        };
                        // As in FindWorkUsers, a missing token ends the worker silently, with no
                        // request and no callback.
                        var token = SettingCacheManager.GetWAccessToken(true);
                        if (token == null)
                            return;
                        request.Add("Token", token.token);

                        var ret = settingForm.WeChatKfHttpRequest("weDataSource", "FindWorkGroups", request, "");
                        if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                        {
                            settingForm.BeginInvoke(new Action(() =>
                            {
                                var data = ParseResponse(ret);
                                if (!CheckData.Check_Bool(data["success"]))
                                    return;

                                // Reads the capital-D "Data" member and hands it to
                                // FindWorkGroupsCallback as it is.
                                var result = JsonConvert.DeserializeObject<JObject>(data["Data"].ToString());
                                settingForm.Chromium.Browser.GetFrame("JsHost").ExecuteJavaScript("go.Allocation.FindWorkGroupsCallback(" + result?.ToString() + ");");
                            }));
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[描述]JsWeChatDataAnalysisObject.JSFindWorkGroups_Execute[catch]:" + ex.ToString());
            }
        }

        /// <summary>
        /// Turns the raw response text into a JObject and always adds a boolean "success". It is
        /// true only when the text parses as a JSON object whose IsError reads as false. Every
        /// failure path shows an alert in the browser before returning. The method runs on the UI
        /// thread because the callers invoke it inside the form's BeginInvoke.
        /// </summary>
        private JObject ParseResponse(string Content)
        {
            bool success = false;
            JObject JObjectData = new JObject();
            string error = string.Empty;
            // Generic failure prompt, reused by every branch that has no more specific message.
            string message = PromptMessages.RequestFailed();

            // The transport layer signals failure with the plain strings "Timeout", "Error" or
            // "Exception"; each is matched exactly and gives the generic alert plus an empty
            // object with success false.
            if (string.Compare("Timeout", Content) == 0)
            {
                settingForm.Chromium.ExecuteJavascript("alert('" + message + "');");
            }
            else if (string.Compare("Error", Content) == 0)
            {
                settingForm.Chromium.ExecuteJavascript("alert('" + message + "');");
            }
            else if (string.Compare("Exception", Content) == 0)
            {
                settingForm.Chromium.ExecuteJavascript("alert('" + message + "');");
            }
            else
            {
                // Any other content must be a JSON object. Anything else gets the generic
                // prompt and an empty object with success false.
                try
                {
                    // The "as JObject" cast turns a JSON array or scalar into null, so "[1,2]"
                    // takes the same path as unparseable text.
                    JObjectData = JsonConvert.DeserializeObject(Content) as JObject;
                }
                catch (Exception)
                {
                    JObjectData = null;
                }
                // Replacing null with an empty object lets the shared success flag be added at the
                // end without a null check.
                if (JObjectData == null)
                {
                    JObjectData = new JObject();
                    settingForm.Chromium.ExecuteJavascript("alert('" + message + "');");
                }
                else if (!CheckData.Check_Bool(JObjectData["IsError"]))
                {
                    // An IsError that Check_Bool reads as false is treated as success, so a reply
                    // like {"IsError":false,"Data":{...}} becomes
                    // {"IsError":false,"Data":{...},"success":true}.
                    success = true;
                }
                else
                {
                    // The error reply carries its error code as a string in Data, and that code
                    // picks the prompt shown.
                    error = CheckData.Check_String(JObjectData["Data"]);
                    // On an expired token the cached token is cleared via ResetWAccessToken, so
                    // the next GetWAccessToken call in the Work handlers does not reuse it; the
                    // user sees the token-expired prompt.
                    if (JObjectData["Data"].ToString() == "TokenExpired")
                    {
                        SettingCacheManager.ResetWAccessToken();
                        settingForm.Chromium.ExecuteJavascript("alert('" + PromptMessages.TokenExpired() + "');");
                    }
                    else if (JObjectData["Data"].ToString() == "AccountLimit")
                    {
                        // The AccountLimit prompt is a format string, and "10" fills its
                        // placeholder.
                        settingForm.Chromium.ExecuteJavascript("alert('" + string.Format(PromptMessages.AccountLimit(), "10") + "');");
                    }
                    else if (JObjectData["Data"].ToString() == "ServiceUnavailable")
                    {
                        // ServiceUnavailable shows the same text as the generic message, since
                        // both come from RequestFailed.
                        settingForm.Chromium.ExecuteJavascript("alert('" + PromptMessages.RequestFailed() + "');");
                    }
                    else
                    {
                        settingForm.Chromium.ExecuteJavascript("alert('" + message + "');");
                    }

                    // Every error reply is logged with its Data text, whichever prompt was shown.
                    LogHelper.Log("[描述]JsWeChatDataAnalysisObject.ParseResponse[error]:" + error);
                }
            }

            // JObject.Add throws if the parsed reply already has a "success" property, so the
            // server's JSON must not use that name.
            JObjectData.Add("success", success);
            return JObjectData;
        }
    }
}
