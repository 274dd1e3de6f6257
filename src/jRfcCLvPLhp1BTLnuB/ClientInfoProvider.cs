namespace jRfcCLvPLhp1BTLnuB
{
    /// <summary>
    /// 隐藏文字取值类的替身：每个成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class ClientInfoProvider
    {
        public static string br1eJHhbT4()
        {
            return "br1eJHhbT4";
        }
    }
}
