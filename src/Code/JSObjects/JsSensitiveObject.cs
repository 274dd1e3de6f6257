/*
 * Lets a Chromium page hosted by the settings form call three script functions, GetSettings,
 * UpdateSettings and GetLicenses, and get the outcome back later through page functions. Each
 * handler parses its JSON argument on the V8 callback thread, then queues the rest on a background
 * delegate so the callback returns at once. The background work calls the form's settings methods
 * and examines the JSON reply. It then goes back to the form's UI thread with BeginInvoke, which
 * runs showSuccess, showError or getLicensesOk in the browser. The shared state is the form
 * reference and the cached license list, which only GetLicenses writes.
 */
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
    public partial class JsSensitiveObject : JSObject
    {
        /// <summary>
        /// Owning settings form. It serves the settings reads and writes, and its UI thread is
        /// where every browser script call is made.
        /// </summary>
        frmSetting frm;
        /// <summary>
        /// Stays null until a GetLicenses reply parses into a list. It is written from a background
        /// thread.
        /// </summary>
        List<SettingParam> licenseSettings;
        /// <summary>
        /// Each name passed to AddFunction is the name the page script calls. The handlers are
        /// attached before the form is stored, but they only run later, when the page calls them.
        /// </summary>
        internal JsSensitiveObject(frmSetting frm)
        {
            AddFunction("GetSettings").Execute += GetSettingsExecute;
            AddFunction("UpdateSettings").Execute += UpdateSettingsExecute;
            AddFunction("GetLicenses").Execute += GetLicensesExecute;
            licenseSettings = null;
            this.frm = frm;
        }
        private void GetSettingsExecute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Argument 0 must be JSON object text. A missing argument or malformed JSON
                // throws, and the outer catch logs it, so the page gets no reply.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                // A JSON null deserializes to null here, and the handler then does nothing.
                if (data != null)
                {
                    // Delegate BeginInvoke runs this body on a pool thread. The V8 callback
                    // therefore sets no return value, and the result reaches the page only through
                    // the script calls made below.
                    new Action(() =>
                    {
                        try
                        {
                            List<object> objs = new List<object>();
                            objs.Add(data);
                            // The single object is wrapped in a one-element list, giving the same
                            // call shape as the array handler, with the same second argument of 1.
                            string s = frm.UpdateSettings(objs, 1);
                            bool bRet = false;
                            JObject obj = null;
                            string msg = string.Empty;
                            // Any reply other than exactly "success" is parsed as a JSON object. A
                            // false "confirm" counts as saved. A true one carries a confirmMessage
                            // instead.
                            if (string.Compare("success", s) != 0)
                            {
                                obj = JsonConvert.DeserializeObject(s) as JObject;

                                if (!CheckData.Check_Bool(obj["confirm"]))
                                {
                                    bRet = true;
                                }
                                else
                                {
                                    msg = CheckData.Check_String(obj["confirmMessage"]);
                                }
                            }
                            // The form may have closed while the worker ran. BeginInvoke on a
                            // control with no handle throws, so the worker stops here.
                            if (!frm.IsHandleCreated || frm.IsDisposed)
                                return;
                            // The Chromium control belongs to the UI thread, so the script call
                            // and the action log are queued there rather than run on the pool
                            // thread.
                            frm.BeginInvoke(new Action(() =>
                            {
                                if (bRet)
                                {
                                    frm.Chromium.ExecuteJavascript("showSuccess(\"" + LanguageText.SaveSuccess() + "\")");
                                    // Only a save that counts as done writes an action-log entry.
                                    SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_mgcgl, EnumActionSub.update, "License settings", "");
                                }
                                else
                                {
                                    frm.Chromium.ExecuteJavascript("showError(\"" + LanguageText.SaveFailure() + "\")");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("JsSensitiveObject.UpdateSettingsExecute:" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                    return ;
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("JsSensitiveObject.UpdateSettingsExecute:" + ex.ToString());
            }

        }

        private void UpdateSettingsExecute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Argument 0 must be JSON array text. Null or an empty array makes the handler do
                // nothing.
                JArray array = JsonConvert.DeserializeObject<JArray>(e.Arguments[0].ToString());

                if (array != null && array.Count != 0)
                {
                    new Action(() =>
                    {
                        try
                        {
                            List<object> objs = new List<object>();
                            // Each array element is added as a JToken in its original order. For
                            // example, a three-item array gives a three-item list sent in a single
                            // UpdateSettings call.
                            foreach (var item in array)
                            {
                                objs.Add(item);
                            }
                            string s = frm.UpdateSettings(objs, 1);
                            bool bRet = false;
                            JObject obj = null;
                            string msg = string.Empty;
                            if (string.Compare("success", s) != 0)
                            {
                                obj = JsonConvert.DeserializeObject(s) as JObject;

                                if (!CheckData.Check_Bool(obj["confirm"]))
                                {
                                    bRet = true;
                                }
                                else
                                {
                                    msg = CheckData.Check_String(obj["confirmMessage"]);
                                }
                            }
                            // This is the same closed-form guard as in GetSettingsExecute.
                            if (!frm.IsHandleCreated || frm.IsDisposed)
                                return;
                            frm.BeginInvoke(new Action(() =>
                            {
                                if (bRet)
                                {
                                    frm.Chromium.ExecuteJavascript("showSuccess(\"" + LanguageText.SaveSuccess() + "\")");
                                    SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_mgcgl, EnumActionSub.update, "License settings", "");
                                }
                                else
                                {
                                    frm.Chromium.ExecuteJavascript("showError(\"" + LanguageText.SaveFailure() + "\")");
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("JsSensitiveObject.UpdateSettingsExecute:" + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                    return;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsSensitiveObject.UpdateSettingsExecute:" +ex.ToString());
            }

        }
        private void GetLicensesExecute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // The whole license lookup runs on a pool thread, and the handler returns without
            // waiting.
            new Action(GetLicenses).BeginInvoke(null, null);
        }
        private void GetLicenses()
        {
            try
            {

                // Nine named parameters are requested, each with lng set to none, and their order
                // is kept for ParamsToJObject later.
                List<SettingParam> ps = new List<SettingParam>();
                ps.Add(new SettingParam { paramname = "CHROMIUM_ANSWERMONITOR_LICENSE", lng = EnumLng.none.ToString() });
                ps.Add(new SettingParam { paramname = "CHROMIUM_GRADECHECK_LICENSE", lng = EnumLng.none.ToString() });
                ps.Add(new SettingParam { paramname = "CHROMIUM_FLEXUPLOADERSL_LICENSE", lng = EnumLng.none.ToString() });
                ps.Add(new SettingParam { paramname = "CHROMIUM_FLEXUPLOADERNetSchool_LICENSE", lng = EnumLng.none.ToString() });
                ps.Add(new SettingParam { paramname = "CHROMIUM_PADEVENT_LICENSE", lng = EnumLng.none.ToString() });
                ps.Add(new SettingParam { paramname = "CHROMIUM_MXCAMERA_LICENSE", lng = EnumLng.none.ToString() });
                ps.Add(new SettingParam { paramname = "Chromium.WebBrowser.GetSnap", lng = EnumLng.none.ToString() });
                ps.Add(new SettingParam { paramname = "CHROMIUM_CCB_SEAL_LICENSE", lng = EnumLng.none.ToString() });
                ps.Add(new SettingParam { paramname = "CHROMIUM_EXTRA_LICENSE", lng = EnumLng.none.ToString() });
                string s = frm.GetSettings(ps,1);
                bool bRet = false;
                if (string.Compare("success", s) != 0)
                {
                    JObject obj = JsonConvert.DeserializeObject(s) as JObject;
                    // When confirm is false, the reply's "data" field holds the SettingParam list.
                    // A list that deserializes to null is treated as a failed load.
                    if (!CheckData.Check_Bool(obj["confirm"]))
                    {
                        licenseSettings = JsonConvert.DeserializeObject<List<SettingParam>>(obj["data"].ToString());
                        bRet = licenseSettings != null;
                    }
                }
                object data = null;
                if (bRet)
                {
                    // The form builds the page payload from both the requested names and the
                    // returned values.
                    data = frm.ParamsToJObject(ps,licenseSettings);
                }
                else
                {
                    // Failure leaves no payload, and the page is shown the load-failure text
                    // instead.
                    data = null;
                }

                // This guard runs before the UI hop, so a form closed during the lookup gets no
                // script call.
                if (!frm.IsHandleCreated || frm.IsDisposed)
                    return;
                frm.BeginInvoke(new Action(() =>
                {
                    if (bRet)
                    {
                        // The payload is serialized as compact JSON and placed straight into the
                        // script text as the getLicensesOk argument literal.
                        frm.Chromium.Browser.GetFrame("").ExecuteJavaScript("getLicensesOk(" + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None) + ");");
                    }
                    else
                    {
                        frm.Chromium.ExecuteJavascript("showError(\"" + LanguageText.LoadFailure() + "\")");
                    }
                }));
            }
            catch (Exception err)
            {
                // Any exception in the lookup, including a reply that fails to parse, is only
                // logged, and the page is not notified.
                LogHelper.Log("JsSensitiveObject.GetLicensesExecute:+"+err.ToString());
            }
         
        }
    }
}
