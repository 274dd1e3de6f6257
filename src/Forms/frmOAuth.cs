using Net.HtmlUI;

namespace WCClient.Forms
{
    /// <summary>
    /// 授权登录窗体：启动参数带授权(Config.Auth_Did/Auth_Code/Auth_Aid)时代替登录窗体，授权成功时 DialogResult 为 OK
    /// </summary>
    public class frmOAuth : Formium
    {
        public frmOAuth()
        {
        }
    }
}
