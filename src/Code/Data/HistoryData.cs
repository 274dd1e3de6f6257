/*
 * Parses space-separated history lines from a downloaded stream into session, page-track, message,
 * operator-status and edit records, and reads the stored history back for one visitor. Each Save
 * method reads every line of its stream, builds its items, hands the whole batch to its data class
 * and only then advances the matching line counter on the shared HistorySynMarkItem and stores
 * that marker. If anything throws, the exception is logged and the method returns false; the
 * marker is then not advanced, so the same lines are counted again on the next call.
 * GetHistoryRecord merges sessions from HSessionData and TmpData and attaches each session's
 * messages. Fields inside a line are URL-encoded, so a space inside a value never splits a field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using WCClient.Code.Common;
using WCClient.Code.Data.History;
using WCClient.Code.Models;

namespace WCClient.Code.Data
{
    /// <summary>
    /// Holds no fields; every member is static, so callers need no instance and calls share no
    /// state apart from the marker object passed in.
    /// </summary>
    public class HistoryData
    {
        /// <summary>
        /// Returns true only when all three lists and the updated marker were stored. When zip is
        /// true, the first mark.historyreadline lines are skipped as already read. Every other line
        /// counts toward the marker, even one too short to parse.
        /// </summary>
        public static bool SaveHistoryData(Stream ms, HistorySynMarkItem mark, bool zip = false)
        {
            bool ret = false;
            try
            {
                // Counts every line after the skipped ones; it is added to mark.historyreadline
                // once all the lists are stored.
                int readCount = 0;
                int skipCount = mark.historyreadline;
                List<HSessionItem> sessions = new List<HSessionItem>();
                List<HTrackItem> tracks = new List<HTrackItem>();
                List<TmpMessageItem> messages = new List<TmpMessageItem>();
                // Disposing the StreamReader also closes ms, so the caller cannot reuse the stream
                // after this returns.
                using (StreamReader streamReader = new StreamReader(ms, Encoding.UTF8))
                {
                    string line;
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        // Skipping applies only in zip mode; with zip false every line of the
                        // stream is parsed and counted, whatever historyreadline holds.
                        if (zip && skipCount > 0)
                        {
                            skipCount--;
                            continue;
                        }
                        readCount++;
                        string[] fields = line.Split(' ');
                        // Fields 0 to 51 are required. Shorter lines are counted in readCount but
                        // produce no session, tracks or messages.
                        if (fields.Length < 52)
                        {
                            continue;
                        }

                        HSessionItem session = new HSessionItem();
                        long sessionId = CheckData.Check_Long(fields[0]);
                        session.sessionid = sessionId;
                        string visitorId = HttpUtility.UrlDecode(fields[1]);
                        session.visitorid = visitorId;
                        session.visitorname = HttpUtility.UrlDecode(fields[2]);
                        DateTime sessionStartTime = CheckData.TicksToDateTime(fields[3]);
                        session.sessionstarttime = sessionStartTime;
                        int accessWay = CheckData.Check_Int(fields[4]);
                        session.accessway = accessWay;
                        DateTime leaveTime = CheckData.TicksToDateTime(fields[5]);
                        session.leavetime = leaveTime;
                        session.firstvisittime = CheckData.TicksToDateTime(fields[6]);
                        session.lastvisittime = CheckData.TicksToDateTime(fields[7]);

                        // Chat page, landing page and referrer are decoded early because the track
                        // loop, visitway and the domain fields below all reuse them.
                        string chatPage = HttpUtility.UrlDecode(fields[28]);
                        string pageUrl = HttpUtility.UrlDecode(fields[25]);
                        string pageRefer = HttpUtility.UrlDecode(fields[27]);
                        string referDomain = string.Empty;
                        string searchEngine = string.Empty;
                        string searchKey = string.Empty;
                        // A search key is looked for only when the referrer's domain maps to a
                        // known search engine. With no referrer, all three values stay empty, so
                        // visitway becomes 0 below.
                        if (!string.IsNullOrEmpty(pageRefer))
                        {
                            referDomain = CheckData.GetUrlDomain(pageRefer);
                            searchEngine = CheckData.GetSearchEngine(referDomain);
                            if (!string.IsNullOrEmpty(searchEngine))
                            {
                                searchKey = CheckData.GetSearchKey(pageRefer);
                                // A key equal to the looked-up text GetText(88428) is stored as
                                // empty, the same as when no key is found.
                                if (!string.IsNullOrEmpty(searchKey) && string.Compare(searchKey, GetText(88428)) == 0)
                                {
                                    searchKey = string.Empty;
                                }
                            }
                        }

                        session.visittimes = CheckData.Check_Int(fields[8]);
                        session.visitpages = CheckData.Check_Int(fields[9]);
                        session.os = HttpUtility.UrlDecode(fields[10]);
                        session.resolution = HttpUtility.UrlDecode(fields[11]);
                        session.screenbitdepth = HttpUtility.UrlDecode(fields[12]);
                        session.timezone = HttpUtility.UrlDecode(fields[13]);
                        session.lng = HttpUtility.UrlDecode(fields[14]);
                        session.browser = HttpUtility.UrlDecode(fields[15]);
                        session.useragent = HttpUtility.UrlDecode(fields[16]);
                        session.ip = HttpUtility.UrlDecode(fields[17]);
                        session.iplocation = HttpUtility.UrlDecode(fields[18]);
                        session.ipexplain = HttpUtility.UrlDecode(fields[19]);
                        session.invitetimes = CheckData.Check_Int(fields[20]);
                        session.refusetimes = CheckData.Check_Int(fields[21]);
                        session.initiator = CheckData.Check_Long(fields[22]);
                        session.receiver = CheckData.Check_Long(fields[23]);
                        session.sitename = HttpUtility.UrlDecode(fields[24]);
                        session.pageurl = pageUrl;
                        session.pagetitle = HttpUtility.UrlDecode(fields[26]);
                        session.pagerefer = pageRefer;
                        session.searchkey = searchKey;
                        session.chatpage = chatPage;
                        session.chatpagetitle = HttpUtility.UrlDecode(fields[29]);
                        // The operator lists are trimmed of leading and trailing '|' before the
                        // first name is taken, so "|a|b|" yields the list "a|b" and first operator
                        // "a".
                        session.inviteoperators = WCClient.Code.Common.StringHelper.Trim(HttpUtility.UrlDecode(fields[30]), '|');
                        session.firstinviteoperator = WCClient.Code.Common.StringHelper.GetSplitFirstString(session.inviteoperators, '|');
                        session.chatoperators = WCClient.Code.Common.StringHelper.Trim(HttpUtility.UrlDecode(fields[31]), '|');
                        session.firstchatoperator = WCClient.Code.Common.StringHelper.GetSplitFirstString(session.chatoperators, '|');
                        session.chatbegintype = CheckData.Check_Int(fields[32]);
                        session.chatendtype = CheckData.Check_Int(fields[33]);
                        session.memberid = HttpUtility.UrlDecode(fields[34]);
                        session.membername = HttpUtility.UrlDecode(fields[35]);
                        session.memberinfo = HttpUtility.UrlDecode(fields[36]);
                        session.other = HttpUtility.UrlDecode(fields[37]);
                        session.geographic = HttpUtility.UrlDecode(fields[38]);

                        // Fields 42 and 43 give the two message counts; field 44 gives the raw
                        // session type, which they can upgrade.
                        int visitorCount = CheckData.Check_Int(fields[42]);
                        int operatorCount = CheckData.Check_Int(fields[43]);
                        session.vcount = visitorCount;
                        session.ocount = operatorCount;
                        int sessionType = CheckData.Check_Int(fields[44]);
                        // Only type 2 is upgraded. It is checked against the Best thresholds first
                        // and then the Good ones, and any other type is kept as sent. For example,
                        // with Best thresholds of 5/5 and Good of 2/2, counts of 3 and 4 give type
                        // 3, and counts of 6 and 5 give type 4.
                        if (sessionType == 2)
                        {
                            if (visitorCount >= Config.ChatTypeBest_V && operatorCount >= Config.ChatTypeBest_O)
                            {
                                sessionType = 4;
                            }
                            else if (visitorCount >= Config.ChatTypeGood_V && operatorCount >= Config.ChatTypeGood_O)
                            {
                                sessionType = 3;
                            }
                        }
                        session.sessiontype = sessionType;

                        // Field 39 holds comma-separated track rows, each made of space-separated
                        // subfields. Rows with fewer than five subfields are dropped.
                        string trackData = HttpUtility.UrlDecode(fields[39]);
                        if (!string.IsNullOrEmpty(trackData))
                        {
                            string[] trackRows = trackData.Split(',');
                            foreach (string trackRow in trackRows)
                            {
                                string[] trackFields = trackRow.Split(' ');
                                if (trackFields.Length < 5)
                                {
                                    continue;
                                }
                                HTrackItem track = new HTrackItem();
                                track.createtime = new DateTime(CheckData.Check_Long(trackFields[0]));
                                track.pagerefer = HttpUtility.UrlDecode(trackFields[1]);
                                track.pagetitle = HttpUtility.UrlDecode(trackFields[2]);
                                track.pageurl = HttpUtility.UrlDecode(trackFields[3]);
                                track.trackid = trackFields[4];
                                // Access way, IP and IP location come from the session line, so
                                // every track of one session carries the same values.
                                track.accessway = CheckData.Check_Int(fields[4]);
                                track.ip = HttpUtility.UrlDecode(fields[17]);
                                track.iplocation = HttpUtility.UrlDecode(fields[18]);
                                // Track visitway is worked out from the session's referrer and
                                // search engine, not from the track's own referrer, so it matches
                                // session.visitway.
                                track.visitway = string.IsNullOrEmpty(pageRefer) ? 0 : (string.IsNullOrEmpty(searchEngine) ? 2 : 1);
                                track.searchkey = string.Empty;
                                track.searchengine = string.Empty;
                                // A per-track search engine and key are worked out only for access
                                // ways 0 and 1; for any other access way both stay empty.
                                if (session.accessway == 0 || session.accessway == 1)
                                {
                                    if (!string.IsNullOrEmpty(track.pagerefer))
                                    {
                                        track.searchengine = CheckData.GetSearchEngine(CheckData.GetUrlDomain(track.pagerefer));
                                        if (!string.IsNullOrEmpty(track.searchengine))
                                        {
                                            track.searchkey = CheckData.GetSearchKey(track.pagerefer);
                                            if (!string.IsNullOrEmpty(track.searchkey) && string.Compare(track.searchkey, GetText(88428)) == 0)
                                            {
                                                track.searchkey = string.Empty;
                                            }
                                        }
                                    }
                                }
                                // Each track carries the session id, visitor id and the possibly
                                // upgraded session type, so it can be joined to its session later.
                                track.sessionid = sessionId;
                                track.visitorid = visitorId;
                                track.sessiontype = sessionType;
                                tracks.Add(track);
                            }
                        }
                        // Tracks are saved as separate rows through HTrackData, so the session's
                        // own track text is left empty.
                        session.trackcontent = string.Empty;
                        session.currentvisitpages = CheckData.Check_Int(fields[40]);

                        string chatMessages = string.Empty;
                        string scoreMessages = string.Empty;
                        string scoreRemark = string.Empty;
                        string explainMessages = string.Empty;
                        string messageData = HttpUtility.UrlDecode(fields[41]);
                        int chatSpan = 0;
                        // The value -1 means no type 2 message was seen, which keeps "no reply"
                        // apart from a reply within the same second.
                        int accessTime = -1;
                        int responseTime = -1;
                        DateTime chatStartTime = DateTime.MinValue;
                        DateTime chatEndTime = DateTime.MinValue;
                        DateTime firstVisitorMessageTime = DateTime.MinValue;
                        DateTime lastVisitorMessageTime = DateTime.MinValue;
                        List<int> replyTimes = new List<int>();
                        int scoredCount = 0;
                        int operatorScoredCount = 0;
                        // Field 41 holds comma-separated message rows. Each needs at least ten
                        // space-separated subfields; shorter rows are skipped and do not count as
                        // the first message.
                        if (!string.IsNullOrEmpty(messageData))
                        {
                            int messageIndex = 0;
                            string[] messageRows = messageData.Split(',');
                            foreach (string messageRow in messageRows)
                            {
                                string[] messageFields = messageRow.Split(' ');
                                if (messageFields.Length < 10)
                                {
                                    continue;
                                }
                                DateTime createTime = CheckData.TicksToDateTime(messageFields[0]);
                                // The first valid row sets both ends of the span. Later rows only
                                // widen it, so out-of-order timestamps still give the true
                                // earliest and latest times.
                                if (messageIndex == 0)
                                {
                                    chatStartTime = chatEndTime = createTime;
                                }
                                else
                                {
                                    if (createTime < chatStartTime)
                                    {
                                        chatStartTime = createTime;
                                    }
                                    if (createTime > chatEndTime)
                                    {
                                        chatEndTime = createTime;
                                    }
                                }
                                messageIndex++;

                                int messageType = CheckData.Check_Int(messageFields[2]);
                                int contentType = CheckData.Check_Int(messageFields[3]);
                                string content = HttpUtility.UrlDecode(messageFields[1]);
                                // For type 4 the latest occurrence wins: its content and subfield
                                // 8 overwrite any earlier score text, while scoredCount counts
                                // them all.
                                if (messageType == 4)
                                {
                                    scoreRemark = HttpUtility.UrlDecode(messageFields[8]);
                                    scoreMessages = content;
                                    scoredCount++;
                                }
                                if (messageType == 23)
                                {
                                    operatorScoredCount++;
                                }
                                // Only the first type 1 time is kept for responseTime, while
                                // lastVisitorMessageTime moves forward with every type 1 message.
                                if (messageType == 1)
                                {
                                    if (firstVisitorMessageTime == DateTime.MinValue)
                                    {
                                        firstVisitorMessageTime = createTime;
                                    }
                                    lastVisitorMessageTime = createTime;
                                }
                                if (messageType == 2)
                                {
                                    // accessTime is measured from the earliest time seen so far,
                                    // not the overall earliest. Example: start 10:00:00, a type 1
                                    // message at 10:00:05 and a type 2 message at 10:00:12.3 give
                                    // accessTime ceil(12.3)=13 and responseTime ceil(7.3)=8.
                                    if (accessTime == -1)
                                    {
                                        accessTime = (int)Math.Ceiling((createTime - chatStartTime).TotalSeconds);
                                    }
                                    if (responseTime == -1 && firstVisitorMessageTime != DateTime.MinValue)
                                    {
                                        responseTime = (int)Math.Ceiling((createTime - firstVisitorMessageTime).TotalSeconds);
                                    }
                                    // A reply gap is recorded only for the first type 2 message
                                    // after a type 1. Resetting to MinValue keeps the next type 2
                                    // messages from adding gaps until another type 1 arrives. In
                                    // the example above, the gap recorded is 8.
                                    if (lastVisitorMessageTime != DateTime.MinValue)
                                    {
                                        replyTimes.Add((int)Math.Ceiling((createTime - lastVisitorMessageTime).TotalSeconds));
                                        lastVisitorMessageTime = DateTime.MinValue;
                                    }
                                }

                                TmpMessageItem message = new TmpMessageItem();
                                message.sessionid = sessionId;
                                message.content = content;
                                message.msgtype = messageType;
                                message.contenttype = contentType;
                                message.createtime = createTime;
                                message.sender = HttpUtility.UrlDecode(messageFields[4]);
                                message.sendername = HttpUtility.UrlDecode(messageFields[5]);
                                message.receiver = HttpUtility.UrlDecode(messageFields[6]);
                                message.receivername = HttpUtility.UrlDecode(messageFields[7]);
                                message.other = HttpUtility.UrlDecode(messageFields[8]);
                                message.msgid = messageFields[9];
                                // Subfields 10 to 12 are optional trailing values; when they are
                                // absent, empty text or 0 is stored.
                                message.appdata = messageFields.Length > 10 ? HttpUtility.UrlDecode(messageFields[10]) : string.Empty;
                                message.interrupt = messageFields.Length > 11 ? CheckData.Check_Int(messageFields[11]) : 0;
                                message.clientdata = messageFields.Length > 12 ? HttpUtility.UrlDecode(messageFields[12]) : string.Empty;
                                message.visitorid = visitorId;
                                messages.Add(message);

                                // Only content types 0 and 13 with message types 1, 2, 6, 11 or 31
                                // go into the plain-text transcript. Each piece is followed by the
                                // GetText(1028) separator.
                                if ((contentType == 0 || contentType == 13) && (messageType == 1 || messageType == 2 || messageType == 6 || messageType == 11 || messageType == 31))
                                {
                                    chatMessages = chatMessages + CheckData.HtmlToText(content) + GetText(1028);
                                }
                            }
                        }
                        // Both ends are set together by the first valid message row, so a session
                        // without messages keeps span 0. Example: 10:00:00 to 10:03:20.5 gives
                        // ceil(200.5)=201 seconds.
                        if (chatStartTime != DateTime.MinValue && chatEndTime != DateTime.MinValue)
                        {
                            chatSpan = (int)Math.Ceiling((chatEndTime - chatStartTime).TotalSeconds);
                        }
                        session.chatmsgs = chatMessages;
                        session.scoremsgs = scoreMessages;
                        session.scoreremark = scoreRemark;
                        session.explainmsgs = explainMessages;
                        session.chaspan = chatSpan;
                        session.scored = scoredCount;
                        session.oscored = operatorScoredCount;
                        session.chatendtime = chatEndTime;
                        session.accesstime = accessTime;
                        session.responsetime = responseTime;
                        // The mean is truncated toward zero. Gaps of 8 and 5 give 6.5, which is
                        // stored as 6; with no gaps recorded, 0 is stored.
                        session.avgtime = replyTimes.Count == 0 ? 0 : (int)replyTimes.Average();

                        session.evaluateid = CheckData.Check_Int(fields[45]);
                        session.evaluateremark = HttpUtility.UrlDecode(fields[46]);
                        session.tags = HttpUtility.UrlDecode(fields[47]);
                        session.lastgroupid = CheckData.Check_Long(fields[48]);
                        session.chatstarttime = CheckData.TicksToDateTime(fields[49]);
                        session.customid = HttpUtility.UrlDecode(fields[50]);
                        session.lastoperator = HttpUtility.UrlDecode(fields[51]);
                        // Field 52 is optional because only 52 fields (0 to 51) are required
                        // above.
                        session.robotchated = fields.Length > 52 ? CheckData.Check_Int(fields[52]) : 0;
                        session.isdelete = 0;

                        int staySpan = 0;
                        // The stay span is filled only when the leave time is set and falls after
                        // the start. Otherwise it stays 0 rather than going negative.
                        if (sessionStartTime < leaveTime && leaveTime > DateTime.MinValue)
                        {
                            staySpan = (int)Math.Ceiling((leaveTime - sessionStartTime).TotalSeconds);
                        }
                        session.stayspan = staySpan;
                        // visitway: 0 when there is no referrer, 1 when the referrer's domain maps
                        // to a search engine, and 2 for any other referrer. The refertype mapping
                        // at the end depends on this value.
                        session.visitway = string.IsNullOrEmpty(pageRefer) ? 0 : (string.IsNullOrEmpty(searchEngine) ? 2 : 1);
                        session.pageurldomain = CheckData.GetUrlDomain(pageUrl);
                        // When a search engine was matched, its name is stored in place of the
                        // referrer's domain.
                        session.pagereferdomain = !string.IsNullOrEmpty(searchEngine) ? searchEngine : referDomain;
                        session.chatpagedomain = CheckData.GetUrlDomain(chatPage);

                        // Each optional block checks that the line is longer than its highest
                        // index, so "> 56" means index 56 exists. Blocks are separate, so a line
                        // can fill the app fields but not the profile fields.
                        if (fields.Length > 56)
                        {
                            session.appid = fields[53];
                            session.apptype = CheckData.Check_Int(fields[54]);
                            session.appname = HttpUtility.UrlDecode(fields[55]);
                            session.openid = fields[56];
                        }
                        else
                        {
                            session.appid = null;
                            session.apptype = 0;
                            session.appname = null;
                            session.openid = null;
                        }

                        if (fields.Length > 62)
                        {
                            session.sex = CheckData.Check_Int(fields[57]);
                            session.country = HttpUtility.UrlDecode(fields[58]);
                            session.province = HttpUtility.UrlDecode(fields[59]);
                            session.city = HttpUtility.UrlDecode(fields[60]);
                            session.avatar = HttpUtility.UrlDecode(fields[61]);
                            session.nickname = HttpUtility.UrlDecode(fields[62]);
                        }
                        else
                        {
                            session.sex = 0;
                            session.country = null;
                            session.province = null;
                            session.city = null;
                            session.avatar = null;
                            session.nickname = null;
                        }

                        // The app kind is read only for access ways 3, 4, 6 and 7, and only when
                        // field 63 is present; otherwise it is 0.
                        if ((accessWay == 3 || accessWay == 4 || accessWay == 6 || accessWay == 7) && fields.Length > 63)
                        {
                            session.appkind = CheckData.Check_Int(fields[63]);
                        }
                        else
                        {
                            session.appkind = 0;
                        }

                        // When fields 64 and 65 are missing, the first chat operator and group ids
                        // come from the operator cache instead. If no operators are listed or
                        // nothing is cached, both ids keep the item's initial values.
                        if (fields.Length > 65)
                        {
                            session.firstchatoid = CheckData.Check_Int(fields[64]);
                            session.firstchatgid = CheckData.Check_Int(fields[65]);
                        }
                        else if (!string.IsNullOrEmpty(session.chatoperators))
                        {
                            // The configured robot name is removed from the operator list before
                            // the first name is taken, and the robot id is included in the cache
                            // key built around that name.
                            string operatorName = WCClient.Code.Common.StringHelper.GetSplitFirstString(session.chatoperators.Replace(Config.RobotName, ""), '|');
                            OperatorItem operatorItem = OperatorCacheManager.GetCacheModel<OperatorItem>(GetText(224212) + operatorName + GetText(224244) + Config.RobotID + GetText(584), "");
                            if (operatorItem != null)
                            {
                                session.firstchatoid = CheckData.Check_Int(operatorItem.operatorid);
                                session.firstchatgid = CheckData.Check_Int(operatorItem.groupid);
                            }
                        }

                        // The operator id lists are set only when both fields 66 and 67 exist;
                        // otherwise the item keeps its initial values.
                        if (fields.Length > 67)
                        {
                            session.chatoperatorids = WCClient.Code.Common.StringHelper.Trim(HttpUtility.UrlDecode(fields[66]), '|');
                            session.inviteoperatorids = WCClient.Code.Common.StringHelper.Trim(HttpUtility.UrlDecode(fields[67]), '|');
                        }

                        if (fields.Length > 72)
                        {
                            session.scene = CheckData.Check_Int(fields[68]);
                            session.ipv6 = HttpUtility.UrlDecode(fields[69]);
                            session.winfoid = HttpUtility.UrlDecode(fields[70]);
                            session.awake = CheckData.Check_Int(fields[71]);
                            session.xst = HttpUtility.UrlDecode(fields[72]);
                        }

                        // refertype is 1 when there is no referrer and 2 for an ordinary referrer.
                        // For search referrers it is 3 to 14 by engine, where the first engine
                        // gives 4 with a search key and 3 without, and 0 when the engine matches
                        // none of the listed texts.
                        if (session.visitway == 1)
                        {
                            if (searchEngine == GetText(224284))
                            {
                                session.refertype = !string.IsNullOrEmpty(searchKey) ? 4 : 3;
                            }
                            else if (searchEngine == GetText(224298))
                            {
                                session.refertype = 5;
                            }
                            else if (searchEngine == GetText(224306))
                            {
                                session.refertype = 6;
                            }
                            else if (searchEngine == GetText(224410))
                            {
                                session.refertype = 7;
                            }
                            else if (searchEngine == GetText(224320))
                            {
                                session.refertype = 8;
                            }
                            else if (searchEngine == GetText(224332))
                            {
                                session.refertype = 9;
                            }
                            else if (searchEngine == GetText(224348))
                            {
                                session.refertype = 10;
                            }
                            else if (searchEngine == GetText(224390))
                            {
                                session.refertype = 11;
                            }
                            else if (searchEngine == GetText(224360))
                            {
                                session.refertype = 12;
                            }
                            else if (searchEngine == GetText(224376))
                            {
                                session.refertype = 13;
                            }
                            else if (searchEngine == GetText(224402))
                            {
                                session.refertype = 14;
                            }
                            else
                            {
                                session.refertype = 0;
                            }
                        }
                        else if (session.visitway == 0)
                        {
                            session.refertype = 1;
                        }
                        else if (session.visitway == 2)
                        {
                            session.refertype = 2;
                        }
                        sessions.Add(session);
                    }
                }
                // Tracks, then messages, then sessions are stored, and the marker only after all
                // three. A failure in a later call leaves the earlier lists stored, and the marker
                // does not advance.
                new HTrackData().AddHTrackList(tracks);
                new HMessageData().AddHMessageList(messages);
                new HSessionData().AddHSessionList(sessions);
                // Adding to the existing count lets a later zip-mode call skip every line counted
                // so far. If storing the marker throws, the in-memory mark still holds the new
                // count.
                mark.historyreadline = mark.historyreadline + readCount;
                new HSynMarkData().UpdateSessionSynMarkItem(mark);
                ret = true;
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetText(224426) + ex.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Each line is turned into a pair of row key and new column values, and all pairs are
        /// applied in one UpdateColumns call. The line kind is chosen by comparing field 0 with
        /// looked-up texts. Lines of any other kind, or lines with too few fields, are counted but
        /// ignored.
        /// </summary>
        public static bool SaveEditLogData(Stream ms, HistorySynMarkItem mark)
        {
            bool ret = false;
            try
            {
                int readCount = 0;
                // Keys are dictionaries, which compare by reference, so two lines naming the same
                // row become two separate entries and never raise a duplicate-key error.
                Dictionary<Dictionary<string, object>, Dictionary<string, object>> dictionary = new Dictionary<Dictionary<string, object>, Dictionary<string, object>>();
                using (StreamReader streamReader = new StreamReader(ms, Encoding.UTF8))
                {
                    string line;
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        // Every line counts toward editlogreadline, including lines that are
                        // skipped. Unlike SaveHistoryData, nothing is skipped at the start here.
                        readCount++;
                        string[] fields = line.Split(' ');
                        if (fields.Length < 2)
                        {
                            continue;
                        }
                        // string.Compare without options is case-sensitive and culture-aware; a
                        // result of 0 means field 0 equals the looked-up text.
                        if (string.Compare(fields[0], GetText(224486)) == 0)
                        {
                            // This kind keys the row by the numeric value in field 1 and sets a
                            // single column to 1.
                            Dictionary<string, object> key = new Dictionary<string, object>();
                            key[GetText(8668)] = CheckData.Check_Long(fields[1]);
                            Dictionary<string, object> columns = new Dictionary<string, object>();
                            columns[GetText(217620)] = 1;
                            dictionary.Add(key, columns);
                        }
                        else if (string.Compare(fields[0], GetText(224510)) == 0)
                        {
                            // At least four fields are required, although only fields 1 and 2 are
                            // read.
                            if (fields.Length < 4)
                            {
                                continue;
                            }
                            Dictionary<string, object> key2 = new Dictionary<string, object>();
                            key2[GetText(8602)] = HttpUtility.UrlDecode(fields[1]);
                            Dictionary<string, object> columns2 = new Dictionary<string, object>();
                            columns2[GetText(24700)] = HttpUtility.UrlDecode(fields[2]);
                            dictionary.Add(key2, columns2);
                        }
                        else if (string.Compare(fields[0], GetText(68514)) == 0)
                        {
                            // At least six fields are required. The row key comes from field 3,
                            // and fields 4 and 5 give an integer column and a decoded text column.
                            if (fields.Length < 6)
                            {
                                continue;
                            }
                            Dictionary<string, object> key3 = new Dictionary<string, object>();
                            key3[GetText(8668)] = CheckData.Check_Long(fields[3]);
                            Dictionary<string, object> columns3 = new Dictionary<string, object>();
                            columns3[GetText(14500)] = CheckData.Check_Int(fields[4]);
                            columns3[GetText(14554)] = HttpUtility.UrlDecode(fields[5]);
                            dictionary.Add(key3, columns3);
                        }
                    }
                }
                // Edits are applied before the marker moves, so a failed update leaves
                // editlogreadline unchanged.
                new HSessionData().UpdateColumns(dictionary);
                mark.editlogreadline = mark.editlogreadline + readCount;
                new HSynMarkData().UpdateEditLogSynMarkItem(mark);
                ret = true;
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetText(224544) + ex.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Each line with at least ten fields becomes one status item, and the whole list is saved
        /// in one call. Shorter lines are still counted in operatorlogreadline.
        /// </summary>
        public static bool SaveOperatorLogData(Stream ms, HistorySynMarkItem mark)
        {
            bool ret = false;
            try
            {
                int readCount = 0;
                List<HOperatorStatusItem> list = new List<HOperatorStatusItem>();
                using (StreamReader streamReader = new StreamReader(ms, Encoding.UTF8))
                {
                    string line;
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        readCount++;
                        string[] fields = line.Split(' ');
                        if (fields.Length < 10)
                        {
                            continue;
                        }
                        HOperatorStatusItem hOperatorStatusItem = new HOperatorStatusItem();
                        hOperatorStatusItem.operatorname = HttpUtility.UrlDecode(fields[0]);
                        hOperatorStatusItem.ip = HttpUtility.UrlDecode(fields[1]);
                        hOperatorStatusItem.iplocation = HttpUtility.UrlDecode(fields[2]);
                        // Field 3 goes through TicksToDateTime, like the session times in
                        // SaveHistoryData.
                        hOperatorStatusItem.acttime = CheckData.TicksToDateTime(fields[3]);
                        hOperatorStatusItem.status = CheckData.Check_Int(fields[4]);
                        hOperatorStatusItem.device = CheckData.Check_Int(fields[5]);
                        hOperatorStatusItem.trigger = CheckData.Check_Int(fields[6]);
                        hOperatorStatusItem.mac = HttpUtility.UrlDecode(fields[7]);
                        hOperatorStatusItem.wxnickname = HttpUtility.UrlDecode(fields[8]);
                        hOperatorStatusItem.qqnickname = HttpUtility.UrlDecode(fields[9]);
                        list.Add(hOperatorStatusItem);
                    }
                }
                new HOperatorLogData().SaveOperatorLogData(list);
                mark.operatorlogreadline = mark.operatorlogreadline + readCount;
                new HSynMarkData().UpdateOperatorLogSynMarkItem(mark);
                ret = true;
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetText(224604) + ex.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Each line with at least ten fields becomes a message tied to the session id in field 0,
        /// and the list is saved in one AddHMessageListByReply call. Every line, valid or not,
        /// advances replylogreadline.
        /// </summary>
        public static bool SaveReplyLogData(Stream ms, HistorySynMarkItem mark)
        {
            bool ret = false;
            try
            {
                int readCount = 0;
                long sessionId = 0L;
                List<TmpMessageItem> list = new List<TmpMessageItem>();
                using (StreamReader streamReader = new StreamReader(ms, Encoding.UTF8))
                {
                    string line;
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        readCount++;
                        string[] strArr = line.Split(' ');
                        if (strArr.Length < 10)
                        {
                            continue;
                        }
                        // sessionId is declared outside the loop but set fresh from field 0 for
                        // each line, so each message carries its own line's session.
                        sessionId = CheckData.Check_Long(strArr[0]);
                        TmpMessageItem hMessageItem = new TmpMessageItem();
                        hMessageItem.msgid = strArr[8];
                        hMessageItem.content = HttpUtility.UrlDecode(strArr[4]);
                        hMessageItem.msgtype = CheckData.Check_Int(strArr[5]);
                        hMessageItem.contenttype = CheckData.Check_Int(strArr[6]);
                        // The time here is built straight from the tick count with new DateTime,
                        // not through TicksToDateTime.
                        hMessageItem.createtime = new DateTime(CheckData.Check_Long(strArr[7]));
                        hMessageItem.sessionid = sessionId;
                        hMessageItem.other = HttpUtility.UrlDecode(strArr[9]);
                        // Sender and receiver are stored as read, while the sender name and
                        // content are URL-decoded.
                        hMessageItem.sender = strArr[1];
                        hMessageItem.sendername = HttpUtility.UrlDecode(strArr[2]);
                        hMessageItem.receiver = strArr[3];
                        // The log type defaults to 1 and is replaced only when field 10 exists.
                        // visitorid is set only when field 11 exists.
                        hMessageItem.logtype = 1;
                        if (strArr.Length > 10)
                        {
                            hMessageItem.logtype = CheckData.Check_Int(strArr[10]);
                        }
                        if (strArr.Length > 11)
                        {
                            hMessageItem.visitorid = strArr[11];
                        }
                        list.Add(hMessageItem);
                    }
                }
                new HMessageData().AddHMessageListByReply(list);
                mark.replylogreadline = mark.replylogreadline + readCount;
                new HSynMarkData().UpdateReplyLogSynMarkItem(mark);
                ret = true;
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetText(224672) + ex.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Returns a map from session to its messages, with sessions ordered by start time and
        /// sessions without messages left out. When the permission check fails, both sources are
        /// filtered by the current operator's name. On an exception, the map built so far is
        /// returned.
        /// </summary>
        public static Dictionary<HSessionItem, List<TmpMessageItem>> GetHistoryRecord(string visitorid, long initiator = 0L, long receiver = 0L)
        {
            Dictionary<HSessionItem, List<TmpMessageItem>> map = new Dictionary<HSessionItem, List<TmpMessageItem>>();
            try
            {
                string filter = string.Empty;
                // Without permission k4, a filter is built around Config.OperatorName and passed
                // to both session queries.
                if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k4))
                {
                    filter = filter + s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(14222) + Config.OperatorName + s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(220228);
                }
                List<HSessionItem> list = new HSessionData().GetHistorySessions(visitorid, filter, initiator, receiver);
                List<HSessionItem> historySessions = new TmpData().GetHistorySessions(visitorid, filter, initiator, receiver);
                if (historySessions != null)
                {
                    // TmpData sessions are added only when no session with the same id is already
                    // in the list, so on a duplicate the HSessionData copy wins.
                    using (List<HSessionItem>.Enumerator enumerator = historySessions.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            HSessionItem tmpSession = enumerator.Current;
                            if (list.Find((HSessionItem s) => s.sessionid == tmpSession.sessionid) == null)
                            {
                                list.Add(tmpSession);
                            }
                        }
                    }
                }
                // OrderBy is stable, so sessions with equal start times keep their merged order:
                // HSessionData entries first, then the added TmpData ones.
                list = list.OrderBy((HSessionItem e) => e.sessionstarttime).ToList();
                foreach (HSessionItem item in list)
                {
                    List<TmpMessageItem> messages = null;
                    // datasource 0 reads messages through HMessageData; any other value reads them
                    // through TmpData.
                    if (item.datasource == 0)
                    {
                        messages = new HMessageData().GetMessageBySessionId(item.sessionid.ToString());
                    }
                    else
                    {
                        messages = new TmpData().GetMessageBySessionId(item.sessionid.ToString());
                    }
                    // A session whose source returns null or no messages is left out of the
                    // result.
                    if (messages == null || messages.Count == 0)
                    {
                        continue;
                    }
                    map.Add(item, messages);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(224734) + ex.ToString());
            }
            return map;
        }

        /// <summary>
        /// Looks up a text by numeric id through
        /// s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs; every GetText call in this class
        /// goes through it.
        /// </summary>
        private static string GetText(int id)
        {
            return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
        }
    }
}
