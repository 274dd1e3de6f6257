using System;
using System.Collections.Generic;
using System.Web;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using Chromium.Remote.Event;
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Chromium.Remote;
using WCClient.Code.Models;
using WCClient.Code.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using WCClient.Code.Data.History;
using ICSharpCode.SharpZipLib.Zip;
using NPOI.HSSF.UserModel;
using System.Windows.Forms;

namespace WCClient.Forms
{
    public partial class frmMain
    {
        /// <summary>
        /// 保存用户评价到服务器
        /// </summary>
        private void SaveEvaluate(SessionItem session, int evaluateid, string evaluate, string remark)
        {
            Dictionary<string, string> parms = new Dictionary<string, string>();
            parms.Add("sessionid", session.sessionid.ToString());
            parms.Add("visitorid", session.visitorid);
            parms.Add("evaluateid", evaluateid.ToString());
            parms.Add("evaluate", HttpUtility.UrlEncode(evaluate));
            parms.Add("remark", HttpUtility.UrlEncode(remark));
            string url = Config.ServerURL + "/mobile/evaluate?accountid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;

            string result = RequestCommon.HttpGetData(url, "/mobile/evaluate", parms);
            bool success = false;
            Newtonsoft.Json.Linq.JObject json = null;
            if (string.Compare("error", result) != 0)
            {
                json = JsonConvert.DeserializeObject(result) as Newtonsoft.Json.Linq.JObject;
                if (!CheckData.Check_Bool(json["iserror"]))
                {
                    success = true;

                    #region 把评价结果更新到本地
                    //更新内存里的会话缓存
                    SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object> { { "evaluateid", evaluateid }, { "remark", remark } }, Constant.CacheKeySession + session.sessionid.ToString() ?? "");
                    //更新本地会话数据库
                    new HSessionData().UpdateColumns(new Dictionary<string, object> { { "sessionid", session.sessionid } }
                   ,
                        new Dictionary<string, object> { { "evaluateid", evaluateid }, { Constant.AppendEvaluateRemark, remark } });
                    //更新聊天窗口的JSON
                    new TmpData().UpdateColumns(session.sessionid, new Dictionary<string, object> { { "evaluateid", evaluateid }, { Constant.AppendEvaluateRemark, remark } });
                    #endregion
                }
            }
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                this.BeginInvoke(new Action(() =>
                   {
                       if (success)
                       {
                           //更新会话上的评价信息
                           session = SessionCacheManager.GetCacheModel<SessionItem>(Constant.CacheKeySession + session.sessionid ?? "", "");
                           this.Chromium.Browser.GetFrame("EvaluateFrame").ExecuteJavaScript("SubmitEvaluate('" + HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(session, Newtonsoft.Json.Formatting.None)) + "',false)");
                       }
                   }));
            }
        }
    }
}
