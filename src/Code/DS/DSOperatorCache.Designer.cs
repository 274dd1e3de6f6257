#pragma warning disable 1591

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
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            private void InitClass() {
                this.columnoperator_id = new global::System.Data.DataColumn("operator_id", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnoperator_id);
                this.columnoperator_ip = new global::System.Data.DataColumn("operator_ip", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnoperator_ip);
                this.columnoperator_port = new global::System.Data.DataColumn("operator_port", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnoperator_port);
                this.columnoperator_url = new global::System.Data.DataColumn("operator_url", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnoperator_url);
                this.columnlong_value = new global::System.Data.DataColumn("long_value", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnlong_value);
                this.columnsn = new global::System.Data.DataColumn("sn", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsn);
                this.columnint_value1 = new global::System.Data.DataColumn("int_value1", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnint_value1);
                this.columncached_info = new global::System.Data.DataColumn("cached_info", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncached_info);
                this.columninfo_modified_at = new global::System.Data.DataColumn("info_modified_at", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columninfo_modified_at);
                this.columntimezone = new global::System.Data.DataColumn("timezone", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntimezone);
                this.columnuri = new global::System.Data.DataColumn("uri", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnuri);
                this.columnupload_mode = new global::System.Data.DataColumn("upload_mode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnupload_mode);
                this.columnmain_company_id = new global::System.Data.DataColumn("main_company_id", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmain_company_id);
                this.columntestmode = new global::System.Data.DataColumn("testmode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntestmode);
                this.columnint_value2 = new global::System.Data.DataColumn("int_value2", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnint_value2);
                this.columnservice_mode = new global::System.Data.DataColumn("service_mode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnservice_mode);
                this.columntrade_mode = new global::System.Data.DataColumn("trade_mode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntrade_mode);
                this.columnfetch_mode = new global::System.Data.DataColumn("fetch_mode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfetch_mode);
                this.columnint_value3 = new global::System.Data.DataColumn("int_value3", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnint_value3);
                this.columnextra_value = new global::System.Data.DataColumn("extra_value", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnextra_value);
                this.columnsubscribe_mode = new global::System.Data.DataColumn("subscribe_mode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsubscribe_mode);
                this.columnedit_info_mode = new global::System.Data.DataColumn("edit_info_mode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnedit_info_mode);
                this.columnint_value4 = new global::System.Data.DataColumn("int_value4", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnint_value4);
                this.columntime = new global::System.Data.DataColumn("time", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntime);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnoperator_id}, true));
                this.columnoperator_id.AllowDBNull = false;
                this.columnoperator_id.Unique = true;
                this.columnint_value3.DefaultValue = ((int)(0));
                this.columnint_value4.DefaultValue = ((int)(0));
                this.columntime.DefaultValue = ((long)(0));
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public OperatorsRow NewOperatorsRow() {
                return ((OperatorsRow)(this.NewRow()));
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new OperatorsRow(builder);
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override global::System.Type GetRowType() {
                return typeof(OperatorsRow);
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.OperatorsRowChanged != null)) {
                    this.OperatorsRowChanged(this, new OperatorsRowChangeEvent(((OperatorsRow)(e.Row)), e.Action));
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.OperatorsRowChanging != null)) {
                    this.OperatorsRowChanging(this, new OperatorsRowChangeEvent(((OperatorsRow)(e.Row)), e.Action));
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.OperatorsRowDeleted != null)) {
                    this.OperatorsRowDeleted(this, new OperatorsRowChangeEvent(((OperatorsRow)(e.Row)), e.Action));
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.OperatorsRowDeleting != null)) {
                    this.OperatorsRowDeleting(this, new OperatorsRowChangeEvent(((OperatorsRow)(e.Row)), e.Action));
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RemoveOperatorsRow(OperatorsRow row) {
                this.Rows.Remove(row);
            }
        }
    }
}

#pragma warning restore 1591
