namespace WCClient.Code.Models
{
    /// <summary>
    /// 关键词统计（查询结果按列名装入，页面按 JSON 读取）
    /// </summary>
    public class StatisticsKeyWordItem
    {
    }
}
