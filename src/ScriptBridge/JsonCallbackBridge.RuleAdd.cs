/*
 * Sends a JSON request through the settings form's HTTP helper and turns the reply into script
 * calls in the embedded Chromium browser. PageZoomState and PageScrollState each hold a request
 * body and the owning bridge. Their run methods post the body and stop on one table string reply
 * or when the form has no live handle. Otherwise they queue work onto the form's UI thread with
 * BeginInvoke: an owner method when the reply is not a JSON object, or
 * ReplyRuleState.ApplyReplyRules or BrowserAccessors.ProcessRetryRules, which read a boolean flag
 * from the reply to pick the script to run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;
using StringTable = n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu;

namespace ScriptBridge
{
	internal partial class JsonCallbackBridge : JSObject
	{
		private sealed partial class BrowserHelpers
		{
			/// <summary>
			/// Each argument is cast to string, so a non-string argument throws
			/// InvalidCastException, while a null one is joined as an empty string.
			/// </summary>
			internal static object Concat3Strings(object a, object b, object c)
			{
				return string.Concat((string)a, (string)b, (string)c);
			}

			internal static bool ExecuteScript(object browser, object script)
			{
				return ((BrowserCore)browser).ExecuteJavascript((string)script);
			}

			internal static int GetReplyType(object item)
			{
				return ((ReplyRuleItem)item).replytype;
			}

			internal static long GetReplyId(object item)
			{
				return ((ReplyRuleItem)item).id;
			}

			/// <summary>
			/// Throws ArgumentOutOfRangeException unless index is from 0 to Count minus 1.
			/// </summary>
			internal static void RemoveReplyRuleAt(object list, int index)
			{
				((List<ReplyRuleItem>)list).RemoveAt(index);
			}

			internal static int GetReplyRuleCount(object list)
			{
				return ((List<ReplyRuleItem>)list).Count;
			}

			internal static object GetHostContext()
			{
				return ValueProvider.MQSfEKkXBb();
			}

			internal static object GetBrowser(object browser)
			{
				return ((BrowserCore)browser).Browser;
			}

			internal static object GetFrame2(object browser, object name)
			{
				return ((CfxBrowser)browser).GetFrame((string)name);
			}

			internal static void ExecuteFrameScript(object frame, object script)
			{
				((CfxFrame)frame).ExecuteJavaScript((string)script);
			}
		}

		private sealed class PageZoomState
		{
			public JObject data;

			public JsonCallbackBridge Owner;

			internal void RunTokenRequest()
			{
				try
				{
					string text = ((frmSetting)Owner.GOORILdwHvl).WeChat_Token_WbHttpRequest(StringTable.Mp4RidGITrB(151934), data, "");
					// A reply equal to this table string ends the call with no parsing and no UI
					// work.
					if (string.Compare(StringTable.Mp4RidGITrB(27406), text) == 0)
					{
						return;
					}
					ReplyRuleState state = new ReplyRuleState();
					state.Parent = this;
					// The `as` cast gives null when the reply is a JSON array or scalar, and that
					// null selects the owner's fallback action below.
					state.Payload = JsonConvert.DeserializeObject(text) as JObject;
					// BeginInvoke throws on a control whose handle is not created or that is
					// disposed, so in those cases the reply is dropped here.
					if (!Owner.GOORILdwHvl.IsHandleCreated || Owner.GOORILdwHvl.IsDisposed)
					{
						return;
					}
					if (state.Payload == null)
					{
						Owner.GOORILdwHvl.BeginInvoke(new Action(Owner.WdkRIV0EgbK));
					}
					else
					{
						Owner.GOORILdwHvl.BeginInvoke(new Action(state.ApplyReplyRules));
					}
				}
				catch (Exception ex)
				{
					LogHelper.Log(StringTable.Mp4RidGITrB(153188) + ex.ToString());
				}
			}
		}

		private sealed class ReplyRuleState
		{
			public JObject Payload;

			public PageZoomState Parent;

			/// <summary>
			/// Runs on the UI thread through BeginInvoke. A missing key makes the indexer return
			/// null, and a later ToString on it throws NullReferenceException.
			/// </summary>
			internal void ApplyReplyRules()
			{
				if (!CheckData.Check_Bool(Payload[StringTable.Mp4RidGITrB(27432)]))
				{
					ReplyRuleItem item = JsonConvert.DeserializeObject<ReplyRuleItem>(Payload[StringTable.Mp4RidGITrB(27486)].ToString());
					// Only a rule with replytype 2 is added, and it goes first. A list [A, B]
					// becomes [item, A, B], a new list that replaces the field.
					if (item != null && item.replytype == 2)
					{
						List<ReplyRuleItem> list = new List<ReplyRuleItem>();
						list.Add(item);
						Parent.Owner.gIRRIbITHuo = list.Concat(Parent.Owner.gIRRIbITHuo).ToList();
					}
					Parent.Owner.GOORILdwHvl.Chromium.ExecuteJavascript(StringTable.Mp4RidGITrB(118184) + ValueProvider.w4l9BnyrLr() + StringTable.Mp4RidGITrB(8428));
					// Runs a second script in a named frame, with the raw JSON text of the same
					// payload entry placed between two table strings.
					Parent.Owner.GOORILdwHvl.Chromium.Browser.GetFrame(StringTable.Mp4RidGITrB(19118)).ExecuteJavaScript(StringTable.Mp4RidGITrB(419346) + Payload[StringTable.Mp4RidGITrB(27486)].ToString() + StringTable.Mp4RidGITrB(702));
				}
				else if (Payload[StringTable.Mp4RidGITrB(27450)].ToString() == StringTable.Mp4RidGITrB(204982))
				{
					Parent.Owner.GOORILdwHvl.Chromium.ExecuteJavascript(StringTable.Mp4RidGITrB(42766) + ValueProvider.VyVfFxuI54() + StringTable.Mp4RidGITrB(8428));
				}
				else
				{
					Parent.Owner.GOORILdwHvl.Chromium.ExecuteJavascript(StringTable.Mp4RidGITrB(42766) + ValueProvider.XdR9IMpVDT() + StringTable.Mp4RidGITrB(8428));
				}
			}
		}

		private sealed class PageScrollState
		{
			public JObject data;

			public JsonCallbackBridge Owner;

			/// <summary>
			/// Follows the same steps as RunTokenRequest, but with a different endpoint, log prefix
			/// and fallback action.
			/// </summary>
			internal void RunTokenRetry()
			{
				try
				{
					string text = ((frmSetting)Owner.GOORILdwHvl).WeChat_Token_WbHttpRequest(StringTable.Mp4RidGITrB(151900), data, "");
					if (string.Compare(StringTable.Mp4RidGITrB(27406), text) == 0)
					{
						return;
					}
					BrowserAccessors accessors = new BrowserAccessors();
					accessors.Parent = this;
					accessors.Payload = JsonConvert.DeserializeObject(text) as JObject;
					if (!Owner.GOORILdwHvl.IsHandleCreated || Owner.GOORILdwHvl.IsDisposed)
					{
						return;
					}
					if (accessors.Payload == null)
					{
						Owner.GOORILdwHvl.BeginInvoke(new Action(Owner.AA7RIyJPkdf));
					}
					else
					{
						Owner.GOORILdwHvl.BeginInvoke(new Action(accessors.ProcessRetryRules));
					}
				}
				catch (Exception ex)
				{
					LogHelper.Log(StringTable.Mp4RidGITrB(153250) + ex.ToString());
				}
			}
		}

		private sealed partial class BrowserAccessors
		{
			public JObject Payload;

			public PageScrollState Parent;

			/// <summary>
			/// Does not change the rule list. The flag only picks the middle value that goes
			/// between a table prefix and a suffix.
			/// </summary>
			internal void ProcessRetryRules()
			{
				if (CheckBoolPayload(GetPayloadValue(Payload, GetRetryResource(27432))))
				{
					RunScript(GetChromium(Parent.Owner.GOORILdwHvl), ConcatStrings(GetRetryResource(42766), GetDefaultInstance(), GetRetryResource(8428)));
				}
				else
				{
					RunScript(GetChromium(Parent.Owner.GOORILdwHvl), ConcatStrings(GetRetryResource(118184), GetSharedInstance(), GetRetryResource(8428)));
				}
			}

			internal static object GetRetryResource(int id)
			{
				return StringTable.Mp4RidGITrB(id);
			}

			internal static object GetPayloadValue(object payload, object key)
			{
				// Returns null for a missing key, and the casts throw if payload is not a JObject
				// or key is not a string.
				return ((JObject)payload)[(string)key];
			}

			internal static bool CheckBoolPayload(object value)
			{
				return CheckData.Check_Bool(value);
			}
		}
	}
}
