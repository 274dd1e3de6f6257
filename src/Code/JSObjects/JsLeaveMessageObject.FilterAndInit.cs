/*
 * Serves the page script's calls for the message list. A filter call stores the requested page
 * index, then fetches that page in the background and returns it to the script. An init call first
 * sends the same kind of request and runs the page's init function only if the reply reports
 * success and permission. Both requests share the date-range fields and add the operator id when
 * the k46 permission is held. Both then return to the form's UI thread through Invoke before
 * running JavaScript, skipping this once the handle is gone or disposed. Errors are caught and
 * logged.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Dialogs;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 【接口】获取留言列表,标记已读,删除
    /// </summary>
    public partial class JsLeaveMessageObject : JSObject
    {
        /// <summary>
        /// 【接口】
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void JS_SetFilterCondition(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Only the first argument is read; with no arguments the call does nothing.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The argument's string form must parse as a JSON object; an empty object or
                    // JSON null ends the call before any request is made.
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null || data.Count == 0)
                    {
                        return;
                    }
                    int pageindex = CheckData.Check_Int(data[KeyConst.KEY_PAGE_INDEX]);
                    // The field update and the HTTP request run on a thread-pool thread through
                    // delegate BeginInvoke, so the script call returns at once; PxMmYriTwAf is set
                    // before Process reads it inside the same delegate.
                    new Action(() =>
                    {
                        PxMmYriTwAf = pageindex;
                        Process();
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("【接口】直播间会话数据，数据格式有问题 :" + ex.ToString());
            }

            return;
        }

        /// <summary>
        /// 弹出开发调试工具
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void JS_DevelopmentDebug(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            qO6mY7yYdnX.ShowDevTools();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void JS_Init(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The try only covers starting the background work; errors raised inside
                // InitProcess are caught and logged there.
                new Action(InitProcess).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("【接口】初始化数据失败 :" + ex.ToString());
            }
            return;
        }
        /// <summary>
        /// 初始化触发
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void Init()
        {
            // Config.JsonData is inserted as raw text, so it must already be a valid JavaScript
            // expression, giving a call shaped like name({...}). Only InitProcess calls this, from
            // the UI thread.
            qO6mY7yYdnX.Chromium.ExecuteJavascript(string.Format("{0}({1})", KeyConst.JS_INIT_LEAVEMESSAGE, Config.JsonData));
        }

        /// <summary>
        /// 获取列表及授权权限
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void Process()
        {
            try
            {
                // The query carries the page index, both dates in DATE_FORMAT_NORMAL, the fixed
                // action value and the status taken from QI9mYgpaxVr.
                Dictionary<string, string> dici = new Dictionary<string, string>();
                dici.Add(KeyConst.REQUEST_PAGEINDEX_NAME, PxMmYriTwAf.ToString());
                dici.Add(KeyConst.REQUEST_DATEBEGIN_NAME, MyrmYupOeJj.ToString(KeyConst.DATE_FORMAT_NORMAL));
                dici.Add(KeyConst.REQUEST_DATEEND_NAME, jLFmYPcPnxK.ToString(KeyConst.DATE_FORMAT_NORMAL));
                dici.Add(KeyConst.REQUEST_ACTION_NAME, KeyConst.REQUEST_ACTION_VALUE_5);
                dici.Add(KeyConst.REQUEST_STATUS_NAME, QI9mYgpaxVr.ToString());
                // The operator id is sent only when the k46 permission is held.
                bool authFlag = CommonHelper.JudgeAuth(Config.Permission, EnumOperatorPermission.k46);
                if (authFlag)
                {
                    dici.Add(KeyConst.REQUEST_OPERATORID_NAME, Config.OperatorID.ToString());
                }
                // Appending the current Ticks as the last path segment gives each request a
                // different URL.
                string url = Config.ServerURL + KeyConst.LEAVEMESSAGE_URL + Config.AccountID + "/" + DateTime.Now.Ticks;
                string valueString = RequestCommon.HttpGetData(url, KeyConst.REQUEST_ENCODING, dici);
                bool success = false;
                string msgString = string.Empty;
                List<LeaveMessageItem> li = null;
                int val = 0;
                // A reply that is not a JSON object leaves jo null, so the next line throws; the
                // catch logs it and the script is not called.
                JObject jo = JsonConvert.DeserializeObject(valueString) as JObject;
                // Any nonzero success value counts as success.
                bool flag = CheckData.Check_Int(jo[KeyConst.KEY_SUCCESS]) == 0 ? false : true;
                if (flag)
                {
                    // When the no-permission flag is true, success stays false and li stays null,
                    // so the script receives a null result and a count of 0.
                    bool hasPermission = !CheckData.Check_Bool(jo[KeyConst.KEY_NO_PERMISSION]);
                    if (hasPermission)
                    {
                        success = true;
                        li = JsonConvert.DeserializeObject<List<LeaveMessageItem>>(jo[KeyConst.KEY_RESULT].ToString());
                        val = CheckData.Check_Int(jo[KeyConst.KEY_COUNT]);
                        // yFemYDQj8Kx receives the list before it is serialized below, so any
                        // changes it makes to the items show up in the payload.
                        yFemYDQj8Kx(li);
                    }
                    else
                    {
                        msgString = CheckData.Check_String(jo[KeyConst.KEY_MSG]);
                    }
                }
                // The script payload echoes the status, and the action field is fixed at 1.
                JObject result = new JObject();
                result[KeyConst.REQUEST_STATUS_NAME] = QI9mYgpaxVr;
                result[KeyConst.KEY_RESULT] = li == null ? null : JToken.FromObject(li);
                result[KeyConst.KEY_COUNT] = val;
                result[KeyConst.REQUEST_ACTION_NAME] = 1;
                // Invoke throws on a control with no handle or one that is disposed, so the update
                // is dropped in those cases.
                if (!qO6mY7yYdnX.IsHandleCreated || qO6mY7yYdnX.IsDisposed)
                {
                    return;
                }
                qO6mY7yYdnX.Invoke(new Action(() =>
                {
                    // The first script argument is the literal true or false in lowercase and the
                    // second is the payload JSON, for example name(true,{...}).
                    qO6mY7yYdnX.Chromium.ExecuteJavascript(string.Format("{0}({1},{2})", KeyConst.JS_GET_LEAVEMESSAGE, success.ToString().ToLower(), result.ToString()));
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("【接口】获取留言失败处理 :" + ex.ToString());
            }
        }

        /// <summary>
        /// 初始化请求
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void InitProcess()
        {
            try
            {
                // The parameters match Process except that there is no page index or status.
                Dictionary<string, string> dici = new Dictionary<string, string>();
                dici.Add(KeyConst.REQUEST_ACTION_NAME, KeyConst.REQUEST_ACTION_VALUE_5);
                dici.Add(KeyConst.REQUEST_DATEBEGIN_NAME, MyrmYupOeJj.ToString(KeyConst.DATE_FORMAT_NORMAL));
                dici.Add(KeyConst.REQUEST_DATEEND_NAME, jLFmYPcPnxK.ToString(KeyConst.DATE_FORMAT_NORMAL));
                bool authFlag = CommonHelper.JudgeAuth(Config.Permission, EnumOperatorPermission.k46);
                if (authFlag)
                {
                    dici.Add(KeyConst.REQUEST_OPERATORID_NAME, Config.OperatorID.ToString());
                }
                string url = Config.ServerURL + KeyConst.LEAVEMESSAGE_URL + Config.AccountID + "/" + DateTime.Now.Ticks;
                string valueString = RequestCommon.HttpGetData(url, KeyConst.REQUEST_ENCODING, dici);
                bool success = false;
                string msgString = string.Empty;
                JObject jo = JsonConvert.DeserializeObject(valueString) as JObject;
                bool flag = CheckData.Check_Int(jo[KeyConst.KEY_SUCCESS]) == 0 ? false : true;
                if (flag)
                {
                    bool hasPermission = !CheckData.Check_Bool(jo[KeyConst.KEY_NO_PERMISSION]);
                    if (hasPermission)
                    {
                        success = true;
                    }
                    else
                    {
                        msgString = CheckData.Check_String(jo[KeyConst.KEY_MSG]);
                    }
                }
                if (!qO6mY7yYdnX.IsHandleCreated || qO6mY7yYdnX.IsDisposed)
                {
                    return;
                }
                // Init runs only when the reply reported success and did not set the no-permission
                // flag; otherwise the page gets no call at all.
                qO6mY7yYdnX.Invoke(new Action(() =>
                {
                    if (success)
                    {
                        Init();
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("【接口】初始化数据失败 :" + ex.ToString());
            }
        }
    }
}
