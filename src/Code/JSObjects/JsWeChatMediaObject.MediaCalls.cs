/*
 * Receives calls from page JavaScript through CEF V8 handler events, with one handler per media
 * operation. Each handler hands its work to a thread-pool delegate, so the browser call returns at
 * once. Every handler reads only the first argument, parses its text as a JSON object, and stops
 * quietly if there is no argument or the JSON is null. Four handlers (OnMediaCall1, OnMediaCall6,
 * OnMediaCall4, OnSelectMediaFile) also stop when a shared boolean field is true. Exceptions
 * raised before dispatch are shown in a message box with the exception text, and OnSelectMediaFile
 * asks the user for a file on the handler's own thread before it dispatches.
 */
using System;
using System.Windows.Forms;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        /// <summary>
        /// Parses the call's argument and, unless the skip flag is set, runs RunMediaCall1 on a
        /// pool thread.
        /// </summary>
        private void OnMediaCall1(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call with no arguments is dropped without any reply or message.
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                else
                {
                    // The argument's string form must be JSON object text. The literal null yields
                    // null here, while an array or malformed text throws and is reported by the
                    // catch below.
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // The flag key comes from KyUtilConvert.ToStr(9410) and is shared by every
                    // handler that checks it. A JSON true becomes "True" and parses to true. A
                    // missing key makes the indexer return null, so ToString throws, and a value
                    // like "1" makes Convert.ToBoolean throw FormatException; both end in the
                    // message box.
                    bool skip = Convert.ToBoolean(data[KyUtilConvert.ToStr(9410)].ToString());
                    if (skip)
                        return;
                    // BeginInvoke with no callback queues the work and returns immediately.
                    // Exceptions inside RunMediaCall1 happen on the pool thread and never reach
                    // this catch.
                    new Action(delegate() { RunMediaCall1(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception err)
            {
                // Only failures before dispatch are shown here, as a looked-up prefix plus the
                // full exception text.
                MessageBox.Show(KyUtilConvert.ToStr(181460) + err.ToString());
            }
        }

        /// <summary>
        /// Same flow as OnMediaCall1, but it dispatches to RunMediaCall6.
        /// </summary>
        private void OnMediaCall6(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                else
                {
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // Uses the same key as OnMediaCall1, so a true value suppresses this call too.
                    bool skip = Convert.ToBoolean(data[KyUtilConvert.ToStr(9410)].ToString());
                    if (skip)
                        return;
                    new Action(delegate() { RunMediaCall6(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(KyUtilConvert.ToStr(181882) + err.ToString());
            }
        }

        /// <summary>
        /// Has no skip check, so any non-null object is passed on to RunMediaCall3.
        /// </summary>
        private void OnMediaCall3(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                else
                {
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(delegate() { RunMediaCall3(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(KyUtilConvert.ToStr(181618) + err.ToString());
                // Unlike the other handlers, this catch also runs a script in the owner browser
                // that embeds the id from CurrentCallbackId(), so the page side hears back on this
                // failure path. The script runs only after the modal message box is closed.
                ownerHost.Browser.ExecuteJavascript(KyUtilConvert.ToStr(43056) + CurrentCallbackId() + KyUtilConvert.ToStr(8526));
            }
        }

        /// <summary>
        /// No skip check; forwards every parsed object to RunMediaCall5.
        /// </summary>
        private void OnMediaCall5(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                else
                {
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(delegate() { RunMediaCall5(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(KyUtilConvert.ToStr(181762) + err.ToString());
            }
        }

        /// <summary>
        /// No skip check; forwards every parsed object to RunMediaCall9.
        /// </summary>
        private void OnMediaCall9(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                else
                {
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(delegate() { RunMediaCall9(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(KyUtilConvert.ToStr(182062) + err.ToString());
            }
        }

        /// <summary>
        /// Lets the user pick a file before any background work starts, and only after the skip
        /// flag has been checked.
        /// </summary>
        private void OnSelectMediaFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                else
                {
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    bool skip = Convert.ToBoolean(data[KyUtilConvert.ToStr(9410)].ToString());
                    if (skip)
                        return;
                    // The dialog is shown modally on the thread that raised the event, and
                    // MediaFileFilter limits which files it lists.
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Filter = MediaFileFilter;
                    // Cancelling or closing the dialog ends the call with nothing dispatched and
                    // no message.
                    if (ofd.ShowDialog() != DialogResult.OK) { return; }
                    // Both the parsed data and the dialog object go to ProcessSelectedMediaFile,
                    // which runs on a pool thread after this handler returns.
                    new Action(delegate() { ProcessSelectedMediaFile(data, ofd); }).BeginInvoke(null, null);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(KyUtilConvert.ToStr(181824) + err.ToString());
            }
        }

        /// <summary>
        /// Checks the skip flag like OnMediaCall1, then dispatches to RunMediaCall4.
        /// </summary>
        private void OnMediaCall4(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                else
                {
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    bool skip = Convert.ToBoolean(data[KyUtilConvert.ToStr(9410)].ToString());
                    if (skip)
                        return;
                    new Action(delegate() { RunMediaCall4(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(KyUtilConvert.ToStr(181694) + err.ToString());
            }
        }

        /// <summary>
        /// No skip check; dispatches every parsed object to RunMediaCall2.
        /// </summary>
        private void OnMediaCall2(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                else
                {
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(delegate() { RunMediaCall2(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(KyUtilConvert.ToStr(181546) + err.ToString());
            }
        }

        /// <summary>
        /// No skip check; dispatches every parsed object to RunMediaCall7.
        /// </summary>
        private void OnMediaCall7(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                else
                {
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(delegate() { RunMediaCall7(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(KyUtilConvert.ToStr(181942) + err.ToString());
            }
        }

        /// <summary>
        /// No skip check; dispatches every parsed object to RunMediaCall8.
        /// </summary>
        private void OnMediaCall8(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                else
                {
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(delegate() { RunMediaCall8(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(KyUtilConvert.ToStr(181998) + err.ToString());
            }
        }

        /// <summary>
        /// No skip check; dispatches every parsed object to RunMediaCall10.
        /// </summary>
        private void OnMediaCall10(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                else
                {
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    new Action(delegate() { RunMediaCall10(data); }).BeginInvoke(null, null);
                }
            }
            catch (Exception err)
            {
                // As in the other handlers, this catch covers only parsing and dispatch, not the
                // work done later by RunMediaCall10 on the pool thread.
                MessageBox.Show(KyUtilConvert.ToStr(182112) + err.ToString());
            }
        }
    }
}
