using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;

namespace WCClient.Code
{
    public partial class SynchCommonData
    {
        /// <summary>
        /// 把访客的最近聊天记录标为已结束(RecentItem.oendchat)：提交到最近聊天的服务(frmRecentChat 用的 app/recentChat.do)，
        /// 由结束会话(frmMain.EndSessionRequest)在后台线程调用
        /// </summary>
        /// <param name="visitorid">访客编号</param>
        public static void SetRecentChatEnd(string visitorid)
        {
            try
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("visitorid", visitorid);
                data.Add("oendchat", "1");
                string url = Config.ServerURL + "/app/recentChat.do?accountId=" + Config.AccountID.ToString() + "&_rts=" + DateTime.Now.Ticks.ToString();
                string res = RequestCommon.HttpGetData(url, "SetRecentChatEnd", data);
                // 网络异常时 HttpGetData 已记日志并返回 "-3"，不是 JSON 对象
                JObject res_json = JsonConvert.DeserializeObject(res) as JObject;
                if (res_json != null && CheckData.Check_Bool(res_json["error"]))
                {
                    LogHelper.Log("SetRecentChatEnd Error：" + CheckData.Check_String(res_json["message"]));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("SetRecentChatEnd Error：" + ex.ToString());
            }
        }
    }
}
