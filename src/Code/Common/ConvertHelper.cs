using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace WCClient.Code.Common
{
    /// <summary>
    /// DataTable/DataRow 与实体列表之间的转换(按属性名对应列名)
    /// </summary>
    public static class ConvertHelper<T> where T : new()
    {
        public static List<T> RowsToList(DataRow[] rows)
        {
            return CheckData.RowsToList<T>(rows);
        }

        public static List<T> DataTableToList(DataTable dt)
        {
            return CheckData.TableToList<T>(dt);
        }

        /// <summary>
        /// 实体列表转为DataTable，列为T的公共属性
        /// </summary>
        public static DataTable ListToTable(List<T> list)
        {
            DataTable dt = new DataTable(typeof(T).Name);
            PropertyInfo[] ps = typeof(T).GetProperties();
            foreach (PropertyInfo pi in ps)
            {
                dt.Columns.Add(pi.Name, System.Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType);
            }
            if (list == null) return dt;
            foreach (T item in list)
            {
                DataRow row = dt.NewRow();
                foreach (PropertyInfo pi in ps)
                {
                    row[pi.Name] = pi.GetValue(item, null) ?? System.DBNull.Value;
                }
                dt.Rows.Add(row);
            }
            return dt;
        }
    }
}
