using System;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    // 右侧面板(访客面板)里调用 frmMain 的处理方法：会话评价(原在 JsMainRightObject.cs，后移到 Unbound.cs)、
    // 保存客户信息(SaveCustomInfo、SaveWeChatCustomInfo，页面函数按方法名命名)
    public partial class JsMainRightObject
    {
        private void OnEvaluateSessionInit(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var eArgs = e.Arguments;
                if (eArgs != null && eArgs.Length > 0)
                {
                    JObject data;

                    data = JsonConvert.DeserializeObject<JObject>(eArgs[0].ToString());

                    if (data == null)
                    {
                        return;
                    }

                    string visitorid = (string)data["visitorid"];
                    string sessionid = (string)data["sessionid"];
                    // A missing or non-numeric evaluateid throws here, before anything is queued,
                    // so nothing is sent and the error is only logged.
                    int evaluateid = (int)data["evaluateid"];
                    string evaluateremark = JSUtility.ToEmptyString((string)data["evaluateremark"]);
                    string evaluate = JSUtility.ToEmptyString((string)data["evaluate"]);
                    new Action(() =>
                    {
                        frm.EvaluateSessionInit(visitorid, sessionid, evaluateid, evaluateremark, evaluate);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("EvaluateSessionInit error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 保存客户信息：参数0 为 {"visitorid","kind","column","value"(URL 编码),"tagact","tagid"}
        /// </summary>
        private void OnSaveCustomInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var eArgs = e.Arguments;
                if (eArgs != null && eArgs.Length > 0)
                {
                    frm.SaveCustomInfo(JsonConvert.DeserializeObject<JObject>(eArgs[0].ToString()));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("SaveCustomInfo error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 保存微信联系人的客户信息：参数0 为 {"visitorid":"账号|联系人","column","value"(URL 编码),"tagact","tagid"}
        /// </summary>
        private void OnSaveWeChatCustomInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                var eArgs = e.Arguments;
                if (eArgs != null && eArgs.Length > 0)
                {
                    frm.SaveWeChatCustomInfo(JsonConvert.DeserializeObject<JObject>(eArgs[0].ToString()));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("SaveWeChatCustomInfo error: " + ex.ToString());
            }
        }
    }
}
