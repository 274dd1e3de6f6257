/*
 * Handlers called from JavaScript in the embedded Chromium page, as part of the
 * JsInterTurntableObject class. They cover picking and uploading an image, loading a questionnaire
 * list, sending account and platform configuration, switching the page module and fetching an
 * iPlatform service account. Handlers that take input parse the first JS argument as JSON or a
 * string. Slower work runs on a background delegate started with BeginInvoke, and results go back
 * by calling a named global JS function. Exceptions raised before the background work starts are
 * logged and not rethrown, so the page then gets no callback.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;
using System.Collections.Generic;

namespace WCClient.Code.JSObjects
{
    public partial class JsInterTurntableObject : JSObject
    {
        /// <summary>
        /// 选择图片
        /// </summary>
        void JS_SelectPicFileDialog(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                string successCallBack;
                JObject data;

                // With no arguments the indexer throws, and the catch below logs it, so the page
                // gets no reply.
                data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                if (data == null || data["filetype"] == null)
                {
                    return;
                }

                // The "filetype" field is later called as the global JS function that receives the
                // upload result. An empty value means no dialog is shown.
                successCallBack = (string)CheckData.Check_String(data["filetype"]);

                if (!string.IsNullOrEmpty(successCallBack))
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog()
                    {
                        Filter = "图片文件|*.jpg;*.jpeg;*.png;*.bmp"            //筛选文件
                    };

                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        var filename = (string)openFileDialog.FileName;

                        var fileInfo = new System.IO.FileInfo(filename);
                        // FileInfo.Length is in bytes, so Config.Pic_Size_Max is compared as a
                        // byte count. An oversized file produces only an alert and no callback.
                        bool overSize = fileInfo.Length > Config.Pic_Size_Max;
                        if (overSize)
                        {
                            mp.Chromium.ExecuteJavascript("alert('图片大小超出限制');");
                            return;
                        }

                        //直接去请求
                        new Action(() =>
                        {
                            // The chosen path is added to the same JObject that is sent, so the
                            // upload request carries both "filetype" and "filename".
                            data["filename"] = filename;
                            string url = Config.ServerURL + "api/ObjectStore/BatchUploadFile";
                            string ret = RequestCommon.RequestFileHTTP(url, "", null, (JObject)data, "");
                            // An empty response ends the work silently, with no JS callback.
                            if (string.Compare(ret, string.Empty) != 0)
                            {
                                // The response is expected to be JSON holding an object under
                                // "Doamin" with a "code" field.
                                string code = (string)CheckData.Check_String(((JObject)((JObject)JsonConvert.DeserializeObject(ret))["Doamin"])["code"].ToString());
                                bool success = false;
                                if (code != null)
                                {
                                    try
                                    {
                                        // Success only when the code parses as the integer 200.
                                        // For example, "200" gives true, while "abc" throws
                                        // FormatException and gives false.
                                        success = Convert.ToInt32(code) == 200;
                                    }
                                    catch (Exception)
                                    {
                                        success = false;
                                    }

                                }
                                //执行Js回调方法
                                JSCallback.AsyncExecuteCallBack(() =>
                                {
                                    bool successCallBack2 = !string.IsNullOrEmpty(successCallBack);
                                    if (successCallBack2)
                                    {
                                        // The JS function receives the success flag and the raw
                                        // response text, so the page can read the full reply
                                        // itself.
                                        mp.Chromium.GetGlobal().ExecuteFunction(successCallBack.ToString(), success, ret);
                                    }
                                });
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JS_SelectPicFileDialog  " + ex.ToString());
            }
        }


        /// <summary>
        /// 获取调查问卷
        /// </summary>
        void JS_GetQuestionnaireListInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call with no arguments does nothing and gets no callback.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject jData = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (jData == null)
                    {
                        return;
                    }

                    int num = CheckData.Check_Int(jData["num"]);
                    int page = CheckData.Check_Int(jData["page"]);
                    string sort = (string)CheckData.Check_String(jData["sort"]);
                    string status = (string)CheckData.Check_String(jData["status"]);
                    string name = (string)CheckData.Check_String(jData["name"]);

                    Action a = () =>
                    {
                        WebMsgModel questionnaireInfo = new WebMsgModel()
                        {
                            sort = sort,
                            status = status,
                            page = page,
                            num = num,
                            name = name
                        };
                        // mp.GetQuestionnaireListInfoCallback runs on the background thread
                        // started below, and its result is passed straight to the page's callback.
                        mp.Chromium.GetGlobal().ExecuteFunction("JS_TurntableCallback.GetQuestionnaireListInfoCallback", mp.GetQuestionnaireListInfoCallback(questionnaireInfo));
                    };
                    a.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JS_GetQuestionnaireListInfo  " + ex.ToString());
            }
        }

        /// <summary>
        /// 获取基础信息
        /// </summary>
        void JS_GetBasicConfiguration(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A fresh snapshot of the current Config values, built on every call, so the page
                // sees values as they are now.
                JObject data = new JObject();
                data["AccountName"] = Config.LoginAccount;
                data["AccountID"] = Config.AccountID;
                data["OperatorID"] = Config.OperatorID;
                data["OperatorName"] = Config.OperatorName;
                data["GroupID"] = Config.GroupID;
                data["ServerURL"] = Config.ServerURL;
                data["SystemType"] = Config.SystemType;
                data["PlatformName"] = Config.PlatformName;
                data["GetTime"] = Util.Helper.Auxiliary.GetTime();
                data["MPHost"] = Config.MPHost;
                data["WeChatHost"] = Config.WeChatHost;
                data["Avatar"] = Config.Avatar;
                // The role cache key is built from the role id; for example, RoleID 3 gives
                // "Config.RoleInfo_3". If no cached role is found, RoleName is an empty string.
                RoleItem roleItem = OperatorCacheManager.GetCacheModel<RoleItem>("Config.RoleInfo_" + Config.RoleID.ToString(), "");
                data["RoleName"] = roleItem == null ? "" : roleItem.Name;
                data["AccountPermission"] = Config.AccountPermission.ToString();
                data["IPlatformModule"] = Config.IPlatformModule.ToString();
                data["IPlatformHost"] = Config.IPlatformHost;

                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                // The operator list goes through JSON and back into a JArray so it nests in the
                // payload. A null list stays null.
                data["Operators"] = operators == null ? null : JArray.Parse(JsonConvert.SerializeObject(operators));
                // "IPlatformAccount" is added only when mp.IPAccount is set, so the page must
                // handle the key being absent.
                if (mp.IPAccount != null)
                {
                    data["IPlatformAccount"] = JToken.FromObject(mp.IPAccount);
                }

                // The JSON is pasted into the script text as an object literal. Formatting.None
                // keeps it on one line.
                mp.Chromium.ExecuteJavascript("JS_TurntableCallback.BasicConfigurationCallback(" + data.ToString(Formatting.None) + ")");
            }
            catch (Exception ex)
            {
                LogHelper.Log("JS_GetBasicConfiguration  " + ex.ToString());
            }
        }

        /// <summary>
        /// 设置x1界面平台模块
        /// </summary>
        void JS_SetX1HomePlatformModule(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The first argument's string value is handed unchanged to
                    // mp.SetChromiumModule.
                    string EntryModule = e.Arguments[0].StringValue;
                    mp.SetChromiumModule(EntryModule);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JS_SetX1HomePlatformModule  " + ex.ToString());
            }
        }

        /// <summary>
        /// 请求数据
        /// </summary>
        private string Get_Request(string json, Dictionary<string, string> dic, string IsSign = "")
        {
            // "-2" is a sentinel for "no access token", and Get_IPlatform_Service_Account checks
            // for it.
            var token = SettingCacheManager.GetIPlatformAccessToken(true);
            if(token == null)
            {
                return "-2";
            }
            // The account id, current tick count and token travel in the query string, so the URL
            // differs on every call. The json argument is passed to HttpGet separately, not placed
            // in the URL.
            var url = "https://" + Config.IPlatformHost + "/ipa/api/open/get?t=" + Config.AccountID + "&d=" + DateTime.Now.Ticks + "&ait=" + token.token;
            return RequestCommon.HttpGet(url, json, dic, IsSign);
        }


        /// <summary>
        /// 获取iPlatform服务账号
        /// </summary>
        void Get_IPlatform_Service_Account()
        {
            try
            {
                Dictionary<string, string> DicParams = new Dictionary<string, string>();
                string ret = Get_Request("AccountSettings/GetFirstAccount", DicParams);
                JObject jData = null;

                bool success = false;
                // "1" and "-2" are treated as failures and skip parsing; any other reply is parsed
                // as a JSON object.
                if (!(ret == "1" || ret == "-2"))
                {
                    jData = JsonConvert.DeserializeObject(ret) as JObject;
                    // A false ReturnCode counts as success here. For example,
                    // {"ReturnCode":false,...} sets success to true.
                    if (!(bool)jData["ReturnCode"])
                    {
                        success = true;
                    }
                }

                // The callback is marshalled to the form's thread only while the form has a handle
                // and is not disposed. Otherwise it is dropped.
                if (mp.IsHandleCreated && !mp.IsDisposed)
                {
                    //执行Js回调方法
                    mp.BeginInvoke(new Action(() =>
                    {
                        // jData is null when the request failed, so the page receives false and
                        // null.
                        mp.Chromium.GetGlobal().ExecuteFunction("JS_TurntableCallback.GetFirstAccount", success, jData);
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JS_GetQuestionnaireListInfo  " + ex.ToString());
            }
        }

        /// <summary>
        /// 转盘关闭
        /// </summary>
        private void CloseTransfer()
        {
            // Tells the page through its close callback; nothing else is done here.
            mp.Chromium.ExecuteJavascript("JS_TurntableCallback.CloseChromeCallback();");
        }
    }
}
