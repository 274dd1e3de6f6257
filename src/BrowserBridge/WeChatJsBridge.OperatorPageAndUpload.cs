/*
 * Builds JSON payloads and runs JavaScript in the Chromium browser hosted by the bridge's form.
 * OperatorPageSender either runs a short script on the host browser when its success flag is
 * false, or packs the cached operators, the current operator ID and paging figures into one JSON
 * object and runs it in a named frame. FileSelectState takes a file chosen in an OpenFileDialog,
 * sends it through the host form's WeChat_Token_WbHttpRequest, parses the reply and queues one of
 * three actions on the UI thread with BeginInvoke. For a good reply, FileUploadRequest builds a
 * script call whose string arguments are escaped first.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using WCClient.Code.Common;
using Chromium;
using Chromium.WebBrowser;
using WCClient.Code;
using Net.HtmlUI;

namespace BrowserBridge
{
	internal partial class WeChatJsBridge : JSObject
	{
		private sealed partial class OperatorPageSender
		{
			/// <summary>
			/// Reads the fields success, jData, currPage and pageSize, so these must be set before
			/// the call; the script it builds is run directly and nothing is returned.
			/// </summary>
			internal void PushOperatorPage()
			{
				// On failure only a script made of two resource strings around GetRequestSuffix's
				// result runs on the host's BrowserCore, and no payload is built.
				if (!success)
				{
					RunBrowserScript(GetChromium(Owner.eeg.Host), ConcatStrings(GetResourceString(40136), GetRequestSuffix(), GetResourceString(7868)));
					return;
				}
				JObject payload = new JObject();
				// FromObject is only called when jData has the key; otherwise the property is
				// added with a null value.
				AddJsonProperty(payload, GetResourceString(46558), GetJsonValue(jData, GetResourceString(25302)) == null ? null : ToJToken(GetJsonValue(jData, GetResourceString(25302))));
				List<SimpleOperatorItem> operators = WCClient.Code.OperatorCacheManager.GetOperators();
				AddJsonProperty(payload, GetResourceString(8498), operators == null ? null : ToJToken(operators));
				AddJsonProperty(payload, GetResourceString(3940), LongToJToken(WCClient.Code.Config.OperatorID));
				AddJsonProperty(payload, GetResourceString(12166), IntToJToken(currPage));
				AddJsonProperty(payload, GetResourceString(12186), IntToJToken(pageSize));
				// Total pages is the rounded-up quotient of the count in jData and pageSize, done
				// in double so the remainder is kept: a count of 45 with pageSize 10 gives 4.5,
				// then 5; a count of 40 gives exactly 4.
				AddJsonProperty(payload, GetResourceString(12222), IntToJToken((int)RoundUp(ToDouble(GetJsonValue(jData, GetResourceString(148516))) / pageSize)));
				// The same count field is sent again, unrounded, as an int.
				AddJsonProperty(payload, GetResourceString(12244), IntToJToken(ToInt(GetJsonValue(jData, GetResourceString(148516)))));
				// The payload is serialized without indentation and with the shared
				// DateTimeConverter, then wrapped between two resource strings and run in the
				// frame named by resource 16998.
				RunScript(GetFrameByName(GetBrowser(GetChromium(Owner.eeg.Host)), GetResourceString(16998)), ConcatStrings(GetResourceString(396060), SerializeJson(payload, Formatting.None, new JsonConverter[]
				{
					WCClient.Code.Consts.DateTimeConverter
				}), GetResourceString(500)));
			}

			/// <summary>
			/// Fetches a resource string by its numeric key through
			/// StringResources.StringTable.uh64Pyi0bfp.
			/// </summary>
			internal static object GetResourceString(int a)
			{
				return StringResources.StringTable.uh64Pyi0bfp(a);
			}

			/// <summary>
			/// The JObject indexer returns null for a missing key, which callers test for.
			/// </summary>
			internal static object GetJsonValue(object a, object b)
			{
				return (object)(((JObject)a)[(string)b]);
			}

			internal static object ToJToken(object a)
			{
				return (object)(JToken.FromObject(a));
			}

			internal static void AddJsonProperty(object a, object b, object c)
			{
				((JObject)a).Add((string)b, (JToken)c);
			}

			internal static object LongToJToken(long a)
			{
				return (object)((JToken)a);
			}

			internal static object IntToJToken(int a)
			{
				return (object)((JToken)a);
			}

			internal static double ToDouble(object a)
			{
				return (double)(WCClient.Code.Common.CheckData.Check_Double(a));
			}

			/// <summary>
			/// Math.Ceiling rounds any fraction up: 4.5 becomes 5, while 4.0 stays 4.
			/// </summary>
			internal static double RoundUp(double a)
			{
				return (double)(Math.Ceiling(a));
			}

			internal static int ToInt(object a)
			{
				return (int)(WCClient.Code.Common.CheckData.Check_Int(a));
			}

			/// <summary>
			/// Casts the host to WinFormium; any other type throws InvalidCastException.
			/// </summary>
			internal static object GetChromium(object a)
			{
				return (object)(((WinFormium)a).Chromium);
			}

			internal static object GetBrowser(object a)
			{
				return (object)(((BrowserCore)a).Browser);
			}

			internal static object GetFrameByName(object a, object b)
			{
				return (object)(((Chromium.CfxBrowser)a).GetFrame((string)b));
			}

			internal static object SerializeJson(object a, global::Newtonsoft.Json.Formatting b, object c)
			{
				return (object)(JsonConvert.SerializeObject(a, b, (JsonConverter[])c));
			}

			internal static object ConcatStrings(object a, object b, object c)
			{
				return (object)((string)a + (string)b + (string)c);
			}

			internal static void RunScript(object a, object b)
			{
				((Chromium.CfxFrame)a).ExecuteJavaScript((string)b);
			}

			internal static object GetRequestSuffix()
			{
				return (object)(AppContextHolder.ckoHg1SnKbxCSY1XYd.Y02ctBpUjX());
			}

			/// <summary>
			/// The bool from ExecuteJavascript is returned, but PushOperatorPage ignores it.
			/// </summary>
			internal static bool RunBrowserScript(object a, object b)
			{
				return (bool)(((BrowserCore)a).ExecuteJavascript((string)b));
			}
		}

		/// <summary>
		/// Carries the request JSON, the dialog that picked the file, the chosen file name and the
		/// owning bridge into UploadWeChatFile.
		/// </summary>
		private sealed class FileSelectState
		{
			public JObject data;
			public OpenFileDialog FileDialog;
			public string filename;
			public WeChatJsBridge Bridge;

			internal void UploadWeChatFile()
			{
				UploadParams uploadParams = new UploadParams();
				uploadParams.Parent = this;
				// The same resource keys used to read these two values are used again below to
				// write them into the request.
				string fileKey = (string)ToStringValue(GetJsonValue(data, GetResourceString(8856)));
				string fileValue = (string)ToStringValue(GetJsonValue(data, GetResourceString(126378)));
				uploadParams.method = (string)ToStringValue(GetJsonValue(data, GetResourceString(108182)));
				uploadParams.Id = (string)ToStringValue(GetJsonValue(data, GetResourceString(29692)));
				string baseName = string.Empty;
				// Drops everything from the last dot of the safe file name: "report.v2.pdf" gives
				// "report.v2"; a name with no dot leaves baseName empty.
				if (FindLastIndex(GetSafeFileName(FileDialog), '.') > -1)
				{
					baseName = (string)SubstringOf(GetSafeFileName(FileDialog), 0, FindLastIndex(GetSafeFileName(FileDialog), '.'));
				}
				JObject request = new JObject();
				AddJsonProperty(request, GetResourceString(8856), StringToJToken(fileKey));
				AddJsonProperty(request, GetResourceString(126378), StringToJToken(fileValue));
				AddJsonProperty(request, GetResourceString(55924), StringToJToken(baseName));
				// The request JObject and the chosen file name go to the host form, which must be
				// a frmSetting for this cast to hold.
				string response = ((WCClient.Forms.frmSetting)Bridge.Host).WeChat_Token_WbHttpRequest((string)GetResourceString(126396), request, filename);
				// A response equal to this resource string ends the upload with no UI update;
				// String.Compare here is culture-sensitive.
				if (CompareStrings(GetResourceString(25222), response) == 0)
				{
					return;
				}
				FileUploadRequest uploadRequest = new FileUploadRequest();
				uploadRequest.Request = uploadParams;
				// The cast yields null when the parsed value is not a JSON object, which the null
				// branch below handles.
				JObject result = DeserializeJson(response) as JObject;
				// BeginInvoke throws InvalidOperationException on a control with no handle or one
				// already disposed, so every outcome is dropped in that case.
				if (!IsHandleReady(Bridge.Host) || IsControlDisposed(Bridge.Host))
				{
					return;
				}
				if (result == null)
				{
					InvokeOnUi(Bridge.Host, new Action(Bridge.SendPrimaryStatus));
					return;
				}
				// Convert.ToBoolean returns false for a missing key, so a reply without this flag
				// goes on to the upload script.
				if (ToBool(GetJsonValue(result, GetResourceString(25248))))
				{
					InvokeOnUi(Bridge.Host, new Action(Bridge.SendSecondaryStatus));
					return;
				}
				// Fills the file and name values from the reply before the script is queued on the
				// UI thread.
				uploadRequest.file = (string)ToStringValue(GetJsonValue(result, GetResourceString(25302)));
				uploadRequest.name = (string)ToStringValue(GetJsonValue(result, GetResourceString(25266)));
				InvokeOnUi(Bridge.Host, new Action(uploadRequest.SendUploadRequest));
			}

			internal static object GetResourceString(int a)
			{
				return StringResources.StringTable.uh64Pyi0bfp(a);
			}

			internal static object GetJsonValue(object a, object b)
			{
				return (object)(((JObject)a)[(string)b]);
			}

			internal static object ToStringValue(object a)
			{
				return (object)(WCClient.Code.Common.CheckData.Check_String(a));
			}

			internal static object GetSafeFileName(object a)
			{
				return (object)(((OpenFileDialog)a).SafeFileName);
			}

			internal static int FindLastIndex(object a, char b)
			{
				return (int)(((string)a).LastIndexOf(b));
			}

			internal static object SubstringOf(object a, int b, int c)
			{
				return (object)(((string)a).Substring(b, c));
			}

			internal static object StringToJToken(object a)
			{
				return (object)((JToken)((string)a));
			}

			internal static void AddJsonProperty(object a, object b, object c)
			{
				((JObject)a).Add((string)b, (JToken)c);
			}

			internal static int CompareStrings(object a, object b)
			{
				return (int)(String.Compare((string)a, (string)b));
			}

			internal static object DeserializeJson(object a)
			{
				return (object)(JsonConvert.DeserializeObject((string)a));
			}

			internal static bool IsHandleReady(object a)
			{
				return ((Control)a).IsHandleCreated;
			}

			internal static bool IsControlDisposed(object a)
			{
				return ((Control)a).IsDisposed;
			}

			internal static object InvokeOnUi(object a, object b)
			{
				return (object)(((Control)a).BeginInvoke((Delegate)b));
			}

			internal static bool ToBool(object a)
			{
				return (bool)(Convert.ToBoolean(a));
			}
		}

		/// <summary>
		/// Keeps the script prefix taken from the request data, the request Id, and a link back to
		/// the FileSelectState so the script can reach the bridge's host.
		/// </summary>
		private sealed class UploadParams
		{
			public string method;
			public string Id;
			public FileSelectState Parent;
		}

		private sealed class FileUploadRequest
		{
			public string file;
			public string name;
			public UploadParams Request;

			/// <summary>
			/// The script is method, resource 385200, then file, name and Id split by resource
			/// 9120, ending with resource 7868; only the three values are escaped, method is not.
			/// </summary>
			internal void SendUploadRequest()
			{
				RunScript(GetFrameByName(GetBrowser(GetChromium(Request.Parent.Bridge.Host)), GetResourceString(16998)), ConcatStrings(new string[]
				{
					Request.method,
					(string)GetResourceString(385200),
					EscapeScriptString(file),
					(string)GetResourceString(9120),
					EscapeScriptString(name),
					(string)GetResourceString(9120),
					EscapeScriptString(Request.Id),
					(string)GetResourceString(7868)
				}));
			}

			/// <summary>
			/// Escapes backslash, both quote marks, CR, LF and U+2028/U+2029 so a value can sit
			/// inside a JavaScript string literal; for example a'b becomes a\'b. Null or empty
			/// input is returned unchanged, and string.Concat treats null as empty.
			/// </summary>
			private static string EscapeScriptString(string value)
			{
				if (string.IsNullOrEmpty(value))
				{
					return value;
				}
				// Capacity is the input length because most characters are copied one for one.
				System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
				foreach (char c in value)
				{
					switch (c)
					{
						case '\\': sb.Append("\\\\"); break;
						case '\'': sb.Append("\\'"); break;
						case '"': sb.Append("\\\""); break;
						case '\r': sb.Append("\\r"); break;
						case '\n': sb.Append("\\n"); break;
						case '\u2028': sb.Append("\\u2028"); break;
						case '\u2029': sb.Append("\\u2029"); break;
						default: sb.Append(c); break;
					}
				}
				return sb.ToString();
			}

			internal static object GetChromium(object a)
			{
				return (object)(((WinFormium)a).Chromium);
			}

			internal static object GetBrowser(object a)
			{
				return (object)(((BrowserCore)a).Browser);
			}

			internal static object GetResourceString(int a)
			{
				return StringResources.StringTable.uh64Pyi0bfp(a);
			}

			internal static object GetFrameByName(object a, object b)
			{
				return (object)(((Chromium.CfxBrowser)a).GetFrame((string)b));
			}

			/// <summary>
			/// Joins the parts in array order; null elements add nothing.
			/// </summary>
			internal static object ConcatStrings(object a)
			{
				return (object)(string.Concat((string[])a));
			}

			internal static void RunScript(object a, object b)
			{
				((Chromium.CfxFrame)a).ExecuteJavaScript((string)b);
			}
		}

		private sealed partial class CallbackState
		{
			/// <summary>
			/// Request JSON and the owning bridge, kept together for a callback.
			/// </summary>
			public JObject data;
			public WeChatJsBridge Bridge;
		}
	}
}
