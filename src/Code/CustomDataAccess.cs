using System.Windows.Forms;
using Newtonsoft.Json;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code
{
    /// <summary>
    /// 客户名片：服务器返回的客户资料交给主窗体页面的访客面板
    /// </summary>
    public class CustomDataAccess
    {
        /// <summary>
        /// 推送客户名片到主窗体页面(界面线程调用)
        /// </summary>
        /// <param name="visitor">服务器返回的客户资料</param>
        public static void PushCardData(CustomItem visitor)
        {
            for (int i = 0; i < Application.OpenForms.Count; i++)
            {
                if (Application.OpenForms[i].Name == "frmMain")
                {
                    frmMain main = Application.OpenForms[i] as frmMain;
                    main.ExecuteJavascript("app.pushCardData(" + JsonConvert.SerializeObject(visitor, Formatting.None) + ")");
                }
            }
        }
    }
}
