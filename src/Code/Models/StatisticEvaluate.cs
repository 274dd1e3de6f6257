namespace WCClient.Code.Models
{
    /// <summary>
    /// 评价统计（按评价项）
    /// </summary>
    public class StatisticEvaluate
    {
        public int evaluateid { get; set; }
        public string name { get; set; }
        public int msgcount { get; set; }
    }
}
