#pragma warning disable 1591

namespace WCClient.Code.DS {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("DSSessionCache")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class DSSessionCache : global::System.Data.DataSet {

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class CloudTaskDataTable : global::System.Data.TypedTableBase<CloudTaskRow> {
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void InitializeColumns() {
                this.columnautoKey = new global::System.Data.DataColumn("autoKey", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnautoKey);
                this.columnserialNo = new global::System.Data.DataColumn("serialNo", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnserialNo);
                this.columnuniqueKey = new global::System.Data.DataColumn("uniqueKey", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnuniqueKey);
                this.columnfileUrl = new global::System.Data.DataColumn("fileUrl", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfileUrl);
                this.columnfileId = new global::System.Data.DataColumn("fileId", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfileId);
                this.columnfileSize = new global::System.Data.DataColumn("fileSize", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfileSize);
                this.columnfileMD5 = new global::System.Data.DataColumn("fileMD5", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfileMD5);
                this.columnisCompleted = new global::System.Data.DataColumn("isCompleted", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnisCompleted);
                this.columnisRunning = new global::System.Data.DataColumn("isRunning", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnisRunning);
                this.columnlocalSaveFilepath = new global::System.Data.DataColumn("localSaveFilepath", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnlocalSaveFilepath);
                this.columnsecretKey = new global::System.Data.DataColumn("secretKey", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsecretKey);
                this.columnbucket = new global::System.Data.DataColumn("bucket", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbucket);
                this.columnbucketDomain = new global::System.Data.DataColumn("bucketDomain", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbucketDomain);
                this.columnobjectName = new global::System.Data.DataColumn("objectName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnobjectName);
                this.columncreateTime = new global::System.Data.DataColumn("createTime", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncreateTime);
                this.columntotalForFormattedSize = new global::System.Data.DataColumn("totalForFormattedSize", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntotalForFormattedSize);
                this.columnuploadedForFormattedSize = new global::System.Data.DataColumn("uploadedForFormattedSize", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnuploadedForFormattedSize);
                this.columnspeedForFormattedSize = new global::System.Data.DataColumn("speedForFormattedSize", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnspeedForFormattedSize);
                this.columnerrorMessage = new global::System.Data.DataColumn("errorMessage", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnerrorMessage);
                this.columnbackup1 = new global::System.Data.DataColumn("backup1", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbackup1);
                this.columnbackup2 = new global::System.Data.DataColumn("backup2", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbackup2);
                this.columnbackup3 = new global::System.Data.DataColumn("backup3", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbackup3);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnuniqueKey}, true));
                this.columnuniqueKey.AllowDBNull = false;
                this.columnuniqueKey.Unique = true;
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public CloudTaskRow NewCloudTaskRow() {
                return ((CloudTaskRow)(this.NewRow()));
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.CloudTaskRowChanged != null)) {
                    this.CloudTaskRowChanged(this, new CloudTaskRowChangeEvent(((CloudTaskRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.CloudTaskRowChanging != null)) {
                    this.CloudTaskRowChanging(this, new CloudTaskRowChangeEvent(((CloudTaskRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.CloudTaskRowDeleted != null)) {
                    this.CloudTaskRowDeleted(this, new CloudTaskRowChangeEvent(((CloudTaskRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.CloudTaskRowDeleting != null)) {
                    this.CloudTaskRowDeleting(this, new CloudTaskRowChangeEvent(((CloudTaskRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RemoveCloudTaskRow(CloudTaskRow row) {
                this.Rows.Remove(row);
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override global::System.Type GetRowType() {
                return typeof(CloudTaskRow);
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new CloudTaskRow(builder);
            }
        }
    }
}

#pragma warning restore 1591
