using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.Data;
using WCClient.Code.Data.History;
using System.Web;
using Net.HtmlUI;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        private void UpdateVisitorEvaluate(SessionItem session, long clientmsgid)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                bool success = false;

                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("sessionid", session.sessionid.ToString());
                param.Add("visitorid", session.visitorid);
                param.Add("clientmsgid", clientmsgid.ToString());

                string url = Config.ServerURL + "?accountid=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
                string result = RequestCommon.HttpGetData(url, "clientmsg", param);

                JObject json = null;
                string msg = string.Empty;
                if (string.Compare("", result) != 0)
                {
                    json = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(json["error"]))
                    {
                        success = true;
                    }
                    else
                    {
                        msg = CheckData.Check_String(json["msg"]);
                    }
                }

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {
                            this.ExecuteJavascript("UpdateVisitorEvaluate(" + session.sessionid + ")");
                        }
                    }));
                }
            });
        }

        private void UpdateVisitorEvaluateByServer(SessionItem session, int evaluateid, string evaluate, string remark)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                bool success = false;

                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("sessionid", session.sessionid.ToString());
                param.Add("visitorid", session.visitorid);
                param.Add("evaluateid", evaluateid.ToString());
                param.Add("evaluate", HttpUtility.UrlEncode(evaluate));
                param.Add("evaluateremark", HttpUtility.UrlEncode(remark));

                string url = Config.ServerURL + "?accountid=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
                string result = RequestCommon.HttpGetData(url, "evaluate", param);

                JObject json = null;
                if (string.Compare("", result) != 0)
                {
                    json = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(json["error"]))
                    {
                        success = true;

                        Dictionary<string, object> cache_info = new Dictionary<string, object>();
                        cache_info.Add("evaluateid", evaluateid);
                        cache_info.Add("evaluateremark", remark);
                        SessionCacheManager.UpdateCacheModel<SessionItem>(cache_info, "SI_" + session.sessionid.ToString());

                        Dictionary<string, object> new_info = new Dictionary<string, object>();
                        new_info.Add("evaluateid", evaluateid);
                        new_info.Add("remark", remark);

                        HSessionData history_data = new WCClient.Code.Data.History.HSessionData();
                        history_data.UpdateColumns(new Dictionary<string,object>() { { "sessionid", session.sessionid} }, new_info);

                        new TmpData().UpdateColumns(session.sessionid, new_info);
                    }
                }

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            session = SessionCacheManager.GetCacheModel<SessionItem>("SI_" + session.sessionid.ToString(), "");
                            this.Chromium.Browser.GetFrame("main").ExecuteJavaScript("UpdateSessionEvaluate(" + JsonConvert.SerializeObject(session, Formatting.None) + ")");
                        }
                    }));
                }
            });
        }
    }
}
