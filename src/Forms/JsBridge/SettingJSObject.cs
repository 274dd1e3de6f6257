/*
 * Runs background requests for a settings page's script bridge: each sends request fields through
 * the host settings form's token request, parses the JSON reply, and either posts a callback to
 * the UI thread with BeginInvoke or runs script in the page's browser frame. ListRequest keeps the
 * reply for its plain case on its owner's cachedList, so later plain requests skip the request.
 * The host form is cast to frmSetting, WinFormium and Control, so it must be all three.
 */
using System;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Forms.JsBridge
{
	internal partial class SettingJSObject : JSObject
	{
		private sealed partial class TokenCheckRequest
		{
			/// <summary>
			/// Chooses one callback on ewv: an invalid-response callback when the reply is not a
			/// JSON object, success when the flag read from the reply is false, and failure
			/// otherwise. A reply equal to a fixed string ends the call with no callback.
			/// </summary>
			internal void Run()
			{
				try
				{
					string response = ((frmSetting)ewv.hostForm).WeChat_Token_WbHttpRequest((string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(152284), data, "");
					bool succeeded = false;
					if (string.Compare((string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(27406), response) == 0)
					{
						return;
					}
					JObject result = JsonConvert.DeserializeObject(response) as JObject;
					Control form = (Control)ewv.hostForm;
					if (result == null)
					{
						form.BeginInvoke(new Action(ewv.TokenCheckInvalidResponse));
						return;
					}
					if (!CheckData.Check_Bool(result[(string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(27432)]))
					{
						succeeded = true;
					}
					// BeginInvoke needs a live window handle, so the result callbacks are skipped
					// once the form is closed or not yet created.
					if (!form.IsHandleCreated || form.IsDisposed)
					{
						return;
					}
					if (succeeded)
					{
						form.BeginInvoke(new Action(ewv.TokenCheckSucceeded));
					}
					else
					{
						form.BeginInvoke(new Action(ewv.TokenCheckFailed));
					}
				}
				catch (Exception ex)
				{
					// Any exception, including a failed cast or parse, is only logged and no
					// callback runs.
					LogHelper.Log((string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(152510) + ex.ToString());
				}
			}
		}

		private sealed class ListRequest
		{
			/// <summary>
			/// Two numeric keys in data decide whether the cached list can be reused.
			/// </summary>
			public JObject data;
			public SettingJSObject owner;

			/// <summary>
			/// A fixed script runs in the named frame first. The cache is reused only when it
			/// exists and both numeric keys are zero. For example, 0 and 0 with a cache posts
			/// ShowCachedList to the UI thread, while 0 and 5 sends a new request.
			/// </summary>
			internal void Run()
			{
				try
				{
					((WinFormium)owner.hostForm).Chromium.Browser.GetFrame((string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(19118)).ExecuteJavaScript((string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(418686));
					bool reload = owner.cachedList == null
						|| CheckData.Check_Int(data[(string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(418738)]) != 0
						|| CheckData.Check_Long(data[(string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(418774)]) != 0L;
					if (!reload)
					{
						((Control)owner.hostForm).BeginInvoke(new Action(ShowCachedList));
						return;
					}
					string response = ((frmSetting)owner.hostForm).WeChat_Token_WbHttpRequest((string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(152250), data, "");
					bool succeeded = false;
					if (string.Compare((string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(27406), response) == 0)
					{
						return;
					}
					JObject result = JsonConvert.DeserializeObject(response) as JObject;
					Control form = (Control)owner.hostForm;
					if (result == null)
					{
						form.BeginInvoke(new Action(owner.ListResponseInvalid));
						return;
					}
					if (!CheckData.Check_Bool(result[(string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(27432)]))
					{
						succeeded = true;
					}
					if (!form.IsHandleCreated || form.IsDisposed)
					{
						return;
					}
					// On failure the list is neither cached nor sent to the page.
					if (!succeeded)
					{
						form.BeginInvoke(new Action(owner.ListRequestFailed));
						return;
					}
					JObject list = JsonConvert.DeserializeObject(result[(string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(27486)].ToString()) as JObject;
					if (list == null)
					{
						return;
					}
					// The cache is replaced only by replies fetched with both keys zero, so a
					// reuse never returns a reply that was fetched with other key values.
					if (CheckData.Check_Int(data[(string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(418738)]) == 0
						&& CheckData.Check_Long(data[(string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(418774)]) == 0L)
					{
						owner.cachedList = list;
					}
					((WinFormium)owner.hostForm).Chromium.Browser.GetFrame((string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(19118)).ExecuteJavaScript(string.Concat(new object[]
					{
						n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(418790),
						JsonConvert.SerializeObject(list, Formatting.None, WCClient.Code.Consts.DateTimeConverter),
						n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(398348),
						JsStringContent(data[(string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(418856)]),
						n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(8428)
					}));
				}
				catch (Exception ex)
				{
					LogHelper.Log((string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(152582) + ex.ToString());
				}
			}

			/// <summary>
			/// Runs on the UI thread and builds the same script call as Run does, but uses the
			/// cached list instead of a new reply.
			/// </summary>
			internal void ShowCachedList()
			{
				((WinFormium)owner.hostForm).Chromium.Browser.GetFrame((string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(19118)).ExecuteJavaScript(string.Concat(new object[]
				{
					n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(418790),
					JsonConvert.SerializeObject(owner.cachedList, Formatting.None, WCClient.Code.Consts.DateTimeConverter),
					n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(398348),
					JsStringContent(data[(string)n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(418856)]),
					n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(8428)
				}));
			}

			/// <summary>
			/// Escapes the value as JSON string content for splicing between quotes in script, and
			/// returns empty for a missing key.
			/// </summary>
			private static string JsStringContent(JToken value)
			{
				if (value == null)
				{
					return string.Empty;
				}
				string text = JsonConvert.ToString(value.ToString(), '"', StringEscapeHandling.EscapeHtml);
				// Drops the quote added at each end; for example, a line break in the value comes
				// back as \n.
				return text.Substring(1, text.Length - 2);
			}
		}

		private sealed partial class RequestContext
		{
			public JObject data;
			public SettingJSObject owner;
		}
	}
}
