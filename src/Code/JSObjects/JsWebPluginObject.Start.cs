using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
        private frmSetting hostForm;

        /// <summary>
        /// 设置窗口(frmSetting.LoadModule)创建的网页插件页面 JS 对象
        /// </summary>
        internal JsWebPluginObject(frmSetting frm)
        {
            hostForm = frm;
            // 没有版本给出页面调用名：调用名即方法名，参数为 JSON 文本
            AddFunction("GetWeChatKFNo").Execute += (s, e) => GetWeChatKFNo(e.Arguments[0].ToString());
            AddFunction("RefreshWXKFAccessToken").Execute += (s, e) => RefreshWXKFAccessToken(e.Arguments[0].ToString());
            AddFunction("CallFontsendExternalUserID").Execute += (s, e) => CallFontsendExternalUserID(e.Arguments[0].ToString());
            AddFunction("GetWeChatKFMaterial").Execute += (s, e) => GetWeChatKFMaterial(e.Arguments[0].ToString());
            AddFunction("CallFontsendExternalAsyncCallBack").Execute += (s, e) => CallFontsendExternalAsyncCallBack(e.Arguments[0].ToString());
        }
    }
}
