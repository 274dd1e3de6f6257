/*
 * Each handler here builds a fixed list of named setting requests, fetches them as one string from
 * MainForm.GetSettings, and turns that string into a reply for a script callback. The string is
 * parsed only when it differs from "hongbao_", and the parsed object must have a false or absent
 * hide_message and a usable params array. The parsed list goes into the shared field IYYmNNWmPc3,
 * so each call replaces what the previous one left there. ParamsToJObject then maps that list back
 * onto the request list. The reply is queued onto MainForm's thread and carries success, with data
 * null whenever a check fails.
 */
using System;
using System.Collections.Generic;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// This handler requests twelve names, up to param_12; the other two handlers stop at
        /// param_11, so only this one asks for param_12.
        /// </summary>
        private void WCCall_HB()
        {
            try
            {
                // Every entry uses EnumLng.none as its language, and this list, in this order, is
                // handed to both GetSettings and ParamsToJObject.
                List<SettingParam> lsp = new List<SettingParam>();
                lsp.Add(new SettingParam { name = "hongbao", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "tool", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_3", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_4", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_5", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_6", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_7", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_8", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_9", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_10", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_11", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_12", language = EnumLng.none.ToString() });
                string result = MainForm.GetSettings(lsp, 3L);
                bool success = false;
                JObject jobj = null;
                JObject data = null;

                // When the result equals "hongbao_" exactly, parsing is skipped and the script
                // receives success false with null data.
                bool space = string.Compare("hongbao_", result) != 0;
                if (space)
                {
                    // A null or non-JSON result throws here, and a JSON array gives a null jobj
                    // that throws on the next line; either way the catch logs it and no callback
                    // is sent.
                    jobj = JsonConvert.DeserializeObject(result) as JObject;
                    // Convert.ToBoolean returns false for a missing key, whose token is null, so a
                    // result without hide_message continues like hide_message false; a true value
                    // stops here and leaves success false.
                    bool hideMessage = !Convert.ToBoolean(jobj["hide_message"]);
                    if (hideMessage)
                    {
                        //参数序列化
                        this.IYYmNNWmPc3 = JsonConvert.DeserializeObject<List<SettingParam>>(jobj["params"].ToString());
                        // A params value of JSON null deserializes to a null list and leaves
                        // success false; a missing params key instead throws on ToString and ends
                        // in the catch.
                        if (this.IYYmNNWmPc3 != null)
                        {
                            // Success is set only after ParamsToJObject returns, so an exception
                            // from it also ends in the catch without any reply.
                            data = MainForm.ParamsToJObject(lsp, this.IYYmNNWmPc3);
                            success = true;
                        }
                    }
                }
                // BeginInvoke needs a window handle, so the reply is dropped when the form has
                // none or is disposed; success and data are captured by the lambda with their
                // current values.
                if (MainForm.IsHandleCreated && !MainForm.IsDisposed)
                {
                    // The lambda runs later on the form's thread, outside this try, so an
                    // exception from Exec is not logged by this catch. Example: with JsCbName
                    // "load", the target name is "wcex_load".
                    MainForm.BeginInvoke(new Action(() => {
                        this.Exec("wcex_" + this.JsCbName, new { data = data, success = success });
                    }));
                }
            }
            catch (Exception ex)
            {
                // The empty-string prefix only converts ex.ToString() for Util.WriteToFile; the
                // exception goes no further, so the caller learns of a failure only through the
                // missing callback.
                Util.WriteToFile("" + ex.ToString());
            }
        }

        /// <summary>
        /// Same steps as WCCall_HB but with eleven names, so IYYmNNWmPc3 is matched against a
        /// request list without param_12.
        /// </summary>
        private void WCCall_hb_get_settings()
        {
            try
            {
                List<SettingParam> lsp = new List<SettingParam>();
                lsp.Add(new SettingParam { name = "hongbao", language = EnumLng.none.ToString() });

                lsp.Add(new SettingParam { name = "tool", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_3", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_4", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_5", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_6", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_7", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_8", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_9", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_10", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_11", language = EnumLng.none.ToString() });
                string result = MainForm.GetSettings(lsp, 3L);
                bool success = false;
                JObject jobj = null;
                JObject data = null;

                bool space = string.Compare("hongbao_", result) != 0;
                if (space)
                {
                    jobj = JsonConvert.DeserializeObject(result) as JObject;
                    bool hideMessage = !Convert.ToBoolean(jobj["hide_message"]);
                    if (hideMessage)
                    {
                        //参数序列化
                        this.IYYmNNWmPc3 = JsonConvert.DeserializeObject<List<SettingParam>>(jobj["params"].ToString());
                        if (this.IYYmNNWmPc3 != null)
                        {
                            data = MainForm.ParamsToJObject(lsp, this.IYYmNNWmPc3);
                            success = true;
                        }
                    }
                }
                if (MainForm.IsHandleCreated && !MainForm.IsDisposed)
                {
                    MainForm.BeginInvoke(new Action(() => {
                        this.Exec("wcex_" + this.JsCbName, new { data = data, success = success });
                    }));
                }
            }
            catch (Exception ex)
            {
                Util.WriteToFile("" + ex.ToString());
            }
        }

        /// <summary>
        /// Its body is the same as WCCall_hb_get_settings, including the list that starts with
        /// "hongbao" and the same field it overwrites; only the method name differs.
        /// </summary>
        private void WCCall_tool_get_settings()
        {
            try
            {
                List<SettingParam> lsp = new List<SettingParam>();
                lsp.Add(new SettingParam { name = "hongbao", language = EnumLng.none.ToString() });

                lsp.Add(new SettingParam { name = "tool", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_3", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_4", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_5", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_6", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_7", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_8", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_9", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_10", language = EnumLng.none.ToString() });
                lsp.Add(new SettingParam { name = "param_11", language = EnumLng.none.ToString() });
                string result = MainForm.GetSettings(lsp, 3L);
                bool success = false;
                JObject jobj = null;
                JObject data = null;

                bool space = string.Compare("hongbao_", result) != 0;
                if (space)
                {
                    jobj = JsonConvert.DeserializeObject(result) as JObject;
                    bool hideMessage = !Convert.ToBoolean(jobj["hide_message"]);
                    if (hideMessage)
                    {
                        //参数序列化
                        this.IYYmNNWmPc3 = JsonConvert.DeserializeObject<List<SettingParam>>(jobj["params"].ToString());
                        if (this.IYYmNNWmPc3 != null)
                        {
                            data = MainForm.ParamsToJObject(lsp, this.IYYmNNWmPc3);
                            success = true;
                        }
                    }
                }
                if (MainForm.IsHandleCreated && !MainForm.IsDisposed)
                {
                    MainForm.BeginInvoke(new Action(() => {
                        this.Exec("wcex_" + this.JsCbName, new { data = data, success = success });
                    }));
                }
            }
            catch (Exception ex)
            {
                Util.WriteToFile("" + ex.ToString());
            }
        }
    }
}
