/*
 * Handles calls from page JavaScript for saving an export, loading program resources, fetching JS
 * API auth data, checking, re-downloading and exporting wxapkg packages, and page navigation.
 * Every handler reads the first V8 argument as JSON into a request's data object and stops if that
 * parses to null. Every handler then takes a behavior from BehaviorFactory, sets its browser to
 * this object, and runs it in a delegate started with BeginInvoke, so the handler returns before
 * the work finishes. All handlers except the save handler wrap parsing and queuing in a try/catch
 * that logs through saveLog, and the navigation handlers also report failure to the page.
 */
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using WCClient.Code.JSObjects.Entities;
using WCClient.Code.JSObjects.Entities.Private;
using WCClient.Target.Evaluator.Attribute;
using WCClient.Target.Evaluator.PEFromat;


namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatProgramObject : JSObject
    {
        /// <summary>
        /// Builds a default file name from the request's times value and asks for a target path in
        /// a modal dialog. Only after the user confirms does it start the save behavior in the
        /// background, with the chosen path in req.filename. Cancelling the dialog ends the call
        /// with nothing started.
        /// </summary>
        private void boxSaveJsObjectRequest(object par, CfrV8HandlerExecuteEventArgs earg)
        {
            BoxSaveJsObjectRequest req = new BoxSaveJsObjectRequest();
            // A JSON null literal deserializes to a null JObject, which ends the call here.
            req.data = JsonConvert.DeserializeObject<JObject>(earg.Arguments[0].ToString());
            if (req.data == null)
            {
                return;
            }
            // GetValue returns null for a missing key. The text of times selects one of the two
            // naming cases below.
            req.times = req.data.GetValue("times").ToString();
            // Both parts stay empty when times is empty, which gives the name export__.xls.
            string text = string.Empty;
            string text2 = string.Empty;
            if (!string.IsNullOrEmpty(req.times))
            {
                // A semicolon means an explicit pair. "start;end" gives text "start" and text2
                // "end", so the suggested name is export_start_end.xls. Anything after a second
                // semicolon is ignored.
                if (req.times.IndexOf(';') > -1)
                {
                    string[] array = req.times.Split(new char[]
                    {
                        ';'
                    });
                    if (array.Length > 1)
                    {
                        // "abc;" splits into "abc" and an empty string, which gives
                        // export_abc_.xls.
                        text = array[0];
                        text2 = array[1];
                    }
                }
                else
                {
                    // Without a semicolon, times is a day offset converted by HelperImpl.toInt.
                    // "-7" gives a first stamp seven days before now and a second stamp of now.
                    // Each stamp is an 18-digit yyyyMMddHHmmssffff string, and a positive offset
                    // puts the first stamp in the future.
                    DateTime now = DateTime.Now;
                    now = now.AddDays((double)HelperImpl.toInt(req.times));
                    text = now.ToString("yyyyMMddHHmmssffff");
                    // DateTime.Now is read a second time, so the end stamp comes from a later
                    // clock read than the start stamp.
                    now = DateTime.Now;
                    text2 = now.ToString("yyyyMMddHHmmssffff");
                }
            }
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // Only the .xls filter is offered, matching the suggested extension.
            saveFileDialog.Filter = "Excel|*.xls";
            saveFileDialog.FileName = string.Concat(new string[]
            {
                "export_",
                text,
                "_",
                text2,
                ".xls"
            });
            // ShowDialog is modal and blocks this handler until the user closes the dialog.
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // The path is the only field set after the dialog. The delegate captures req and
            // passes it on as is.
            req.filename = saveFileDialog.FileName;
            // No EndInvoke is called, so the delegate's result and any exception it throws are not
            // observed here.
            new Action(delegate
            {
                var bimpl = BehaviorFactory.getInstance().getBoxSaveJsObjectBehavior();
                bimpl.browser = this;
                bimpl.boxsaveJsObject(req);
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// Requires a non-empty callBackID, and appType chooses which resource call runs.
        /// </summary>
        private void boxProgramGetResources(object par, CfrV8HandlerExecuteEventArgs earg)
        {
            try
            {
                if (earg.Arguments != null && earg.Arguments.Length != 0)
                {
                    BoxProgramGetResourcesRequest req = new BoxProgramGetResourcesRequest();
                    req.data = JsonConvert.DeserializeObject<JObject>(earg.Arguments[0].ToString());
                    if (req.data == null)
                    {
                        return;
                    }
                    // If callBackID is missing, GetValue returns null and ToString throws, and the
                    // catch below logs that. An empty value ends the call silently.
                    if (req.data.GetValue("callBackID").ToString() == "")
                    {
                        return;
                    }
                    new Action(delegate
                    {
                        var bimpl = BehaviorFactory.getInstance().getBoxProgramGetResourcesBehavior();
                        bimpl.browser = this;
                        // Only the exact string "1" selects the PC asar path. A non-string value
                        // becomes null through the as cast and falls to the general path.
                        bool flag2 = this.GetPropertyValue(req.data, "appType") as string == "1";
                        if (flag2)
                        {
                            // This branch passes no request, so nothing from req.data reaches the
                            // behavior.
                            bimpl.boxProgramGetPcAsarResources();
                        }
                        else
                        {
                            bimpl.boxProgramGetResources(req);
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // The catch covers parsing and queuing only. The delegate body runs later on
                // another thread, outside this try.
                saveLog("boxProgramGetResources 出现错误" + ex.ToString());
            }
        }

        /// <summary>
        /// Follows the same parse, callBackID check and background dispatch as
        /// boxProgramGetResources, with a single behavior call.
        /// </summary>
        private void boxGetJsApiAuthData(object par, CfrV8HandlerExecuteEventArgs earg)
        {
            try
            {
                if (earg.Arguments != null && earg.Arguments.Length != 0)
                {
                    BoxGetJsApiAuthDataRequest req = new BoxGetJsApiAuthDataRequest();
                    req.data = JsonConvert.DeserializeObject<JObject>(earg.Arguments[0].ToString());
                    if (req.data == null)
                    {
                        return;
                    }
                    if (req.data.GetValue("callBackID").ToString() == "")
                    {
                        return;
                    }
                    new Action(delegate
                    {
                        var bimpl = BehaviorFactory.getInstance().getBoxGetJsApiAuthDataBehavior();
                        bimpl.browser = this;
                        bimpl.boxGetJsApiAuthData(req);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // The log label reads boxProgramGetResources, so failures here are recorded under
                // that name.
                saveLog("boxProgramGetResources 出现错误" + ex.ToString());
            }
        }

        /// <summary>
        /// Uses BoxDownloadWxapkgRequest with the download behavior's boxReDownloadWxapkg method,
        /// after the same callBackID check.
        /// </summary>
        private void boxReDownWxapkg(object par, CfrV8HandlerExecuteEventArgs earg)
        {
            try
            {
                if (earg.Arguments != null && earg.Arguments.Length != 0)
                {
                    BoxDownloadWxapkgRequest req = new BoxDownloadWxapkgRequest();
                    req.data = JsonConvert.DeserializeObject<JObject>(earg.Arguments[0].ToString());
                    if (req.data == null)
                    {
                        return;
                    }
                    if (req.data.GetValue("callBackID").ToString() == "")
                    {
                        return;
                    }
                    new Action(delegate
                    {
                        var bimpl = BehaviorFactory.getInstance().getBoxDownloadWxapkgBehavior();
                        bimpl.browser = this;
                        bimpl.boxReDownloadWxapkg(req);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // Failures here are also logged under the boxProgramGetResources label.
                saveLog("boxProgramGetResources 出现错误" + ex.ToString());
            }
        }

        /// <summary>
        /// Requires a non-empty callBackID and passes the request to the has-wxapkg behavior on a
        /// background delegate.
        /// </summary>
        private void boxIsHasWxapkg(object par, CfrV8HandlerExecuteEventArgs earg)
        {
            try
            {
                if (earg.Arguments != null && earg.Arguments.Length != 0)
                {
                    BoxIsHasWxapkgRequest req = new BoxIsHasWxapkgRequest();
                    req.data = JsonConvert.DeserializeObject<JObject>(earg.Arguments[0].ToString());
                    if (req.data == null)
                    {
                        return;
                    }
                    if (req.data.GetValue("callBackID").ToString() == "")
                    {
                        return;
                    }
                    new Action(delegate
                    {
                        var bimpl = BehaviorFactory.getInstance().getBoxIsHasWxapkgBehavior();
                        bimpl.browser = this;
                        bimpl.boxIsHasWxapkg(req);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                saveLog("boxIsHasWxapkg 出现错误" + ex.ToString());
            }
        }

        /// <summary>
        /// Requires a non-empty callBackID and passes the request to the export behavior on a
        /// background delegate.
        /// </summary>
        private void boxExportWxapkg(object par, CfrV8HandlerExecuteEventArgs earg)
        {
            try
            {
                if (earg.Arguments != null && earg.Arguments.Length != 0)
                {
                    BoxExportWxapkgRequest req = new BoxExportWxapkgRequest();
                    req.data = JsonConvert.DeserializeObject<JObject>(earg.Arguments[0].ToString());
                    if (req.data == null)
                    {
                        return;
                    }
                    if (req.data.GetValue("callBackID").ToString() == "")
                    {
                        return;
                    }
                    new Action(delegate
                    {
                        var bimpl = BehaviorFactory.getInstance().getBoxExportWxapkgBehavior();
                        bimpl.browser = this;
                        bimpl.boxExportWxapkg(req);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                saveLog("boxExportWxapkg 出现错误" + ex.ToString());
            }
        }

        /// <summary>
        /// The navigation handlers skip the callBackID check. When parsing or queuing throws, they
        /// also notify the page.
        /// </summary>
        private void boxNavigateBack(object par, CfrV8HandlerExecuteEventArgs earg)
        {
            try
            {
                if (earg.Arguments != null && earg.Arguments.Length != 0)
                {
                    BoxNavigateBackRequest req = new BoxNavigateBackRequest();
                    req.data = JsonConvert.DeserializeObject<JObject>(earg.Arguments[0].ToString());
                    if (req.data == null)
                    {
                        return;
                    }
                    new Action(delegate
                    {
                        var bimpl = BehaviorFactory.getInstance().getBoxNavigateBackBehavior();
                        bimpl.browser = this;
                        bimpl.boxNavigateBack(req);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                saveLog("boxNavigateBack 出现错误" + ex.ToString());
                // getErrorResult's text is spliced in as the argument of errorCallBack, so it must
                // form a valid JavaScript expression. The call does not wait for the script to
                // finish.
                this.mainForm.ChromeBrowser.ExecuteJavascript(string.Concat("errorCallBack(", HelperImpl.getErrorResult(), ")"));
            }
        }

        private void boxNavigateTo(object par, CfrV8HandlerExecuteEventArgs earg)
        {
            try
            {
                if (earg.Arguments != null && earg.Arguments.Length != 0)
                {
                    BoxNavigateToRequest req = new BoxNavigateToRequest();
                    req.data = JsonConvert.DeserializeObject<JObject>(earg.Arguments[0].ToString());
                    if (req.data == null)
                    {
                        return;
                    }
                    new Action(delegate
                    {
                        var bimpl = BehaviorFactory.getInstance().getBoxNavigateToBehavior();
                        bimpl.browser = this;
                        bimpl.boxNavigateTo(req);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                saveLog("boxNavigateTo 出现错误" + ex.ToString());
                // Unlike the other navigation handlers, this error path runs
                // boxNavigateToErrorCallBack through mainForm.Invoke, which runs it on the form's
                // UI thread and waits for it to finish.
                this.mainForm.Invoke(new Action(boxNavigateToErrorCallBack));
            }
        }

        /// <summary>
        /// Same flow as boxNavigateBack, dispatching to the relaunch behavior and reporting
        /// failures through errorCallBack.
        /// </summary>
        private void boxReLaunch(object par, CfrV8HandlerExecuteEventArgs earg)
        {
            try
            {
                if (earg.Arguments != null && earg.Arguments.Length != 0)
                {
                    BoxReLaunchRequest req = new BoxReLaunchRequest();
                    req.data = JsonConvert.DeserializeObject<JObject>(earg.Arguments[0].ToString());
                    if (req.data == null)
                    {
                        return;
                    }
                    new Action(delegate
                    {
                        var bimpl = BehaviorFactory.getInstance().getBoxReLaunchBehavior();
                        bimpl.browser = this;
                        bimpl.boxReLaunch(req);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                saveLog("boxReLaunch 出现错误" + ex.ToString());
                this.mainForm.ChromeBrowser.ExecuteJavascript(string.Concat("errorCallBack(", HelperImpl.getErrorResult(), ")"));
            }
        }

        /// <summary>
        /// Same flow as boxNavigateBack, dispatching to the redirect behavior.
        /// </summary>
        private void boxRedirectTo(object par, CfrV8HandlerExecuteEventArgs earg)
        {
            try
            {
                if (earg.Arguments != null && earg.Arguments.Length != 0)
                {
                    BoxRedirectToRequest req = new BoxRedirectToRequest();
                    req.data = JsonConvert.DeserializeObject<JObject>(earg.Arguments[0].ToString());
                    if (req.data == null)
                    {
                        return;
                    }
                    new Action(delegate
                    {
                        var bimpl = BehaviorFactory.getInstance().getBoxRedirectToBehavior();
                        bimpl.browser = this;
                        bimpl.boxRedirectTo(req);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged under the boxNavigateBack label, then reported to the
                // page through errorCallBack.
                saveLog("boxNavigateBack 出现错误" + ex.ToString());
                this.mainForm.ChromeBrowser.ExecuteJavascript(string.Concat("errorCallBack(", HelperImpl.getErrorResult(), ")"));
            }
        }
    }
}
