namespace IGnkK44VuV9cttidsx
{
    /// <summary>
    /// 隐藏文字取值类的替身：每个成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class NoRa135oAqeIEPy3QZ
    {
        public static string CLfL3NcakG()
        {
            return "CLfL3NcakG";
        }

        public static string DuoLUd8oHH()
        {
            return "DuoLUd8oHH";
        }

        public static string gOCLDXJCyT()
        {
            return "gOCLDXJCyT";
        }

        public static string vupLG6n4Ea()
        {
            return "vupLG6n4Ea";
        }
    }
}
