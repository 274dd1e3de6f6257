/*
 * Sends data from the preview object into the embedded Chromium page, and some methods then call a
 * named method on a host object in that page. Each ExecuteScript call gets the browser from host
 * and wraps one payload in a script: a prefix string, the payload, then string 8526 as the suffix.
 * Current-item, result and joined-text payloads use prefix 43056; selected-items, index,
 * media-info and voice payloads use prefix 119420. The notifying methods then get the page's
 * script window again, fetch the object stored under key 19246 and call a method named by a
 * per-method string key.
 */
using Chromium.WebBrowser;
using System.Runtime.CompilerServices;
using static ResourceLookup.StringTable;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 微聊图片预览
    /// </summary>
    public partial class JsWeChatMediaObject : JSObject
    {
        #region Commands

        /// <summary>
        /// NoInlining stops the JIT from inlining this method, so it always runs as its own call
        /// frame; every method here carries it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem1()
        {
            // C# evaluates arguments left to right, so the browser is resolved first, then prefix
            // 43056, then the current-item JSON, then suffix 8526, all before the script runs.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendSelectedItemsAndNotify1()
        {
            // Same prefix, payload and suffix order as the current-item methods, but with prefix
            // 119420 around the selected-items JSON.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(119420), GetSelectedItemsJson(), GetString(8526)));
            // This starts only after ExecuteScript returns, and it does not run if that call
            // throws. The browser is resolved a second time here instead of being kept from the
            // line above. The host object under key 19246 receives the method named by 182448.
            InvokeHostMethod(GetHostObject(GetScriptWindow(GetBrowser(host)), GetString(19246)), GetString(182448));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem2()
        {
            // Same as SendCurrentItem1. These copies share no helper, so a change to the prefix or
            // suffix must be repeated in each SendCurrentItem method.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendSelectedItems1()
        {
            // The script step of SendSelectedItemsAndNotify1 on its own; no host method is called
            // afterwards.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(119420), GetSelectedItemsJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem3()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendResult1()
        {
            // The result JSON uses the same 43056 prefix as the current item, so the page gets
            // both through the same wrapper.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetResultJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendJoinedText1()
        {
            // The payload is JoinText's output, not a JSON helper's. GetBaseText runs before
            // string 10058 is fetched, and both are combined before the 43056 wrapper is applied.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), JoinText(GetBaseText(), GetString(10058)), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem4()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyHost1()
        {
            // Calls the host method named by 182492 without sending any script first.
            InvokeHostMethod(GetHostObject(GetScriptWindow(GetBrowser(host)), GetString(19246)), GetString(182492));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem5()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem6()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendIndexAndNotify1()
        {
            // The index JSON goes in with prefix 119420, like the selected items.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(119420), GetIndexJson(), GetString(8526)));
            // Runs after the index script call returns and uses method key 182540 on the same
            // 19246 host object.
            InvokeHostMethod(GetHostObject(GetScriptWindow(GetBrowser(host)), GetString(19246)), GetString(182540));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendIndex1()
        {
            // Same as the first step of SendIndexAndNotify1, with no notification.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(119420), GetIndexJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem7()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem8()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendSelectedItemsAndNotify2()
        {
            // Same script as SendSelectedItemsAndNotify1; only the host method key differs, 140760
            // here instead of 182448.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(119420), GetSelectedItemsJson(), GetString(8526)));
            InvokeHostMethod(GetHostObject(GetScriptWindow(GetBrowser(host)), GetString(19246)), GetString(140760));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem9()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem10()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem11()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendMediaInfo1()
        {
            // Media-info JSON uses the 119420 prefix, the same one as index and selected items.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(119420), GetMediaInfoJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem12()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendResult2()
        {
            // Same as SendResult1.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetResultJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem13()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem14()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendResult3()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetResultJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem15()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendIndex2()
        {
            // Same as SendIndex1.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(119420), GetIndexJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem16()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendMediaInfo2()
        {
            // Same as SendMediaInfo1.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(119420), GetMediaInfoJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem17()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem18()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendIndex3()
        {
            // Same as SendIndex1.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(119420), GetIndexJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem19()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem20()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendMediaInfo3()
        {
            // Same as SendMediaInfo1.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(119420), GetMediaInfoJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem21()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendIndex4()
        {
            // Same as SendIndex1.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(119420), GetIndexJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem22()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendResult4()
        {
            // Same as SendResult1.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetResultJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendJoinedText2()
        {
            // Same as SendJoinedText1: base text joined with string 10058, wrapped in 43056 and
            // 8526.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), JoinText(GetBaseText(), GetString(10058)), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem23()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem24()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendVoiceAndNotify1()
        {
            // Voice JSON uses prefix 119420.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(119420), GetVoiceJson(), GetString(8526)));
            // After the voice script call returns, calls the method named by 182592 on the 19246
            // host object.
            InvokeHostMethod(GetHostObject(GetScriptWindow(GetBrowser(host)), GetString(19246)), GetString(182592));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem25()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendResult5()
        {
            // Same as SendResult1.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetResultJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem26()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem27()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendResult6()
        {
            // Same as SendResult1.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetResultJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem28()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyHost2()
        {
            // Script-free notification like NotifyHost1, but with method key 182646.
            InvokeHostMethod(GetHostObject(GetScriptWindow(GetBrowser(host)), GetString(19246)), GetString(182646));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentItem29()
        {
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetCurrentItemJson(), GetString(8526)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendResult7()
        {
            // Same as SendResult1; prefix 43056 and suffix 8526 around the result JSON.
            ExecuteScript(GetBrowser(host), BuildScript(GetString(43056), GetResultJson(), GetString(8526)));
        }

        #endregion
    }
}
