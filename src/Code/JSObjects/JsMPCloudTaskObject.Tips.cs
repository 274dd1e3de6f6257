/*
 * Runs tip scripts in the window's embedded Chromium browser: each private Show...Tip method
 * fetches a script string from MessageResources and hands it to
 * winFormium.Chromium.ExecuteJavascript. The label and send tips each have their own getter. The
 * mass, publish, read, statistics and templates tips share GetCommonTip. The methods keep no state
 * and need the winFormium field to be non-null when called.
 */
using System.Windows.Forms;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using WCClient.Forms;
using Chromium;
using Newtonsoft.Json;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;
using ICSharpCode.SharpZipLib.Zip;
using WCClient.Code.Common;
using System.Security.Cryptography;
using Net.HtmlUI;

namespace WCClient.Code.JSObjects
{
    public partial class JsMPCloudTaskObject : JSObject
    {
			/// <summary>
			/// NoInlining keeps this method as its own frame for stack traces and reflection
			/// instead of letting the JIT fold it into callers.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void ShowLabelTip()
			{
				 // Concatenating with empty strings turns a null tip into an empty script rather
				 // than passing null.
				 winFormium.Chromium.ExecuteJavascript("" + (string)MessageResources.GetLabelTip() + "");
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void ShowMassTip()
			{
				 // This is the same script as the publish, read, statistics and templates tips, so
				 // changing GetCommonTip changes all five.
				 winFormium.Chromium.ExecuteJavascript("" + (string)MessageResources.GetCommonTip() + "");
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void ShowPublishTip()
			{
				 winFormium.Chromium.ExecuteJavascript("" + (string)MessageResources.GetCommonTip() + "");
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void ShowReadTip()
			{
				 winFormium.Chromium.ExecuteJavascript("" + (string)MessageResources.GetCommonTip() + "");
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void ShowSendTip()
			{
				 // The send tip uses the upload script rather than the common one.
				 winFormium.Chromium.ExecuteJavascript("" + (string)MessageResources.GetUploadTip() + "");
				 winFormium.Chromium.ExecuteJavascript("");
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void ShowStatisticsTip()
			{
				 winFormium.Chromium.ExecuteJavascript("" + (string)MessageResources.GetCommonTip() + "");
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void ShowTemplatesTip()
			{
				 winFormium.Chromium.ExecuteJavascript("" + (string)MessageResources.GetCommonTip() + "");
			}
	}
}
