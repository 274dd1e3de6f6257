/*
 * Two script-callable methods let the embedded Chromium page fetch a customer record and save memo
 * columns through the server. Each parses its JSON argument on the calling thread, then hands the
 * HTTP request to ApplicationForm.Instance.AsyncListen so it runs off the caller. A fetched record
 * goes into CRMCacheManager, and a successful save updates local rows through CRMData. Results go
 * back to the page by running a named JavaScript callback, marshalled onto the owner form's thread
 * with BeginInvoke.
 */
using Chromium.Remote;
using Chromium.WebBrowser;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Management;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;
using ThoughtWorks.QRCode.Codec;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Code.Models.MiniProgram;
using WCClient.Code.Tools.HTTP;
using WCClient.Code.WeChat.HTTP.FileUpload;
using WCClient.Code.WeChat.HTTP.NEX;

namespace WCClient.Code.JSObjects
{
    public partial class JsCrmObject : JSObject
    {
        public void GetCustomerItem(string json)
        {
            // The JSON is parsed before the async hand-off, so malformed input throws to the
            // caller and is not logged. A non-object value fails this cast.
            JObject result = (JObject)JsonConvert.DeserializeObject(json);
            ApplicationForm.Instance.AsyncListen(() =>
            {
                try
                {
                    Dictionary<string, string> data = new Dictionary<string, string>();

                    // Each top-level property becomes a request field. Nested objects or arrays
                    // are sent as their JSON text, because JToken.ToString gives formatted JSON
                    // for them.
                    foreach (JProperty jpro in result.Properties())
                    {
                        data.Add(jpro.Name, jpro.Value.ToString());
                    }
                    // The m parameter holds the current tick count, so the query string changes on
                    // every call.
                    string url = Config.ServerURL + "/" + CmdString.GET_CUSTOMER + "?accID="
                        + Config.AccountID.ToString() + "&m=" + DateTime.Now.Ticks;
                    string html = RequestCommon.HttpGetData(url, CmdString.C_GET_CUSTOMER, data);

                    bool success = false;
                    JObject jsonData = null;
                    CustomItem visitor = null;

                    string msg = string.Empty;

                    // A response equal to CmdString.CODE skips parsing, leaving success false, so
                    // the page gets the failure callback.
                    if (String.Compare(CmdString.CODE, html) != 0)
                    {
                        jsonData = JsonConvert.DeserializeObject(html) as JObject;

                        // Success is taken when Check_Bool returns false for the SUCCESS field,
                        // and the record is read from the DATA field.
                        if (!CheckData.Check_Bool(jsonData[CmdString.SUCCESS]))
                        {
                            success = true;
                            visitor = JsonConvert.DeserializeObject<CustomItem>(jsonData[CmdString.DATA].ToString());
                            if (visitor != null)
                            {
                                CRMCacheManager.AddCacheModel(visitor);
                            }
                        }
                        else
                        {
                            msg = CheckData.Check_String(jsonData[CmdString.ERROR_MSG]);
                        }
                    }

                    // If the form has no window handle yet or is already disposed, no callback is
                    // posted and the page is never answered.
                    if (ownerForm.IsHandleCreated && !ownerForm.IsDisposed)
                    {
                        ownerForm.BeginInvoke(new Action(() =>
                        {
                            // The page gets the record only if the DATA field also produced a
                            // non-null object. Otherwise the call counts as a failure even when
                            // success was set.
                            if (success && visitor != null)
                            {
                                CustomDataAccess.PushCardData(visitor);
                                ownerForm.Chromium.ExecuteJavascript("GetCustomerItemCallback(true,"
                                    + JsonConvert.SerializeObject(visitor, Formatting.None) + ")");
                                ownerForm.Chromium.ExecuteJavascript("ShowTip(\""
                                    + CommonMessages.GetCustomerSucceeded + "\")");
                            }
                            else
                            {
                                // Failure passes a fixed message string to the page rather than
                                // the server's error text.
                                ownerForm.Chromium.ExecuteJavascript("GetCustomerItemCallback(false,\""
                                    + CrmMessages.GetCustomerFailed + "\")");
                            }
                        }));
                    }

                }
                catch (Exception e)
                {
                    // A network, parse or cache error ends up here, and the page then gets no
                    // callback at all.
                    LogHelper.Log("GetCustomerItem " + e.ToString());
                }
            });
        }

        public void SaveCustomerMemo(String jsonData)
        {
            // The argument must be a JSON array, or this cast throws on the calling thread before
            // any request is made.
            JArray columns = (JArray)JsonConvert.DeserializeObject(jsonData);
            ApplicationForm.Instance.AsyncListen(() =>
            {
                try
                {
                    Dictionary<string, string> data = new Dictionary<string, string>();
                    // The whole array is sent as one compact JSON string under the content key.
                    data.Add(CmdString.C_CONTENT, JsonConvert.SerializeObject(columns, Formatting.None));


                    string url = Config.ServerURL + "/" + CmdString.GET_CUSTOMER + "?accID="
                        + Config.AccountID.ToString() + "&m=" + DateTime.Now.Ticks;
                    // This uses the same endpoint URL as the customer fetch, with the memo command
                    // instead.
                    string html = RequestCommon.HttpGetData(url, CmdString.C_SET_MEMO, data);

                    bool success = false;

                    string msg = string.Empty;

                    if (String.Compare(CmdString.CODE, html) != 0)
                    {
                        var jsonResult = JsonConvert.DeserializeObject(html) as JObject;
                        if (!CheckData.Check_Bool(jsonResult[CmdString.SUCCESS]))
                        {
                            success = true;
                            CRMData crmData = new CRMData();
                            Dictionary<string, object> values = new Dictionary<string, object>();
                            values.Add("IsDeleted", 1);
                            values.Add("OperatorID", Config.OperatorID);
                            // Each array element must be a primitive value, because the loop casts
                            // to JValue. An object element throws, and the error is logged with no
                            // callback. Every listed column gets the same IsDeleted 1 and current
                            // OperatorID values.
                            foreach (JValue column in columns)
                            {
                                crmData.UpdateCustomColumns(column.ToString(), values);
                            }
                        }
                        else
                        {
                            msg = CheckData.Check_String(jsonResult[CmdString.ERROR_MSG]);
                        }
                    }

                    if (ownerForm.IsHandleCreated && !ownerForm.IsDisposed)
                    {
                        ownerForm.BeginInvoke(new Action(() =>
                        {
                            // Only the success flag is reported, so the page learns nothing of the
                            // server's error message.
                            if (success)
                            {
                                ownerForm.Chromium.ExecuteJavascript("SaveCustomerMemoCallback(true)");
                            }
                            else
                            {
                                ownerForm.Chromium.ExecuteJavascript("SaveCustomerMemoCallback(false)");
                            }
                        }));
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("保存顾客备忘数据出错" + e.ToString());
                }
            });
        }
    }
}
