/*
 * Exposes C# handlers to page script in the embedded Chromium browser by registering named
 * functions on a JS object. The constructor keeps the settings form and wires each script-visible
 * name to a handler. The three handlers shown share one pattern: they parse the first script
 * argument as a JSON object, store it with a back-reference to this object in a per-call state
 * object, and start that state's Run in the background. FormatTimeAgo turns a timestamp into a
 * short relative-time label.
 */
using System;
using System.Runtime.CompilerServices;
using WCClient.Code;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
	public partial class JsDouyinObject : JSObject
	{
		private bool enabled = true;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal JsDouyinObject(frmSetting frmSetting)
		{
			// The settings form is stored here before any handler is registered, so handlers
			// reached later through state.owner can use it.
			setting = frmSetting;
			// AddFunction creates a script-callable function under the given name; its Execute
			// event fires when page script calls that exact name.
			AddFunction("JsCall01").Execute += OnJsCall01;
			AddFunction("JsCall02").Execute += OnJsCall02;
			AddFunction("JsCall03").Execute += OnJsCall03;
			AddFunction("JsCall04").Execute += OnJsCall04;
			AddFunction("JsCall05").Execute += OnJsCall05;
			AddFunction("JsCall06").Execute += OnJsCall06;
			AddFunction("JsCall07").Execute += OnJsCall07;
			AddFunction("JsCall08").Execute += OnJsCall08;
			AddFunction("JsCall09").Execute += OnJsCall09;
			AddFunction("JsCall10").Execute += OnJsCall10;
			AddFunction("JsCall11").Execute += OnJsCall11;
			AddFunction("JsCall12").Execute += OnJsCall12;
			AddFunction("JsCall13").Execute += OnJsCall13;
			AddFunction("JsCall14").Execute += OnJsCall14;
			AddFunction("JsCall15").Execute += OnJsCall15;
			AddFunction("JsCall16").Execute += OnJsCall16;
			AddFunction("JsCall17").Execute += OnJsCall17;
			AddFunction("JsCall18").Execute += OnJsCall18;
			AddFunction("JsCall19").Execute += OnJsCall19;
			AddFunction("JsCall20").Execute += OnJsCall20;
			AddFunction("GetVideoDetail").Execute += GetVideoDetail;
			AddFunction("JsCall21").Execute += OnJsCall21;
			AddFunction("JsCall22").Execute += OnJsCall22;
			AddFunction("JsCall23").Execute += OnJsCall23;
			AddFunction("JsCall24").Execute += OnJsCall24;
			AddFunction("GetMassList").Execute += GetMassList;
			AddFunction("GetMassDetails").Execute += GetMassDetails;
			AddFunction("DelMass").Execute += DelMass;
			AddFunction("CancelMass").Execute += CancelMass;
			AddFunction("AddMass").Execute += AddMass;
			AddFunction("JsCall25").Execute += OnJsCall25;
			AddFunction("JsCall26").Execute += OnJsCall26;
			AddFunction("JsCall27").Execute += OnJsCall27;
			AddFunction("JsCall28").Execute += OnJsCall28;
			AddFunction("JsCall29").Execute += OnJsCall29;
			AddFunction("InitKeyWordReply").Execute += InitKeyWordReply;
			AddFunction("JsCall30").Execute += OnJsCall30;
			AddFunction("GetKeyWord").Execute += GetKeyWordReply;
			AddFunction("AddKeyWord").Execute += AddKeyWordReply;
			AddFunction("UpdateKeyWord").Execute += UpdateKeyWordReply;
			AddFunction("DelKeyWord").Execute += DelKeyWordReply;
			AddFunction("InitKeyword").Execute += InitKeyword;
			AddFunction("GetUsedCard").Execute += GetUsedCard;
			AddFunction("GetKeyAllWordReply").Execute += GetKeyAllWordReply;
			AddFunction("GetMsgCard").Execute += GetMsgCard;
			AddFunction("InitCard").Execute += InitCard;
			AddFunction("AddOrUpdateMsgCard").Execute += AddOrUpdateMsgCard;
			AddFunction("DelMsgCard").Execute += DelMsgCard;
			AddFunction("UploadCardImage").Execute += UploadCardImage;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnJsCall20(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			// The state object is created before the argument check, so a call with no arguments
			// simply discards it.
			JsCall20State state = new JsCall20State();
			state.owner = this;
			// A call with no arguments does nothing and returns nothing to script.
			if (e.Arguments == null || e.Arguments.Length == 0)
			{
				return;
			}
			// Only the first argument is read, through its string form; text that is not a JSON
			// object makes the call throw here, before any background work starts.
			state.jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
			// BeginInvoke runs Run on a thread-pool thread with no callback, so the script call
			// returns at once and receives no result through e.
			new Action(state.Run).BeginInvoke(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnJsCall19(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			JsCall19State state = new JsCall19State();
			state.owner = this;
			if (e.Arguments == null || e.Arguments.Length == 0)
			{
				return;
			}
			state.jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
			new Action(state.Run).BeginInvoke(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnJsCall15(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			JsCall15State state = new JsCall15State();
			state.owner = this;
			if (e.Arguments == null || e.Arguments.Length == 0)
			{
				return;
			}
			state.jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
			new Action(state.Run).BeginInvoke(null, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string FormatTimeAgo(long timestamp, DateTime now)
		{
			string text = string.Empty;
			DateTime time = TimestampToDateTime(timestamp);
			// Whole elapsed minutes pick the label; a timestamp later than now gives a negative
			// count and lands in "just now".
			double minutes = Math.Floor((now - time).TotalMinutes);
			if (minutes < 1.0)
			{
				text = "just now";
			}
			else if (minutes < 60.0)
			{
				text = minutes.ToString() + " minutes ago";
			}
			else if (minutes < 1440.0)
			{
				// For example, 150 minutes gives floor(2.5) = 2, so "2 hours ago".
				double hours = Math.Floor(minutes / 60.0);
				text = hours.ToString() + " hours ago";
			}
			else
			{
				// This branch needs at least 1440 minutes, so days is at least 1; for example, 30
				// hours gives 1 and "yesterday", and 36 days gives the date.
				double days = Math.Floor((now - time).TotalDays);
				if (days <= 1.0)
				{
					text = "yesterday";
				}
				else if (days <= 10.0)
				{
					text = days.ToString() + " days ago";
				}
				else
				{
					text = time.ToString("yyyy-MM-dd");
				}
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnJsCall18(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			JsCall18State state = new JsCall18State();
			state.owner = this;
			if (e.Arguments == null || e.Arguments.Length == 0)
			{
				return;
			}
			state.jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
			new Action(state.Run).BeginInvoke(null, null);
		}
	}
}
