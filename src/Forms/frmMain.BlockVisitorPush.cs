using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using Chromium.WebBrowser;
using WCClient.Code;
using Net.HtmlUI;
using System.Drawing.Imaging;
using Chromium;
using System.Security.Permissions;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.Event;
using System.Collections.Concurrent;
using WCClient.Code.Models;
using WCClient.Code.Common;

namespace WCClient.Forms {
    public partial class frmMain : Formium {

        #region BlockVisitorPush
        /// <summary>
        /// 封禁访问对象
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="session"></param>
        public void BlockVisitorPush(string visitorid, SessionItem session) {

            Dictionary<string, string> dictPostData = new Dictionary<string, string>();
            string strData = "";
            JObject jsonNewMsgs;

            BlockStatusMsg blockmsg =null;
            bool bblocksuccess = false;

            dictPostData.Add("session_id", session.sessionid.ToString());
            dictPostData.Add("visitor_id",session.visitorid);
            dictPostData.Add("visitor_name", session.visitorname);
            dictPostData.Add("block", "1");

            //获取封禁URL
            string strblockurl = Config.ServerURL + "visitorapi/" +
                "?accountid=" + Config.AccountID.ToString() + "&type=blockstatus&sesstime=" + DateTime.Now.Ticks.ToString();

            strData = RequestCommon.HttpGetData(strblockurl, "BlockPush", dictPostData);

            bblocksuccess = false;
            jsonNewMsgs = null;

            if (string.Compare("", strData) != 0) {

                jsonNewMsgs = JsonConvert.DeserializeObject(strData) as JObject;

                if (!CheckData.Check_Bool(jsonNewMsgs["success"])) {

                    bblocksuccess = true;

                    if (jsonNewMsgs["data"]!=null) {

                        blockmsg = JsonConvert.DeserializeObject<BlockStatusMsg>(jsonNewMsgs["data"].ToString());

                        //检查封禁对象
                        if (blockmsg != null) {
                            SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object> { { "block", blockmsg.block }, { "blocktime", blockmsg.expiretime } }, "visitor_id = '" + (visitorid ?? "").Replace("'", "''") + "' and session_id = 0");
                        }
                    }
                }
            }

            if (!this.IsHandleCreated || this.IsDisposed) {
                return;
            }

            this.BeginInvoke(new Action(() => {
                if (!bblocksuccess)
                    this.ExecuteJavascript("getNewSessionWindow('" + LanguageResource.GetBlockFailedText() + "')");
            }));

        }

        #endregion
    }

}
