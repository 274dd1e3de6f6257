namespace WCClient.Code.DS {
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("DSOperatorCache")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class DSOperatorCache : global::System.Data.DataSet {

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class OperatorsDataTable : global::System.Data.TypedTableBase<OperatorsRow> {

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void InitClass() {
                this.columnUUID = new global::System.Data.DataColumn("UUID", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUUID);
                this.columnCode = new global::System.Data.DataColumn("Code", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCode);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnPasswordHash = new global::System.Data.DataColumn("PasswordHash", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPasswordHash);
                this.columnPasswordSalt = new global::System.Data.DataColumn("PasswordSalt", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPasswordSalt);
                this.columnBelongDept = new global::System.Data.DataColumn("BelongDept", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnBelongDept);
                this.columnTitle = new global::System.Data.DataColumn("Title", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTitle);
                this.columnNote = new global::System.Data.DataColumn("Note", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNote);
                this.columnIsDeleted = new global::System.Data.DataColumn("IsDeleted", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsDeleted);
                this.columnVersion = new global::System.Data.DataColumn("Version", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnVersion);
                this.columnModifyTime = new global::System.Data.DataColumn("ModifyTime", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnModifyTime);
                this.columnOperatorType = new global::System.Data.DataColumn("OperatorType", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOperatorType);
                this.columnStrGradeIds = new global::System.Data.DataColumn("StrGradeIds", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStrGradeIds);
                this.columnStrClassIds = new global::System.Data.DataColumn("StrClassIds", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStrClassIds);
                this.columnStrClassLimit = new global::System.Data.DataColumn("StrClassLimit", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStrClassLimit);
                this.columnDataSource = new global::System.Data.DataColumn("DataSource", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDataSource);
                this.columnColumn17 = new global::System.Data.DataColumn("Column17", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnColumn17);
                this.columnColumn18 = new global::System.Data.DataColumn("Column18", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnColumn18);
                this.columnColumn19 = new global::System.Data.DataColumn("Column19", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnColumn19);
                this.columnColumn20 = new global::System.Data.DataColumn("Column20", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnColumn20);
                this.columnColumn21 = new global::System.Data.DataColumn("Column21", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnColumn21);
                this.columnColumn22 = new global::System.Data.DataColumn("Column22", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnColumn22);
                this.columnColumn23 = new global::System.Data.DataColumn("Column23", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnColumn23);
                this.columnColumn24 = new global::System.Data.DataColumn("Column24", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnColumn24);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnUUID}, true));
                this.columnUUID.AllowDBNull = false;
                this.columnUUID.Unique = true;
                this.columnColumn19.DefaultValue = ((int)(0));
                this.columnColumn23.DefaultValue = ((int)(0));
                this.columnColumn24.DefaultValue = ((long)(0));
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public OperatorsRow NewOperatorsRow() {
                return ((OperatorsRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new OperatorsRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override global::System.Type GetRowType() {
                return typeof(OperatorsRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.OperatorsRowChanged != null)) {
                    this.OperatorsRowChanged(this, new OperatorsRowChangeEvent(((OperatorsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.OperatorsRowChanging != null)) {
                    this.OperatorsRowChanging(this, new OperatorsRowChangeEvent(((OperatorsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.OperatorsRowDeleted != null)) {
                    this.OperatorsRowDeleted(this, new OperatorsRowChangeEvent(((OperatorsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.OperatorsRowDeleting != null)) {
                    this.OperatorsRowDeleting(this, new OperatorsRowChangeEvent(((OperatorsRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RemoveOperatorsRow(OperatorsRow row) {
                this.Rows.Remove(row);
            }
        }
    }
}

#pragma warning restore 1591
