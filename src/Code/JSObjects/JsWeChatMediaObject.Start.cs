using System;
using System.Web;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 公众号素材与发布：启动（构造函数）与请求结果提示
    /// </summary>
    public partial class JsWeChatMediaObject : JSObject
    {
        private frmSetting mainForm;

        internal JsWeChatMediaObject(frmSetting frm)
        {
            mainForm = frm;
            // 页面调用名即方法名；参数为 JSON 对象文本
            AddFunction("asyn_GetMaterialList").Execute += (s, e) => RunRequest(e, asyn_GetMaterialList);
            AddFunction("asyn_DeleteMaterial").Execute += (s, e) => RunRequest(e, asyn_DeleteMaterial);
            AddFunction("uploadImg").Execute += (s, e) => RunRequest(e, uploadImg);
            AddFunction("uploadArticle").Execute += (s, e) => RunRequest(e, data => uploadArticle(
                CheckData.Check_String(data["msg_id"]), CheckData.Check_String(data["desc"]), CheckData.Check_String(data["thumb"]),
                CheckData.Check_String(data["thumb_media_id"]), CheckData.Check_String(data["content"])));
            AddFunction("getMPInfo").Execute += (s, e) => new Action(getMPInfo).BeginInvoke(null, null);
        }

        /// <summary>
        /// 解析页面的第一个参数(JSON 对象)，在线程池中执行请求
        /// </summary>
        private void RunRequest(CfrV8HandlerExecuteEventArgs e, Action<JObject> request)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                request.BeginInvoke(data, null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("素材请求：" + ex.ToString());
            }
        }

        private void GetMaterialListSucceeded(JObject jobj)
        {
            mainForm.Chromium.ExecuteJavascript("window.WebObj.Cef.wechat.GetMaterialList_Events('" + HttpUtility.JavaScriptStringEncode(jobj.ToString(Formatting.None)) + "')");
        }

        private void GetMaterialListNoResponse()
        {
            mainForm.Chromium.ExecuteJavascript("window.WebObj.Cef.wechat.GetMaterialList_Events('" + TipText.LoadFailed() + "')");
        }

        private void DeleteMaterialNoResponse()
        {
            mainForm.Chromium.ExecuteJavascript("window.WebObj.Cef.wechat.DeleteMaterial_Events('" + Tips.RequestFailed() + "')");
        }

        private void DeleteMaterialFailed()
        {
            mainForm.Chromium.ExecuteJavascript("window.WebObj.Cef.wechat.DeleteMaterial_Events('" + TipText.SaveFailed() + "')");
        }

        /// <summary>上传图片：无应答</summary>
        private void UploadImageNoResponse()
        {
            mainForm.Chromium.ExecuteJavascript("alert('" + Tips.RequestFailed() + "');");
        }

        /// <summary>上传图片：服务器报错</summary>
        private void UploadImageFailed()
        {
            mainForm.Chromium.ExecuteJavascript("alert('" + TipText.SaveFailed() + "');");
        }

        /// <summary>公众号资料：无应答</summary>
        private void GetMPInfoNoResponse()
        {
            mainForm.Chromium.ExecuteJavascript("alert('" + Tips.RequestFailed() + "');");
        }

        /// <summary>公众号资料：服务器报错</summary>
        private void GetMPInfoFailed()
        {
            mainForm.Chromium.ExecuteJavascript("alert('" + TipText.LoadFailed() + "');");
        }
    }
}
