namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 隐藏文字取值类的替身：按编号的文字成员返回其自身名称作为中性标记，不含原文
    /// </summary>
    internal static class REG
    {
        public static readonly string Reg_184 = "Reg_184";
        public static readonly string Reg_185 = "Reg_185";
        public static readonly string Reg_187 = "Reg_187";
    }
}
