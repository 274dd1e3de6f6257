/*
 * Hosts an embedded Chromium page that lists past visitor sessions and pushes every result into
 * that page by running `ui.*` JavaScript functions. When the page finishes loading, the form sends
 * it the account and configuration values it needs. A search request from the page becomes a date
 * window plus a SQL condition string kept in fields. If that window differs from the last one
 * handed to `SynchHistoryData`, a download for it is started first, and the query runs when the
 * sync events fire. Otherwise the query runs at once on a background thread, and `BindList` posts
 * the rows back to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium;
using Chromium.Event;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.Data.History;
using WCClient.Code.JSObjects;

namespace WCClient.Forms
{
    public partial class frmHistory : WinFormium
    {
        /// <summary>
        /// Only disposed in `Dispose`; `InitializeComponent` never fills it, so it stays null
        /// unless other code assigns it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// 当前查询条件
        /// </summary>
        private JObject queryData = null;
        /// <summary>
        /// 查询开始时间
        /// </summary>
        internal DateTime beginTime = DateTime.MinValue;
        /// <summary>
        /// 查询结束时间
        /// </summary>
        internal DateTime endTime = DateTime.MinValue;
        /// <summary>
        /// One-based page number sent to `GetHSessionList`. Every new search resets it to 1, and
        /// `PageChange` overwrites it.
        /// </summary>
        private int pageIndex = 1;
        /// <summary>
        /// Rows per page, also used to work out `PageCount` in `BindList`.
        /// </summary>
        private int pageSize = 20;//每页条数
        /// <summary>
        /// Passed by `ref` to `GetHSessionList`, which writes the total match count into it before
        /// `BindList` reports it.
        /// </summary>
        internal int totalRecord = 0;
        /// <summary>
        /// 排序
        /// </summary>
        internal string order = string.Empty;
        /// <summary>
        /// 查询条件
        /// </summary>
        internal string sql = string.Empty;
        /// <summary>
        /// 已同步历史数据的时间段
        /// </summary>
        private DateTime HistoryStartTime = DateTime.MinValue;
        /// <summary>
        /// With `HistoryStartTime`, holds the window last passed to `SynchHistoryData.Start`. A
        /// search over exactly the same window skips the sync and queries straight away.
        /// </summary>
        private DateTime HistoryEndTime = DateTime.MinValue;

        /// <summary>
        /// Registers all browser hooks before the page can load, so `ui.onload`, resource mapping
        /// and the JS-callable objects are in place for the first navigation.
        /// </summary>
        public frmHistory()
        {
            InitializeComponent();
            this.Icon = WCClient.Properties.Resources.app_icon;

            // Fires when a load finishes; `ResourceHandler_OnLoadEnd` then pushes the startup data
            // into the page.
            this.LoadHandler.OnLoadEnd += ResourceHandler_OnLoadEnd;
            this.RequestHandler.OnBeforeResourceLoad += ResourceHandler_OnBeforeResourceLoad;
            this.Chromium.LifeSpanHandler.OnBeforePopup += ResourceHandler_OnBeforePopup;
            // Exposes a global JS function named `JSTestFunction` whose only effect is to open the
            // developer tools.
            this.Chromium.GlobalObject.AddFunction("JSTestFunction").Execute += browser_JSTestFunction;
            // Registers `jsHistoryObject` in the page's global scope, built with this form
            // instance.
            this.Chromium.GlobalObject.Add("jsHistoryObject", new JsHistoryObject(this));
            // Returning true from `OnDragEnter` cancels the drag in CEF, so nothing can be dragged
            // into the page.
            this.DragHandler.OnDragEnter += delegate(object sender, CfxOnDragEnterEventArgs args)
            {
                args.SetReturnValue(true);
            };
        }

        /// <summary>
        /// Sets a fixed layout: at least 1024×800, centred and opened maximized. It also wires
        /// `Load`, which registers the dev-tools hotkey, and `FormClosing`, which detaches the sync
        /// events.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 825);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.MinimumSize = new System.Drawing.Size(1024, 800);
            this.Name = "历史记录";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "历史记录";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmHistory_FormClosing);
            this.Load += new System.EventHandler(this.frmHistory_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
		/// 弹窗处理
		/// </summary>
        private void ResourceHandler_OnBeforePopup(object sender, CfxOnBeforePopupEventArgs args)
        {
            // Any exception is only logged, so a failing popup never reaches the browser as an
            // error.
            try
            {
                // Returning true cancels the popup in CEF, so the browser never opens a window of
                // its own for it.
                args.SetReturnValue(true);
                if (!string.IsNullOrEmpty(args.TargetUrl))
                {
                    // The target URL is handed to `CheckData.OpenBrowser` instead; an empty target
                    // is simply dropped.
                    CheckData.OpenBrowser(args.TargetUrl);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("ResourceHandler_OnBeforePopup:" + ex.ToString());
            }
        }

        /// <summary>
		/// 显示开发工具
		/// </summary>
        private void browser_JSTestFunction(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Any page script can open the dev tools through this handler, whether or not the
            // hotkey was registered.
            this.Chromium.ShowDevTools();
        }

        /// <summary>
		/// 首次加载
		/// </summary>
        private void ResourceHandler_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            // Builds one JSON object and passes it in a single `ui.onload(...)` call. The page
            // gets every value at once, without calling back per setting.
            try
            {
                JObject data = new JObject();
                data.Add("AppTitle", AppInfo.AppTitle);
                data.Add("AccountID", Config.AccountID);
                data.Add("OperatorID", Config.OperatorID);
                data.Add("NickName", Config.OperatorName);
                data.Add("GroupId", Config.GroupID);
                data.Add("ServerUrl", Config.ServerURL);
                data.Add("UploadURL", Config.UploadURL);
                data.Add("FaceHost", Config.FaceURL);
                data.Add("AvatarHost", Config.AvatarURL);
                data.Add("MPHost", Config.MPHost);
                data.Add("WeChatHost", Config.WeChatHost);
                data.Add("AvatarFile", Config.Avatar);
                data.Add("HistoryColumns", Config.UserSetting.HistoryColumns);
                data.Add("AccountPermission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
                // The role is read from the operator cache under the key `Rid` plus the role id. A
                // missing entry gives an empty `RolePermission` string rather than an exception.
                RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>("Rid" + Config.RoleID, "");
                data.Add("RolePermission", role == null ? "" : PermissionHelper.GetOperatorPermissionString(role.permission));
                data.Add("CustomerFieldsName", Config.CustomerFieldsName);
                data.Add("ShowCustomerFields", Config.CustomerVisibleFields);

                // The search-engine list comes from the settings cache under the key `DicKey4` and
                // is serialized as-is for the page's filter options.
                var sesList = SettingCacheManager.GetCacheList<DictionaryItem>("DicKey" + 4, "");
                data.Add("SearchEngines", JToken.FromObject(sesList));
                // The object is serialized without indentation and placed straight into the call
                // as a JS object literal.
                ExecuteJavascript("ui.onload(" + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None) + ");");
            }
            catch (Exception ex)
            {
                LogHelper.Log("ResourceHandler_OnLoadEnd:" + ex.ToString());
            }
        }

        /// <summary>
		/// 资源过滤
		/// </summary>
        private void ResourceHandler_OnBeforeResourceLoad(object sender, CfxOnBeforeResourceLoadEventArgs e)
        {
            // Maps two pseudo URL prefixes onto locally cached media files. The page can then
            // reference voice and video files by id without a server round trip.
            try
            {
                string url = e.Request.Url;
                if (url.StartsWith(@"https://vid_"))
                {
                    // A URL already in `WebResources` is not loaded or added again, so each file
                    // is registered once per form.
                    if (!this.Chromium.WebResources.ContainsKey(url))
                    {
                        string file = Path.Combine(Config.CacheVoiceDir, url.Replace("https://vid_", ""));
                        // If the file is not cached yet, nothing is registered and the request
                        // goes on as a normal network load.
                        if (File.Exists(file))
                        {
                            WebResource voiceResource = this.Chromium.GetLocalFile(Path.Combine(Config.CacheVoiceDir, file));
                            if (voiceResource != null)
                            {
                                this.Chromium.WebResources.Add(url, voiceResource);
                            }
                        }
                    }
                }
                else if (url.StartsWith(@"https://video_"))
                {
                    // Same mapping as the voice branch, but from `Config.CacheVideoDir`.
                    if (!this.Chromium.WebResources.ContainsKey(url))
                    {
                        string file = Path.Combine(Config.CacheVideoDir, url.Replace("https://video_", ""));
                        if (File.Exists(file))
                        {
                            WebResource videoResource = this.Chromium.GetLocalFile(Path.Combine(Config.CacheVideoDir, file));
                            if (videoResource != null)
                            {
                                this.Chromium.WebResources.Add(url, videoResource);
                            }
                        }
                    }
                }
                // Lets the request go on after any mapping has been registered. If an exception is
                // thrown earlier, only the log call runs.
                e.Callback.Continue(true);
            }
            catch (Exception ex)
            {
                LogHelper.Log("ResourceHandler_OnBeforeResourceLoad:" + ex.ToString());
            }
        }

        private void frmHistory_Load(object sender, EventArgs e)
        {
            // The dev-tools hotkey is registered only when `AppGlobal.DevToolsEnabled()` allows
            // it.
            if (AppGlobal.DevToolsEnabled())
            {
                WinAPI.RegisterDevToolsHotKey(this);
            }
        }

        /// <summary>
        /// Runs the normal message handling first, then checks for the registered hotkey message.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // Opens the dev tools only when both the message id and the key in `WParam` match the
            // registered hotkey.
            if (m.Msg == WinAPI.DevToolsMessage && (int)m.WParam == WinAPI.DevToolsKey)
                this.Chromium.ShowDevTools();
        }

        /// <summary>
        /// Turns the page's filter JSON into `beginTime`/`endTime`, `sql` and `order`, then syncs
        /// or queries. The status text is shown before any parsing, so it appears even if parsing
        /// throws.
        /// </summary>
        public void BeginSearch(JObject data)
        {
            this.Chromium.ExecuteJavascript("ui.search('" + LangText.Searching() + "')");

            try
            {
                // The last filter object is kept, while `QuickSearch` clears it to null.
                queryData = data;
                // Default window is today from midnight to now. `Range` 0 uses the page's dates, 2
                // is yesterday, 3 adds the previous 7 days and 4 the previous 30. Any other value
                // keeps the default.
                int range = CheckData.Check_Int(data["Range"]);
                DateTime now = DateTime.Now;
                beginTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                endTime = DateTime.Now;
                if (range == 0)
                {
                    beginTime = CheckData.Check_DateTime(data["DateBegin"]);
                    DateTime eTime = CheckData.Check_DateTime(data["DateEnd"]);
                    // A missing date or a start after the end falls back to the whole of today,
                    // 00:00:00 to 23:59:59, instead of reporting an error.
                    if (beginTime == DateTime.MinValue || eTime == DateTime.MinValue
                        || beginTime > eTime)
                    {
                        beginTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                        endTime = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                    }
                    else
                    {
                        endTime = eTime;
                        TimeSpan ts = endTime - beginTime;
                        // A span over 90 days is refused: the page gets `QueryRangeExceeded` and
                        // the method returns before `sql`, `order` or `pageIndex` change. For
                        // example, 1 Jan to 15 Apr is 104 days and is rejected.
                        if (ts.TotalDays > 90)
                        {
                            // Posted through `BeginInvoke`, so the message is queued on the form's
                            // thread.
                            this.BeginInvoke(new Action(delegate()
                            {
                                this.Chromium.ExecuteJavascript("ui.searchComplete('" + MessageText.QueryRangeExceeded() + "')");
                            }));
                            return;
                        }
                    }
                }
                else if (range == 2)
                {
                    // Example with now at 14:30 on day D: `beginTime` becomes D−1 00:00:00 and
                    // `endTime` becomes D−1 23:59:59.
                    beginTime = beginTime.AddDays(-1);
                    endTime = beginTime.AddDays(1).AddSeconds(-1);
                }
                else if (range == 3)
                {
                    // The end stays at now, so on day D at 14:30 the window runs from D−7 00:00 to
                    // D 14:30.
                    beginTime = beginTime.AddDays(-7);
                }
                else if (range == 4)
                {
                    beginTime = beginTime.AddDays(-30);
                }
                pageIndex = 1;
                totalRecord = 0;
                // Each new search restarts at page 1 with newest sessions first.
                order = "ORDER BY sessionid DESC";

                // Built as a chain of ` AND ...` fragments. An empty string means only the date
                // window filters.
                sql = string.Empty;
                if (data["Appoint"] != null &&
                    !string.IsNullOrEmpty(data["Appoint"].ToString()))
                {
                    // The same input is matched as a prefix of both the visitor name and
                    // `HPinPin`.
                    sql += " AND (visitorname LIKE '" + StringHelper.StripSQLInjection(data["Appoint"].ToString()) + "%' OR HPinPin LIKE '" + StringHelper.StripSQLInjection(data["Appoint"].ToString()) + "%') ";
                }
                // Without `k4`, results are limited to the operator's group when `k55` is held,
                // otherwise to the operator's own id. `all` is true when `k56` is not held, and it
                // then adds the `BtSource` restriction inside that group or operator clause.
                if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k4))
                {
                    bool all = !PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k56);
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k55))
                    {
                        if (data["NickName"] != null &&
                            !string.IsNullOrEmpty(data["NickName"].ToString()))
                        {
                            // The salesman filter is applied here only on the `k55` path; the
                            // own-operator path ignores `NickName`.
                            sql += " AND BtSalesman LIKE '" + StringHelper.StripSQLInjection(data["NickName"].ToString()) + "%' ";
                        }
                        sql += " AND (BtGOID=" + Config.GroupID + (all ? " AND (BtSource=4 OR BtSource=24 OR BtSource IS NULL) " : "") + ") ";
                    }
                    else
                    {
                        sql += " AND (BtOID=" + Config.OperatorID + (all ? " AND (BtSource=4 OR BtSource=24 OR BtSource IS NULL) " : "") + ") ";
                    }

                }
                else
                {
                    // With `k4`, any salesman name may be filtered. In this branch the `BtSource`
                    // restriction is added when `k56` is held.
                    if (data["NickName"] != null &&
                            !string.IsNullOrEmpty(data["NickName"].ToString()))
                    {
                        sql += " AND BtSalesman LIKE '" + StringHelper.StripSQLInjection(data["NickName"].ToString()) + "%' ";
                    }
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k56))
                    {
                        sql += " AND (BtSource=4 OR BtSource=24 OR BtSource IS NULL)";
                    }
                }

                if (data["CallID"] != null &&
                    !string.IsNullOrEmpty(data["CallID"].ToString()))
                {
                    sql += " AND BtCallID LIKE '" + StringHelper.StripSQLInjection(data["CallID"].ToString()) + "%' ";
                }

                // A `Flag` of -1, or any value `Check_Int` turns into a negative number, means no
                // flag filter.
                if (data["Flag"] != null &&
                    CheckData.Check_Int(data["Flag"]) > -1)
                {
                    sql += " AND (BtClientFlag=" + CheckData.Check_Int(data["Flag"]) + ") ";
                }

                if (data["ShowAreaCodes"] != null &&
                    !string.IsNullOrEmpty(data["ShowAreaCodes"].ToString()))
                {
                    sql += " AND BtCustomerCode LIKE '" + StringHelper.StripSQLInjection(data["ShowAreaCodes"].ToString()) + "%' ";
                }

                // One list is reused for each multi-value filter and cleared before each. Values
                // inside one filter are ORed, and the filters are ANDed together.
                List<string> conditions = new List<string>();
                if (data["CallType"] != null)
                {
                    int type = 0;
                    conditions.Clear();
                    foreach (JValue jv in data["CallType"])
                    {
                        type = CheckData.Check_Int(jv.ToString());
                        conditions.Add(string.Format("BtType='{0}'", type));
                    }
                    // An empty JSON array adds no clause, so it does not filter at all.
                    if (conditions.Count > 0)
                        sql += " AND (" + string.Join(" OR ", conditions) + ") ";
                }
                if (data["CallState"] != null)
                {
                    conditions.Clear();
                    string state = string.Empty;
                    foreach (JValue jv in data["CallState"])
                    {
                        state = jv.ToString();
                        conditions.Add("BtStatus LIKE '" + StringHelper.StripSQLInjection(state) + "%'");
                    }
                    if (conditions.Count > 0)
                        sql += " AND (" + string.Join(" OR ", conditions) + ") ";
                }
                if (data["SearchEngine"] != null)
                {
                    int engineId = 0;
                    conditions.Clear();
                    SearchEngine engine = SearchEngine.none;
                    string src = string.Empty;
                    bool all = false;
                    foreach (JValue jv in data["SearchEngine"])
                    {
                        engineId = CheckData.Check_Int(jv.ToString());
                        engine = (SearchEngine)engineId;
                        src = engine.GetSearchEngineDomain();
                        // An engine whose domain is empty adds no condition. If every selected
                        // engine is like that, the whole engine filter is left out.
                        all = string.IsNullOrEmpty(src);
                        if (all)
                        {
                            continue;
                        }
                        conditions.Add("BtRefer LIKE '%" + StringHelper.StripSQLInjection(src) + "%'");
                    }
                    if (conditions.Count > 0)
                        sql += " AND (" + string.Join(" OR ", conditions) + ") ";
                }
                if (data["LevelKeys"] != null)
                {
                    int level = 0;
                    conditions.Clear();
                    foreach (JValue jv in data["LevelKeys"])
                    {
                        level = CheckData.Check_Int(jv.ToString());
                        conditions.Add(string.Format("BtLevelFlag='{0}'", level));
                    }
                    if (conditions.Count > 0)
                        sql += " AND (" + string.Join(" OR ", conditions) + ") ";
                }
                
                // `Type1` and `Type1-2` each carry `Type` and `Value`. A `Type` of 1 means equal;
                // any other non-negative `Type` means greater than. For example, Type 0 and Value
                // 3 give `BtCustomerLevelID>3`.
                int type1 = -1;
                int type2 = -1;
                if (data["Type1"] != null)
                {
                    type1 = CheckData.Check_Int(data["Type1"]["Type"]);
                    type2 = CheckData.Check_Int(data["Type1"]["Value"]);
                    if (type1 > -1)
                    {
                        sql += " AND (BtCustomerLevelID" + (type1 == 1 ? "=" : ">") + type2 + ") ";
                    }
                }
                // Reset so a missing `Type1-2` cannot reuse the values parsed from `Type1`.
                type1 = -1;
                type2 = -1;
                if (data["Type1-2"] != null)
                {
                    type1 = CheckData.Check_Int(data["Type1-2"]["Type"]);
                    type2 = CheckData.Check_Int(data["Type1-2"]["Value"]);
                    if (type1 > -1)
                    {
                        sql += " AND (BtCustomerLevel2ID" + (type1 == 1 ? "=" : ">") + type2 + ") ";
                    }
                }

                // `ExtValue` is matched as a substring in either the key code or the search key.
                if (data["ExtValue"] != null &&
                    !string.IsNullOrEmpty(data["ExtValue"].ToString()))
                {
                    sql += " AND (BtKeyCode LIKE '%" + StringHelper.StripSQLInjection(data["ExtValue"].ToString()) + "%'";
                    sql += " OR BtSearchKey LIKE '%" + StringHelper.StripSQLInjection(data["ExtValue"].ToString()) + "%') ";
                }
                if (data["ShowSignTime"] != null &&
                    !string.IsNullOrEmpty(data["ShowSignTime"].ToString()))
                {
                    sql += " AND BtStartDate LIKE '" + StringHelper.StripSQLInjection(data["ShowSignTime"].ToString()) + "%' ";
                }
                if (data["ShowEndTime"] != null &&
                    !string.IsNullOrEmpty(data["ShowEndTime"].ToString()))
                {
                    sql += " AND BtEndDate LIKE '" + StringHelper.StripSQLInjection(data["ShowEndTime"].ToString()) + "%' ";
                }

                if (data["AreaID"] != null &&
                    !string.IsNullOrEmpty(data["AreaID"].ToString()))
                {
                    sql += " AND BtAreaID LIKE '" + StringHelper.StripSQLInjection(data["AreaID"].ToString()) + "%' ";
                }

                if (data["Host"] != null &&
                    !string.IsNullOrEmpty(data["Host"].ToString()))
                {
                    // `HostMode` 1 makes the host a prefix match; any other or missing mode makes
                    // it a substring match.
                    if (data["HostMode"] != null &&
                        CheckData.Check_Int(data["HostMode"]) == 1)
                    {
                        sql += " AND (BtHomeID LIKE '" + StringHelper.StripSQLInjection(data["Host"].ToString()) + "%') ";
                    }
                    else
                    {
                        sql += " AND BtHomeID LIKE '%" + StringHelper.StripSQLInjection(data["Host"].ToString()) + "%' ";
                    }
                }

                if (data["Refer"] != null &&
                    !string.IsNullOrEmpty(data["Refer"].ToString()))
                {
                    sql += " AND BtRefer LIKE '" + StringHelper.StripSQLInjection(data["Refer"].ToString()) + "%' ";
                }
                if (data["SourceAgent"] != null &&
                    !string.IsNullOrEmpty(data["SourceAgent"].ToString()))
                {
                    sql += " AND BtFlashPlugin LIKE '" + StringHelper.StripSQLInjection(data["SourceAgent"].ToString()) + "%' ";
                }
                if (sql.EndsWith("AND "))
                {
                    sql = sql.Substring(0, sql.Length - 3);
                }
                // Only the window is compared, not the filters. A repeat over the same synced
                // window just requeries. Windows ending at `DateTime.Now` differ on each call and
                // so sync again.
                if (HistoryStartTime == beginTime &&
                    HistoryEndTime == endTime)
                {
                    ExecQuery();
                    return;
                }
                // Handlers are removed before they may be added again, so repeated searches never
                // stack duplicate handlers on the static events.
                AppGlobal.HistorySyncCompleted -= AppGlobal_HistorySyncCompleted;
                AppGlobal.HistorySyncFail -= AppGlobal_HistorySyncFail;
                AppGlobal.HistorySyncProgress -= AppGlobal_HistorySyncProgress;
                // When `Start` returns true, the query waits for the completed or failed event.
                // When it returns false, the query runs at once.
                if (SynchHistoryData.Start(beginTime, endTime, "历史记录"))
                {
                    AppGlobal.HistorySyncCompleted += AppGlobal_HistorySyncCompleted;
                    AppGlobal.HistorySyncFail += AppGlobal_HistorySyncFail;
                    AppGlobal.HistorySyncProgress += AppGlobal_HistorySyncProgress;
                }
                else
                {
                    ExecQuery();
                }
                // The window is recorded whichever way `Start` went.
                HistoryStartTime = beginTime;
                HistoryEndTime = endTime;
            }
            catch (Exception ex)
            {
                // Any parsing or permission error is only logged, and the page keeps its searching
                // status.
                LogHelper.Log("BeginSearch:" + ex.ToString());
            }
        }

        /// <summary>
        /// Keeps the current `sql`, `order` and window, so paging runs over the same result set.
        /// </summary>
        public void PageChange(int pageIndex)
        {
            this.pageIndex = pageIndex;
            this.ExecQuery();
        }

        /// <summary>
        /// Searches by name only. The window is cleared to `DateTime.MinValue`, `queryData` is
        /// reset, and no sync is started.
        /// </summary>
        public void QuickSearch(string name)
        {
            this.Chromium.ExecuteJavascript("ui.search('" + LangText.Searching() + "')");
            queryData = null;
            beginTime = DateTime.MinValue;
            endTime = DateTime.MinValue;
            pageIndex = 1;
            totalRecord = 0;
            order = "ORDER BY sessionid DESC";
            sql = string.Empty;
            string keyword = StringHelper.StripSQLInjection(name);
            sql += " AND (visitorname LIKE '" + keyword + "%' OR HPinPin LIKE '" + keyword + "%') ";
            // Without `k4`, results are limited to sessions whose salesman starts with the
            // operator's name.
            if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k4))
            {
                sql += " AND BtSalesman LIKE '" + Config.OperatorName + "%' ";
            }
            if (sql.EndsWith("AND "))
            {
                sql = sql.Substring(0, sql.Length - 3);
            }
            this.ExecQuery();
        }

        /// <summary>
        /// Shows the loading text, then runs `BindList` on a thread-pool thread so the database
        /// call does not block the UI.
        /// </summary>
        private void ExecQuery()
        {
            this.Chromium.ExecuteJavascript("ui.search('" + LangText.Loading() + "')");
            new Action(this.BindList).BeginInvoke(null, null);
        }

        /// <summary>
        /// Runs off the UI thread and reads `pageIndex`, `sql`, `order` and the window from fields,
        /// so a search started meanwhile can change what it reads.
        /// </summary>
        private void BindList()
        {
            try
            {
                List<HSessionItem> list = new HSessionData().GetHSessionList(pageIndex, pageSize, ref totalRecord, beginTime, endTime, sql, order);
                JObject data = new JObject();
                // An empty or null list is sent as `Rows: null` rather than an empty array.
                data.Add("Rows", (list != null && list.Count != 0) ? JToken.FromObject(list) : null);
                data.Add("Total", totalRecord);
                data.Add("PageIndex", pageIndex);
                data.Add("PageSize", pageSize);
                data.Add("CurrentPage", pageIndex);
                // Example: 45 records at 20 per page gives 2.25, rounded up to 3 pages. With 0
                // records, `PageCount` is 0.
                data.Add("PageCount", (int)Math.Ceiling((double)totalRecord / (double)pageSize));
                data.Add("RecordCount", totalRecord);
                // If the form was closed while the query ran, the result is dropped, since
                // `BeginInvoke` needs a live handle.
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }
                // The script call is marshalled back to the form's thread, and dates are written
                // with `Consts.DateTimeConverter`.
                this.BeginInvoke(new Action(delegate()
                {
                    this.Chromium.ExecuteJavascript("ui.bindList(" + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ");");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("BindList:" + ex.ToString());
            }
        }

        /// <summary>
        /// Shows the sync progress text in the page's searching status; `percent` is not used.
        /// </summary>
        private void AppGlobal_HistorySyncProgress(int percent, string data)
        {
            this.Chromium.ExecuteJavascript("ui.search('" + data + "')");
        }

        private void AppGlobal_HistorySyncFail(object sender)
        {
            // The range was not synced, so a repeat search for it downloads again.
            HistoryStartTime = DateTime.MinValue;
            // After a failed sync, the local query still runs, over whatever data is already
            // there.
            this.ExecQuery();
        }

        /// <summary>
        /// Once the download finishes, the query runs over the now-synced window with the current
        /// filters.
        /// </summary>
        private void AppGlobal_HistorySyncCompleted()
        {
            this.ExecQuery();
        }

        /// <summary>
        /// 访客查看范围的标题
        /// </summary>
        public void SetTitle(int keyword)
        {
            // The int is written straight into the call, so the page receives a number argument.
            this.Chromium.ExecuteJavascript("ui.setTitle(" + keyword + ")");
        }

        /// <summary>
        /// 显示会话的评价表单
        /// </summary>
        public void ShowTable(string visitorid, int evaluateid, long sessionid, string evaluateremark)
        {
            // The four values travel as one JSON object, so the page gets them as named fields.
            JObject data = new JObject();
            data.Add("visitorid", visitorid);
            data.Add("evaluateid", evaluateid);
            data.Add("sessionid", sessionid);
            data.Add("evaluateremark", evaluateremark);
            this.Chromium.ExecuteJavascript("ui.showTable(" + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None) + ");");
        }

        /// <summary>
        /// 显示会话的聊天内容
        /// </summary>
        public void AppendReceptionText(string text)
        {
            // `SerializeObject` turns the text into a quoted JS string literal, so quotes and line
            // breaks in it do not break the script. `AppendRightText` and `AppendLastText` use the
            // same method.
            this.Chromium.ExecuteJavascript("ui.appendReceptionText(" + JsonConvert.SerializeObject(text) + ");");
        }

        /// <summary>
        /// 显示右侧详情
        /// </summary>
        public void ShowRight()
        {
            this.Chromium.ExecuteJavascript("ui.showRight();");
        }

        /// <summary>
        /// 追加详情内容
        /// </summary>
        public void AppendRightText(string text)
        {
            this.Chromium.ExecuteJavascript("ui.appendRightText(" + JsonConvert.SerializeObject(text) + ");");
        }

        /// <summary>
        /// 追加历史内容
        /// </summary>
        public void AppendLastText(string text)
        {
            this.Chromium.ExecuteJavascript("ui.appendLastText(" + JsonConvert.SerializeObject(text) + ");");
        }

        /// <summary>
        /// Detaches from the static sync events so a closed form is not called back. It also
        /// cancels the download started under the same `历史记录` tag given to `Start`.
        /// </summary>
        private void frmHistory_FormClosing(object sender, FormClosingEventArgs e)
        {
            AppGlobal.HistorySyncCompleted -= AppGlobal_HistorySyncCompleted;
            AppGlobal.HistorySyncFail -= AppGlobal_HistorySyncFail;
            AppGlobal.HistorySyncProgress -= AppGlobal_HistorySyncProgress;
            SynchHistoryData.Instance.CancelDownload("历史记录");
        }

        /// <summary>
        /// 资源释放
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the container only when called from `Dispose()` and one exists, then lets
            // the base class release the browser.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
