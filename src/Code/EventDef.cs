namespace WCClient.Code
{
    /// <summary>
    /// 隐藏文字取值类的替身：按编号的文字成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class EventDef
    {
        public static readonly string _40079 = "_40079";
    }
}
