/*
 * Both methods ask the server for the account's knowledge data (standard data or the public
 * model), sending the given id in a header. A reply other than "1" is parsed as JSON and counted
 * as a success only when its error flag is false. The outcome is then posted to the main form's UI
 * thread. Exceptions are written to the log and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WeltaLia.Code.Common;
using Chromium;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Chromium.WebBrowser;

namespace WeltaLia.Code.JSObjects
{
    public partial class JsKnowledgeObject : JSObject
    {
        private void SynchStandardData(int id)
        {
            try
            {
                var headers = new Dictionary<string, string>();

                //获取变动的部分
                headers.Add(KUrls.JsonProtocolHeaderKey, id.ToString());

                // The tick count appended as the "_" parameter makes every request URL distinct.
                string url = Config.ServerURL + KUrls.KnowledgeBase_KnowledgeController_GetStandard + Config.AccountID + "&_=" + DateTime.Now.Ticks;
                string result = RequestCommon.HttpGetData(url, "HD_DataPro_ReadWriteClient_V2/KnowledgeBase/KnowledgeController/GetStandard", headers);

                bool success = false;
                JObject jData = null;

                // A reply of exactly "1" skips parsing and leaves success false, so the failure
                // branch below still runs.
                if (string.Compare("1", result) != 0)
                {
                    //数据有变化时才更新
                    jData = JsonConvert.DeserializeObject(result) as JObject;

                    if (!CheckData.Check_Bool(jData["error"]))
                    {
                        success = true;
                    }
                }

                // BeginInvoke needs a live window handle, so nothing is posted before the form's
                // handle exists or after the form is disposed.
                if (!this.MainForm.IsHandleCreated || this.MainForm.IsDisposed)
                {
                    return;
                }

                // The delegate runs later on the UI thread, outside this try block, and reads the
                // success and jData values captured here.
                this.MainForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        // Only the items and version under "data" are sent, and dates are written
                        // with the shared converter.
                        string data = JsonConvert.SerializeObject(new { Items = jData["data"]["items"], Version = jData["data"]["version"] }, new Newtonsoft.Json.JsonConverter[] { Consts.DateTimeConverter });

                        // The JSON is pasted straight into the script as an object literal, and
                        // the true argument is passed on unchanged.
                        this.MainForm.Chromium.Browser.GetFrame("KnowledgeObject").ExecuteJavaScript(@"document.gMainWebForm.refreshStandardData(" + data + @", true);");
                    }
                    else
                    {
                        this.MainForm.Chromium.ExecuteJavascript("console.error('" + Consts.JsHandlerCommon.GetErrorMessage() + "');");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("云平台客户端.代码.JSObjects.JsKnowledgeObject.SynchStandardData 出错：" + ex.ToString());
            }
        }

        private void SynchPublicModelData(int id)
        {
            try
            {
                var headers = new Dictionary<string, string>();

                //获取变动的部分
                headers.Add(KUrls.JsonProtocolHeaderKey, id.ToString());

                string url = Config.ServerURL + KUrls.KnowledgeBase_KnowledgeController_GetPublicModel + Config.AccountID + "&_=" + DateTime.Now.Ticks;
                string result = RequestCommon.HttpGetData(url, "HD_DataPro_ReadWriteClient_V2/KnowledgeBase/KnowledgeController/GetPublicModel", headers);

                bool success = false;
                JObject jData = null;
                string error = string.Empty;

                if (string.Compare("1", result) != 0)
                {
                    //数据有变化时才更新
                    jData = JsonConvert.DeserializeObject(result) as JObject;

                    // The message is read only when the error flag is set; on success, or when the
                    // reply is "1", error stays empty.
                    if (CheckData.Check_Bool(jData["error"]))
                    {
                        error = CheckData.Check_String(jData["message"]);
                    }
                    else
                    {
                        success = true;
                    }
                }

                if (!this.MainForm.IsHandleCreated || this.MainForm.IsDisposed)
                {
                    return;
                }

                // Unlike the standard-data path, the result is handed to OnPublicModelSynched
                // rather than built into script here.
                this.MainForm.BeginInvoke(new Action(() => this.OnPublicModelSynched(success, error)));
            }
            catch (Exception ex)
            {
                LogHelper.Log("云平台客户端.代码.JSObjects.JsKnowledgeObject.SynchPublicModelData 出错：" + ex.ToString());
            }
        }
    }
}
