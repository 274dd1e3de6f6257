using System;
using System.Data;
using System.Reflection;

namespace WCClient.Code.DS
{
    /// <summary>
    /// 缓存表：列即缓存模型的属性（ModelToRow/ImportRow与RowsToModel按列名存取），key列为主键
    /// </summary>
    [Serializable]
    public abstract class ModelDataTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
    {
        protected ModelDataTable(string tableName, Type model, string key)
        {
            this.TableName = tableName;
            this.BeginInit();
            foreach (PropertyInfo property in model.GetProperties())
            {
                if (!base.Columns.Contains(property.Name))
                {
                    base.Columns.Add(new DataColumn(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType, null, MappingType.Element));
                }
            }
            if (key != null)
            {
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { base.Columns[key] }, true));
            }
            this.EndInit();
        }

        public int Count
        {
            get { return this.Rows.Count; }
        }

        protected TRow FindByKey(object key)
        {
            return (TRow)this.Rows.Find(new object[] { key });
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }
    }
}
