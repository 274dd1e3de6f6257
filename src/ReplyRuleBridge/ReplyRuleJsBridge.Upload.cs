/*
 * Reads two values from the stored request data, strips the extension from the chosen file's safe
 * name, and sends all three with the file path through the settings form's token HTTP request. A
 * fixed reply string ends the work silently; any other reply is parsed as JSON. Nothing reaches
 * the UI once the form's handle is gone. Otherwise a null parse or a true flag each queue their
 * own handler on the UI thread, and any other reply fills an apd. The type field then picks which
 * of apd's two scripts runs in the browser frame, with both values escaped first.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using n9FZwOeu7L4jkYcQ39x;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Forms;

namespace ReplyRuleBridge
{
	internal partial class ReplyRuleJsBridge : JSObject
	{
		private sealed partial class apc
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void eyv()
			{
				string text = (string)CheckData.Check_String(this.data[(string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(9312)]);
				string text2 = (string)CheckData.Check_String(this.data[(string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(136478)]);
				string left = string.Empty;
				// With no dot the base name stays empty: "notes" gives "", while "report.v2.pdf"
				// gives "report.v2" because the last dot is used.
				if (this.ofd.SafeFileName.LastIndexOf('.') > -1)
				{
					left = this.ofd.SafeFileName.Substring(0, this.ofd.SafeFileName.LastIndexOf('.'));
				}
				JObject jobject = new JObject();
				jobject.Add((string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(9312), text);
				jobject.Add((string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(136478), text2);
				jobject.Add((string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(59128), left);
				string text3 = ((frmSetting)this.eyu.GOORILdwHvl).WeChat_Token_WbHttpRequest((string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(136496), jobject, this.filename);
				// An ordinal match against the fixed reply means no parsing and no UI callback at
				// all.
				if (string.Compare((string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(27406), text3) == 0)
				{
					return;
				}
				ReplyRuleJsBridge.apd uploadResult = new ReplyRuleJsBridge.apd();
				uploadResult.owner = this;
				// A reply that is JSON but not an object, such as an array, yields null here and
				// takes the first handler below.
				JObject jobject2 = JsonConvert.DeserializeObject(text3) as JObject;
				Control form = (Control)this.eyu.GOORILdwHvl;
				// BeginInvoke needs a live window handle, so the work is dropped rather than
				// queued on a closed form.
				if (!form.IsHandleCreated || form.IsDisposed)
				{
					return;
				}
				if (jobject2 == null)
				{
					form.BeginInvoke(new Action(this.eyu.we9RIP4G4RZ));
					return;
				}
				if (Convert.ToBoolean(jobject2[(string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(27432)]))
				{
					form.BeginInvoke(new Action(this.eyu.jJmRIpiADJZ));
					return;
				}
				uploadResult.file = (string)CheckData.Check_String(jobject2[(string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(27486)]);
				uploadResult.name = (string)CheckData.Check_String(jobject2[(string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(27450)]);
				// A type matching neither value leaves the result unused and invokes nothing.
				if (this.type == (string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(102346))
				{
					form.BeginInvoke(new Action(uploadResult.ExecuteFirstScript));
					return;
				}
				if (this.type == (string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(51872))
				{
					form.BeginInvoke(new Action(uploadResult.ExecuteSecondScript));
				}
			}
		}

		private sealed partial class apd
		{
			public string file;

			public string name;

			public ReplyRuleJsBridge.apc owner;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public apd()
			{
				mOPMAD0zJJLmDuXjIAef(this);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void ExecuteFirstScript()
			{
				CfxBrowser browser = ((WinFormium)this.owner.eyu.GOORILdwHvl).Chromium.Browser;
				browser.GetFrame((string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(19118)).ExecuteJavaScript(string.Concat(new string[]
				{
					(string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(419684),
					EscapeScriptStringContent(this.file),
					(string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(9576),
					EscapeScriptStringContent(this.name),
					(string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(8428)
				}));
			}

			/// <summary>
			/// Escaping "a\"b" yields the quoted literal "a\\\"b", and trimming the two outer
			/// quotes leaves content that fits inside a double-quoted script string; null becomes
			/// empty.
			/// </summary>
			private static string EscapeScriptStringContent(string value)
			{
				string quoted = JsonConvert.ToString(value ?? string.Empty, '"', StringEscapeHandling.EscapeHtml);
				return quoted.Substring(1, quoted.Length - 2);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void ExecuteSecondScript()
			{
				CfxBrowser browser = ((WinFormium)this.owner.eyu.GOORILdwHvl).Chromium.Browser;
				browser.GetFrame((string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(19118)).ExecuteJavaScript(string.Concat(new string[]
				{
					(string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(419752),
					EscapeScriptStringContent(this.file),
					(string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(9576),
					EscapeScriptStringContent(this.name),
					(string)zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(8428)
				}));
			}
		}
	}
}
