using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Xml.Serialization;

namespace WCClient.Code.DS
{
    ///Represents a strongly typed in-memory cache of data.
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("DSSessionCache")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class DSSessionCache : global::System.Data.DataSet
    {
        /// Represents the strongly named DataTable class.
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class CloudTaskDataTable : global::System.Data.TypedTableBase<CloudTaskRow>
        {

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void InitClass() {
                this.columnUID = new global::System.Data.DataColumn("UID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUID);
                this.columnLocalID = new global::System.Data.DataColumn("LocalID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLocalID);
                this.columnServerID = new global::System.Data.DataColumn("ServerID", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnServerID);
                this.columnTaskType = new global::System.Data.DataColumn("TaskType", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTaskType);
                this.columnDownloadType = new global::System.Data.DataColumn("DownloadType", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDownloadType);
                this.columnBytesLength = new global::System.Data.DataColumn("BytesLength", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnBytesLength);
                this.columnStartTime = new global::System.Data.DataColumn("StartTime", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStartTime);
                this.columnEndTime = new global::System.Data.DataColumn("EndTime", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEndTime);
                this.columnDbPath = new global::System.Data.DataColumn("DbPath", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDbPath);
                this.columnInstance = new global::System.Data.DataColumn("Instance", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnInstance);
                this.columnInstanceUser = new global::System.Data.DataColumn("InstanceUser", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnInstanceUser);
                this.columnRemark = new global::System.Data.DataColumn("Remark", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRemark);
                this.columnGetStatus = new global::System.Data.DataColumn("GetStatus", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGetStatus);
                this.columnGetChunks = new global::System.Data.DataColumn("GetChunks", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGetChunks);
                this.columnGetPosition = new global::System.Data.DataColumn("GetPosition", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGetPosition);
                this.columnGetTimeout = new global::System.Data.DataColumn("GetTimeout", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGetTimeout);
                this.columnPutStatus = new global::System.Data.DataColumn("PutStatus", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPutStatus);
                this.columnPutChunks = new global::System.Data.DataColumn("PutChunks", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPutChunks);
                this.columnPutPosition = new global::System.Data.DataColumn("PutPosition", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPutPosition);
                this.columnPutTimeout = new global::System.Data.DataColumn("PutTimeout", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPutTimeout);
                this.columnMpStatus = new global::System.Data.DataColumn("MpStatus", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMpStatus);
                this.columnMpChunks = new global::System.Data.DataColumn("MpChunks", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMpChunks);
                this.columnMpPosition = new global::System.Data.DataColumn("MpPosition", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMpPosition);
                this.columnMpTimeout = new global::System.Data.DataColumn("MpTimeout", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMpTimeout);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnUID}, true));
                this.columnUID.AllowDBNull = false;
                this.columnUID.Unique = true;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public CloudTaskRow NewCloudTaskRow() {
                return ((CloudTaskRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new CloudTaskRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override global::System.Type GetRowType() {
                return typeof(CloudTaskRow);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.CloudTaskRowChanged != null)) {
                    this.CloudTaskRowChanged(this, new CloudTaskRowChangeEvent(((CloudTaskRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.CloudTaskRowChanging != null)) {
                    this.CloudTaskRowChanging(this, new CloudTaskRowChangeEvent(((CloudTaskRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.CloudTaskRowDeleted != null)) {
                    this.CloudTaskRowDeleted(this, new CloudTaskRowChangeEvent(((CloudTaskRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.CloudTaskRowDeleting != null)) {
                    this.CloudTaskRowDeleting(this, new CloudTaskRowChangeEvent(((CloudTaskRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RemoveCloudTaskRow(CloudTaskRow row) {
                this.Rows.Remove(row);
            }
        }
    }
}

#pragma warning restore 1591
