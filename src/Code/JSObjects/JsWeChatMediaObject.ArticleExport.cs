/*
 * Exports a filtered list of media articles to a spreadsheet file. A thread-pool worker pages
 * through the "cgi-bin/appmsg" request, gathers each page's list rows into one DataTable, then
 * writes it with NPOIHelper.PageSaveToXls under Chinese column labels. Progress and outcome reach
 * the user through JavaScript run in the hosted Chromium browser: loading calls go to the "data"
 * frame, success or error to the main frame. The shared isRunning flag is set at start and checked
 * between pages and before saving, so clearing it elsewhere stops paging and reports failure.
 */
using System;
using System.Collections.Generic;
using Chromium.Remote;
using Net.HtmlUI;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using Chromium.Remote.Event;
using System.Threading;
using Newtonsoft.Json;
using System.IO.Compression;
using WCClient.Code.Models;
using ICSharpCode.SharpZipLib.Zip;
using System.Data;
using NPOI.XSSF.UserModel;
using System.Web;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        /// <summary>
        /// number is the 1-based page to start from and is advanced as pages are fetched; the
        /// method returns at once while the export runs on the thread pool.
        /// </summary>
        public void GetMediaList(JObject data, int totalpage, int pagesize, int number, string filename)
		{
			Action action = delegate()
			{
				ChromiumWebBrowser ChromiumBrowser = this.hostForm.Chromium;
				this.isRunning = true;
				string type = (string)CheckData.Check_String(data["type"]);
				string query = (string)CheckData.Check_String(data["query"]);
				string beginDate = (string)CheckData.Check_String(data["begin_date"]);
				string endDate = (string)CheckData.Check_String(data["end_date"]);
				string status = (string)CheckData.Check_String(data["status"]);
				JObject param = new JObject();
				// Converts the page number to a row offset, e.g. number 3 with pagesize 10 gives
				// start 20.
				param.Add("start", (number - 1) * pagesize);
				param.Add("count", pagesize);
				param.Add("type", type);
				param.Add("query", query);
				param.Add("begin_date", beginDate);
				param.Add("end_date", endDate);
				param.Add("status", status);
				// When rows are imported, values are kept only for these column names.
				DataTable dtExcel = new DataTable();
				dtExcel.Columns.Add(new DataColumn("seq", typeof(string)));
				dtExcel.Columns.Add(new DataColumn("msg_type", typeof(string)));
				dtExcel.Columns.Add(new DataColumn("title", typeof(string)));
				dtExcel.Columns.Add(new DataColumn("create_time", typeof(string)));
				dtExcel.Columns.Add(new DataColumn("update_time", typeof(string)));
				dtExcel.Columns.Add(new DataColumn("author", typeof(string)));
				dtExcel.Columns.Add(new DataColumn("link", typeof(string)));
				bool nextPage = true;
				do
				{
					nextPage = false;
					// A token is fetched anew for each page rather than once for the whole export.
					TokenItem token = SettingCacheManager.GetMPAccessToken(true);
					// Each return below leaves the whole worker; on a failed request the loading
					// overlay is hidden and an error message is shown first.
					if (token == null)
					{
						ChromiumBrowser.Browser.GetFrame("data").ExecuteJavaScript("hideLoading();");
						ChromiumBrowser.ExecuteJavascript("showError('" + WindowData.ExportFailTip + "');");
						return;
					}
					param["token"] = (string)CheckData.Check_String(token.token);
					string result = this.hostForm.WeChat_Token_HttpRequest("cgi-bin/appmsg", param, "/cgi-bin/appmsg");
					// An exact "ret -6" response skips parsing, leaves nextPage false and ends
					// paging, so whatever rows were already gathered are still saved.
					bool flag = string.Compare("{\"base_resp\":{\"ret\":-6}}", result) != 0;
					if (flag)
					{
						JObject obj = null;
						try
						{
							obj = JsonConvert.DeserializeObject(result) as JObject;
						}
						catch (JsonException)
						{
							obj = null;
						}
						// If the form is closed or disposed, the worker quits without touching the
						// browser.
						if (!this.hostForm.IsHandleCreated || this.hostForm.IsDisposed)
						{
							return;
						}
						if (obj == null)
						{
							ChromiumBrowser.Browser.GetFrame("data").ExecuteJavaScript("hideLoading();");
							ChromiumBrowser.ExecuteJavascript("showError('" + WindowData.ExportFailTip + "');");
							return;
						}
						if (Convert.ToBoolean(obj["error"]))
						{
							// Code 40001 clears the cached token so the next request obtains a
							// fresh one.
							if (obj["code"].ToString() == "40001")
							{
								SettingCacheManager.ResetMPAccessToken();
							}
							ChromiumBrowser.Browser.GetFrame("data").ExecuteJavaScript("hideLoading();");
							ChromiumBrowser.ExecuteJavascript("showError('" + WindowData.ExportFailTip + "');");
							return;
						}
						JObject searchResult = JsonConvert.DeserializeObject((string)CheckData.Check_String(obj["result"])) as JObject;
						if (searchResult != null)
						{
							DataTable clientArticle = JsonConvert.DeserializeObject<DataTable>((string)CheckData.Check_String(searchResult["list"]));
							if (clientArticle != null && clientArticle.Rows.Count > 0)
							{
								for (int row = 0; row < clientArticle.Rows.Count; row++)
								{
									dtExcel.ImportRow(clientArticle.Rows[row]);
								}
							}
							else
							{
								// An empty page still adds a blank row, which makes the row count
								// positive and lets the save go ahead.
								DataRow dr = dtExcel.NewRow();
								dtExcel.Rows.Add(dr);
							}
							number++;
							param["start"] = (number - 1) * pagesize;
							// Paging stops at totalpage or after page 20, whichever comes first;
							// with number 1 and totalpage 30, pages 1 to 20 are fetched.
							if (number <= totalpage && number <= 20)
							{
								nextPage = true;
								ChromiumBrowser.Browser.GetFrame("data").ExecuteJavaScript("showLoading('" + string.Format(WindowData.LoadingTip, number, totalpage) + "');");
							}
						}
					}
					// Waits one second before every next request, and also once after the last
					// page.
					Thread.Sleep(1000);
				}
				while (nextPage && this.isRunning);
				bool saved = false;
				Dictionary<string, string> headers = new Dictionary<string, string>();
				headers.Add("seq", "序号");
				headers.Add("msg_type", "类型");
				headers.Add("title", "文件名称");
				headers.Add("create_time", "创建时间");
				headers.Add("update_time", "更新时间");
				headers.Add("author", "作者");
				headers.Add("link", "链接");
				if (dtExcel != null && dtExcel.Rows.Count > 0 && this.isRunning)
				{
					saved = NPOIHelper.PageSaveToXls(filename, dtExcel, headers);
				}
				ChromiumBrowser.Browser.GetFrame("data").ExecuteJavaScript("hideLoading();");
				// If paging was cancelled or the save failed, an error is shown.
				if (this.isRunning & saved)
				{
					ChromiumBrowser.ExecuteJavascript("showSuccess('" + WindowData.ExportSuccessTip + "');");
				}
				else
				{
					ChromiumBrowser.ExecuteJavascript("showError('" + WindowData.ExportFailTip + "');");
				}
			};
			// Runs the export on a pool thread, so the browser calls above are made off the UI
			// thread.
			ThreadPool.QueueUserWorkItem(delegate(object custom)
			{
				action();
			});
		}
    }
}
