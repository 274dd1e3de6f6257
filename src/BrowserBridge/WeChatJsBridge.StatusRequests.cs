using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Forms;

namespace BrowserBridge
{
	internal partial class WeChatJsBridge : JSObject
	{
		private sealed partial class DataLookupState
		{
			internal static object DeserializeJson(object json)
			{
				return JsonConvert.DeserializeObject((string)json);
			}

			internal static bool CheckBool(object value)
			{
				return CheckData.Check_Bool(value);
			}

			internal static object CheckString(object value)
			{
				return CheckData.Check_String(value);
			}

			/// <summary>
			/// This throws InvalidCastException when the argument is not a Control.
			/// </summary>
			internal static bool IsControlHandleCreated(object control)
			{
				return ((Control)control).IsHandleCreated;
			}

			internal static bool IsControlDisposed(object control)
			{
				return ((Control)control).IsDisposed;
			}

			internal static object SerializeJson(object value, Formatting formatting, object converters)
			{
				return JsonConvert.SerializeObject(value, formatting, (JsonConverter[])converters);
			}

			internal static object ConcatStrings(object values)
			{
				return string.Concat((object[])values);
			}

			internal static object ConcatPair(object first, object second)
			{
				return string.Concat((string)first, (string)second);
			}

			internal static void LogMessage(object message)
			{
				LogHelper.Log((string)message);
			}
		}

		private sealed class RequestContext
		{
			public JObject data;

			public WeChatJsBridge Owner;

			internal void RunTokenRequest()
			{
				try
				{
					string s = ((frmSetting)Owner.Host).WeChat_Token_WbHttpRequest(StringResources.StringTable.GetString(140860), data, "");
					bool failed = false;
					// A reply equal to this fixed string ends the call quietly: the page gets no
					// status and nothing is logged.
					if (string.Compare(StringResources.StringTable.GetString(25222), s) == 0)
					{
						return;
					}
					// Only a JSON object passes here. An array or a plain value gives null, and
					// text that is not JSON throws and is logged below.
					JObject result = JsonConvert.DeserializeObject(s) as JObject;
					if (result == null)
					{
						((frmSetting)Owner.Host).BeginInvoke(new Action(Owner.SendErrorStatus));
						return;
					}
					if (!CheckData.Check_Bool(result[StringResources.StringTable.GetString(25248)]))
					{
						failed = true;
					}
					// BeginInvoke throws when the form has no handle or is already disposed, so a
					// closed settings screen receives no status at all.
					if (!((frmSetting)Owner.Host).IsHandleCreated)
					{
						return;
					}
					if (((frmSetting)Owner.Host).IsDisposed)
					{
						return;
					}
					// A reply whose flag does not check true shows the waiting status. Only a
					// non-object reply shows the error status.
					if (failed)
					{
						((frmSetting)Owner.Host).BeginInvoke(new Action(Owner.SendWaitingStatus));
					}
					else
					{
						((frmSetting)Owner.Host).BeginInvoke(new Action(Owner.SendReadyStatus));
					}
				}
				catch (Exception ex)
				{
					// Failures are only logged, and the page keeps its previous state.
					LogHelper.Log(StringResources.StringTable.GetString(141596) + ex.ToString());
				}
			}
		}

		private sealed class ResponseContext
		{
			public JObject data;

			public WeChatJsBridge Owner;

			internal void RunTokenRetry()
			{
				try
				{
					string s = ((frmSetting)Owner.Host).WeChat_Token_WbHttpRequest(StringResources.StringTable.GetString(140828), data, "");
					bool failed = false;
					if (string.Compare(StringResources.StringTable.GetString(25222), s) == 0)
					{
						return;
					}
					// This follows the same rules as RunTokenRequest, but a non-object reply shows
					// busy and a false flag shows uploading.
					JObject result = JsonConvert.DeserializeObject(s) as JObject;
					if (result == null)
					{
						((frmSetting)Owner.Host).BeginInvoke(new Action(Owner.SendBusyStatus));
						return;
					}
					if (!CheckData.Check_Bool(result[StringResources.StringTable.GetString(25248)]))
					{
						failed = true;
					}
					if (!((frmSetting)Owner.Host).IsHandleCreated)
					{
						return;
					}
					if (((frmSetting)Owner.Host).IsDisposed)
					{
						return;
					}
					if (failed)
					{
						((frmSetting)Owner.Host).BeginInvoke(new Action(Owner.SendUploadingStatus));
					}
					else
					{
						((frmSetting)Owner.Host).BeginInvoke(new Action(Owner.SendDoneStatus));
					}
				}
				catch (Exception ex)
				{
					LogHelper.Log(StringResources.StringTable.GetString(141596) + ex.ToString());
				}
			}
		}

		private sealed partial class ScriptContext
		{
			public JObject data;

			public WeChatJsBridge Bridge;
		}
	}
}
