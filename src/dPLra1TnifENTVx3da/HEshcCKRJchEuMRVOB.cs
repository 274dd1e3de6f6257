namespace dPLra1TnifENTVx3da
{
    /// <summary>
    /// 隐藏文字取值类的替身：每个成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class HEshcCKRJchEuMRVOB
    {
        public static string NB2hQnQZ0I()
        {
            return "NB2hQnQZ0I";
        }
    }
}
