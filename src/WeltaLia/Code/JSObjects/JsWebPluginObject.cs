/*
 * Reads groups of plugin settings through the browser host and hands them back to page JavaScript
 * as a JSCallbackResult. Each of the four private methods builds its own list of setting keys and
 * passes it to m_Browser.GetSettings. It then parses the returned JSON, and when the "3_1" flag is
 * false it deserializes "value" into the shared field IYYmNNWmPc3 before passing that and the key
 * list to m_Browser.ParamsToJObject. Because every method assigns IYYmNNWmPc3, the field holds
 * whatever the most recent read stored. The callback is marshalled onto the browser control's
 * thread, and no callback is sent if the control has no handle, is disposed, or an exception is
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Chromium.WebBrowser;
using Chromium.Remote;
using WeltaLia.Code.Models;
using Newtonsoft.Json.Linq;
using WeltaLia.Code.Helpers;

namespace WeltaLia.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
        /// <summary>
        /// Requests twelve keys, the widest set here, covering game_code, parent_domain, game_wh,
        /// token, one_record, pin_lock and param_7 through param_12.
        /// </summary>
        private void Init()
        {
            try
            {
                // Every entry sets only key and lng, with lng always EnumLng.none. The same list
                // instance is later passed to ParamsToJObject, so a key added here is both
                // requested and handed on with the results.
                List<SettingParam> list = new List<SettingParam>();
                list.Add(new SettingParam { key = "kylin.plugin_param.game_code", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.parent_domain", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.game_wh", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.token", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.one_record", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.pin_lock", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.param_7", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.param_8", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.param_9", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.param_10", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.param_11", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.param_12", lng = EnumLng.none.ToString() });
                // The reply is text expected to hold JSON; an empty string skips parsing entirely,
                // leaving success false and data null.
                string settingsInfo = this.m_Browser.GetSettings(list, 3L);
                bool success = false;
                JObject jobj = null;
                object data = null;
                if (string.Compare("", settingsInfo) != 0)
                {
                    jobj = JToken.Parse(settingsInfo) as JObject;
                    // The value is used only when the flag under "3_1" is false; when it is true
                    // the callback still fires, but with success false and data null.
                    if (!(bool)jobj["3_1"])
                    {
                        // The "value" token is turned back into text and deserialized into the
                        // shared field, replacing whatever an earlier call stored there.
                        IYYmNNWmPc3 = JsonConvert.DeserializeObject<List<SettingParam>>(jobj["value"].ToString());
                        if (IYYmNNWmPc3 != null)
                        {
                            // This is the only place success becomes true, and it needs both a
                            // false flag and a non-null deserialized list.
                            data = this.m_Browser.ParamsToJObject(list, IYYmNNWmPc3);
                            success = true;
                        }
                    }
                }
                // Control.Invoke throws on a control that has no handle or is disposed, so the
                // method returns here instead, and JavaScript receives no callback.
                if (!this.m_Browser.IsHandleCreated || this.m_Browser.IsDisposed)
                {
                    return;
                }
                // Invoke runs the delegate on the thread that owns the browser control and blocks
                // until it finishes. The delegate reads the success and data locals captured from
                // this method.
                this.m_Browser.Invoke(new Action(delegate ()
                {
                    JavaScriptCallback(new JSCallbackResult()
                    {
                        success = success,

                        data = data
                    });
                }));
            }
            catch (Exception err)
            {
                // Failures in parsing, deserializing, reading the "3_1" flag or invoking all end
                // here after logging, and no callback is sent.
                Loger.DLLLogError("Cef_AccountInfos Error:" + err.ToString());
            }
        }

        /// <summary>
        /// Follows the same read-and-report path as Init, limited to the game_wh and token keys.
        /// </summary>
        private void GetGameAccountInfo()
        {
            try
            {
                List<SettingParam> list = new List<SettingParam>();
                list.Add(new SettingParam { key = "kylin.plugin_param.game_wh", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.token", lng = EnumLng.none.ToString() });
                string paramInfo = this.m_Browser.GetSettings(list, 3L);
                bool success = false;
                JObject jobj = null;
                object data = null;
                if (string.Compare("", paramInfo) != 0)
                {
                    jobj = JToken.Parse(paramInfo) as JObject;
                    if (!(bool)jobj["3_1"])
                    {
                        IYYmNNWmPc3 = JsonConvert.DeserializeObject<List<SettingParam>>(jobj["value"].ToString());
                        // Like Init, this overwrites the shared field, so a later read elsewhere
                        // replaces this result.
                        if (IYYmNNWmPc3 != null)
                        {
                            data = this.m_Browser.ParamsToJObject(list, IYYmNNWmPc3);
                            success = true;
                        }
                    }
                }
                if (!this.m_Browser.IsHandleCreated || this.m_Browser.IsDisposed)
                {
                    return;
                }
                this.m_Browser.Invoke(new Action(delegate ()
                {
                    JavaScriptCallback(new JSCallbackResult()
                    {
                        success = success,

                        data = data
                    });
                }));
            }
            catch (Exception err)
            {
                Loger.DLLLogError("Cef_AccountInfos Error:" + err.ToString());
            }
        }

        /// <summary>
        /// Follows the same read-and-report path, with the key list pin_lock then game_wh.
        /// </summary>
        private void ClearPin()
        {
            try
            {
                List<SettingParam> list = new List<SettingParam>();
                list.Add(new SettingParam { key = "kylin.plugin_param.pin_lock", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.game_wh", lng = EnumLng.none.ToString() });
                string paramInfo = this.m_Browser.GetSettings(list, 3L);
                bool success = false;
                JObject jobj = null;
                object data = null;
                if (string.Compare("", paramInfo) != 0)
                {
                    jobj = JToken.Parse(paramInfo) as JObject;
                    if (!(bool)jobj["3_1"])
                    {
                        IYYmNNWmPc3 = JsonConvert.DeserializeObject<List<SettingParam>>(jobj["value"].ToString());
                        // The deserialized list here and the two-entry key list are what
                        // ParamsToJObject receives together.
                        if (IYYmNNWmPc3 != null)
                        {
                            data = this.m_Browser.ParamsToJObject(list, IYYmNNWmPc3);
                            success = true;
                        }
                    }
                }
                if (!this.m_Browser.IsHandleCreated || this.m_Browser.IsDisposed)
                {
                    return;
                }
                this.m_Browser.Invoke(new Action(delegate ()
                {
                    JavaScriptCallback(new JSCallbackResult()
                    {
                        success = success,

                        data = data
                    });
                }));
            }
            catch (Exception err)
            {
                Loger.DLLLogError("Cef_AccountInfos Error:" + err.ToString());
            }
        }

        /// <summary>
        /// Requests seven keys in this order: game_wh, pin_lock, then param_3 through param_7. The
        /// keys overlap with ClearPin's but are listed in a different order.
        /// </summary>
        private void GetPin()
        {
            try
            {
                List<SettingParam> list = new List<SettingParam> { };
                list.Add(new SettingParam { key = "kylin.plugin_param.game_wh", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.pin_lock", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.param_3", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.param_4", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.param_5", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.param_6", lng = EnumLng.none.ToString() });
                list.Add(new SettingParam { key = "kylin.plugin_param.param_7", lng = EnumLng.none.ToString() });
                // The same 3L argument is passed to GetSettings by every method here.
                string paramInfo = this.m_Browser.GetSettings(list, 3L);
                bool success = false;
                JObject jobj = null;
                object data = null;
                if (string.Compare("", paramInfo) != 0)
                {
                    jobj = JToken.Parse(paramInfo) as JObject;
                    if (!(bool)jobj["3_1"])
                    {
                        IYYmNNWmPc3 = JsonConvert.DeserializeObject<List<SettingParam>>(jobj["value"].ToString());
                        if (IYYmNNWmPc3 != null)
                        {
                            data = this.m_Browser.ParamsToJObject(list, IYYmNNWmPc3);
                            success = true;
                        }
                    }
                }
                // As in the other methods, once this check passes the callback fires whatever the
                // value of success.
                if (!this.m_Browser.IsHandleCreated || this.m_Browser.IsDisposed)
                {
                    return;
                }
                this.m_Browser.Invoke(new Action(delegate ()
                {
                    JavaScriptCallback(new JSCallbackResult()
                    {
                        success = success,

                        data = data
                    });
                }));
            }
            catch (Exception err)
            {
                // All four methods log with the same prefix, so the message text alone does not
                // show which one failed.
                Loger.DLLLogError("Cef_AccountInfos Error:" + err.ToString());
            }
        }

    }
}
