namespace WCClient.Code.DS {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("DSOperatorCache")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    [global::System.Serializable()]
    public partial class DSOperatorCache : global::System.Data.DataSet {
        
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        [global::System.Serializable()]
        public partial class OperatorRolesDataTable : global::System.Data.TypedTableBase<OperatorRolesRow> {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void InitClass() {
                this.columnJd = new global::System.Data.DataColumn("jd", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnJd);
                this.columnste002 = new global::System.Data.DataColumn("ste002", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnste002);
                this.columnSourceID = new global::System.Data.DataColumn("SourceID", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSourceID);
                this.columnste067 = new global::System.Data.DataColumn("ste067", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnste067);
                this.columnIsUpload = new global::System.Data.DataColumn("IsUpload", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsUpload);
                this.columnste068 = new global::System.Data.DataColumn("ste068", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnste068);
                this.columnste003 = new global::System.Data.DataColumn("ste003", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnste003);
                this.columnste004 = new global::System.Data.DataColumn("ste004", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnste004);
                this.columnAddDateTime = new global::System.Data.DataColumn("AddDateTime", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAddDateTime);
                this.columnextended1 = new global::System.Data.DataColumn("extended1", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnextended1);
                this.columnextended2 = new global::System.Data.DataColumn("extended2", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnextended2);
                this.columnextended3 = new global::System.Data.DataColumn("extended3", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnextended3);
                this.columnextended4 = new global::System.Data.DataColumn("extended4", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnextended4);
                this.columnextended5 = new global::System.Data.DataColumn("extended5", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnextended5);
                this.columnextended6 = new global::System.Data.DataColumn("extended6", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnextended6);
                this.columnextended7 = new global::System.Data.DataColumn("extended7", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnextended7);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnJd}, true));
                this.columnJd.AllowDBNull = false;
                this.columnJd.Unique = true;
                this.columnIsUpload.DefaultValue = ((int)(0));
                this.columnste068.DefaultValue = ((int)(0));
                this.columnste003.DefaultValue = ((long)(0));
                this.columnste004.DefaultValue = ((long)(0));
                this.columnAddDateTime.DefaultValue = ((long)(0));
                this.columnextended1.DefaultValue = ((long)(0));
                this.columnextended2.DefaultValue = ((long)(0));
                this.columnextended3.DefaultValue = ((long)(0));
                this.columnextended4.DefaultValue = ((long)(0));
                this.columnextended5.DefaultValue = ((long)(0));
                this.columnextended6.DefaultValue = ((long)(0));
                this.columnextended7.DefaultValue = ((long)(0));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public OperatorRolesRow NewOperatorRolesRow() {
                return ((OperatorRolesRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.OperatorRolesRowChanged != null)) {
                    this.OperatorRolesRowChanged(this, new OperatorRolesRowChangeEvent(((OperatorRolesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.OperatorRolesRowChanging != null)) {
                    this.OperatorRolesRowChanging(this, new OperatorRolesRowChangeEvent(((OperatorRolesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.OperatorRolesRowDeleted != null)) {
                    this.OperatorRolesRowDeleted(this, new OperatorRolesRowChangeEvent(((OperatorRolesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.OperatorRolesRowDeleting != null)) {
                    this.OperatorRolesRowDeleting(this, new OperatorRolesRowChangeEvent(((OperatorRolesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RemoveOperatorRolesRow(OperatorRolesRow row) {
                this.Rows.Remove(row);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new OperatorRolesRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override global::System.Type GetRowType() {
                return typeof(OperatorRolesRow);
            }
        }
    }
}
