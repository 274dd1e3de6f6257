/*
 * Handles calls that page script makes into this browser-hosted JavaScript object, one handler per
 * call, each reading its input from the first argument. Most handlers parse that argument as a
 * JSON object and drop the call when it is not an object or its UserName is empty. They then store
 * the object and this instance in a small holder and start one of the holder's methods
 * asynchronously, so the page is not blocked. OnSelectGroupLabel and OnExportToExcel first show a
 * modal dialog and go on only when the user confirms. Every handler except OnStopRunning wraps its
 * work in a try block that logs exceptions instead of letting them reach the browser.
 */
using System;
using System.Windows.Forms;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Shared stop flag: OnStopRunning clears it, and no handler in this file sets it to true.
        /// </summary>
        private bool running;

		/// <summary>
		/// Validates the page's request and hands it to the holder's gbu on an asynchronous call.
		/// The handler returns as soon as the work is queued, so the page gets no result from it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnUpdateMedia(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Calls with no arguments are ignored silently, and only the first argument is
                // read.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JsWeChatMediaObject.bct d;
                    // Each call gets its own holder carrying this instance and the parsed data, so
                    // concurrent calls do not share a data object.
                    d = new JsWeChatMediaObject.bct();
                    d.gbt = this;
                    // The argument's string form must be a JSON object. A JSON null literal yields
                    // null, which is handled below, while malformed text or a JSON array throws
                    // and lands in the catch.
                    d.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (d.data == null)
                    {
                        return;
                    }
                    // Requests whose UserName reads as empty are dropped before any work is
                    // queued.
                    bool emptyUserName = Utils.EmptyString(Utils.ToString(d.data["UserName"]));
                    if (emptyUserName)
                    {
                        return;
                    }
                    // BeginInvoke runs gbu asynchronously. Exceptions thrown inside gbu are not
                    // caught by the catch below, which covers only parsing and validation.
                    new Action(d.gbu).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                LogHelper.Error("代码执行错误[Extension.LoadData]\r\n" + exp.ToString());
            }
        }

		/// <summary>
		/// Uses the same parsing and UserName check as OnUpdateMedia, then runs the holder's gbw
		/// asynchronously with the parsed data.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnTopArticle(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JsWeChatMediaObject.bcu d;
                    d = new JsWeChatMediaObject.bcu();
                    d.gbv = this;
                    d.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (d.data == null)
                    {
                        return;
                    }
                    bool emptyUserName = Utils.EmptyString(Utils.ToString(d.data["UserName"]));
                    if (emptyUserName)
                    {
                        return;
                    }
                    new Action(d.gbw).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                LogHelper.Error("代码执行错误[Extension.LoadData]\r\n" + exp.ToString());
            }
        }

		/// <summary>
		/// Unlike most other handlers, this one does not require a non-empty UserName; the name,
		/// possibly empty, is passed straight to the frmMassLabel dialog.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnSelectGroupLabel(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JsWeChatMediaObject.bcw d;
                    d = new JsWeChatMediaObject.bcw();
                    d.gbz = this;
                    Newtonsoft.Json.Linq.JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // The form is stored on the holder, so it stays reachable from gca, which runs
                    // only after the dialog has closed.
                    d.frm = new frmMassLabel();
                    d.frm.UserName = Utils.ToString(data["UserName"]);
                    // ShowDialog blocks this handler until the user closes the form. Any result
                    // other than OK, such as Cancel or closing the window, ends the call with no
                    // further work.
                    if (d.frm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    // Invoke needs a created, undisposed handle, so if the control is not ready
                    // the confirmed selection is dropped without logging. Invoke is synchronous,
                    // so this handler waits while gca runs on the control's thread.
                    if (t91mn9Y1bgq.IsHandleCreated && !t91mn9Y1bgq.IsDisposed)
                    {
                        t91mn9Y1bgq.Invoke(new Action(d.gca));
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception exp)
            {
                LogHelper.Error("代码执行错误[Signature.GetSelectGroupLabel]\r\n" + exp.ToString());
            }
        }

		/// <summary>
		/// Takes no arguments and only clears the flag. It neither waits for nor cancels work that
		/// another handler has already queued.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnStopRunning(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            this.running = false;
        }

		/// <summary>
		/// Asks the user for a target file before any export work starts. It then records paging
		/// values and the file name on the holder and runs gcc asynchronously.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnExportToExcel(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JsWeChatMediaObject.bcx d;
                    d = new JsWeChatMediaObject.bcx();
                    d.gcb = this;
                    d.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (d.data == null)
                    {
                        return;
                    }
                    bool emptyUserName = Utils.EmptyString(Utils.ToString(d.data["UserName"]));
                    if (emptyUserName)
                    {
                        return;
                    }
                    System.Windows.Forms.SaveFileDialog saveFileDialog;
                    saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                    saveFileDialog.InitialDirectory = FileStructure.GetWorkingDirectory();
                    saveFileDialog.Filter = TextResource.gch;
                    // Cancelling the save dialog ends the call before any paging values are read
                    // or the status label is changed.
                    if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    d.number = JsonValueHelper.ToInt(d.data["number"]);
                    d.pagesize = JsonValueHelper.ToInt(d.data["pagesize"]);
                    // currentPage is used only to derive the page count and is not stored on the
                    // holder.
                    int currentPage = JsonValueHelper.ToInt(d.data["currentPage"]);
                    // The page count rounds up: currentPage 45 with pagesize 20 gives 45 / 20 =
                    // 2.25, so totalpage is 3.
                    d.totalpage = (int)Math.Ceiling((double)currentPage / (double)d.pagesize);
                    // Looks up a sibling control named lblTip through the parent's control
                    // collection. If no such control exists, the lookup returns null and the
                    // property access throws; the catch logs it and the export never starts. The
                    // label text, formatted from TextResource.fgz with 1 and totalpage, is set
                    // before gcc runs.
                    t91mn9Y1bgq.Parent.Controls["lblTip"].Text = "成功导出" + String.Format(TextResource.fgz, 1, d.totalpage) + "个excel表格";
                    d.filename = (string)saveFileDialog.FileName;
                    // Runs gcc asynchronously with number, pagesize, totalpage and filename
                    // already set, so those fields must be assigned before this line. Exceptions
                    // thrown inside gcc fall outside this try.
                    new Action(d.gcc).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                LogHelper.Error("代码执行错误[Signature.InputNameList_ExportToExcel]\t\r\n" + exp.ToString());
            }
        }

		/// <summary>
		/// Resolves the page-supplied path through Utils.GetFullPath and passes it to
		/// FileOpen.OpenAndSelectFile. An empty resolved path is skipped without logging.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnOpenFile(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string path = (string)Utils.GetFullPath(e.Arguments[0].ToString());
                    bool hasPath = !Utils.EmptyString(path);
                    if (hasPath)
                    {
                        FileOpen.OpenAndSelectFile(path);
                    }
                }
            }
            catch (Exception exp)
            {
                LogHelper.Error("代码执行错误[Signature.translatePath]\r\n" + exp.ToString());
            }
        }

		/// <summary>
		/// Uses the same parsing and UserName check as OnTopArticle, but queues the holder's gce
		/// instead.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnCancelTopArticle(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JsWeChatMediaObject.bcy d;
                    d = new JsWeChatMediaObject.bcy();
                    d.gcd = this;
                    d.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (d.data == null)
                    {
                        return;
                    }
                    bool emptyUserName = Utils.EmptyString(Utils.ToString(d.data["UserName"]));
                    if (emptyUserName)
                    {
                        return;
                    }
                    new Action(d.gce).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                LogHelper.Error("代码执行错误[Extension.LoadData]\r\n" + exp.ToString());
            }
        }

		/// <summary>
		/// Uses the same parsing and UserName check as the other card and article handlers, then
		/// queues gci with the parsed data.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnSendSidebarCard(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JsWeChatMediaObject.bda d;
                    d = new JsWeChatMediaObject.bda();
                    d.gch = this;
                    d.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (d.data == null)
                    {
                        return;
                    }
                    bool emptyUserName = Utils.EmptyString(Utils.ToString(d.data["UserName"]));
                    if (emptyUserName)
                    {
                        return;
                    }
                    new Action(d.gci).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                LogHelper.Error("代码执行错误[Extension.LoadData]\r\n" + exp.ToString());
            }
        }

		/// <summary>
		/// Uses the same parsing and UserName check, then queues gcm on its own holder instance.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnUpdatePasswordCard(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JsWeChatMediaObject.bdc d;
                    d = new JsWeChatMediaObject.bdc();
                    d.gcl = this;
                    d.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (d.data == null)
                    {
                        return;
                    }
                    bool emptyUserName = Utils.EmptyString(Utils.ToString(d.data["UserName"]));
                    if (emptyUserName)
                    {
                        return;
                    }
                    new Action(d.gcm).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                LogHelper.Error("代码执行错误[Extension.LoadData]\r\n" + exp.ToString());
            }
        }

		/// <summary>
		/// Uses the same parsing and UserName check, then queues gcr. Like its siblings, it sets no
		/// return value for the page, so script cannot learn from this call whether the queued work
		/// succeeded.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnUpdateSummary(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JsWeChatMediaObject.bdf d;
                    d = new JsWeChatMediaObject.bdf();
                    d.gcq = this;
                    d.data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (d.data == null)
                    {
                        return;
                    }
                    bool emptyUserName = Utils.EmptyString(Utils.ToString(d.data["UserName"]));
                    if (emptyUserName)
                    {
                        return;
                    }
                    new Action(d.gcr).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                LogHelper.Error("代码执行错误[Extension.LoadData]\r\n" + exp.ToString());
            }
        }


    }
}
