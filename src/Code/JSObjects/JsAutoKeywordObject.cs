using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 自动关键词页面的JS对象
    /// </summary>
    public class JsAutoKeywordObject : JSObject
    {
        internal JsAutoKeywordObject(frmSetting frm)
        {
        }
    }
}
