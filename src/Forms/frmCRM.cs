/*
 * Hosts a Chromium page for browsing customer records and feeds it data through JavaScript calls.
 * When a page finishes loading, account, operator, permission and group-tag settings are sent to
 * the page's OnAppInit. Searches and filters build a SQL WHERE fragment in shared fields (sql,
 * keyWord, groupTag, currentPage, order and others), and later background steps read those fields.
 * A search first downloads dictionary and customer data in batches on a thread-pool thread, then
 * queries the local store with group-tag counts and sends the result to AppendSearchData; filters
 * and page changes skip the download and send one page to AppendPageData. Every background step
 * checks that the window still has a live handle before marshaling back with BeginInvoke, and two
 * helpers send HTTP requests to WeChat endpoints.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmCRM : WinFormium
    {
        #region 窗体内容
        /// <summary>
        /// Every popup is cancelled by SetReturnValue(true); when a target URL is present, it is
        /// passed to CheckData.OpenBrowser instead of opening a Chromium popup window.
        /// </summary>
        private void CfxLifeSpanHandler_OnBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
        {
            try
            {
                e.SetReturnValue(true);

                // With an empty target URL nothing is opened, but the popup is still cancelled.
                if (!string.IsNullOrEmpty(e.TargetUrl))
                {
                    CheckData.OpenBrowser(e.TargetUrl);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so the browser event never fails.
                LogHelper.Log("CfxLifeSpanHandler_OnBeforePopup" + ex.ToString());
            }
        }
        /// <summary>
        /// Each time a load finishes, the app settings are collected into one JSON object and
        /// passed to the page's OnAppInit.
        /// </summary>
        private void CfxLoadHandler_OnLoadEnd(object sender, Chromium.Event.CfxOnLoadEndEventArgs e)
        {
            try
            {
                JObject appInfo = new JObject();

                appInfo.Add("AppName", ResourceHelper.AppTitle);

                //加入一些参数初始化
                appInfo.Add("AccountID", Config.AccountID);
                appInfo.Add("OperatorID", Config.OperatorID);
                appInfo.Add("OperatorName", Config.OperatorName);
                appInfo.Add("GroupID", Config.GroupID);
                appInfo.Add("ServerPath", Config.ServerURL);
                appInfo.Add("FilePath", Config.UploadURL);
                appInfo.Add("FacePath", Config.FaceURL);
                appInfo.Add("AvatarPath", Config.AvatarURL);
                appInfo.Add("MPHost", Config.MPHost);
                appInfo.Add("WeChatHost", Config.WeChatHost);
                appInfo.Add("Avatar", Config.Avatar);

                // The role is looked up under the key "RoleID=<id>"; when it is not found, the
                // user permission string is sent as empty instead of throwing.
                RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>("RoleID=" + Config.RoleID.ToString(), "");
                appInfo.Add("OperatorPermissionStringValue", Config.AccountPermission.GetAccountPermissionString());
                appInfo.Add("UserPermissionStringValue", role == null ? "" : role.permission.GetOperatorPermissionString());

                appInfo.Add("CustomerVisibleFields", Config.CustomerVisibleFields);
                appInfo.Add("CustomerFieldsName", Config.CustomerFieldsName);

                //群组列表 
                var groupTagList = SettingCacheManager.GetCacheList<DictionaryItem>("num=" + 4.ToString(), "");
                // JToken.FromObject nests the list as a JSON array rather than a string.
                appInfo.Add("GroupTagList", JToken.FromObject(groupTagList));

                // The object is serialized with Formatting.None into a single JavaScript literal
                // that becomes OnAppInit's only argument.
                ExecuteJavascript("OnAppInit(" + JsonConvert.SerializeObject(appInfo, Formatting.None) + ")");
            }
            catch (Exception ex)
            {
                LogHelper.Log("CfxLoadHandler_OnLoadEnd-" + ex.ToString());
            }
        }

        #endregion

        private void frmCRM_Load(object sender, EventArgs e)
        {
            // The hotkey is registered only when dev tools are enabled; WndProc reacts to it.
            if (AppGlobal.DevToolsEnabled())
            {
                WinAPI.RegisterDevToolsHotKey(this);
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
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

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first so normal message processing is unchanged; the dev tools
            // check only adds behaviour on top.
            base.WndProc(ref m);

            //快捷键打开devtool
            if (m.Msg == WinAPI.DevToolsMessage && m.WParam.ToInt32() == WinAPI.DevToolsKey)
            {
                Chromium.ShowDevTools();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Starts a new search requested by the page. keyWord is always reset, but groupTag keeps
        /// its previous value when data has no GroupTag. Paging, order, year and order-type filters
        /// are reset, the WHERE fragment is rebuilt, and the download runs in CRM_Step2.
        /// </summary>
        public void BeginSearch(Newtonsoft.Json.Linq.JObject data)
        {
            Chromium.ExecuteJavascript("SetLoading('" + LanguageHelper.GetSearchingText() + "')");

            keyWord = string.Empty;
            if (data != null)
            {
                if (data["KeyWord"] != null)
                {
                    keyWord = data["KeyWord"].ToString();
                }
                if (data["GroupTag"] != null)
                {
                    groupTag = CheckData.Check_Int(data["GroupTag"]);
                }
            }

            currentPage = 1;
            totalCount = 0;
            order = "id desc";
            customOrderType = 0;
            searchYear = 0;
            sql = string.Empty;

            // Operators without this permission see only rows whose operate_id equals their own
            // ID.
            if (!Config.Permission.CheckPermission(EnumOperatorPermission.添加修改客户信息)) //反之是只有自己的客户信息
            {
                sql = sql + " operate_id = " + Config.OperatorID + " and ";
            }

            if (!string.IsNullOrEmpty(keyWord))
            {
                // Single quotes are doubled so a quote inside the keyword cannot end the string
                // literal.
                sql = sql + " name like '%" + keyWord.Replace("'", "''") + "%' and ";
            }

            // A value of -1 or lower means no tag filter.
            if (groupTag > -1)
            {
                sql = sql + " GroupTag=" + groupTag.ToString() + " and ";
            }

            // Every condition ends with "and", so "1=1 and" leaves a trailing "and" to strip.
            // Example with full permission, keyword "Li" and tag 2: " name like '%Li%' and
            // GroupTag=2 and 1=1 and" becomes " name like '%Li%' and  GroupTag=2 and 1=1 ". With
            // no conditions the result is "1=1 ".
            sql = sql + "1=1 and";

            //去掉结尾的and
            if (sql.EndsWith("and"))
            {
                sql = sql.Substring(0, sql.Length - 3);
            }

            // The delegate's BeginInvoke runs the download on a thread-pool thread; results come
            // back later through CRM_Step1.
            new Action(CRM_Step2).BeginInvoke(null, null);
        }

        //获取数据
        public void GetData(Newtonsoft.Json.Linq.JObject data)
        {
            // Applies a filter from the page. keyWord and groupTag from the last BeginSearch are
            // kept, while page, order and the type filters are reset before the fragment is
            // rebuilt.
            currentPage = 1;
            totalCount = 0;
            order = "id desc";
            sql = string.Empty;

            if (!Config.Permission.CheckPermission(EnumOperatorPermission.添加修改客户信息)) //反之是只有自己的客户信息
            {
                sql = sql + " operate_id = " + Config.OperatorID + " and ";
            }

            customOrderType = 0;
            searchYear = 0;

            if (data != null)
            {
                // InputType 1 makes CustomType a year filter and InputType 2 makes it an
                // order-type filter; for example, InputType 2 with CustomType 3 adds "
                // CustomorderType=3 and ". Other InputType values, or a CustomType of zero or
                // less, leave both filters off.
                long InputType = CheckData.Check_Int(data["InputType"]);
                long CustomType = CheckData.Check_Int(data["CustomType"]);
                if (CustomType > 0)
                {
                    if (InputType == 1)
                    {
                        searchYear = CustomType;
                    }
                    if (InputType == 2)
                    {
                        customOrderType = CustomType;
                    }
                }
            }

            if (!string.IsNullOrEmpty(keyWord))
            {
                sql = sql + " name like '%" + keyWord.Replace("'", "''") + "%' and ";
            }

            if (customOrderType > 0)
            {
                sql = sql + " CustomorderType=" + customOrderType.ToString() + " and ";
            }

            if (searchYear > 0)
            {
                // The year is compared as a quoted string.
                sql = sql + " Year='" + searchYear.ToString() + "' and ";
            }

            if (groupTag > -1)
            {
                sql = sql + " GroupTag=" + groupTag.ToString() + " and ";
            }

            sql = sql + "1=1 and";

            //去掉结尾的and
            if (sql.EndsWith("and"))
            {
                sql = sql.Substring(0, sql.Length - 3);
            }

            // No download happens here; the query goes straight to a single page.
            CRM_Page();
        }

        public string WeChatHttpRequest(string act, JObject obj, string file = "")
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            // The object is serialized compactly and URL-encoded into the "data" parameter; a null
            // object gives a null value.
            param.Add("data", obj == null ? null : System.Web.HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));

            // The t parameter is the current tick count, so the URL differs on every call.
            string url = Config.ServerURL + "/WeChat/Api?AccountID=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();

            return RequestCommon.HttpGetData(url, act, param, file);
        }

        public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
        {
            // When no access token is available, an empty string is returned and no request is
            // sent.
            TokenItem tokenItem = SettingCacheManager.GetMPAccessToken(true);
            if (tokenItem == null)
            {
                return "";
            }

            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("data", obj == null ? null : System.Web.HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));

            string url = "http://" + Config.MPHost + "/Api/WeChat?AccountID=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString() + "&token=" + tokenItem.token;

            return RequestCommon.HttpGetData(url, act, param, file);
        }

        /// <summary>
        /// Runs on a thread-pool thread. The dictionary is downloaded in batches of up to 800 for
        /// at most 6 rounds: a full batch means more may remain, so the loop continues, while an
        /// empty or partial batch stops it. Customers follow in batches of 2000 under the same
        /// rule, so one search pulls at most 12000 records. The work then continues on the UI
        /// thread.
        /// </summary>
        private void CRM_Step2()
        {
            try
            {
                int loadCount = 6;
                int maxcount = 800;
                bool dictUpdated = false;

                //下载自定义字典
                while (loadCount > 0)
                {
                    loadCount--;
                    List<DictionaryItem> dictItems = SynchCommonData.DownLoadDictionaryData(maxcount);

                    if (dictItems != null && dictItems.Count > 0)
                    {
                        dictUpdated = true;
                        new DictionaryData().UpdateLocalDictionary(dictItems);

                        if (dictItems.Count >= maxcount)
                        {
                            // A full batch skips the break below and downloads again while rounds
                            // remain.
                            continue;
                        }
                    }
                    // Reached on a null, empty or partial dictionary batch.
                    break;
                }

                if (dictUpdated)
                {
                    // The cache is reloaded only when at least one batch was stored.
                    SettingCacheManager.ReloadCahce<DictionaryItem>();
                }

                //下载客户数据
                loadCount = 6;
                maxcount = 2000;

                while (loadCount > 0)
                {
                    loadCount--;
                    CRMContent crmContent = SynchCommonData.DownLoadCrmData(maxcount);

                    if (crmContent == null)
                    {
                        break;
                    }

                    new CRMData().UpdateLocalData(crmContent.CustomList);

                    if (crmContent.CustomList == null || crmContent.CustomList.Count < maxcount)
                    {
                        break;
                    }
                }

                // If the window closed during the download, the step stops quietly instead of
                // calling BeginInvoke on a dead handle.
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }

                this.BeginInvoke(new Action(CRM_Step1));
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; no results are sent to the page.
                LogHelper.Log("CRM_Step5-" + ex.ToString());
            }
        }

        private void CRM_Step1()
        {
            // Runs on the UI thread and continues the search chain into CRM_Step4.
            CRM_Step4();
        }

        public void PageChange(int pageIndex)
        {
            // The index is used as given; it counts from 1, matching the reset in BeginSearch and
            // GetData.
            currentPage = pageIndex;
            CRM_Page();
        }

        private void CRM_Page()
        {
            // The loading text is shown on the calling thread before the query moves to a
            // thread-pool thread in CRM_Step5.
            Chromium.ExecuteJavascript("SetLoading('" + LanguageHelper.GetLoadingText() + "')");

            new Action(CRM_Step5).BeginInvoke(null, null);
        }
        private void CRM_Step4()
        {
            // This is the same pattern as CRM_Step_Page, but it leads to CRM_Step6, which also
            // returns group-tag counts.
            Chromium.ExecuteJavascript("SetLoading('" + LanguageHelper.GetLoadingText() + "')");

            new Action(CRM_Step6).BeginInvoke(null, null);
        }

        private void CRM_Step5()
        {
            try
            {
                JObject data = new JObject();
                CRMData crmData = new CRMData();

                List<CustomItem> customList = null;

                // Reads one page using the shared sql and order; totalCount is filled through ref.
                customList = crmData.GetCustomList(currentPage, pageSize, ref totalCount, sql, order);

                // An empty page is sent as null rather than an empty array.
                data.Add("CustomList", (customList == null || customList.Count == 0) ? null : JToken.FromObject(customList));
                data.Add("TotalCount", totalCount);
                data.Add("PageIndex", currentPage);
                data.Add("PageSize", pageSize);
                data.Add("CurrentPage", currentPage);
                // The page count is rounded up; for example, 45 records with a page size of 20
                // give 3 pages.
                data.Add("TotalPages", (int)Math.Ceiling((double)totalCount / pageSize));
                data.Add("RecordCount", totalCount);

                //判断界面是否存在
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }

                // The JavaScript call is marshaled back to the UI thread, as in the other paths
                // that call ExecuteJavascript.
                this.BeginInvoke(new Action(() =>
                {
                    Chromium.ExecuteJavascript("AppendPageData(" + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + ")");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("LoadData-" + ex.ToString());
            }
        }

        /// <summary>
        /// Builds the search result: group tags with counts computed under the current sql, sorted
        /// by num from largest to smallest, plus the current page of customers. The result is sent
        /// to AppendSearchData on the UI thread.
        /// </summary>
        private void CRM_Step6()
        {
            try
            {
                JObject data = new JObject();
                CRMData crmData = new CRMData();
                List<DictionaryItem> dictItems = null;

                List<CustomItem> customList = null;

                ///分组标签情况
                dictItems = new DictionaryData().GetGroupTagList();

                // Counting and sorting are skipped when no group tags exist.
                if (dictItems != null && dictItems.Count > 0)
                {
                    dictItems = crmData.GetGroupTagCount(dictItems, sql);
                    dictItems = dictItems.OrderByDescending(e => e.num).ToList();//默认群组标签
                }

                data.Add("GroupTagList", JToken.FromObject(dictItems));

                // The query and paging fields match CRM_Step5, so both views page the same way.
                customList = crmData.GetCustomList(currentPage, pageSize, ref totalCount, sql, order);

                data.Add("CustomList", (customList == null || customList.Count == 0) ? null : JToken.FromObject(customList));
                data.Add("TotalCount", totalCount);
                data.Add("PageIndex", currentPage);
                data.Add("PageSize", pageSize);
                data.Add("CurrentPage", currentPage);
                data.Add("TotalPages", (int)Math.Ceiling((double)totalCount / pageSize));
                data.Add("RecordCount", totalCount);

                // If the window closed while the query ran, the result is dropped.
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }

                this.BeginInvoke(new Action(() =>
                {
                    Chromium.ExecuteJavascript("AppendSearchData(" + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + ")");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("CRM_Step5-" + ex.ToString());
            }
        }
    }
}
