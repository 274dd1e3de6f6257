namespace WCClient.Code.Models
{
    /// <summary>
    /// 客服工作量统计（按操作员）
    /// </summary>
    public class StatisticsServiceItem
    {
        public int ClientTotalNum { get; set; }
        public int servicedsession { get; set; }
        public int firstgreatsixtysession { get; set; }
        public int firstgreatthirtysession { get; set; }
        public int firstgreattwohundredsession { get; set; }
        public double busyspan { get; set; }
        public int firstchat { get; set; }
        public double hidespan { get; set; }
        public double leavespan { get; set; }
        public int transfersession { get; set; }
        public int travelchat { get; set; }
        public int chatroom { get; set; }
        public int firstfivesession { get; set; }
        public int firstthirtysession { get; set; }
        public int herffirstsession { get; set; }
        public int nothandlesession { get; set; }
        public int operatorfirstsession { get; set; }
        public int queueleavesession { get; set; }
        public int sessionnotchat { get; set; }
        public int ClientArriveCustomerNum { get; set; }
        public int ClientEvaluateByStarNum { get; set; }
        public string firstgreatsixtyrate { get; set; }
        public string firstgreatthirtyrate { get; set; }
        public string firstgreattwohundredrate { get; set; }
        public double onlinespan { get; set; }
        public string servicedsessionrate { get; set; }
        public double sumspan { get; set; }
        public double avgrptime { get; set; }
        public double avgspan { get; set; }
        public int bestcount { get; set; }
        public string busyrate { get; set; }
        public int chatcount { get; set; }
        public int ClientAttentionSetNum { get; set; }
        public int ClientDirectNum { get; set; }
        public int ClientEvaluateBadNum { get; set; }
        public int ClientEvaluateGoodNum { get; set; }
        public int ClientEvaluateMiddleNum { get; set; }
        public int ClientWaitByQueueNum { get; set; }
        public int delaychat { get; set; }
        public string delaychatrate { get; set; }
        public int EvaluateCount { get; set; }
        public int generalcount { get; set; }
        public int goodcount { get; set; }
        public int invalidcount { get; set; }
        public int misschat { get; set; }
        public string misschatrate { get; set; }
        public int msgcount { get; set; }
        public int ocount { get; set; }
        public int responsetime { get; set; }
        public string resprate { get; set; }
        public int scorebad { get; set; }
        public int scorecount { get; set; }
        public int scoregeneral { get; set; }
        public int scoregood { get; set; }
        public string scorerate { get; set; }
        public int transferchat { get; set; }
        public int transferedchat { get; set; }
        public string transferoutrate { get; set; }
        public int transferoutsession { get; set; }
        public int vcount { get; set; }
        public int ClientAcceptNum { get; set; }
        public string ClientArriveRate { get; set; }
        public string ClientAttentionSetRate { get; set; }
        public int ClientBackOutNum { get; set; }
        public int ClientCancelByOwnerNum { get; set; }
        public int ClientCriticismTotalValue { get; set; }
        public string ClientEvaluateRate { get; set; }
        public int ClientEvaluationTotalValue { get; set; }
        public string ClientSatisfactionSpeedRate { get; set; }
        public int ClientTotalServiceTime { get; set; }
        public int ClientTotalWaitTime { get; set; }
        public long groupid { get; set; }
        public long operatorid { get; set; }
        public string operatorname { get; set; }
    }
}
