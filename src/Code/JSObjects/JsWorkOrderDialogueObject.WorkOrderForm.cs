/*
 * Runs work order server requests and browser updates for the work order form on background
 * threads. ChangeGroup and ChangeWorkType both send the changeWorkTypes action to the server's
 * ChitchatAPI endpoint, parse the JSON reply, and on success pass the returned WorkOrderUpdateMsg
 * to the form's embedded Chromium frames. ChangeGroup also adds the updated item to the shared
 * workOrderData store and refreshes the form's list and badge. ChangeGroup and ShowWorkOrderForm
 * post their script calls to the form's UI thread through BeginInvoke, then schedule a refresh or
 * reset script four seconds later.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWorkOrderDialogueObject : JSObject
    {
        /// <summary>
        /// Starts a thread that creates an empty update message and update object, with success set
        /// to false. If the form is usable, it posts to the UI thread. Because success is false,
        /// the else branch runs: it clears ws_work_order and schedules the reset script.
        /// </summary>
        public void ShowWorkOrderForm()
        {
            new System.Threading.Thread(() =>
            {
                var updatemsg = new WorkOrderUpdateMsg();
                bool success = false;
                JObject update = new JObject();

                // BeginInvoke needs a created window handle, so nothing is sent to the browser
                // when the form has no handle or has been disposed.
                if (this.workOrderForm.IsHandleCreated && !this.workOrderForm.IsDisposed)
                {
                    this.workOrderForm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // CenterFrame receives the object holding the work order count and
                            // item. WorkOrderRightTopFrame receives the whole update message to
                            // rebuild its option items.
                            this.workOrderForm.Chromium.Browser.GetFrame("CenterFrame").ExecuteJavaScript(
                            "chatFrameRef.vm.btnJsShowWorkOrderForm_callback" +
                            "(" +
                            JsonConvert.SerializeObject(update, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) +
                            ");");
                            this.workOrderForm.Chromium.Browser.GetFrame("WorkOrderRightTopFrame").ExecuteJavaScript(
                            "chatFrameRef.vm.initOptionItems" +
                            "(" +
                            JsonConvert.SerializeObject(updatemsg, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) +
                            ");");
                            // setTimeout delays the refresh script by 4000 ms inside the page, so
                            // the frame calls above are issued before it runs.
                            this.workOrderForm.Chromium.ExecuteJavascript("setTimeout(function(){" + WorkOrderScripts.GetRefreshScript() + "}, 4000);");
                        }
                        else
                        {
                            this.workOrderForm.Chromium.ExecuteJavascript("chatFrameRef.vm.ws_work_order = false;setTimeout(function(){" + WorkOrderScripts.GetResetScript() + "}, 4000);");
                        }
                    }));
                }
            }).Start();
        }

        /// <summary>
        /// Moves work order orderid to group groupid and assigns it to allotoperatorid. The
        /// request, the parsing and the local store updates run on a new thread. Any exception is
        /// logged and ends the thread without browser calls.
        /// </summary>
        public void ChangeGroup(long orderid, int groupid, int allotoperatorid)
        {
            new System.Threading.Thread(() =>
            {
                try
                {
                    // The token is the current tick count, so it differs on every call.
                    string url = Config.ServerURL + "/ChitchatAPI.ashx?action=changeWorkTypes&uid=" + Config.AccountID.ToString() + "&token=" + DateTime.Now.Ticks.ToString();
                    // Sends the parameters under the changedeptapi key; the three values are sent
                    // as decimal strings.
                    string res = RequestCommon.HttpGetData(url, "changedeptapi", new Dictionary<string, string> {
                        {"orderid", orderid.ToString()},
                        {"typeid", groupid.ToString()},
                        {"allotoperatorid", allotoperatorid.ToString()}
                    });

                    bool success = false;
                    JObject json = null;
                    string msg = string.Empty;
                    WorkOrderCount count = null;
                    WorkOrderUpdateMsg updatemsg = null;
                    JObject update = null;

                    // A reply that is exactly "y" skips parsing, so success stays false and the
                    // reset branch runs. Any other reply is read as a JSON object with error and
                    // data fields.
                    if (string.Compare("y", res) != 0)
                    {
                        json = JsonConvert.DeserializeObject(res) as JObject;
                        // When error is false, data holds a serialized WorkOrderUpdateMsg.
                        // Otherwise data holds message text, which is kept in msg.
                        if (CheckData.Check_Bool(json["error"]) == false)
                        {
                            updatemsg = JsonConvert.DeserializeObject<WorkOrderUpdateMsg>(json["data"].ToString());
                            success = updatemsg != null;
                            if (success)
                            {
                                // The item is stored before the count is taken, so the count
                                // includes this change. The list and badge are then updated from
                                // the same item.
                                this.workOrderData.AddWorkOrderItem(updatemsg.update);
                                count = this.workOrderData.GetWorkOrderCount(Config.OperatorID, Config.GroupID, false);
                                this.workOrderForm.UpdateToList(updatemsg.update);
                                update = new JObject();
                                // A missing count or item becomes JSON null in the object passed
                                // to the CenterFrame callback.
                                update.Add("workOrderCount", count == null ? null : JToken.FromObject(count));
                                update.Add("workOrderItem", updatemsg.update == null ? null : JToken.FromObject(updatemsg.update));
                                this.workOrderForm.UpdateBadge();
                            }
                        }
                        else
                        {
                            msg = (string)CheckData.Check_String(json["data"]);
                        }
                    }

                    // Same UI-thread step as ShowWorkOrderForm, but here success and the payloads
                    // come from the parsed reply.
                    if (this.workOrderForm.IsHandleCreated && !this.workOrderForm.IsDisposed)
                    {
                        this.workOrderForm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                this.workOrderForm.Chromium.Browser.GetFrame("CenterFrame").ExecuteJavaScript(
                                    "chatFrameRef.vm.btnJsShowWorkOrderForm_callback" +
                                    "(" +
                                    JsonConvert.SerializeObject(update, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) +
                                    ");"
                                );
                                this.workOrderForm.Chromium.Browser.GetFrame("WorkOrderRightTopFrame").ExecuteJavaScript(
                                    "chatFrameRef.vm.initOptionItems" + 
                                    "(" + 
                                    JsonConvert.SerializeObject(updatemsg, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) + 
                                    ");"
                                );
                                this.workOrderForm.Chromium.ExecuteJavascript("setTimeout(function(){" + WorkOrderScripts.GetRefreshScript() + "}, 4000);");
                            }
                            else
                            {
                                this.workOrderForm.Chromium.ExecuteJavascript("chatFrameRef.vm.ws_work_order = false;setTimeout(function(){" + WorkOrderScripts.GetResetScript() + "}, 4000);");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // The full exception text is logged, and the form receives no reset script for
                    // this failure.
                    LogHelper.Log("切换群组时发生错误：" + ex.ToString());
                }
            }).Start();
        }

        /// <summary>
        /// Changes the type of work order orderid to typeid on a new thread. On success it only
        /// updates the option items frame; it does not touch the local store, list, badge or
        /// scheduled scripts.
        /// </summary>
        public void ChangeWorkType(long orderid, int typeid)
        {
            try
            {
                new System.Threading.Thread(() =>
                {
                    try
                    {
                    var updatemsg = new WorkOrderUpdateMsg();
                    bool success = false;
                    JObject update = new JObject();

                    string url = Config.ServerURL + "/ChitchatAPI.ashx?action=changeWorkTypes&uid=" + Config.AccountID.ToString() + "&token=" + DateTime.Now.Ticks.ToString();
                    string res = RequestCommon.HttpGetData(url, "changedeptapi", new Dictionary<string, string> {
                        {"orderid", orderid.ToString()},
                        {"typeid", typeid.ToString()}
                    });

                    JObject json = JsonConvert.DeserializeObject(res) as JObject;
                    string msg = string.Empty;
                    // Unlike ChangeGroup, this reads a status field inside the JSON. Any status
                    // other than "y" gives failure, and the error field is not checked.
                    if (string.Compare(json["status"].ToString(), "y") != 0)
                    {
                        success = false;
                        update = null;
                    }
                    else if (CheckData.Check_Bool(json["error"]) == false)
                    {
                        updatemsg = JsonConvert.DeserializeObject<WorkOrderUpdateMsg>(json["data"].ToString());
                        success = updatemsg != null;
                    }
                    else
                    {
                        // msg is filled only on the error path and is not used later in this
                        // method.
                        msg = (string)CheckData.Check_String(json["data"]);
                    }

                    // Runs the frame script directly from the worker thread, without the handle
                    // check used by the other two methods.
                    if (success)
                    {
                        this.workOrderForm.Chromium.Browser.GetFrame("WorkOrderRightTopFrame").ExecuteJavaScript(
                            "chatFrameRef.vm.initOptionItems" +
                            "(" +
                            JsonConvert.SerializeObject(updatemsg, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) +
                            ");"
                        );
                    }
                    }
                    catch (Exception ex)
                    {
                        // Catches parse, request and script failures inside the thread.
                        LogHelper.Log("切换群组时发生错误：" + ex.ToString());
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                // Covers only creating and starting the thread. Exceptions raised inside the
                // thread are handled by the inner catch.
                LogHelper.Log("切换群组时发生错误：" + ex.ToString());
            }
        }
    }
}
