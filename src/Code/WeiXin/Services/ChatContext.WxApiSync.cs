/*
 * Runs the long-polling loop that keeps one logged-in account (uin) in step with the server, and
 * handles each response it gets. Each response is handled in three passes in a fixed order. First,
 * modified contacts are created or updated in the all-contacts store, and group contacts are added
 * to the latest list. Second, deleted contacts are removed and saved with a delete mark. Third,
 * new messages are decoded by type, tied to a conversation contact and raised through
 * MessageReceived. The loop runs while isNewThread is set. It ends itself, marking the account
 * offline and raising ChatEnd, when the service cannot be found or the server reports the session
 * as ended.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Windows.Forms;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Networking.HTTP;
using WCClient.Code.WeiXin.Services.Senders;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Services.Plugins;
using WCClient.Code.WeiXin.Models.Enums;

namespace WCClient.Code.WeiXin.Services
{
    public partial class ChatContext
    {
        /// <summary>
        /// 同步操作检查
        /// </summary>
        private void SyncCheck()
        {
            // Counts entries into the missing-service branch below. It is never reset in this
            // method, so failed lookups add up over the whole life of the loop.
            var code = 0;
            // The service is looked up once here and looked up again only while it is null.
            var Service = (ChatService)WxApi.GetService(uin);
            // isNewThread is the run flag shared with the rest of the context. This method clears
            // it itself on both of its exit paths.
            while (isNewThread)
            {
                try
                {
                    if (Service == null)
                    {
                        // The counter is raised after every retry, whether or not the lookup
                        // succeeds. For example, a service found on the second retry still leaves
                        // code at 2.
                        Service = (ChatService)WxApi.GetService(uin);
                        code++;
                        // The count is checked before the null check. So the sixth entry into this
                        // branch (code 6 > 5) ends the loop, whatever that last lookup returned.
                        if (code > 5)
                        {
                            CurrentStatus = ChatStatus.offline;
                            isNewThread = false;
                            if (ChatEnd != null)
                            {
                                this.ChatEnd(uin);
                            }
                            return;
                        }
                        if (Service == null)
                        {
                            // The continue jumps past the five-second sleep at the bottom, so
                            // lookup retries run back to back.
                            continue;
                        }
                    }
                    // A null response skips all three passes; only the sleep runs before the next
                    // poll.
                    var jo = Service.HttpPost_sync_check();
                    if (jo != null)
                    {
                        // A Ret of 1101 or 1102 is treated as the end of the session. The account
                        // is set offline, the loop flag is cleared, ChatEnd gets the uin, and the
                        // method returns without sleeping. If base_response exists but has no Ret,
                        // the resulting exception goes to the outer catch.
                        if (jo["base_response"] != null && (jo["base_response"]["Ret"].ToString() == "1102" || jo["base_response"]["Ret"].ToString() == "1101"))
                        {
                            CurrentStatus = ChatStatus.offline;
                            isNewThread = false;
                            if (ChatEnd != null)
                            {
                                this.ChatEnd(uin);
                            }
                            return;
                        }

                        //异步查询联系人（当最新联系人中不存在某人的记录，或者记录不一致）
                        if (BatchGetContacts.Count > 0)
                        {
                            // While the pending batch list is non-empty, every poll starts a new
                            // background thread for GetBatchGetContacts. Names reach that list
                            // from the status-notify handling further down, so they are picked up
                            // on a later poll.
                            var thrBatchGetContacts = new Thread(GetBatchGetContacts);
                            thrBatchGetContacts.IsBackground = true;
                            thrBatchGetContacts.Start();
                        }
                        else
                        {
                            // SyncCheckStart makes GetContact start only once: the first poll with
                            // an empty batch list sets it and starts the thread. This method never
                            // clears it again.
                            if (!SyncCheckStart)
                            {
                                SyncCheckStart = true;
                                var thr = new Thread(GetContact);
                                thr.IsBackground = true;
                                thr.Start();
                            }
                        }

                        #region 解析modcontactlist群联系人信息

                        // Holds only the contacts first created in this response, keyed by
                        // UserName. Updated contacts are not added. The message pass below uses it
                        // to decide on auto replies.
                        var Contacts = new Dictionary<string, WXUser>();//新加入的联系人的合集
                        // Parsed when the count is above 0; the delete and message lists below
                        // follow the same rule.
                        if (jo["ModContactCount"] != null && Convert.ToInt32(jo["ModContactCount"].ToString()) > 0)
                        {
                            var username = string.Empty;
                            object ouser = null;
                            // Each entry is looked up by UserName in the all-contacts store. An
                            // unknown name creates a new WXUser, and a known one is updated in
                            // place.
                            foreach (JObject b in jo["ModContactList"])
                            {
                                username = b["UserName"].ToString();
                                ouser = GetContactInAll(username);
                                if (ouser == null)
                                {
                                    // Fields are copied straight from the response. HeadImgUrl,
                                    // PYInitial and PYQuanPin start empty. int.Parse throws on a
                                    // missing or non-numeric field, and that abandons the rest of
                                    // this response through the outer catch.
                                    var c = new WXUser();
                                    c.Owner = uin;
                                    c.UserName = b["UserName"].ToString();
                                    c.City = b["City"].ToString();
                                    c.HeadImgUrl = string.Empty;
                                    c.NickName = b["NickName"].ToString();
                                    c.Province = b["Province"].ToString();
                                    c.PYInitial = "";
                                    c.Remark = b["RemarkName"].ToString();//群名在这里
                                    c.PYQuanPin = "";
                                    c.Sex = b["Sex"].ToString();
                                    c.Signature = b["Signature"].ToString();
                                    c.Alias = b["Alias"].ToString();
                                    c.ContactFlag = int.Parse(b["ContactFlag"].ToString());
                                    c.Statues = int.Parse(b["Statues"].ToString());
                                    c.VerifyFlag = int.Parse(b["VerifyFlag"].ToString());
                                    // ChatRoomId is optional; RoomId stays at its default when it
                                    // is absent.
                                    if (b["ChatRoomId"] != null) c.RoomId = Convert.ToInt64(b["ChatRoomId"].ToString());

                                    // A positive MemberCount fills GroupMembers from MemberList.
                                    // If the same member UserName appears twice, the first entry
                                    // is kept.
                                    if (int.Parse(b["MemberCount"].ToString()) > 0)
                                    {
                                        // ChatRoomOwner is parsed as an int into IsOwner only for
                                        // contacts that carry members.
                                        c.IsOwner = int.Parse(b["ChatRoomOwner"].ToString());
                                        foreach (JObject mu in b["MemberList"])
                                        {
                                            var m = new WXUser();
                                            m.QunNum = mu["Uin"].ToString();//存储QQ号
                                            m.UserName = mu["UserName"].ToString();
                                            m.NickName = mu["NickName"].ToString();
                                            m.DisplayName = mu["DisplayName"].ToString();
                                            m.AttrStatus = int.Parse(mu["AttrStatus"].ToString());
                                            if (!c.GroupMembers.ContainsKey(m.UserName))
                                            {
                                                c.GroupMembers.Add(m.UserName, m);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Only contacts with no members reach this branch. A group
                                        // contact that is not an official one gets
                                        // WeiXinApp.DefaultCategory, if one is set.
                                        if (IsGroupContact(c) && !IsOfficialContact(c) && !string.IsNullOrEmpty(WeiXinApp.DefaultCategory))
                                        {
                                            c.Category = WeiXinApp.DefaultCategory;
                                        }
                                    }

                                    //这里只更新最后联系人里的记录
                                    if (IsGroupContact(c))
                                    {
                                        // Only group contacts go into the latest list here; every
                                        // new contact is added to the all-contacts store.
                                        AddToLatest(c);
                                    }
                                    AddToAll(c);

                                    // Recommends is filled by the friend-request handling in the
                                    // message pass. Contacts are handled before messages within
                                    // one response, so a match here comes from a request seen in
                                    // an earlier poll. That contact is then passed to AutoReply.
                                    if (Recommends.Contains(c.UserName))
                                    {
                                        if (AutoReply != null)
                                        {
                                            this.AutoReply(uin, c);
                                        }
                                    }

                                    // If the same UserName appears twice in one response, the
                                    // first created contact is kept in the dictionary.
                                    if (!Contacts.ContainsKey(c.UserName))
                                    {
                                        Contacts.Add(c.UserName, c);
                                    }
                                }
                                else
                                {
                                    // The update path changes the stored object in place. NickName
                                    // keeps its old value when the incoming one is empty. Remark,
                                    // City, Signature and the other text fields are overwritten
                                    // even when they are empty.
                                    var ouser1 = ouser as WXUser;
                                    // The old ContactFlag is captured before the overwrite so that
                                    // a change can be detected below.
                                    var contactFlag = ouser1.ContactFlag;
                                    ouser1.UserName = b["UserName"].ToString();
                                    ouser1.City = b["City"].ToString();
                                    ouser1.HeadImgUrl = string.Empty;
                                    ouser1.NickName = string.IsNullOrEmpty(b["NickName"].ToString()) ? ouser1.NickName : b["NickName"].ToString();
                                    ouser1.Province = b["Province"].ToString();
                                    ouser1.Remark = b["RemarkName"].ToString();//群名在这里
                                    ouser1.Sex = b["Sex"].ToString();
                                    ouser1.Signature = b["Signature"].ToString();
                                    ouser1.Alias = b["Alias"].ToString();
                                    ouser1.ContactFlag = int.Parse(b["ContactFlag"].ToString());
                                    ouser1.Statues = int.Parse(b["Statues"].ToString());
                                    ouser1.VerifyFlag = int.Parse(b["VerifyFlag"].ToString());
                                    if (b["ChatRoomId"] != null) ouser1.RoomId = Convert.ToInt64(b["ChatRoomId"].ToString());

                                    if (contactFlag != ouser1.ContactFlag)
                                    {
                                        if (ContactFlagChanged != null)
                                        {
                                            // The event fires only when the flag changed. Its
                                            // third argument is 1 when the new flag equals 2051
                                            // and 0 otherwise.
                                            this.ContactFlagChanged(uin, ouser1, ouser1.ContactFlag == 2051 ? 1 : 0);
                                        }
                                    }

                                    if (int.Parse(b["MemberCount"].ToString()) > 0)
                                    {
                                        // With a positive MemberCount the member list is replaced
                                        // as a whole. With a count of 0 the existing members stay.
                                        // The update path does not touch the latest list, Category
                                        // or the new-contacts dictionary.
                                        ouser1.GroupMembers.Clear();
                                        foreach (JObject mu in b["MemberList"])
                                        {
                                            var m = new WXUser();
                                            m.QunNum = mu["Uin"].ToString();//存储QQ号
                                            m.UserName = mu["UserName"].ToString();
                                            m.NickName = mu["NickName"].ToString();
                                            m.DisplayName = mu["DisplayName"].ToString();
                                            m.AttrStatus = int.Parse(mu["AttrStatus"].ToString());
                                            if (!(ouser1.GroupMembers.ContainsKey(m.UserName)))
                                            {
                                                ouser1.GroupMembers.Add(m.UserName, m);
                                            }
                                        }

                                    }
                                }

                            }
                        }

                        #endregion

                        #region 解析delcontactlist

                        // Names in the delete list that are not in the all-contacts store are
                        // ignored.
                        if (jo["DelContactCount"] != null && Convert.ToInt32(jo["DelContactCount"].ToString()) > 0)
                        {
                            var t = string.Empty;
                            object o = null;
                            foreach (JObject delcontact in jo["DelContactList"])
                            {
                                t = delcontact["UserName"].ToString();
                                o = GetContactInAll(t);
                                if (o != null)
                                {
                                    var o1 = o as WXUser;
                                    // The order is remove, raise AdvChatList, then set
                                    // DeleteResult to 1 and persist with SaveContact. Handlers of
                                    // the event therefore see the contact already removed but
                                    // before DeleteResult is set.
                                    Remove(o1);
                                    if (this.AdvChatList != null)
                                    {
                                        this.AdvChatList(uin, o as WXUser);
                                    }
                                    o1.DeleteResult = 1;
                                    SaveContact(o1);
                                }
                            }
                        }

                        #endregion

                        #region 解析addmsglist

                        if (jo["AddMsgListCount"] != null && Convert.ToInt32(jo["AddMsgListCount"].ToString()) > 0)
                        {
                            // Set when a contact is added to the latest list. After the whole
                            // message list is done, it triggers a single RefreshWeChatEvent rather
                            // than one per message.
                            var tempAddChat = false;
                            foreach (JObject d in jo["AddMsgList"])
                            {
                                var username = d["FromUserName"].ToString();
                                var toUserName = d["ToUserName"].ToString();
                                var content = d["Content"].ToString();
                                // MsgType, AppMsgType and SubMsgType are parsed with int.Parse, so
                                // a message missing any of them ends this response through the
                                // outer catch.
                                var MsgType1 = int.Parse(d["MsgType"].ToString());
                                var AppMsgType = int.Parse(d["AppMsgType"].ToString());
                                var SubMsgType = int.Parse(d["SubMsgType"].ToString());
                                var wxmsg = new WXMsg();
                                wxmsg.MsgId = d["MsgId"].ToString();
                                // LocalId starts as a copy of the server MsgId.
                                wxmsg.LocalId = wxmsg.MsgId;

                                // Type-specific rewriting of the content runs only for non-empty
                                // content. Empty content goes straight to building the message.
                                if (!string.IsNullOrEmpty(content))
                                {
                                    // For app messages (type 49), AppMsgType 5 becomes a one-line
                                    // card summary and 2000 becomes the feedesc text. Every other
                                    // app subtype is blanked.
                                    if (MsgType1 == 49)
                                    {
                                        if (AppMsgType == 5)
                                        {
                                            try
                                            {
                                                //分享卡片
                                                var sender = string.Empty;
                                                content = WXUtil.PlainXmlFromContent(content);
                                                var title = string.Empty;
                                                var desc = string.Empty;
                                                // A group card starts with "sender:<br/>". The lazy
                                                // group captures up to the first ":<br/>". For
                                                // example, "abc:<br/><title>T</title>" with an empty
                                                // feedesc becomes "abc: T". Without the prefix, the
                                                // content is desc, or title when desc is empty.
                                                var m = Regex.Match(content, "^(.+?):<br/>", RegexOptions.IgnoreCase);
                                                if (m.Success)
                                                {
                                                    sender = m.Groups[1].ToString();
                                                    content = Regex.Replace(content, "^(.+?):<br/>", "", RegexOptions.IgnoreCase).Trim();
                                                    content = content.Replace("<br/>", "");
                                                    title = GeneralFunc.GetXmlNodeValue(content, "//title");
                                                    desc = GeneralFunc.GetXmlNodeValue(content, "//feedesc");
                                                    content = string.Concat(sender, ": ", string.IsNullOrEmpty(desc) ? title : desc);
                                                }
                                                else
                                                {
                                                    content = content.Replace("<br/>", "");
                                                    title = GeneralFunc.GetXmlNodeValue(content, "//title");
                                                    desc = GeneralFunc.GetXmlNodeValue(content, "//feedesc");
                                                    content = string.IsNullOrEmpty(desc) ? title : desc;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A parse failure is logged and the content blanked.
                                                // The message is still built and raised with empty
                                                // content.
                                                WXLog.Log.Error(LogUtil.FormatLogMessage("CommonMessageProcess {0} content:{1} except:{2}", content, "error", ex.ToString()));
                                                content = "";
                                            }
                                        }
                                        else if (AppMsgType == 2000)
                                        {
                                            // No local try here: a failure in the XML helpers ends
                                            // this response through the outer catch. The literal
                                            // "[转账]" marker is stripped from the feedesc text.
                                            content = WXUtil.PlainXmlFromContent(content);
                                            content = GeneralFunc.GetXmlNodeValue(content, "//feedesc").Replace("[转账]", "");
                                        }
                                        else
                                        {
                                            content = "";
                                        }
                                    }
                                    else if (MsgType1 == 42)
                                    {
                                        try
                                        {
                                            // If the conversion fails, it is logged and the
                                            // content keeps its original text.
                                            content = WXUtil.PlainXmlFromContent(content.Replace("<br/>", ""));
                                        }
                                        catch (Exception ex)
                                        {
                                            WXLog.Log.Error(LogUtil.FormatLogMessage("CommonMessageProcess {0} content:{1} except:{2}", content, "error", ex.ToString()));
                                        }
                                        // When present, RecommendInfo is copied field by field
                                        // through ToDataString and ToInt onto the message.
                                        if (d["RecommendInfo"] != null)
                                        {
                                            var r = new RecommendMsg();
                                            r.UserName = d["RecommendInfo"]["UserName"].ToDataString();
                                            r.NickName = d["RecommendInfo"]["NickName"].ToDataString();
                                            r.QQNum = d["RecommendInfo"]["QQNum"].ToDataString().ToInt();
                                            r.Province = d["RecommendInfo"]["Province"].ToDataString();
                                            r.City = d["RecommendInfo"]["City"].ToDataString();
                                            r.Content = d["RecommendInfo"]["Content"].ToDataString();
                                            r.Signature = d["RecommendInfo"]["Signature"].ToDataString();
                                            r.Alias = d["RecommendInfo"]["Alias"].ToDataString();
                                            r.Scene = d["RecommendInfo"]["Scene"].ToDataString().ToInt();
                                            r.VerifyFlag = d["RecommendInfo"]["VerifyFlag"].ToDataString().ToInt();
                                            r.AttrStatus = d["RecommendInfo"]["AttrStatus"].ToDataString().ToInt();
                                            r.Sex = d["RecommendInfo"]["Sex"].ToDataString().ToInt();
                                            r.Ticket = d["RecommendInfo"]["Ticket"].ToDataString();
                                            r.OpCode = d["RecommendInfo"]["OpCode"].ToDataString().ToInt();
                                            wxmsg.Recommend = r;
                                        }
                                    }
                                    else if (MsgType1 == 10002)//撤销命令
                                    {
                                        // For type 10002, the id of the revoked message goes into
                                        // ExtraInfo, and the content becomes the replacemsg text.
                                        content = WXUtil.PlainXmlFromContent(content.Replace("<br/>", ""));
                                        wxmsg.ExtraInfo = GeneralFunc.GetXmlNodeValue(content, "//msgid");
                                        content = GeneralFunc.GetXmlNodeValue(content, "//replacemsg");
                                    }
                                    else if (MsgType1 == 47)
                                    {
                                        // Type 47 and all remaining types go through the same
                                        // ProcessCustomEmoticon step.
                                        content = WXUtil.ProcessCustomEmoticon(content);
                                    }
                                    else
                                    {
                                        content = WXUtil.ProcessCustomEmoticon(content);
                                    }
                                    // An auto reply fires only when WeiXinApp.AutoReply is on and
                                    // the sender was first created earlier in this same response.
                                    // The content must be exactly "wxOpenPL:" for type 1, or
                                    // contain WXMS_REVOKE_END for type 10000.
                                    if (WeiXinApp.AutoReply && Contacts.ContainsKey(username))
                                    {
                                        if ((MsgType1 == 1 && string.Compare(content, "wxOpenPL:") == 0) || (MsgType1 == 10000 && content.IndexOf(WXConst.WXMS_REVOKE_END) > -1))
                                        {
                                            if (AutoReply != null)
                                            {
                                                this.AutoReply(uin, Contacts[username]);
                                            }
                                        }
                                    }
                                }

                                // These fields are copied for every message, including ones whose
                                // content was left empty. CreateTime is the local receive time,
                                // not a server time.
                                wxmsg.FromUserName = username;
                                wxmsg.Content = content;
                                wxmsg.IsProcessed = false;
                                wxmsg.CreateTime = DateTime.Now;
                                wxmsg.ToUserName = toUserName;
                                wxmsg.MsgType = MsgType1;
                                // StatusNotifyCode uses int.Parse, so a missing value throws into
                                // the outer catch.
                                wxmsg.StatusNotifyCode = int.Parse(d["StatusNotifyCode"].ToString());
                                wxmsg.StatusNotifyUserName = d["StatusNotifyUserName"].ToString();
                                wxmsg.VoiceLength = Convert.ToInt64(d["VoiceLength"]);
                                wxmsg.PlayLength = Convert.ToInt64(d["PlayLength"]);
                                wxmsg.FileName = d["FileName"].ToDataString();
                                wxmsg.FileSize = d["FileSize"].ToDataString();
                                wxmsg.MediaId = d["MediaId"].ToDataString();
                                wxmsg.AppMsgType = AppMsgType;
                                wxmsg.Url = d["Url"].ToDataString();
                                wxmsg.SubMsgType = SubMsgType;

                                //好友请求
                                if (wxmsg.MsgType == 37 && d["RecommendInfo"] != null)
                                {
                                    // Friend request (type 37): the request details are copied the
                                    // same way as for type 42.
                                    var r = new RecommendMsg();
                                    r.UserName = d["RecommendInfo"]["UserName"].ToDataString();
                                    r.NickName = d["RecommendInfo"]["NickName"].ToDataString();
                                    r.QQNum = d["RecommendInfo"]["QQNum"].ToDataString().ToInt();
                                    r.Province = d["RecommendInfo"]["Province"].ToDataString();
                                    r.City = d["RecommendInfo"]["City"].ToDataString();
                                    r.Content = d["RecommendInfo"]["Content"].ToDataString();
                                    r.Signature = d["RecommendInfo"]["Signature"].ToDataString();
                                    r.Alias = d["RecommendInfo"]["Alias"].ToDataString();
                                    r.Scene = d["RecommendInfo"]["Scene"].ToDataString().ToInt();
                                    r.VerifyFlag = d["RecommendInfo"]["VerifyFlag"].ToDataString().ToInt();
                                    r.AttrStatus = d["RecommendInfo"]["AttrStatus"].ToDataString().ToInt();
                                    r.Sex = d["RecommendInfo"]["Sex"].ToDataString().ToInt();
                                    r.Ticket = d["RecommendInfo"]["Ticket"].ToDataString();
                                    r.OpCode = d["RecommendInfo"]["OpCode"].ToDataString().ToInt();

                                    wxmsg.Recommend = r;

                                    // Each requesting UserName is handled once per Recommends set.
                                    // The name is added before the accept attempt, so a repeated
                                    // request from it skips auto-accept even if the first attempt
                                    // failed.
                                    if (!Recommends.Contains(wxmsg.Recommend.UserName))
                                    {
                                        Recommends.Add(wxmsg.Recommend.UserName);

                                        if (Config.UserSetting.WeChatAutoAcceptFriend == 1)
                                        {
                                            try
                                            {
                                                // Runs only when WeChatAutoAcceptFriend is 1. It
                                                // uses the request's ticket; on success the message
                                                // is marked processed with an accepted note, and a
                                                // failure is only logged.
                                                var result = Service.HttpPost_verifyuser(wxmsg.Recommend.UserName, wxmsg.Recommend.Ticket);

                                                if (result)
                                                {
                                                    wxmsg.ExtraInfo = "已接受你的请求";
                                                    wxmsg.IsProcessed = true;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WXLog.Log.Error(WXLog.FormatLogMessage("try to accept  new friend on mobile error, error message:{0}", ex.ToString()));

                                            }
                                        }

                                    }

                                }
                                //状态通知
                                if (wxmsg.MsgType == 51)
                                {
                                    // Code 2 refreshes LastActiveTime for the named contact. A
                                    // contact already in the latest list sets tempAddChat
                                    // directly. A group contact found only in the all-contacts
                                    // store is added to the latest list, and the result of
                                    // AddToLatest goes into tempAddChat.
                                    if (wxmsg.StatusNotifyCode == 2 && !string.IsNullOrEmpty(wxmsg.StatusNotifyUserName))
                                    {
                                        var tempLatest = GetContactInLatest(wxmsg.StatusNotifyUserName);

                                        if (tempLatest == null)
                                        {
                                            tempLatest = GetContactInAll(wxmsg.StatusNotifyUserName);

                                            var userTempAll = tempLatest as WXUser;

                                            if (userTempAll != null)
                                            {
                                                userTempAll.LastActiveTime = DateTime.Now;
                                                if (IsGroupContact(userTempAll))
                                                {
                                                    tempAddChat = this.AddToLatest(userTempAll);
                                                }
                                            }

                                        }
                                        else
                                        {
                                            var userTempLatest = tempLatest as WXUser;

                                            if (userTempLatest != null)
                                            {
                                                userTempLatest.LastActiveTime = DateTime.Now;
                                                tempAddChat = true;
                                            }
                                        }
                                    }
                                    // Code 4 carries a comma-separated name list and is skipped
                                    // while RestoreChatList is set. RemoveEmptyEntries turns
                                    // "a,,b" into two names.
                                    if (!RestoreChatList && wxmsg.StatusNotifyCode == 4 && !string.IsNullOrEmpty(wxmsg.StatusNotifyUserName))
                                    {
                                        var names = wxmsg.StatusNotifyUserName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                        WXUser notifyUser = null;
                                        foreach (var name in names)
                                        {
                                            // NotifiedUsers lets each name through once for as
                                            // long as the set lives. This method only adds to it,
                                            // so a name seen before is skipped on later
                                            // notifications.
                                            if (!NotifiedUsers.Contains(name))
                                            {
                                                NotifiedUsers.Add(name);
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                            var tempNotify = GetContactInLatest(name);
                                            // Names already in the latest list need nothing here.
                                            // Known non-official group contacts are added to it.
                                            // Unknown temp-room names are queued for the batch
                                            // lookup that a later poll starts.
                                            if (tempNotify == null)
                                            {
                                                tempNotify = GetContactInAll(name);
                                                notifyUser = tempNotify as WXUser;
                                                if (notifyUser != null)
                                                {
                                                    if (IsGroupContact(notifyUser) && !IsOfficialContact(notifyUser))
                                                    {
                                                        tempAddChat = this.AddToLatest(notifyUser);
                                                    }
                                                }
                                                else
                                                {
                                                    if (WXUtil.IsTempRoomContact(name))
                                                    {
                                                        AddToBatchGetContacts(name);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    WXUser orig = null;
                                    var found = false;
                                    var tempFrom = 0;
                                    var fromId = string.Empty;

                                    // A message sent to oneself (from and to both equal me)
                                    // updates me with the second argument true and puts me in the
                                    // latest list.
                                    if (string.Compare(wxmsg.FromUserName, wxmsg.ToUserName) == 0 && string.Compare(wxmsg.FromUserName, me.UserName) == 0)
                                    {
                                        me.UpdateLastMsgInfo(wxmsg, true);
                                        AddToLatest(me);
                                        found = true;
                                    }
                                    else
                                    {
                                        // ToUserName equal to me marks the message as incoming,
                                        // with the sender as the partner. Otherwise the receiver
                                        // is the partner, and UpdateLastMsgInfo gets true as its
                                        // second argument.
                                        if (string.Compare(wxmsg.ToUserName, me.UserName) == 0)
                                        {
                                            tempFrom = 1;
                                            fromId = wxmsg.FromUserName;
                                        }
                                        else
                                        {
                                            tempFrom = 0;
                                            fromId = wxmsg.ToUserName;
                                        }

                                        // The partner is looked up in the latest list first, then
                                        // in the all-contacts store.
                                        orig = GetContactInLatest(fromId) as WXUser;

                                        var tempfindInStore = false;

                                        if (orig == null)
                                        {
                                            tempfindInStore = false;
                                            orig = GetContactInAll(fromId) as WXUser;
                                        }

                                        if (orig != null)
                                        {
                                            found = true;

                                            // The partner's last-message info is updated only when
                                            // InsertToLatest returns true for placing it at
                                            // position 0.
                                            if (tempfindInStore || (!tempfindInStore && this.InsertToLatest(0, orig)))
                                            {
                                                if (tempFrom == 1) orig.UpdateLastMsgInfo(wxmsg);
                                                else orig.UpdateLastMsgInfo(wxmsg, true);
                                            }
                                        }

                                    }

                                    // A partner found in neither list takes the recovery path. The
                                    // news-app account is matched against MainUser, and other
                                    // partners are rebuilt from the database.
                                    if (!found)//对非最新对话记录的内容进行处理，在查询不到的时候，检索数据库
                                    {
                                        if (string.Compare(wxmsg.FromUserName, WXConst.WX_MMCMD_NEWSAPP) == 0)
                                        {
                                            var c = MainUser();

                                            if (c != null)
                                            {
                                                // The news-app contact is recovered only for a
                                                // message from it to me. Whether or not it matches,
                                                // the message is still raised below.
                                                if (c.UserName == wxmsg.FromUserName && wxmsg.ToUserName == me.UserName)
                                                {
                                                    this.InsertToLatest(0, c);
                                                    this.AddToAll(c);
                                                    c.UpdateLastMsgInfo(wxmsg);
                                                    tempAddChat = true;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            if (WXUtil.IsTempRoomContact(fromId))
                                            {
                                                // With WeChatShieldGroupMsg at 1, group messages are
                                                // dropped before the database lookup. With
                                                // WeChatShieldBrandMsg at 1, official contacts are
                                                // dropped after it.
                                                if (WXUtil.IsGroupContact(fromId) && Config.UserSetting.WeChatShieldGroupMsg == 1)
                                                {
                                                    continue;
                                                }

                                                var c = GetFromDatabase(fromId);

                                                if (c == null)
                                                {
                                                    // A partner missing from the database drops the
                                                    // message without raising anything.
                                                    continue;
                                                }
                                                if (IsOfficialContact(c) && Config.UserSetting.WeChatShieldBrandMsg == 1)
                                                {
                                                    continue;
                                                }

                                                // The rebuilt contact goes to the head of the latest
                                                // list, and its last-message info follows the same
                                                // incoming/outgoing rule as above.
                                                this.InsertToLatest(0, c);

                                                if (tempFrom == 1) c.UpdateLastMsgInfo(wxmsg);
                                                else c.UpdateLastMsgInfo(wxmsg, true);

                                                UserItem i = null;
                                                // The room-aware lookup is tried first when RoomId
                                                // is positive. The lookup by name and keyword alone
                                                // is the fallback, or the only lookup when there is
                                                // no room id.
                                                if (c.RoomId > 0L)
                                                {
                                                    i = (UserItem)LoginService.Find(c.NickName, c.KeyWord, c.RoomId, uin);
                                                }
                                                if (i == null)
                                                {
                                                    i = (UserItem)LoginService.Find(c.NickName, c.KeyWord, uin);
                                                }

                                                if (i != null)
                                                {
                                                    // A match copies DisplayName, EncryChatroomId and
                                                    // Category from the stored item onto the contact.
                                                    c.MemoName = i.DisplayName;
                                                    c.KeyWord = i.EncryChatroomId;
                                                    c.Category = i.Category;
                                                }

                                                if (Detected != null)
                                                {
                                                    // Detected is raised after the contact has been
                                                    // enriched and placed in the latest list.
                                                    this.Detected(uin, c);
                                                }
                                            }
                                            else
                                            {
                                                // Partners that are not temp-room contacts and are
                                                // found nowhere are dropped without raising
                                                // anything.
                                                continue;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For a found partner, the shield settings are checked
                                        // after the latest list and its last-message info were
                                        // already updated above. A shielded message still changes
                                        // the list but is not raised.
                                        if (WXUtil.IsGroupContact(fromId) && Config.UserSetting.WeChatShieldGroupMsg == 1)
                                        {
                                            continue;
                                        }
                                        if (orig != null)
                                        {
                                            if (IsOfficialContact(orig) && Config.UserSetting.WeChatShieldBrandMsg == 1)
                                            {
                                                continue;
                                            }
                                        }
                                    }

                                    if (MessageReceived != null)
                                    {
                                        // Reached only by messages that passed every check above.
                                        // Each one is raised with the account's uin.
                                        this.MessageReceived(uin, wxmsg);
                                    }
                                }
                            }
                            if (tempAddChat && RefreshWeChatEvent != null)
                            {
                                // Runs once per response, after all its messages have been
                                // handled.
                                this.RefreshWeChatEvent(uin);//刷新界面
                            }
                        }
                        #endregion
                    }
                    // There are five seconds between polls. An early return or any exception skips
                    // this line. After a caught exception the next poll starts at once. A caught
                    // ThreadAbortException is rethrown by the runtime at the end of its catch
                    // block, so an aborted thread still stops.
                    Thread.Sleep(5000);//毫秒
                }
                catch (ThreadAbortException) { }
                catch (Exception ex)
                {
                    // Every other exception is logged with its full text, and the loop goes on to
                    // the next poll as long as isNewThread is still set.
                    WXLog.Log.Error(WXLog.FormatLogMessage("sync_check error ex:{0}", ex.ToString()));
                }
            }
        }

    }
}
