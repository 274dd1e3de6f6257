/*
 * Handlers the embedded Chromium page calls with one JSON string argument. Each handler parses
 * that string into a per-action state object, points the object's owner back at this instance and
 * hands the work to the object's Run method. Export, query, sync, refresh, open and browse, plus
 * save, run Run on another thread through the delegate's BeginInvoke, so the page call returns
 * without waiting. The poster and template editors first show a modal form, then run Run on the
 * form's thread with Invoke. Export and save first ask for a target file, starting the dialog in
 * LastPath.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium;
using Chromium.Remote;
using WCClient.Tools;
using WCClient.Tools.Function;
using WCClient.Codes;
using WCClient.Codes.Function;
using WCClient.Properties;
using Chromium.Remote.Event;
using WCClient.Forms;
using Chromium.WebBrowser;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : Chromium.WebBrowser.JSObject
    {
        //导出媒体列表
        private void ExportMediaList(object issender, CfrV8HandlerExecuteEventArgs e)
        {
            // Exceptions thrown while parsing, reading keys or showing the dialog are caught here.
            // Exceptions thrown later inside Run on the other thread are not.
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    ExportMediaListState jo = new ExportMediaListState();
                    jo.owner = this;
                    // A string that is not valid JSON throws here and goes to the catch. The
                    // literal JSON null deserializes to null and is handled by the next check.
                    jo.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (jo.data == null)
                    {
                        return;
                    }
                    // If "params" is missing, the indexer returns null and ToString throws into
                    // the catch. An empty value returns before any dialog is shown.
                    if (string.IsNullOrEmpty(jo.data["params"].ToString()))
                    {
                        return;
                    }
                    System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                    saveFileDialog.Filter = SaveFilter;
                    // The suggested file name is LastPath joined by a backslash to a localized
                    // default name.
                    saveFileDialog.FileName = LastPath + "\\" + APPLanguageObj.GetName(6068);

                    // Cancelling the dialog ends the export without changing the page.
                    if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    jo.number = jo.data["number"].ToInt();
                    jo.pagesize = jo.data["pagesize"].ToInt();
                    int trcount = jo.data["total"].ToInt();//总记录数
                    // The page count rounds up: 45 records at a page size of 20 gives 45/20 =
                    // 2.25, so 3 pages. A total of 0 gives 0 pages.
                    jo.totalpage = (int)Math.Ceiling((double)trcount / (double)jo.pagesize);//总页数
                    // Before the background work starts, the "downMediaList" frame is told to show
                    // page 1 of totalpage through PageFormat.
                    _form.WebBrowser.Browser.GetFrame("downMediaList").ExecuteJavaScript("showPageHtmlView(" + string.Format(PageFormat, 1, jo.totalpage) + ");");
                    // The filename is set last because Run reads all its inputs from jo after this
                    // handler has returned.
                    jo.filename = saveFileDialog.FileName;
                    // The delegate is started without waiting. Its result is never collected here.
                    new System.Action(jo.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                PageTip.RegisterErrorMessage("Export media list failed: " + ex.ToString());
            }
        }
        /// <summary>
        /// Unlike the other handlers, this one does not check the argument count and has no catch.
        /// A missing argument or bad JSON throws back to the caller.
        /// </summary>
        private void SaveMedia(object issender, CfrV8HandlerExecuteEventArgs e)
        {
            SaveMediaState jo = new SaveMediaState();
            jo.owner = this;
            jo.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

            // A payload without a "byurl" key is ignored before the user is asked for a file.
            if (jo.data == null || jo.data["byurl"] == null)
            {
                return;
            }
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = SaveFilter;
            // The suggested name uses a different localized text than the export dialog.
            saveFileDialog.FileName = this.LastPath + "\\" + APPLanguageObj.GetName(176589);

            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Run starts only after a file is chosen. It reads the path from jo.filename.
                jo.filename = saveFileDialog.FileName;
                new System.Action(jo.Run).BeginInvoke(null, null);
            }
        }
        private void EditPoster(object issender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    EditPosterState jo = new EditPosterState();
                    jo.owner = this;
                    jo.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (jo.data == null)
                    {
                        return;
                    }
                    // The form is kept on the state object, so Run can read what the user chose in
                    // the dialog.
                    jo.frmmp = new WCClient.Forms.frmMPPoster();
                    // The raw "params" text goes to the form's UseOrCancel before the form is
                    // shown. A missing key throws into the catch.
                    jo.frmmp.UseOrCancel = jo.data["params"].ToString();
                    if (jo.frmmp.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    // Invoke runs Run on the form's thread and blocks until it finishes. It is
                    // skipped if the form has no window handle yet or has been disposed.
                    if (this._form.IsHandleCreated && !this._form.IsDisposed)
                    {
                        this._form.Invoke(new System.Action(jo.Run));
                    }
                }
            }
            catch (Exception ex)
            {
                // The error prefix comes from localized text rather than a fixed English string.
                PageTip.RegisterErrorMessage(APPLanguageObj.GetName(176660) + ex.ToString());
            }
        }
        private void QueryMedia(object issender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    QueryMediaState jo = new QueryMediaState();
                    jo.owner = this;
                    jo.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // Query needs a non-empty "params" value and shows no dialog. If the value is
                    // empty, the handler does nothing and reports nothing.
                    if (jo.data != null && !string.IsNullOrEmpty(jo.data["params"].ToString()))
                    {
                        new System.Action(jo.Run).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                PageTip.RegisterErrorMessage(APPLanguageObj.GetName(176727) + ex.ToString());
            }
        }
        private void EditTemplate(object issender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    EditTemplateState jo = new EditTemplateState();
                    jo.owner = this;
                    jo.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (jo.data == null)
                    {
                        return;
                    }
                    jo.frmmp = new WCClient.Forms.frmMPTemplate();
                    // This follows the same pattern as the poster editor, with the template form
                    // receiving "params" through UseOrCancel.
                    jo.frmmp.UseOrCancel = jo.data["params"].ToString();

                    if (jo.frmmp.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (this._form.IsHandleCreated && !this._form.IsDisposed)
                        {
                            // Invoke runs Run on the form's thread and waits for it, so the
                            // template edit is applied before this handler returns.
                            this._form.Invoke(new System.Action(jo.Run));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PageTip.RegisterErrorMessage("Edit template failed: " + ex.ToString());
            }
        }
        private void SyncMedia(object issender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    SyncMediaState jo = new SyncMediaState();
                    jo.owner = this;
                    jo.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // Sync uses the same gate as query: parsed data with a non-empty "params"
                    // value, then Run on another thread.
                    if (jo.data != null && !string.IsNullOrEmpty(jo.data["params"].ToString()))
                    {
                        new System.Action(jo.Run).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                PageTip.RegisterErrorMessage("Sync media failed: " + ex.ToString());
            }
        }
        private void RefreshMedia(object issender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    RefreshMediaState jo = new RefreshMediaState();
                    jo.owner = this;
                    jo.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // Refresh follows the same pattern. Any failure inside Run is not reported
                    // through PageTip by this handler.
                    if (jo.data != null && !string.IsNullOrEmpty(jo.data["params"].ToString()))
                    {
                        new System.Action(jo.Run).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                PageTip.RegisterErrorMessage("Refresh media failed: " + ex.ToString());
            }
        }
        private void OpenMedia(object issender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    OpenMediaState jo = new OpenMediaState();
                    jo.owner = this;
                    jo.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // Open starts its Run in the background only when "params" has a value.
                    if (jo.data != null && !string.IsNullOrEmpty(jo.data["params"].ToString()))
                    {
                        new System.Action(jo.Run).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                PageTip.RegisterErrorMessage("Open media failed: " + ex.ToString());
            }
        }
        private void BrowseMedia(object issender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    BrowseMediaState jo = new BrowseMediaState();
                    jo.owner = this;
                    jo.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // Browse is gated the same way. Only exceptions raised before BeginInvoke
                    // reach the catch below.
                    if (jo.data != null && !string.IsNullOrEmpty(jo.data["params"].ToString()))
                    {
                        new System.Action(jo.Run).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                PageTip.RegisterErrorMessage("Browse media failed: " + ex.ToString());
            }
        }
    }
}
