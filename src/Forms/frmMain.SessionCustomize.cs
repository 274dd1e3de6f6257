/*
 * Pushes an edit to one field of a chat visitor's customer profile to the server on a background
 * thread, then, on the UI thread, mirrors a successful change through SynchCommonData for certain
 * access ways. The session is read from SessionCacheManager, and its fields plus the edited column
 * and value are posted through RequestCommon.HttpGetData. The JSON reply decides both whether the
 * update succeeded and which profile values are synchronized. Keys and comparison strings come
 * from LookupString.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Web.UI;
using System.Text;
using ThoughtWorks.QRCode.Codec;
using System.Threading;
using System.Web.Script.Serialization;
using System.Media;
using NPOI.XSSF.UserModel;
using System.Data.OleDb;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// Returns the resource-table entry for id cast to string, so a non-string entry makes the
        /// cast throw.
        /// </summary>
        private static string LookupString(int id)
        {
            return (string)StringResources.StringTable.uh64Pyi0bfp(id);
        }

        /// <summary>
        /// 会话客户资料更新
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="column"></param>
        /// <param name="value"></param>
        /// <param name="tagact"></param>
        /// <param name="tagid"></param>
        private void Session_CustomizeUpdate(string visitorid, string column, string value, string tagact, long tagid)
        {
            // Set by the worker thread before BeginInvoke queues the UI callback that reads it,
            // and left false whenever the request or the parse fails.
            bool success = false;
            // The method returns at once and reports no outcome to the caller, so a missing
            // session, a failed request or a closed form ends the thread quietly.
            new Thread(() =>
                {
                    try
                    {
                        // The cache key wraps the visitor id, so visitor 42 is looked up as
                        // SessionID42_.
                        SessionItem currentsession = SessionCacheManager.GetCacheModel<SessionItem>("SessionID" + visitorid + "_", "");
                        if (currentsession == null) return;

                        Dictionary<string, string> d = new Dictionary<string, string>();
                        d.Add(LookupString(8128), currentsession.sessionid.ToString());
                        d.Add("visitorid", currentsession.visitorid);
                        d.Add(LookupString(24044), column);
                        // Only the value is URL-encoded, and the other fields are sent as they
                        // are.
                        d.Add(LookupString(24060), HttpUtility.UrlEncode(value));
                        d.Add("visitorname", currentsession.visitorname);

                        // tagid is sent only alongside a non-empty tagact, so it is dropped when
                        // no tag action is given.
                        if (!string.IsNullOrEmpty(tagact))
                        {
                            d.Add("tagact", tagact);
                            d.Add("tagid", tagid.ToString());
                        }

                        // Profile fields such as openid, location, nickname and sex are added only
                        // for channel ids 1, 2 and 5 through 10, while other channels send just
                        // the base fields plus channelid.
                        int channelid = AppGlobal.AccesswayToChannel(currentsession.accessway);
                        if (channelid == 1 || channelid == 2 || channelid == 5 || channelid == 6 ||
                            channelid == 7 || channelid == 8 || channelid == 9 || channelid == 10)
                        {
                            d.Add("appid", currentsession.appid);
                            d.Add("openid", currentsession.openid);
                            d.Add("appname", currentsession.appname);

                            d.Add("province", currentsession.province);
                            d.Add("city", currentsession.city);

                            d.Add("nickname", currentsession.nickname);
                            d.Add("sex", currentsession.sex.ToString());
                        }

                        d.Add("channelid", channelid.ToString());

                        // The current tick count in the _ parameter makes every request URL
                        // differ.
                        string param = new StringBuilder(Config.ServerURL).Append("/user/chat_session.ashx?accountid=").Append(Config.AccountID).Append("&_=").Append(DateTime.Now.Ticks).ToString();
                        string s = RequestCommon.HttpGetData(param, "op=updatevisitor", d);

                        success = false;
                        JObject o = null;
                        CustomItem baseinfo = null;
                        // A reply equal to this fixed string counts as failure without parsing.
                        // Otherwise the flag must read false for success, and the nested object,
                        // when present, becomes baseinfo.
                        if (string.Compare(LookupString(25222), s) != 0)
                        {
                            o = JsonConvert.DeserializeObject(s) as JObject;
                            if (!CheckData.Check_Bool(o[LookupString(25248)]))
                            {
                                if (o[LookupString(25302)][LookupString(22424)] != null)
                                {
                                    baseinfo = JsonConvert.DeserializeObject<CustomItem>(o[LookupString(25302)][LookupString(22424)].ToString());
                                }
                                success = true;
                            }
                        }

                        // BeginInvoke needs a live window handle, so a form not yet shown or
                        // already closed drops the result.
                        if (!this.IsHandleCreated || this.IsDisposed) return;

                        this.BeginInvoke(new Action(() =>
                        {
                            if (!success) return;
                            int accessway = currentsession.accessway;
                            // This test uses the raw accessway rather than the channel id mapped
                            // above, so only access ways 3, 4, 6 and 7 synchronize.
                            if (accessway == 3 || accessway == 4 || accessway == 6 || accessway == 7)
                            {
                                if (baseinfo != null)
                                {
                                    // With server data, a change to either of these two columns or
                                    // any tag action pushes the server's name, group and tags.
                                    if (string.Compare(column, LookupString(158)) == 0 || !string.IsNullOrEmpty(tagact) ||
                                        string.Compare(column, LookupString(40684)) == 0)
                                    {
                                        SynchCommonData.SynchVisitorRemarkName(currentsession.accessway, currentsession.appid, currentsession.openid,
                                            baseinfo.name, baseinfo.groupid.ToString(), baseinfo.tags);
                                    }
                                }
                                else if (string.Compare(column, LookupString(158)) == 0)
                                {
                                    // Without server data, only the first column is synchronized,
                                    // using the submitted value before URL encoding and no group
                                    // or tags.
                                    SynchCommonData.SynchVisitorRemarkName(currentsession.accessway, currentsession.appid, currentsession.openid,
                                        value, null, null);
                                }
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        // Catches failures on the worker thread only, since exceptions in the
                        // BeginInvoke callback are raised on the UI thread instead.
                        LogHelper.Log("Session_CustomizeUpdate：" + ex.ToString());
                    }
                }).Start();
        }
    }
}
