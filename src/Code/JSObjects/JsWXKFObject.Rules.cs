using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Controls;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 微信客服规则页：构造函数绑定的其余页面调用(与同组处理一致)及规则保存结果提示
    /// </summary>
    public partial class JsWXKFObject
    {
        /// <summary>
        /// 删除规则：交给 WxKF_DeleteReplyRule(rule_ids_str)
        /// </summary>
        private void DeleteRuleItem(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    UIHelper.Invoke(new Action(delegate
                    {
                        WxKF_DeleteReplyRule(data.ToString(Formatting.None));
                    }), null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.HandleException(ex.ToString());
            }
        }

        // 以下页面调用的方法体在任何版本中都没有：构造函数的绑定保留，调用不做任何事
        private void GetOneRuleItem(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void GetRuleItemConditionTypes(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void GetActionTypesWithWX(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void RuleEditPageLoad(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void ChoiceAccepter(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void UnnamedFunction(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void ShowRuleRequestFailed()
        {
            mainForm.Chromium.ExecuteJavascript("alert('" + Tips.RequestFailed() + "');");
        }

        private void ShowRuleSaveSucceeded()
        {
            mainForm.Chromium.ExecuteJavascript("alert('" + TipText.SaveSuccess() + "');");
        }

        private void ShowRuleSaveFailed()
        {
            mainForm.Chromium.ExecuteJavascript("alert('" + TipText.SaveFailed() + "');");
        }
    }
}
