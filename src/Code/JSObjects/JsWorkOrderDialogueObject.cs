/*
 * Handles calls from the work-order page's JavaScript. Each handler parses its first argument,
 * then starts the real work through a delegate's BeginInvoke, so the V8 callback returns at once
 * and the work runs on another thread. RefreshWorkOrder downloads one order by id and level and
 * stores it in workOrderData and the form's list. It then switches to the form's UI thread to push
 * the result into the "detail" and "dialogue" frames, or to show an error. Exceptions thrown
 * inside the handlers are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;
using Newtonsoft.Json;

namespace WCClient.Code.JSObjects
{
    public partial class JsWorkOrderDialogueObject : JSObject
    {

        /// <summary>
        /// Expects a JSON object string with content, orderid and replytype keys. No arguments or
        /// an empty object does nothing. A missing key makes item[...] null, so ToString throws,
        /// and the catch below logs it.
        /// </summary>
        private void OnJSCreate(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    Newtonsoft.Json.Linq.JObject item = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (item != null)
                    {
                        if (item.Count > 0)
                        {
                            string content = item["content"].ToString();
                            string orderid = item["orderid"].ToString();
                            int replytype = CheckData.Check_Int(item["replytype"]);
                            // PostData runs on a thread-pool thread, so this try/catch does not
                            // cover exceptions thrown inside it.
                            new Action(delegate()
                            {
                                PostData(orderid, content, replytype);
                            }).BeginInvoke(null, null);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                LogHelper.Log("JSCreate: " + err.ToString());
            }
        }

        /// <summary>
        /// Takes a JSON object with act and orderid and hands both strings to GetData on a
        /// background thread. A missing key ends in the catch, as in OnJSCreate.
        /// </summary>
        private void OpenBrowserOrTask(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    Newtonsoft.Json.Linq.JObject param = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (param != null)
                    {
                        if (param.Count > 0)
                        {
                            string act = param["act"].ToString();
                            string orderid = param["orderid"].ToString();
                            new Action(delegate()
                            {
                                GetData(act, orderid);
                            }).BeginInvoke(null, null);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                LogHelper.Log("OpenBrowserOrTask: " + err.ToString());
            }
        }

        /// <summary>
        /// The argument is an order id. Only a positive id that the form's cache knows leads to a
        /// refresh, and the cached item's level is sent with it.
        /// </summary>
        private void ShowWorkOrderDownloadForm(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    long id = CheckData.Check_Long(e.Arguments[0].ToString());
                    if (id > 0)
                    {
                        WorkOrderItem item = workOrderForm.GetWorkOrderFromCache(id);
                        if (item != null)
                        {
                            new Action(delegate()
                            {
                                RefreshWorkOrder(id, item.level);
                            }).BeginInvoke(null, null);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                LogHelper.Log("frmWorkOrderDialogueJs.ShowWorkOrderDownloadForm: " + err.ToString());
            }
        }

        /// <summary>
        /// Runs off the UI thread, so the HTTP call blocks only this worker. Every outcome except a
        /// parsed update leaves success false, which leads to the error branch.
        /// </summary>
        private void RefreshWorkOrder(long orderid, int level)
        {
            try
            {
                bool success = false;
                WorkOrderUpdateMsg updatemsg = null;
                // Appending the current tick count gives each request a distinct query string.
                string reqURI = string.Concat(Config.ServerURL, "?_aid=", Config.AccountID.ToString(), "&_t=", DateTime.Now.Ticks.ToString());
                string msg = RequestCommon.HttpGetData(reqURI, WorkOrderUpdateControlChecker.WorkOrderDownloadMethod,
                    new Dictionary<string, string>()
                    {
                        {"orderid", orderid.ToString() },
                        {"level", level.ToString() }
                    });

                // A response that equals Consts.Network_Success is not parsed at all and counts as
                // a failure.
                if (string.Compare(Consts.Network_Success, msg) != 0)
                {
                    Newtonsoft.Json.Linq.JObject item = JsonConvert.DeserializeObject(msg) as Newtonsoft.Json.Linq.JObject;
                    if (CheckData.Check_Bool(item[Consts.API_SUCCESS]))
                    {
                        // The update info is deserialized only when the response's success flag is
                        // true. A null result keeps success false.
                        updatemsg = JsonConvert.DeserializeObject<WorkOrderUpdateMsg>(item[Consts.API_UPDATEINFO].ToString());
                        success = updatemsg != null;
                        if (success)
                        {
                            // The order is stored in the data set before the visible list is
                            // updated.
                            workOrderData.AddWorkOrderItem(updatemsg.update);
                            workOrderForm.UpdateToList(updatemsg.update);
                        }
                    }
                }

                // If the form was closed or has no window handle yet, the result is dropped,
                // because BeginInvoke on it would throw.
                if (!workOrderForm.IsHandleCreated || workOrderForm.IsDisposed)
                    return;

                workOrderForm.BeginInvoke(new Action(delegate()
                {
                    BrowserCore browser = workOrderForm.Chromium;
                    if (success)
                    {
                        // The detail frame gets only the order, while the dialogue frame gets the
                        // whole message. Both use the shared date converter.
                        browser.Browser.GetFrame("detail").ExecuteJavaScript("loadOrder(" + JsonConvert.SerializeObject(updatemsg.update, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }) + ")", null, 0);
                        browser.Browser.GetFrame("dialogue").ExecuteJavaScript("loadDialogue(" + JsonConvert.SerializeObject(updatemsg, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }) + ")", null, 0);
                        browser.ExecuteJavascript("showHint('" + Consts.Network_Success + "')");
                    }
                    else
                    {
                        browser.ExecuteJavascript("showError('" + Consts.Network_PostFailed + "')");
                    }
                }));
            }
            catch (Exception err)
            {
                LogHelper.Log("RefreshWorkOrder: " + err.ToString());
            }
        }

    }
}
