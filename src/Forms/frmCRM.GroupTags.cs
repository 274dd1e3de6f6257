/*
 * Runs the customer screen of a Chromium-hosted form. When the page finishes loading, it receives
 * one JSON object built from Config values, permission strings and cached group tags. BeginSearch,
 * GetData and PageChange change the shared paging fields and the filter string in sql, then load
 * data on a worker thread. BeginSearch first runs SyncData to pull dictionary and CRM records into
 * local storage, and then LoadGroupTagData, which counts tags and reads the current page. Results
 * return to the page through ExecuteJavascript, but only while the form handle exists and the form
 * is not disposed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.Data;
using Chromium;
using Chromium.Event;
using Newtonsoft.Json.Linq;
using System.Linq;
using Newtonsoft.Json;

namespace WCClient.Forms
{
    public partial class frmCRM : WinFormium
    {
        /// <summary>
        /// Every label, key and script fragment in this file comes from this lookup by numeric id,
        /// and the result is cast to string.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return (string)StringResources.StringTable.GetString(id);
        }

        /// <summary>
        /// Stops Chromium from opening its own popup window. Instead, any non-empty target URL is
        /// passed to CheckData.OpenBrowser.
        /// </summary>
        private void Browser_OnBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
        {
            try
            {
                // Setting the return value to true cancels creation of the CEF popup. It is set
                // before anything else, so the popup stays cancelled even if OpenBrowser throws.
                e.SetReturnValue(true);

                if (!string.IsNullOrEmpty(e.TargetUrl))
                {
                    CheckData.OpenBrowser(e.TargetUrl);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetResourceString(11400) + ex.ToString());
            }
        }

        /// <summary>
        /// Registers the developer-tools key only when AppGlobal.DevToolsEnabled() is true.
        /// </summary>
        private void frmCRM_Load(object sender, System.EventArgs e)
        {
            if (AppGlobal.DevToolsEnabled())
            {
                WindowMessages.KeyCodes.RegisterDevToolsKey(this);
            }
        }

        /// <summary>
        /// Builds one flat JObject and passes it to page script as a single call after each load
        /// end. Any exception is logged and not rethrown, so a bad config value leaves the page
        /// without this data.
        /// </summary>
        private void Browser_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                JObject data = new JObject();

                data.Add(GetResourceString(4510), (string)Code.Common.AppInfo.AppTitle);

                data.Add(GetResourceString(3890), WCClient.Code.Config.AccountID);

                data.Add(GetResourceString(3940), WCClient.Code.Config.OperatorID);

                data.Add(GetResourceString(3912), WCClient.Code.Config.OperatorName);

                data.Add(GetResourceString(8326), WCClient.Code.Config.GroupID);

                data.Add(GetResourceString(8344), WCClient.Code.Config.ServerURL);
                data.Add(GetResourceString(8366), WCClient.Code.Config.UploadURL);
                data.Add(GetResourceString(8388), WCClient.Code.Config.FaceURL);
                data.Add(GetResourceString(8406), WCClient.Code.Config.AvatarURL);
                data.Add(GetResourceString(9334), WCClient.Code.Config.MPHost);
                data.Add(GetResourceString(10656), WCClient.Code.Config.WeChatHost);
                data.Add(GetResourceString(8428), WCClient.Code.Config.Avatar);

                // The role is read from the operator cache under a key made from a resource prefix
                // plus Config.RoleID. A missing role gives an empty permission string, not a
                // failure.
                RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>(GetResourceString(11478) + WCClient.Code.Config.RoleID, "");
                data.Add(GetResourceString(10478), (string)PermissionHelper.GetAccountPermissionString(WCClient.Code.Config.AccountPermission));
                data.Add(GetResourceString(11496), role == null ? "" : (string)PermissionHelper.GetOperatorPermissionString(role.permission));

                data.Add(GetResourceString(11522), WCClient.Code.Config.CustomerVisibleFields);
                data.Add(GetResourceString(10704), WCClient.Code.Config.CustomerFieldsName);

                // Group tags come from the settings cache under a resource prefix followed by the
                // number 4. The list is serialized whole, even when it is empty.
                List<DictionaryItem> groupTags = WCClient.Code.SettingCacheManager.GetCacheList<DictionaryItem>(GetResourceString(8452) + 4, "");
                data.Add(GetResourceString(11568), JToken.FromObject(groupTags));

                // The JSON is written without indentation and placed between two script fragments,
                // so the page gets it as a single call argument.
                this.ExecuteJavascript(GetResourceString(11598) + JsonConvert.SerializeObject(data, Formatting.None) + GetResourceString(500));
            }

            catch (Exception ex)
            {
                LogHelper.Log(GetResourceString(11626) + ex.ToString());
            }
        }

        /// <summary>
        /// The base handler runs first. Afterwards a key-down of F12 opens Chromium developer
        /// tools. This check does not look at the DevToolsEnabled setting.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            bool flag = m.Msg == WindowMessages.KeyCodes.KeyDownMessage
                && m.WParam.ToInt32() == WindowMessages.KeyCodes.F12Key;
            if (flag)
            {
                this.Chromium.ShowDevTools(null);
            }
        }


        /// <summary>
        /// 开始搜索客户
        /// </summary>
        public void BeginSearch(JObject data)
        {
            // Starts a new search. The search text and group condition are read from the optional
            // JObject, paging and time filters are reset, and the sql filter is rebuilt. SyncData
            // then runs asynchronously, so the list is reloaded only after local data is
            // refreshed.
            this.Chromium.ExecuteJavascript(GetResourceString(11688) + (string)SessionProvider.Session.GetSessionObject() + GetResourceString(7868));

            searchText = String.Empty;

            if (data != null)
            {
                // When the key is absent, searchText stays empty. customergroupCondation, however,
                // keeps its previous value when its key is absent.
                if (data[GetResourceString(158)] != null)
                {
                    searchText = data[GetResourceString(158)].ToString();
                }

                if (data[GetResourceString(8084)] != null)
                {
                    customergroupCondation = CheckData.Check_Int(data[GetResourceString(8084)]);
                }
            }

            // Paging and time filters are reset here, so a new search always starts on page 1 with
            // no tagging or contact time condition.
            PageIndex = 1;
            dataCount = 0;
            order = GetResourceString(11730);
            taggingTime = 0L;
            contactTime = 0L;
            this.sql = string.Empty;

            // Operators without the "show all customers" permission get a clause that limits rows
            // to their own OperatorID.
            if (!PermissionHelper.CheckPermission(WCClient.Code.Config.Permission, EnumOperatorPermission.显示所有客户))
            {
                sql = sql + GetResourceString(11786) + WCClient.Code.Config.OperatorID + GetResourceString(11808);
            }

            if (!string.IsNullOrEmpty(searchText))
            {
                // Single quotes in the search text are doubled before the text is put inside the
                // clause.
                sql = sql + GetResourceString(11822) + searchText.Replace("'", "''") + GetResourceString(11854);
            }

            // A value of -1 or below means no group condition is added.
            if (customergroupCondation > -1)
            {
                this.sql = this.sql + GetResourceString(11872) + customergroupCondation + GetResourceString(11808);
            }

            sql = sql + GetResourceString(11898);

            //过滤掉结尾多余的部分
            if (this.sql.EndsWith(GetResourceString(11926)))
            {
                this.sql = this.sql.Substring(0, this.sql.Length - 3);
            }

            // SyncData runs on a thread-pool thread through the delegate's BeginInvoke, so network
            // and database work does not block the UI.
            new System.Action(this.SyncData).BeginInvoke(null, null);
        }
        /// <summary>
        /// datagrid翻页
        /// </summary>
        public void PageChange(int pageIndex)
        {
            // Only the page number changes. The current sql and order are reused, so the filter
            // from the last BeginSearch or GetData still applies.
            this.PageIndex = pageIndex;
            BeginLoadPage();
        }
        /// <summary>
        /// Rebuilds the filter with time conditions, but keeps searchText and
        /// customergroupCondation from the last BeginSearch. Then it loads page 1 without syncing.
        /// </summary>
        public void GetData(JObject data)
        {
            this.PageIndex = 1;
            this.dataCount = 0;
            this.order = GetResourceString(11730);
            this.sql = string.Empty;

            if (!PermissionHelper.CheckPermission(WCClient.Code.Config.Permission, EnumOperatorPermission.显示所有客户))
            {
                this.sql = this.sql + GetResourceString(11786) + WCClient.Code.Config.OperatorID + GetResourceString(11808);
            }

            this.taggingTime = 0L;
            this.contactTime = 0L;

            if (data != null)
            {
                // A timeValue of 0 or below adds no time filter. Mode 1 sets contactTime and mode
                // 2 sets taggingTime. For example, mode 2 with value 7 sets taggingTime to 7 and
                // leaves contactTime at 0.
                int timeMode = CheckData.Check_Int(data[GetResourceString(11936)]);
                int timeValue = CheckData.Check_Int(data[GetResourceString(11948)]);
                if (timeValue > 0L)
                {
                    if (timeMode == 1L)
                    {
                        this.contactTime = timeValue;
                    }
                    else if (timeMode == 2L)
                    {
                        this.taggingTime = timeValue;
                    }
                }
            }

            if (!string.IsNullOrEmpty(searchText))
            {
                this.sql = this.sql + GetResourceString(11822) + searchText.Replace("'", "''") + GetResourceString(11854);
            }

            if (this.taggingTime > 0L)
            {
                this.sql = this.sql + GetResourceString(11964) + this.taggingTime + GetResourceString(11808);
            }

            if (this.contactTime > 0L)
            {
                // The contact-time clause ends with a different resource suffix from the other
                // clauses.
                this.sql = this.sql + GetResourceString(11990) + this.contactTime + GetResourceString(12042);
            }

            if (customergroupCondation > -1)
            {
                this.sql = this.sql + GetResourceString(11872) + customergroupCondation + GetResourceString(11808);
            }

            this.sql = this.sql + GetResourceString(11898);

            if (this.sql.EndsWith(GetResourceString(11926)))
            {
                this.sql = this.sql.Substring(0, this.sql.Length - 3);
            }

            BeginLoadPage();
        }

        /// <summary>
        /// First sends session info to the page, then reads the current page on a worker thread.
        /// </summary>
        private void BeginLoadPage()
        {
            this.Chromium.ExecuteJavascript(GetResourceString(11688) + (string)SessionProvider.Session.GetSessionInfo() + GetResourceString(7868));
            new System.Action(this.LoadPageData).BeginInvoke(null, null);
        }

        /// <summary>
        /// Same pattern as BeginLoadPage, but the worker also recounts group tags.
        /// </summary>
        private void BeginLoadGroupTags()
        {
            this.Chromium.ExecuteJavascript(GetResourceString(11688) + (string)SessionProvider.Session.GetSessionInfo() + GetResourceString(7868));
            new System.Action(this.LoadGroupTagData).BeginInvoke(null, null);
        }

        private void SyncData()
        {
            try
            {
                // Dictionary items are fetched in up to 6 batches of 800. The loop stops on a null
                // or empty batch, or on a batch smaller than 800. For example, 1700 items come as
                // 800, 800 and 100: three rounds.
                int retryCount = 6;
                int maxCount = 800;
                bool dictionaryChanged = false;

                //同步标签
                while (retryCount > 0)
                {
                    retryCount--;
                    List<DictionaryItem> list = SynchCommonData.DownLoadDictionaryData(maxCount);
                    if (list == null || list.Count == 0)
                    {
                        break;
                    }
                    dictionaryChanged = true;
                    new DictionaryData().UpdateLocalDictionary(list);
                    if (list.Count < maxCount)
                    {
                        break;
                    }
                }

                // The dictionary cache is reloaded only when at least one batch was stored.
                if (dictionaryChanged)
                {
                    SettingCacheManager.ReloadCahce<DictionaryItem>();
                }

                retryCount = 6;
                // CRM data is fetched in up to 6 batches of 2000. Another round runs only if the
                // tag list or the customer list came back full. A null result ends the loop.
                maxCount = 2000;
                while (retryCount > 0)
                {
                    retryCount--;
                    CRMContent content = (CRMContent)SynchCommonData.DownLoadCrmData(maxCount);
                    if (content == null)
                    {
                        break;
                    }
                    new CRMData().UpdateLocalData(content.CustomTagList, content.CustomList);

                    bool hasMore = (content.CustomTagList != null && content.CustomTagList.Count >= maxCount)
                        || (content.CustomList != null && content.CustomList.Count >= maxCount);
                    if (!hasMore)
                    {
                        break;
                    }
                }

                // The UI refresh is posted to the form's thread, and only while the handle exists
                // and the form is not disposed. After disposal the sync finishes quietly.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new System.Action(this.OnSyncCompleted));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetResourceString(12078) + ex.ToString());
            }
        }

        private void OnSyncCompleted()
        {
            BeginLoadGroupTags();
        }

        /// <summary>
        /// Runs on a worker thread. GetCustomList fills dataCount by ref, and dataCount then
        /// supplies both total fields and the page count. For example, 45 rows with a PageSize of
        /// 20 give Math.Ceiling(2.25) = 3 pages.
        /// </summary>
        private void LoadPageData()
        {
            try
            {
                JObject data = new JObject();
                CRMData crmData = new CRMData();
                List<CustomItem> list = crmData.GetCustomList(this.PageIndex, this.PageSize, ref this.dataCount, this.sql, this.order);

                // An empty or null result is sent as JSON null, not as an empty array.
                data.Add(GetResourceString(12122), (list == null || list.Count == 0) ? null : JToken.FromObject(list));
                data.Add(GetResourceString(12140), this.dataCount);
                data.Add(GetResourceString(12166), this.PageIndex);
                data.Add(GetResourceString(12186), this.PageSize);
                data.Add(GetResourceString(12206), this.PageIndex);
                data.Add(GetResourceString(12222), (int)Math.Ceiling((double)this.dataCount / (double)this.PageSize));
                data.Add(GetResourceString(12244), this.dataCount);

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    // The script call is marshalled to the UI thread with Control.BeginInvoke,
                    // because this method runs on a worker thread.
                    this.BeginInvoke(new System.Action(delegate ()
                    {
                        this.Chromium.ExecuteJavascript(GetResourceString(358018) + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + GetResourceString(500));
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetResourceString(12266) + ex.ToString());
            }
        }

        /// <summary>
        /// Counts each group tag under the current sql filter and sorts the tags by num, highest
        /// first. It then reads the current page and sends both in one payload to a different
        /// script entry point from LoadPageData.
        /// </summary>
        private void LoadGroupTagData()
        {
            try
            {
                JObject data = new JObject();
                CRMData crmData = new CRMData();

                List<DictionaryItem> groupTags = new DictionaryData().GetGroupTagList();
                // Counting and sorting are skipped for a null or empty list. FromObject then
                // receives that list as it is.
                if (groupTags != null && groupTags.Count > 0)
                {
                    groupTags = crmData.GetGroupTagCount(groupTags, this.sql);
                    groupTags = groupTags.OrderByDescending(item => item.num).ToList();
                }
                data.Add(GetResourceString(12308), JToken.FromObject(groupTags));

                List<CustomItem> list = crmData.GetCustomList(this.PageIndex, this.PageSize, ref this.dataCount, this.sql, this.order);

                data.Add(GetResourceString(12122), (list == null || list.Count == 0) ? null : JToken.FromObject(list));
                data.Add(GetResourceString(12140), this.dataCount);
                data.Add(GetResourceString(12166), this.PageIndex);
                data.Add(GetResourceString(12186), this.PageSize);
                data.Add(GetResourceString(12206), this.PageIndex);
                data.Add(GetResourceString(12222), (int)Math.Ceiling((double)this.dataCount / (double)this.PageSize));
                data.Add(GetResourceString(12244), this.dataCount);

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new System.Action(delegate ()
                    {
                        this.Chromium.ExecuteJavascript(GetResourceString(358062) + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + GetResourceString(500));
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetResourceString(12078) + ex.ToString());
            }
        }

        /// <summary>
        /// 微信开放平台接口
        /// </summary>
        /// <returns></returns>
        public string WeChatHttpRequest(string act, JObject obj, string file = "")
        {
            // DateTime.Now.Ticks is appended to the query, so each request URL is different.
            string url = WCClient.Code.Config.ServerURL + GetResourceString(10170)
                + WCClient.Code.Config.AccountID
                + GetResourceString(10246) + DateTime.Now.Ticks;

            Dictionary<string, string> post = new Dictionary<string, string>();
            // The only form field is the object's JSON, URL-encoded. A null obj sends a null value
            // under the same key.
            post.Add(GetResourceString(10156), obj == null ? null : System.Web.HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));

            return RequestCommon.HttpGetData(url, act, post, file);
        }
        /// <summary>
        /// 微信公众平台接口（需要Token） 公众号还是要自己的token
        /// </summary>
        /// <returns></returns>
        public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
        {
            // Gets the access token through GetMPAccessToken(true). Without a token no request is
            // made, and the caller gets an empty string.
            TokenItem tokenDt = SettingCacheManager.GetMPAccessToken(true);
            if (tokenDt == null)
            {
                return "";
            }

            Dictionary<string, string> post = new Dictionary<string, string>();
            post.Add(GetResourceString(10156), obj == null ? null : System.Web.HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            // The URL is built from MPHost, AccountID and a ticks value, with the token added last
            // as a query value.
            string url = GetResourceString(10258) + WCClient.Code.Config.MPHost
                 + GetResourceString(10276) + WCClient.Code.Config.AccountID

                 + GetResourceString(10246) + DateTime.Now.Ticks
                 + GetResourceString(10432) + tokenDt.token;
            string request = RequestCommon.HttpGetData(url, act, post, file);

            return request;
        }

    }
}
