/*
 * Loads the auto-reply settings for one operator and hands them to the embedded browser page. It
 * builds a list of named setting requests, fetches them through Winform.GetSettings, parses the
 * JSON reply, and merges requests and results into one JObject with Winform.ParamsToJObject. The
 * parsed list is also stored in the class field settingParams, where the other parts of this
 * partial class can reach it. The outcome is marshalled to the UI thread with BeginInvoke, which
 * either assigns the data to a variable on the parent of the "autoreply" frame or shows a failure
 * alert.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsAutoReplyObject : JSObject
    {
        /// <summary>
        /// The incoming data argument is never read, because it is overwritten before use, while op
        /// is sent as the operator id in every request and later added to the result as "juid".
        /// </summary>
        private void GetSetting(JObject data, int op)
        {
            // Any exception is logged and swallowed, including a malformed reply or a missing
            // "iserror" or data member, and in that case nothing reaches the page, not even the
            // failure alert.
            try
            {
                bool success;
                // Every entry carries the same operatorid and the EnumLng.none language, and only
                // paramname differs, so adding a setting to the page means adding one more block
                // like these and handling it wherever the page reads autoreplygr.
                List<SettingParam> parms = new List<SettingParam>();
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_enable.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_friends_only.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_group_only.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_friendhello_text.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_grouphello_text.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_info.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_allfriend_set.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_allgroup_set.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_friendlist.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_grouplist.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_allfriend_keyword.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_allgroup_keyword.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_allfriend_exclude.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_allgroup_exclude.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                // The two file-assist entries and the tuling entries that follow are requested
                // exactly like the earlier flags, texts and lists, with nothing specific to their
                // kind.
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_friend_fileassist_image.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_friend_fileassist_video.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_tuling_uid.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_tuling_apikey.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_tuling_group.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_tuling_reply_suffix.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_tuling_replyfriendlist.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                parms.Add(new SettingParam
                {
                    paramname = JsAutoReplyParamEnums.autoreply_tuling_replygrouplist.ToString(),
                    operatorid = op,
                    lng = EnumLng.none.ToString()
                });
                // The reply is a JSON string, and an empty string counts as failure further down.
                string retstr = Winform.GetSettings(parms, 1);
                // success and data are read later inside the BeginInvoke lambda, so their final
                // values here decide what the UI thread does.
                success = false;
                JObject jsonObj = null;
                data = null;
                // When the reply is empty, parsing is skipped entirely and success stays false,
                // which leads to the alert branch.
                if (string.Compare("", retstr) != 0)
                {
                    // Because of the as cast, a reply that parses to something other than a JSON
                    // object gives null, and the indexing on the next line then throws into the
                    // catch.
                    jsonObj = JsonConvert.DeserializeObject(retstr) as JObject;
                    // The reply is accepted only when "iserror" checks false; the settings
                    // themselves sit under the member named by ApiServer.retdataStr.
                    if (!CheckData.Check_Bool(jsonObj["iserror"]))
                    {
                        // The shared field is overwritten here before the null check, so a null
                        // result also replaces whatever settings were held before.
                        settingParams = JsonConvert.DeserializeObject<List<SettingParam>>(jsonObj[ApiServer.retdataStr].ToString());
                        if (settingParams != null)
                        {
                            // The requested list parms is passed together with the returned
                            // settings, so both lists contribute to the keys of the object sent to
                            // the page.
                            data = Winform.ParamsToJObject(parms, settingParams);
                            success = true;
                        }
                    }
                }

                // BeginInvoke needs a live window handle, so if the form has no handle yet or is
                // already disposed the result is dropped silently and nothing is shown.
                if (!Winform.IsHandleCreated || Winform.IsDisposed)
                {
                    return;
                }
                // The lambda runs asynchronously on the UI thread, after this method has returned,
                // using the captured success and data.
                Winform.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        // The operator id is added under "juid" so the page receives it together
                        // with the settings.
                        data.Add("juid", op);
                        // The object is serialized without indentation and pasted into script text
                        // as a literal, which sets autoreplygr on the parent window of the
                        // "autoreply" frame.
                        Winform.Chromium.Browser.GetFrame("autoreply").ExecuteJavaScript(
                            "var wins=parent;wins.autoreplygr=" + JsonConvert.SerializeObject(data, Formatting.None) + "; ");
                    }
                    else
                    {
                        // The failure text is wrapped in single quotes inside the alert call, so
                        // the script is built from the text exactly as AppText returns it.
                        Winform.Chromium.ExecuteJavascript("alert('" + AppText.GetFailedText() + "')");
                    }
                }));
            }
            catch (Exception exception)
            {
                // The log entry starts with the runtime class name followed by "GetSetting", which
                // lets readers tell it apart from other methods of the class.
                LogHelper.Log($"{this.GetType().Name}GetSetting:{exception.ToString()}");
            }
        }
    }
}
