using System;
using System.Collections.Generic;
using Net.HtmlUI;
using Newtonsoft.Json;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Properties;

namespace WCClient.Forms
{
    /// <summary>
    /// 左侧面板(JsMainLeftObject)调用的主窗体方法：内部聊天、刷新会话列表
    /// </summary>
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 开始内部聊天：由页面打开与该客服的内部聊天
        /// </summary>
        /// <param name="receiver">客服编号</param>
        public void StartInnerChat(long receiver)
        {
            AsynCallJavascript("app.startInnerChat", receiver.ToString());
        }

        /// <summary>
        /// 刷新会话列表：把会话列表可显示的客服(列表选项)交给页面，页面按这些选项重新列出会话
        /// </summary>
        public void RefreshChatList()
        {
            AsynCallJavascript("app.refreshChatList", JsonConvert.SerializeObject(GetChatListOwners()));
        }

        /// <summary>
        /// 获取会话列表可显示的客服：ChatListStyle 为 0 时只列自己和设置的关注客服(FriendlyObjects，需 k29 权限)，
        /// 没有其他客服时为 null；否则依次为 全部(0)、自己、关注客服、其他(1)、未分配(2)
        /// </summary>
        private Dictionary<long, string> GetChatListOwners()
        {
            string friendlyObjects = Config.UserSetting.FriendlyObjects;
            bool allowed = !string.IsNullOrEmpty(friendlyObjects) && PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k29);
            bool onlyFriendly = Settings.Default.ChatListStyle == 0;
            if (onlyFriendly && !allowed)
            {
                return null;
            }
            Dictionary<long, string> dics = new Dictionary<long, string>();
            if (!onlyFriendly)
            {
                dics.Add(0L, GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq.ha4QTMyGsS());
            }
            if (!dics.ContainsKey(Config.OperatorID)) dics.Add(Config.OperatorID, GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq.r8w0ud11yW());
            if (allowed)
            {
                foreach (string item in friendlyObjects.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int id = CheckData.Check_Int(item);
                    if (id <= 0 || dics.ContainsKey(id)) continue;
                    if (string.Compare(id.ToString(), Config.RobotID) == 0)
                    {
                        dics.Add(id, Config.RobotName);
                        continue;
                    }
                    OperatorItem op = OperatorCacheManager.GetCacheModel<OperatorItem>("operator_" + id, "");
                    if (op != null) dics.Add(id, op.operatorname);
                }
            }
            if (onlyFriendly)
            {
                return dics.Count > 1 ? dics : null;
            }
            if (!dics.ContainsKey(1L)) dics.Add(1L, GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq.sG9QdgSbkI());
            if (!dics.ContainsKey(2L)) dics.Add(2L, GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq.aBdQFly75t());
            return dics;
        }
    }
}
