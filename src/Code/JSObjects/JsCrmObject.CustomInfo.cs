/*
 * Exposes two operations to the browser page of the CRM script object. GetCustomInfo gathers a
 * cached customer record, its saved chat history grouped by session, and two dictionary lists from
 * the settings cache into one JSON object. It then passes that object to the page function
 * crm.getCRMCustomInfo. UploadFile reads its parameters from the jobj field, lets the user pick
 * one file and posts it with those parameters. Depending on the response it dispatches a page or
 * form callback. Both methods log exceptions instead of rethrowing, and skip UI callbacks once the
 * browser control is disposed or has no handle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Chromium.WebBrowser;
using ICSharpCode.SharpZipLib.Zip;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Managers;
using WCClient.Code.Models;
using WCClient.Code.Util;
using WCClient.Forms.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsCrmObject : JSObject
    {
        /// <summary>
        /// 获取客户资料
        /// </summary>
        public void GetCustomInfo(string customid)
        {
            try
            {
                var ci = CRMCacheManager.GetCustomItem(customid);
                // An unknown customer id ends the call without any page callback, so the page
                // receives nothing.
                if (ci == null)
                    return;

                // The customer id doubles as the history session id, so history is looked up under
                // the same key as the customer.
                var sessionid = customid;

                JObject jobj = new JObject();

                //显示所保存的聊天记录
                Dictionary<HSessionItem, List<TmpMessageItem>> totalmsg = null;
                JArray jarr = null;
                if (!string.IsNullOrEmpty(sessionid))
                {
                    totalmsg = HistoryData.GetHistoryRecord(sessionid, 0L, 0L);
                    if (totalmsg != null && totalmsg.Count > 0)
                    {
                        // Each session becomes one object, {time: session key, data: its message
                        // list}, in the dictionary's enumeration order.
                        jarr = new JArray();
                        Dictionary<HSessionItem, List<TmpMessageItem>>.Enumerator enumerator = totalmsg.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            JObject jo = new JObject();
                            KeyValuePair<HSessionItem, List<TmpMessageItem>> item = enumerator.Current;
                            jo.Add("time", JToken.FromObject(item.Key));
                            jo.Add("data", JToken.FromObject(item.Value));
                            jarr.Add(jo);
                        }
                    }
                }

                // The key is added even when jarr is null, so the page sees history as null when
                // there is no id or no saved records.
                jobj.Add("history", jarr);
                // The cache key joins two enum names, and the two lists differ only in the second
                // name: BusinessType here, AccountType below.
                List<DictionaryItem> vipLevels = SettingCacheManager.GetCacheList<DictionaryItem>(DateCategoryEnum.VipLevel.ToString() +  DateCategoryType.BusinessType.ToString(), "");
                jobj.Add("vipLevels", vipLevels == null ? null : JToken.FromObject(vipLevels));
                List<DictionaryItem> vipCategorys = SettingCacheManager.GetCacheList<DictionaryItem>(DateCategoryEnum.VipLevel.ToString() + DateCategoryType.AccountType.ToString(), "");
                jobj.Add("vipCategorys", vipCategorys == null ? null : JToken.FromObject(vipCategorys));
                jobj.Add("customInfo", JToken.FromObject(ci));
                // ExecuteJavascript is marshalled onto the control's thread with BeginInvoke. This
                // check avoids invoking on a disposed control or one without a window handle.
                if (!Chromium.IsDisposed && Chromium.IsHandleCreated)
                {
                    Chromium.BeginInvoke(new Action(() =>
                    {
                        // The payload is serialized with Consts.DateTimeConverter, so dates in
                        // history and customInfo follow that converter's format.
                        Chromium.Chromium.ExecuteJavascript("crm.getCRMCustomInfo" + "(" + Newtonsoft.Json.JsonConvert.SerializeObject(jobj, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter) +  ")");
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetCRMCustomInfo:" + ex.ToString());
            }
        }


        /// <summary>
        /// 上传文件
        /// </summary>
        public void UploadFile()
        {
            try
            {
                // The jobj field must be filled before this call; every parameter is read from it.
                JObject data = this.jobj;
                var filename = CheckData.Check_String(data["filename"]);
                var type = CheckData.Check_String((string)data["type"]);
                var ofd = new OpenFileDialog()
                {
                    RestoreDirectory = true,
                    Multiselect = false
                };
                // Cancelling the dialog returns silently, with no page callback.
                if (ofd.ShowDialog() != DialogResult.OK)
                    return;

                var field1 = (string)CheckData.Check_String(data["field1"]);
                var field2 = (string)CheckData.Check_String(data["field2"]);
                var field3 = (string)CheckData.Check_String(data["field3"]);
                var field4 = (string)CheckData.Check_String(data["field4"]);
                var field5 = (string)CheckData.Check_String(data["field5"]);

                string filetitle = string.Empty;
                // filetitle is the name without its last extension, for example "report.v2.xlsx"
                // gives "report.v2". A name with no dot leaves it empty.
                if (ofd.SafeFileName.LastIndexOf('.') > -1)
                    filetitle = ofd.SafeFileName.Substring(0, ofd.SafeFileName.LastIndexOf('.'));

                JObject joParam = new JObject();
                joParam.Add("field1", field1);
                joParam.Add("field2", field2);
                joParam.Add("field3", field3);
                // The posted "type" is the full selected file name. The type read from jobj only
                // decides whether a failure is reported to the page.
                joParam.Add("type", ofd.SafeFileName);
                joParam.Add("filetitle", filetitle);
                joParam.Add("field4", field4);
                joParam.Add("field5", field5);
                joParam.Add("operatorId", Config.OperatorID);

                var upResult = this.Chromium.WeChatHttpRequest(ApiUrl.UploadFile, joParam, ofd.FileName);
                // A "{}" response ends the upload without any feedback.
                if (string.Compare("{}", upResult) == 0)
                    return;

                // The as-cast gives null for a response that is not a JSON object, which is
                // handled below.
                var obj = JsonConvert.DeserializeObject(upResult) as JObject;

                if (!Chromium.IsDisposed && Chromium.IsHandleCreated)
                {
                    if (obj == null)
                    {
                        Chromium.BeginInvoke(new Action(this.UploadResultEmpty));
                        return;
                    }

                    var result = Convert.ToBoolean(obj["success"]);
                    if (!result)
                    {
                        Chromium.BeginInvoke(new Action(() => {
                            // The failure message reaches crm.returnUploadFile only when type is
                            // "uploadtype"; for any other type a failed upload shows nothing.
                            if (type == "uploadtype")
                            {
                                Chromium.Chromium.ExecuteJavascript("crm.returnUploadFile(" + JsonConvert.SerializeObject(obj["message"], Newtonsoft.Json.Formatting.None) + ");");
                            }
                        }));
                    }
                    else if ((string)CheckData.Check_String(obj["code"]) == "resultcode")
                    {
                        Chromium.BeginInvoke(new Action(this.UploadResultMatched));
                    }
                    else
                    {
                        Chromium.BeginInvoke(new Action(this.UploadResultOther));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("UploadCRMCustomFile:" + ex.ToString());
                // After logging, a warning box is shown on the UI thread, but only while the
                // control is still usable.
                if (!Chromium.IsDisposed && Chromium.IsHandleCreated)
                {
                    Chromium.BeginInvoke(new Action(() => {
                        new FrmMessageBox1("上传客户资料失败！", "提示", false, FrmMessageBox1.TypeEnum.Warning).Show();
                    }));
                }
                return;
            }
        }
    }
}
