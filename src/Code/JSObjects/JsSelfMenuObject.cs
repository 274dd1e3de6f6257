using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 自定义菜单设置页面的JS对象
    /// </summary>
    public class JsSelfMenuObject : JSObject
    {
        internal JsSelfMenuObject(frmSetting frm)
        {
        }
    }
}
