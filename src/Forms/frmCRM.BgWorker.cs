/*
 * Drives a customer-management page shown in an embedded Chromium browser: when the page finishes
 * loading it receives account settings as a JSON string, and searches started from the page
 * rebuild a shared filter string, query on thread-pool threads, and send results back through
 * JavaScript calls marshalled onto the UI thread. BeginSearch first downloads dictionary and
 * customer data into local storage, then renders tag counts and the first page. GetData and
 * PageChange later requery through the same fields (sql, order, PageIndex, DataCount), so a search
 * must have set them before paging. Two helpers send JSON payloads to server URLs, and a
 * system-menu hook opens developer tools.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Properties;

namespace WCClient.Forms
{
    public partial class frmCRM : WinFormium
    {
        void chromiumWebBrowser_OnBeforePopup(object sender, Chromium.Event.CfxOnBeforePopupEventArgs e)
        {
            try
            {
                // Returning true cancels the popup, so links that would open a new window never
                // create one; the target URL is handed to CheckData.OpenBrowser instead.
                e.SetReturnValue(true);//阻止新窗体弹出
                if (!string.IsNullOrEmpty(e.TargetUrl))
                {
                    CheckData.OpenBrowser(e.TargetUrl);
                }
            }
            catch (Exception e1)
            {
                // Failures are only logged, so a bad link leaves the page as it was.
                LogHelper.Log("钉钉用户管理系统, frmCRM--ChromiumWebBrowser_OnBeforePopup: " + e1.ToString());
            }
        }
      
        /// <summary>
        /// 客户管理界面载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void framCRM_OnLoadEnd(object sender, Chromium.Event.CfxOnLoadEndEventArgs e)
        {
            try
            {
                JObject params1 = new JObject();

                // JObject.Add throws on a duplicate key, so the looked-up key name must differ
                // from every other key added below; a throw lands in the catch and setdata is
                // never called.
                params1.Add(LookupText(4810), RuntimeContextProvider.AppTitle);

                params1.Add("accountid", WCClient.Code.Config.AccountID);

                params1.Add("OperatorID", WCClient.Code.Config.OperatorID);

                params1.Add("OperatorName", WCClient.Code.Config.OperatorName);
                params1.Add("GroupID", WCClient.Code.Config.GroupID);

                params1.Add("URL", WCClient.Code.Config.ServerURL);

                params1.Add("uploadURL", WCClient.Code.Config.UploadURL);
                params1.Add("FaceURL", WCClient.Code.Config.FaceURL);
                params1.Add("avatarURL", WCClient.Code.Config.AvatarURL);

                params1.Add("MPHost", WCClient.Code.Config.MPHost);

                params1.Add("WeChatHost", WCClient.Code.Config.WeChatHost);

                params1.Add("avatar", WCClient.Code.Config.Avatar);

                // The role is read from the operator cache under "role" plus the role id; when it
                // is missing, the role permission string below becomes empty instead of failing.
                var role = OperatorCacheManager.GetCacheModel<RoleItem>("role" + WCClient.Code.Config.RoleID, "");

                params1.Add("accountPermission", PermissionHelper.GetAccountPermissionString(WCClient.Code.Config.AccountPermission));

                params1.Add("roldPermission",  role == null ? "" : PermissionHelper.GetOperatorPermissionString(role.permission));

                params1.Add("customVisibleFields", WCClient.Code.Config.CustomerVisibleFields);

                params1.Add("customFieldsName", WCClient.Code.Config.CustomerFieldsName);

                var cacheList = WCClient.Code.SettingCacheManager.GetCacheList<WCClient.Code.Models.DictionaryItem>("Dictionary" + 4, "");

                params1.Add("dictionarys", JToken.FromObject(cacheList));

                // The JSON is embedded as an escaped JavaScript string literal, and setdata receives
                // it as text.
                this.ExecuteJavascript("setdata(" + JsonConvert.SerializeObject(JsonConvert.SerializeObject(params1, Newtonsoft.Json.Formatting.None)) + ");");
            }
            catch (Exception e1)
            {
                LogHelper.Log("钉钉用户管理系统, frmCRM--framCRM_OnLoadEnd: " + e1.ToString());
            }
        }

        private void frmCRM_Load(object sender, EventArgs e)
        {
            // The system menu entry that WndProc reacts to is only attached here, so developer
            // tools stay unreachable unless DevToolsEnabled returns true when the form loads.
            if (AppGlobal.DevToolsEnabled())
            {
                SystemMenu.Attach(this);
            }
        }

        public void BeginSearch(JObject data)
        {
            // The page is cleared at once, before the slow download in BgWorker, so stale rows do
            // not stay visible while it runs.
            this.Chromium.ExecuteJavascript("clearData();");

            SearchTag = string.Empty;
            if (data != null)
            {
                if (data["Tag"] != null)
                {
                    SearchTag = data["Tag"].ToString();
                }

                // When this key is absent, SearchOperatorID keeps the value from the previous
                // search rather than being reset.
                if (data[LookupText(8526)] != null)
                {
                    SearchOperatorID = CheckData.Check_Int(data[LookupText(8526)]);
                }
            }

            this.PageIndex = 1;

            this.DataCount = 0;

            this.order = " order by wh_custom.CustomID desc";

            this.SecondFilterID = 0;

            this.FirstFilterID = 0;

            sql = string.Empty;

            // Without the all-customers permission, every search is limited to the logged-in
            // operator's own customers, and this condition comes first in the filter.
            if (!WCClient.Code.Config.Permission.CheckPermission(EnumOperatorPermission.客户搜索所有客户))//只能搜索自己的客户
            {
                sql += " and operatorid=" + WCClient.Code.Config.OperatorID + LookupText(12266);
            }

            if (!string.IsNullOrEmpty(SearchTag))
            {
                // Single quotes in the tag are doubled so the value stays inside the like pattern.
                sql += " and taginfo like '%" + SearchTag.Replace("'", "''") + "%' ";
            }

            if (SearchOperatorID > -1)
            {
                sql += " and operatorid=" + SearchOperatorID + LookupText(12266);
            }

            sql += LookupText(12356);

            // When the built filter ends with the looked-up suffix, its last three characters are
            // cut off before the filter is used.
            if (sql.EndsWith(LookupText(12384)))
            {
                sql = sql.Substring(0, sql.Length - 3);
            }

            // The sync and the query run on a thread-pool thread so the UI stays responsive;
            // BgWorker hands control back through Manager when done.
            new Action(BgWorker).BeginInvoke(null, null);
        }

        
        public void PageChange(int pageIndex)
        {
            // Only the page number changes; sql, order and any filter ids from the last search or
            // GetData call are reused as they are.
            PageIndex = pageIndex;
            this.Search();
        }

        //分页 数据更改
        public void GetData(JObject data)
        {
            PageIndex = 1;

            this.DataCount = 0;

            this.order = " order by wh_custom.CustomID desc";

            this.sql = string.Empty;
            if (!WCClient.Code.Config.Permission.CheckPermission(EnumOperatorPermission.客户搜索所有客户))//只能搜索自己的客户
            {
                this.sql += " and operatorid=" + WCClient.Code.Config.OperatorID + LookupText(12266);
            }

            this.SecondFilterID = 0;
            this.FirstFilterID = 0;

            bool flag = data != null;
            if (flag)
            {
                // The incoming PageIndex and DataCount values are used as a selector and a filter
                // id, not as paging values: for example {PageIndex: 2, DataCount: 15} sets
                // SecondFilterID to 15, and an id of 0 or less sets neither filter.
                long ac = CheckData.Check_Int(data["PageIndex"]);
                long id = CheckData.Check_Int(data["DataCount"]);

                if (id > 0)
                {
                    if (ac == 1)
                    {
                        FirstFilterID = id;
                    }

                    if (ac == 2)
                    {
                        SecondFilterID = id;
                    }
                }
            }

            // SearchTag and SearchOperatorID come from the last BeginSearch call, so the tag and
            // operator chosen there still apply when the filter ids change.
            if (!string.IsNullOrEmpty(SearchTag))
            {
                this.sql += " and taginfo like '%" + SearchTag.Replace("'", "''") + "%' ";
            }

            if (SecondFilterID > 0)
            {
                this.sql += LookupText(12422) + SecondFilterID + LookupText(12266);
            }

            if (FirstFilterID > 0)
            {
                this.sql += LookupText(12448) + FirstFilterID + LookupText(12500);
            }

            if (SearchOperatorID > -1)
            {
                this.sql += " and operatorid=" + SearchOperatorID + LookupText(12266);
            }

            this.sql += LookupText(12356);

            if (this.sql.EndsWith(LookupText(12384)))
            {
                this.sql = this.sql.Substring(0, this.sql.Length - 3);
            }

            Search();
        }

        private void Search()
        {
            this.Chromium.ExecuteJavascript("clearData();");
            new Action(LoadCustomList).BeginInvoke(null, null);
        }

        private void Manager()
        {
            this.Chromium.ExecuteJavascript("clearData();");
            new Action(LoadTagCustomList).BeginInvoke(null, null);
        }


        private void BgWorker()
        {
            try
            {
                // Dictionary items are fetched in batches of 800 for at most six rounds (4,800
                // items). With 1,700 pending items the batches are 800, 800 and 100, and the loop
                // stops after the third because 100 is below 800.
                int alltime = 6;
                int num = 800;
                bool reload = false;

                List<DictionaryItem> dt = null;
                while (alltime > 0)
                {
                    alltime--;
                    dt = SynchCommonData.DownLoadDictionaryData(num);
                    if (dt == null || dt.Count == 0)
                    {
                        break;
                    }

                    // The dictionary cache is reloaded only when at least one batch arrived, which
                    // avoids a needless reload when nothing changed.
                    reload = true;

                    #region 缓存部分
                    new DictionaryData().UpdateLocalDictionary(dt);
                    #endregion

                    if (dt.Count < num)
                    {
                        break;
                    }
                }

                if (reload)
                {
                    WCClient.Code.SettingCacheManager.ReloadCahce<DictionaryItem>();
                }

                // Customer data uses the same scheme with batches of 2,000: it stops on a null
                // response or on a missing or short list, for at most six rounds.
                alltime = 6;
                num = 2000;
                while (alltime > 0)
                {
                    alltime--;
                    CRMContent cc = (CRMContent)SynchCommonData.DownLoadCrmData(num);
                    if (cc == null)
                    {
                        break;
                    }

                    CRMData crmdata = new CRMData();
                    crmdata.UpdateLocalData(cc.CustomList);

                    if (cc.CustomList == null || cc.CustomList.Count < num)
                    {
                        break;
                    }
                }

                // This code runs on a thread-pool thread, so UI work must go through BeginInvoke;
                // the handle and disposal checks stop that call once the form is closed.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    BeginInvoke(new Action(delegate ()
                    {
                        Manager();
                    }));
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("钉钉用户管理系统, frmCRM--BgWorker: " + e.ToString());
            }
        }

        private void LoadCustomList()
        {
            try
            {
                var data = new JObject();

                CRMData crmdata = new CRMData();
                List<CustomItem> custs = null;
                // GetCustomList receives DataCount by ref and fills in the total row count for the
                // filter, which the page count below is built from.
                custs = crmdata.GetCustomList(PageIndex, PageSize, ref DataCount, sql, order);

                // An empty result is sent as null rather than an empty array.
                data.Add("CustomList", custs == null || custs.Count == 0 ? null : JToken.FromObject(custs));
                data.Add("RecordCount", DataCount);
                data.Add(LookupText(12624), PageIndex);
                data.Add(LookupText(12644), PageSize);
                data.Add(LookupText(12664), PageIndex);
                // With 45 records and a page size of 20, this is ceil(2.25) = 3 pages.
                data.Add(LookupText(12680), (int)Math.Ceiling((double)DataCount / (double)PageSize));
                data.Add(LookupText(12702), DataCount);

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    BeginInvoke(new Action(delegate ()
                    {
                        // The JSON is built on the worker thread, but the script runs on the UI
                        // thread, where the browser control is used.
                        this.Chromium.ExecuteJavascript("setcuslist(" + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ");");
                    }));
                }
            }
            catch (Exception e)
            {
                LogHelper.Log(LookupText(12724) + e.ToString());
            }
        }

        private void LoadTagCustomList()
        {
            try
            {
                var data = new JObject();

                CRMData crmdata = new CRMData();

                // Tag counts are taken with the same filter as the customer list, so the numbers
                // match the current search; sorting by num puts the most-used tags first.
                List<DictionaryItem> tags = new DictionaryData().GetGroupTagList();
                if (tags != null && tags.Count > 0)
                {
                    tags = crmdata.GetGroupTagCount(tags, sql);
                    tags = tags.OrderByDescending(t => t.num).ToList();
                }

                // A missing tag list is sent as an empty array, so the page always receives this
                // key.
                data.Add(LookupText(12766), JToken.FromObject(tags ?? new List<DictionaryItem>()));

                List<CustomItem> custs = crmdata.GetCustomList(PageIndex, PageSize, ref DataCount, sql, order);

                data.Add("CustomList", custs == null || custs.Count == 0 ? null : JToken.FromObject(custs));
                data.Add("RecordCount", DataCount);
                data.Add(LookupText(12624), PageIndex);
                data.Add(LookupText(12644), PageSize);
                data.Add(LookupText(12664), PageIndex);
                data.Add(LookupText(12680), (int)Math.Ceiling((double)DataCount / (double)PageSize));
                data.Add(LookupText(12702), DataCount);

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    BeginInvoke(new Action(delegate ()
                    {
                        this.Chromium.ExecuteJavascript(LookupText(363632) + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + ");");
                    }));
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("钉钉用户管理系统, frmCRM--BgWorker: " + e.ToString());
            }
        }

        public string WeChatHttpRequest(string act, JObject obj, string file = "")
        {
            string url;
            while (true)
            {
                // Each request carries the current tick count, so consecutive URLs differ.
                url = WCClient.Code.Config.ServerURL + "index.php?scene=wechat&user=" + WCClient.Code.Config.AccountID + "&time=" + DateTime.Now.Ticks;
                var headerDic = new Dictionary<string, string>();
                // The payload is compact JSON, URL-encoded and passed to HttpGetData under the key
                // data; with no object the value is null.
                headerDic.Add("data", obj == null ? null : HttpUtility.UrlEncode(obj.ToString(Newtonsoft.Json.Formatting.None)));
                var res = WCClient.Code.RequestCommon.HttpGetData(url, act, headerDic, file);
                return res;
            }
        }

        public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
        {
            // When no access token is available, no request is sent and an empty string is
            // returned.
            var mp = WCClient.Code.SettingCacheManager.GetMPAccessToken(true);

            if (mp == null)
            {
                return "";
            }

            var headerDic = new Dictionary<string, string>();
            headerDic.Add("data", obj == null ? null : HttpUtility.UrlEncode(obj.ToString(Newtonsoft.Json.Formatting.None)));

            // The token is appended as the mptoken query value, and the URL starts with the
            // looked-up prefix followed by MPHost.
            var url = LookupText(10716) + WCClient.Code.Config.MPHost + "index.php?scene=wechat&user=" + WCClient.Code.Config.AccountID + "&time=" + DateTime.Now.Ticks + "&mptoken=" + mp.token;

            var res = WCClient.Code.RequestCommon.HttpGetData(url, act, headerDic, file);

            return res;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base class is disposed whether or not managed parts were released above.
            base.Dispose(disposing);
        }




        #region 窗体初始化

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmCRM
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1006, 753);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MinimumSize = new System.Drawing.Size(1024, 800);
            this.Name = "frmCRM";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmCRM";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmCRM_Load);
            this.ResumeLayout(false);

        }

        #endregion

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so normal message processing is unchanged, and the
            // dev-tools command is handled in addition to it.
            base.WndProc(ref m);


            
            if (m.Msg == SystemMenu.MenuMessage && (int)m.WParam == SystemMenu.DevToolsCommand)
            {
                ((BrowserCore)this.Chromium).ShowDevTools();
            }
        }

        internal static string LookupText(int id)
        {
            // All looked-up keys, SQL fragments, script prefixes and log prefixes in this class
            // come from the shared string table by number.
            return ResourceLookup.StringTable.GetString(id);
        }

        //CRM搜索数据
        string sql;
        /// <summary>
        /// Filters by operator for any value above -1.
        /// </summary>
        int SearchOperatorID;
        /// <summary>
        /// One-based page number; every new search or filter change sets it back to 1.
        /// </summary>
        int PageIndex;
        /// <summary>
        /// Total matching rows, filled in by each query and sent to the page as the record count.
        /// </summary>
        int DataCount;
        string SearchTag;
        string order;
        /// <summary>
        /// Rows per page, passed to every query and used as the divisor for the page count.
        /// </summary>
        int PageSize;
        /// <summary>
        /// Filter ids are reset to 0 by each new search, and 0 means the filter is off.
        /// </summary>
        long SecondFilterID;
        long FirstFilterID;
        private System.ComponentModel.IContainer components = null;
    }
}
