using Chromium;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Data.History;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        #region 评价

        private void UpdateEvaluate(CallbackEvaluateModel cfm)
        {
            Task.Factory.StartNew(() =>
            {
                Dictionary<string, string> pd = new Dictionary<string, string>();

                pd.Add("sessionid", session.sessionid.ToString());
                pd.Add("groupid", session.visitorid);
                pd.Add("evaluateid", cfm.evaluateid.ToString());
                pd.Add("evaluate", HttpUtility.UrlEncode(cfm.evaluate));
                pd.Add("remark", HttpUtility.UrlEncode(cfm.remark));


                //更新
                string url = Config.ServerURL + "console/EditEvaluate?account=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;

                string result = RequestCommon.HttpGetData(url, "EditEvaluate", pd);

                var success = false;
                JObject jr = null;

                if (result != "")
                {
                    jr = JsonConvert.DeserializeObject(result) as JObject;

                    if (WCClient.Code.Common.CheckData.Check_Bool(jr["result"]))
                    {
                        success = true;

                        //更新service cache
                        var updatesd = new Dictionary<string, object>();
                        updatesd.Add("evaluateid", cfm.evaluateid);
                        updatesd.Add("remark", cfm.remark);
                        SessionCacheManager.UpdateCacheModel<SessionItem>(updatesd, "c_session_" + session.sessionid ?? "");

                        //更新成功，需要更新本地数据库
                        new HSessionData().UpdateColumns(new Dictionary<string, object>() { { "sessionid", session.sessionid } }, new Dictionary<string, object>() { { "evaluateid", cfm.evaluateid }, { "remark", cfm.remark } });

                        //更新到 tmpdata
                        new TmpData().UpdateColumns(session.sessionid, new Dictionary<string, object>() { { "evaluateid", cfm.evaluateid }, { "remark", cfm.remark } });
                    }
                }


                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            //重新获取新的session数据
                            this.session = SessionCacheManager.GetCacheModel<SessionItem>("c_session_" + session.sessionid ?? "", "");
                            this.Chromium.Browser.GetFrame("main").ExecuteJavaScript("onEvaluateUpdate(" + JsonConvert.SerializeObject(session, Newtonsoft.Json.Formatting.None) + ");");
                        }
                    }));
                }
            });
        }
        #endregion

        #region 位置信息跳转
        private void UpdateSessionBlockState(CallbackBlockStatus cfr)
        {
            Task.Factory.StartNew(() =>
            {
                var pd = new Dictionary<string, string>();

                pd.Add("sessionid", session.sessionid.ToString());
                pd.Add("groupid", session.visitorid);
                pd.Add("visitorname", session.visitorname);
                pd.Add("block", "1");

                string url = Config.ServerURL + "console/EditEvaluate?account=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;

                string result = RequestCommon.HttpGetData(url, "BlockVisitorUrl", pd);

                bool success = false;
                JObject resultjo = null;

                if (result != "")
                {
                    resultjo = JsonConvert.DeserializeObject(result) as JObject;

                    if (WCClient.Code.Common.CheckData.Check_Bool(resultjo["result"]))
                    {
                        success = true;

                        if (resultjo["data"] != null)
                        {
                            var blockmsg = JsonConvert.DeserializeObject<BlockStatusMsg>(resultjo["data"].ToString());

                            if (blockmsg != null)
                            {
                                //更新service cache
                                var updatesd = new Dictionary<string, object>();
                                updatesd.Add("aa", blockmsg.block);
                                updatesd.Add("awdw", blockmsg.expiretime);
                                SessionCacheManager.UpdateCacheModel<SessionItem>(updatesd, "c_session_" + cfr.visitorid + "_client_main");
                            }
                        }
                    }
                }

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
                    {

                        if (success)
                        {
                            //重新获取新的session数据
                            this.session = SessionCacheManager.GetCacheModel<SessionItem>("c_session_" + session.visitorid + "_client_main");
                            this.themeSessionWindowing1.CurrentPnl.ExecuteJavaScript("onVisitorStatus(" + JsonConvert.SerializeObject(session, Newtonsoft.Json.Formatting.None) + ");");
                        }

                    }));
                }

            });

        }
        #endregion
    }

}
