/*
 * Fetches a visitor's profile from the server and pushes it to the visitor card, and syncs a
 * visitor's remark name for certain access ways. VisitorFetcher sends the contact's fields as a
 * request and parses the JSON reply. It stores the result in the success and visitor fields of a
 * new CardPushWorker, caches the visitor and may rename the contact through its chat service. It
 * then queues CardPushWorker.PushVisitorCard on the form's thread with BeginInvoke.
 * RemarkSyncWorker passes either its baseinfo or the form's value to SynchVisitorRemarkName.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows.Forms;
using Net.HtmlUI;

using ThoughtWorks.QRCode.Codec;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using WCClient.Code;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.Models;
using Config = WCClient.Code.Config;


using System.Data.SQLite;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using System.Runtime.InteropServices.ComTypes;
using System.Web;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        #region 修改聊天对象备注名

        /// <summary>
        /// 异步同步访客备注名
        /// </summary>
        private sealed partial class RemarkSyncWorker
        {
            /// <summary>
            /// Returns without syncing unless success is set and the session's accessway is 3, 4, 6
            /// or 7; for example, accessway 5 exits here.
            /// </summary>
            internal void RunSyncStateMachine()
            {
                if (!success)
                    return;
                int accessway = currentsession.accessway;
                if (accessway != 3 && accessway != 4 && accessway != 6 && accessway != 7)
                    return;
                // With baseinfo, name, group id and tags are synced when Owner.column matches text
                // 36106 or text 360, or when tagact is empty. Without baseinfo, only a match on
                // text 360 syncs, and it sends Owner.value with null group and tags.
                if (baseinfo != null)
                {
                    if (string.Compare(Owner.column, LookupText(360)) == 0
                        || string.IsNullOrEmpty(Owner.tagact)
                        || string.Compare(Owner.column, LookupText(36106)) == 0)
                    {
                        WCClient.Code.SynchCommonData.SynchVisitorRemarkName(accessway, currentsession.appid, currentsession.openid, baseinfo.name, baseinfo.groupid.ToString(), baseinfo.tags);
                    }
                }
                else if (string.Compare(Owner.column, LookupText(360)) == 0)
                {
                    WCClient.Code.SynchCommonData.SynchVisitorRemarkName(accessway, currentsession.appid, currentsession.openid, Owner.value, null, null);
                }
            }

            /// <summary>
            /// Resolves a numeric id to its string through the shared string table, as GetText does
            /// in VisitorFetcher.
            /// </summary>
            private static string LookupText(int id)
            {
                return (string)ResourceLookup.StringTable.kfkltptokUF(id);
            }
        }

        /// <summary>
        /// 委托异步请求服务器，获取访客资料
        /// </summary>
        private sealed partial class VisitorFetcher
        {
            internal void FetchVisitorData()
            {
                try
                {
                    // A fresh worker is made on each call, so its success and visitor fields
                    // belong to this fetch only.
                    CardPushWorker worker = new CardPushWorker();
                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    dict.Add(GetText(205662), wx.Seq.ToString());
                    dict.Add(GetText(96480), wx.Owner);
                    dict.Add(GetText(24516), column);
                    // Only the value field is URL-encoded; the other fields are passed to
                    // HttpGetData as they are.
                    dict.Add(GetText(24532), HttpUtility.UrlEncode(value));
                    dict.Add(GetText(368822), wx.Province);
                    dict.Add(GetText(368844), wx.City);
                    dict.Add(GetText(368858), wx.NickName);
                    dict.Add(GetText(368880), wx.Sex);
                    dict.Add(GetText(24496), wx.Owner + GetText(8498) + wx.Seq);
                    // The tag fields are sent only when tagact is non-empty.
                    if (!string.IsNullOrEmpty(tagact))
                    {
                        dict.Add(GetText(24546), tagact);
                        dict.Add(GetText(24562), tagid.ToString());
                    }
                    dict.Add(GetText(8526), GetText(99508));

                    // Appending DateTime.Now.Ticks makes each request URL different.
                    string url = Config.ServerURL + GetText(63340) + Config.AccountID + GetText(10704) + DateTime.Now.Ticks;
                    string strjson = RequestCommon.HttpGetData(url, GetText(368892), dict);
                    // These are reset before parsing, so a rejected or unparsed reply leaves
                    // success false and visitor null, and PushVisitorCard then does nothing.
                    worker.success = false;
                    JObject jobj = null;
                    worker.visitor = null;
                    if (string.Compare(GetText(25694), strjson) != 0)
                    {
                        jobj = JsonConvert.DeserializeObject(strjson) as JObject;
                        // Success is set only when Check_Bool returns false for this field of the
                        // reply.
                        if (!CheckData.Check_Bool(jobj[GetText(25720)]))
                        {
                            worker.success = true;
                            worker.visitor = JsonConvert.DeserializeObject<CustomItem>(jobj[GetText(25774)][GetText(22914)].ToString());
                            if (worker.visitor != null)
                            {
                                CRMCacheManager.AddCacheModel<CustomItem>(worker.visitor);
                                // The contact is renamed only when value is non-empty, column
                                // matches text 360 and value differs from the current RemarkName.
                                // RemarkName changes locally only if WxEditRemark returns true, so
                                // a failed edit keeps the old name.
                                if (!string.IsNullOrEmpty(value)
                                    && string.Compare(column, GetText(360)) == 0
                                    && string.Compare(wx.RemarkName, value) != 0)
                                {
                                    WCClient.Code.WeiXin.Services.ChatService chatService = (WCClient.Code.WeiXin.Services.ChatService)GlobalService.GetService(wx.Owner);
                                    if (chatService != null && chatService.WxEditRemark(wx.UserName, value))
                                    {
                                        wx.RemarkName = value;
                                    }
                                }
                            }
                        }
                    }

                    //线程刷新界面
                    if (!Owner.IsHandleCreated || Owner.IsDisposed)
                        return;
                    // The handle check above matters because BeginInvoke throws on a control whose
                    // handle is not created. When it returns early, the card is not pushed even
                    // after a successful fetch.
                    Owner.BeginInvoke(new Action(worker.PushVisitorCard));
                }
                catch (Exception ex)
                {
                    // Any exception, such as a reply that is not JSON or lacks the expected keys,
                    // is logged and swallowed, and no card is pushed.
                    LogHelper.Log(GetText(24626) + ex.ToString());
                }
            }

            private static string GetText(int id)
            {
                return (string)ResourceLookup.StringTable.kfkltptokUF(id);
            }
        }

        /// <summary>
        /// 推送访客名片
        /// </summary>
        private sealed partial class CardPushWorker
        {
            /// <summary>
            /// Both conditions are needed because success can be true while the deserialized
            /// visitor is null.
            /// </summary>
            internal void PushVisitorCard()
            {
                if (success && visitor != null)
                {
                    CustomDataAccess.PushCardData(visitor);
                }
            }
        }

        #endregion
    }
}
