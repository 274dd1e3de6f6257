/*
 * Handles calls coming from page JavaScript through Chromium V8 handlers: each handler reads a
 * JSON object from its first argument, checks it and passes it on. The media_action handlers need
 * a non-empty "myid" and then start the matching DoMediaAction method in the background, so the
 * browser callback returns without waiting. Handlers 4 and 5 first call the page's imrobotReady()
 * script. frm_clone instead opens a modal session window built from the JSON fields, then reports
 * back to the page by running a script. Any exception raised while parsing or dispatching is shown
 * through MiscCommon.ShowErrorMessage.
 */
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using WCClient.Common;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {

        /// <summary>
        /// Sends the page's JSON request to DoMediaAction1. If there are no arguments, the JSON is
        /// null or "myid" is empty, it returns quietly and the page gets no signal.
        /// </summary>
        private void media_action1(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                bool isdataNull;
                // Only the first argument is used. It is turned into a string and parsed as a JSON
                // object. Valid JSON that is not an object makes the parse throw, so the catch
                // below shows an error.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                }

                isdataNull = data != null;
                // The JSON literal null deserializes to a null JObject, which ends here the same
                // way as having no arguments.
                if (!isdataNull)
                {
                    return;
                }
                // A missing "myid" key gives a null token, and Convert.ToString turns that into an
                // empty string, so a missing key and an empty value are both rejected.
                if (string.IsNullOrEmpty(Convert.ToString(data["myid"])))
                {
                    return;
                }
                // BeginInvoke runs DoMediaAction1 on a pool thread and nothing waits on the
                // result. Exceptions thrown there do not reach this catch block.
                new Action(() => this.DoMediaAction1(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                // Reports parse failures or errors raised while starting the work, using the full
                // exception text.
                MiscCommon.ShowErrorMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Same checks as media_action1, but the work goes to DoMediaAction2.
        /// </summary>
        private void media_action2(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                bool isdataNull;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                }

                isdataNull = data != null;
                if (!isdataNull)
                {
                    return;
                }
                if (string.IsNullOrEmpty(Convert.ToString(data["myid"])))
                {
                    return;
                }
                new Action(() => this.DoMediaAction2(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                MiscCommon.ShowErrorMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Same checks as media_action1, but the work goes to DoMediaAction3.
        /// </summary>
        private void media_action3(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                bool isdataNull;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                }

                isdataNull = data != null;
                if (!isdataNull)
                {
                    return;
                }
                if (string.IsNullOrEmpty(Convert.ToString(data["myid"])))
                {
                    return;
                }
                new Action(() => this.DoMediaAction3(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                MiscCommon.ShowErrorMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Same checks as media_action1, but the page is told it is ready before DoMediaAction4
        /// starts.
        /// </summary>
        private void media_action4(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                bool isdataNull;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                }

                isdataNull = data != null;
                if (!isdataNull)
                {
                    return;
                }
                if (string.IsNullOrEmpty(Convert.ToString(data["myid"])))
                {
                    return;
                }
                // The page's imrobotReady() is called before the background work starts, so the
                // page is signalled before DoMediaAction4 has done anything.
                this.WebView.ExecuteScriptAsync("imrobotReady()");
                new Action(() => this.DoMediaAction4(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                MiscCommon.ShowErrorMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Same pattern as media_action4: imrobotReady() runs first, then DoMediaAction5 starts in
        /// the background.
        /// </summary>
        private void media_action5(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                bool isdataNull;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                }

                isdataNull = data != null;
                if (!isdataNull)
                {
                    return;
                }
                if (string.IsNullOrEmpty(Convert.ToString(data["myid"])))
                {
                    return;
                }
                this.WebView.ExecuteScriptAsync("imrobotReady()");
                new Action(() => this.DoMediaAction5(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                MiscCommon.ShowErrorMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Same checks as media_action1, but the work goes to DoMediaAction6.
        /// </summary>
        private void media_action6(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                bool isdataNull;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                }

                isdataNull = data != null;
                if (!isdataNull)
                {
                    return;
                }
                if (string.IsNullOrEmpty(Convert.ToString(data["myid"])))
                {
                    return;
                }
                new Action(() => this.DoMediaAction6(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                MiscCommon.ShowErrorMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Same checks as media_action1, but the work goes to DoMediaAction7.
        /// </summary>
        private void media_action7(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                bool isdataNull;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                }

                isdataNull = data != null;
                if (!isdataNull)
                {
                    return;
                }
                if (string.IsNullOrEmpty(Convert.ToString(data["myid"])))
                {
                    return;
                }
                new Action(() => this.DoMediaAction7(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                MiscCommon.ShowErrorMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Opens a modal frmSessionItem set up from the JSON and blocks until it closes. Unlike the
        /// media actions, it does not check "myid".
        /// </summary>
        private void frm_clone(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;

                bool isdataNull;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                }

                isdataNull = data != null;
                if (!isdataNull)
                {
                    return;
                }

                // Each field is copied from a JSON key. A missing key becomes an empty string, or
                // 0 for "Width".
                frmSessionItem frmweapp = new frmSessionItem();
                frmweapp.WId = Convert.ToString(data["myid"]);
                // Convert.ToInt32 returns 0 for a missing "Width". A value that is not a number
                // throws and ends up in the catch block, so no window is shown.
                frmweapp.FormWidth = Convert.ToInt32(data["Width"]);
                frmweapp.FormId = Convert.ToString(data["cloneid"]);
                frmweapp.Text = Convert.ToString(data["Text"]);
                frmweapp.Scriptdata = Convert.ToString(data["scriptdata"]);
                // ShowDialog blocks this handler until the window closes. Every result except OK
                // takes the callback branch.
                if (frmweapp.ShowDialog() != DialogResult.OK)
                {
                    // Builds a call to the page function named by "callback", with "cloneid"
                    // inserted as written. For example, callback "onClose" and cloneid "7" give
                    // the script onClose(7).
                    this.WebView.ExecuteScriptAsync(Convert.ToString(data["callback"]) + "(" + Convert.ToString(data["cloneid"]) + ")");
                    return;
                }
                // Invoke needs a live window handle. This check skips the ready signal when the
                // view has no handle yet or has been disposed, instead of throwing.
                if (this.WebView.IsHandleCreated && !this.WebView.IsDisposed)
                {
                    // Runs imrobotReady() through the WebView's own thread, and this call waits
                    // until that thread has handled it.
                    this.WebView.Invoke(new Action(() => this.WebView.ExecuteScriptAsync("imrobotReady()")));
                }
            }
            catch (Exception ex)
            {
                MiscCommon.ShowErrorMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Same checks as media_action1, but the work goes to DoMediaAction8.
        /// </summary>
        private void media_action8(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                bool isdataNull;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                }

                isdataNull = data != null;
                if (!isdataNull)
                {
                    return;
                }
                if (string.IsNullOrEmpty(Convert.ToString(data["myid"])))
                {
                    return;
                }
                // Starts DoMediaAction8 in the background. Nothing is sent back to the page from
                // here.
                new Action(() => this.DoMediaAction8(data)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                MiscCommon.ShowErrorMessage(ex.ToString());
            }
        }
    }
}
