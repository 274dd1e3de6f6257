namespace WCClient.Code.Common
{
    /// <summary>
    /// 文字取值：只转到隐藏字符串表(返回按编号的中性标记，不含原文)
    /// </summary>
    internal static class CommonData
    {
        public static string CDGet_Config_data(int id)
        {
            return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
        }
    }
}
