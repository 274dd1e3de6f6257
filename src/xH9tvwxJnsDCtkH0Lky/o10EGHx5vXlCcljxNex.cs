namespace xH9tvwxJnsDCtkH0Lky
{
    /// <summary>
    /// 混淆器运行时初始化挂钩的替身：无事可做
    /// </summary>
    internal static class o10EGHx5vXlCcljxNex
    {
        public static void S2w9VvgzN5M4q()
        {
        }
    }
}
