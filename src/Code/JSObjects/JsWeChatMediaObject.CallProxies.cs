/*
 * Thin static wrappers that cast loosely typed object arguments to concrete types and forward them
 * to Chromium, WinForms dialogs and forms, web requests, streams, files, GDI+ images and string
 * helpers. A group of parameterless instance methods builds script text from string-table entries
 * and ScriptText bodies and runs it in the host form's browser. Every cast happens inside the
 * wrapper, so an argument of the wrong runtime type throws InvalidCastException there rather than
 * inside the forwarded API.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Forms;
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using StringTable = ResourceLookup.StringTable;

namespace WCClient.Code.JSObjects
{
	public partial class JsWeChatMediaObject : JSObject
	{
		private void CallPageScript1()
		{
			// The script is a string-table prefix, a ScriptText body and a string-table suffix
			// joined by Concat3. A non-string table entry throws at that cast. The bool returned
			// by ExecuteScript is not read.
			ExecuteScript(GetChromium(hostForm), Concat3(GetText(43056), GetScriptText4(), GetText(8526)));
		}
		private void CallPageScript2()
		{
			// Builds and runs the same script text as CallPageScript1.
			ExecuteScript(GetChromium(hostForm), Concat3(GetText(43056), GetScriptText4(), GetText(8526)));
		}
		private void CallPageAndFrameScript()
		{
			// The page script runs first and uses a different prefix and body from the other
			// CallPage methods.
			ExecuteScript(GetChromium(hostForm), Concat3(GetText(119420), GetScriptText9(), GetText(8526)));
			// A named frame is then looked up through the browser, and a separate string-table
			// script runs inside it. If the lookup yields null, the call in ExecuteFrameScript
			// throws NullReferenceException.
			ExecuteFrameScript(GetFrame(GetBrowser(GetChromium(hostForm)), GetText(19246)), GetText(140710));
		}
		private void CallPageScript3()
		{
			ExecuteScript(GetChromium(hostForm), Concat3(GetText(43056), GetScriptText4(), GetText(8526)));
		}
		private void CallPageScript4()
		{
			ExecuteScript(GetChromium(hostForm), Concat3(GetText(43056), GetScriptText4(), GetText(8526)));
		}
		private void CallPageScript5()
		{
			ExecuteScript(GetChromium(hostForm), Concat3(GetText(43056), GetScriptText4(), GetText(8526)));
		}
		private void CallPageScript6()
		{
			ExecuteScript(GetChromium(hostForm), Concat3(GetText(43056), GetScriptText4(), GetText(8526)));
		}
		internal static void InitializeRuntime()
		{
			RuntimeGuard.Initialize();
		}
		internal static object GetText(int a)
		{
			return StringTable.Get(a);
		}
		internal static object AddFunction(object a, object b)
		{
			// Registers a named function on a JSObject and returns it untyped. AttachExecute then
			// subscribes the handler that runs when page script calls it.
			return ((JSObject)a).AddFunction((string)b);
		}
		internal static void AttachExecute(object a, object b)
		{
			((JSFunction)a).Execute += (CfrV8HandlerExecuteEventHandler)b;
		}
		internal static bool ReturnTrue()
		{
			return true;
		}
		internal static bool ReturnFalse()
		{
			return false;
		}
		internal static object GetArguments(object a)
		{
			return ((CfrV8HandlerExecuteEventArgs)a).Arguments;
		}
		internal static object GetJsonValue(object a, object b)
		{
			// The Newtonsoft indexer returns null for a missing key. Casting a non-JObject token
			// such as a JArray throws.
			return ((JObject)a)[(string)b];
		}
		internal static object ToCheckedString(object a)
		{
			return CheckData.Check_String(a);
		}
		internal static bool IsNullOrEmpty(object a)
		{
			// A null argument casts cleanly and yields true. A non-string argument throws.
			return string.IsNullOrEmpty((string)a);
		}
		internal static object BeginInvokeAction(object a, object b, object c)
		{
			return ((Action)a).BeginInvoke((AsyncCallback)b, c);
		}
		internal static object Concat2(object a, object b)
		{
			// string.Concat treats null as empty, so Concat2("ab", null) gives "ab".
			return string.Concat((string)a, (string)b);
		}
		internal static void WriteLog(object a)
		{
			LogHelper.Log((string)a);
		}
		internal static int ToCheckedInt(object a)
		{
			return CheckData.Check_Int(a);
		}
		internal static object UrlDecode(object a)
		{
			// Plus signs decode to spaces, so "a+b%21" becomes "a b!".
			return HttpUtility.UrlDecode((string)a);
		}
		internal static object GetLocalText1()
		{
			return LocalText.Text01();
		}
		/// <summary>
		/// Filter uses "label|pattern" pairs, such as "PNG|*.png|JPEG|*.jpg". A malformed string
		/// throws ArgumentException.
		/// </summary>
		internal static void SetDialogFilter(object a, object b)
		{
			((FileDialog)a).Filter = (string)b;
		}
		/// <summary>
		/// FilterIndex is one-based. With the filter above, 2 selects the JPEG entry.
		/// </summary>
		internal static void SetDialogFilterIndex(object a, int b)
		{
			((FileDialog)a).FilterIndex = b;
		}
		internal static void SetDialogRestoreDirectory(object a, bool b)
		{
			((FileDialog)a).RestoreDirectory = b;
		}
		internal static object GetLocalText2()
		{
			return LocalText.Text02();
		}
		internal static void SetDialogTitle(object a, object b)
		{
			((FileDialog)a).Title = (string)b;
		}
		internal static void SetDialogFileName(object a, object b)
		{
			((FileDialog)a).FileName = (string)b;
		}
		internal static DialogResult ShowCommonDialog(object a)
		{
			// Blocks until the dialog closes and reports OK or Cancel through the DialogResult.
			return ((CommonDialog)a).ShowDialog();
		}
		internal static object GetDialogFileName(object a)
		{
			return ((FileDialog)a).FileName;
		}
		internal static int GetDialogFilterIndex(object a)
		{
			// Reads back the one-based index of the filter the user ended on. For example, 1 pairs
			// with GetPngFormat and 2 with GetJpegFormat for the filter above.
			return ((FileDialog)a).FilterIndex;
		}
		internal static object CreateWebRequest(object a)
		{
			// The request type is chosen by URI scheme. An unknown scheme throws
			// NotSupportedException and a malformed URI throws UriFormatException.
			return WebRequest.Create((string)a);
		}
		internal static object GetWebResponse(object a)
		{
			// Blocks until the server answers. Error status codes surface as WebException.
			return ((WebRequest)a).GetResponse();
		}
		internal static object GetResponseStream(object a)
		{
			return ((WebResponse)a).GetResponseStream();
		}
		internal static object ImageFromStream(object a)
		{
			// GDI+ requires the source stream to stay open for as long as the returned Image is
			// used.
			return Image.FromStream((Stream)a);
		}
		internal static object GraphicsFromImage(object a)
		{
			return Graphics.FromImage((Image)a);
		}
		/// <summary>
		/// Draws the image scaled into the rectangle x = c, y = d, width = e, height = f.
		/// </summary>
		internal static void DrawImage(object a, object b, int c, int d, int e, int f)
		{
			((Graphics)a).DrawImage((Image)b, c, d, e, f);
		}
		internal static object GetPngFormat()
		{
			return ImageFormat.Png;
		}
		internal static object GetJpegFormat()
		{
			return ImageFormat.Jpeg;
		}
		/// <summary>
		/// Saves to the given path in the given format, overwriting an existing file.
		/// </summary>
		internal static void SaveImage(object a, object b, object c)
		{
			((Image)a).Save((string)b, (ImageFormat)c);
		}
		internal static void DisposeImage(object a)
		{
			((Image)a).Dispose();
		}
		internal static void DisposeGraphics(object a)
		{
			((Graphics)a).Dispose();
		}
		/// <summary>
		/// Control.BeginInvoke throws InvalidOperationException when no handle exists.
		/// IsHandleCreated and IsDisposed let callers check before calling BeginInvokeControl.
		/// </summary>
		internal static bool IsHandleCreated(object a)
		{
			return ((Control)a).IsHandleCreated;
		}
		internal static bool IsDisposed(object a)
		{
			return ((Control)a).IsDisposed;
		}
		internal static object BeginInvokeControl(object a, object b)
		{
			return ((Control)a).BeginInvoke((Delegate)b);
		}
		/// <summary>
		/// Returns the WinFormium's Chromium, which ExecuteScript and GetBrowser then cast to
		/// BrowserCore.
		/// </summary>
		internal static object GetChromium(object a)
		{
			return ((WinFormium)a).Chromium;
		}
		internal static object GetBrowser(object a)
		{
			return ((BrowserCore)a).Browser;
		}
		internal static object GetFrame(object a, object b)
		{
			return ((CfxBrowser)a).GetFrame((string)b);
		}
		internal static void ExecuteFrameScript(object a, object b)
		{
			((CfxFrame)a).ExecuteJavaScript((string)b);
		}
		internal static object GetLocalText3()
		{
			return LocalText.Text03();
		}
		/// <summary>
		/// Read may return fewer than d bytes and returns 0 at end of stream. A copy loop must keep
		/// reading until it gets 0, then write exactly the count returned each time.
		/// </summary>
		internal static int ReadStream(object a, object b, int c, int d)
		{
			return ((Stream)a).Read((byte[])b, c, d);
		}
		/// <summary>
		/// File.OpenWrite does not truncate. Writing 10 bytes over a 100-byte file leaves its
		/// length at 100.
		/// </summary>
		internal static object OpenWriteFile(object a)
		{
			return System.IO.File.OpenWrite((string)a);
		}
		internal static void WriteStream(object a, object b, int c, int d)
		{
			((Stream)a).Write((byte[])b, c, d);
		}
		internal static void CloseStream(object a)
		{
			((Stream)a).Close();
		}
		/// <summary>
		/// Throws FileNotFoundException if the file does not exist.
		/// </summary>
		internal static long GetFileLength(object a)
		{
			return ((FileInfo)a).Length;
		}
		internal static object GetLocalText4()
		{
			return LocalText.Text04();
		}
		internal static object Concat3(object a, object b, object c)
		{
			return string.Concat((string)a, (string)b, (string)c);
		}
		internal static bool ExecuteScript(object a, object b)
		{
			return ((BrowserCore)a).ExecuteJavascript((string)b);
		}
		internal static object GetUtf8()
		{
			return Encoding.UTF8;
		}
		/// <summary>
		/// Combined with GetUtf8 and ToBase64, "hi" becomes bytes 0x68 0x69 and then "aGk=".
		/// </summary>
		internal static object GetBytes(object a, object b)
		{
			return ((Encoding)a).GetBytes((string)b);
		}
		internal static object ToBase64(object a)
		{
			return Convert.ToBase64String((byte[])a);
		}
		/// <summary>
		/// Returns the chosen file's name without its directory.
		/// </summary>
		internal static object GetSafeFileName(object a)
		{
			return ((OpenFileDialog)a).SafeFileName;
		}
		/// <summary>
		/// Null array elements are treated as empty.
		/// </summary>
		internal static object ConcatAll(object a)
		{
			return string.Concat((string[])a);
		}
		/// <summary>
		/// The AppID must be set before ShowFormDialog opens the form. The same holds for the other
		/// form setters below.
		/// </summary>
		internal static void SetMassLabelAppId(object a, object b)
		{
			((frmMassLabel)a).AppID = (string)b;
		}
		internal static DialogResult ShowFormDialog(object a)
		{
			return ((Form)a).ShowDialog();
		}
		internal static object GetLocalText5()
		{
			return LocalText.Text05();
		}
		/// <summary>
		/// Rounds toward positive infinity, so 2.1 gives 3 and -2.1 gives -2.
		/// </summary>
		internal static double Ceiling(double a)
		{
			return System.Math.Ceiling(a);
		}
		internal static object GetLinkText()
		{
			return LinkText.Text01();
		}
		/// <summary>
		/// For example, "{0}/{1}" with 3 and 4 gives "3/4". A placeholder {2} would throw
		/// FormatException.
		/// </summary>
		internal static object Format2(object a, object b, object c)
		{
			return string.Format((string)a, b, c);
		}
		internal static void OpenBrowser(object a)
		{
			CheckData.OpenBrowser((string)a);
		}
		internal static void SetTemplateAppId(object a, object b)
		{
			((frmMPTemplate)a).AppID = (string)b;
		}
		internal static object GetScriptText1()
		{
			return ScriptText.Text01();
		}
		internal static object GetScriptText2()
		{
			return ScriptText.Text02();
		}
		internal static void SetPosterAppId(object a, object b)
		{
			((frmMPPoster)a).AppID = (string)b;
		}
		internal static void SetSessionAppId(object a, object b)
		{
			((frmSessionItem)a).AppID = (string)b;
		}
		internal static void SetSessionAppType(object a, int value)
		{
			((frmSessionItem)a).AppType = value;
		}
		internal static void SetSessionOpenIdList(object a, object b)
		{
			((frmSessionItem)a).OpenId_List = (string)b;
		}
		internal static void SetSessionOpenNameList(object a, object b)
		{
			((frmSessionItem)a).OpenName_List = (string)b;
		}
		internal static void SetSessionNewSubscribe(object a, object b)
		{
			((frmSessionItem)a).New_Subscribe = (string)b;
		}
		internal static object Concat4(object a, object b, object c, object d)
		{
			return string.Concat((string)a, (string)b, (string)c, (string)d);
		}
		internal static object GetScriptText3()
		{
			return ScriptText.Text03();
		}
		internal static void SetShareMaterialAppId(object a, object b)
		{
			((frmMPShareMaterial)a).AppID = (string)b;
		}
		internal static void SetShareMaterialMediaType(object a, int value)
		{
			((frmMPShareMaterial)a).Media_type = value;
		}
		internal static void SetShareMaterialReplyType(object a, int value)
		{
			((frmMPShareMaterial)a).Replytype = value;
		}
		/// <summary>
		/// Ordinal, case-sensitive comparison. Two nulls compare equal.
		/// </summary>
		internal static bool StringEquals(object a, object b)
		{
			return (string)a == (string)b;
		}
		internal static object GetScriptText4()
		{
			return ScriptText.Text04();
		}
		internal static object GetLocalText6()
		{
			return LocalText.Text06();
		}
		internal static object GetLocalText7()
		{
			return LocalText.Text07();
		}
		internal static object ImageToBase64(object a)
		{
			return CImageLibrary.ToBase64((string)a);
		}
		internal static object GetScriptText5()
		{
			return ScriptText.Text05();
		}
		internal static object GetScriptText6()
		{
			return ScriptText.Text06();
		}
		internal static object GetScriptText7()
		{
			return ScriptText.Text07();
		}
		internal static object GetScriptText8()
		{
			return ScriptText.Text08();
		}
		internal static object GetScriptText9()
		{
			return ScriptText.Text09();
		}
		internal static object GetScriptText10()
		{
			return ScriptText.Text10();
		}
		internal static object GetScriptText11()
		{
			return ScriptText.Text11();
		}
		/// <summary>
		/// A template referencing {1} or higher throws FormatException, since only one argument is
		/// supplied.
		/// </summary>
		internal static object Format1(object a, object b)
		{
			return string.Format((string)a, b);
		}
		internal static object GetScriptText12()
		{
			return ScriptText.Text12();
		}
		internal static object GetScriptText13()
		{
			return ScriptText.Text13();
		}
		internal static object GetScriptText14()
		{
			return ScriptText.Text14();
		}
		internal static object GetScriptText15()
		{
			return ScriptText.Text15();
		}
		internal static object GetScriptText16()
		{
			return ScriptText.Text16();
		}
	}
}
