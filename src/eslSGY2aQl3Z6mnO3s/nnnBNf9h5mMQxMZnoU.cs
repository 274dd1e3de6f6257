namespace eslSGY2aQl3Z6mnO3s
{
    /// <summary>
    /// 隐藏文字取值类的替身：每个成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class nnnBNf9h5mMQxMZnoU
    {
        public static string XdR9IMpVDT()
        {
            return "XdR9IMpVDT";
        }
    }
}
