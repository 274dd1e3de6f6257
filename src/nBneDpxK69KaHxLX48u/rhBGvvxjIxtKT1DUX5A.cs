namespace nBneDpxK69KaHxLX48u
{
    /// <summary>
    /// 类型标记查找的替身：原程序集的元数据标记已不存在，按调用方的用法给出类型
    /// (CheckData.UpdatePropertyValue 用 16777220 判断设置项是否为整数，其余调用方用它定 DataTable 列的类型)
    /// </summary>
    internal static class rhBGvvxjIxtKT1DUX5A
    {
        public static System.RuntimeTypeHandle mDp9Vv8c2BVaQ(int token)
        {
            return token == 16777220 ? typeof(int).TypeHandle : typeof(string).TypeHandle;
        }
    }
}
