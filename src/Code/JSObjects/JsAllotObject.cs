/*
 * Exposes a JavaScript object to the Chromium page of the settings form, offering four functions
 * the page calls under names resolved through WCLang. Each handler parses the page's JSON argument
 * and hands the real work to a delegate started with BeginInvoke, so the browser call returns at
 * once while the server is contacted through RequestCommon or the form's own settings methods.
 * Results are marshalled back to the form's UI thread, where script run in the page reports
 * success or failure. Successful saves are also sent to the action log, and a settings load fills
 * the two list fields that GetPostdata later searches.
 */
using System;
using System.Collections.Generic;

using System.Web;
using System.Windows.Forms;

using Chromium;
using Chromium.WebBrowser;
using Chromium.Remote.Event;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using WCClient.Code.Common;
using WCClient.Code.Models;

using WCClient.Forms;
using System.Net.NetworkInformation;
using System.Management;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 设置的 分配业务员
    /// </summary>
    public partial class JsAllotObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Owning form; it supplies the browser, the settings and operator requests, and the UI
        /// thread that results are marshalled to, and it is checked for a live handle before each
        /// BeginInvoke.
        /// </summary>
        frmSetting frm;
        /// <summary>
        /// Filled on a worker thread by the last load whose reply parsed, and read only through
        /// GetPostdata; it stays null until such a load.
        /// </summary>
        List<SettingParam> sysSettingLists;
        /// <summary>
        /// Operator list from the last load whose operator reply passed the sentinel check; this
        /// class only writes it.
        /// </summary>
        List<SimpleOperatorItem> operatorList;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="frm"></param>
        internal JsAllotObject(frmSetting frm)
        {
            this.frm = frm;
            // Each function name comes from a WCLang lookup, so the page must call exactly the
            // resolved names.
            this.AddFunction(WCLang.GetLang(109070)).Execute += new CfrV8HandlerExecuteEventHandler(OnSaveAllotOperators);
            this.AddFunction(WCLang.GetLang(109094)).Execute += new CfrV8HandlerExecuteEventHandler(OnSaveAllotSetting);
            this.AddFunction(WCLang.GetLang(109042)).Execute += new CfrV8HandlerExecuteEventHandler(OnUpdateAllotSetting);
            this.AddFunction(WCLang.GetLang(109022)).Execute += new CfrV8HandlerExecuteEventHandler(OnGetSysSettings);

        }

        private void OnSaveAllotSetting(object sender, CfrV8HandlerExecuteEventArgs e)
        {

            try
            {
                // Only the first argument is read; a missing argument or invalid JSON throws here,
                // is logged, and nothing is shown in the page.
                var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data != null)
                {
                    // The delegate runs on a pool thread and EndInvoke is never called, so
                    // SaveAllotSetting catches and logs its own exceptions; the page gets no
                    // return value.
                    new Action(() => SaveAllotSetting(data)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(WCLang.GetLang(109128) + ex.ToString());
            }

        }
        private void OnSaveAllotOperators(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // This function expects a JSON array rather than an object.
                var set = JsonConvert.DeserializeObject<JArray>(e.Arguments[0].ToString());
                if (set != null)
                {
                    new Action(() => SaveAllotOperators(set)).BeginInvoke(null, null);
                }


            }
            catch (Exception ex)
            {
                LogHelper.Log(WCLang.GetLang(109192) + ex.ToString());
            }

        }
        private void OnUpdateAllotSetting(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data != null)
                {
                    new Action(() => UpdateAllotSetting(data)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(WCLang.GetLang(109246) + ex.ToString());
            }
        }
        private void OnGetSysSettings(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // The page passes nothing here; the reply comes back later as script run in a named
            // frame.
            new Action(GetSysSettings).BeginInvoke(null, null);//获取系统设置
        }

        void SaveAllotSetting(JObject data)
        {
            try
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                // The payload is re-serialized compactly and sent as a single named parameter.
                param.Add(WCLang.GetLang(10712), JsonConvert.SerializeObject(data, Formatting.None));
                // Appending the current tick count makes each request URL distinct; the account ID
                // is embedded before it.
                string url = Config.ServerURL + WCLang.GetLang(38248) + Config.AccountID.ToString() + WCLang.GetLang(10802) + DateTime.Now.Ticks.ToString();
                string result = RequestCommon.HttpGetData(url, WCLang.GetLang(389236), param);
                bool success = false;
                // A reply equal to the fixed sentinel counts as failure without parsing; otherwise
                // success means the reply's flag field is false under Check_Bool. A reply that is
                // not a JSON object makes the cast yield null, the indexer then throws, and the
                // exception is only logged.
                if (string.Compare(WCLang.GetLang(27596), result) != 0)
                {
                    JObject resultData = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(resultData[WCLang.GetLang(27622)]))
                    {
                        success = true;
                    }
                }
                // The form may close while the request runs, and BeginInvoke on a control without
                // a handle throws, so the result is dropped silently.
                if (!frm.IsHandleCreated || frm.IsDisposed)
                {
                    return;
                }
                frm.BeginInvoke(new Action(() => ShowSaveResult(success, WCLang.GetLang(389270), "")));
            }
            catch (Exception ex)
            {
                LogHelper.Log(WCLang.GetLang(109128) + ex.ToString());
            }
        }

        /// <summary>
        /// Same flow as SaveAllotSetting, with an array payload, a different action string and a
        /// different log parameter.
        /// </summary>
        void SaveAllotOperators(JArray data)
        {
            try
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add(WCLang.GetLang(10712), JsonConvert.SerializeObject(data, Formatting.None));
                string url = Config.ServerURL + WCLang.GetLang(38248) + Config.AccountID.ToString() + WCLang.GetLang(10802) + DateTime.Now.Ticks.ToString();
                string result = RequestCommon.HttpGetData(url, WCLang.GetLang(389304), param);
                bool success = false;
                if (string.Compare(WCLang.GetLang(27596), result) != 0)
                {
                    JObject resultData = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(resultData[WCLang.GetLang(27622)]))
                    {
                        success = true;
                    }
                }
                if (!frm.IsHandleCreated || frm.IsDisposed)
                {
                    return;
                }
                frm.BeginInvoke(new Action(() => ShowSaveResult(success, WCLang.GetLang(389338), "")));
            }
            catch (Exception ex)
            {
                LogHelper.Log(WCLang.GetLang(109192) + ex.ToString());
            }
        }

        void UpdateAllotSetting(JObject data)
        {
            try
            {
                List<object> list = new List<object>();
                // UpdateSettings takes a list, so the single object is wrapped; the reply is then
                // judged by the same sentinel and flag test.
                list.Add(data);
                string result = frm.UpdateSettings(list, 1);
                bool success = false;
                if (string.Compare(WCLang.GetLang(27596), result) != 0)
                {
                    JObject resultData = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(resultData[WCLang.GetLang(27622)]))
                    {
                        success = true;
                    }
                }
                if (!frm.IsHandleCreated || frm.IsDisposed)
                {
                    return;
                }
                // Unlike the two HTTP saves, this passes the serialized list as log data, so the
                // action log records what was sent.
                frm.BeginInvoke(new Action(() => ShowSaveResult(success, WCLang.GetLang(389386), JsonConvert.SerializeObject(list, Formatting.None))));
            }
            catch (Exception ex)
            {
                LogHelper.Log(WCLang.GetLang(109246) + ex.ToString());
            }
        }

        /// <summary>
        /// Runs on the UI thread; the localized message is placed between two fixed script
        /// fragments, and only a success is reported to the action log.
        /// </summary>
        void ShowSaveResult(bool success, string logParam, string logData)
        {
            if (success)
            {
                frm.Chromium.ExecuteJavascript(WCLang.GetLang(119420) + Lang.SaveSuccess() + WCLang.GetLang(8526));
                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_dhzdfp, EnumActionSub.update, logParam, logData);
            }
            else
            {
                frm.Chromium.ExecuteJavascript(WCLang.GetLang(43056) + Lang.SaveFailed() + WCLang.GetLang(8526));
            }
        }

        void GetSysSettings()
        {
            //从服务器获取配置数据
            try
            {
                // Seven parameters are requested by name with language none, and the same names
                // are used below to read the values back.
                List<SettingParam> List = new List<SettingParam>();
                List.Add(new SettingParam() { paramname = WCLang.GetLang(109304), lng = EnumLng.none.ToString() });
                List.Add(new SettingParam() { paramname = WCLang.GetLang(109330), lng = EnumLng.none.ToString() });
                List.Add(new SettingParam() { paramname = WCLang.GetLang(109366), lng = EnumLng.none.ToString() });
                List.Add(new SettingParam() { paramname = WCLang.GetLang(109404), lng = EnumLng.none.ToString() });
                List.Add(new SettingParam() { paramname = WCLang.GetLang(109438), lng = EnumLng.none.ToString() });
                List.Add(new SettingParam() { paramname = WCLang.GetLang(109468), lng = EnumLng.none.ToString() });
                List.Add(new SettingParam() { paramname = WCLang.GetLang(109496), lng = EnumLng.none.ToString() });

                string result = frm.GetSettings(List, 1);
                bool success = false;
                JObject data = new JObject();
                if (string.Compare(WCLang.GetLang(27596), result) != 0)
                {
                    JObject resultData = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(resultData[WCLang.GetLang(27622)]))
                    {
                        // The reply's payload field becomes the cached list that GetPostdata
                        // searches.
                        sysSettingLists = JsonConvert.DeserializeObject<List<SettingParam>>(resultData[WCLang.GetLang(27676)].ToString());
                        if (sysSettingLists != null)
                        {
                            var lang = GetPostdata(WCLang.GetLang(109304));
                            // A name missing from the reply becomes an empty string, so once the
                            // list parses the page always receives all seven keys.
                            data.Add(WCLang.GetLang(109304), (JToken)(lang != null ? lang.paramvalue : ""));

                            lang = GetPostdata(WCLang.GetLang(109330));
                            data.Add(WCLang.GetLang(109330), (JToken)(lang != null ? lang.paramvalue : ""));

                            lang = GetPostdata(WCLang.GetLang(109366));
                            data.Add(WCLang.GetLang(109366), (JToken)(lang != null ? lang.paramvalue : ""));

                            lang = GetPostdata(WCLang.GetLang(109404));
                            data.Add(WCLang.GetLang(109404), (JToken)(lang != null ? lang.paramvalue : ""));

                            lang = GetPostdata(WCLang.GetLang(109438));
                            data.Add(WCLang.GetLang(109438), (JToken)(lang != null ? lang.paramvalue : ""));

                            lang = GetPostdata(WCLang.GetLang(109468));
                            data.Add(WCLang.GetLang(109468), (JToken)(lang != null ? lang.paramvalue : ""));

                            lang = GetPostdata(WCLang.GetLang(109496));
                            data.Add(WCLang.GetLang(109496), (JToken)(lang != null ? lang.paramvalue : ""));

                            // The settings are ready here, but the operator request below decides
                            // the final result.
                            success = true;

                            string operatorResult = frm.GetAllotOperatorList();
                            // If the operator reply equals the sentinel, the whole load reports
                            // failure even though the settings were read.
                            if (string.Compare(WCLang.GetLang(27596), operatorResult) != 0)
                            {
                                JObject operatorData = JsonConvert.DeserializeObject(operatorResult) as JObject;
                                operatorList = JsonConvert.DeserializeObject<List<SimpleOperatorItem>>(operatorData[WCLang.GetLang(27676)].ToString());
                                // Operators go under one more key, so the page receives settings
                                // and operators in a single object.
                                data.Add(WCLang.GetLang(39294), JToken.FromObject(operatorList));
                                success = true;
                            }
                            else
                            {
                                success = false;
                            }
                        }
                    }
                }

                if (!frm.IsHandleCreated || frm.IsDisposed)
                {
                    return;
                }
                frm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        // Script goes to one named frame rather than the main frame, with the data
                        // JSON embedded between two fixed fragments.
                        frm.Chromium.Browser.GetFrame(WCLang.GetLang(19246)).ExecuteJavaScript(WCLang.GetLang(389412) + JsonConvert.SerializeObject(data, Formatting.None) + WCLang.GetLang(702));
                    }
                    else
                    {
                        // The failure message uses the browser's main ExecuteJavascript, as
                        // ShowSaveResult does.
                        frm.Chromium.ExecuteJavascript(WCLang.GetLang(43056) + Lang.LoadFailed() + WCLang.GetLang(8526));
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(WCLang.GetLang(109524) + ex.ToString());
            }
        }
        //返回默认
        private SettingParam GetPostdata(string name)
        {
            // Returns null before any successful load or when no name matches; string.Compare is
            // case-sensitive, and Find returns the first of any duplicate names.
            if (sysSettingLists != null)
            {

                return sysSettingLists.Find(a => string.Compare(a.paramname, name) == 0);
            }
            else
            {
                return null;
            }


        }
    }
}
