/*
 * Connects the page's authorization-group screens to the server. Each public method reads request
 * data (a JObject parameter or the class's result member), calls an HTTP endpoint built from
 * Config.ServerURL and Config.AccountID, then calls a named JavaScript callback or shows an alert
 * in Browser.Chromium. GetList makes its request on a new thread and sends the UI work back with
 * Browser.BeginInvoke; delete, add and edit queue the whole request through Browser.BeginInvoke;
 * GetListData hands its work to FormCommonHelper.AsyncAction. The reply string is compared with
 * Config.successCode in two opposite ways: delete, add and edit treat equality as success, while
 * GetList and GetListData parse only replies that differ from it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Chromium;
using WCClient.Code.Models;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public partial class JsOperatorGroupObject : JSObject
    {

        //获取授权组
        public void GetList(JObject result)
        {
            // This delegate runs on the worker thread started below, so it touches Browser only
            // through the BeginInvoke further down.
            Action fun = delegate()
            {
                try
                {
                    // Every property of the incoming JObject is passed to HttpGetData as a name
                    // and string value pair; JObject property names are unique, so Add meets no
                    // duplicate key here.
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    foreach (JProperty child in result.Properties())
                    {
                        dic.Add(child.Name, child.Value.ToString());
                    }
                    // mk carries the current DateTime tick count, so each call's URL normally
                    // differs from the last.
                    string sServiceUrl = Config.ServerURL + Config.GetOperatorGroupListAPI + "?account=" + Config.AccountID
                    + "&mk=" + DateTime.Now.Ticks.ToString();
                    string sWebContent = Common.RequestCommon.HttpGetData(sServiceUrl, EnumKernelMethod.GetData.ToString(), dic);
                    // success and jData are captured by the UI lambda below; success stays false
                    // on every path that does not reach SetOperatorGroup.
                    bool success = false;
                    JObject jData = null;
                    string msg = string.Empty;
                    // A reply equal to Config.successCode is not parsed at all and leaves success
                    // false, so the user sees the failure alert.
                    if (string.Compare(Config.successCode, sWebContent) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(sWebContent) as JObject;
                        // Only when Check_Bool accepts the reply's success field is Data
                        // deserialized into an OperatorGroupItem and stored through
                        // SetOperatorGroup.
                        if (CheckData.Check_Bool(jData["success"]))
                        {
                            success = true;
                            SetOperatorGroup(JsonConvert.DeserializeObject<OperatorGroupItem>(jData["Data"].ToString()));
                        }
                        else
                        {
                            msg = CheckData.Check_String(jData["Msg"]);
                        }
                    }
                    // These checks run on the worker thread; if the form has no handle or was
                    // disposed during the request, the result is dropped with no alert and no
                    // callback.
                    if (!Browser.IsHandleCreated)
                        return;
                    if (Browser.IsDisposed)
                        return;
                    Browser.BeginInvoke(new Action(() =>
                        {
                            if (success == false)
                            {
                                CommonFun.JSAlert(Browser.Chromium, LanguageReader.GetText(EnumLanguage.FailureSystemPrompt));
                                return;
                            }
                            // Data is re-serialized without indentation and pasted in as the
                            // callback's argument, e.g. a Data of {"id":3} yields
                            // GetAccreditGroupCallback({"id":3}).
                            string strJSCallBack = JsonConvert.SerializeObject(jData["Data"], Newtonsoft.Json.Formatting.None);
                            Chromium.CfxFrame browserFrame = Browser.Chromium.Browser.GetFrame(Config.NPMFrameName);//通过页面Iframe的name获取指定的Iframe  
                            // The callback runs in the frame named Config.NPMFrameName, while the
                            // success tip below runs in the top-level page.
                            browserFrame.ExecuteJavaScript("GetAccreditGroupCallback(" + strJSCallBack + ")");
                            Browser.Chromium.ExecuteJavascript("ShowSuccessTip('" + LanguageReader.GetText(EnumLanguage.SuccessOperatePrompt) + "')");
                            SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_kfyfz, EnumActionSub.add
                                , LanguageReader.GetText(EnumLanguage.AddReportActionLog), "");
                            return;
                        })
                    );
                }
                catch (Exception ex)
                {
                    // Failures in the request, the parsing or the handle checks are only logged,
                    // and the page gets neither a callback nor an alert.
                    LogHelper.Log(LanguageReader.GetText(EnumLanguage.FailureSystemLog) + ex.ToString());
                }
            };
            try
            {
                // Each call starts its own thread; the caller returns before the request finishes.
                System.Threading.Thread thread = new System.Threading.Thread(fun.Invoke);
                thread.Start();
            }
            catch (Exception ex)
            {
                LogHelper.Log(LanguageReader.GetText(EnumLanguage.FailureSystemLog) + ex.ToString());
            }
        }

        /// <summary>
        /// 删除授权组
        /// </summary>
        public void delete()
        {
            // Declared outside fun, but only written and read inside it.
            bool success = false;
            Action fun = delegate()
            {
                try
                {
                    // The group id comes from the class's result member, not a parameter, and is
                    // sent as a query value.
                    int id = CheckData.Check_Int(result["id"]);
                    string sServiceUrl = Config.ServerURL + Config.OperatorGroupDeleteAPI + "?account=" + Config.AccountID
                        + "&id=" + id + "&mk=" + DateTime.Now.Ticks.ToString();
                    string sWebContent = Common.RequestCommon.HttpGetData(sServiceUrl, EnumKernelMethod.GetData.ToString());
                    // Here a reply equal to Config.successCode means the delete succeeded; any
                    // other reply, or an exception, leads to the failure alert.
                    if (string.Compare(Config.successCode, sWebContent) == 0)
                    {
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(LanguageReader.GetText(EnumLanguage.FailureSystemLog) + ex.ToString());
                }
                if (success == false)
                {
                    CommonFun.JSAlert(Browser.Chromium, LanguageReader.GetText(EnumLanguage.FailureSystemPrompt));
                    return;
                }
                // The same result object is handed back to DeleteAccreditGroupCallback, so the
                // page gets the id it asked to delete.
                CommonFun.JSExecuteCallback(Browser, "DeleteAccreditGroupCallback", result);
            };
            try
            {
                // fun, including its HTTP request, runs on the UI thread through BeginInvoke;
                // without a handle, or after disposal, nothing is sent and no callback happens.
                if (Browser.IsHandleCreated && Browser.IsDisposed == false)
                {
                    Browser.BeginInvoke(fun);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(LanguageReader.GetText(EnumLanguage.FailureSystemLog) + ex.ToString());
            }
        }

        /// <summary>
        /// 新增授权组
        /// </summary>
        public void add()
        {
            Action fun = delegate()
            {
                bool success = false;
                string msg = string.Empty;
                try
                {
                    JObject jData = new JObject(result);
                    string sServiceUrl = Config.ServerURL + Config.OperatorGroupSetAPI + "?account=" + Config.AccountID
                    + "&mk=" + DateTime.Now.Ticks.ToString();
                    // The whole result member is posted as compact JSON to OperatorGroupSetAPI,
                    // the same endpoint edit uses.
                    string param = JsonConvert.SerializeObject(result, Newtonsoft.Json.Formatting.None);
                    string sWebContent = Common.RequestCommon.HttpPost(sServiceUrl, param);
                    if (string.Compare(Config.successCode, sWebContent) == 0)
                    {
                        success = true;
                    }
                    else
                    {
                        // A reply other than Config.successCode is shown as a connection problem,
                        // while an exception below is shown as an upload failure; either text
                        // follows a colon after the failure prompt.
                        msg = LanguageReader.GetText(EnumLanguage.IOConnectionExceptionPrompt);
                    }
                }
                catch (Exception ex)
                {
                    msg = LanguageReader.GetText(EnumLanguage.FailureUploadInfoPrompt);
                    LogHelper.Log(LanguageReader.GetText(EnumLanguage.FailureSystemLog) + ex.ToString());
                }
                if (success == false)
                {
                    CommonFun.JSAlert(Browser.Chromium, LanguageReader.GetText(EnumLanguage.FailureSystemPrompt) + ":" + msg);
                    return;
                }
                else
                {
                    // Of the three methods that post or delete, only add writes an action log, and
                    // it does so before the page callback runs.
                    SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_kfyfz, EnumActionSub.add
                        , LanguageReader.GetText(EnumLanguage.AddReportActionLog));
                }
                // The page gets back the same result it submitted, not the server's reply.
                CommonFun.JSExecuteCallback(Browser, "SubmitAccreditGroupCallback", result);
                return;
            };
            try
            {
                if (Browser.IsHandleCreated && Browser.IsDisposed == false)
                {
                    Browser.BeginInvoke(fun);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(LanguageReader.GetText(EnumLanguage.FailureSystemLog) + ex.ToString());
            }
        }

        /// <summary>
        /// 修改授权组
        /// </summary>
        public void edit()
        {
            Action fun = delegate()
            {
                bool success = false;
                string msg = string.Empty;
                try
                {
                    // jData is a copy of result and is read only for its jGroup and jMenu
                    // properties.
                    JObject jData = new JObject(result);
                    string sServiceUrl = Config.ServerURL + Config.OperatorGroupSetAPI + "?account=" + Config.AccountID
                    + "&mk=" + DateTime.Now.Ticks.ToString();
                    // The body is assembled by hand as {"jGroup":...,"jMenu":...}, so any other
                    // property of result is not sent, and a missing jGroup or jMenu is sent as
                    // null.
                    string paras = "{\"jGroup\":" + JsonConvert.SerializeObject(jData["jGroup"], Newtonsoft.Json.Formatting.None)
                        + ",\"jMenu\":" + JsonConvert.SerializeObject(jData["jMenu"], Newtonsoft.Json.Formatting.None) + "}";
                    string sWebContent = Common.RequestCommon.HttpPost(sServiceUrl, paras);
                    if (string.Compare(Config.successCode, sWebContent) == 0)
                    {
                        success = true;
                    }
                    else
                    {
                        msg = LanguageReader.GetText(EnumLanguage.IOConnectionExceptionPrompt);
                    }
                }
                catch (Exception ex)
                {
                    msg = LanguageReader.GetText(EnumLanguage.FailureUploadInfoPrompt);
                    LogHelper.Log(LanguageReader.GetText(EnumLanguage.FailureSystemLog) + ex.ToString());
                }
                if (success == false)
                {
                    CommonFun.JSAlert(Browser.Chromium, LanguageReader.GetText(EnumLanguage.FailureSystemPrompt) + ":" + msg);
                    return;
                }
                // Unlike add, a successful edit writes no action log before calling back.
                CommonFun.JSExecuteCallback(Browser, "EditAccreditGroupCallback", result);
                return;
            };
            try
            {
                if (Browser.IsHandleCreated && Browser.IsDisposed == false)
                {
                    Browser.BeginInvoke(fun);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(LanguageReader.GetText(EnumLanguage.FailureSystemLog) + ex.ToString());
            }
        }

        #region 下拉框获取　

        /// <summary>
        /// 获取列表数据
        /// </summary>
        public void GetListData()
        {
            Action action = delegate()
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                foreach (JProperty child in result.Properties())
                {
                    dic.Add(child.Name, child.Value.ToString());
                }
                // A type of "1" adds do=1 to the query; any other value uses the plain URL.
                string type = CheckData.Check_String(result["type"]);
                // Unlike GetList, this URL carries no mk tick value.
                string sServiceUrl = Config.ServerURL + Config.GetOperatorGroupDropDownAPI + "?account=" + Config.AccountID;
                if (string.Compare(type, "1") == 0)
                    sServiceUrl = Config.ServerURL + Config.GetOperatorGroupDropDownAPI + "?account=" + Config.AccountID + "&do=1";
                string sWebContent = Common.RequestCommon.HttpGetData(sServiceUrl, EnumKernelMethod.GetData.ToString(), dic);
                if (string.Compare(Config.successCode, sWebContent) != 0)
                {
                    try
                    {
                        // roleid is the only column typed as int; the other four take the default
                        // string type.
                        DataTable dt = new DataTable();
                        dt.Columns.AddRange(new DataColumn[]{
                            new DataColumn("operatorid"),new DataColumn("operatorname"),new DataColumn("roleid",typeof(int)),
                            new DataColumn("groupid"),new DataColumn("maxreception")});
                        OperatorGroupItem item = JsonConvert.DeserializeObject<OperatorGroupItem>(sWebContent);
                        // Each SimpleOperatorItem in item.Data becomes one row, filled by column
                        // index in the order the columns were added.
                        foreach (SimpleOperatorItem info in item.Data)
                        {
                            DataRow dr = dt.NewRow();
                            dr[0] = info.operatorid;
                            dr[1] = info.operatorname;
                            dr[2] = info.roleid;
                            dr[3] = info.groupid;
                            dr[4] = info.maxreception;
                            dt.Rows.Add(dr);
                        }
                        // The page receives both the raw reply text under Result and the built
                        // table under Data.
                        Dictionary<string, object> dicCallback = new Dictionary<string, object>();
                        dicCallback.Add("Result", sWebContent);
                        dicCallback.Add("Data", dt);
                        CommonFun.JSExecuteCallback(Browser.Chromium, "GetOperatorGroupCallback", dicCallback);
                        // Returning here is the only way to skip the failure alert. A reply equal
                        // to Config.successCode, or any exception while building the table, falls
                        // through to it.
                        return;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log(LanguageReader.GetText(EnumLanguage.FailureSystemLog) + ex.ToString());
                    }
                }
                // Reached when the reply equals Config.successCode or the table could not be
                // built.
                CommonFun.JSAlert(Browser.Chromium, LanguageReader.GetText(EnumLanguage.FailureSystemPrompt));
            };
            // The request, parsing and callback all run inside the action passed here together
            // with the form that holds this control.
            FormCommonHelper.AsyncAction(FindForm(), action);
        }
        #endregion
    }
}
