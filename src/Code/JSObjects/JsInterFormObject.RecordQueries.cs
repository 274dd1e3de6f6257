/*
 * Exposes record-related handlers that JavaScript in the embedded Chromium browser calls through
 * V8. Each handler reads its first argument, which the record handlers parse as a JSON object, and
 * then hands the slow work to a thread-pool thread with Action.BeginInvoke so the browser callback
 * returns at once. On that worker thread the handlers get the business interface and then use its
 * form and record services: they map a form id to a table, load one record or all records, or
 * build a RecordCondition and a SubformPagger to fetch one page. Failures on the calling thread
 * are written with WriteLog. Two helpers build authenticated GET requests to the platform host.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using DorriVel;
using DorriVel.Core;
using DorriVel.Core.QDUBean.Param;
using DorriVel.Core.QDUBean.Returns.ReportForm;
using DorriVel.Core.QDUBean.ReturnsJSON;
using DorriVel.Core.QDUBean.ReturnsModel.ReportForm;
using DorriVel.Core.Utility;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.JSObjects;
using WCClient.Code.Models;
using DbDataHelper = DorriVel.Obderel.DbHelper.DbDataHelper;
using File = System.IO.File;
using JSONHelper = DorriVel.Obderel.Code.JSONHelper;

namespace WCClient.Code.JSObjects
{
	public partial class JsInterFormObject : JSObject
	{
		/// <summary>
		/// Starts ShowInfo on a thread-pool thread when JavaScript passes at least one argument,
		/// but it never reads that argument's value. A call with no arguments does nothing, and the
		/// catch covers only starting the work, not ShowInfo itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnShowInfo (object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try {
				if (e.Arguments != null && e.Arguments.Length != 0) {
					new Action (ShowInfo).BeginInvoke (null, null);
				}
			} catch (Exception ex) {
				WriteLog (StringResources.Get (131556) + ex.ToString ());
			}
		}

		/// <summary>
		/// Looks up the record instance for a group id through FindRecordInstance on a worker
		/// thread and shows its Description. If no instance is found, nothing is shown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnShowRecordGroup (object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try {
				if (e.Arguments != null && e.Arguments.Length != 0) {
					// The group id is copied into a local on the handler thread, so the worker
					// delegate uses only this string and never reads the event arguments.
					string groupid = (string)e.Arguments [0].StringValue;
					new Action (delegate {
						IRecordInstance r = FindRecordInstance (groupid, this);
						if (r != null) {
							MessageService.ShowMessage (r.Description);
						}
					}).BeginInvoke (null, null);
				}
			} catch (Exception ex) {
				WriteLog (StringResources.Get (131612) + ex.ToString ());
			}
		}

		/// <summary>
		/// Parses the first argument as JSON and returns if it yields null; malformed JSON throws
		/// here and is logged by the catch. The worker maps the form id to its table name, loads
		/// one record by the key that GetRecordKey extracts from the same JSON, and shows its
		/// Description.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnShowRecord (object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try {
				if (e.Arguments != null && e.Arguments.Length != 0) {
					JObject data = JsonConvert.DeserializeObject<JObject> (e.Arguments [0].ToString ());
					if (data == null)
						return;
					new Action (delegate {
						var formid = (string)data [StringResources.Get (37466)];
						var tableName = GetBusinessInterface ().FormService.GetFormTablename (formid);
						var dbrecord = GetBusinessInterface ().RecordService.GetDBRecord (tableName, formid, GetRecordKey (data, StringResources.Get (132116)));
						MessageService.ShowMessage (dbrecord.Description);
					}).BeginInvoke (null, null);
				}
			} catch (Exception ex) {
				WriteLog (StringResources.Get (131670) + ex.ToString ());
			}
		}

		/// <summary>
		/// Follows the same parsing and form-to-table lookup as OnShowRecord, but asks the record
		/// service for all records of the form instead of a single one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnLoadRecords (object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try {
				if (e.Arguments != null && e.Arguments.Length != 0) {
					JObject data = JsonConvert.DeserializeObject<JObject> (e.Arguments [0].ToString ());
					if (data == null)
						return;
					new Action (delegate {
						var formid = (string)data [StringResources.Get (37466)];
						var tableName = GetBusinessInterface ().FormService.GetFormTablename (formid);
						var dbrecords = GetBusinessInterface ().RecordService.GetDBRecords (tableName, formid);
					}).BeginInvoke (null, null);
				}
			} catch (Exception ex) {
				WriteLog (StringResources.Get (131730) + ex.ToString ());
			}
		}

		/// <summary>
		/// Returns a fixed resource string instead of making a request when no platform access
		/// token is available; otherwise issues an HTTP GET with the given data, dictionary and sec
		/// value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFromPlatformApi (string data, Dictionary<string, string> dic, string sec = "")
		{
			var login = SettingCacheManager.GetIPlatformAccessToken (true);
			if (login == null)
				return StringResources.Get (116236);
			// DateTime.Now.Ticks is part of the query, so two calls almost never produce the same
			// URL; the token goes at the end.
			var url = StringResources.Get (10814) + Config.IPlatformHost + StringResources.Get (131788) + Config.AccountID.ToString () + StringResources.Get (10802) + DateTime.Now.Ticks.ToString () + StringResources.Get (10988) + login.token;
			return RequestCommon.HttpGet (url, data, dic, sec);
		}

		/// <summary>
		/// Identical to GetFromPlatformApi except for the resource string used as the URL path
		/// segment.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFromPlatformApiSecondary (string data, Dictionary<string, string> dic, string sec = "")
		{
			var login = SettingCacheManager.GetIPlatformAccessToken (true);
			if (login == null)
				return StringResources.Get (116236);
			var url = StringResources.Get (10814) + Config.IPlatformHost + StringResources.Get (131868) + Config.AccountID.ToString () + StringResources.Get (10802) + DateTime.Now.Ticks.ToString () + StringResources.Get (10988) + login.token;
			return RequestCommon.HttpGet (url, data, dic, sec);
		}

		/// <summary>
		/// Reads form id, page number, page size, a range selector and search text from the JSON
		/// argument, checks the date range on the calling thread, then loads and serializes one
		/// page of records on a worker thread.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnQueryFormPage (object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try {
				if (e.Arguments != null && e.Arguments.Length != 0) {
					JObject data = JsonConvert.DeserializeObject<JObject> (e.Arguments [0].ToString ());
					if (data == null)
						return;
					string formid = (string)data [StringResources.Get (130342)];
					// These explicit JToken casts throw when a key is missing or holds an
					// unconvertible value; the outer catch logs that and nothing is queried.
					int currpage = (int)data [StringResources.Get (131940)];
					int pagesize = (int)data [StringResources.Get (37488)];
					int danyvalue = (int)data [StringResources.Get (13960)];
					string searchtxt = (string)data [StringResources.Get (131960)];
					DateTime now = DateTime.Now;
					DateTime begin = new DateTime (now.Year, now.Month, now.Day, 0, 0, 0);
					DateTime end = new DateTime (now.Year, now.Month, now.Day, 23, 59, 59);
					// Selector 0 takes begin and end from the JSON and widens them to whole days.
					// If either is DateTime.MinValue or end precedes begin, the range falls back
					// to today.
					if (danyvalue == 0) {
						begin = (DateTime)data [StringResources.Get (131982)];
						end = (DateTime)data [StringResources.Get (132004)];
						if (begin == DateTime.MinValue || end == DateTime.MinValue || end < begin) {
							begin = new DateTime (now.Year, now.Month, now.Day, 0, 0, 0);
							end = new DateTime (now.Year, now.Month, now.Day, 23, 59, 59);
						} else {
							begin = new DateTime (begin.Year, begin.Month, begin.Day, 0, 0, 0);
							end = new DateTime (end.Year, end.Month, end.Day, 23, 59, 59);
							var span = end - begin;
							// The range may cover at most 90 calendar days: begin day 1 to end day
							// 90 gives a span of 89 days 23:59:59, which is accepted, while ending
							// on day 91 gives about 90.9999 days, which is rejected. The UI
							// message is shown through hostControl.Invoke and no query runs.
							if (span.TotalDays > 90) {
								hostControl.Invoke (new Action (ShowRangeLimitMessage));
								return;
							}
						}
					} else if (danyvalue == 2) {
						begin = begin.AddDays (-7);
					} else if (danyvalue == 3) {
						begin = begin.AddDays (-7);
					} else if (danyvalue == 4) {
						begin = begin.AddDays (-30);
					}
					// The pager starts with a record count of 0.
					int recordcount = 0;

					new Action (delegate {
						try {
						var bi = GetBusinessInterface ();
						// Single throws if no form type, or more than one, matches formid. The
						// throw happens on the worker thread and is logged by this delegate's catch.
						var formrowtype = bi.FormService.FormTypes.Single (x => x.FormType == formid).FormRowType;
						var formname = bi.FormService.GetFormDescription (formid);

						var module = bi.FormService.GetModule (formrowtype);
						var cond = new RecordCondition ();
						cond.FormID = formid;
						// Non-empty search text builds a filter from the form's table info.
						// Otherwise the form's stored filter is copied in as a standard filter
						// with its mode and user-control flag.
						if (!string.IsNullOrEmpty (searchtxt))
						{
							var tableinfo = bi.FormService.CreateFormTableInfo (formid);
							var innerfilter = DbDataHelper.BuildFilter (tableinfo, searchtxt, null, formrowtype);
							// AdvanceFilter is always assigned, but IsAdvancedFilter is set only
							// when the built filter string is non-empty.
							if (!string.IsNullOrEmpty (innerfilter.FilterString))
								cond.IsAdvancedFilter = true;
							cond.AdvanceFilter = innerfilter.FilterString;
						} else
						{
							var filter = GetFormFilter (formid);
							cond.AdvanceFilter = filter.AdvanceFilter;
							cond.IsStandardFilter = true;
							cond.FilterMode = filter.FilterMode;
							cond.HasUserControl = filter.HasUserControl;
						}
						cond.PageControl = new DorriVel.Core.Utility.PageControl () { CurrPage = currpage, PageSize = pagesize };
						var subformPagger = new DorriVel.Core.PagingControl.SubformPagger (cond, recordcount);
						// Init runs after the condition and page control are set and before
						// GetPage, which takes the initialized pager.
						subformPagger.Init ();
						var records = bi.RecordService.GetPage (subformPagger).Records;
						var recordvals = records.Select (DorriVel.Obderel.CodeHelper.ToDirectDBRecord).ToArray ();
						JSONHelper.SerializeData (new {
							formRowType = formrowtype,
							formModule = module,
							formName = formname,
							records = recordvals,
							pager = PagingHelper.ToDirectDBPagerJS (subformPagger.Pagging, "form-pagination", 7),
						});
						} catch (Exception ex) {
							WriteLog (StringResources.Get (132022) + ex.ToString ());
						}
					}).BeginInvoke (null, null);
				}
			} catch (Exception ex) {
				WriteLog (StringResources.Get (132022) + ex.ToString ());
			}
		}

		/// <summary>
		/// Parses the same fields and applies the same date-range check as OnQueryFormPage, but
		/// ignores search text and builds the condition from GetFormFilter called without a form
		/// id.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnQueryFilteredFormPage (object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try {
				if (e.Arguments != null && e.Arguments.Length != 0) {
					JObject data = JsonConvert.DeserializeObject<JObject> (e.Arguments [0].ToString ());
					if (data == null)
						return;
					string formid = (string)data [StringResources.Get (130342)];
					int currpage = (int)data [StringResources.Get (131940)];
					int pagesize = (int)data [StringResources.Get (37488)];
					int danyvalue = (int)data [StringResources.Get (13960)];
					string searchtxt = (string)data [StringResources.Get (131960)];
					DateTime now = DateTime.Now;
					DateTime begin = new DateTime (now.Year, now.Month, now.Day, 0, 0, 0);
					DateTime end = new DateTime (now.Year, now.Month, now.Day, 23, 59, 59);
					if (danyvalue == 0) {
						begin = (DateTime)data [StringResources.Get (131982)];
						end = (DateTime)data [StringResources.Get (132004)];
						if (begin == DateTime.MinValue || end == DateTime.MinValue || end < begin) {
							begin = new DateTime (now.Year, now.Month, now.Day, 0, 0, 0);
							end = new DateTime (now.Year, now.Month, now.Day, 23, 59, 59);
						} else {
							begin = new DateTime (begin.Year, begin.Month, begin.Day, 0, 0, 0);
							end = new DateTime (end.Year, end.Month, end.Day, 23, 59, 59);
							var span = end - begin;
							if (span.TotalDays > 90) {
								// An over-long range here shows ShowFilteredRangeLimitMessage
								// rather than the message OnQueryFormPage uses, and returns before
								// any query.
								hostControl.Invoke (new Action (ShowFilteredRangeLimitMessage));
								return;
							}
						}
					} else if (danyvalue == 2) {
						begin = begin.AddDays (-7);
					} else if (danyvalue == 3) {
						begin = begin.AddDays (-7);
					} else if (danyvalue == 4) {
						begin = begin.AddDays (-30);
					}
					int recordcount = 0;

					// Unlike OnQueryFormPage, this delegate has no catch of its own, and the outer
					// catch covers only the code that runs before BeginInvoke.
					new Action (delegate {
						var bi = GetBusinessInterface ();
						var filter = GetFormFilter ();

						var cond = new RecordCondition ();
						cond.FormID = formid;
						cond.AdvanceFilter = filter.AdvanceFilter;
						cond.IsStandardFilter = true;
						cond.FilterMode = filter.FilterMode;
						cond.HasUserControl = filter.HasUserControl;
						cond.PageControl = new DorriVel.Core.Utility.PageControl () { CurrPage = currpage, PageSize = pagesize };
						var subformPagger = new DorriVel.Core.PagingControl.SubformPagger (cond, recordcount);
						subformPagger.Init ();
						var records = bi.RecordService.GetPage (subformPagger).Records;
					}).BeginInvoke (null, null);
				}
			} catch (Exception ex) {
				WriteLog (StringResources.Get (132084) + ex.ToString ());
			}
		}
	}
}
