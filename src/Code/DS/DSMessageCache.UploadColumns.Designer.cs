namespace WCClient.Code.DS
{
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("DSMessageCache")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class DSMessageCache : global::System.Data.DataSet
    {
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class ChatMessageDataTable : global::System.Data.TypedTableBase<ChatMessageRow>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            private void InitClass()
            {
                this.columnMesssageSvrId = new global::System.Data.DataColumn("MesssageSvrId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMesssageSvrId);
                this.columnMessageId = new global::System.Data.DataColumn("MessageId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMessageId);
                this.columnTime = new global::System.Data.DataColumn("Time", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTime);
                this.columnFromUserName = new global::System.Data.DataColumn("FromUserName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFromUserName);
                this.columnToUserName = new global::System.Data.DataColumn("ToUserName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnToUserName);
                this.columnMsgType = new global::System.Data.DataColumn("MsgType", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMsgType);
                this.columnIsRead = new global::System.Data.DataColumn("IsRead", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsRead);
                this.columnCreateTime = new global::System.Data.DataColumn("CreateTime", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreateTime);
                this.columnContent = new global::System.Data.DataColumn("Content", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnContent);
                this.columnStatus = new global::System.Data.DataColumn("Status", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStatus);
                this.columnImgStatus = new global::System.Data.DataColumn("ImgStatus", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnImgStatus);
                this.columnSource = new global::System.Data.DataColumn("Source", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSource);
                this.columnLocalId = new global::System.Data.DataColumn("LocalId", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLocalId);
                this.columnImportId = new global::System.Data.DataColumn("ImportId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnImportId);
                this.columnForderId = new global::System.Data.DataColumn("ForderId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnForderId);
                this.columnFileName = new global::System.Data.DataColumn("FileName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFileName);
                this.columnFileSize = new global::System.Data.DataColumn("FileSize", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFileSize);
                this.columnUploadProgress = new global::System.Data.DataColumn("UploadProgress", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUploadProgress);
                this.columnRelatedMsgId = new global::System.Data.DataColumn("RelatedMsgId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRelatedMsgId);
                this.columnSubMsgType = new global::System.Data.DataColumn("SubMsgType", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSubMsgType);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnMessageId}, true));
                this.columnMesssageSvrId.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "MesssageSvrId");
                this.columnMesssageSvrId.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "MesssageSvrIdColumn");
                this.columnMesssageSvrId.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnMesssageSvrId");
                this.columnMessageId.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "MessageId");
                this.columnMessageId.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "MessageIdColumn");
                this.columnMessageId.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnMessageId");
                this.columnTime.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "Time");
                this.columnTime.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "TimeColumn");
                this.columnTime.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnTime");
                this.columnFromUserName.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "FromUserName");
                this.columnFromUserName.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "FromUserNameColumn");
                this.columnFromUserName.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnFromUserName");
                this.columnToUserName.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "ToUserName");
                this.columnToUserName.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "ToUserNameColumn");
                this.columnToUserName.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnToUserName");
                this.columnMsgType.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "MsgType");
                this.columnMsgType.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "MsgTypeColumn");
                this.columnMsgType.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnMsgType");
                this.columnIsRead.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "IsRead");
                this.columnIsRead.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "IsReadColumn");
                this.columnIsRead.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnIsRead");
                this.columnCreateTime.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "CreateTime");
                this.columnCreateTime.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "CreateTimeColumn");
                this.columnCreateTime.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnCreateTime");
                this.columnContent.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "Content");
                this.columnContent.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "ContentColumn");
                this.columnContent.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnContent");
                this.columnStatus.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "Status");
                this.columnStatus.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "StatusColumn");
                this.columnStatus.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnStatus");
                this.columnImgStatus.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "ImgStatus");
                this.columnImgStatus.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "ImgStatusColumn");
                this.columnImgStatus.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnImgStatus");
                this.columnSource.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "Source");
                this.columnSource.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "SourceColumn");
                this.columnSource.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnSource");
                this.columnLocalId.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "LocalId");
                this.columnLocalId.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "LocalIdColumn");
                this.columnLocalId.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnLocalId");
                this.columnImportId.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "ImportId");
                this.columnImportId.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "ImportIdColumn");
                this.columnImportId.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnImportId");
                this.columnForderId.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "ForderId");
                this.columnForderId.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "ForderIdColumn");
                this.columnForderId.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnForderId");
                this.columnFileName.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "FileName");
                this.columnFileName.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "FileNameColumn");
                this.columnFileName.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnFileName");
                this.columnFileSize.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "FileSize");
                this.columnFileSize.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "FileSizeColumn");
                this.columnFileSize.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnFileSize");
                this.columnUploadProgress.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "UploadProgress");
                this.columnUploadProgress.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "UploadProgressColumn");
                this.columnUploadProgress.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnUploadProgress");
                this.columnRelatedMsgId.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "RelatedMsgId");
                this.columnRelatedMsgId.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "RelatedMsgIdColumn");
                this.columnRelatedMsgId.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnRelatedMsgId");
                this.columnSubMsgType.ExtendedProperties.Add("Generator_ColumnPropNameInRow", "SubMsgType");
                this.columnSubMsgType.ExtendedProperties.Add("Generator_ColumnPropNameInTable", "SubMsgTypeColumn");
                this.columnSubMsgType.ExtendedProperties.Add("Generator_ColumnVarNameInTable", "columnSubMsgType");
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public ChatMessageRow NewChatMessageRow()
            {
                return ((ChatMessageRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder)
            {
                return new ChatMessageRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Type GetRowType()
            {
                return typeof(ChatMessageRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e)
            {
                base.OnRowChanged(e);
                if ((this.ChatMessageRowChanged != null))
                {
                    this.ChatMessageRowChanged(this, new ChatMessageRowChangeEvent(((ChatMessageRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e)
            {
                base.OnRowChanging(e);
                if ((this.ChatMessageRowChanging != null))
                {
                    this.ChatMessageRowChanging(this, new ChatMessageRowChangeEvent(((ChatMessageRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e)
            {
                base.OnRowDeleted(e);
                if ((this.ChatMessageRowDeleted != null))
                {
                    this.ChatMessageRowDeleted(this, new ChatMessageRowChangeEvent(((ChatMessageRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e)
            {
                base.OnRowDeleting(e);
                if ((this.ChatMessageRowDeleting != null))
                {
                    this.ChatMessageRowDeleting(this, new ChatMessageRowChangeEvent(((ChatMessageRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public void RemoveChatMessageRow(ChatMessageRow row)
            {
                this.Rows.Remove(row);
            }
        }
    }
}

#pragma warning restore 1591
