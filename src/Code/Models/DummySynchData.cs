namespace WCClient.Code.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// 一次增量同步取回的会话、消息与轨迹
    /// </summary>
    public class DummySynchData
    {
        public List<SessionItem> sessions { get; set; }
        public List<MessageItem> msgs { get; set; }
        public List<TmpTrackItem> tracks { get; set; }
        public bool NoData { get; set; }
    }
}
