/*
 * Exposes methods that the page hosted in the embedded Chromium browser can call. Simple calls
 * answer directly: opening a module in the form titled 互动管理, returning configured upload, face and
 * avatar URLs, turning permission values into text through PermissionHelper, and serialising
 * objects to JSON. NowUp and PrizeList instead start a background thread and post to a named
 * interface through PostInterface. They parse the reply there, then switch to hostForm's UI thread
 * with BeginInvoke, where they run either the page's ajaxCallback or its showError script.
 */
using Chromium;
using Chromium.Event;
using Chromium.Remote;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Connection;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 互动抽奖 JavaScript 交互对象
    /// </summary>
    public partial class JsInterTurntableObject : Chromium.WebBrowser.JSObject
    {
        #region 跳转链接

        /// <summary>
        /// 输入要跳转的地址信息
        /// </summary>
        /// <param name="url">URL地址</param>
        public void NaviteUrl_JsInterTurntable(string url)
        {
            // The module only loads if a form with this exact title is open; otherwise the call
            // returns without doing anything.
            frmInteractive main = WCClient.Code.Connection.CallInside.FindForm<frmInteractive>("互动管理");
            if (main == null) return;
            main.LoadModule(url);
        }

        /// <summary>
        /// 上传地址
        /// </summary>
        /// <returns>地址</returns>
        public string GetUploadURL_JsInterTurntable()
        {
            // The three URL getters return the Config values unchanged.
            return Config.UploadURL;
        }

        /// <summary>
        /// 用户脸部图片地址
        /// </summary>
        /// <returns>地址</returns>
        public string GetFaceURL_JsInterTurntable()
        {
            return Config.FaceURL;
        }

        /// <summary>
        /// 广告图片 / 头像地址
        /// </summary>
        /// <returns>地址</returns>
        public string GetAvatarURL_JsInterTurntable()
        {
            return Config.AvatarURL;
        }

        /// <summary>
        /// 获取权限的中文字符描述
        /// </summary>
        /// <param name="item">角色信息</param>
        /// <returns>中文描述字符</returns>
        public string GetPermission(RoleItem item)
        {
            // Only the role's permission field is passed on, so a null item throws here before
            // PermissionHelper is reached.
            return WCClient.Code.Common.PermissionHelper.GetRolePermissionString(item.permission);
        }

        /// <summary>
        /// 获取功能列表
        /// </summary>
        /// <param name="value">判断值</param>
        /// <returns>字节数据</returns>
        public string GetOperatorPermission(long value)
        {
            // The long value goes to PermissionHelper unchanged, as it does in the two methods
            // below.
            return PermissionHelper.GetOperatorPermissionString(value);
        }

        /// <summary>
        /// 获取账套权限
        /// </summary>
        /// <param name="value">判断值</param>
        /// <returns>字节数据</returns>
        public string GetAccountPermission(long value)
        {
            return PermissionHelper.GetAccountPermissionString(value);
        }

        /// <summary>
        /// 获取账套权限列表
        /// </summary>
        /// <param name="value">判断值</param>
        /// <returns>字节数据</returns>
        public string GetAccountModule(long value)
        {
            return PermissionHelper.GetAccountModuleString(value);
        }

        /// <summary>
        /// 对象转为Json字节码
        /// </summary>
        /// <param name="obj">对象</param>
        /// <returns>Json数据</returns>
        public string ObjectToJson(object obj)
        {
            // Json.NET's JToken.ToString writes indented output, and FromObject accepts arrays and
            // primitive values as well as objects.
            string strjson = JToken.FromObject(obj).ToString();
            return strjson;
        }

        /// <summary>
        /// 对象转为Json数据
        /// </summary>
        /// <param name="obj">对象</param>
        /// <returns>Json数据</returns>
        public string FmtObjectToJson(object obj)
        {
            // JObject.FromObject throws when obj does not serialise to a JSON object, such as a
            // list or a number; the result is written compactly, unlike ObjectToJson.
            JObject json = JObject.FromObject(obj);
            string jsonString = JsonConvert.SerializeObject(json, Formatting.None);
            return jsonString;
        }

        #endregion

        /// <summary>
        /// The browser call returns at once; the result reaches the page later through the script
        /// functions called in the UI-thread callback.
        /// </summary>
        public void NowUp(string tid, JavascriptFunction func)
        {
            // 获取信息
            new System.Threading.Thread(() =>
            {
                // Both values are read later by the UI-thread lambda; success stays false when the
                // reply is empty, is exactly "errcode", or its success field does not pass
                // Check_Bool.
                bool success = false;
                JObject jData = null;
                try
                {
                    Dictionary<string, string> paramDic = new Dictionary<string, string>();
                    paramDic.Add("tid", tid);
                    string request = PostInterface("getFrontUserActivityInfo", paramDic, "");
                    // A null reply passes this test because it compares unequal to the empty
                    // string, and DeserializeObject then throws ArgumentNullException, which the
                    // catch below logs.
                    if (string.Compare(string.Empty, request) != 0 && string.Compare("errcode", request) != 0)
                    {
                        // If the reply parses to something other than a JSON object, jData is null
                        // and the next line throws, so only the log entry results.
                        jData = JsonConvert.DeserializeObject(request) as JObject;
                        if (CheckData.Check_Bool(jData["success"]))
                        {
                            success = true;
                        }
                    }
                    // 回调前端
                    if (hostForm.IsHandleCreated && !hostForm.IsDisposed)
                    {
                        hostForm.BeginInvoke(new System.Action(() =>
                        {
                            if (success)
                            {
                                string data = JsonConvert.SerializeObject(jData["data"], Formatting.None, Consts.DateTimeConverter);
                                // Backslashes are doubled before quotes are escaped so that the
                                // text fits inside a single-quoted script string; the reverse
                                // order would double the backslash added to each quote. For
                                // example, a'b\c becomes a\'b\\c.
                                hostForm.Chromium.ExecuteJavascript("ajaxCallback('" + data.Replace("\\", "\\\\").Replace("'", "\\'") + "','webcamera09')");
                            }
                            else
                            {
                                hostForm.Chromium.ExecuteJavascript("showError('" + ResourceHelper.GetErrorMessage() + "')");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception on this thread ends up only in the log, and the page receives
                    // neither ajaxCallback nor showError.
                    WCClient.Code.Common.LogHelper.Log("接口响应消息有误 : " + ex.ToString());
                }
            }).Start();
        }

        /// <summary>
        /// Follows the same thread, parse and callback flow as NowUp, but uses the
        /// turntableUserPrizeData interface and more parameters.
        /// </summary>
        public void PrizeList(int num, int page, string ttpid, string prizecode, string sort, string tid, string state, JavascriptFunction func)
        {
            // 获取信息
            new System.Threading.Thread(() =>
            {
                bool success = false;
                JObject jData = null;
                try
                {
                    Dictionary<string, string> paramDic = new Dictionary<string, string>();
                    paramDic.Add("pagenum", num.ToString());
                    // The caller's page number is one-based and the request sends it zero-based,
                    // so page 1 becomes "0" and page 3 becomes "2"; num goes out as pagenum.
                    paramDic.Add("intpage", (page - 1).ToString());
                    // The string parameters are sent as given, including null or empty values.
                    paramDic.Add("ttpid", ttpid);
                    paramDic.Add("prizecode", prizecode);
                    paramDic.Add("sort", sort);
                    paramDic.Add("tid", tid);
                    paramDic.Add("state", state);
                    string request = PostInterface("turntableUserPrizeData", paramDic, "");
                    if (string.Compare(string.Empty, request) != 0 && string.Compare("errcode", request) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(request) as JObject;
                        if (CheckData.Check_Bool(jData["success"]))
                        {
                            success = true;
                        }
                    }
                    // 回调前端
                    if (hostForm.IsHandleCreated && !hostForm.IsDisposed)
                    {
                        hostForm.BeginInvoke(new System.Action(() =>
                        {
                            if (success)
                            {
                                string data = JsonConvert.SerializeObject(jData["data"], Formatting.None, Consts.DateTimeConverter);
                                // The second ajaxCallback argument here is 'webcamera01', unlike
                                // 'webcamera09' in NowUp.
                                hostForm.Chromium.ExecuteJavascript("ajaxCallback('" + data.Replace("\\", "\\\\").Replace("'", "\\'") + "','webcamera01')");
                            }
                            else
                            {
                                hostForm.Chromium.ExecuteJavascript("showError('" + ResourceHelper.GetErrorMessage() + "')");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // As in NowUp, a failure here produces only a log entry.
                    WCClient.Code.Common.LogHelper.Log("接口响应消息有误 : " + ex.ToString());
                }
            }).Start();
        }
    }
}
