/*
 * Maps data onto objects by reflection over public properties, matching each property by name to a
 * Hashtable key, a DataTable or DataRow column, a form field or a JSON member. Each reader builds
 * a new T per record and copies the matching non-DBNull values. Depending on the method, strings
 * pass through HtmlDecode or Check_String, and some value types pass through the Check_* helpers.
 * The writers go the other way, from a model into a one-row DataTable, an existing DataRow or a
 * name-to-value dictionary. The single-record readers wrap the list readers or RowToModel and keep
 * only the first result. The rest test strings against URL, image, video and password patterns,
 * open a URL through the shell, and look for an App Paths registry entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.Common
{
    #region 通用函数
    public static partial class CheckData
    {
        /// <summary>
        /// 转换数据为Model
        /// 注意 :对应的属性必须为字段
        /// </summary>
        /// <typeparam name="T">Model对象</typeparam>
        /// <param name="ht">数据集</param>
        /// <returns>Model实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T ConvertToModel<T>(Hashtable ht) where T : new()
        {
            // The instance is created before the null check, so a null Hashtable yields a
            // default-constructed model rather than null.
            T modelT = new T();
            if (ht == null)
                return modelT;
            Type type = typeof(T);
            // GetProperties() with no flags returns public properties only, so public fields and
            // non-public properties are never filled.
            PropertyInfo[] properties = typeof(T).GetProperties();
            foreach (PropertyInfo property in properties)
            {
                // A missing key reads as null from the Hashtable indexer. Null is not DBNull, so
                // it still goes on to be assigned: through Check_Int or Check_DateTime for those
                // two types, and directly for any other type.
                object value = ht[property.Name];
                // DBNull entries are skipped, so the property keeps whatever value the constructor
                // gave it.
                if (value != DBNull.Value)
                {
                    //Int类型处理
                    if (property.PropertyType == typeof(int))
                    {
                        // Only exact int and DateTime properties pass through a Check_* helper
                        // first. Nullable<int>, long and other types take the raw value, and a
                        // SetValue failure is not caught here.
                        property.SetValue(modelT, Check_Int(value), null);
                    }
                    else if (property.PropertyType == typeof(DateTime))
                    {
                        property.SetValue(modelT, Check_DateTime(value), null);
                    }
                    else
                    {
                        property.SetValue(modelT, value, null);
                    }
                }
            }
            return modelT;
        }

        /// <summary>
        /// 获得所有的列名，并以“,”连接
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCollectionsColumnName<T>() where T : new()
        {
            PropertyInfo[] properties = typeof(T).GetProperties();
            string strName = "";
            foreach (PropertyInfo property in properties)
            {
                // Each name is prefixed with a comma. For properties Id and Name the loop builds
                // ",Id,Name", and the Remove below turns it into "Id,Name".
                strName = strName + "," + property.Name + "";
            }
            // This guard stops Remove(0, 1) from throwing when T has no public properties and the
            // string is still empty.
            if (strName.Length > 0)
            {
                strName = strName.Remove(0, 1);
            }
            return strName;
        }
        /// <summary>
        /// 将DatTal转为List
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt">DataTable对象</param>
        /// <returns>List数据集</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<T> ConvertToModelList<T>(DataTable dt) where T : new()
        {
            // A null or empty table returns null, not an empty list (RowsToList returns an empty
            // list instead), so the result needs a null check.
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            List<T> modelList = new List<T>();
            Type type = typeof(T);
            string tempName = "";
            foreach (DataRow dr in dt.Rows)
            {
                T modelT = new T();
                PropertyInfo[] properties = typeof(T).GetProperties();
                foreach (PropertyInfo property in properties)
                {
                    tempName = property.Name;//检查DataTable是否包含此列 
                    // A property with no same-named column is left at its constructed value.
                    if (dt.Columns.Contains(tempName))
                    {
                        object value = dr[tempName];
                        if (value != DBNull.Value)
                        {
                            // The type is compared by its full name text. String values are
                            // HTML-decoded, so a cell holding "a &lt; b" becomes "a < b". Other
                            // values are assigned unconverted, and a SetValue failure propagates
                            // out of the method.
                            if (property.PropertyType.ToString() == "System.String")
                            {
                                property.SetValue(modelT, HttpUtility.HtmlDecode(value.ToString()), null);
                            }
                            else
                            {
                                property.SetValue(modelT, value, null);
                            }
                        }
                    }
                }
                // Every row yields one model, even when no column matches, so the list has exactly
                // one entry per row.
                modelList.Add(modelT);
            }
            return modelList;
        }

        /// <summary>
        /// 数据源只存储一条数据源
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt">DataTable对象</param>
        /// <returns>T类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T ConvertToModel<T>(DataTable dt) where T : new()
        {
            // The up-front row check means ConvertToModelList below never receives an empty table,
            // so modelList is not null.
            if (dt == null || dt.Rows.Count < 1)
            {
                return default(T);
            }
            List<T> modelList = ConvertToModelList<T>(dt);
            if (modelList.Count < 1)
            {
                return default(T);
            }
            // Every row is converted, but only the first row's model is returned.
            return modelList[0];
        }
        /// <summary>
        /// 转换Model(实体类)到DataTable
        /// </summary>
        /// <typeparam name="T">实体类名</typeparam>
        /// <param name="entity">实体类数据</param>
        /// <returns>Model转换为dataRow</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataRow ModelToRow<T>(this T entity) where T : new()
        {
            if (entity == null)
                return null;
            // GetType gives the runtime type, so a derived instance passed as a base T contributes
            // the derived class's properties too.
            Type t = entity.GetType();
            PropertyInfo[] ps = t.GetProperties();
            // A new one-row table is built on every call. The returned row stays attached to it,
            // so row.Table exposes these columns.
            DataTable mediaData = new DataTable("Test");
            for (int z = 0; z < ps.Length; z++)
            {
                // Each column takes its property's type. DataColumn rejects Nullable<> types, so
                // those use their underlying type.
                mediaData.Columns.Add(ps[z].Name, Nullable.GetUnderlyingType(ps[z].PropertyType) ?? ps[z].PropertyType);
            }

            // Values are collected in the same order as the columns were added, which is what lets
            // Rows.Add(object[]) map them by position.
            object[] keys = new object[ps.Length];

            for (int x = 0; x < ps.Length; x++)
            {
                keys[x] = ps[x].GetValue(entity, null);
            }


            mediaData.Rows.Add(keys);

            return mediaData.Rows[0];
        }
        /// <summary>
        /// 将实体类对象中生存键值对
        /// </summary>
        /// <typeparam name="T">实体类名</typeparam>
        /// <param name="entity">实体类数据</param>
        /// <returns>实体类对象键值对</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, object> ModelToDic<T>(T entity) where T : new()
        {
            // A null entity gives an empty dictionary, not null.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            if (entity == null)
                return dic;
            Type t = entity.GetType();
            PropertyInfo[] ps = t.GetProperties();
            for (int z = 0; z < ps.Length; z++)
            {
                // Keys are the runtime type's public property names and values are read as they
                // are, including nulls.
                dic.Add(ps[z].Name, ps[z].GetValue(entity, null));
            }
            return dic;
        }

        #endregion

        #region 将DataRow转为Model

        /// <summary>
        /// 将DataRow转为List
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="rows">DataRow数组</param>
        /// <returns>List数据集</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<T> RowsToList<T>(this DataRow[] rows) where T : new()
        {
            List<T> Ts = new List<T>();
            // Null or empty input returns an empty list, never null.
            if (rows == null || rows.Length == 0)
                return Ts;
            foreach (DataRow row in rows)
            {
                T t = new T();
                PropertyInfo[] propertys = typeof(T).GetProperties();
                foreach (PropertyInfo pi in propertys)
                {
                    // Each property is attempted on its own. Any exception is swallowed, so that
                    // property keeps its constructed value and the rest of the row still maps.
                    try
                    {
                        if (!row.Table.Columns.Contains(pi.Name))
                            continue;
                        object value = row[pi.Name];
                        // The null check guards cells that hold a plain null as well as DBNull.
                        if (value != null && value != DBNull.Value)
                        {
                            if (pi.PropertyType.ToString() == "System.String")
                            {
                                // Strings are only converted with ToString. They are not
                                // HTML-decoded, unlike in TableToList and ConvertToModelList.
                                pi.SetValue(t, value.ToString(), null);
                            }
                            else
                            {
                                pi.SetValue(t, value, null);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                Ts.Add(t);
            }
            return Ts;
        }

        /// <summary>
        /// 数据源只存储一条数据源
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="rows">DataRow数组</param>
        /// <returns>T类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T RowsToModel<T>(this DataRow[] rows) where T : new()
        {
            if (rows == null || rows.Length < 1) return default(T);
            // Only the first row is mapped, through RowToModel, and the later rows are ignored.
            return RowToModel<T>(rows[0]);
        }

        /// <summary>
        /// 将DataRow转为Model(实体类)
        /// </summary>
        /// <typeparam name="T">实体类名</typeparam>
        /// <param name="row">DataRow数据</param>
        /// <returns>Model实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T RowToModel<T>(this DataRow row) where T : new()
        {
            if (row == null)
            {
                // For a reference type T, default(T) is null, so callers get null for a null row.
                return default(T);
            }
            T t = new T();
            PropertyInfo[] propertys = typeof(T).GetProperties();
            foreach (PropertyInfo pi in propertys)
            {
                try
                {
                    // A property is set only when a same-named column exists and its cell is not
                    // DBNull. Otherwise it keeps its constructed value.
                    if (row.Table.Columns.Contains(pi.Name) && row[pi.Name] != DBNull.Value)
                    {
                            if (pi.PropertyType.ToString() == "System.String")
                            {
                                // String properties go through Check_String and every other type
                                // takes the raw cell value. A failed assignment is swallowed by
                                // the catch below.
                                pi.SetValue(t, Check_String(row[pi.Name]), null);
                            }
                            else
                            {
                                pi.SetValue(t, row[pi.Name], null);
                            }
                    }
                }
                catch
                {
                }
            }
            return t;
        }

        #endregion

        #region 将DataTable转为Model

        /// <summary>
        /// 数据源只存储一条数据源
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt">DataTable对象</param>
        /// <returns>T类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T TableToModel<T>(DataTable dt) where T : new()
        {
            // TableToList returns null for a null or empty table. That case, and an empty list,
            // both give default(T), and otherwise only the first row's model is returned.
            List<T> Ts = TableToList<T>(dt);
            if (Ts == null || Ts.Count < 1)
            {
                return default(T);
            }
            return Ts[0];
        }

        /// <summary>
        /// 将DatTal转为List
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt">DataTable对象</param>
        /// <returns>List数据集</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<T> TableToList<T>(DataTable dt) where T : new()
        {
            if (dt == null || dt.Rows.Count == 0)
                return null;
            List<T> Ts = new List<T>();
            // The property list is fetched once and reused for every row.
            PropertyInfo[] propertys = typeof(T).GetProperties();
            foreach (DataRow row in dt.Rows)
            {
                T t = new T();
                foreach (PropertyInfo pi in propertys)
                {
                    if (dt.Columns.Contains(pi.Name))
                    {
                        object value = row[pi.Name];
                        if (value != DBNull.Value)
                        {
                            // This try covers a single property. A failed assignment is skipped
                            // silently, and the model keeps that property's constructed value.
                            try
                            {
                                // Strings are HTML-decoded, so "&amp;" arrives as "&".
                                if (pi.PropertyType.ToString() == "System.String")
                                {
                                    //html转一下
                                    pi.SetValue(t, HttpUtility.HtmlDecode(value.ToString()), null);
                                }
                                else
                                {
                                    pi.SetValue(t, value, null);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                Ts.Add(t);
            }
            return Ts;
        }

        #endregion

        #region Model修改，设置

        /// <summary>
        /// 设置Model的属性值
        /// </summary>
        /// <typeparam name="T">Model类</typeparam>
        /// <param name="row">DataRow数据</param>
        /// <param name="item">Model数据</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ModifyModel<T>(this DataRow row, T item, string Fields = "") where T : new()
        {

            // Copies item's property values into the same-named columns of row, the reverse of
            // RowToModel. Properties without a matching column are ignored.
            PropertyInfo[] propertys = typeof(T).GetProperties();
            for (int i = 0; i < propertys.Length; i++)
            {



                // When Fields is empty, every matching column is written (else branch). Otherwise
                // only the names listed in Fields are written.
                if (!string.IsNullOrEmpty(Fields))
                {
                    // Wrapping both sides in commas makes this a whole-name match. With Fields
                    // "Id,Name", the text ",Id,Name," contains ",Id," but not ",I,". Matching is
                    // case-sensitive and spaces are not trimmed, so "Id, Name" selects Id but not
                    // Name.
                    if (("," + Fields + ",").Contains("," + propertys[i].Name + ","))
                    {
                        if (row.Table.Columns.Contains(propertys[i].Name))
                        {
                            if (row[propertys[i].Name] != propertys[i].GetValue(item, null))
                            {
                                row[propertys[i].Name] = propertys[i].GetValue(item, null);
                            }

                        }
                    }
                }
                else
                {
                    if (row.Table.Columns.Contains(propertys[i].Name))
                    {
                        if (row[propertys[i].Name] != propertys[i].GetValue(item, null))
                        {
                            row[propertys[i].Name] = propertys[i].GetValue(item, null);
                        }

                    }


                }
            }
        }

        /// <summary>
        /// Works like ModifyModel with the list inverted: names in the comma-separated ignores are
        /// skipped and every other same-named column is written. For example, ignores "Id,Name"
        /// writes all matching columns except Id and Name. The comma wrapping gives the same
        /// whole-name, case-sensitive matching.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ModifyModelRow<T>(this DataRow row, T item, string ignores = "") where T : new()
        {
            PropertyInfo[] propertys = typeof(T).GetProperties();
            for (int i = 0; i < propertys.Length; i++)
            {
                if (!string.IsNullOrEmpty(ignores) && ("," + ignores + ",").Contains("," + propertys[i].Name + ","))
                {
                    continue;
                }
                if (row.Table.Columns.Contains(propertys[i].Name))
                {
                    if (row[propertys[i].Name] != propertys[i].GetValue(item, null))
                    {
                        row[propertys[i].Name] = propertys[i].GetValue(item, null);
                    }

                }
            }
        }

        /// <summary>
        /// 设置Model属性值
        /// </summary>
        /// <typeparam name="T">Model类</typeparam>
        /// <param name="item">Model数据</param>
        /// <param name="pname">属性名称</param>
        /// <param name="pvalue">属性值</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetProperty<T>(T item, string pname, object pvalue) where T : new()
        {

            // The lookup is by exact name over public instance properties. An unknown name, or a
            // property of any type other than int, long, bool, DateTime or string, leaves item
            // unchanged without error.
            PropertyInfo pi = typeof(T).GetProperty(pname, BindingFlags.Instance | BindingFlags.Public);
            if (pi != null)
            {
                if (typeof(int) == pi.PropertyType)
                {
                    //int
                    pi.SetValue(item, Check_Int(pvalue), null);
                }
                else if (typeof(Int64) == pi.PropertyType)
                {
                    pi.SetValue(item, Check_Long(pvalue), null);
                }
                else if (typeof(bool) == pi.PropertyType)
                {
                    pi.SetValue(item, Check_Bool(pvalue), null);
                }
                else if (typeof(DateTime) == pi.PropertyType)
                {
                    // DateTime input is split by its text. A value containing '-' or ':' goes to
                    // Check_DateTime. Anything else, null included, goes through Check_Long and is
                    // used as a tick count in the DateTime(long) constructor, which throws for
                    // counts outside DateTime's range.
                    if (pvalue != null && (pvalue.ToString().IndexOf("-") > -1
                        || pvalue.ToString().IndexOf(":") > -1
                        ))
                    {
                        pi.SetValue(item, Check_DateTime(pvalue), null);
                    }
                    else
                    {
                        pi.SetValue(item, new DateTime(Check_Long(pvalue)), null);
                    }
                }
                else if (typeof(string) == pi.PropertyType)
                {
                    // String values go through Check_String before assignment.
                    pi.SetValue(item, Check_String(pvalue), null);
                }
            }
        }


        /// <summary>
        /// 设置Model属性值
        /// </summary>
        /// <typeparam name="T">Model类</typeparam>
        /// <param name="item">Model数据</param>
        /// <param name="pname">属性名称</param>
        /// <param name="pvalue">属性值</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetField<T>(T item, string pname, object pvalue) where T : new()
        {
            // The same conversions as SetProperty, but applied to a public instance field. A name
            // that exists only as a property is ignored.
            FieldInfo pi = typeof(T).GetField(pname, BindingFlags.Instance | BindingFlags.Public);
            if (pi != null)
            {
                if (typeof(int) == pi.FieldType)
                {
                    //int
                    pi.SetValue(item, Check_Int(pvalue));
                }
                else if (typeof(Int64) == pi.FieldType)
                {
                    pi.SetValue(item, Check_Long(pvalue));
                }
                else if (typeof(bool) == pi.FieldType)
                {
                    pi.SetValue(item, Check_Bool(pvalue));
                }
                else if (typeof(DateTime) == pi.FieldType)
                {
                    // This uses the same '-' or ':' split as SetProperty: date-like text goes to
                    // Check_DateTime, and everything else is read as a tick count.
                    if (pvalue != null && (pvalue.ToString().IndexOf("-") > -1
                        || pvalue.ToString().IndexOf(":") > -1
                        ))
                    {
                        pi.SetValue(item, Check_DateTime(pvalue));
                    }
                    else
                    {
                        pi.SetValue(item, new DateTime(Check_Long(pvalue)));
                    }
                }
                else if (typeof(string) == pi.FieldType)
                {
                    pi.SetValue(item, Check_String(pvalue));
                }
            }
        }
        #endregion

        #region Form获取，反射

        /// <summary>
        /// 取得表单中的属性，如Model
        /// </summary>
        /// <typeparam name="T">自定义类</typeparam>
        /// <param name="request">Form提交数据</param>
        /// <returns>字典数据，Key:Model中的名字，Value:数据值</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, object> FormToDic<T>(HttpRequest request) where T : new()
        {
            // Only form fields that match a public property of one of the five handled types are
            // added. An absent field (null from Form) is left out entirely, while an empty string
            // is present and still converted.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            PropertyInfo[] pis = typeof(T).GetProperties();
            object valueObj = null;
            foreach (PropertyInfo pi in pis)
            {
                // The catch does not swallow the exception. Any failure in a Check_* call or in
                // dic.Add ends the method, and no partial dictionary is returned.
                try
                {
                    string str = request.Form[pi.Name];
                    valueObj = str;
                    if (str != null)
                    {
                        if (typeof(int) == pi.PropertyType)
                        {
                            //int
                            dic.Add(pi.Name, Check_Int(valueObj));
                        }
                        else if (typeof(Int64) == pi.PropertyType)
                        {
                            dic.Add(pi.Name, Check_Long(valueObj));
                        }
                        else if (typeof(bool) == pi.PropertyType)
                        {
                            dic.Add(pi.Name, Check_Bool(valueObj));
                        }
                        else if (typeof(DateTime) == pi.PropertyType)
                        {
                            // As in SetProperty, text holding '-' or ':' goes to Check_DateTime,
                            // and anything else is read as a tick count.
                            if (str.IndexOf("-") > -1 || str.IndexOf(":") > -1)
                                dic.Add(pi.Name, Check_DateTime(valueObj));
                            else
                                dic.Add(pi.Name, new DateTime(Check_Long(valueObj)));
                        }
                        else if (typeof(string) == pi.PropertyType)
                        {
                            dic.Add(pi.Name, Check_String(valueObj));
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return dic;
        }

        /// <summary>
        /// 对象JObject转换为指定类型的字典
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jobj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, object> JObjectToDic<T>(JObject jobj) where T : new()
        {
            // A null JObject returns null, not an empty dictionary.
            if (jobj == null)
                return null;
            Dictionary<string, object> dic = new Dictionary<string, object>();
            PropertyInfo[] pis = typeof(T).GetProperties();
            object valueObj = null;
            foreach (PropertyInfo pi in pis)
            {
                // JObject.GetValue(string) needs an exact name match and returns null for a
                // missing member, so that member is skipped. A member holding JSON null comes back
                // as a JValue, not a C# null, and is still converted.
                valueObj = jobj.GetValue(pi.Name);
                if (valueObj != null)
                {
                    if (typeof(int) == pi.PropertyType)
                    {
                        //int
                        dic.Add(pi.Name, Check_Int(valueObj));
                    }
                    else if (typeof(Int64) == pi.PropertyType)
                    {
                        dic.Add(pi.Name, Check_Long(valueObj));
                    }
                    else if (typeof(bool) == pi.PropertyType)
                    {
                        dic.Add(pi.Name, Check_Bool(valueObj));
                    }
                    else if (typeof(DateTime) == pi.PropertyType)
                    {
                        // As in FormToDic, text holding '-' or ':' is a date, and anything else is
                        // a tick count.
                        if (valueObj.ToString().IndexOf("-") > -1 || valueObj.ToString().IndexOf(":") > -1)
                            dic.Add(pi.Name, Check_DateTime(valueObj.ToString()));
                        else
                            dic.Add(pi.Name, new DateTime(Check_Long(valueObj)));
                    }
                    else if (typeof(string) == pi.PropertyType)
                    {
                        // Properties of any other type, such as long? or decimal, are never added
                        // even when the member is present.
                        dic.Add(pi.Name, Check_String(valueObj));
                    }
                }

            }
            return dic;
        }
        #endregion
        #region 正则表达式，URL，图片验证
        /// <summary>
        /// 是否网络地址（http:// 或 https:// 开头）
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool IsNetUrl(string url)
        {
            return !string.IsNullOrEmpty(url) && Regex.IsMatch(url, @"^https?://", RegexOptions.IgnoreCase);
        }
        /// <summary>
        /// 是否DataURL格式的图片
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPicContent(string txt)
        {
            // Web addresses are rejected first, so only inline image data can pass.
            // "data:image/png;base64,..." matches, and "data:image/svg+xml;base64,..." does not
            // because svg is not in the list. A null txt gets past this check and makes IsMatch
            // throw.
            if (IsNetUrl(txt))
            {
                return false;
            }
            Regex reg = new Regex(@"^data:image/(png|jpg|gif|jpeg|bmp)\;base64.*", RegexOptions.IgnoreCase);
            return reg.IsMatch(txt);
        }
        /// <summary>
        /// 在线URL验证
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsUrl(string url)
        {
            // An http or https address returns false here, so only relative links with a listed
            // extension and a query string return true. A null url also throws at IsMatch.
            if (IsNetUrl(url))
            {
                return false;
            }
            // The text must not start with "http" (case-sensitive). After that, one of the listed
            // extensions must be followed by "?". "page.aspx?id=1" and "x/page.aspx?id=1" pass,
            // and "x/page.aspx" fails without the "?".
            return Regex.IsMatch(url, @"^(?!http).*\.(aspx|asp|js|html|htm|xls|doc|zip|rar|pdf|xaml|act|json)\?.*");
        }
        /// <summary>
        /// 是否图片格式
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsImage(string ext)
        {
            // The match depends only on how the text ends. "a/b.JPG" passes, but "b.jpg?x=1" fails
            // because the extension is not last. Any http(s) address fails whatever its ending.
            if (IsNetUrl(ext))
            {
                return false;
            }
            Regex reg = new Regex(@"\.(?:gif|jpg|png|jpeg|bmp)$", RegexOptions.IgnoreCase);
            return reg.IsMatch(ext);
        }

        /// <summary>
        /// 是否视频格式
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMP4(string ext)
        {
            if (IsNetUrl(ext))
            {
                return false;
            }
            // No dot is required before the extension, so any text ending in mp4, avi or flv
            // matches: "clip.MP4" does, and so does "myavi".
            Regex reg = new Regex(@"(mp4|avi|flv)$", RegexOptions.IgnoreCase);
            return reg.IsMatch(ext);
        }
        #endregion

        #region

        /// <summary>
        /// 使用默认浏览器打开网址
        /// </summary>
        /// <param name="url"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenBrowser(string url)
        {
            try
            {
                // Passing just the URL leaves the shell to choose the handler. If that throws,
                // IExplore.exe is started with the URL as its argument. A second failure is
                // swallowed, so the caller never sees an error.
                System.Diagnostics.Process.Start(url);
            }
            catch
            {
                try
                {
                    System.Diagnostics.Process.Start("IExplore.exe", url);
                }
                catch
                {

                }
            }
        }


        /// <summary>
        /// 检查某个软件程序是否安装且存在
        /// </summary>
        /// <param name="softName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckBrowserExist(string softName)
        {
            bool rtn;
            try
            {
                // softName becomes the last segment of the key path under HKLM, and the key is
                // opened read-only. A null softName throws on ToString, and the catch turns that
                // into false.
                using (RegistryKey registry = Registry.LocalMachine.OpenSubKey(string.Format(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\{0}", softName.ToString()), false))
                {
                    var key = string.Empty;
                    // The empty name addresses the key's default value, so the result is true only
                    // when that default exists as a string value. A missing default makes
                    // GetValueKind throw, which the catch also turns into false.
                    if (registry != null && registry.GetValueKind(key) == RegistryValueKind.String)
                    {
                        object objPath = registry.GetValue(key);
                        rtn = true;
                    }
                    else
                    {
                        rtn = false;
                    }

                }
            }
            catch
            {
                rtn = false;
            }
            return rtn;
        }


        #endregion

        /// <summary>
        /// 密码格式验证（密码必须包含数字、字母）
        /// </summary>
        /// <param name="pwd">密码</param>
        /// <returns>true:合法 false：不合法</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool VerifyPassword(string pwd)
        {
            // Both lookaheads must hold on one line, so "abc" and "123" fail and "abc123" passes.
            // A null pwd makes IsMatch throw.
            Regex regex = new Regex(@"^(?=.*[a-zA-Z])(?=.*[0-9]).*$", RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);

            // No length, case or symbol rule applies beyond one letter and one digit, so "a1"
            // passes. The Multiline option lets a multi-line string pass when any single line
            // meets both conditions.
            return regex.IsMatch(pwd);
        }


    }
}
