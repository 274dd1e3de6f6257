/*
 * Declares the VALoginUser and VALogoutUser handlers on the main dialogue JS object, bound by name
 * through JsMetodHandlerName. The logout handler reads the account name from the request's JSON
 * data.
 */
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.JSObjects
{
    public partial class JsMainDialogueObject
    {
        /// <summary>
        /// 登录账号
        /// </summary>
        [JsMetodHandlerName("VALoginUser")]
        private void LoginUser(JObject data)
        {
           
        }

        /// <summary>
        /// 退出
        /// </summary>
        [JsMetodHandlerName("VALogoutUser")]
        private void LogoutUser(JObject data)
        {
            // The key string "username" is passed through CheckData.Check_String first, and the
            // result is used as the lookup key on data.
            string username = (string)data[CheckData.Check_String("username")];
        }
    }
}
