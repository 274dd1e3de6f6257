/*
 * Runs two queries for the form behind this object: one fetches a page of recent chats, the other
 * looks up visitors by id. Each state object reads string fields from a JObject request, builds
 * post data and calls the form's RecentChatHttpRequest, then queues its paired result object on
 * the form's thread with BeginInvoke. The result object parses the reply through the owner's
 * ParseResponse, stops if the success flag is false, and executes JavaScript in a named browser
 * frame. The small static helpers wrap casts between plain objects and Json.NET tokens.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Net.HtmlUI;
using Chromium.Remote.Event;
using Chromium;
using Chromium.WebBrowser;
using System.Runtime;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
	public partial class JsRecentChatOperationObject : JSObject
	{
		internal static object ToToken(bool value)
		{
			// Uses Json.NET's implicit bool-to-JToken conversion and returns the token boxed as
			// object.
			return (JToken)value;
		}

		/// <summary>
		/// Throws InvalidCastException unless target is a JObject, and JObject.Add throws if the
		/// property name is already present.
		/// </summary>
		internal static void AddProperty(object target, object name, object value)
		{
			((JObject)target).Add((string)name, (JToken)value);
		}

		internal static object DeserializeJson(object json)
		{
			// With no target type, JSON objects come back as JObject and arrays as JArray.
			return JsonConvert.DeserializeObject((string)json);
		}

		internal static bool CheckBool(object value)
		{
			return CheckData.Check_Bool(value);
		}

		internal static bool ResetWAccessToken()
		{
			return SettingCacheManager.ResetWAccessToken();
		}

		internal static bool ResetMPAccessToken()
		{
			return SettingCacheManager.ResetMPAccessToken();
		}

		internal static object GetRuntimeValueA()
		{
			return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.MQJ6C9iUfv();
		}

		internal static object GetRuntimeValueB()
		{
			return bF1MAcXe4WpNDuI7mY.YTct7X71fN33gsc5O3.LiBU06d1ql();
		}

		internal static object GetRuntimeValueC()
		{
			return LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.YNbSp7Z7Dc();
		}

		internal static object GetToken(object item)
		{
			// Throws InvalidCastException unless item is a TokenItem.
			return ((TokenItem)item).token;
		}

		internal static object StringToToken(object value)
		{
			return (JToken)(string)value;
		}

		private static string GetText(int id)
		{
			return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
		}

		private sealed class RecentChatListState
		{
			public JObject data;

			public JsRecentChatOperationObject owner;

			internal void Run()
			{
				// The result object carries the parsed parameters and the raw reply to the form's
				// thread, and links back here for owner and data.
				RecentChatListResult result = new RecentChatListResult();
				result.parent = this;
				result.ret = string.Empty;
				result.chattype = CheckData.Check_String(data[GetText(420190)]);
				result.pagecount = CheckData.Check_String(data[GetText(37488)]);
				// An empty page size falls back to a fixed default text, so the same value is both
				// posted and used as the divisor later.
				if (result.pagecount == "")
				{
					result.pagecount = GetText(420210);
				}
				result.pageindex = CheckData.Check_String(data[GetText(117090)]);
				string recentChatType = CheckData.Check_String(data[GetText(159222)]);
				Dictionary<string, string> postData = new Dictionary<string, string>();
				postData.Add(GetText(131940), result.pageindex);
				postData.Add(GetText(37488), result.pagecount);
				postData.Add(GetText(14830), result.chattype);
				postData.Add(GetText(159222), recentChatType);
				// Current DateTime ticks make the post data differ on every call.
				postData.Add(GetText(64912), DateTime.Now.Ticks.ToString());
				// The operator id is posted only when the configured permissions include k34.
				if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k34))
				{
					postData.Add(GetText(68604), Config.OperatorID.ToString());
				}
				result.ret = owner.frm.RecentChatHttpRequest(GetText(420218), postData);
				// BeginInvoke throws when the form has no handle, so a closed or unshown form
				// simply drops the reply.
				if (owner.frm.IsHandleCreated && !owner.frm.IsDisposed)
				{
					owner.frm.BeginInvoke(new Action(result.ShowResult));
				}
			}
		}

		private sealed class RecentChatListResult
		{
			public string ret;

			public string chattype;

			public string pagecount;

			public string pageindex;

			public RecentChatListState parent;

			internal void ShowResult()
			{
				JObject response = parent.owner.ParseResponse(ret, chattype);
				// Returns without touching the page when the reply's success flag is false.
				if (!CheckData.Check_Bool(response[GetText(8476)]))
				{
					return;
				}
				JObject result = new JObject();
				int totalCount = 0;
				int pageTotal = 0;
				JObject list = JsonConvert.DeserializeObject<JObject>(response[GetText(27676)].ToString());
				if (list != null)
				{
					totalCount = CheckData.Check_Int(list[GetText(65190)]);
					// Rounds the page count up: 45 records with a page size of 20 gives 45 / 20 =
					// 2.25, so 3 pages; with no records it stays 0.
					pageTotal = (int)Math.Ceiling((double)totalCount / (double)CheckData.Check_Int(pagecount));
					result.Add(GetText(69438), list[GetText(69438)]);
				}
				else
				{
					// A null deserialized list keeps both totals at 0 and sends a null list to the
					// page.
					result.Add(GetText(69438), null);
				}
				result.Add(GetText(161854), pageindex);
				result.Add(GetText(390020), pageTotal);
				result.Add(GetText(187812), totalCount);
				// Echoes the original request object back so the page script receives its own
				// query parameters with the results.
				result.Add(GetText(390042), parent.data);
				string json = result.ToString();
				// Serializes the whole result and embeds it between two fixed script fragments,
				// run in the frame chosen by name.
				parent.owner.frm.Chromium.Browser.GetFrame(GetText(36348)).ExecuteJavaScript(GetText(420238) + json + GetText(702));
			}
		}

		private sealed class VisitorQueryState
		{
			public JObject data;

			public JsRecentChatOperationObject owner;

			internal void Run()
			{
				VisitorQueryResult result = new VisitorQueryResult();
				result.parent = this;
				result.ret = string.Empty;
				result.chattype = CheckData.Check_String(data[GetText(420190)]);
				result.visitorids = CheckData.Check_String(data[GetText(420316)]);
				Dictionary<string, string> postData = new Dictionary<string, string>();
				postData.Add(GetText(420316), result.visitorids);
				result.ret = owner.frm.RecentChatHttpRequest(GetText(420340), postData);
				if (owner.frm.IsHandleCreated && !owner.frm.IsDisposed)
				{
					owner.frm.BeginInvoke(new Action(result.ShowResult));
				}
			}
		}

		private sealed partial class VisitorQueryResult
		{
			public string ret;

			public string chattype;

			public string visitorids;

			public VisitorQueryState parent;

			internal void ShowResult()
			{
				JObject response = parent.owner.ParseResponse(ret, chattype);
				bool success = ToBool(response[GetText(8476)]);
				if (!success)
				{
					return;
				}
				// The raw visitor id string from the request is placed directly between two fixed
				// script fragments and run in the same named frame.
				ExecuteScript(GetFrame(GetBrowser(GetChromium(parent.owner.frm)), GetText(36348)), ConcatStrings(GetText(420356), visitorids, GetText(8526)));
			}
		}
	}
}
