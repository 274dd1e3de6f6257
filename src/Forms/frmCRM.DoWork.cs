/*
 * Drives a CRM customer list shown in an embedded Chromium page. The page calls BeginSearch,
 * GetData and PageChange, which rebuild a SQL filter and paging state in shared fields (sql,
 * order, currentPage, keyword, tagId, message-count bounds) and then start background work.
 * BeginSearch first runs DoWork, which downloads dictionary and CRM records in batches into local
 * storage and then calls UpdateUIRefund. The other two go straight to UpdateUI. Both update paths
 * query the local CRMData store on a thread-pool thread and marshal the JSON result back to the UI
 * thread for a page JavaScript function.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using Chromium.Event;
using Chromium.WebBrowser;
using Chromium;
using WCClient.Code;
using Newtonsoft.Json;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Properties;
using Net.HtmlUI;

namespace WCClient.Forms
{
	public partial class frmCRM : WinFormium
	{
		private void Chromium_OnBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
		{
			try
			{
				// Returning true from CEF's OnBeforePopup cancels the popup window, so no second
				// Chromium window opens; the target URL is passed to CheckData.OpenBrowser
				// instead.
				e.SetReturnValue(true);
				if (!string.IsNullOrEmpty(e.TargetUrl))
				{
					CheckData.OpenBrowser(e.TargetUrl);
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmCRM_OnBeforePopup:" + ex.ToString());
			}
		}

		private void Chromium_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
		{
			try
			{
				// Collects account, operator, server and permission settings into one JSON object
				// and hands it to the page's SetWechatData once loading ends.
				JObject jobject = new JObject();
				jobject.Add("AppTitle", (string)AppInfo.AppTitle);
				jobject.Add("AccountID", Config.AccountID);
				jobject.Add("OperatorID", Config.OperatorID);
				jobject.Add("OperatorName", Config.OperatorName);
				jobject.Add("GroupID", Config.GroupID);
				jobject.Add("ServerURL", Config.ServerURL);
				jobject.Add("Upload", Config.UploadURL);
				jobject.Add("Face", Config.FaceURL);
				jobject.Add("AvatarURL", Config.AvatarURL);
				jobject.Add("MPHost", Config.MPHost);
				jobject.Add("CRM", Config.WeChatHost);
				jobject.Add("Avatar", Config.Avatar);
				RoleItem roleItem = OperatorCacheManager.GetCacheModel<RoleItem>("OperatorRole" + Config.RoleID, "");
				jobject.Add("AccountPermission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
				// If the role is not in the operator cache, the page gets an empty permission
				// string rather than a null.
				jobject.Add("OperatorPermission", (roleItem == null) ? "" : PermissionHelper.GetOperatorPermissionString(roleItem.permission));
				jobject.Add("CustomVisibleFields", Config.CustomerVisibleFields);
				jobject.Add("CustomFieldsName", Config.CustomerFieldsName);
				List<DictionaryItem> list = SettingCacheManager.GetCacheList<DictionaryItem>("Dictionary" + 4, "");
				jobject.Add("CustomFields", JToken.FromObject(list));
				base.ExecuteJavascript("SetWechatData(" + JsonConvert.SerializeObject(jobject, Formatting.None) + ")");
			}
			catch (Exception ex)
			{
				LogHelper.Log("frmCRM_Chromium_OnLoadEnd:" + ex.ToString());
			}
		}

		private void frmLogin_Load(object sender, EventArgs e)
		{
			// Registers the dev tools menu only when enabled; WndProc reacts to the command it
			// adds.
			if (AppGlobal.DevToolsEnabled())
			{
				DevToolsMenu.Register(this);
			}
		}

		protected override void WndProc(ref Message m)
		{
			// The base handler runs first so that normal message processing is unchanged. Only the
			// registered message carrying DevToolsMenu.CommandId opens dev tools.
			base.WndProc(ref m);
			if (m.Msg == DevToolsMenu.Message && (int)m.WParam == DevToolsMenu.CommandId)
			{
				base.Chromium.ShowDevTools(null);
			}
		}

		public void BeginSearch(JObject data)
		{
			base.Chromium.ExecuteJavascript("LoadingWait(" + Resources.LoadData + ");");
			// The keyword is cleared on every search, but tagId is only replaced when the request
			// carries a tag, so an earlier tag filter persists otherwise.
			this.keyword = string.Empty;
			if (data != null)
			{
				if (data["search"] != null)
				{
					this.keyword = data["search"].ToString();
				}
				if (data["tag"] != null)
				{
					this.tagId = CheckData.Check_Int(data["tag"]);
				}
			}
			this.currentPage = 1;
			this.searchCount = 0;
			this.order = "order by CToalMsgCount asc, CLastUpdateTime asc,CName asc";
			this.maxMsgCount = 0L;
			this.minMsgCount = 0L;
			this.sql = string.Empty;
			// Without the k8 permission, results are limited to the current operator's own
			// customers.
			if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k8))
			{
				this.sql = this.sql + "COperatorID = " + Config.OperatorID + " AND ";
			}
			if (!string.IsNullOrEmpty(this.keyword))
			{
				// Doubling single quotes keeps a quote in the keyword inside the LIKE string
				// literal.
				this.sql = this.sql + " CustomField1 LIKE '%" + this.keyword.Replace("'", "''") + "%' AND ";
			}
			if (this.tagId > -1)
			{
				this.sql = this.sql + "CTagID = " + this.tagId + " AND ";
			}
			// Every clause ends in "AND", so the trailing "1 = 1 AND" always gets its final AND
			// cut. For example, operator 5 and keyword "a" give "COperatorID = 5 AND  CustomField1
			// LIKE '%a%' AND 1 = 1 ".
			this.sql += "1 = 1 AND";
			if (this.sql.EndsWith("AND"))
			{
				this.sql = this.sql.Substring(0, this.sql.Length - 3);
			}
			// DoWork runs on a thread-pool thread so the download does not block the UI.
			new Action(this.DoWork).BeginInvoke(null, null);
		}

		public void PageChange(int pageIndex)
		{
			// Keeps the sql and order from the last search and only moves to another page.
			this.currentPage = pageIndex;
			this.UpdateUI();
		}

		public void GetData(JObject data)
		{
			this.currentPage = 1;
			this.searchCount = 0;
			this.order = "order by CToalMsgCount asc, CLastUpdateTime asc,CName asc";
			this.sql = string.Empty;
			if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k8))
			{
				this.sql = this.sql + "COperatorID = " + Config.OperatorID + " AND ";
			}
			this.maxMsgCount = 0L;
			this.minMsgCount = 0L;
			if (data != null)
			{
				// Category 1 makes SearchCount a lower bound (count > n), category 2 an upper
				// bound (count <= n). A count of zero or less sets neither.
				long category = CheckData.Check_Int(data["Category"]);
				long count = CheckData.Check_Int(data["SearchCount"]);
				if (count > 0L)
				{
					if (category == 1L)
					{
						this.minMsgCount = count;
					}
					if (category == 2L)
					{
						this.maxMsgCount = count;
					}
				}
			}
			// Reuses the keyword and tagId left by the last BeginSearch, so the message-count
			// filter narrows that search.
			if (!string.IsNullOrEmpty(this.keyword))
			{
				this.sql = this.sql + " CustomField1 LIKE '%" + this.keyword.Replace("'", "''") + "%' AND ";
			}
			if (this.maxMsgCount > 0L)
			{
				this.sql = this.sql + "CToalMsgCount <= " + this.maxMsgCount + " AND ";
			}
			if (this.minMsgCount > 0L)
			{
				this.sql = this.sql + "CToalMsgCount > " + this.minMsgCount + " AND ";
			}
			if (this.tagId > -1)
			{
				this.sql = this.sql + "CTagID = " + this.tagId + " AND ";
			}
			this.sql += "1 = 1 AND";
			if (this.sql.EndsWith("AND"))
			{
				this.sql = this.sql.Substring(0, this.sql.Length - 3);
			}
			this.UpdateUI();
		}

		public string WeChatHttpRequest(string act, JObject obj, string file = "")
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			// The body is URL-encoded compact JSON, or null when no object is given.
			dictionary.Add("postData", (obj == null) ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
			// The current tick count makes each request URL different.
			string text = Config.ServerURL + "/?s=Api/Frm&account_id=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
			return RequestCommon.HttpGetData(text, act, dictionary, file);
		}

		public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
		{
			// Without an access token, the request is skipped and an empty string is returned.
			TokenItem mpaccessToken = SettingCacheManager.GetMPAccessToken(true);
			if (mpaccessToken == null)
			{
				return "";
			}
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("postData", (obj == null) ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
			string text = string.Concat(new object[]
			{
				"http://",
				Config.MPHost,
				"/?s=home/platform&account_id=",
				Config.AccountID,
				"&t=",
				DateTime.Now.Ticks,
				"&sid=",
				mpaccessToken.token
			});
			return RequestCommon.HttpGetData(text, act, dictionary, file);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(8f, 15f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(1006, 753);
			this.Margin = new Padding(3, 2, 3, 2);
			this.MinimumSize = new Size(1024, 800);
			this.Name = "frmCRM";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "frmCRM";
			this.WindowState = FormWindowState.Maximized;
			this.Load += this.frmLogin_Load;
			this.ResumeLayout(false);
		}

		private void DoWork()
		{
			try
			{
				// Downloads at most 6 batches of 800 dictionary items. A batch shorter than 800 is
				// taken as the last one, and an empty or null batch stops at once.
				int retry = 6;
				int maxcount = 800;
				bool updated = false;
				while (retry > 0)
				{
					retry--;
					List<DictionaryItem> list = SynchCommonData.DownLoadDictionaryData(maxcount);
					if (list == null || list.Count <= 0)
					{
						break;
					}
					updated = true;
					new DictionaryData().UpdateLocalDictionary(list);
					if (list.Count < maxcount)
					{
						break;
					}
				}
				// The dictionary cache is reloaded only if at least one batch was stored.
				if (updated)
				{
					SettingCacheManager.ReloadCahce<DictionaryItem>();
				}
				retry = 6;
				maxcount = 2000;
				while (retry > 0)
				{
					retry--;
					// Same batching for CRM records, at most 6 batches of 2000. A null content or
					// a short or null CustomList ends the loop.
					CRMContent content = SynchCommonData.DownLoadCrmData(maxcount);
					if (content == null)
					{
						break;
					}
					new CRMData().UpdateLocalData(content.CustomList);
					if (content.CustomList == null || content.CustomList.Count < maxcount)
					{
						break;
					}
				}
				// This runs off the UI thread, so a closed or not-yet-created form is skipped
				// before marshalling back with BeginInvoke.
				if (!base.IsHandleCreated || base.IsDisposed)
				{
					return;
				}
				base.BeginInvoke(new Action(delegate ()
				{
					this.UpdateUIRefund();
				}));
			}
			catch (Exception ex)
			{
				LogHelper.Log("DoWork:" + ex.ToString());
			}
		}

		private void UpdateUI()
		{
			base.Chromium.ExecuteJavascript("LoadingWait(" + Resources.LoadingDate + ");");
			// DoUpdate runs on a thread-pool thread after the page shows its loading indicator.
			new Action(this.DoUpdate).BeginInvoke(null, null);
		}

		private void UpdateUIRefund()
		{
			base.Chromium.ExecuteJavascript("LoadingWait(" + Resources.LoadingDate + ");");
			new Action(this.refunddoUpdate).BeginInvoke(null, null);
		}

		private void DoUpdate()
		{
			try
			{
				JObject data = new JObject();
				CRMData customData = new CRMData();
				// searchCount is filled by reference with the total number of matches, not the
				// page length.
				List<CustomItem> list = customData.GetCustomList(this.currentPage, this.pageSize, ref this.searchCount, this.sql, this.order);
				// An empty page is sent as null Data rather than an empty array.
				data.Add("Data", (list != null && list.Count != 0) ? JToken.FromObject(list) : null);
				data.Add("SearchCount", this.searchCount);
				data.Add("CurrentPage", this.currentPage);
				data.Add("PageSize", this.pageSize);
				data.Add("PageIndex", this.currentPage);
				// Rounds up. For example, 45 matches with a page size of 20 give ceil(2.25) = 3
				// pages.
				data.Add("PageCount", (int)Math.Ceiling((double)this.searchCount / (double)this.pageSize));
				data.Add("TotalCount", this.searchCount);
				if (!base.IsHandleCreated || base.IsDisposed)
				{
					return;
				}
				base.BeginInvoke(new Action(delegate ()
				{
					this.Chromium.ExecuteJavascript("LoadCustomData(" + JsonConvert.SerializeObject(data, Formatting.None, new JsonConverter[]
					{
						Consts.DateTimeConverter
					}) + ")");
				}));
			}
			catch (Exception ex)
			{
				LogHelper.Log("DoWork:" + ex.ToString());
			}
		}

		private void refunddoUpdate()
		{
			try
			{
				JObject data = new JObject();
				CRMData customData = new CRMData();
				// Tag counts are computed under the same sql filter as the customer list and then
				// sorted by num, highest first.
				List<DictionaryItem> list = new DictionaryData().GetGroupTagList();
				if (list != null && list.Count > 0)
				{
					list = customData.GetGroupTagCount(list, this.sql);
					list = list.OrderByDescending((DictionaryItem e) => e.num).ToList<DictionaryItem>();
				}
				data.Add("CurrentTagPage", JToken.FromObject(list));
				List<CustomItem> list2 = customData.GetCustomList(this.currentPage, this.pageSize, ref this.searchCount, this.sql, this.order);
				data.Add("Data", (list2 != null && list2.Count != 0) ? JToken.FromObject(list2) : null);
				data.Add("SearchCount", this.searchCount);
				data.Add("CurrentPage", this.currentPage);
				data.Add("PageSize", this.pageSize);
				data.Add("PageIndex", this.currentPage);
				data.Add("PageCount", (int)Math.Ceiling((double)this.searchCount / (double)this.pageSize));
				data.Add("TotalCount", this.searchCount);
				if (!base.IsHandleCreated || base.IsDisposed)
				{
					return;
				}
				base.BeginInvoke(new Action(delegate ()
				{
					// Unlike DoUpdate, this calls the page's UpdateData, which also receives the
					// tag list under CurrentTagPage.
					this.Chromium.ExecuteJavascript("UpdateData(" + JsonConvert.SerializeObject(data, Formatting.None, new JsonConverter[]
					{
						Consts.DateTimeConverter
					}) + ")");
				}));
			}
			catch (Exception ex)
			{
				LogHelper.Log("DoWork:" + ex.ToString());
			}
		}
	}
}
