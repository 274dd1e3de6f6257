/*
 * Runs the customer list screen of a WinFormium form that hosts a Chromium page: it cancels
 * popups, pushes system settings into the page after load, and answers page calls that search,
 * filter and page through customers. Search and filter calls rebuild a shared condition string in
 * sql and reset paging fields. They then hand work to thread-pool delegates that query local data
 * through CRMData and post the JSON results back to the UI thread as loadPageData calls.
 * BeginSearch also downloads dictionary and customer data from the server first, then reloads tags
 * and the current page. The two WeChat request methods send URL-encoded JSON to server handlers
 * and return the raw response.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.Data;
namespace WCClient.Forms
{
    public partial class frmCRM : Net.HtmlUI.WinFormium
    {
        #region 方法函数
        void CfxOnBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
        {
            // Any exception is logged here rather than thrown back into the browser callback.
            try
            {
                // Returning true tells CEF to cancel the popup, so no new browser window opens;
                // when a target URL is present, it is handed to CheckData.OpenBrowser instead.
                e.SetReturnValue(true);
                if (!string.IsNullOrEmpty(e.TargetUrl))
                {
                    Code.Common.CheckData.OpenBrowser(e.TargetUrl);
                }
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("CfxOnBeforePopup:" + ex.ToString());
            }
        }
        void CfxOnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                //发送系统设置给前端
                JObject data = new JObject();
                // These keys make up the single object passed to initSystem, so renaming one
                // changes what the page receives.
                data.Add("appTitle", JToken.FromObject(N0Bb8rA466A09aX1S9.HcoDQ9WQZtEZBiqkXP.AppTitle));
                data.Add("accountID", Config.AccountID);
                data.Add("operatorID", Config.OperatorID);
                data.Add("operatorName", Config.OperatorName);
                data.Add("groupID", Config.GroupID);
                data.Add("serverURL", JToken.FromObject(Config.ServerURL));
                data.Add("uploadURL", JToken.FromObject(Config.UploadURL));
                data.Add("faceURL", JToken.FromObject(Config.FaceURL));
                data.Add("avatarURL", JToken.FromObject(Config.AvatarURL));
                data.Add("mpURL", JToken.FromObject(Config.MPHost));
                data.Add("wechatURL", JToken.FromObject(Config.WeChatHost));
                data.Add("avatar", JToken.FromObject(Config.Avatar));
                // The role is read from the operator cache by RoleID; if it is missing,
                // operatorPermission is sent as an empty string rather than failing.
                var role = Code.OperatorCacheManager.GetCacheModel<RoleItem>(Config.RoleID.ToString(), "");
                data.Add("accountPermission", JToken.FromObject(Code.PermissionHelper.GetAccountPermissionString(Config.AccountPermission)));
                data.Add("operatorPermission", JToken.FromObject(role == null ? "" : Code.PermissionHelper.GetOperatorPermissionString(role.permission)));
                data.Add("customerVisibleFields", JToken.FromObject(Config.CustomerVisibleFields));
                data.Add("customerFieldsName", JToken.FromObject(Config.CustomerFieldsName));
                List<DictionaryItem> tagList = SettingCacheManager.GetCacheList<DictionaryItem>(Code.EnumSettingType.Tag.ToString(), "");
                data.Add("tagList", JToken.FromObject(tagList));
                // The object is serialized without indentation so it fits as one argument literal
                // in the script call.
                ExecuteJavascript($"initSystem({JsonConvert.SerializeObject(data, Formatting.None)})");
            }
            catch (Exception ex) { Code.Common.LogHelper.Log("webbrowser1_Navigated:" + ex.ToString()); }
        }
        void frmCRM_Load(object sender, EventArgs e)
        {
            if (Code.AppGlobal.DevToolsEnabled())
            {
                tIelvnziZTg1cMfraq.QpQR97ZEiAPr8apHvN.sLBIwQsaZl(this);
            }
        }
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // The base handler runs first so normal message processing is never skipped;
            // afterwards a message with code 256 whose WParam is F12 opens Chromium dev tools,
            // whatever DevToolsEnabled returns.
            base.WndProc(ref m);
            bool isKeyDown = m.Msg == 256 && ((int)m.WParam) == (int)Keys.F12;
            if (isKeyDown)
            {
                //开启调试
                this.Chromium.ShowDevTools();
            }
        }
        #region 页面接口


        /// <summary>
        /// 开始查询客户
        /// </summary>
        /// <param name="data">查询条件</param>
        public void BeginSearch(JObject data)
        {
            Chromium.ExecuteJavascript("getCount(" + U2xHXJlPMTKU6RNsrd.YQ9nLjukkJuIpo8SxO.MfLyXCQBxb() + ")");
            // ECG1jSmJTc holds the name filter and is cleared on every search; rBX187qvcb, the
            // saler filter, is overwritten only when salercode is present, so otherwise its
            // earlier value carries over.
            ECG1jSmJTc = "";
            if (data != null)
            {
                if (data["name"] != null)
                {
                    ECG1jSmJTc = data["name"].ToString();
                }
                if (data["salercode"] != null)
                {
                    rBX187qvcb = Code.Common.CheckData.Check_Int(data["salercode"]);
                }
            }
            // Paging restarts at page 1 with a count of 0 and newest-first order; the tag and sale
            // filters used by GetData are cleared too.
            UVa1hnMN9F = 1;
            guS1qkYZhi = 0;
            order = "id desc";
            zWj1UD0Mig = 0;
            UZh1VP6Th6 = 0;
            //重新搜索客户
            sql = "";
            // Operators without permission k8 are limited to customers whose salerCode equals
            // their own OperatorID.
            bool flag = Code.PermissionHelper.CheckPermission(Config.Permission, Code.EnumOperatorPermission.k8);
            if (!flag)
            {
                sql += $"and salerCode={Config.OperatorID} ";
            }
            if (ECG1jSmJTc != "")
            {
                // Single quotes are doubled so a name stays inside the SQL literal, e.g. ab'c
                // becomes and NAME like '%ab''c%'.
                sql += $"and NAME like '%{ECG1jSmJTc.Replace("'", "''")}%' ";
            }
            if (rBX187qvcb > -1)
            {
                sql += $"and salerCode={rBX187qvcb} ";
            }
            // The trailing and 1=1 closes the chain, e.g. salerCode 7 and name ab give and
            // salerCode=7 and NAME like '%ab%' and 1=1 .
            sql += "and 1=1 ";


            if (sql.EndsWith("and "))
            {
                sql = sql.Substring(0, sql.Length - 3);
            }
            // The download runs on a thread-pool thread through delegate BeginInvoke, which .NET
            // Framework supports, so the UI stays responsive; nothing waits for it, and
            // DownloadInfo catches its own errors.
            new Action(DownloadInfo).BeginInvoke(null, null);
        }

        /// <summary>
        /// 翻页
        /// </summary>
        /// <param name="pageIndex">当前页码</param>
        public void PageChange(int pageIndex)
        {
            // Only the page index changes; the last built sql, order and filters are reused, so a
            // search or filter must have run first.
            UVa1hnMN9F = pageIndex;
            LoadData();
        }

        /// <summary>
        /// 按条件筛选客户
        /// </summary>
        /// <param name="data">筛选条件</param>
        public void GetData(JObject data)
        {
            long num = 0L;
            long num2 = 0L;
            UVa1hnMN9F = 1;
            guS1qkYZhi = 0;
            order = "id desc";
            //重新搜索客户
            sql = "";
            if (!Code.PermissionHelper.CheckPermission(Config.Permission, Code.EnumOperatorPermission.k8))
            {
                sql += $"and salerCode={Config.OperatorID} ";
            }
            zWj1UD0Mig = 0;
            UZh1VP6Th6 = 0;
            if (data != null)
            {
                // select decides which field chgSale fills: 1 sets the tag filter, 2 the sale
                // filter; any other value, or a chgSale of 0 or less, leaves both at 0. E.g.
                // {select:2, chgSale:15} adds and saleCode=15.
                num = Code.Common.CheckData.Check_Int(data["select"]);
                num2 = Code.Common.CheckData.Check_Int(data["chgSale"]);
                if (num2 > 0)
                {
                    if (num == 1)
                    {
                        UZh1VP6Th6 = num2;
                    }
                    if (num == 2)
                    {
                        zWj1UD0Mig = num2;
                    }
                }
            }
            // The name filter comes from the last BeginSearch, since this method never reads a
            // name from data.
            if (!string.IsNullOrEmpty(ECG1jSmJTc))
            {
                sql += $"and NAME like '%{ECG1jSmJTc.Replace("'", "''")}%' ";
            }
            if (zWj1UD0Mig > 0)
            {
                sql += $"and saleCode={zWj1UD0Mig} ";
            }
            if (UZh1VP6Th6 > 0)
            {
                sql += $"and tagCode={UZh1VP6Th6} ";
            }
            if (rBX187qvcb > -1)
            {
                sql += $"and salerCode={rBX187qvcb} ";
            }
            sql += "and 1=1 ";


            if (sql.EndsWith("and "))
            {
                sql = sql.Substring(0, sql.Length - 3);
            }

            // Unlike BeginSearch, no server download happens here; only local data is queried.
            LoadData();
        }
        private void LoadData()
        {
            Chromium.ExecuteJavascript("getCount(" + U2xHXJlPMTKU6RNsrd.YQ9nLjukkJuIpo8SxO.UcqyYoMxNQ() + ")");
            // LoadPageData runs on the thread pool and posts its own result back to the UI thread.
            new Action(LoadPageData).BeginInvoke(null, null);
        }
        private void LoadTagData()
        {
            Chromium.ExecuteJavascript("getCount(" + U2xHXJlPMTKU6RNsrd.YQ9nLjukkJuIpo8SxO.UcqyYoMxNQ() + ")");
            // LoadTagElement also returns the current page, so tags and customers refresh
            // together.
            new Action(LoadTagElement).BeginInvoke(null, null);
        }
        private void DownloadInfo()
        {
            try
            {
                // At most six requests of 800 items are made; a full page means more may remain,
                // while a short or empty page stops the loop. E.g. 1,700 pending items take three
                // requests: 800, 800, 100.
                int num = 6;
                int pageSize = 800;
                bool changed = false;
                while (num > 0)
                {
                    num--;
                    List<DictionaryItem> dictionaryList = WCClient.Code.SynchCommonData.DownLoadDictionaryData(pageSize);
                    if (dictionaryList != null && dictionaryList.Count > 0)
                    {
                        changed = true;
                        new DictionaryData().UpdateLocalDictionary(dictionaryList);
                        if (dictionaryList.Count >= pageSize)
                        {
                            continue;
                        }
                    }
                    break;
                }
                // The dictionary cache is reloaded only if some items were stored, so later tag
                // reads see the new entries.
                if (changed)
                {
                    SettingCacheManager.ReloadCahce<DictionaryItem>();
                }
                num = 6;
                // Customer data follows the same pattern with batches of 2,000 and up to six
                // requests, stopping on a null response or a short batch.
                pageSize = 2000;
                while (num > 0)
                {
                    num--;
                    CRMContent data = WCClient.Code.SynchCommonData.DownLoadCrmData(pageSize);
                    if (data == null)
                    {
                        break;
                    }
                    CRMData data_CRMData = new CRMData();

                    data_CRMData.UpdateLocalData(data.CustomList);
                    if (data.CustomList == null || data.CustomList.Count < pageSize)
                    {
                        break;
                    }
                }
                // This runs off the UI thread, so it first checks that the form still has a handle
                // and is not disposed, because Control.BeginInvoke throws when there is no handle.
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }
                // ReloadTagData is queued onto the UI thread because LoadTagData calls Chromium
                // directly.
                this.BeginInvoke(new Action(ReloadTagData));
            }
            catch (Exception ex) { Code.Common.LogHelper.Log("downloadInfo:" + ex.ToString()); }
        }
        private void ReloadTagData()
        {
            LoadTagData();
        }
        private void LoadPageData()
        {
            try
            {
                JObject data = new JObject();
                CRMData data_CRMData = new CRMData();

                List<CustomItem> customItems = null;
                // guS1qkYZhi is passed by ref and afterwards sent as maxcount and total;
                // UVa1hnMN9F is the page number and mm01e2RprI the page size.
                customItems = data_CRMData.GetCustomList(UVa1hnMN9F, mm01e2RprI, ref guS1qkYZhi, sql, order);

                // A null or empty result is sent as JSON null rather than as an empty array.
                data.Add("data", !(customItems != null && customItems.Count != 0) ? null : JToken.FromObject(customItems));
                data.Add("maxcount", JToken.FromObject(guS1qkYZhi));
                data.Add("page", JToken.FromObject(UVa1hnMN9F));
                data.Add("pageSize", JToken.FromObject(mm01e2RprI));
                data.Add("pageIndex", JToken.FromObject(UVa1hnMN9F));
                // The page count rounds up: 45 customers at 20 per page gives ceil(2.25) = 3.
                data.Add("pageCount", JToken.FromObject((int)Math.Ceiling((double)guS1qkYZhi / (double)mm01e2RprI)));
                data.Add("total", JToken.FromObject(guS1qkYZhi));
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }
                this.BeginInvoke(new Action(() =>
                {
                    // The script call runs on the UI thread, with dates formatted by
                    // Consts.DateTimeConverter.
                    Chromium.ExecuteJavascript(string.Format("loadPageData({0});", JsonConvert.SerializeObject(data, Formatting.None, Code.Consts.DateTimeConverter)));
                }));
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("loadData:" + ex.ToString());
            }
        }
        private void LoadTagElement()
        {
            try
            {
                JObject data = new JObject();
                CRMData data_CRMData = new CRMData();

                List<DictionaryItem> list = new DictionaryData().GetGroupTagList();
                if (list != null && list.Count > 0)
                {
                    // Tag counts are computed under the same sql as the customer list, then sorted
                    // by num descending so the largest tags come first; a null or empty tag list
                    // skips both steps.
                    list = data_CRMData.GetGroupTagCount(list, sql);
                    list = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderByDescending(list, a => a.num));
                }
                // Besides tableData, the payload carries the same paging fields as LoadPageData
                // and goes to the same loadPageData script function.
                data.Add("tableData", JToken.FromObject(list));
                List<CustomItem> customItems = data_CRMData.GetCustomList(UVa1hnMN9F, mm01e2RprI, ref guS1qkYZhi, sql, order);
                data.Add("data", !(customItems != null && customItems.Count != 0) ? null : JToken.FromObject(customItems));
                data.Add("maxcount", JToken.FromObject(guS1qkYZhi));
                data.Add("page", JToken.FromObject(UVa1hnMN9F));
                data.Add("pageSize", JToken.FromObject(mm01e2RprI));
                data.Add("pageIndex", JToken.FromObject(UVa1hnMN9F));
                data.Add("pageCount", JToken.FromObject((int)Math.Ceiling((double)guS1qkYZhi / (double)mm01e2RprI)));
                data.Add("total", JToken.FromObject(guS1qkYZhi));
                if (!this.IsHandleCreated || this.IsDisposed)
                {
                    return;
                }
                this.BeginInvoke(new Action(() =>
                {
                    Chromium.ExecuteJavascript(string.Format("loadPageData({0});", JsonConvert.SerializeObject(data, Formatting.None, Code.Consts.DateTimeConverter)));
                }));
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("downloadInfo:" + ex.ToString());
            }
        }
        public String WeChatHttpRequest(String act, JObject obj, String file = "")
        {
            Dictionary<String, String> data = new Dictionary<String, String>();
            // The JSON is URL-encoded and sent under the single key JSONData; a null obj sends a
            // null value.
            data.Add("JSONData", obj == null ? null : System.Web.HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            // DateTime.Now.Ticks makes each request URL different from the previous one.
            String remote_address = WCClient.Code.Config.ServerURL + "WeChat.ashx?accountID=" + WCClient.Code.Config.AccountID + "&ticks=" + DateTime.Now.Ticks;
            return Code.RequestCommon.HttpGetData(remote_address, act, data, file);
        }

        public String WeChat_Token_HttpRequest(String act, JObject obj, String file = "")
        {
            // If no token is available, the method returns an empty string without sending
            // anything.
            Code.Models.TokenItem tokenItem = Code.SettingCacheManager.GetMPAccessToken(true);
            Dictionary<String, String> data;
            String remote_address;
            String response = "";
            if (tokenItem != null)
            {
                data = new Dictionary<String, String>();
                data.Add("JSONData", obj == null ? null : System.Web.HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
                // The token goes in the mp_access_token query parameter of the MPHost handler URL.
                remote_address = $"{Code.Config.MPHost}medpWeChatPlatform.ashx?accountID={Code.Config.AccountID}&ticks={DateTime.Now.Ticks}&mp_access_token={tokenItem.token}";

                response = Code.RequestCommon.HttpGetData(remote_address, act, data, file);
            }
            return response;
        }
        #endregion
        protected override void Dispose(bool disposing)
        {
            // yeN17kyvhP is released only on explicit disposal, not from a finalizer, before the
            // base form cleans up.
            if (disposing)
            {
                if (yeN17kyvhP != null)
                {
                    yeN17kyvhP.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
        /// <summary>
        /// Sets up the form window: layout is suspended while properties are set, the window opens
        /// maximized and centered with a 1024 by 800 minimum size, and frmCRM_Load is attached to
        /// Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1006, 753);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MinimumSize = new System.Drawing.Size(1024, 800);
            this.Name = "Form3";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form3";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmCRM_Load);
            this.ResumeLayout(false);
        }
    }
}
