/*
 * Loads a chat session from the server, then pushes the cached copy of it into a named browser
 * frame through the form's BeginInvoke. EmptyTask and DirectChatJob each post the session and
 * visitor ids to the load action. When the reply carries data, they refresh the session cache, and
 * they hand a paired job its success flag. That job skips the push when the flag is set. Otherwise
 * it reads the session back from the cache by visitor id and runs a script that receives it as
 * JSON. FlagProbe and DirectChatState carry the form and the visitor id that both steps share.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
		private sealed class EmptyTask
		{
			public FlagProbe State;
			public SessionItem session;

			/// <summary>
			/// Waits for the request's string result before anything else and leaves the frame
			/// update to SendSessionToFrame, which is queued at the end.
			/// </summary>
			internal void FetchSession()
			{
				FrameScriptJob job = new FrameScriptJob();
				job.Owner = this;
				Dictionary<string, string> formData = new Dictionary<string, string>();
				formData.Add("sessionid", session.sessionid.ToString());
				formData.Add("visitorid", session.visitorid);
				// The current tick count is appended last, so each request URL differs.
				string url = Config.ServerURL + "/api.php?op=" + "agent_" + "api" + "&action=" + "load" + "&accountid=" + Config.AccountID + ResolveValue(10704) + System.DateTime.Now.Ticks;
				string result = RequestCommon.HttpGetData(url, ResolveValue(368726), formData);
				job.success = false;
				JObject jsonResult = null;
				string data = string.Empty;
				// A reply equal to the resolved sentinel skips parsing and leaves success false,
				// so the frame still gets the cached session.
				if (string.Compare(ResolveValue(25694), result) != 0)
				{
					jsonResult = JsonConvert.DeserializeObject(result) as JObject;
					// A false flag sets success, which makes SendSessionToFrame return without
					// touching the frame.
					if (!CheckData.Check_Bool(jsonResult[ResolveValue(25720)]))
					{
						job.success = true;
					}
					else
					{
						data = CheckData.Check_String(jsonResult[ResolveValue(25738)]);
						// The cache is refreshed only when the data differs from the resolved
						// value; otherwise the existing cached entry is pushed unchanged.
						if (string.Compare(ResolveValue(21864), data) != 0)
						{
							State.Owner.RefreshSessionCache(session.sessionid, data);
						}
					}
				}
				frmMain form = State.Owner;
				// BeginInvoke needs a created handle, so the job is dropped when the form has no
				// handle or is already disposed.
				if (form.IsHandleCreated && !form.IsDisposed)
				{
					form.BeginInvoke(new Action(job.SendSessionToFrame));
				}
			}

			/// <summary>
			/// Maps an id to a string from the shared resource table; the request argument, cache
			/// key and script fragments here all come through it.
			/// </summary>
			internal static string ResolveValue(int id)
			{
				return (string)ResourceLookup.StringTable.kfkltptokUF(id);
			}
		}

		private sealed class FrameScriptJob
		{
			public EmptyTask Owner;
			public bool success;

			internal void SendSessionToFrame()
			{
				if (success)
				{
					return;
				}
				// The cache key is built from State.visitorid rather than session.visitorid, and
				// the loaded item replaces the session field.
				Owner.session = SessionCacheManager.GetCacheModel<SessionItem>(ResolveValue(8544) + Owner.State.visitorid + ResolveValue(584), "");
				// The session is serialized on one line and placed between two resolved script
				// fragments before it runs in the frame.
				Owner.State.Owner.Chromium.Browser.GetFrame(ResolveValue(17536)).ExecuteJavaScript(ResolveValue(368132) + JsonConvert.SerializeObject(Owner.session, Formatting.None) + ResolveValue(702));
			}

			internal static string ResolveValue(int id)
			{
				return (string)ResourceLookup.StringTable.kfkltptokUF(id);
			}
		}

		private sealed class FlagProbe
		{
			public frmMain Owner;
			public string visitorid;
		}

		/// <summary>
		/// Follows the same load, cache and push steps as EmptyTask, with its own request argument
		/// and with DirectChatState holding the form and visitor id.
		/// </summary>
		private sealed class DirectChatJob
		{
			public DirectChatState State;
			public SessionItem session;

			internal void LoadSession()
			{
				SessionScriptJob job = new SessionScriptJob();
				job.Owner = this;
				Dictionary<string, string> formData = new Dictionary<string, string>();
				formData.Add("sessionid", session.sessionid.ToString());
				formData.Add("visitorid", session.visitorid);
				string url = Config.ServerURL + "/api.php?op=" + "agent_" + "api" + "&action=" + "load" + "&accountid=" + Config.AccountID + ResolveValue(10704) + System.DateTime.Now.Ticks;
				string result = RequestCommon.HttpGetData(url, ResolveValue(368750), formData);
				job.success = false;
				JObject jsonResult = null;
				string data = string.Empty;
				if (string.Compare(ResolveValue(25694), result) != 0)
				{
					jsonResult = JsonConvert.DeserializeObject(result) as JObject;
					if (!CheckData.Check_Bool(jsonResult[ResolveValue(25720)]))
					{
						job.success = true;
					}
					else
					{
						data = CheckData.Check_String(jsonResult[ResolveValue(25738)]);
						if (string.Compare(ResolveValue(21864), data) != 0)
						{
							State.Owner.RefreshSessionCache(session.sessionid, data);
						}
					}
				}
				frmMain form = State.Owner;
				if (form.IsHandleCreated && !form.IsDisposed)
				{
					form.BeginInvoke(new Action(job.PushSessionToFrame));
				}
			}

			internal static string ResolveValue(int id)
			{
				return (string)ResourceLookup.StringTable.kfkltptokUF(id);
			}
		}

		private sealed class SessionScriptJob
		{
			public DirectChatJob Owner;
			public bool success;

			internal void PushSessionToFrame()
			{
				if (success)
				{
					return;
				}
				Owner.session = SessionCacheManager.GetCacheModel<SessionItem>(ResolveValue(8544) + Owner.State.visitorid + ResolveValue(584), "");
				Owner.State.Owner.Chromium.Browser.GetFrame(ResolveValue(17536)).ExecuteJavaScript(ResolveValue(368132) + JsonConvert.SerializeObject(Owner.session, Formatting.None) + ResolveValue(702));
			}

			internal static string ResolveValue(int id)
			{
				return (string)ResourceLookup.StringTable.kfkltptokUF(id);
			}
		}

		private sealed class DirectChatState
		{
			public frmMain Owner;
			public string visitorid;
		}
    }
}
