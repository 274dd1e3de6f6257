using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 提交访客评价（历史记录页面的评价表单）
    /// </summary>
    public static class ResetChat
    {
        /// <summary>
        /// 逐项提交评价，与会话评价相同的 evaluate 请求
        /// </summary>
        public static void Send(long operatorid, ViewerData data)
        {
            foreach (JToken item in data.items)
            {
                try
                {
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add("operatorid", operatorid.ToString());
                    param.Add("sessionid", CheckData.Check_String(item["sessionid"]));
                    param.Add("visitorid", CheckData.Check_String(item["visitorid"]));
                    param.Add("evaluateid", CheckData.Check_String(item["evaluateid"]));
                    param.Add("evaluate", HttpUtility.UrlEncode(CheckData.Check_String(item["evaluate"])));
                    param.Add("evaluateremark", HttpUtility.UrlEncode(CheckData.Check_String(item["evaluateremark"])));

                    string url = Config.ServerURL + "?accountid=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
                    RequestCommon.HttpGetData(url, "evaluate", param);
                }
                catch (Exception ex)
                {
                    LogHelper.Log("提交评价失败:" + ex.ToString());
                }
            }
        }
    }
}
