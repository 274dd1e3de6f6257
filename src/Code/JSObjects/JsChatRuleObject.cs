/*
 * Connects a settings page in the embedded Chromium browser to the settings form: the page calls
 * Soft_GetValue to load chat rule values and Soft_Save to store them. Both handlers return at once
 * and run the form's settings call on a thread-pool delegate. They then switch to the form's UI
 * thread with BeginInvoke to run page script: setValue or showSuccess on success, showError
 * otherwise. Exceptions on either path are logged, not rethrown.
 */
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsChatRuleObject : JSObject
    {
        private frmSetting frm;
        /// <summary>
        /// Holds the parameter list from the last load reply whose status check passed; it stays
        /// null until then.
        /// </summary>
        private List<SettingParam> _CheckBox;

        /// <summary>
        /// Registers the two functions the page script can call; each call raises Execute on the V8
        /// handler thread.
        /// </summary>
        internal JsChatRuleObject(frmSetting frm)
        {
            this.frm = frm;
            _CheckBox = null;

            JSFunction function = this.AddFunction("Soft_GetValue");
            function.Execute += GetValue;

            function = this.AddFunction("Soft_Save");
            function.Execute += Save;
        }

        /// <summary>
        /// 获取配置值
        /// </summary>
        private void GetValue(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Returns to the V8 callback at once, so the page gets its answer later by script
            // call, not as a return value.
            new Action(LoadSettings).BeginInvoke(null, null);
        }

        private void LoadSettings()
        {
            try
            {
                bool success;
                JObject data;
                // Thirteen named parameters are requested, all with the none language value.
                List<SettingParam> p = new List<SettingParam>();
                p.Add(new SettingParam() { paramname = "ApplicationType", lng = EnumLng.none.ToString() });
                p.Add(new SettingParam() { paramname = "SystemMsg", lng = EnumLng.none.ToString() });
                p.Add(new SettingParam() { paramname = "SystemBgImg", lng = EnumLng.none.ToString() });
                p.Add(new SettingParam() { paramname = "ImgHead", lng = EnumLng.none.ToString() });
                p.Add(new SettingParam() { paramname = "SendToAll", lng = EnumLng.none.ToString() });
                p.Add(new SettingParam() { paramname = "TalkToAll", lng = EnumLng.none.ToString() });
                p.Add(new SettingParam() { paramname = "OpenSessionCount", lng = EnumLng.none.ToString() });
                p.Add(new SettingParam() { paramname = "WinTextTitle", lng = EnumLng.none.ToString() });
                p.Add(new SettingParam() { paramname = "TextReview", lng = EnumLng.none.ToString() });
                p.Add(new SettingParam() { paramname = "ChatRuleParam10", lng = EnumLng.none.ToString() });
                p.Add(new SettingParam() { paramname = "ChatRuleParam11", lng = EnumLng.none.ToString() });
                p.Add(new SettingParam() { paramname = "ChatRuleParam12", lng = EnumLng.none.ToString() });
                p.Add(new SettingParam() { paramname = "ChatRuleParam13", lng = EnumLng.none.ToString() });

                // The reply text is parsed below as a JSON object with status and result fields.
                string str = frm.GetSettings(p, 1L);

                success = false;
                JObject jobject = null;
                data = null;
                if (string.Compare("success", str) != 0)
                {
                    jobject = JsonConvert.DeserializeObject(str) as JObject;
                    // A status for which Check_Bool gives false counts as success; otherwise data
                    // stays null and the page is told loading failed.
                    if (!CheckData.Check_Bool(jobject["status"]))
                    {
                        this._CheckBox = JsonConvert.DeserializeObject<List<SettingParam>>(jobject["result"].ToString());
                        if (this._CheckBox != null)
                        {
                            // ParamsToJObject combines the requested names with the returned
                            // values into the object handed to setValue.
                            data = frm.ParamsToJObject(p, this._CheckBox);
                            success = true;
                        }
                    }
                }

                // Control.BeginInvoke needs a created window handle, so if the form is closed or
                // not yet shown the result is dropped silently.
                if (frm.IsHandleCreated && !frm.IsDisposed)
                {
                    frm.BeginInvoke(new Action(delegate ()
                    {
                        if (success)
                        {
                            // Formatting.None gives compact JSON, inserted directly as the
                            // argument of setValue in the frame named main.
                            frm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("setValue(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                        }
                        else
                        {
                            frm.Chromium.ExecuteJavascript("showError('" + MessageText.LoadFailed() + "');");
                        }
                    }));
                }
            }
            catch (Exception t)
            {
                LogHelper.Log("JsSettingObject GetValue\n" + t.ToString());
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        private void Save(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The page passes the settings as JSON text in its first argument; a missing
                // argument or bad JSON throws here and is only logged.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                // A JSON null from the page leaves nothing to save, and the page gets no reply.
                if (data == null)
                {
                    return;
                }

                // The parsed object is captured by this delegate and sent from a thread-pool
                // thread, keeping the V8 callback short.
                new Action(delegate ()
                {
                    try
                    {
                        bool success;
                        List<object> p = new List<object>();
                        // The whole object goes as the only item of the update list.
                        p.Add(data);

                        string str = frm.UpdateSettings(p, 1L);

                        success = false;
                        JObject jobject = null;
                        string Result = string.Empty;
                        if (string.Compare("success", str) != 0)
                        {
                            jobject = JsonConvert.DeserializeObject(str) as JObject;
                            // As with loading, a status for which Check_Bool gives false means the
                            // save went through.
                            if (!CheckData.Check_Bool(jobject["status"]))
                            {
                                success = true;
                            }
                            else
                            {
                                Result = CheckData.Check_String(jobject["message"]);
                            }
                        }

                        // Same handle check as loading: without a live form the outcome is not
                        // shown to the page.
                        if (frm.IsHandleCreated && !frm.IsDisposed)
                        {
                            frm.BeginInvoke(new Action(delegate ()
                            {
                                if (success)
                                {
                                    frm.Chromium.ExecuteJavascript("showSuccess('" + MessageText.SaveSucceeded() + "');");
                                }
                                else
                                {
                                    frm.Chromium.ExecuteJavascript("showError('" + MessageText.SaveFailed() + "');");
                                }
                            }));
                        }
                    }
                    catch (Exception t)
                    {
                        LogHelper.Log("JsSettingObject Save\n" + t.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception t)
            {
                // Only errors before the background work starts reach this catch; errors on the
                // background thread are logged by the inner one.
                LogHelper.Log("JsSettingObject Save\n" + t.ToString());
            }
        }
    }
}
