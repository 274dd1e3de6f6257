namespace WCClient.Code.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// 操作员接待统计（按操作员，含各时间段明细）
    /// </summary>
    public class StatisticsReception
    {
        public long operatorid { get; set; }
        public string operatorname { get; set; }
        public List<StatisticsReceptionItem> receptionlist { get; set; }
    }
}
