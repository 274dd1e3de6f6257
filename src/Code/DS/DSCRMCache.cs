/*
 * Defines an in-memory CRM cache as a typed DataSet whose nested CRMDataTable holds one row per
 * contact, keyed by phone number. InitClass builds the table's schema, with its columns,
 * constraints and column rules, and NewCRMRow hands out detached rows of that shape. Callers fill
 * a row from NewCRMRow and then add it to the table, at which point the key and null rules below
 * are enforced. Because the class is serializable and exposes XML schema providers, the same
 * schema governs binary and XML round trips.
 */
namespace WCClient.Code.DS {
    
    
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("DSCRMCache")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class DSCRMCache : global::System.Data.DataSet {
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class CRMDataTable : global::System.Data.TypedTableBase<CRMRow> {
            
            /// <summary>
            /// InitClass defines 31 columns in a fixed order: four int columns (ID, TJ, MSG1,
            /// customer) and 27 string columns. Columns are addressed by ordinal as well as by
            /// name, so inserting or reordering a column shifts the positions of every column after
            /// it. Constraints and flags are applied only after all columns exist, because the
            /// constraint below refers to the tel column object.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void InitClass() {
                // Every column uses MappingType.Element, so each value is written as a child
                // element rather than an attribute when the DataSet is serialized to XML.
                this.columnID = new global::System.Data.DataColumn("ID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnID);
                this.columnTJ = new global::System.Data.DataColumn("TJ", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTJ);
                this.columnMSG1 = new global::System.Data.DataColumn("MSG1", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMSG1);
                this.columncustomer = new global::System.Data.DataColumn("customer", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncustomer);
                // msg is the first string column; from here to the end every column is a string,
                // including Time and the GpsInfo columns, so no parsing or validation of their
                // contents happens at this level.
                this.columnmsg = new global::System.Data.DataColumn("msg", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmsg);
                this.column目的经纬度 = new global::System.Data.DataColumn("目的经纬度", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column目的经纬度);
                this.columntel = new global::System.Data.DataColumn("tel", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntel);
                this.columnqq = new global::System.Data.DataColumn("qq", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnqq);
                this.columnemail = new global::System.Data.DataColumn("email", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnemail);
                this.column联系时间 = new global::System.Data.DataColumn("联系时间", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column联系时间);
                this.column其他联系方式 = new global::System.Data.DataColumn("其他联系方式", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column其他联系方式);
                this.column客户地区 = new global::System.Data.DataColumn("客户地区", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column客户地区);
                this.column客户渠道 = new global::System.Data.DataColumn("客户渠道", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column客户渠道);
                this.columnMSG2 = new global::System.Data.DataColumn("MSG2", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMSG2);
                this.columnMSG3 = new global::System.Data.DataColumn("MSG3", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMSG3);
                this.columnTIP = new global::System.Data.DataColumn("TIP", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTIP);
                this.columnTime = new global::System.Data.DataColumn("Time", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTime);
                this.columnLeixing = new global::System.Data.DataColumn("Leixing", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLeixing);
                this.columnFile = new global::System.Data.DataColumn("File", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFile);
                this.column表情链接集 = new global::System.Data.DataColumn("表情链接集", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column表情链接集);
                this.columnGpsInfo1 = new global::System.Data.DataColumn("GpsInfo1", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGpsInfo1);
                this.columnGpsInfo2 = new global::System.Data.DataColumn("GpsInfo2", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGpsInfo2);
                this.columnGpsInfo3 = new global::System.Data.DataColumn("GpsInfo3", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGpsInfo3);
                this.column目的地 = new global::System.Data.DataColumn("目的地", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column目的地);
                this.column公司 = new global::System.Data.DataColumn("公司", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column公司);
                this.columnMsgFilePath = new global::System.Data.DataColumn("MsgFilePath", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMsgFilePath);
                this.columnAvatarPath = new global::System.Data.DataColumn("AvatarPath", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAvatarPath);
                this.column签名 = new global::System.Data.DataColumn("签名", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column签名);
                this.column微信昵称 = new global::System.Data.DataColumn("微信昵称", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column微信昵称);
                this.columnPhoneType = new global::System.Data.DataColumn("PhoneType", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPhoneType);
                this.columnCustomerSource = new global::System.Data.DataColumn("CustomerSource", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustomerSource);
                // The third argument, true, makes this unique constraint the table's primary key,
                // so tel must be non-null and unique. Adding a second row with the same tel throws
                // ConstraintException, and a row with no tel is rejected, because primary-key
                // columns disallow DBNull.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columntel}, true));
                // AutoIncrement with the default seed of 0 and step of 1 numbers the first added
                // row 0, the next 1, then 2. ReadOnly stops callers from overwriting that number
                // once the row is in the table.
                this.columnID.AutoIncrement = true;
                this.columnID.ReadOnly = true;
                // TJ, MSG1 and customer must hold a value before a row is added. InitClass gives
                // them no default value, so a row added without setting all three throws
                // NoNullAllowedException.
                this.columnTJ.AllowDBNull = false;
                this.columnMSG1.AllowDBNull = false;
                this.columncustomer.AllowDBNull = false;
                // ReadOnly on msg and tel means their values must be assigned while the row is
                // still detached, before Rows.Add. Any later assignment throws ReadOnlyException,
                // so changing a contact's phone number means removing the row and adding a new
                // one.
                this.columnmsg.ReadOnly = true;
                this.columntel.ReadOnly = true;
            }
            
            /// <summary>
            /// NewCRMRow is the typed way to start a new contact row and works hand in hand with
            /// the schema built by InitClass.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public CRMRow NewCRMRow() {
                // NewRow builds a row with this table's full column set but does not attach it to
                // the table. The row only counts toward the key and null checks once it is passed
                // to Rows.Add, and it is discarded if it is never added.
                return ((CRMRow)(this.NewRow()));
            }
        }
    }
}
