using System;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsInterRedObject : JSObject
    {
        private frmInteractive frm;

        /// <summary>
        /// 获取红包批次列表：页面的参数交给互动平台(接口名即页面函数名)，平台的回答原样返回页面
        /// </summary>
        private void getRedGroups(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                }
                // 无令牌时平台请求返回空字符串
                e.SetReturnValue(frm.Inter_Token_HttpRequest(JsGlobalFunc.JS_GET_REDGROUPS, JsGlobalFunc.JS_GET_REDGROUPS, data, ""));
            }
            catch (Exception ex)
            {
                LogHelper.WriteError($"JavaScript调用{JsGlobalFunc.JS_GET_REDGROUPS}出错" + ex.ToString());
            }
        }

        /// <summary>
        /// 打开添加红包的页面(互动窗口的红包表单模块 redpackform)
        /// </summary>
        private void openAddRedDialog(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                frm.LoadModule("redpackform");
            }
            catch (Exception ex)
            {
                LogHelper.WriteError($"JavaScript调用{JsGlobalFunc.JS_OPEN_ADD_RED_DIALOG}出错" + ex.ToString());
            }
        }
    }
}
