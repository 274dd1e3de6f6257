using System;
using System.Windows.Forms;
using Chromium.Remote;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;

namespace WCClient.Forms
{
    /// <summary>
    /// 设置关注客服(会话列表里显示其会话的客服，个人设置 FriendlyObjects：客服编号以 | 分隔)。
    /// 保存后窗口以 OK 关闭，主窗口随后刷新会话列表
    /// </summary>
    public class frmSetFriendlyObject : frmMenuWindow
    {
        public frmSetFriendlyObject()
        {
            this.GlobalObject.AddFunction("getFriendlyObjects").Execute += JS_getFriendlyObjects;
            this.GlobalObject.AddFunction("saveFriendlyObjects").Execute += JS_saveFriendlyObjects;
        }

        /// <summary>
        /// 客服列表和已设置的关注客服
        /// </summary>
        private void JS_getFriendlyObjects(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = new JObject();
                data.Add("operators", JToken.FromObject(OperatorCacheManager.GetOperators()));
                data.Add("selected", Config.UserSetting.FriendlyObjects);
                e.SetReturnValue(CfrV8Value.CreateString(JsonConvert.SerializeObject(data, Formatting.None)));
            }
            catch (Exception ex)
            {
                LogHelper.Log("getFriendlyObjects error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 保存关注客服(参数：客服编号以 | 分隔)并关闭窗口
        /// </summary>
        private void JS_saveFriendlyObjects(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length < 1) return;
                Config.UpdateSetting("FriendlyObjects", CheckData.Check_String(e.Arguments[0].StringValue));
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                LogHelper.Log("saveFriendlyObjects error:" + ex.ToString());
            }
        }
    }
}
