/*
 * Static forwarding helpers for the JavaScript operator-group object: each casts its object-typed
 * arguments to their real types and passes them on, covering string joining, running script in a
 * Chromium frame or browser, and fetching an object from a static call. They hold no state and
 * need no call order.
 */
using System.Linq;
using System.Windows.Forms;
using System.Web;
using LN8K0GDVoautjanoaK;

namespace WCClient.Code.JSObjects
{
    public partial class JsOperatorGroupObject : Chromium.WebBrowser.JSObject
    {
        private sealed partial class CallHelper
        {
            /// <summary>
            /// A non-string argument throws InvalidCastException, while null parts become empty, so
            /// ("a", null, "c") gives "ac".
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ConcatThree(object first, object second, object third)
            {
                return string.Concat((string)first, (string)second, (string)third);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void ExecuteFrameJavaScript(object frame, object script)
            {
                ((Chromium.CfxFrame)frame).ExecuteJavaScript((string)script);
            }

            /// <summary>
            /// The result comes back typed as object, so callers must cast it themselves.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSharedService()
            {
                return ut9Du2WVWKguLglrjN.MQJ6C9iUfv();
            }

            /// <summary>
            /// Unlike the frame variant, this passes the browser's boolean result back to the
            /// caller.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool ExecuteBrowserJavascript(object browser, object script)
            {
                return ((Chromium.WebBrowser.BrowserCore)browser).ExecuteJavascript((string)script);
            }
        }
    }
}
