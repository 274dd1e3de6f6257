using System;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Code
{
    /// <summary>
    /// 页面的全局请求对象（frmCRM 以 "$app" 注册）：客户列表的查询、翻页，及经窗体发出的服务器请求
    /// </summary>
    public class CommonRequest : JSObject
    {
        public CommonRequest()
        {
            this.AddFunction("BeginSearch").Execute += OnBeginSearch;
            this.AddFunction("PageChange").Execute += OnPageChange;
            this.AddFunction("GetData").Execute += OnGetData;
            this.AddFunction("WeChatHttpRequest").Execute += OnWeChatHttpRequest;
        }

        /// <summary>
        /// 注册本对象的CRM窗体
        /// </summary>
        private frmCRM Form
        {
            get { return this.Browser == null ? null : this.Browser.FindForm() as frmCRM; }
        }

        private static JObject ReadObject(CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
                return null;
            return JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
        }

        /// <summary>
        /// 开始查询（参数：{"From":关键字,"Start":分组}）
        /// </summary>
        private void OnBeginSearch(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                frmCRM frm = Form;
                if (frm == null) return;
                frm.BeginSearch(ReadObject(e));
            }
            catch (Exception ex)
            {
                LogHelper.Log("BeginSearch Error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 翻页（参数：页码）
        /// </summary>
        private void OnPageChange(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                frmCRM frm = Form;
                if (frm == null || e.Arguments == null || e.Arguments.Length == 0) return;
                int pageIndex = CheckData.Check_Int(e.Arguments[0].ToString());
                if (pageIndex <= 0) return;
                frm.PageChange(pageIndex);
            }
            catch (Exception ex)
            {
                LogHelper.Log("PageChange Error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 按时间筛选（参数：{"HappenOn":类型,"MaxHappenOn":时间}）
        /// </summary>
        private void OnGetData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                frmCRM frm = Form;
                if (frm == null) return;
                frm.GetData(ReadObject(e));
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetData Error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 服务器请求（参数：动作名, 数据对象），返回服务器的应答文本
        /// </summary>
        private void OnWeChatHttpRequest(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                frmCRM frm = Form;
                if (frm == null || e.Arguments == null || e.Arguments.Length == 0) return;
                string act = e.Arguments[0].ToString();
                if (string.IsNullOrEmpty(act)) return;
                JObject data = e.Arguments.Length > 1 ? JsonConvert.DeserializeObject<JObject>(e.Arguments[1].ToString()) : null;
                e.SetReturnValue(frm.WeChatHttpRequest(act, data));
            }
            catch (Exception ex)
            {
                LogHelper.Log("WeChatHttpRequest Error:" + ex.ToString());
            }
        }
    }
}
