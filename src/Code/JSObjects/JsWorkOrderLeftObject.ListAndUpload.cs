/*
 * Connects the embedded Chromium page to the work-order service. One method fetches the user's
 * work-order list, passes it to the form and pushes it into the page's "main" frame. The other
 * uploads a local file, adds the returned URLs and the image size to the caller's JObject, and
 * reports the result to the page. Both do their network work on the calling thread and then run
 * the script on the UI thread through BeginInvoke, but only when the form's handle exists and the
 * form is not disposed. An exception is logged and no script runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Permissions;
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;

using WCClient.Code.JSObjects;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using WCClient.Code;

namespace WCClient.Code.JSObjects
{
    public partial class JsWorkOrderLeftObject : JSObject
    {
        /// <summary>
        /// 获取我的工单列表
        /// </summary>
        public void WorkOrderList(long id)
        {
            List<WorkOrderItem> wrokOrderList = null;
            try
            {
                JObject data = new JObject();
                // The id is appended straight after the status constant's text, with no separator,
                // to form the list key.
                wrokOrderList = this.Service.GetWorkOrderList(Consts.ORDERSTATUS_MyOrder.ToString() + id.ToString(), null);
                // A null list is kept as a null "data" property, so the page receives
                // {"data":null}.
                data.Add("data", wrokOrderList == null ? null : JToken.FromObject(wrokOrderList));
                // The form is updated before the script call and also receives a null list.
                this.MyForm.UpdateToList(wrokOrderList);
                if (this.MyForm.IsHandleCreated)
                {
                    if (!this.MyForm.IsDisposed)
                    {
                        this.MyForm.BeginInvoke(new Action(delegate ()
                        {
                            // Dates are formatted through Consts.DateTimeConverter.
                            this.MyForm.Chromium.Browser.GetFrame("main").ExecuteJavaScript("loadmyorderList(" + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + ")");
                        }));//只有通过调用匿名方法才可以调用主UI线程上的控件
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取我的工单列表异常：" + ex.ToString());
            }
        }
        /// <summary>
        /// 上传图片和视频
        /// </summary>
        /// <param name="filename">文件名称</param>
        /// <param name="data"></param>
        /// <param name="successCallBack">成功回调函数名</param>
        public void UploadImage(string filename, JObject data, string successCallBack)
        {
            try
            {
                JObject msg = null;
                Size z = new Size(0, 0);
                // The image size is read before the upload but used only on success.
                z = CImageLibrary.GetImageSize(filename);
                // The current tick count is added as "t" so that each upload URL differs.
                string URL = Config.ServerURL + @"/imgupload/upload.ashx?cid=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
                string ret = RequestCommon.HttpGetData(URL, "file", filename, null);

                bool success = false;
                string text2 = String.Empty;
                // A reply of exactly "1" counts as failure and is not parsed. Any other reply is
                // parsed as a JSON object.
                bool sign = string.Compare("1", ret) != 0;
                if (sign)
                {
                    msg = (JsonConvert.DeserializeObject(ret) as JObject);
                    if (!CheckData.Check_Bool(msg["error"]))
                    {
                        success = true;
                        // These keys are added to the caller's object. JObject.Add throws if a key
                        // already exists, so that upload is logged as an exception.
                        data.Add("remoteUrl", msg["data"]["remoteUrl"]);
                        // When remoteUrl is missing, visitUrl is just Config.UploadURL.
                        data.Add("visitUrl", (JToken)(Config.UploadURL + (msg["data"]["remoteUrl"] == null ? null : msg["data"]["remoteUrl"].ToString())));
                        data.Add("Width", (JToken)(z.Width.ToString()));
                        data.Add("Height", (JToken)(z.Height.ToString()));
                    }
                    else
                    {
                        text2 = CheckData.Check_String(msg["message"]);
                    }
                }
                if (this.MyForm.IsHandleCreated)
                {
                    if (!this.MyForm.IsDisposed)
                    {
                        this.MyForm.BeginInvoke(new Action(delegate ()
                        {
                            if (success)
                            {
                                // Unlike the list, this JSON uses no date converter.
                                this.MyForm.Chromium.Browser.GetFrame("main").ExecuteJavaScript(successCallBack + "(" + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None) + ")");
                            }
                            else
                            {
                                string json = string.Empty;
                                this.MyForm.Chromium.ExecuteJavascript("AddImageFail('" + json + "')");
                            }
                        }));//只有通过调用匿名方法才可以调用主UI线程上的控件
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("上传图片和视频上传异常：" + ex.ToString());
            }
        }
    }
}
