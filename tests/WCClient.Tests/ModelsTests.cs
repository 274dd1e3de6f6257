using System;
using System.Collections.Generic;
using System.Data;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using Xunit;

namespace WCClient.Tests
{
    public class ModelsTests
    {
        // 缓存表的列取自模型属性（列名不分大小写），缓存的存取靠 ModelToRow / RowToModel
        public static TheoryData<Type> CacheModels => new TheoryData<Type>
        {
            typeof(SessionItem), typeof(TransferItem), typeof(DummyCloudTaskItem), typeof(CustomItem),
            typeof(DictionaryItem), typeof(RoleItem), typeof(OperatorItem), typeof(TmpTrackItem),
            typeof(MessageItem), typeof(HSessionItem), typeof(ReplyItem), typeof(ReplyTypeItem)
        };

        [Theory]
        [MemberData(nameof(CacheModels))]
        public void CacheModelsFitADataRow(Type model)
        {
            var method = typeof(ModelsTests).GetMethod(nameof(RoundTrip), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).MakeGenericMethod(model);
            method.Invoke(null, null);
        }

        private static void RoundTrip<T>() where T : new()
        {
            T item = new T();
            DataRow row = item.ModelToRow<T>();
            Assert.NotNull(row);
            T back = row.RowToModel<T>();
            Assert.NotNull(back);
        }

        [Fact]
        public void SessionSurvivesTheCacheRow()
        {
            SessionItem s = new SessionItem { sessionid = 77L, visitorid = "v1", accessway = 3, status = "CHATTING", istop = 1234L, nickname = "nick" };
            DataRow row = s.ModelToRow<SessionItem>();
            SessionItem back = new DataRow[] { row }.RowsToModel<SessionItem>();
            Assert.Equal(77L, back.sessionid);
            Assert.Equal("v1", back.visitorid);
            Assert.Equal(3, back.accessway);
            Assert.Equal("CHATTING", back.status);
            Assert.Equal(1234L, back.istop);
            Assert.Equal("nick", back.nickname);
        }

        [Fact]
        public void SynchPageDataIsEmptyOnlyWithoutContent()
        {
            SynchPageData d = new SynchPageData();
            Assert.True(d.IsEmpty);
            d.sessions = new List<SessionItem>();
            d.Messages = new List<MessageItem>();
            Assert.True(d.IsEmpty);
            d.CurrentSession = new SessionItem();
            Assert.False(d.IsEmpty);
            d = new SynchPageData { Tracks = new List<TmpTrackItem> { new TmpTrackItem() } };
            Assert.False(d.IsEmpty);
        }

        [Fact]
        public void NewMessageGetsMatchingIds()
        {
            MessageItem a = new MessageItem();
            MessageItem b = new MessageItem();
            Assert.False(string.IsNullOrEmpty(a.msgid));
            Assert.Equal(a.msgid, a.clientmsgid);
            Assert.NotEqual(a.msgid, b.msgid);
        }

        [Fact]
        public void UnreadCountAgreesWithTheUnreadList()
        {
            WXUser user = new WXUser();
            user.AddMsgToALL(new WXMsg { MsgId = "m1", Kind = 1, Content = "hi" });
            user.AddMsgToALL(new WXMsg { MsgId = "m2", Kind = 1, Content = "sent", IsLocalMsg = 1, Readed = true });
            Assert.Equal(1, user.GetUnReadMsgs().Count);
            Assert.Equal(1, user.GetUnReadMsgsCount());
        }

        // The list handed out is a copy taken under the lock, so a later message does not change it.
        [Fact]
        public void MessageListHandedOutIsACopy()
        {
            WXUser user = new WXUser();
            user.AddMsgToALL(new WXMsg { MsgId = "m1", Kind = 1, Content = "hi" });
            List<WXMsg> all = user.GetMsgFromAll();
            user.AddMsgToALL(new WXMsg { MsgId = "m2", Kind = 1, Content = "again" });
            Assert.Single(all);
        }
    }
}
