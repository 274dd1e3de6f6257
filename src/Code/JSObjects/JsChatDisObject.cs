using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 对话分配设置页面的JS对象
    /// </summary>
    public class JsChatDisObject : JSObject
    {
        internal JsChatDisObject(frmSetting frm)
        {
        }
    }
}
