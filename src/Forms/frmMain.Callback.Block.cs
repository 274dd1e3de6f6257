using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    // 另一版本的拉黑访客(原在 frmMain.Callback.cs；保留的是 frmMain.VisitorApi.cs 的 BlockVisitor)：不编译
    public partial class frmMain
    {
        /// <summary>
        /// 拉黑访客
        /// </summary>
        private void BlockVisitor(SessionItem session, string visitorid)
        {
            Dictionary<string, string> parms = new Dictionary<string, string>();
            parms.Add("sessionid", session.sessionid.ToString());
            parms.Add("visitorid", session.visitorid);
            parms.Add("visitorname", session.visitorname);
            parms.Add("isblock", "1");
            string url = Config.ServerURL + "/mobile/evaluate?accountid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;

            string str = RequestCommon.HttpGetData(url, "/mobile/block", parms);
            bool success = false;
            Newtonsoft.Json.Linq.JObject json = null;
            if (string.Compare("error", str) != 0)
            {
                json = JsonConvert.DeserializeObject(str) as Newtonsoft.Json.Linq.JObject;
                if (!CheckData.Check_Bool(json["iserror"]))
                {
                    success = true;
                    if (json["data"] != null)
                    {
                        BlockStatusMsg blockStatus = JsonConvert.DeserializeObject<BlockStatusMsg>(json["data"].ToString());
                        if (blockStatus != null)
                        {
                            //更新内存里的访客屏蔽状态
                            SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object> { { "block", blockStatus.block }, { "expiretime", blockStatus.expiretime } }, "visitor_" + visitorid + "_block");
                        }
                    }
                }
            }
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                this.BeginInvoke(new Action(() => ShowBlockVisitorResult(session, success)));
            }
        }
    }
}
