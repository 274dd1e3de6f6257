namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：只转到隐藏字符串表(返回按编号的中性标记，不含原文)
    /// </summary>
    internal static class Ini
    {
        public static string GetUpperLowerCase(int id)
        {
            return n9FZwOeu7L4jkYcQ39x.zAZnaUe5xyDP8RUNLHu.Mp4RidGITrB(id);
        }
    }
}
