/*
 * Exposes three C# functions to the settings page's JavaScript so the page can read settings and
 * submit updates through the frmSetting passed in. Each handler hands its work to a thread-pool
 * delegate so the V8 callback returns at once. The delegate calls the form's GetSettings or
 * UpdateSettings and reads the JSON reply. It then marshals the outcome to the form's UI thread
 * with BeginInvoke, where NIMSettingApp script functions receive either a data payload or a
 * localized success or failure cue. Background errors are written to the log and never reach the
 * page.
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
    /// Js交互对象，提供js访问c#方法
    /// </summary>
    public class JsAppraiseObject : JSObject
    {
        /// <summary>
        /// Every settings call and every script injection goes through this form.
        /// </summary>
        private frmSetting _form;
        /// <summary>
        /// Holds the list read from a GetSettings reply's data field. Each read that gets that far
        /// overwrites it, and it may be null.
        /// </summary>
        private List<SettingParam> _settingValues;

        /// <summary>
        /// Registers the handlers under the exact names the page script calls, so renaming one of
        /// these strings breaks the matching JavaScript call.
        /// </summary>
        internal JsAppraiseObject(frmSetting frm)
        {
            _form = frm;

            //增加前端可访问的c#方法

            AddFunction("GetSettings").Execute += OnGetSettings;
            AddFunction("UpdateSettings").Execute += OnUpdateSettings;
            AddFunction("UpdateSettingsAndUploadImg").Execute += OnUpdateSettingsAndUploadImg;
        }

        //Js访问c#更新设置并上传图片
        private void OnUpdateSettingsAndUploadImg(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The first argument must be JSON array text. A missing argument or malformed JSON
                // throws, and the outer catch logs it without sending any cue to the page.
                var array = JsonConvert.DeserializeObject<JArray>(e.Arguments[0].ToString());
                // An empty array sends nothing and gives the page no cue.
                if (array == null || array.Count == 0)
                {
                    return;
                }
                // Delegate BeginInvoke runs the update on a thread-pool thread, so the browser
                // callback is not blocked while the form saves settings.
                new Action(() =>
                {
                    try
                    {
                        var parms = new List<object>();
                        // Each array element becomes its own parameter, so [{a},{b}] yields two
                        // entries. OnUpdateSettings instead wraps a single object.
                        foreach (var item in array)
                        {
                            parms.Add(item);
                        }
                        var result = _form.UpdateSettings(parms, 1);
                        var success = false;
                        // Any reply other than the exact text "success" is parsed as a JSON
                        // object. The submit counts as successful only when Check_Bool on its
                        // updatedirection value is false, so the plain "success" reply leaves
                        // success false.
                        if (string.Compare(Convert.ToString("success"), result) != 0)
                        {
                            var o = JsonConvert.DeserializeObject(result) as JObject;
                            if (!CheckData.Check_Bool(o["updatedirection"]))
                            {
                                success = true;
                            }
                        }
                        // This check comes just before marshalling because Control.BeginInvoke
                        // throws when the window handle is gone or was never created. In that case
                        // the result is dropped silently.
                        if (!_form.IsHandleCreated || _form.IsDisposed)
                        {
                            return;
                        }

                        // The cue is applied later on the form's UI thread, after the surrounding
                        // try has already finished.
                        _form.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // On success the page first runs DelEvenEmojiBlack and then shows
                                // the localized submit cue. Failure shows only the failure cue.
                                _form.Chromium.ExecuteJavascript("NIMSettingApp.DelEvenEmojiBlack();NIMSettingApp.NimAppraiseCue('" + Lang.SubmitSuccess() + "');");
                            }
                            else
                                _form.Chromium.ExecuteJavascript("NIMSettingApp.NimAppraiseCue('" + Lang.SubmitFailed() + "');");
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log(Convert.ToString("JsAppraiseObject.UpdateSettingsAndUploadImg() err:") + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log(Convert.ToString("JsAppraiseObject.UpdateSettingsAndUploadImg() err:") + ex.ToString());
            }
        }

        //Js访问c#更新设置
        private void OnUpdateSettings(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Expects a single JSON object. A JSON null literal yields null and ends the call
                // without a cue.
                var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                new Action(() =>
                {
                    try
                    {
                        var parms = new List<object>();
                        // The whole object is passed as one parameter, with the same second
                        // argument 1 that the other calls use.
                        parms.Add(data);
                        var result = _form.UpdateSettings(parms, 1);
                        var success = false;
                        if (string.Compare(Convert.ToString("success"), result) != 0)
                        {
                            var o = JsonConvert.DeserializeObject(result) as JObject;
                            if (!CheckData.Check_Bool(o["updatedirection"]))
                                success = true;
                        }
                        if (!_form.IsHandleCreated || _form.IsDisposed)
                        {
                            return;
                        }

                        _form.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                _form.Chromium.ExecuteJavascript("NIMSettingApp.DelEvenEmojiBlack();NIMSettingApp.NimAppraiseCue('" + Lang.SubmitSuccess() + "');");
                            }
                            else
                                _form.Chromium.ExecuteJavascript("NIMSettingApp.NimAppraiseCue('" + Lang.SubmitFailed() + "');");
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("JsAppraiseObject.UpdateSettings() err:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsAppraiseObject.UpdateSettings() err:" + ex.ToString());
            }
        }

        //Js访问c#获取设置
        private void OnGetSettings(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Like the update handlers, the read runs on a thread-pool thread. The page learns the
            // result only through the script calls made later.
            new Action(GetSettings).BeginInvoke(null, null);
        }

        private void GetSettings()
        {
            try
            {
                // Twelve setting names are requested, each with the none language value. The same
                // list is later handed to ParamsToJObject to pair names with the returned values.
                var parms = new List<SettingParam>();
                parms.Add(new SettingParam { paramname = Convert.ToString("recallnum"), lng = EnumLng.none.ToString() });
                parms.Add(new SettingParam { paramname = Convert.ToString("recallsec"), lng = EnumLng.none.ToString() });
                parms.Add(new SettingParam { paramname = Convert.ToString("openalert"), lng = EnumLng.none.ToString() });
                parms.Add(new SettingParam { paramname = Convert.ToString("updatedirection"), lng = EnumLng.none.ToString() });
                parms.Add(new SettingParam { paramname = Convert.ToString("FastReplyList"), lng = EnumLng.none.ToString() });
                parms.Add(new SettingParam { paramname = "appraiseparam6", lng = EnumLng.none.ToString() });
                parms.Add(new SettingParam { paramname = "appraiseparam7", lng = EnumLng.none.ToString() });
                parms.Add(new SettingParam { paramname = "appraiseparam8", lng = EnumLng.none.ToString() });
                parms.Add(new SettingParam { paramname = "appraiseparam9", lng = EnumLng.none.ToString() });
                parms.Add(new SettingParam { paramname = "appraiseparam10", lng = EnumLng.none.ToString() });
                parms.Add(new SettingParam { paramname = "appraiseparam11", lng = EnumLng.none.ToString() });
                parms.Add(new SettingParam { paramname = "appraiseparam12", lng = EnumLng.none.ToString() });

                var result = _form.GetSettings(parms, 1);
                var success = false;
                JObject data = null;
                if (string.Compare(Convert.ToString("success"), result) != 0)
                {
                    var o = JsonConvert.DeserializeObject(result) as JObject;
                    // A reading only counts when Check_Bool on updatedirection is false, matching
                    // the test the update handlers use.
                    if (!CheckData.Check_Bool(o["updatedirection"]))
                    {
                        // The reply's data field must hold a JSON array of SettingParam. A missing
                        // field or a reply that is not a JSON object throws and is logged, and the
                        // page gets no cue.
                        _settingValues = JsonConvert.DeserializeObject<List<SettingParam>>(o["data"].ToString());
                        if (null != _settingValues)
                        {
                            data = _form.ParamsToJObject(parms, _settingValues);
                            success = true;
                        }
                    }
                }
                if (!_form.IsHandleCreated || _form.IsDisposed)
                {
                    return;
                }

                _form.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        // Values go only to the frame named appraise, serialized on one line as a
                        // JavaScript object literal. The failure cue goes through the browser's
                        // own ExecuteJavascript.
                        _form.Chromium.Browser.GetFrame("appraise").ExecuteJavaScript("NIMSettingApp.SetRecallMsg(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                    }
                    else
                        _form.Chromium.ExecuteJavascript("NIMSettingApp.NimAppraiseCue('" + Lang.LoadFailed() + "');");
                }));
            }
            catch (Exception ex)
            {
                // Only failures raised before the UI-thread lambda is queued reach this log, and
                // the page is told nothing in that case.
                LogHelper.Log(Convert.ToString("JsAppraiseObject.GetSettings() err:") + ex.ToString());
            }
        }
    }
}
