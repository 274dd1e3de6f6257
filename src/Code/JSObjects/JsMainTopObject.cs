/*
 * Exposes a JavaScript object to pages in the embedded Chromium browser, so script calls can open
 * views of the main form. The constructor registers ten named functions, one handler each. Every
 * handler ignores the script's arguments, sets no return value and calls the matching frmMain
 * method.
 */
using Chromium.WebBrowser;
using WCClient.Forms;
using Chromium.Event;
using Chromium.Remote.Event;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace WCClient.Code.JSObjects
{
    public class JsMainTopObject : JSObject
    {
        /// <summary>
        /// Set only by the constructor; every handler forwards its call to this form.
        /// </summary>
        private frmMain mainForm;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal JsMainTopObject(frmMain frm)
        {
            mainForm = frm;
            // The string passed to AddFunction is the name page script uses to call the function,
            // and its Execute handler runs on each call. Renaming a string here breaks any script
            // that still uses the old name.
            AddFunction("ShowDevTools").Execute += OnShowDevTools;
            AddFunction("ShowSetting").Execute += OnShowSetting;
            AddFunction("ShowHistory").Execute += OnShowHistory;
            AddFunction("ShowReport").Execute += OnShowReport;
            AddFunction("ShowCRM").Execute += OnShowCRM;
            AddFunction("ShowHelp").Execute += OnShowHelp;
            AddFunction("ShowLeaveMessage").Execute += OnShowLeaveMessage;
            AddFunction("ShowWorkOrder").Execute += OnShowWorkOrder;
            AddFunction("ShowCloudTask").Execute += OnShowCloudTask;
            AddFunction("ShowInteractive").Execute += OnShowInteractive;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowInteractive(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            mainForm.ShowInteractive();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowCloudTask(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            mainForm.ShowCloudTask();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowWorkOrder(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Always passes a fixed 0, whatever arguments the script gave in e.
            mainForm.ShowWorkOrder(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowLeaveMessage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            mainForm.ShowLeaveMessage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowHelp(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            mainForm.ShowHelp();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowCRM(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            mainForm.ShowCRM();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowReport(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            mainForm.ShowReport();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowHistory(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            mainForm.ShowHistory();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowSetting(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            mainForm.ShowSetting();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowDevTools(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Always passes null, whatever arguments the script gave in e.
            mainForm.ShowDevTools(null);
        }
    }
}
