/*
 * Sends one field edit on a leave-message visitor to the server as a GET request, optionally with
 * a tag action, then updates the embedded Chromium page. The request and the parsing of its
 * response run on the calling thread, and the results are kept in locals (success flag, parsed
 * response, returned visitor). These locals are then handed to the form's UI thread through
 * BeginInvoke. If the call succeeds, the returned visitor is cached and pushed as card data, and
 * for some access ways it is synced. If it fails, the page is told to load its unloaded state.
 */
using System;
using System.Collections.Generic;
using Chromium.Remote;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using Newtonsoft.Json;
using System.Web;

namespace WCClient.Code.JSObjects
{
    public partial class JsLeaveMessageObject : Chromium.WebBrowser.JSObject
    {

        public void ModifyLeaveMessageItem(string tagact, long tagid, string visitorid, string customid, int channel, string visitorname, long msgid, string column, string value, LeaveMessageItem messageitem)
        {
            try
            {

                Dictionary<string, string> paraDic = new Dictionary<string, string>();
                // Appending DateTime.Now.Ticks gives each request a distinct query string.
                string Url = Config.ServerURL + "/webserver/getcustomintfo.php?accountid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;


                paraDic.Add(Config.TOKEN, visitorid);
                paraDic.Add(Config.CUSTOMID, customid);
                paraDic.Add(Config.MSGID, msgid.ToString());
                paraDic.Add(Config.VISITORNAME, visitorname);
                paraDic.Add(Config.COLUMN, column);
                // Only the edited value is URL-encoded here; every other entry is added unchanged.
                paraDic.Add(Config.ACTCONTENT, HttpUtility.UrlEncode(value));
                //留言信息
                paraDic.Add(Config.APPID, messageitem.appid);
                paraDic.Add(Config.OPENID, messageitem.openid);
                paraDic.Add(Config.APPNAME, messageitem.appname);
                paraDic.Add(Config.PROVINCE, messageitem.province);
                paraDic.Add(Config.CITY, messageitem.city);
                paraDic.Add(Config.NICKNAME, messageitem.nickname);
                // A null messageitem throws here, and the catch below logs and swallows it.
                paraDic.Add(Config.SEX, messageitem.sex.ToString());

                // A non-empty tagact marks a tag update, so TAGACT and TAGID are sent only then.
                // For example, tagact "" leaves both keys out.
                bool isOutUpdate = !string.IsNullOrEmpty(tagact);
                if (isOutUpdate)
                {
                    paraDic.Add(Config.TAGACT, tagact);
                    paraDic.Add(Config.TAGID, tagid.ToString());
                }
                paraDic.Add(Config.CHANNELID, channel.ToString());
                string returndata = RequestCommon.HttpGetData(Url, Config.SERVER_MSGDETAIL_INF, paraDic);
                JObject jData = null;
                bool success = false;
                CustomItem visitor = null;
                // A NODATA reply leaves success false, so the page later receives the unload
                // message.
                if (string.Compare(Config.NODATA, returndata) != 0)
                {
                    jData = JsonConvert.DeserializeObject(returndata) as JObject;
                    // A false error flag counts as success even without CUSTOMINFO, in which case
                    // visitor stays null.
                    if (!CheckData.Check_Bool(jData[Config.ERROR]))
                    {
                        success = true;
                        if (jData[Config.DATA][Config.CUSTOMINFO] != null)
                        {
                            // Re-parses the CUSTOMINFO token from its string form into a
                            // standalone JObject.
                            JObject data = JsonConvert.DeserializeObject<JObject>(jData[Config.DATA][Config.CUSTOMINFO].ToString());
                            if (data != null)
                            {
                                visitor = JsonConvert.DeserializeObject<CustomItem>(data[Config.VISITORINFO].ToString());
                                if (visitor != null)
                                {
                                    CRMCacheManager.AddCacheModel<CustomItem>(visitor);
                                }
                            }
                        }
                    }
                }
                // BeginInvoke needs a live window handle, so nothing is posted to a form that has
                // no handle yet or is already disposed.
                if (!form.IsHandleCreated || form.IsDisposed)
                {
                    return;
                }
                form.BeginInvoke(new Action(() =>
                {
                    if (!success)
                    {
                        form.Chromium.ExecuteJavascript(string.Format("LoadPageMessage({0},'{1}');", AppConfig.Custom_UnLoad, CommonFuncs.GetPageJSVersionKey()));
                        return;
                    }
                    // Only these four access ways sync the remark, group and tags.
                    if ((messageitem.accessway == 3) || (messageitem.accessway == 4) || (messageitem.accessway == 6) || (messageitem.accessway == 7))
                    {
                        if (visitor != null)
                        {
                            // With a returned visitor, the sync uses the server's name, group id
                            // and tags after a remark edit, a group edit or any tag action.
                            if (string.Compare(column, Config.COLUMN_REMARK) == 0 || !string.IsNullOrEmpty(tagact) || string.Compare(column, Config.COLUMN_GROUP) == 0)
                            {
                                SynchCommonData.SynchVisitorRemarkName(messageitem.accessway, messageitem.appid, messageitem.openid, visitor.name, visitor.groupid.ToString(), visitor.tags);
                            }
                        }
                        else if (string.Compare(column, Config.COLUMN_REMARK) == 0)
                        {
                            // Without a visitor, only a remark edit syncs, using the raw edited
                            // value and passing no group or tags.
                            SynchCommonData.SynchVisitorRemarkName(messageitem.accessway, messageitem.appid, messageitem.openid, value, null, null);
                        }
                    }
                    if (visitor != null)
                    {
                        CustomDataAccess.PushCardData(visitor);
                    }
                    // This line is reached only when success is true, so jData is non-null; it
                    // overwrites the captured customid parameter.
                    customid = jData[Config.DATA][Config.CUSTOMID].ToString();
                    // The item's customid is replaced only when it was already non-empty and the
                    // response supplies one.
                    if (!string.IsNullOrEmpty(messageitem.customid) && !string.IsNullOrEmpty(customid))
                    {
                        messageitem.customid = customid;
                    }
                    form.Chromium.ExecuteJavascript(string.Format("LoadPageMessage({0},'{1}');", AppConfig.Custom_Read, CommonFuncs.GetPageJSVersionKey()));
                }));

            }
            catch (Exception ex)
            {
                LogHelper.Log("WeChatClient+Exception:" + ex.ToString());
            }
        }

    }

}
