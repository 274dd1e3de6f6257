/*
 * Hosts a customer list page in an embedded Chromium form. When a page finishes loading, it passes
 * account settings to that page, then answers search, filter and paging requests by building a SQL
 * condition string in shared fields. BeginSearch first downloads dictionary and customer data,
 * then loads group tags and the first page; GetData and PageChange reload only the list and reuse
 * the stored keyword and group. Each loader runs on a thread-pool thread and copies the filter
 * fields when it starts. It posts its result back to the UI thread, where the loadVersion counter
 * drops results from any load that a later request replaced. Results reach the page as JavaScript
 * assignments to the globals data, listData and pageData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;

namespace WCClient.Forms
{
    public partial class frmCRM : WinFormium
    {
        /// <summary>
        /// Dispose releases this when it is set; InitializeComponent here leaves it null.
        /// </summary>
        private IContainer components = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LifeSpanHandler_OnBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
        {
            try
            {
                // A true return value cancels the browser's own popup, so the target URL goes to
                // CheckData.OpenBrowser instead of opening a new Chromium window.
                e.SetReturnValue(true);
                if (!string.IsNullOrEmpty(e.TargetUrl))
                    Code.Common.CheckData.OpenBrowser(e.TargetUrl);
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("OnClickLink Error:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadHandler_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Runs on every load-end event, so the page's data global is assigned again on
                // each one.
                JObject data = new JObject();
                data.Add("title", Code.Common.AppInfo.AppTitle);
                data.Add("accountId", Code.Config.AccountID);
                data.Add("userId", Code.Config.OperatorID);
                data.Add("userName", Code.Config.OperatorName);
                data.Add("groupId", Code.Config.GroupID);
                data.Add("serverURL", Code.Config.ServerURL);
                data.Add("uploadURL", Code.Config.UploadURL);
                data.Add("faceURL", Code.Config.FaceURL);
                data.Add("avatarURL", Code.Config.AvatarURL);
                data.Add("mpHost", Code.Config.MPHost);
                data.Add("wechatHost", Code.Config.WeChatHost);
                data.Add("avatar", Code.Config.Avatar);

                // The role is found by an "ID=" filter on the cached operators. When none matches,
                // roleCode becomes an empty string rather than null.
                RoleItem role = Code.OperatorCacheManager.GetCacheModel<RoleItem>("ID=" + Code.Config.RoleID, "");
                data.Add("appCode", Code.PermissionHelper.GetAccountPermissionString(Code.Config.AccountPermission));
                data.Add("roleCode", role == null ? "" : Code.PermissionHelper.GetOperatorPermissionString(role.permission));

                data.Add("visibleFields", Code.Config.CustomerVisibleFields);
                data.Add("fieldsName", Code.Config.CustomerFieldsName);

                // The cached dictionary rows selected by this filter string are sent as a JSON
                // array.
                var dictionaryTagList = Code.SettingCacheManager.GetCacheList<DictionaryItem>("Type=4", "");
                data.Add("dictionaryTagList", JToken.FromObject(dictionaryTagList));

                this.ExecuteJavascript("data=" + Newtonsoft.Json.JsonConvert.SerializeObject(data, Formatting.None) + ";");
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("OnLoadEnd Error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Wired to Load in InitializeComponent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void frmCRM_Load(object sender, EventArgs e)
        {
            //是否允许打开开发者工具
            // The F12 hot key is registered only when developer tools are allowed.
            if (!Code.AppGlobal.DevToolsEnabled())
                return;

            // WndProc opens the developer tools only after this registration has been made.
            Code.Common.WinAPI.RegisterDevToolsHotKey(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void WndProc(ref Message m)
        {
            // Normal message handling runs first; the developer tools open only for the hot key
            // message whose WParam matches the registered key.
            base.WndProc(ref m);

            if (m.Msg == Code.Common.WinAPI.DevToolsMessage && (int)m.WParam == Code.Common.WinAPI.DevToolsKey)
            {
                this.Chromium.ShowDevTools();
            }
        }

        #region CRM客户列表

        //CRM SQL
        private string sql = string.Empty;
        /// <summary>
        /// Every reset in this file restores this newest-first order by createtime.
        /// </summary>
        private string order = " order by createtime DESC";
        /// <summary>
        /// Set only by BeginSearch from "Start". Values of -1 or less add no group condition, while
        /// the default 0 adds "groupid=0".
        /// </summary>
        private long groupId = 0;
        /// <summary>
        /// Set by GetData from a type 2 time filter; it is compared with createtime using a strict
        /// greater-than.
        /// </summary>
        private long afterTime = 0;
        /// <summary>
        /// Set by GetData from a type 1 time filter; it is compared with updatetime using a strict
        /// less-than.
        /// </summary>
        private long beforeTime = 0;
        /// <summary>
        /// Stores the total from the last load that was not replaced by a later request.
        /// </summary>
        private int recordCount = 0;
        /// <summary>
        /// One-based; PageChange sets it and both resets return it to 1.
        /// </summary>
        private int pageIndex = 1;//页码
        /// <summary>
        /// Fixed at 20 rows per page. For example, 41 matches give a pageCount of 3.
        /// </summary>
        private int pageSize = 20;//每页条数
        /// <summary>
        /// Set only by BeginSearch; GetData and PageChange reuse the last value.
        /// </summary>
        private string keyword = string.Empty;
        /// <summary>
        /// Incremented for every load request. Each loader copies it at the start and discards its
        /// result if the value has changed by the time the result reaches the UI thread.
        /// </summary>
        private int loadVersion = 0;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BeginSearch(JObject data)
        {
            // Scrolls the list frame to the top before the new results arrive.
            this.Chromium.ExecuteJavascript("bodyIframe.contentWindow.goTop();");
            keyword = string.Empty;

            if (data != null)
            {
                // "From" carries the search text. If data is null, the keyword is cleared but
                // groupId keeps its previous value.
                if (data["From"] != null)
                    keyword = data["From"].ToString();

                if (data["Start"] != null)
                    groupId = Code.Common.CheckData.Check_Int(data["Start"]);
            }

            pageIndex = 1;
            recordCount = 0;
            order = " order by createtime DESC";
            afterTime = 0;
            beforeTime = 0;
            sql = string.Empty;

            // Without this permission, the list is limited to customers owned by the current
            // operator.
            if (!Code.PermissionHelper.CheckPermission(Code.Config.Permission, Code.EnumOperatorPermission.k8))//数据统计权限
                sql += " and owner=" + Code.Config.OperatorID + "";

            // Single quotes are doubled so the keyword stays inside the SQL string literal.
            if (!string.IsNullOrEmpty(keyword))//搜索
                sql += " and name LIKE '%" + keyword.Replace("'", "''") + "%' ";

            if (groupId > -1)
                sql += " and groupid=" + groupId + "";

            sql += " and isdel=0";

            // Removes the leading " and " so that, for example, an operator with the permission
            // and group 3 gets "groupid=3 and isdel=0". Because isdel=0 is always appended, sql is
            // never empty.
            if (sql.StartsWith(" and "))
            {
                sql = sql.Substring(5);
            }

            // Incrementing before the sync starts means any load still running is discarded.
            // SyncData later starts the tag load, which increments the counter again.
            System.Threading.Interlocked.Increment(ref loadVersion);
            new Action(SyncData).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PageChange(int pageIndex)
        {
            // Only the page changes; the filter and order from the last search or GetData stay as
            // they were.
            this.pageIndex = pageIndex;
            LoadListView();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetData(JObject data)
        {
            // Rebuilds the filter with time conditions added. The keyword and groupId come from
            // the last BeginSearch, and unlike BeginSearch this method does not download data
            // first.
            pageIndex = 1;
            recordCount = 0;
            order = " order by createtime DESC";//默认排序
            sql = string.Empty;

            if (!Code.PermissionHelper.CheckPermission(Code.Config.Permission, Code.EnumOperatorPermission.k8))//数据统计权限
                sql += " and owner=" + Code.Config.OperatorID + "";

            afterTime = 0;
            beforeTime = 0;

            if (data != null)
            {
                long timeType = Code.Common.CheckData.Check_Int(data["HappenOn"]);
                long timeValue = Code.Common.CheckData.Check_Int(data["MaxHappenOn"]);

                // A time value of zero or less leaves both time filters off. Type 1 limits
                // updatetime to before the value, and type 2 limits createtime to after it. Any
                // other type is ignored.
                if (timeValue > 0)
                {
                    if (timeType == 1)
                        beforeTime = timeValue;

                    if (timeType == 2)
                        afterTime = timeValue;
                }
            }

            if (!string.IsNullOrEmpty(keyword))//搜索
                sql += " and name LIKE '%" + keyword.Replace("'", "''") + "%' ";

            if (afterTime > 0)
                sql += " and createtime >" + afterTime + "";

            if (beforeTime > 0)
                sql += " and updatetime <" + beforeTime + " ";

            if (groupId > -1)
                sql += " and groupid=" + groupId + "";

            sql += " and isdel=0";

            // For example, with the permission, no keyword, type 2, value 1000 and groupId -1, the
            // result is "createtime >1000 and isdel=0".
            if (sql.StartsWith(" and "))
            {
                sql = sql.Substring(5);
            }
            LoadListView();
        }

        /// <summary>
        /// Reloads the list only; tag counts are not refreshed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadListView()
        {
            this.Chromium.ExecuteJavascript("bodyIframe.contentWindow.goTop();");
            System.Threading.Interlocked.Increment(ref loadVersion);
            new Action(LoadData).BeginInvoke(null, null);
        }

        /// <summary>
        /// Reloads the group tags with their counts as well as the list, and is used after a sync.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadTagListView()
        {
            this.Chromium.ExecuteJavascript("bodyIframe.contentWindow.goTop();");
            System.Threading.Interlocked.Increment(ref loadVersion);
            new Action(TagLoadData).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncData()
        {
            try
            {
                // Dictionary rows arrive in batches of up to 800, for at most 6 batches (4800
                // rows). An empty batch or a batch shorter than 800 ends the loop, because a full
                // batch means more rows may remain.
                int retry = 6;
                int maxCount = 800;
                bool dictionaryUpdated = false;

                while (retry > 0)
                {
                    retry--;
                    List<DictionaryItem> dictionaryList = Code.SynchCommonData.DownLoadDictionaryData(maxCount);
                    if (dictionaryList == null || dictionaryList.Count <= 0)
                        break;

                    dictionaryUpdated = true;
                    new DictionaryData().UpdateLocalDictionary(dictionaryList);

                    if (dictionaryList.Count < maxCount)
                        break;
                }

                // The dictionary cache is reloaded only when at least one batch was applied.
                if (dictionaryUpdated)
                    Code.SettingCacheManager.ReloadCahce<DictionaryItem>();

                retry = 6;
                // Customer data uses batches of up to 2000, again for at most 6 rounds. A null
                // response, a null list or a short list stops the loop.
                maxCount = 2000;

                while (retry > 0)
                {
                    retry--;
                    CRMContent content = Code.SynchCommonData.DownLoadCrmData(maxCount);
                    if (content == null)
                        break;

                    new CRMData().UpdateLocalData(content.CustomList);

                    if (content.CustomList == null || content.CustomList.Count < maxCount)
                        break;
                }

                // The form may have closed during the download; BeginInvoke needs a live window
                // handle.
                if (!IsHandleCreated || IsDisposed)
                    return;

                // Moves back to the UI thread, because LoadTagListView calls the browser and
                // changes loadVersion.
                this.BeginInvoke(new Action(delegate { LoadTagListView(); }));
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("TagLoadData Error:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadData()
        {
            try
            {
                // The version is read before the filter fields are copied. If a newer request
                // changes sql after this point, its increment makes this result stale.
                int version = System.Threading.Thread.VolatileRead(ref loadVersion);
                string listSql = sql;
                string listOrder = order;
                int listPageIndex = pageIndex;
                int count = 0;
                JObject pageData = new JObject();
                var data = new CRMData();
                // count is filled through ref with the total number of matches, not the size
                // of this page.
                List<CustomItem> pageList = data.GetCustomList(listPageIndex, pageSize, ref count, listSql, listOrder);

                // An empty page is sent as null rows rather than an empty array.
                pageData.Add("rows", pageList == null || pageList.Count == 0 ? null : JToken.FromObject(pageList));
                pageData.Add("total", count);
                pageData.Add("pageIndex", listPageIndex);
                pageData.Add("pageSize", pageSize);
                pageData.Add("currentPage", listPageIndex);
                // Rounds up, so 0 matches give 0 pages and 41 matches give 3 pages.
                pageData.Add("pageCount", (int)Math.Ceiling((double)count / (double)pageSize));
                pageData.Add("recordCount", count);

                if (!IsHandleCreated || IsDisposed)
                    return;

                this.BeginInvoke(new Action(delegate
                {
                    // Drops the result if another load was requested after this one started.
                    if (version != System.Threading.Thread.VolatileRead(ref loadVersion))
                        return;
                    recordCount = count;
                    // Dates are serialized with the shared converter and delivered as the listData
                    // global.
                    this.Chromium.ExecuteJavascript("listData=" + JsonConvert.SerializeObject(pageData, Formatting.None, new JsonConverter[]
                    {
                        Code.Consts.DateTimeConverter
                    }) + ";");
                }));
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("LoadData Error:" + ex.ToString());
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TagLoadData()
        {
            try
            {
                int version = System.Threading.Thread.VolatileRead(ref loadVersion);
                string listSql = sql;
                string listOrder = order;
                int listPageIndex = pageIndex;
                int count = 0;
                JObject pageData = new JObject();
                var data = new CRMData();
                // The group tag list is loaded first. Each tag then gets a count under the current
                // filter and is sorted by num, largest first.
                List<DictionaryItem> dictionaryTagList = new DictionaryData().GetGroupTagList();//加载客户群组列表

                if (dictionaryTagList != null && dictionaryTagList.Count > 0)
                {
                    dictionaryTagList = data.GetGroupTagCount(dictionaryTagList, listSql);
                    dictionaryTagList = dictionaryTagList.OrderByDescending(e => e.num).ToList();
                }

                pageData.Add("tags", JToken.FromObject(dictionaryTagList));

                // Same page query as LoadData; the tags are added to the same object.
                List<CustomItem> pageList = data.GetCustomList(listPageIndex, pageSize, ref count, listSql, listOrder);

                pageData.Add("rows", pageList == null || pageList.Count == 0 ? null : JToken.FromObject(pageList));
                pageData.Add("total", count);
                pageData.Add("pageIndex", listPageIndex);
                pageData.Add("pageSize", pageSize);
                pageData.Add("currentPage", listPageIndex);
                pageData.Add("pageCount", (int)Math.Ceiling((double)count / (double)pageSize));
                pageData.Add("recordCount", count);

                if (!IsHandleCreated || IsDisposed)
                    return;

                this.BeginInvoke(new Action(delegate
                {
                    if (version != System.Threading.Thread.VolatileRead(ref loadVersion))
                        return;
                    recordCount = count;
                    // Tags and rows go to the pageData global, unlike LoadData, which sets
                    // listData.
                    this.Chromium.ExecuteJavascript("pageData=" + JsonConvert.SerializeObject(pageData, Formatting.None, new JsonConverter[]
                    {
                        Code.Consts.DateTimeConverter
                    }) + ";");
                }));
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("TagLoadData Error:" + ex.ToString());
            }
        }

        #endregion

        /// <summary>
        /// http请求
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string WeChatHttpRequest(string act, JObject obj, string file = "")
        {
            // The JSON body is URL-encoded into one "data" parameter, which is null when obj is
            // null.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj)));
            // The current tick count makes every request URL different.
            string url = Code.Config.ServerURL + "?id=" + Code.Config.AccountID + "&ticks=" + DateTime.Now.Ticks;
            return Code.RequestCommon.HttpGetData(url, act, parameters, file);
        }


        /// <summary>
        /// http请求
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
        {
            // Returns an empty string without sending a request when no access token is available.
            TokenItem token = Code.SettingCacheManager.GetMPAccessToken(true);
            if (token == null)
                return "";

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("data", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj)));
            // The host is joined directly to "api/mobileapi", so MPHost must end with a slash.
            string url = "https://" + Code.Config.MPHost + "api/mobileapi?id=" + Code.Config.AccountID + "&ticks=" + DateTime.Now.Ticks + "&token=" + token.token;
            return Code.RequestCommon.HttpGetData(url, act, parameters, file);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose, not during
            // finalization.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the form's size, minimum size and maximized start state, and wires frmCRM_Load to
        /// the Load event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // frmCRM
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1006, 753);
            Margin = new Padding(3, 2, 3, 2);
            MinimumSize = new System.Drawing.Size(1024, 800);
            Name = "frmCRM";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "frmCRM";
            WindowState = System.Windows.Forms.FormWindowState.Maximized;
            Load += new System.EventHandler(frmCRM_Load);
            ResumeLayout(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public frmCRM()
        {
            // After the designer setup, the title is taken from AppGlobal and the page gets a
            // CommonRequest object as $app. Then the load-end, context menu and popup handlers are
            // attached.
            InitializeComponent();
            Text = Code.AppGlobal.CRM_TITLE;
            // The custom icon is set only when the saved language is "CN".
            if (Properties.Settings.Default.Language == "CN") this.Icon = global::WCClient.Resources.Icons.Logo_Icon;


            //注册全局请求对象
            this.Chromium.GlobalObject.Add("$app", new Code.CommonRequest());

            //注册页面加载完成事件
            this.LoadHandler.OnLoadEnd += LoadHandler_OnLoadEnd;

            //注册右键菜单
            this.Chromium.ContextMenuHandler.OnBeforeContextMenu += Code.CustomMenuHandler.ContextMenuHandler_OnBeforeContextMenu;
            this.Chromium.ContextMenuHandler.OnContextMenuCommand += Code.CustomMenuHandler.ContextMenuHandler_OnContextMenuCommand;

            //注册弹出页面事件
            this.Chromium.LifeSpanHandler.OnBeforePopup += LifeSpanHandler_OnBeforePopup;

            // A true return value cancels every drag that enters the browser, so nothing can be
            // dropped onto the page.
            this.DragHandler.OnDragEnter += (o, args) => { args.SetReturnValue(true); };
        }
    }
}
