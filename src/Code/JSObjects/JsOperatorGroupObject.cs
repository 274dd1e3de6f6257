/*
 * Handles operator-group calls that page JavaScript makes through V8 handlers: adding, deleting,
 * exporting and loading groups. Each handler builds a task object, sets its owner to this instance
 * and starts the task's work through delegate BeginInvoke, so the browser callback returns before
 * the work finishes. LoadOperatorGroups fetches data over HTTP and fills the class's shared
 * operatorList, operatorGroupList and roleList fields. It then hands the result to the settings
 * form's UI thread for display.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsOperatorGroupObject : JSObject
    {
        void AddOperatorGroup(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // A call with no arguments does nothing and logs nothing.
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            // Any exception here, such as text in the first argument that is not JSON, is logged
            // and not passed back to the page.
            try
            {
                var request = new AddGroupTask();
                request.owner = this;
                request.result = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                // The name "default" takes a separate path: the add request is wrapped in a
                // DefaultGroupTask that also gets the parsed OperatorID.
                if (request.result["OperatorName"] != null && string.Compare(request.result["OperatorName"].ToString(), "default") == 0)
                {
                    var operatorGroup = new DefaultGroupTask();
                    operatorGroup.addTask = request;
                    operatorGroup.operatorid = CheckData.Check_Long(operatorGroup.addTask.result["OperatorID"]);
                    // An OperatorID of exactly 1000 makes the page run the no-permission script
                    // instead, and no task is started.
                    if (operatorGroup.operatorid == 1000L)
                    {
                        settingForm.Chromium.ExecuteJavascript("" + LangStringResource.NOPERMISSION_ADDOPERATORGROUP + "");
                        return;
                    }
                    // The return stops the default-name request from falling through to the
                    // generic Run below.
                    new Action(operatorGroup.Run).BeginInvoke(null, null);
                    return;
                }

                if (request.result["OperatorName"] != null && string.Compare(request.result["OperatorName"].ToString(), "") == 0)
                {
                    new Action(request.RunWithEmptyName).BeginInvoke(null, null);
                    return;
                }

                // Every other case ends here, including a request with no OperatorName key,
                // because both checks above need that key to be present.
                new Action(request.Run).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddOperatorGroup error " + ex.ToString());
            }
        }
        //导出Excel
        void ExportJsonData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var export = new ExportTask();
                export.owner = this;

                SaveFileDialog dlg = new SaveFileDialog();

                dlg.Filter = "Excel(*.xlsx)|*.xlsx";
                dlg.FileName=LangStringResource.BaggageCodeList_Export;
                // If the user cancels the dialog, the export task is built but never run.
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    export.savefilename = dlg.FileName;
                    new Action(export.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("ExportJsonData error " + ex.ToString());
            }
        }

        void DelOperatorGroups(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var request = new DeleteGroupTask();
                request.owner = this;
                request.result = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                // A first argument holding the JSON literal null deserializes to null, so nothing
                // is deleted.
                if (request.result == null)
                    return;

                new Action(request.Run).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetOperatorGroups error " + ex.ToString());
            }
        }

        //获取所有运营商账户信息
        void GetOperatorGroups(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // The HTTP load runs off the calling thread, so the page gets no return value and
            // waits for info.Show instead.
            new Action(LoadOperatorGroups).BeginInvoke(null, null);
        }

        void LoadOperatorGroups()
        {
            try
            {
                var info = new LoadGroupsResult();
                info.owner = this;
                // Ticks from DateTime.Now make each request URL different from the last.
                string getUrl = Config.ServerURL + "" + Config.AccountID.ToString() + "&r=" + DateTime.Now.Ticks.ToString();
                string getData = RequestCommon.HttpGetData(getUrl, "", null);
                // The result counts as a failure unless the response parses and the flag check
                // below passes.
                info.success = false;
                info.jData = null;
                if (string.Compare("", getData) != 0)
                {
                    info.jData = JsonConvert.DeserializeObject(getData) as JObject;
                    if (!CheckData.Check_Bool(info.jData[""]))
                    {
                        info.success = true;
                        // Each list is replaced only when its key is present, so a missing key
                        // keeps the list from an earlier load.
                        if (info.jData[""]["JSON_OperatorList"] != null)
                        {
                            operatorList = JsonConvert.DeserializeObject<List<SimpleOperatorItem>>(info.jData[""]["JSON_OperatorList"].ToString());
                        }
                        if (info.jData[""]["JSON_OperatorGroupList"] != null)
                        {
                            operatorGroupList = JsonConvert.DeserializeObject<List<OperatorGroupItem>>(info.jData[""]["JSON_OperatorGroupList"].ToString());
                        }
                        if (info.jData[""]["JSON_RoleList"] != null)
                        {
                            roleList = JsonConvert.DeserializeObject<List<RoleItem>>(info.jData[""]["JSON_RoleList"].ToString());
                        }
                    }
                }

                // Show is queued on the form's UI thread even when success is false; if the form
                // is disposed or has no handle, the result is dropped.
                if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                {
                    settingForm.BeginInvoke(new Action(info.Show));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetOperatorGroups error " + ex.ToString());
            }
        }

        private sealed partial class bhy
        {
            public JObject result;
            public JsOperatorGroupObject owner;
        }
    }
}
