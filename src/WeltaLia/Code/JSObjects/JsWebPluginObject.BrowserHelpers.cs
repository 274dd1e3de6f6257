/*
 * Wraps single calls to the Chromium host, Newtonsoft JSON and string APIs behind static helpers
 * that take and return object, casting each argument to its concrete type first. A typical chain
 * is GetChromium on a WinFormium form, GetBrowser on the resulting core, GetFrame by name, then
 * ExecuteInFrame with a script, while ExecuteInBrowser runs script on the core directly. The
 * helpers keep no state of their own.
 */
namespace WeltaLia.Code.JSObjects
{
    #region 

    using System.Linq;
    using System.Text; 
    using Chromium; 
    using System.Data;
    using System.Data.Common;
    using System.Data.SQLite;  
    using System.Net.NetworkInformation;
    using NPOI.XSSF.UserModel; 
    using Newtonsoft.Json.Linq;
    using System.Windows.Forms;
    using Chromium.WebBrowser; 
    using Chromium.Remote.Event;
    using System.Web;
    using ICSharpCode.SharpZipLib.Zip;
    using System.Security.Cryptography;
    using ICSharpCode.SharpZipLib.Checksum;
    using Chromium.Remote;
    using System.Linq.Expressions;
    using StringTable = ResourceLookup.StringTable;

    #endregion
    public partial class JsWebPluginObject : Chromium.WebBrowser.JSObject
    {
        private sealed partial class BrowserHelpers
        {
            /// <summary>
            /// NoInlining keeps each helper as its own call frame rather than letting the JIT fold
            /// it into the caller.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsReady()
            {
                return false;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetChromium(object form)
            {
                // Throws InvalidCastException when form is not a WinFormium; a null form yields a
                // NullReferenceException on the property read.
                return ((global::Net.HtmlUI.WinFormium)form).Chromium;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetBrowser(object browserCore)
            {
                // The argument is expected to be the value returned by GetChromium.
                return ((Chromium.WebBrowser.BrowserCore)browserCore).Browser;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetString(int id)
            {
                return StringTable.GetString(id);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetFrame(object browser, object name)
            {
                // A null name stays null through the string cast and is passed on as is.
                return ((Chromium.CfxBrowser)browser).GetFrame((string)name);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetJsonValue(object json, object key)
            {
                // The JObject indexer returns null for a missing key instead of throwing.
                return ((Newtonsoft.Json.Linq.JObject)json)[(string)key];
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object Concat(object first, object second, object third)
            {
                // string.Concat treats null parts as empty, so Concat("a", null, "c") gives "ac".
                return string.Concat((string)first, (string)second, (string)third);
            }

            /// <summary>
            /// The frame must be a CfxFrame, such as one returned by GetFrame.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void ExecuteInFrame(object frame, object script)
            {
                ((Chromium.CfxFrame)frame).ExecuteJavaScript((string)script);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetRuntimeState()
            {
                return RuntimeContext.Current.GetState();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool ExecuteInBrowser(object browserCore, object script)
            {
                // Passes on the boolean result of ExecuteJavascript unchanged.
                return ((Chromium.WebBrowser.BrowserCore)browserCore).ExecuteJavascript((string)script);
            }
        }
    }
}
