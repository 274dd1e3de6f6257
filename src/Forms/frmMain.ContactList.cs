/*
 * Both methods request the webwxgetcontact endpoint with the current sessionids and parse the JSON
 * reply. Each then queues a callback onto the form's UI thread, passing along whether the reply
 * reported success. The two differ in the second argument given to RequestCommon.HttpGetData and
 * in which branch the callback acts on.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web;
using System.Timers;
using ICSharpCode.SharpZipLib.Zip;
using System.Runtime.CompilerServices;
using Net.HtmlUI;
using WCClient.Code;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {

        /// <summary>
        /// 获取粉丝列表
        /// </summary>
        private void GetSessionids()
        {
            var success = false; 
            Newtonsoft.Json.Linq.JObject jData = null;
            // The r parameter holds the current tick count, so each call produces a different URL;
            // pass_ticket is taken from Config.AccountID.
            var url = Config.ServerURL + "/cgi-bin/mmwebwx-bin/webwxgetcontact" + "?pass_ticket=" + Config.AccountID +
                      "&r=" + System.DateTime.Now.Ticks;
            var postData = new System.Collections.Generic.Dictionary<string, string>();
            postData.Add("BaseRequest", sessionids);
            // The whole sessionids value is sent as the single BaseRequest entry.
            var result = RequestCommon.HttpGetData(url, "/webwxinit", postData);
            // An empty reply skips parsing, so jData stays null and success stays false.
            if (string.Compare("", result) != 0)
            {
                jData = Newtonsoft.Json.JsonConvert.DeserializeObject(result) as Newtonsoft.Json.Linq.JObject;
                // Success is recorded only when Check_Bool returns false for BaseResponse.
                if (!Code.Common.CheckData.Check_Bool(jData["BaseResponse"]))
                {
                    success = true;
                }
            }
            // BeginInvoke throws if the window handle does not exist, so nothing is queued before
            // the handle is created or after disposal.
            if (this.IsHandleCreated == true && this.IsDisposed == false)
            {
                this.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        // The as cast gives null when ContactList is missing or is not an array,
                        // and the null check covers that case.
                        var contactList = jData["ContactList"] as Newtonsoft.Json.Linq.JArray;
                        if (contactList != null && contactList.Count > 0)
                        {
                        }
                    }
                }));
            }
        }




        /// <summary>
        /// 获取联系人列表
        /// </summary>
        private void GetContactList()
        {
            var success = false; 
            Newtonsoft.Json.Linq.JObject jData = null;
            var url = Config.ServerURL + "/cgi-bin/mmwebwx-bin/webwxgetcontact" + "?pass_ticket=" + Config.AccountID +
                      "&r=" + System.DateTime.Now.Ticks;
            var postData = new System.Collections.Generic.Dictionary<string, string>();
            postData.Add("BaseRequest", sessionids);
            // Same request as GetSessionids, with "/webwxgetcontact" as the second argument.
            var result = RequestCommon.HttpGetData(url, "/webwxgetcontact", postData);
            if (string.Compare("", result) != 0)
            {
                jData = Newtonsoft.Json.JsonConvert.DeserializeObject(result) as Newtonsoft.Json.Linq.JObject;
                if (!Code.Common.CheckData.Check_Bool(jData["BaseResponse"]))
                {
                    success = true;
                }
            }
            if (this.IsHandleCreated == true && this.IsDisposed == false)
            {
                this.BeginInvoke(new Action(() =>
                {
                    // The captured success flag decides this branch on the UI thread; jData may
                    // still be null here.
                    if (!success)
                    {
                    }
                }));
            }
        }
    }
}
