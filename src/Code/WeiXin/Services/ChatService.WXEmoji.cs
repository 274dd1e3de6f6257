/*
 * Both members turn contact JSON fetched through this account's ChatService into WXUser objects
 * and store them with AddToAll. GetMsgFromLocalDB pages through local sync data, using the seq
 * field as its cursor, and counts the members it reads. BatchGetContactThreadStart takes at most
 * 50 user names from the shared BatchGetContacts list under a lock and requests their details,
 * trying up to three times. It builds users and group member maps and merges new members into
 * groups that are already stored. When a non-empty batch leaves the queue empty, it starts local
 * sync and raises localDataSyncHandler; both methods ignore thread aborts and log other
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WCClient.Code.WeiXin.Models;
using Newtonsoft.Json.Linq;
using System.Threading;
using WCClient.Code;
using WCClient.Code.WeiXin;
using WCClient.Code.Net;
using System.Security.Cryptography;

namespace WCClient.Code.WeiXin.Services
{
    public partial class ChatContext
    {
        /// <summary>
        /// Returns the total number of members read across all pages, but returns 0 when an
        /// exception occurs, even though users added before the failure stay stored.
        /// </summary>
        private int GetMsgFromLocalDB()
        {
            int count = 0;
            try
            {
                ChatService cti_Service = WXClientManager.Instance.getWXClient(uin).Service;
                int tmp = 0;
                // Makes at most ten requests and stops early once seq becomes 0. A null response
                // leaves seq unchanged but still uses up one of the ten tries.
                while (seq != 0 && tmp < 10)
                {
                    JObject jsonRcvMsg = cti_Service.GetSyncLocalData(seq);
                    if ((jsonRcvMsg) != null)
                    {
                        foreach (JObject o in (JArray)jsonRcvMsg["MemberList"])
                        {
                            count++;
                            WXUser user = new WXUser();
                            user.Owner = uin;
                            // Each of these keys must be present, because a missing key makes
                            // ToString throw, and the catch below then ends the whole pass.
                            user.FromUserName(o["UserName"].ToString());
                            user.FromAlias(o["Alias"].ToString());
                            // The verify flag is always set from an empty string rather than read
                            // from the JSON.
                            user.FromVerifyFlag(string.Empty);

                            user.FromNickName(o["NickName"].ToString());
                            user.FromPyInitial(o["PYInitial"].ToString());
                            user.FromRemark(o["RemarkName"].ToString());
                            user.FromRemarkPYInitial(o["RemarkPYInitial"].ToString());
                            user.FromRemarkPYQuanPin(o["RemarkPYQuanPin"].ToString());

                            // Three JSON flag fields are stored under separate cActionEvent
                            // categories, each converted with Convert.ToInt32.
                            user.FromContactFlag(cActionEvent.ModContact_User, Convert.ToInt32(o["ContactFlag"]));
                            user.FromContactFlag(cActionEvent.ModContact_Ext, Convert.ToInt32(o["WeiboFlag"]));
                            user.FromContactFlag(cActionEvent.ModContact_ExtFlag, Convert.ToInt32(o["ExtFlag"]));

                            // HeadImgUrl is optional: it is set only when the key exists, and it
                            // is passed through AntiXss.UrlEncodeForPath first.
                            if (o["HeadImgUrl"] != null)
                            {
                                user.HeadImgUrl = AntiXss.UrlEncodeForPath(o["HeadImgUrl"].ToString());
                            }

                            AddToAll(user);
                        }
                        // Continueflag becomes the next cursor, so a value of 0 ends the loop at
                        // the next check.
                        seq = (int)jsonRcvMsg["Continueflag"];
                    }
                    tmp++;
                }
                return count;
            }
            catch (ThreadAbortException)
            {

            }
            catch (Exception ex)
            {
                CTILogger.Log(ErrorCode.Logout, EventDef._40079 + "ChatService BatchGetContactThreadStart Exception:" + ex.ToString());
            }

            return 0;
        }

        /// <summary>
        /// 批拉取联系人
        /// </summary>
        private void BatchGetContactThreadStart()
        {
            try
            {
                // Returns early when the queue is empty; this check runs outside the lock.
                if (BatchGetContacts.Count() == 0)
                {
                    return;
                }

                string[] querys = null;

                // Taking the batch and removing it from the list happen together under the lock.
                // For example, with 120 queued names, this call takes 50 and leaves 70; with 50 or
                // fewer, the whole list is taken and cleared.
                lock (BatchGetContacts)
                {
                    //50个一拉
                    if (BatchGetContacts.Count() > 50)
                    {
                        querys = new string[50];
                        BatchGetContacts.CopyTo(0, querys, 0, 50);
                        BatchGetContacts.RemoveRange(0, 50);
                    }
                    else
                    {
                        querys = BatchGetContacts.ToArray();
                        BatchGetContacts.Clear();
                    }
                }

                ChatService cti_Service = WXClientManager.Instance.getWXClient(uin).Service;

                //最多重新尝试3次
                int tmp = 0;
                JObject tmpBatch_GetContacts_JsonResult;

                // Tries up to three times, sleeping 100 ms after the first and second null
                // results. If all three return null, nothing is processed, and the names taken
                // above are already gone from the queue.
                while (true)
                {
                    tmpBatch_GetContacts_JsonResult = cti_Service.Batch_GetContacts(querys);

                    if (tmpBatch_GetContacts_JsonResult != null)
                    {
                        break;
                    }
                    else
                    {
                        tmp++;

                        if (tmp >= 3)
                        {
                            break;
                        }

                        Thread.Sleep(100);
                    }
                }

                int cnt = 0;
                int DisplayNameNumber = 0;
                string DisplayName = string.Empty;
                // cnt is assigned inside the condition, so it stays 0 when the result is null or
                // Count is not positive.
                if (tmpBatch_GetContacts_JsonResult != null && (cnt = (int)tmpBatch_GetContacts_JsonResult["Count"]) > 0)
                {
                    string UserName = string.Empty;
                    foreach (JObject o in (JArray)tmpBatch_GetContacts_JsonResult["ContactList"])
                    {
                        UserName = o["UserName"].ToString();
                        WXUser user = new WXUser();
                        user.Owner = uin;
                        user.FromUserName(UserName);
                        user.FromAlias(o["Alias"].ToString());
                        user.FromVerifyFlag(string.Empty);

                        user.FromNickName(o["NickName"].ToString());

                        user.FromPyInitial(o["PYInitial"].ToString());
                        user.FromRemark(o["RemarkName"].ToString());
                        user.FromRemarkPYInitial(o["RemarkPYInitial"].ToString());
                        user.FromRemarkPYQuanPin(o["RemarkPYQuanPin"].ToString()); 

                        user.FromContactFlag(cActionEvent.ModContact_User, Convert.ToInt32(o["ContactFlag"]));
                        user.FromContactFlag(cActionEvent.ModContact_Ext, Convert.ToInt32(o["WeiboFlag"]));
                        user.FromContactFlag(cActionEvent.ModContact_ExtFlag, Convert.ToInt32(o["ExtFlag"]));

                        if (o["HeadImgUrl"] != null)
                        {
                            user.HeadImgUrl = AntiXss.UrlEncodeForPath(o["HeadImgUrl"].ToString());
                        }

                        // A positive MemberCount marks the contact as a group. Its members are
                        // keyed by UserName and repeat names are ignored. The first three
                        // non-empty nicknames are joined with commas, so members A, B, C, D give
                        // "A,B,C".
                        if (Convert.ToInt32(o["MemberCount"]) > 0)
                        {
                            // These are declared outside the contact loop, so they are reset for
                            // each group.
                            DisplayNameNumber = 0;
                            DisplayName = string.Empty;
                            user.IsOwner = Convert.ToInt32(o["OwnerUin"]);
                            foreach (JObject oC in (JArray)o["MemberList"])
                            {
                                WXUser member = new WXUser();
                                member.FromUserName(oC["UserName"].ToString());
                                member.FromNickName(oC["NickName"].ToString());

                                if (!user.GroupMembers.ContainsKey(member.UserName))
                                {
                                    user.GroupMembers.Add(member.UserName,member);
                                }

                                if (!string.IsNullOrEmpty(member.NickName) && DisplayNameNumber < 3)
                                {
                                    DisplayName = DisplayName + member.NickName + ",";
                                    DisplayNameNumber++;
                                }
                            }
                            // The built name is used only when the group has no nickname of its
                            // own; TrimEnd removes the trailing comma.
                            if (string.IsNullOrEmpty(user.NickName))
                            {
                                user.FromNickName(DisplayName.TrimEnd(','));
                            }
                        }

                        // Contacts with neither a nickname nor a PY initial are skipped and never
                        // stored.
                        if (string.IsNullOrEmpty(user.NickName) && string.IsNullOrEmpty(user.PyInitial))
                        {
                            continue;
                        }

                        // A contact that is already stored is not replaced. For a group, only
                        // members that are not yet in the stored entry's map are added, and its
                        // other fields stay as they were.
                        object oCommonlyUsedGroup = GetContactInAll(UserName);

                        if (oCommonlyUsedGroup == null)
                        {
                            AddToAll(user);
                        }
                        else
                        {
                            if (user.IsGroup())
                            {
                                foreach (JObject oC in (JArray)o["MemberList"])
                                {
                                    WXUser member = new WXUser();
                                    member.FromUserName(oC["UserName"].ToString());
                                    member.FromNickName(oC["NickName"].ToString());

                                    if (!(oCommonlyUsedGroup as WXUser).GroupMembers.ContainsKey(member.UserName))
                                    {
                                        (oCommonlyUsedGroup as WXUser).GroupMembers.Add(member.UserName,member);
                                    }
                                }
                            }
                        }
                    }
                }

                // Count is read here without the lock. Sync starts only when this batch returned
                // contacts and no names remain queued, so with 120 queued names it fires after the
                // third call.
                if (cnt > 0 && BatchGetContacts.Count() == 0)
                {
                    StartSyncLocal();

                    if (!(localDataSyncHandler == null))
                    {
                        localDataSyncHandler(uin);
                    }
                }

                // Waits 400 ms before returning, whether or not a batch was processed.
                Thread.Sleep(400);
            }
            catch (ThreadAbortException)
            {

            }
            catch (Exception ex)
            {
                CTILogger.Log(ErrorCode.Logout, EventDef._40079 + "ChatService BatchGetContactThreadStart Exception:" + ex.ToString());
            }
        }
    }
}
