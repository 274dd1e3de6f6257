/*
 * Exposes JavaScript-callable handlers for the SMS page: ReadPhoneNoList reads an Excel sheet of
 * contacts, filters the "号码" column down to mobile numbers and writes them into the page's
 * #cellNos field, while SelectReceiveList and ReceiveListTypeChange validate their JSON argument.
 * CheckResponse turns a raw server reply into a JObject carrying a "success" flag and reports
 * failures to the page through ReadPhoneNoListCallback. Script calls that touch the browser are
 * marshalled onto the main form with BeginInvoke, and each handler returns early when its first
 * argument is missing or is not a JSON object.
 */
using System;
using System.Data.SqlClient;

using Chromium.Remote.Event;
using Chromium.WebBrowser;
using WCClient;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using System.Web;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using NPOI.SS.UserModel;
using WCClient.Code.Common;
using System.Data;
using WCClient.Code.JSObjects;
using WCClient.Code.Common.Classes;
using WCClient.Code.Common.DAL;
using WCClient.Code.Common.BLL;
using ThoughtWorks.QRCode.Codec;
using WCClient.Code.Common.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 短信平台js对象
    /// </summary>
    public partial class JsSMSObject : JSObject
    {
        #region 群发接口

        /// <summary>
        /// 解析服务端返回结果
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private JObject CheckResponse(string result)
        {
            // Stays false unless the server reply parses and its "error" field is false, so every
            // failure path returns success = false.
            bool success = false;
            JObject json = new JObject();
            string errMsg = string.Empty;
            // The tip is concatenated straight into the script call, so it must already be a valid
            // JavaScript argument expression.
            string tip = JsTips.NetworkError;

            // The literal strings "timeout", "error" and "null" are sentinel replies rather than
            // JSON; each one reports a network error and returns a JObject holding only the
            // success flag.
            if (string.Compare("timeout", result) == 0)
            {
                _mainFrm.Chromium.ExecuteJavascript("ReadPhoneNoListCallback(" + tip + ")");
            }
            else if (string.Compare("error", result) == 0)
            {
                _mainFrm.Chromium.ExecuteJavascript("ReadPhoneNoListCallback(" + tip + ")");
            }
            else if (string.Compare("null", result) == 0)
            {
                _mainFrm.Chromium.ExecuteJavascript("ReadPhoneNoListCallback(" + tip + ")");
            }
            else
            {
                // Only non-sentinel replies are parsed; the parsed object is the one returned,
                // with "success" added to its existing fields.
                json = JsonConvert.DeserializeObject(result) as JObject;

                if (!CheckData.Check_Bool(json["error"]))
                {
                    success = true;
                }
                else
                {
                    // On failure "msg" holds a code string, and the branches below pick the
                    // message shown to the page from it.
                    errMsg = CheckData.Check_String(json["msg"]);

                    if (json["msg"].ToString() == "40001")
                    {
                        _mainFrm.Chromium.ExecuteJavascript("ReadPhoneNoListCallback(" + JsTips.NetworkError + ")");
                    }
                    else if (json["msg"].ToString() == "42001")
                    {
                        // Code 42001 clears the cached access token before telling the page the
                        // login has expired, so the next request has to obtain a fresh token.
                        SettingCacheManager.ResetWAccessToken();
                        _mainFrm.Chromium.ExecuteJavascript("ReadPhoneNoListCallback(" + JsTips.LoginExpired + ")");
                    }
                    else
                    {
                        _mainFrm.Chromium.ExecuteJavascript("ReadPhoneNoListCallback(" + tip + ")");
                    }

                    LogHelper.Log("CheckResponse:" + errMsg);
                }
            }

            // The flag is added on every path, so callers can always read json["success"] whatever
            // the reply was.
            json.Add("success", success);

            return json;
        }

        /// <summary>
        /// 导入联系人
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReadPhoneNoList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // With no arguments from script the call is ignored and no callback is made.
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                // The first script argument is expected to be a JSON string; a parse failure
                // throws and is handled by the outer catch.
                var param = new
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString()),
                };

                if (param.data == null)
                {
                    return;
                }

                // If "filename" is absent, indexing yields null and ToString throws, which the
                // outer catch reports as a template error.
                string filename = param.data["filename"].ToString();

                Action action = delegate
                {
                    try
                    {
                        string rgtphone = null;

                        DataTable dtNoList = null;

                        // The file is always read as the Excel 2007 format, whatever its
                        // extension; a null or empty table is reported as a missing number column.
                        dtNoList = WCClient.Code.Common.NPOIHelper.ReadToDataTable(filename, FileType.EXCEL2007);

                        if (dtNoList == null || dtNoList.Rows.Count == 0)
                        {
                            _mainFrm.BeginInvoke(
                                    new Action(() => _mainFrm.Chromium.ExecuteJavascript("ReadPhoneNoListCallback(" + JsonConvert.SerializeObject(new { msg = "导入失败，未找到号码列，请按规定的模板导入！", }) + ")")));
                            return;
                        }

                        // The sheet must have a column headed "号码"; other columns are ignored.
                        if (!dtNoList.Columns.Contains("号码"))
                        {
                            _mainFrm.BeginInvoke(
                                    new Action(() => _mainFrm.Chromium.ExecuteJavascript("ReadPhoneNoListCallback(" + JsonConvert.SerializeObject(new { msg = "导入失败，请按规定的模板导入！", }) + ")")));
                            return;
                        }


                        rgtphone = string.Empty;

                        if (dtNoList != null && dtNoList.Rows.Count > 0)
                        {
                            string cellNos = string.Empty;

                            //循环联系人列表
                            foreach (DataRow dr in dtNoList.Rows)
                            {
                                // Each cell is tested as text, so numbers stored as numeric cells
                                // are matched on their string form.
                                string phone = dr["号码"].ToString();
                                // Accepts 11-digit numbers whose first three digits fall in the
                                // listed prefixes, e.g. "13812345678" is "138" followed by eight
                                // digits and matches, while "12345" does not.
                                string noRegexStr = "^(13[0-9]|15[0-9]|17[0-9]|14[5-9]|16[6|7]|18[0-9]|19[8|9])\\d{8}$";

                                bool isPhoneNo = false;

                                if (!isPhoneNo)
                                {
                                    isPhoneNo = System.Text.RegularExpressions.Regex.IsMatch(phone, noRegexStr);
                                }

                                if (!isPhoneNo)
                                {
                                    // Rejected values are collected only for the log and never
                                    // sent to the page.
                                    cellNos += phone + ",";
                                    continue;
                                }

                                // Example: rows "13812345678" and "12345" leave rgtphone as
                                // "13812345678," and cellNos as "12345,".
                                rgtphone += phone + ",";
                            }

                            LogHelper.Log("InvalidPhoneNos:" + cellNos);
                        }

                        // Removing the trailing separator gives a plain comma-separated list,
                        // which is empty when no row matched.
                        rgtphone = rgtphone.TrimEnd(',');

                        // BeginInvoke cannot be used on a form whose handle is not created or that
                        // is disposed, so the result is dropped in that case.
                        if (!_mainFrm.IsHandleCreated || _mainFrm.IsDisposed)
                            return;

                        // The list is embedded inside single quotes in the script, so valid
                        // numbers, being digits only, cannot break the quoting.
                        _mainFrm.BeginInvoke(
                                new Action(() => _mainFrm.Chromium.ExecuteJavascript("$('#cellNos').val('" + rgtphone + "')")));
                    }
                    catch (Exception exp)
                    {
                        // Any failure while reading or filtering the sheet is shown to the user as
                        // a template error and the full exception is logged.
                        _mainFrm.BeginInvoke(
                                        new Action(() => _mainFrm.Chromium.ExecuteJavascript("ReadPhoneNoListCallback(" + JsonConvert.SerializeObject(new { msg = "导入失败，请按规定的模板导入！", }) + ")")));
                        LogHelper.Log("ImportFromExcel" + exp.ToString());
                    }
                };

                // The import is posted to the main form's message loop, so the file is read on the
                // UI thread after this handler returns.
                _mainFrm.BeginInvoke(action);
            }
            catch (Exception exp)
            {
                _mainFrm.BeginInvoke(
                                new Action(() => _mainFrm.Chromium.ExecuteJavascript("ReadPhoneNoListCallback(" + JsonConvert.SerializeObject(new { msg = "导入失败，请按规定的模板导入！", }) + ")")));
                LogHelper.Log("ImportFromExcel" + exp.ToString());
            }
        }

        /// <summary>
        /// 选择联系列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectReceiveList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Missing arguments end the call silently, as in the import handler.
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                var param = new
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString()),
                };

                // A first argument that does not deserialize to an object ends the call without a
                // callback.
                if (param.data == null)
                {
                    return;
                }

                Action action = delegate
                {
                };
                action.BeginInvoke(null, null);

            }
            catch (Exception exp)
            {
                // Exceptions, such as malformed JSON in the argument, are logged and the page is
                // sent the network-error tip.
                LogHelper.Log("SearchS4Wifi:" + exp.ToString());
                _mainFrm.Chromium.ExecuteJavascript("ReadPhoneNoListCallback(" + JsTips.NetworkError + ")");
            }
        }

        
        /// <summary>
        /// 号码类型改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReceiveListTypeChange(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Missing arguments end the call silently.
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                var param = new
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString()),
                };

                // A first argument that is not a JSON object ends the call without a callback.
                if (param.data == null)
                {
                    return;
                }

                Action action = delegate
                {
                    
                };
                action.BeginInvoke(null, null);

            }
            catch (Exception exp)
            {
                // Parse failures are logged and reported to the page through the same callback
                // used by the import handler.
                LogHelper.Log("SearchS4Wifi:" + exp.ToString());
                _mainFrm.Chromium.ExecuteJavascript("ReadPhoneNoListCallback(" + JsTips.NetworkError + ")");
            }
        }
        #endregion
    }
}
