/*
 * Exposes named functions to the settings page's JavaScript through a Chromium JSObject and turns
 * each call into work in the desktop client. The constructor binds each function name to a
 * handler. When script calls one, most handlers read the first argument as a JSON object, stop
 * quietly if it is missing or null, and otherwise hand off to a static FormMain method on a
 * background delegate so the browser callback returns at once. The file-select handler instead
 * shows a modal picker on the calling thread, checks the file size, and only then starts an
 * asynchronous upload. Errors raised inside a handler are logged, not rethrown to the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Forms;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.Data;
using System.Data.SQLite;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote;
using System.Runtime.CompilerServices;
using Chromium.Remote.Event;
namespace BrowserBridge
{
    internal partial class WeChatJsBridge : JSObject
    {
        /// <summary>
        /// Owning settings form; its Chromium browser is where script is sent back to the page, as
        /// in the oversized-image path of HandleFileSelect.
        /// </summary>
        private frmSetting Host;
        private JObject cachedConfig;
        private JObject currentPayload;
        private JObject savedPayload;
        private JObject previewPayload;
        private List<ReplyRuleItem> replyRules;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeChatJsBridge(frmSetting main)
        {
            // Each AddFunction creates a function of that name on the script-side object, and its
            // Execute event fires on every call from the page, so these names are the contract the
            // page script must match.
            this.AddFunction("btnOperate").Execute += new CfrV8HandlerExecuteEventHandler(HandleOperate);             //btnOperate方法
            this.AddFunction("btnChangePath").Execute += new CfrV8HandlerExecuteEventHandler(HandleRuleQuery);          //btnChangePath方法
            this.AddFunction("btnHelp").Execute += new CfrV8HandlerExecuteEventHandler(HandleHelp);           //btnHelp
            this.AddFunction("iszhuomian").Execute += new CfrV8HandlerExecuteEventHandler(HandleDataLookup);              //iszhuomian方法
            this.AddFunction("btnShowLocation").Execute += new CfrV8HandlerExecuteEventHandler(HandleSettingsUpdate);        //btnShowLocation
            this.AddFunction("set_qwpath").Execute += new CfrV8HandlerExecuteEventHandler(HandleSetQwPath);             //set_qwpath方法
            this.AddFunction("set_logoff").Execute += new CfrV8HandlerExecuteEventHandler(HandleSetLogoff);             //set_logoff方法
            this.AddFunction("code_view").Execute += new CfrV8HandlerExecuteEventHandler(ProcessUploadRequest);              //code_view方法
            this.AddFunction("outer_chain").Execute += new CfrV8HandlerExecuteEventHandler(HandleOuterChain);            //outer_chain方法
            this.AddFunction("default_handel").Execute += new CfrV8HandlerExecuteEventHandler(HandleDefault);         //default_handel方法
            this.AddFunction("edit_auto_reply").Execute += new CfrV8HandlerExecuteEventHandler(HandleParseRequest);        //edit_auto_reply方法
            this.AddFunction("import_auto_reply").Execute += new CfrV8HandlerExecuteEventHandler(HandleImportAutoReply);      //import_auto_reply方法
            this.AddFunction("export_auto_reply").Execute += new CfrV8HandlerExecuteEventHandler(HandleExportAutoReply);      //export_auto_reply方法
            this.AddFunction("timer_handel").Execute += new CfrV8HandlerExecuteEventHandler(HandleTimer);          //timer_handel方法
            this.AddFunction("chat_handel").Execute += new CfrV8HandlerExecuteEventHandler(HandleDataRequest);           //chat_handel方法
            this.AddFunction("adshow_handel").Execute += new CfrV8HandlerExecuteEventHandler(HandleAdShow);         //adshow_handel方法
            // These four function names are read from the resource table at run time, so the page
            // has to call them by whatever those entries hold.
            this.AddFunction(GetResourceString(140654)).Execute += new CfrV8HandlerExecuteEventHandler(HandleMenuCommand);
            this.AddFunction(GetResourceString(141004)).Execute += new CfrV8HandlerExecuteEventHandler(HandleSubmitForm);
            this.AddFunction(GetResourceString(141034)).Execute += new CfrV8HandlerExecuteEventHandler(HandleFileSelect);
            this.AddFunction(GetResourceString(125694)).Execute += new CfrV8HandlerExecuteEventHandler(HandlePageCommand);
            // The host form is stored after the registrations; handlers only run when script calls
            // in, which happens after construction has finished.
            this.Host = main;
            this.replyRules = null;
            // Each new bridge starts with no cached config, no payloads and no reply rules.
            this.cachedConfig = this.currentPayload = this.savedPayload = this.previewPayload = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleParseRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Every handler uses the same guard: no argument array or an empty one means the
                // call is ignored without logging.
                if (e.Arguments != null)
                {
                    bool bIs = e.Arguments.Length > 0;
                    if (bIs)
                    {
                        // The first argument's string form must be JSON for an object; text that
                        // parses to null skips the work below, while malformed JSON or a JSON
                        // array throws and is logged by the catch.
                        JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                        bool b = data != null;
                        if (b)
                        {
                            // The parsed object is serialized back to a JSON string, so FormMain
                            // receives Newtonsoft's re-formatted copy rather than the page's exact
                            // text.
                            Action a = delegate()
                            {                    FormMain.edit_auto_reply(JsonConvert.SerializeObject(data)); };
                            // BeginInvoke with no callback queues the delegate on the thread pool
                            // and nothing waits for it, so the page call returns at once and
                            // exceptions thrown inside FormMain never reach this catch block.
                            a.BeginInvoke(null, null);
                        }
                    }
                }
            }
            catch (Exception ex) { LogError(string.Concat(GetResourceString(141088), ex.ToString())); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleDataRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null)
                {
                    bool bIs = e.Arguments.Length > 0;
                    if (bIs)
                    {
                        JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                        bool b = data != null;
                        if (b)
                        {
                            // Same hand-off as HandleParseRequest, but routed to
                            // FormMain.chat_handel.
                            Action a = delegate()
                                {                            FormMain.chat_handel(JsonConvert.SerializeObject(data)); };
                            a.BeginInvoke(null, null);
                        }
                    }
                }
            }
            catch (Exception ex) { LogError(string.Concat(GetResourceString(141156), ex.ToString())); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleFileSelect(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null)
                {
                    bool bIs = e.Arguments.Length > 0;
                    if (bIs)
                    {
                        // The state object bundles this bridge, the parsed request, the dialog and
                        // the chosen path so that UploadWeChatFile can run later on another thread
                        // with everything it needs.
                        FileSelectState state = new FileSelectState();
                        state.Bridge = this;
                        state.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                        bool d = (object)(state.data) == null;
                        if (d)
                            return;
                        // A missing "filename" key yields null, so both an absent and an empty
                        // value end the call before any dialog opens; a non-string value there
                        // makes the cast throw and is logged.
                        bool empty = string.IsNullOrEmpty((string)state.data["filename"]);
                        if (empty)
                            return;
                        state.FileDialog = new OpenFileDialog();
                        // The filter restricts the picker to .jpg or .png files, offered as two
                        // separate choices.
                        state.FileDialog.Filter = "水印图片(*.jpg)|*.jpg|水印图片(*.png)|*.png";
                        // ShowDialog is modal and runs on the thread that delivered the script
                        // call, so that handler stays blocked until the user closes the picker;
                        // Cancel simply ends the call.
                        bool b = state.FileDialog.ShowDialog() == DialogResult.OK;
                        if (b)
                        {
                            state.filename = state.FileDialog.FileName;
                            FileInfo fi = new FileInfo(state.filename);
                            // FileInfo.Length is in bytes and the test is strictly greater-than:
                            // with a limit of 1048576, a file of exactly 1048576 bytes is accepted
                            // and one of 1048577 is rejected.
                            bool c = fi.Length > Config.Pic_Size_Max;
                            if (c)
                            {
                                // For an oversized file, script built from two resource strings
                                // around the client info is run in the host's browser, and no
                                // upload starts.
                                GetChromiumBrowser(this.Host).ExecuteJavascript(string.Concat(GetResourceString(40136), GetClientInfo(), GetResourceString(7868)));
                                return;
                            }

                            // The upload is queued on the thread pool with no callback, so this
                            // handler returns before the upload finishes and any upload error
                            // stays on that thread.
                            new Action(state.UploadWeChatFile).BeginInvoke(null, null);
                        }
                    }
                }
            }
            catch (Exception ex) { LogError(string.Concat(GetResourceString(141230), ex.ToString())); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleSubmitForm(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null)
                {

                    bool bIs = e.Arguments.Length > 0;
                    if (bIs)
                    {
                        JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                        bool b = data != null;
                        if (b)
                        {
                            Action a = delegate()
                            {
                                // The page's JSON object is passed on as a string to
                                // FormMain.set_logoff.
                                FormMain.set_logoff(JsonConvert.SerializeObject(data));
                            };
                            a.BeginInvoke(null, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(string.Concat(GetResourceString(141288), ex.ToString()));
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleRuleQuery(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null)
                {

                    bool bIs = e.Arguments.Length > 0;
                    if (bIs)
                    {
                        // Here the parsed object only gates the call: it must be a non-null JSON
                        // object, but its content is never passed to OpenModifyQQ.
                        JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                        bool b = data != null;
                        if (b)
                        {
                            Action a = delegate()
                            {
                                FormMain.OpenModifyQQ();
                            };
                            a.BeginInvoke(null, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            { LogError(string.Concat(GetResourceString(141360), ex.ToString())); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleSettingsUpdate(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null)
                {

                    bool bIs = e.Arguments.Length > 0;
                    if (bIs)
                    {
                        JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                        bool b = data != null;
                        if (b)
                        {
                            Action a = delegate()
                            {
                                // As in HandleRuleQuery, the argument must parse to an object, yet
                                // OpenKaMiYuYing receives nothing from it.
                                FormMain.OpenKaMiYuYing();
                            };
                            a.BeginInvoke(null, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(string.Concat(GetResourceString(141436), ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleDataLookup(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null)
                {

                    bool bIs = e.Arguments.Length > 0;
                    if (bIs)
                    {
                        JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                        bool b = data != null;
                        if (b)
                        {
                            Action a = delegate()
                            {
                                // Only reached for a non-null object argument; OpenMadNhScheduled
                                // takes no data from the page.
                                FormMain.OpenMadNhScheduled();
                            };
                            a.BeginInvoke(null, null);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Each handler prefixes its own resource string to the full exception text, so the
                // log shows which bridge function failed.
                LogError(string.Concat(GetResourceString(141512), ex.ToString()));
            }
        }
    }
}
