namespace bF1MAcXe4WpNDuI7mY
{
    /// <summary>
    /// 隐藏文字取值类的替身：每个成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class YTct7X71fN33gsc5O3
    {
        public static string LiBU06d1ql()
        {
            return "LiBU06d1ql";
        }
    }
}
