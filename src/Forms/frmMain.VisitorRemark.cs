/*
 * Sends visitor remarks and session id lists to the server as form posts, then hands control back
 * to the form's UI thread. Each method builds a string dictionary of fields and posts it through
 * RequestCommon.HttpGetData to a URL built from Config.ServerURL and Config.AccountID. If the
 * reply is not the literal "<no-data>" text, it is parsed as JSON. Results reach the UI through
 * BeginInvoke, which runs only while the form has a live window handle.
 */
using Net.HtmlUI;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using ThoughtWorks.QRCode.Codec;
using WCClient.Code;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Media;
using System.Web;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Management;
using System.Data.SQLite;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Posts the session, visitor, target operator and remark, then queues
        /// OnVisitorRemarkSubmitted whatever the server answered; exceptions are logged and
        /// swallowed, so the caller gets no failure signal.
        /// </summary>
        private void SubmitVisitorRemark(SessionItem session, string visitorid, int targetoperatorid, string remark)
        {
            try
            {
                Dictionary<String, String> dataPost = new Dictionary<String, String>();
                dataPost.Add("sessionid", session.sessionid.ToString());
                dataPost.Add("visitorid", visitorid);
                dataPost.Add("targetoperatorid", targetoperatorid.ToString());
                dataPost.Add("remark", remark);

                // Appending the current tick count makes each request URL different from the last.
                string url = Config.ServerURL + "/Client/HandlerTakeCouponLimit.aspx?action=checkowncouponactivity&accountid=" + Config.AccountID + "&from=client&random=" + DateTime.Now.Ticks;
                string data = RequestCommon.HttpGetData(url, "POST", dataPost);

                bool success = false;
                JObject json = null;
                // string.Compare returns 0 only on an exact match, so a "<no-data>" reply skips
                // parsing and leaves success false.
                if (string.Compare("<no-data>", data) != 0)
                {
                    // A reply that is not JSON makes DeserializeObject throw, which the catch
                    // below logs.
                    json = JsonConvert.DeserializeObject(data) as JObject;
                    // success becomes true only when Check_Bool on the "r" field returns false.
                    if (!CheckData.Check_Bool(json["r"]))
                        success = true;
                }

                // BeginInvoke throws if the form has no handle yet or has been disposed, so the
                // callback is simply dropped in those states.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(OnVisitorRemarkSubmitted));
                }
            }
            catch (Exception err)
            {
                LogHelper.Log("SubmitVisitorRemark->Error:" + err.ToString());
            }
        }

        /// <summary>
        /// Unlike SubmitVisitorRemark, this sends no session id and adds the target URL and target
        /// account id to the posted fields.
        /// </summary>
        private void SubmitVisitorRemarkToAccount(string visitorid, int targetoperatorid, string remark, string targeturl, int targetaccountid)
        {
            try
            {
                Dictionary<String, String> dataPost = new Dictionary<String, String>();
                dataPost.Add("visitorid", visitorid);
                dataPost.Add("targetoperatorid", targetoperatorid.ToString());
                dataPost.Add("remark", remark);
                dataPost.Add("targeturl", targeturl);
                dataPost.Add("targetaccountid", targetaccountid.ToString());

                string url = Config.ServerURL + "/Client/HandlerTakeCouponLimit.aspx?action=checkowncouponactivity&accountid=" + Config.AccountID + "&from=client&random=" + DateTime.Now.Ticks;
                string data = RequestCommon.HttpGetData(url, "POST", dataPost);

                bool success = false;
                JObject json = null;
                if (string.Compare("<no-data>", data) != 0)
                {
                    json = JsonConvert.DeserializeObject(data) as JObject;
                    if (!CheckData.Check_Bool(json["r"]))
                        success = true;
                }

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    // Runs on the UI thread after the post, without regard to the parsed result.
                    this.BeginInvoke(new Action(OnAccountRemarkSubmitted));
                }
            }
            catch (Exception err)
            {
                LogHelper.Log("SubmitVisitorRemarkToAccount->Error:" + err.ToString());
            }
        }

        /// <summary>
        /// Has no try/catch, so network or JSON parse errors propagate to whoever calls this.
        /// </summary>
        private void SubmitSessionIds(string sessionids)
        {
            bool success;
            JObject jData;

            Dictionary<String, String> dataPost = new Dictionary<String, String>();
            dataPost.Add("sessionids", sessionids);

            string url = Config.ServerURL + "/Client/HandlerTakeCouponLimit.aspx?action=checkowncouponactivity&accountid=" + Config.AccountID + "&from=client&random=" + DateTime.Now.Ticks;
            string data = RequestCommon.HttpGetData(url, "POST", dataPost);

            success = false;
            jData = null;
            if (string.Compare("<no-data>", data) != 0)
            {
                jData = JsonConvert.DeserializeObject(data) as JObject;
                if (!CheckData.Check_Bool(jData["r"]))
                    success = true;
            }

            if (this.IsHandleCreated && !this.IsDisposed)
            {
                // The delegate captures success and jData and reads them later on the UI thread.
                this.BeginInvoke(new Action(delegate ()
                {
                    if (success)
                    {
                        // The "as" cast yields null when "data" is missing or is not a JSON
                        // object, and the null check then skips it.
                        JObject list = jData["data"] as JObject;
                        if (list != null && list.Count > 0)
                        {
                        }
                    }
                }));
            }
        }
    }
}
