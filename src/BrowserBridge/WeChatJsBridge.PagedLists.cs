/*
 * Serves paged lists to a page shown in an embedded Chromium browser inside a WinForms form.
 * ParseRequestState pages the bridge's in-memory reply-rule list into a JSON object, and
 * FrameScriptRunner then injects that object into a named frame as part of a script. BridgeHost
 * instead asks the host form for a page of data over an HTTP call, parses the response and hands
 * the result to OperatorPageSender. Both paths run inside a try block that logs any exception with
 * a message prefix. Each path passes its last step to the UI thread with BeginInvoke, and only
 * when the host control has a handle and is not disposed.
 */
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace BrowserBridge
{
	internal partial class WeChatJsBridge : JSObject
	{
		/// <summary>
		/// Each static helper takes plain object arguments and casts them to the types the wrapped
		/// call needs, so an argument of the wrong type fails with InvalidCastException at run time
		/// rather than at compile time.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool RunBrowserScript(object a, object b)
		{
			return ((BrowserCore)a).ExecuteJavascript((string)b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringEquals(object a, object b)
		{
			return (string)a == (string)b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSharedInstance()
		{
			return ClientStateHost.DefaultsProvider.AlP281SvOa();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetWebBrowser()
		{
			return AppContextHolder.ckoHg1SnKbxCSY1XYd.btqcqtFPC9();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFirstSetting()
		{
			return AppContextHolder.ckoHg1SnKbxCSY1XYd.jyccUPMkJN();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSecondSetting()
		{
			return AppContextHolder.ckoHg1SnKbxCSY1XYd.Y02ctBpUjX();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCachedValue()
		{
			return AppContextHolder.ckoHg1SnKbxCSY1XYd.yeVHGfL7kZ();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ParseJson(object a)
		{
			// With no target type, DeserializeObject returns a JToken: a JObject for JSON objects,
			// and a JArray or JValue for other JSON.
			return JsonConvert.DeserializeObject((string)a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool CheckBool(object a)
		{
			return CheckData.Check_Bool(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsControlHandleCreated(object a)
		{
			return ((Control)a).IsHandleCreated;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsControlDisposed(object a)
		{
			return ((Control)a).IsDisposed;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object InvokeOnControl(object a, object b)
		{
			// BeginInvoke queues the delegate on the control's UI thread and returns an
			// IAsyncResult at once, without waiting for the delegate to run.
			return ((Control)a).BeginInvoke((Delegate)b);
		}

		/// <summary>
		/// Carries the request JSON and the owning bridge into BuildReply, which reads both fields,
		/// so they must be set before it runs.
		/// </summary>
		private sealed class ParseRequestState
		{
			public JObject data;

			public WeChatJsBridge bridge;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public ParseRequestState()
			{
				EnsureInitialized();
				qAesPF5nN1tZk4qS0Rad(this);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void BuildReply()
			{
				try
				{
					// The page number is treated as 1-based, as the Skip offset (page - 1) *
					// pageSize further down shows.
					int page = ToCheckedInt(GetJsonValue(data, GetResourceString(160504)));
					int pageSize = ToCheckedInt(GetJsonValue(data, GetResourceString(120754)));
					// A null or empty rule list returns here, so the page gets no reply at all
					// rather than an empty one.
					if (bridge.replyRules == null || GetListCount(bridge.replyRules) <= 0)
					{
						return;
					}
					// The runner keeps a reference back to this object so that ApplyReplyToFrame
					// can reach bridge.Host later on the UI thread.
					FrameScriptRunner runner = new FrameScriptRunner();
					runner.builder = this;
					int total = GetListCount(bridge.replyRules);
					runner.replyobj = new JObject();
					// Division is done in double and rounded up, so a partial last page still
					// counts: 23 rules with pageSize 10 gives 2.3, which rounds up to 3 pages.
					int pageCount = (int)RoundUp((double)total / (double)pageSize);
					// Skip and Take are lazy and are only evaluated by ToJToken on the next line.
					// With 23 rules, page 3 and pageSize 10, Skip(20) leaves 3 items, and a page
					// past the end gives an empty array.
					IEnumerable<ReplyRuleItem> items = bridge.replyRules.Skip((page - 1) * pageSize).Take(pageSize);
					// JObject.Add throws ArgumentException on a duplicate property name, so the
					// five keys added here must all differ.
					AddJsonProperty(runner.replyobj, GetResourceString(395892), ToJToken(items));
					AddJsonProperty(runner.replyobj, GetResourceString(12166), IntToJToken(page));
					AddJsonProperty(runner.replyobj, GetResourceString(12186), IntToJToken(pageSize));
					AddJsonProperty(runner.replyobj, GetResourceString(12222), IntToJToken(pageCount));
					AddJsonProperty(runner.replyobj, GetResourceString(12244), IntToJToken(total));
					// BeginInvoke throws InvalidOperationException on a control with no window
					// handle, so the reply is only queued while the host form's handle exists and
					// the form is not disposed.
					if (IsOwnerHandleCreated(bridge.Host) && !IsOwnerDisposed(bridge.Host))
					{
						InvokeOnOwner(bridge.Host, new Action(runner.ApplyReplyToFrame));
					}
				}
				catch (Exception ex)
				{
					// Any exception from reading the request, paging or queueing is logged here
					// and not rethrown, so the caller returns normally and the page receives
					// nothing.
					LogMessage(ConcatStrings(GetResourceString(141088), ex.ToString()));
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void EnsureInitialized()
			{
				AppInitializer.Bootstrap.fl2LcHQzOO1tK();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetResourceString(int a)
			{
				return StringResources.StringTable.uh64Pyi0bfp(a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetJsonValue(object a, object b)
			{
				return ((JObject)a)[(string)b];
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int ToCheckedInt(object a)
			{
				return CheckData.Check_Int(a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetListCount(object a)
			{
				return ((List<ReplyRuleItem>)a).Count;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static double RoundUp(double a)
			{
				return Math.Ceiling(a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ToJToken(object a)
			{
				return JToken.FromObject(a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void AddJsonProperty(object a, object b, object c)
			{
				((JObject)a).Add((string)b, (JToken)c);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object IntToJToken(int a)
			{
				// The implicit int conversion wraps the value in a JValue.
				JToken jToken = a;
				return jToken;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool IsOwnerHandleCreated(object a)
			{
				return ((Control)a).IsHandleCreated;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool IsOwnerDisposed(object a)
			{
				return ((Control)a).IsDisposed;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object InvokeOnOwner(object a, object b)
			{
				return ((Control)a).BeginInvoke((Delegate)b);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ConcatStrings(object a, object b)
			{
				return (string)a + (string)b;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void LogMessage(object a)
			{
				LogHelper.Log((string)a);
			}
		}

		/// <summary>
		/// Runs on the UI thread through BeginInvoke and reads replyobj, plus builder for the host
		/// form.
		/// </summary>
		private sealed class FrameScriptRunner
		{
			public JObject replyobj;

			public ParseRequestState builder;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public FrameScriptRunner()
			{
				EnsureAppInitialized();
				Gwl2jw5SaS86nBpYF4mo(this);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void ApplyReplyToFrame()
			{
				// Builds the script from a prefix, the JSON text of replyobj and a suffix, then
				// runs it in the frame looked up by name in the host form's browser.
				ExecuteFrameScript(GetFrameByName(GetBrowser(GetChromiumBrowser(builder.bridge.Host)), GetResourceString(16998)), ConcatThree(GetResourceString(395906), replyobj, GetResourceString(500)));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void EnsureAppInitialized()
			{
				AppInitializer.Bootstrap.fl2LcHQzOO1tK();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetChromiumBrowser(object a)
			{
				return ((WinFormium)a).Chromium;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetBrowser(object a)
			{
				return ((BrowserCore)a).Browser;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetResourceString(int a)
			{
				return StringResources.StringTable.uh64Pyi0bfp(a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetFrameByName(object a, object b)
			{
				return ((CfxBrowser)a).GetFrame((string)b);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ConcatThree(object a, object b, object c)
			{
				// string.Concat calls ToString on each argument and treats null as an empty
				// string, so replyobj is inserted as its JSON text.
				return string.Concat(a, b, c);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void ExecuteFrameScript(object a, object b)
			{
				((CfxFrame)a).ExecuteJavaScript((string)b);
			}
		}

		/// <summary>
		/// Holds the request JSON and the bridge for HandlePageRequest, which fetches one page of
		/// data from the host form and passes it to an OperatorPageSender.
		/// </summary>
		private sealed class BridgeHost
		{
			public JObject data;

			public WeChatJsBridge bridge;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public BridgeHost()
			{
				EnsureSessionInitialized();
				DUGLI75SLZw5mQt6lbgu(this);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void HandlePageRequest()
			{
				try
				{
					OperatorPageSender sender = new OperatorPageSender();
					sender.Owner = this;
					// This script runs in the frame before the HTTP call below, so the page
					// receives it before the call returns.
					ExecuteFrameScript(GetFrameByName(GetBrowserFromCore(GetChromiumFromWinForm(bridge.Host)), GetResourceString(16998)), GetResourceString(395974));
					// The page number and page size from the request are copied onto the sender,
					// which carries them to the UI-thread step.
					sender.currPage = ToCheckedInt(GetJsonValue(data, GetResourceString(12166)));
					sender.pageSize = ToCheckedInt(GetJsonValue(data, GetResourceString(12186)));
					// Host is cast to frmSetting, so a host of any other type throws here and the
					// exception is logged below. The whole request object is passed on as the
					// call's data.
					string response = ((frmSetting)bridge.Host).WeChat_Token_WbHttpRequest((string)GetResourceString(141056), data, "");
					// The fields are reset so the UI step sees success false and jData null
					// whenever the branch below is skipped.
					sender.success = false;
					sender.jData = null;
					// string.Compare returns 0 only for equal strings, so the response is parsed
					// only when it differs from this resource string.
					if (CompareStrings(GetResourceString(25222), response) != 0)
					{
						// The "as" cast gives null when the response is valid JSON but not an
						// object, such as an array.
						sender.jData = ParseJson(response) as JObject;
						// success becomes true only when Check_Bool on this field of the response
						// returns false.
						if (!CheckBool(GetJsonValue(sender.jData, GetResourceString(25248))))
						{
							sender.success = true;
						}
					}
					if (IsControlHandleCreated(bridge.Host) && !IsControlDisposed(bridge.Host))
					{
						// Every field the sender needs is set before its callback is queued,
						// because the callback runs later on the UI thread.
						InvokeOnControl(bridge.Host, new Action(sender.PushOperatorPage));
					}
				}
				catch (Exception ex)
				{
					// Errors from the script, the request or parsing are logged under a separate
					// prefix from the rule-list path.
					LogMessage(ConcatStrings(GetResourceString(141156), ex.ToString()));
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void EnsureSessionInitialized()
			{
				AppInitializer.Bootstrap.fl2LcHQzOO1tK();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetChromiumFromWinForm(object a)
			{
				return ((WinFormium)a).Chromium;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetBrowserFromCore(object a)
			{
				return ((BrowserCore)a).Browser;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetResourceString(int a)
			{
				return StringResources.StringTable.uh64Pyi0bfp(a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetFrameByName(object a, object b)
			{
				return ((CfxBrowser)a).GetFrame((string)b);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void ExecuteFrameScript(object a, object b)
			{
				((CfxFrame)a).ExecuteJavaScript((string)b);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetJsonValue(object a, object b)
			{
				return ((JObject)a)[(string)b];
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int ToCheckedInt(object a)
			{
				return CheckData.Check_Int(a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int CompareStrings(object a, object b)
			{
				// string.Compare is culture-sensitive, sorts null before any string and returns 0
				// when the two strings are equal.
				return string.Compare((string)a, (string)b);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ParseJson(object a)
			{
				return JsonConvert.DeserializeObject((string)a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool CheckBool(object a)
			{
				return CheckData.Check_Bool(a);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool IsControlHandleCreated(object a)
			{
				return ((Control)a).IsHandleCreated;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool IsControlDisposed(object a)
			{
				return ((Control)a).IsDisposed;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object InvokeOnControl(object a, object b)
			{
				return ((Control)a).BeginInvoke((Delegate)b);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ConcatStrings(object a, object b)
			{
				return (string)a + (string)b;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void LogMessage(object a)
			{
				LogHelper.Log((string)a);
			}
		}

		private sealed partial class OperatorPageSender
		{
			/// <summary>
			/// Filled in by HandlePageRequest before the callback is queued, and stays false with
			/// jData null when the response was not parsed as a usable object.
			/// </summary>
			public bool success;

			public JObject jData;

			/// <summary>
			/// Copied from the request so the UI-thread step can use them after HandlePageRequest
			/// has returned.
			/// </summary>
			public int currPage;

			public int pageSize;

			/// <summary>
			/// Back-reference to the BridgeHost that created this sender, set right after
			/// construction.
			/// </summary>
			public BridgeHost Owner;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public OperatorPageSender()
			{
				EnsureLoaded();
				RfKnL05SFku1j8l8Sg9J(this);
			}
		}
	}
}
