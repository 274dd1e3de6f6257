/*
 * Lets page script in an embedded Chromium browser read and write application settings through the
 * owning settings form. The constructor registers three script-callable functions. Each handler
 * parses its argument and hands the work to a background delegate, so the script call returns at
 * once. The background step calls the form's UpdateSettings or GetSettings and checks the JSON
 * reply. It then switches to the form's UI thread to report back into the page, either through
 * doResponseCallBack or through a postMessage to an inner iframe.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// js调本地代码接口对象
    /// </summary>
    public class JsSurveyFormObject : JSObject
    {
        /// <summary>
        /// The form that owns the browser; every background step goes through it for settings
        /// access and page updates.
        /// </summary>
        frmSetting FormRef { get; set; }
        /// <summary>
        /// Overwritten on each successful fetch in Run_ChangeMainpage, from a background thread;
        /// nothing else in this class reads it.
        /// </summary>
        List<SettingParam> settingParams = null;

        internal JsSurveyFormObject(frmSetting frm)
        {
            // The string given to AddFunction is the name page script calls, so renaming it breaks
            // callers in the page.
            this.AddFunction("SetSqlitePython").Execute += new CfrV8HandlerExecuteEventHandler(SetSqlitePython);

            #region 定义所运行js对象
            

            //设置单个参数
            this.AddFunction("setSingleSettingParam").Execute += new CfrV8HandlerExecuteEventHandler(setSingleSettingParam);
            //改变主页为
            this.AddFunction("doChangeMainpage").Execute += new CfrV8HandlerExecuteEventHandler(ChangeMainpage);

            #endregion

            FormRef = frm;
        }

        /// <summary>
        /// 批量更新参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetSqlitePython(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The first argument must be a JSON array string; a missing argument or an object
                // string throws, and the exception is only logged.
                var array = JsonConvert.DeserializeObject<JArray>(e.Arguments[0].ToString());
                if (array == null || array.Count == 0)
                {
                    return;
                }
                // Runs on a thread-pool thread, so no value is returned to the script call; the
                // page learns the outcome later through doResponseCallBack.
                new Action(() => Run_SetSqlitePython(array)).BeginInvoke(null, null);
            }
            catch (Exception err)
            {
                LogHelper.Log("SetSqlitePython:" + err.ToString());
            }
        }

        private void Run_SetSqlitePython(JArray array)
        {
            try
            {
                List<object> list = new List<object>();
                // UpdateSettings takes a List<object>, so each token is copied in unchanged.
                foreach (JToken obj in array)
                {
                    list.Add(obj);
                }
                string json = FormRef.UpdateSettings(list, 1);
                bool success = false;

                JObject data = null;
                // A reply of exactly "{" counts as failure without parsing. Any other reply must
                // parse to a JSON object, or indexing data throws and no callback is sent. Success
                // means Check_Bool on "error" is false.
                if (json.CompareTo("{") != 0)
                {
                    data = JsonConvert.DeserializeObject(json) as JObject;
                    if (!CheckData.Check_Bool(data["error"]))
                    {
                        success = true;
                    }
                }

                // Calling BeginInvoke on a form with no handle, or one already disposed, would
                // throw, so the result is dropped instead.
                if (!FormRef.IsHandleCreated || FormRef.IsDisposed)
                {
                    return;
                }
                // Moves the browser calls and the log call onto the form's UI thread.
                FormRef.BeginInvoke(new Action(() =>
                {
                    if (!success)
                    {
                        FormRef.Chromium.ExecuteJavascript(string.Format("doResponseCallBack('{0}','{1}');", "fail", "更新参数失败"));
                        return;
                    }

                    FormRef.Chromium.ExecuteJavascript(string.Format("doResponseCallBack('{0}','{1}');", "success", "更新参数成功"));

                    // The action log is written only on success, after the page has been told.
                    SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_xqbd, EnumActionSub.update, "同步参数", "");
                }));
            }
            catch (Exception err)
            {
                LogHelper.Log("SetSqlitePython:" + err.ToString());
            }
        }
        private void setSingleSettingParam(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A JSON literal null gives a null JObject, which is ignored; a non-object
                // argument throws and is logged.
                var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                new Action(() => Run_setSingleSettingParam(data)).BeginInvoke(null, null);
            }
            catch (Exception err)
            {
                LogHelper.Log("setExitMainpageParam:" + err.ToString());
            }
        }

        private void Run_setSingleSettingParam(JObject data)
        {
            try
            {
                List<object> list = new List<object>();
                // Wrapping the single object in a one-item list reuses the batch UpdateSettings
                // path unchanged.
                list.Add(data);
                string text = FormRef.UpdateSettings(list, 1);

                bool success = false;
                JObject result = null;
                if (text.CompareTo("{") != 0)
                {
                    result = JsonConvert.DeserializeObject(text) as JObject;
                    if (CheckData.Check_Bool(result["error"]) == false)
                    {
                        success = true;
                    }
                }

                if (!FormRef.IsHandleCreated || FormRef.IsDisposed)
                {
                    return;
                }

                FormRef.BeginInvoke(new Action(() =>
                {
                    if (!success)
                    {
                        FormRef.Chromium.ExecuteJavascript(string.Format("doResponseCallBack('{0}','{1}');", "fail", "更新参数失败"));
                        return;
                    }
                    FormRef.Chromium.ExecuteJavascript("doResponseCallBack('success','更新参数成功');");

                    SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_xqbd, EnumActionSub.update, "同步参数", "");
                }));
            }
            catch (Exception err)
            {
                LogHelper.Log("setExitMainpageParam:" + err.ToString());
            }
        }

        private void ChangeMainpage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Takes no script arguments; all work happens in the background delegate.
            new Action(Run_ChangeMainpage).BeginInvoke(null, null);
        }

        private void Run_ChangeMainpage()
        {
            try
            {
                // Names the nine parameters to fetch. The same list is later passed to
                // ParamsToJObject so the fetched values can be arranged against it.
                List<SettingParam> list = new List<SettingParam>();
                list.Add(new SettingParam() { paramname = "param1", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam() { paramname = "param2", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam() { paramname = "param3", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam() { paramname = "param4", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam() { paramname = "param5", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam() { paramname = "param6", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam() { paramname = "param7", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam() { paramname = "param8", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam() { paramname = "param9", lng = EnumLng.none.ToString() });
                string text = FormRef.GetSettings(list, 1);

                var success = false;
                JObject data = null;
                JObject result = null;
                if (text.CompareTo("{") != 0)
                {
                    result = JsonConvert.DeserializeObject(text) as JObject;
                    if (!CheckData.Check_Bool(result["error"]))
                    {
                        // The "data" field must hold an array of SettingParam; if it is missing,
                        // ToString throws and the whole request is only logged.
                        settingParams = JsonConvert.DeserializeObject<List<SettingParam>>(result["data"].ToString());
                        if (settingParams != null)
                        {
                            data = FormRef.ParamsToJObject(list, settingParams);
                            success = true;
                        }
                    }
                }

                if (!FormRef.IsHandleCreated || FormRef.IsDisposed)
                {
                    return;
                }

                FormRef.BeginInvoke(new Action(() =>
                {
                    if (!success)
                    {
                        FormRef.Chromium.ExecuteJavascript(string.Format("doResponseCallBack('{0}','{1}');", "fail", "获取参数失败"));
                        return;
                    }
                    // On success no doResponseCallBack is sent. The result goes to the first
                    // iframe inside the frame named "mainframe". The data is serialized compactly,
                    // then JsonConvert.ToString with '\'' wraps it as an escaped single-quoted JS
                    // literal. For example, {"a":"x"} arrives as the string '{"a":"x"}' in param1,
                    // which the receiver must parse itself.
                    FormRef.Chromium.Browser.GetFrame("mainframe").ExecuteJavaScript(@"document.getElementsByTagName(""iframe"")[0].contentWindow.postMessage( {
                    type: 'SettingMainFormData: ',
                    param1: " + JsonConvert.ToString(JsonConvert.SerializeObject(data, Formatting.None), '\'') + ",   }, '*');");
                }));
            }
            catch (Exception err)
            {
                // Failures here, including a null reply from GetSettings, are only logged; the
                // page gets no fail callback.
                LogHelper.Log("changemainpage:" + err.ToString());
            }
        }


    }
}
