/*
 * Runs two background HTTP exchanges that change the bridge's shared replyRules list and then
 * refresh the embedded browser. TokenRequestState and AltTokenRequestState each post their data
 * JObject through the host settings form. They stop on one fixed response string. Otherwise they
 * parse the reply and hand a RuleMatchState or AltRuleMatchState to the host control's UI thread
 * with BeginInvoke. There the reply either replaces the rule with the same id or removes it, and
 * then scripts are run in the main browser and in a named frame. Because each list change happens
 * inside a BeginInvoke callback, it runs on the thread that owns the host control.
 */
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using WCClient;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace BrowserBridge
{
	internal partial class WeChatJsBridge : JSObject
	{
		private sealed partial class BrowserCallHelpers
		{
			/// <summary>
			/// Each helper below does a single cast and a single call on its arguments, so a wrong
			/// argument type shows up as an InvalidCastException inside the helper rather than at
			/// the caller.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetChromium(object form)
			{
				// The form must be a WinFormium; its Chromium property is the browser core that
				// the script helpers expect.
				return ((WinFormium)form).Chromium;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetHostInstance()
            {
				return AppContextHolder.Current.GetHostInstance();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ConcatThree(object first, object second, object third)
            {
				// Plain string concatenation: a null part adds nothing, so a missing middle value
				// still leaves the prefix and suffix joined.
				return (string) first + (string) second + (string) third;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool ExecuteScript(object browserCore, object script)
			{
				// Passes on the boolean that ExecuteJavascript returns; none of the callers in
				// this document check it.
				return ((BrowserCore)browserCore).ExecuteJavascript((string)script);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetLatestHost()
            {
				return AppContextHolder.Current.GetLatestHost();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetBrowser(object browserCore)
			{
				return ((BrowserCore)browserCore).Browser;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetFrame13(object browser, object frameName)
			{
				// Frame lookup is by name on the CfxBrowser, and its result goes straight to
				// ExecuteJavaScriptOnFrame.
				return ((CfxBrowser)browser).GetFrame((string)frameName);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void ExecuteJavaScriptOnFrame(object frame, object script)
			{
				((CfxFrame)frame).ExecuteJavaScript((string)script);
			}
		}

        /// <summary>
        /// Carries the request payload and the owning bridge onto the worker that calls
        /// SendTokenRequest, so the callback it schedules can reach the bridge's Host and
        /// replyRules.
        /// </summary>
        private sealed class TokenRequestState
        {
			/// <summary>
			/// Request body passed unchanged to the host form's HTTP method.
			/// </summary>
			public JObject data;
			public WeChatJsBridge bridge;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void SendTokenRequest()
            {
				// Every failure in the request or the parse is caught and logged here, so nothing
				// is scheduled on the UI thread when one occurs.
				try
				{
					// Blocking call; Host must be a frmSetting or the cast throws, and the
					// exception is caught and logged below.
					string response = ((frmSetting)bridge.Host).WeChat_Token_WbHttpRequest((string)LookupText(140700), data, "");
					// string.Compare returns 0 only for equal strings, so this exits when the
					// response exactly matches the looked-up text and leaves the page as it is.
					if (CompareStrings(LookupText(25222), response) == 0)
					{
						return;
					}
					RuleMatchState ruleState = new RuleMatchState();
					ruleState.tokenState = this;
					// The "as" cast gives null when the response parses to a JSON array or a plain
					// value instead of an object, and that null selects the status-only path
					// below.
					ruleState.jobj = ParseJson(response) as JObject;
					// BeginInvoke needs a created handle on a control that has not been disposed,
					// so the method returns quietly if the form has closed or is not shown yet.
					if (!IsControlHandleReady(bridge.Host) || IsControlDisposed(bridge.Host))
					{
						return;
					}
					if (ruleState.jobj == null)
					{
						// A reply that is not an object only triggers the bridge's loading-status
						// update.
						InvokeOnControl(bridge.Host, new Action(bridge.SendLoadingStatus));
						return;
					}
					// BeginInvoke queues the call and returns at once, so ApplyReplyRule runs
					// later on the UI thread and this worker ends without waiting for it.
					InvokeOnControl(bridge.Host, new Action(ruleState.ApplyReplyRule));
				}
				catch (Exception ex)
				{
					LogMessage(ConcatTwo(LookupText(141830), ex.ToString()));
				}
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object LookupText(int id)
            {
				return StringResources.StringTable.GetString(id);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int CompareStrings(object first, object second)
            {
				return string.Compare((string)first, (string)second);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ParseJson(object json)
            {
				return JsonConvert.DeserializeObject((string)json);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool IsControlHandleReady(object control)
			{
				return ((System.Windows.Forms.Control)control).IsHandleCreated;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool IsControlDisposed(object control)
			{
				return ((System.Windows.Forms.Control)control).IsDisposed;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object InvokeOnControl(object control, object method)
			{
				// Returns the IAsyncResult from BeginInvoke; the callers ignore it.
				return ((System.Windows.Forms.Control)control).BeginInvoke((Delegate)method);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ConcatTwo(object first, object second)
			{
                return (string) first + (string) second;
            }

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void LogMessage(object message)
			{
				LogHelper.Log((string) message);
			}
		}

		/// <summary>
		/// Holds the parsed reply and the request state it came from; ApplyReplyRule reaches the
		/// bridge through tokenState.
		/// </summary>
		private sealed class RuleMatchState
		{
			public JObject jobj;
			public TokenRequestState tokenState;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void ApplyReplyRule()
			{
				// When this reply field holds a true value, only the first script is run and the
				// rule list is left as it is.
				if (CheckBool(GetJsonValue(jobj, LookupText(25248))))
				{
					ExecuteScript(GetChromium(tokenState.bridge.Host), ConcatThree(LookupText(40136), GetHostInstance(), LookupText(7868)));
					return;
				}
				// The rule field must be present, because ToString is called on its value; that
				// text is then deserialized into a ReplyRuleItem.
				ReplyRuleItem item = JsonConvert.DeserializeObject<ReplyRuleItem>(GetJsonValue(jobj, LookupText(25302)).ToString());
				// Only items with replytype 2 change the list; other items skip straight to the
				// page refresh.
				if (item != null && GetReplyType(item) == 2)
				{
					// Linear search by id. For example, with ids [5, 9, 12] and an incoming id of
					// 9, index 1 is overwritten and the loop stops, so any later entry with the
					// same id stays unchanged.
					for (int i = 0; i < GetListCount(tokenState.bridge.replyRules); i++)
					{
						if (GetRuleId(tokenState.bridge.replyRules[i]) == GetRuleId(item))
						{
							// Replacing the entry in place keeps its position in the list.
							tokenState.bridge.replyRules[i] = item;
							break;
						}
					}
				}
				// Runs in every case except the early return above, including when no id matched.
				ExecuteScript(GetChromium(tokenState.bridge.Host), ConcatThree(LookupText(109888), GetCurrentHost(), LookupText(7868)));
				// Sends the raw JSON text of the rule field, wrapped in a looked-up prefix and
				// suffix, to the named frame.
				ExecuteJavaScriptOnFrame(GetFrame14(GetBrowser(GetChromium(tokenState.bridge.Host)), LookupText(16998)), ConcatThree(LookupText(396634), GetJsonValue(jobj, LookupText(25302)).ToString(), LookupText(500)));
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object LookupText(int id)
			{
				return StringResources.StringTable.GetString(id);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetJsonValue(object json, object key)
            {
				return ((JObject)json)[(string)key];
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool CheckBool(object value)
			{
				return CheckData.Check_Bool(value);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetChromium(object form)
			{
				return ((WinFormium)form).Chromium;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetHostInstance()
            {
				return AppContextHolder.Current.GetHostInstance();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ConcatThree(object first, object second, object third)
			{
				return (string)first + (string)second + (string)third;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool ExecuteScript(object browserCore, object script)
			{
				return ((BrowserCore)browserCore).ExecuteJavascript((string)script);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int GetReplyType(object rule)
            {
				return ((ReplyRuleItem)rule).replytype;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static long GetRuleId(object rule)
            {
				return ((ReplyRuleItem)rule).id;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int GetListCount(object list)
			{
				// Cast to List<ReplyRuleItem>; the callers pass the bridge's replyRules.
				return ((System.Collections.Generic.List<ReplyRuleItem>)list).Count;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetCurrentHost()
            {
				return AppContextHolder.Current.GetCurrentHost();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetBrowser(object browserCore)
			{
				return ((BrowserCore)browserCore).Browser;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetFrame14(object browser, object frameName)
			{
				return ((CfxBrowser)browser).GetFrame((string)frameName);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void ExecuteJavaScriptOnFrame(object frame, object script)
			{
				((CfxFrame)frame).ExecuteJavaScript((string)script);
			}
		}

		/// <summary>
		/// Same flow as TokenRequestState but with a different request key and log prefix. It hands
		/// its result to AltRuleMatchState, which removes a rule instead of replacing it.
		/// </summary>
		private sealed class AltTokenRequestState
		{
			public JObject data;
			public WeChatJsBridge bridge;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void SendAltTokenRequest()
			{
				try
				{
					// Uses the same host form method, but with another looked-up request key.
					string response = ((frmSetting)bridge.Host).WeChat_Token_WbHttpRequest((string)LookupText(140674), data, "");
					// A response equal to this looked-up text ends the call with no UI work, the
					// same as in the replace flow.
					if (CompareStrings(LookupText(25222), response) == 0)
					{
						return;
					}
					AltRuleMatchState ruleState = new AltRuleMatchState();
					ruleState.tokenState = this;
					ruleState.jobj = ParseJson(response) as JObject;
					// Exits without scheduling anything when the host control has no handle or has
					// been disposed.
					if (!IsControlHandleReady(bridge.Host) || IsControlDisposed(bridge.Host))
					{
						return;
					}
					if (ruleState.jobj == null)
					{
						// A reply that is not an object leads only to the bridge's opened-status
						// update on the UI thread.
						InvokeOnControl(bridge.Host, new Action(bridge.SendOpenedStatus));
						return;
					}
					// Schedules the removal on the UI thread; this worker returns without waiting.
					InvokeOnControl(bridge.Host, new Action(ruleState.ApplyAltReplyRule));
				}
				catch (Exception ex)
				{
					// The log prefix differs from the replace flow's, so the two failures can be
					// told apart in the log.
					LogMessage(ConcatTwo(LookupText(141898), ex.ToString()));
				}
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object LookupText(int id)
            {
				return StringResources.StringTable.GetString(id);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int CompareStrings(object first, object second)
			{
				return string.Compare((string)first, (string)second);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ParseJson(object json)
			{
				return JsonConvert.DeserializeObject((string)json);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool IsControlHandleReady(object control)
			{
				return ((System.Windows.Forms.Control)control).IsHandleCreated;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool IsControlDisposed(object control)
			{
				return ((System.Windows.Forms.Control)control).IsDisposed;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object InvokeOnControl(object control, object method)
			{
				return ((System.Windows.Forms.Control)control).BeginInvoke((Delegate)method);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ConcatTwo(object first, object second)
			{
				return (string)first + (string)second;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void LogMessage(object message)
			{
				LogHelper.Log((string)message);
			}
		}

		private sealed partial class AltRuleMatchState
		{
			/// <summary>
			/// Parsed reply object; the UI callback is only scheduled when it is not null.
			/// </summary>
			public JObject jobj;
			public AltTokenRequestState tokenState;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void ApplyAltReplyRule()
			{
				// A true value in this field stops after one script, and no rule is removed.
				if (IsTrueValue(GetJsonValue(jobj, GetStringResource(25248))))
				{
					ExecuteScript(GetChromiumBrowser(tokenState.bridge.Host), ConcatStrings(GetStringResource(40136), GetHostContext(), GetStringResource(7868)));
					return;
				}
				// As in the replace flow, the rule field must be present before its text is
				// deserialized.
				ReplyRuleItem item = JsonConvert.DeserializeObject<ReplyRuleItem>(GetJsonValue(jobj, GetStringResource(25302)).ToString());
				// Only replytype 2 items are removed from the list.
				if (item != null && GetReplyType(item) == 2)
				{
					// Stops at the first matching id. For example, ids [5, 9, 12] and an incoming
					// id of 9 remove index 1 and leave [5, 12]. Stopping right away also avoids
					// reading indices that moved down after the removal.
					for (int i = 0; i < GetReplyRuleCount(tokenState.bridge.replyRules); i++)
					{
						if (GetReplyId(tokenState.bridge.replyRules[i]) == GetReplyId(item))
						{
							// Removes from the bridge's shared list; this runs on the UI thread
							// because of the BeginInvoke above.
							RemoveReplyRuleAt(tokenState.bridge.replyRules, i);
							break;
						}
					}
				}
				// The page refresh runs whether or not a rule was removed.
				ExecuteScript(GetChromiumBrowser(tokenState.bridge.Host), ConcatStrings(GetStringResource(109888), GetSessionContext(), GetStringResource(7868)));
				// Passes the removed rule's JSON to the named frame, using a different script
				// prefix from the replace flow so the page can tell the two actions apart.
				ExecuteFrameScript(GetFrameByName(GetCoreBrowser(GetChromiumBrowser(tokenState.bridge.Host)), GetStringResource(16998)), ConcatStrings(GetStringResource(396702), GetJsonValue(jobj, GetStringResource(25302)).ToString(), GetStringResource(500)));
			}
		}
	}
}
