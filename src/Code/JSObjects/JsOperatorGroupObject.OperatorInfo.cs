/*
 * Handles operator-group and operator actions for an embedded Chromium page. Each request method
 * calls a server endpoint through RequestCommon.HttpGetData, reads the JSON reply's success and
 * error fields, and reports the outcome to the page as script strings, mostly via handlers posted
 * with BeginInvoke onto the owner form's thread. Saving and refreshing also update local operator
 * data through SaveLocalOperator and RefreshLocalOperator, and a save first checks operatorList
 * for a name clash. Any exception in a request method is logged, and no result is shown.
 */
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 操作员组管理
    /// </summary>
    public partial class JsOperatorGroupObject : JSObject
    {
        /// <summary>
        /// 显示新增操作员组的结果
        /// </summary>
        private void ShowAddGroupResult(bool success, JObject jData, string error)
        {
            if (success)
            {
                CfxFrame pFrame = ownerForm.Chromium.Browser.GetFrame("webgroup_manage");

                // The "data" part of the server reply is serialized on one line and passed as a
                // JavaScript object literal to addGroupItem inside the "webgroup_manage" frame.
                pFrame.ExecuteJavaScript("addGroupItem(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ");");

                ownerForm.Chromium.ExecuteJavascript("hideDialog();showFloat('" + TipText.SaveSuccess() + "', gWarningDiv, pageDataObj.pageOptionDiv);");

                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_kfyfz, EnumActionSub.add, "新增操作员组", "");
            }
            else
            {
                // Only the exact error text "exist" picks the name-exists tip, because
                // string.Compare is case-sensitive here. Any other value, including "Exist", empty
                // or null, picks the save-failed tip.
                ownerForm.Chromium.ExecuteJavascript("showFloat('" + (string.Compare(error, "exist") == 0 ? TipText.NameExists() : TipText.SaveFailed()) + "', gWarningDiv, pageDataObj.pageOptionDiv);");
            }
        }

        /// <summary>
        /// 删除操作员
        /// </summary>
        /// <param name="operatorData"></param>
        private void DeleteOperator(JObject operatorData)
        {
            try
            {
                // The current tick count is appended so each request URL differs from the last.
                // The endpoint name and parameters are passed separately to HttpGetData.
                string url = Config.ServerURL + "api/balance/" + Config.AccountID.ToString() + "/" + DateTime.Now.Ticks.ToString();
                string response = RequestCommon.HttpGetData(url, "user/DelOperator_http", new Dictionary<string, string>() { { "operatorid", operatorData["id"].ToString() } });

                bool success = false;
                JObject result = null;
                string error = string.Empty;

                // An empty reply leaves success false and error empty, and the result handler
                // still runs with those values.
                if (response.Length > 0)
                {
                    // If the reply is not a JSON object, result is null and the next line throws.
                    // The catch below logs it, and no result reaches the page.
                    result = JsonConvert.DeserializeObject(response) as JObject;

                    // The outcome comes from the reply's success field through Check_Bool. On the
                    // other branch, the reply's error text is kept for the result handler.
                    if (!CheckData.Check_Bool(result["success"]))
                    {
                        success = true;
                    }
                    else
                    {
                        error = CheckData.Check_String(result["error"]);
                    }
                }

                // BeginInvoke needs a window handle, so the result is posted only while the form
                // has one and is not disposed. Otherwise the result is dropped.
                if (ownerForm.IsHandleCreated && !ownerForm.IsDisposed)
                {
                    ownerForm.BeginInvoke(new Action(() => ShowDeleteOperatorResult(success, error)));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[JsOperatorGroupObject] - " + ex.ToString());
            }
        }

        //获取用户管理中的操作员最新数据，刷新本地缓存
        private void GetOperatorBaseInfo(long operatorid)
        {
            try
            {
                Dictionary<string, string> pBaseData = new Dictionary<string, string>();
                pBaseData.Add("operatorid", operatorid.ToString());

                string apiAddr = Config.ServerURL + "api/balance/" + Config.AccountID.ToString() + "/" + DateTime.Now.Ticks.ToString();
                string apiData = RequestCommon.HttpGetData(apiAddr, "user/GetUserInfo_http", pBaseData);

                JObject apiResult = null;
                string apiError = string.Empty;
                // An empty reply counts as failure with an empty error. For a non-empty reply, the
                // Check_Bool test below decides.
                bool apiSuccess = (apiData.Length > 0);

                if (apiSuccess)
                {
                    apiResult = JsonConvert.DeserializeObject(apiData) as JObject;
                    apiSuccess = !CheckData.Check_Bool(apiResult["success"]);

                    if (!apiSuccess)
                    {
                        apiError = CheckData.Check_String(apiResult["error"]);
                    }
                }

                if (apiSuccess)
                {
                    // Only a successful call hands the id to RefreshLocalOperator. The reply body
                    // is used for nothing beyond its success and error fields.
                    RefreshLocalOperator(operatorid);
                }

                if (ownerForm.IsHandleCreated && !ownerForm.IsDisposed)
                {
                    ownerForm.BeginInvoke(new Action(() => ShowGetOperatorBaseInfoResult(apiSuccess, apiError)));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[JsOperatorGroupObject] - " + ex.ToString());
            }
        }

        /// <summary>
        /// 保存指定操作员基本信息
        /// </summary>
        /// <param name="operatorData"></param>
        private void SaveOperatorBaseInfo(JObject operatorData)
        {
            try
            {
                // Another operator with the same name blocks the save, but the same operatorid is
                // excluded so an operator can keep its own name. For example, saving "A" with id 5
                // is blocked if operatorList holds "A" with id 7, but not if the only "A" is id 5.
                SimpleOperatorItem pExistOperator = operatorList.FirstOrDefault(v => v.operatorname == operatorData["operatorname"].ToString() && !(v.operatorid == CheckData.Check_Long(operatorData["operatorid"])));

                if (pExistOperator != null)
                {
                    // This message runs directly rather than through BeginInvoke, and the method
                    // returns before any request is sent.
                    ownerForm.Chromium.ExecuteJavascript("showFloat('" + TipText.NameExists() + "', gWarningDiv, pageDataObj.pageOptionDiv);");
                    return;
                }

                Dictionary<string, string> pBaseData = new Dictionary<string, string>();

                // Every property of operatorData becomes a request parameter, with its value
                // turned to text by JToken.ToString, so nested objects are sent as JSON text.
                foreach (JProperty pProperty in operatorData.Properties())
                {
                    pBaseData.Add(pProperty.Name, pProperty.Value.ToString());
                }

                string url = Config.ServerURL + "api/balance/" + Config.AccountID.ToString() + "/" + DateTime.Now.Ticks.ToString();
                string response = RequestCommon.HttpGetData(url, "user/SaveOperator_http", pBaseData);

                bool success = false;
                JObject result = null;
                string error = string.Empty;

                if (response.Length > 0)
                {
                    result = JsonConvert.DeserializeObject(response) as JObject;

                    if (!CheckData.Check_Bool(result["success"]))
                    {
                        success = true;

                        // The local copy is built from the submitted operatorData, not from the
                        // server reply, and is then stored through SaveLocalOperator.
                        SimpleOperatorItem pOperatorInfo = JsonConvert.DeserializeObject<SimpleOperatorItem>(operatorData.ToString());

                        SaveLocalOperator(pOperatorInfo);
                    }
                    else
                    {
                        error = CheckData.Check_String(result["error"]);
                    }
                }

                if (ownerForm.IsHandleCreated && !ownerForm.IsDisposed)
                {
                    ownerForm.BeginInvoke(new Action(() => ShowSaveOperatorResult(success, error)));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[JsOperatorGroupObject] - " + ex.ToString());
            }
        }
    }
}
