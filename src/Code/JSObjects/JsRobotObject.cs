using Chromium.WebBrowser;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 机器人设置页面的JS对象
    /// </summary>
    public class JsRobotObject : JSObject
    {
        internal JsRobotObject(frmSetting frm)
        {
        }
    }
}
