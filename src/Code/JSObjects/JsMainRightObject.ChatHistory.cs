/*
 * Three handlers connect this code to the embedded browser page. Each one gathers its data on the
 * calling thread, then uses BeginInvoke to move onto the formium form's thread, where it runs an
 * ALVIFEN_MOBILE script function. Every exception is caught and logged instead of being passed up.
 * sendmsg20200626 sends the page a JSON payload with the contact, the own user and the last cached
 * message page. back_frame calls the page's back_frame, and ShowWorkOrder2 opens a work order only
 * after a lookup finds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.Data.SQLite;
using Chromium;
using Newtonsoft.Json;
using Chromium.WebBrowser;
using Net.HtmlUI;
using WCClient.Code.Common;
using WCClient.Code.WorkItem;
using ThoughtWorks.QRCode.Codec;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using WCClient.Code.RemoteComputer;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using Chromium.Event;
namespace WCClient.Code.JSObjects
{
    public partial class JsMainRightObject:JSObject
    {
        private void sendmsg20200626(string selected)
        {
            try
            {
                // selected must look like "chatid|chatuin", so "c1|u9" gives chatid "c1" and
                // chatuin "u9". Without a pipe, ss[1] throws IndexOutOfRangeException, which the
                // catch below logs.
                string[] ss = selected.Split('|');
                string chatid = ss[0];
                string chatuin = ss[1];

                var context = GlobalContext.GetChatContext(chatid);
                // If the context or the contact is missing, the method returns quietly and never
                // calls the page.
                if (context == null)
                    return;
                var user = context.GetContactInAll(chatuin) as WXUser;
                if (user == null)
                    return;

                JObject jdata = new JObject();
                jdata.Add("user", JToken.FromObject(user.TmpUser));
                jdata.Add("context", JToken.FromObject(context.me.TmpUser));

                List<CacheMsgItem> ls = null;
                // The cache key is the own uin, then the contact uin, then a trailing pipe, so uin
                // 100 and contact u9 give "100|u9|".
                ls = CacheMsgManage.GetCacheDataLastPage(context.uin + "|" + chatuin + "|", "");

                jdata.Add("list", JToken.FromObject(ls));

                // ExecuteJavascript runs on the form's thread, and the whole payload is serialized
                // inline as the script argument.
                formium.BeginInvoke(new Action(delegate
                {
                    formium.ExecuteJavascript("ALVIFEN_MOBILE.sendmsg20200719(" + JsonConvert.SerializeObject(jdata) + ")");
                }));
                
            }catch(Exception e)
            {
                LogHelper.Log("sendmsg2 " + e.ToString());
            }
        }

        

        private void back_frame(string selected)
        {
            try
            {
                Dictionary<HSessionItem, List<TmpMessageItem>> AllList = null;
                
                SessionItem record = SessionCacheManager.GetCacheModel<SessionItem>(selected, "");
                if (record != null)
                    AllList = HistoryData.GetHistoryRecord(record.me, record.from, record.user);


                
                JArray ar = null;
                if (AllList != null && AllList.Count() > 0)
                {
                    ar = new JArray();


                    foreach (var kv_item in AllList)
                    {
                        JObject jItem = new JObject();

                        jItem.Add("session", JToken.FromObject(kv_item.Key));
                        jItem.Add("list", JToken.FromObject(kv_item.Value));

                        ar.Add(jItem);

                    }

                }

                formium.BeginInvoke(new Action(delegate
                {
                    formium.ExecuteJavascript("ALVIFEN_MOBILE.back_frame()");
                }));

            }
            catch (Exception e)
            {
                LogHelper.Log("sendmsg2 " + e.ToString());
            }
        }


        /// <summary>
        /// Page script can call this method by the name ShowWorkOrder2.
        /// </summary>
        [JSBindingName("ShowWorkOrder2")]
        public void ShowWorkOrder2(long workorderid)
        {

            try
            {
                bool mgr = false;
                // Operators with work-order-center management permission add mgr, operator id and
                // account id to the query. Everyone else adds an empty suffix.
                if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.工单中心管理))
                    mgr = true;

                string urlstr = string.Empty;
                urlstr = MyDocument.WuXinWorkOrder(workorderid.ToString(), mgr ? "&mgr=1&opeid=" + Config.OperatorID + "&orgid=" + Config.AccountID : "");

                var item = new WCClient.Code.Data.WorkOrderData().GetWorkOrderItem(urlstr);

                // BeginInvoke would throw on a form with no handle or one that is disposed, so in
                // that case nothing is queued.
                if (formium.IsHandleCreated && !formium.IsDisposed)
                {
                    formium.BeginInvoke(new Action(delegate
                    {
                        // If the lookup returned null, the page shows a toast message and no work
                        // order is opened.
                        if (item == null)
                        {
                            formium.ExecuteJavascript("ALVIFEN_MOBILE.ShowToast(" + '"' + "找不到对应的工单项目" + '"' + ")");
                            return;
                        }
                        formium.ShowWorkOrder(workorderid);

                    }));
                }

            }
            catch (Exception e)
            {
                LogHelper.Log("ShowWorkOrder2" + e.ToString());

            }
        }
    }
}
