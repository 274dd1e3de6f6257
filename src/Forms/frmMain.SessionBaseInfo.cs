/*
 * Fetches a chat session's visitor base information from the server on a background task, caches
 * the returned CustomItem, and then finishes on the UI thread. The visitor path sends session
 * fields as query arguments, looks up member base info through CRMData, and for some access ways
 * and column values synchronizes the visitor remark name. The WeChat path sends the WXUser fields
 * with column, value and tag arguments and may set the remark name through the owner's
 * ChatService. It then passes the outcome to SessionBaseInfoLoaded. Both paths skip the UI step
 * when the form has no handle or is disposed, and they log exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;


namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        #region 获取会话基础资料（访客）
        /// <summary>
        /// Returns at once because the work runs on a thread-pool task, so callers get no
        /// completion signal and results reach the UI only through BeginInvoke.
        /// </summary>
        void GetSessionBaseInfo(SessionItem currentsession)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The UI-thread lambda below captures success, cfq and baseinfo. They keep
                    // false or null when the response is empty or the branch is skipped, and in
                    // that case the lambda returns early.
                    bool success = false;
                    CustomItem cfq = null;
                    CustomItem baseinfo = null;
                    Dictionary<string, string> args = new Dictionary<string, string>();

                    args.Add("appid", currentsession.appid);
                    args.Add("openid", currentsession.openid);
                    args.Add("appname", currentsession.appname);
                    args.Add("province", currentsession.province);
                    args.Add("city", currentsession.city);
                    args.Add("nickname", currentsession.nickname);
                    args.Add("sex", currentsession.sex.ToString());
                    // The channel is derived from accessway through AppGlobal and sent in its
                    // string form.
                    args.Add("channel", AppGlobal.AccesswayToChannel(currentsession.accessway).ToString());
                    if (!string.IsNullOrEmpty(currentsession.visitorname))
                    {
                        // visitorname is URL-encoded and sent only when it is non-empty, while the
                        // other text fields are sent unencoded.
                        args.Add("visitorname", HttpUtility.UrlEncode(currentsession.visitorname));
                    }

                    // The tick count in t changes on every call, so each request URL is distinct.
                    string url = string.Format("{0}/api.accounts.sessions.visitor.auxarg.getchannel.baseinfo.xhtml?t={1}", Config.ServerURL, DateTime.Now.Ticks);
                    string response = RequestCommon.HttpGetData(url, args);

                    // An empty response skips parsing completely, and success stays false.
                    if (string.Compare("", response) != 0)
                    {
                        JObject json = JsonConvert.DeserializeObject(response) as JObject;
                        if (!CheckData.Check_Bool(json["success"]))
                        {
                            success = true;
                            // Reads content.visitor; if that path is missing, an exception is
                            // thrown and the catch below logs it.
                            cfq = JsonConvert.DeserializeObject<CustomItem>(json["content"]["visitor"].ToString());
                            if (cfq != null)
                            {
                                CRMCacheManager.AddCacheModel<CustomItem>(cfq);
                            }
                            // Member base info is looked up separately by appid and openid, and
                            // only after the visitor record has been read.
                            baseinfo = Account.Data.Services.CRMData.GetInstance().QueryMemberBaseInfo(currentsession.appid, currentsession.openid);
                        }
                    }

                    if (!IsHandleCreated || IsDisposed)
                    {
                        return;
                    }

                    // Queues the decision logic below to run asynchronously on the UI thread.
                    BeginInvoke(new Action(() =>
                    {
                        if (!success || cfq == null)
                        {
                            return;
                        }

                        int accessway = currentsession.accessway;
                        // Only access ways 3, 4, 6 and 7 go on from here; accessway 5, for
                        // example, returns with nothing synchronized.
                        if (accessway != 3 && accessway != 4 && accessway != 6 && accessway != 7)
                        {
                            return;
                        }

                        // With base info, the remark name comes from baseinfo.name, groupid and
                        // tags when the column matches either literal or tagact is empty. Without
                        // base info, only the first column literal leads to a sync, using
                        // cfq.value with null group and tags.
                        if (baseinfo != null)
                        {
                            if (string.Compare(cfq.column, "制表符服务") == 0 || string.IsNullOrEmpty(cfq.tagact) || string.Compare(cfq.column, "CRM列表1") == 0)
                            {
                                SynchCommonData.SynchVisitorRemarkName(currentsession.accessway, currentsession.appid, currentsession.openid, baseinfo.name, baseinfo.groupid.ToString(), baseinfo.tags);
                            }
                        }
                        else if (string.Compare(cfq.column, "制表符服务") == 0)
                        {
                            SynchCommonData.SynchVisitorRemarkName(currentsession.accessway, currentsession.appid, currentsession.openid, cfq.value, null, null);
                        }
                    }));
                }
                catch (Exception x)
                {
                    // Failures in the request, parsing or lookups are logged here, and the UI step
                    // is skipped.
                    LogHelper.Log("方法GetSessionBaseInfo执行失败：" + x.ToString());
                }
            });
        }
        #endregion

        #region 获取会话基础资料（微信）
        /// <summary>
        /// Follows the same background pattern as the visitor method, keyed on the WeChat user's
        /// Owner and Seq.
        /// </summary>
        void SynchWXSessionBaseInfo(WXUser wx, string tagact, string tagid, string column, string value)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    bool success = false;
                    CustomItem visitor = null;
                    Dictionary<string, string> args = new Dictionary<string, string>();

                    args.Add("seq", wx.Seq.ToString());
                    args.Add("owner", wx.Owner);
                    args.Add("column", column);
                    args.Add("value", HttpUtility.UrlEncode(value));
                    args.Add("province", wx.Province);
                    args.Add("city", wx.City);
                    args.Add("nickname", wx.NickName);
                    args.Add("sex", wx.Sex);
                    // sessionkey joins Owner and Seq with "##"; Owner "abc" with Seq 12 gives
                    // "abc##12".
                    args.Add("sessionkey", wx.Owner + "##" + wx.Seq);
                    // tagact and tagid are sent only together, and only when tagact is non-empty.
                    if (!string.IsNullOrEmpty(tagact))
                    {
                        args.Add("tagact", tagact);
                        args.Add("tagid", tagid.ToString());
                    }
                    args.Add("channel", "wx");

                    string url = string.Format("{0}/{1}/server.api.member.baseinfo.xhtml?t={2}", Config.ServerURL, Config.AccountID, DateTime.Now.Ticks);
                    // Unlike the visitor request, this call passes "utf-8" as an encoding
                    // argument.
                    string response = RequestCommon.HttpGetData(url, "utf-8", args);

                    if (string.Compare("", response) != 0)
                    {
                        JObject json = JsonConvert.DeserializeObject(response) as JObject;
                        if (!CheckData.Check_Bool(json["success"]))
                        {
                            success = true;
                            visitor = JsonConvert.DeserializeObject<CustomItem>(json["content"]["visitor"].ToString());
                            if (visitor != null)
                            {
                                CRMCacheManager.AddCacheModel<CustomItem>(visitor);

                                // Pushes the remark name only when value is non-empty, column
                                // equals the literal, and value differs from the current
                                // RemarkName.
                                if (!string.IsNullOrEmpty(value) && string.Compare(column, "制表符服务") == 0 && string.Compare(wx.RemarkName, value) != 0)
                                {
                                    // Runs on the background thread. wx.RemarkName changes only
                                    // when SetRemarkName reports success, so the local copy
                                    // follows the remote result.
                                    ChatService service = (ChatService)GlobalService.GetService(wx.Owner);
                                    if (service != null && service.SetRemarkName(wx.UserName, value))
                                    {
                                        wx.RemarkName = value;
                                    }
                                }
                            }
                        }
                    }

                    if (!IsHandleCreated || IsDisposed)
                    {
                        return;
                    }

                    // SessionBaseInfoLoaded runs on the UI thread even on failure, where it gets
                    // false and a null visitor.
                    BeginInvoke(new Action(() => SessionBaseInfoLoaded(success, visitor)));
                }
                catch (Exception x)
                {
                    LogHelper.Log("方法SynchWXSessionBaseInfo执行失败：" + x.ToString());
                }
            });
        }
        #endregion
    }
}
