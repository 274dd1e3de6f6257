/*
 * Exposes a GetData and a SaveData function to page script in the embedded Chromium view of the
 * settings form, backing a page for a fixed set of eleven invitation parameters. Each call does
 * its form round trip on a background delegate, so the browser's call returns at once. The outcome
 * reaches the page later through the main frame's Callback or Callback2 script function,
 * marshalled onto the form's thread. GetData stores the parameters it fetched in ListSetting,
 * which GetSetting then searches by name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public class JsInviteObject : JSObject
    {
        #region 变量
        /// <summary>
        /// 系统参数列表
        /// </summary>
        List<SettingParam> ListSetting = null;

        /// <summary>
        /// WEB前端界面
        /// </summary>
        Forms.frmSetting frm_WEB;
        #endregion

        #region 私有方法
        /// <summary>
        /// 读取系统参数
        /// </summary>
        /// <param name="name">参数名称</param>
        /// <returns></returns>
        SettingParam GetSetting(string name)
        {
            // Makes lookups before any successful fetch return null, which callers turn into an
            // empty string.
            if (ListSetting == null)
            {
                return null;
            }
            // Matching is case-sensitive, and only the first entry wins if a name appears twice.
            return ListSetting.Find(a => string.Compare(a.paramname, name) == 0);
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// javascript对象构造函数
        /// </summary>
        /// <param name="frm">WEB前端界面</param>
        internal JsInviteObject(Forms.frmSetting frm)
        {
            frm_WEB = frm;
            // These names are what page script calls; both handlers return nothing synchronously
            // to the caller.
            AddFunction("GetData").Execute += new CfrV8HandlerExecuteEventHandler(GetData);
            AddFunction("SaveData").Execute += new CfrV8HandlerExecuteEventHandler(SaveData);
            ListSetting = null;
        }

        /// <summary>
        /// 读取配置后回调
        /// </summary>
        /// <param name="sender">执行的对象</param>
        /// <param name="e">参数</param>
        void GetData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Runs on a thread-pool thread via BeginInvoke with no callback, so the form call
            // below does not block the browser.
            new Action(delegate
            {
                try
                {
                    List<SettingParam> list = new List<SettingParam>();
                    // Only the names are filled in; the request asks the form for these eleven
                    // parameters with language none.
                    list.Add(new SettingParam() { paramname = "ckxq", lng = EnumLng.none.ToString() });
                    list.Add(new SettingParam() { paramname = "ckcynr", lng = EnumLng.none.ToString() });
                    list.Add(new SettingParam() { paramname = "txdh", lng = EnumLng.none.ToString() });
                    list.Add(new SettingParam() { paramname = "yhlb", lng = EnumLng.none.ToString() });
                    list.Add(new SettingParam() { paramname = "yhlb_nr", lng = EnumLng.none.ToString() });
                    list.Add(new SettingParam() { paramname = "yhlb_jj", lng = EnumLng.none.ToString() });
                    list.Add(new SettingParam() { paramname = "yhlb_dh", lng = EnumLng.none.ToString() });
                    list.Add(new SettingParam() { paramname = "dmbdqx", lng = EnumLng.none.ToString() });
                    list.Add(new SettingParam() { paramname = "dmbjj", lng = EnumLng.none.ToString() });
                    list.Add(new SettingParam() { paramname = "dmbdh", lng = EnumLng.none.ToString() });
                    list.Add(new SettingParam() { paramname = "ckxqsztx", lng = EnumLng.none.ToString() });
                    string c = frm_WEB.GetSettings(list, 1);
                    bool success = false;
                    JObject data = new JObject();
                    // A reply of exactly "success" is never parsed, so success stays false and the
                    // page gets the error message.
                    if (string.Compare("success", c) != 0)
                    {
                        JObject r = JsonConvert.DeserializeObject(c) as JObject;
                        // The settings are read only when Check_Bool on the reply's success field
                        // returns false.
                        if (!CheckData.Check_Bool(r["success"]))
                        {
                            ListSetting = JsonConvert.DeserializeObject<List<SettingParam>>(r["data"].ToString());
                            if (ListSetting != null)
                            {
                                // Every requested key is added even when missing from the reply,
                                // with an empty string, so the page always receives all eleven
                                // keys on success.
                                SettingParam set = GetSetting("ckxq");
                                data.Add("ckxq", set != null ? set.paramvalue : "");
                                set = GetSetting("ckcynr");
                                data.Add("ckcynr", set != null ? set.paramvalue : "");
                                set = GetSetting("txdh");
                                data.Add("txdh", set != null ? set.paramvalue : "");
                                set = GetSetting("yhlb");
                                data.Add("yhlb", set != null ? set.paramvalue : "");
                                set = GetSetting("yhlb_nr");
                                data.Add("yhlb_nr", set != null ? set.paramvalue : "");
                                set = GetSetting("yhlb_jj");
                                data.Add("yhlb_jj", set != null ? set.paramvalue : "");
                                set = GetSetting("yhlb_dh");
                                data.Add("yhlb_dh", set != null ? set.paramvalue : "");
                                set = GetSetting("dmbdqx");
                                data.Add("dmbdqx", set != null ? set.paramvalue : "");
                                set = GetSetting("dmbjj");
                                data.Add("dmbjj", set != null ? set.paramvalue : "");
                                set = GetSetting("dmbdh");
                                data.Add("dmbdh", set != null ? set.paramvalue : "");
                                set = GetSetting("ckxqsztx");
                                data.Add("ckxqsztx", set != null ? set.paramvalue : "");
                                success = true;
                            }
                        }
                    }
                    //回调方法
                    if (frm_WEB.IsHandleCreated && frm_WEB.IsDisposed == false)
                    {
                        // Moves the script calls onto the form's thread before touching the
                        // Chromium control.
                        frm_WEB.BeginInvoke(new MethodInvoker(delegate
                        {
                            if (success)
                            {
                                CfxFrame frame = frm_WEB.Chromium.Browser.GetFrame(JSContext.MainFrameName);
                                // Serializes the collected values as one compact JSON object and
                                // passes it straight into the page's Callback, e.g.
                                // MainFrameName.Callback({"ckxq":"…",…}).
                                frame.ExecuteJavaScript(JSContext.MainFrameName + ".Callback(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                            }
                            else
                            {
                                frm_WEB.Chromium.ExecuteJavascript(JSContext.MainFrameName + ".Callback2(\"" + ("系统参数获取错误") + "\")");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("GetData:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 系统数据保存
        /// </summary>
        /// <param name="sender">执行对象</param>
        /// <param name="e">参数</param>
        void SaveData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Parsing happens on the browser's calling thread, before the background work
                // starts, so bad JSON is caught by the outer handler.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    // A null parse result ends the call silently, with no message to the page.
                    return;
                }
                new Action(delegate
                {
                    try
                    {
                        List<object> list = new List<object>();
                        // The page's object is sent as the single element of the update list.
                        list.Add(data);
                        string s = frm_WEB.UpdateSettings(list, 1);
                        bool success = false;
                        // Uses the same reply handling as GetData: an exact "success" string
                        // counts as failure, otherwise success is the negation of Check_Bool on
                        // the reply's success field.
                        if (string.Compare("success", s) != 0)
                        {
                            JObject r = JsonConvert.DeserializeObject(s) as JObject;
                            success = !CheckData.Check_Bool(r["success"]);
                        }
                        //回调方法
                        if (frm_WEB.IsHandleCreated && frm_WEB.IsDisposed == false)
                        {
                            frm_WEB.BeginInvoke(new MethodInvoker(delegate
                            {
                                if (success)
                                {
                                    frm_WEB.Chromium.ExecuteJavascript(JSContext.MainFrameName + ".Callback2(\"" + ("保存成功") + "\")");
                                    // The action log is written only after a successful save,
                                    // carrying the submitted list as compact JSON.
                                    SynchCommonData.ReportActionLog(Code.EnumActionModule.szzx, EnumActionKind.szzx_dhzdyq, EnumActionSub.update, "修改自动邀请系统参数", JsonConvert.SerializeObject(list, Formatting.None));
                                }
                                else
                                {
                                    frm_WEB.Chromium.ExecuteJavascript(JSContext.MainFrameName + ".Callback2(\"" + ("保存失败") + "\")");
                                }
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("SaveData:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveData:" + ex.ToString());
            }
        }
        #endregion
    }
}
