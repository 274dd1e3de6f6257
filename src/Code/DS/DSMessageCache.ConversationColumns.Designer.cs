namespace WCClient.Code.DS {
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("DSMessageCache")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class DSMessageCache : global::System.Data.DataSet {
        
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class ChatMessageDataTable : global::System.Data.TypedTableBase<ChatMessageRow> {
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            private void InitChatMessageColumns() {
                this.columnid = new global::System.Data.DataColumn("id", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnid);
                this.columncontent = new global::System.Data.DataColumn("content", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncontent);
                this.columnisSplit = new global::System.Data.DataColumn("isSplit", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnisSplit);
                this.columnmarkid = new global::System.Data.DataColumn("markid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmarkid);
                this.columntype = new global::System.Data.DataColumn("type", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntype);
                this.columnisActionMsg = new global::System.Data.DataColumn("isActionMsg", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnisActionMsg);
                this.columntoUser = new global::System.Data.DataColumn("toUser", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntoUser);
                this.columnfromUser = new global::System.Data.DataColumn("fromUser", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfromUser);
                this.columnconversationUser = new global::System.Data.DataColumn("conversationUser", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnconversationUser);
                this.columnloginUser = new global::System.Data.DataColumn("loginUser", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnloginUser);
                this.columncreateTime = new global::System.Data.DataColumn("createTime", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncreateTime);
                this.columnreceiveTime = new global::System.Data.DataColumn("receiveTime", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnreceiveTime);
                this.columnupdateTime = new global::System.Data.DataColumn("updateTime", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnupdateTime);
                this.columnisDelete = new global::System.Data.DataColumn("isDelete", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnisDelete);
                this.columnisSend = new global::System.Data.DataColumn("isSend", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnisSend);
                this.columnisRead = new global::System.Data.DataColumn("isRead", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnisRead);
                this.columnisReadSelf = new global::System.Data.DataColumn("isReadSelf", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnisReadSelf);
                this.columnisNew = new global::System.Data.DataColumn("isNew", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnisNew);
                this.columnErrCode = new global::System.Data.DataColumn("ErrCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnErrCode);
                this.columnisSilence = new global::System.Data.DataColumn("isSilence", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnisSilence);
                this.columnisVisibleWhenSilence = new global::System.Data.DataColumn("isVisibleWhenSilence", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnisVisibleWhenSilence);
                this.columnillegalType = new global::System.Data.DataColumn("illegalType", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnillegalType);
                this.columnseid = new global::System.Data.DataColumn("seid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnseid);
                this.columnservertime = new global::System.Data.DataColumn("servertime", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnservertime);
                this.columnmrmsgid = new global::System.Data.DataColumn("mrmsgid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmrmsgid);
                this.columnmrSvrid = new global::System.Data.DataColumn("mrSvrid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmrSvrid);
                this.columnmrSeid = new global::System.Data.DataColumn("mrSeid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmrSeid);
                this.columnmrTime = new global::System.Data.DataColumn("mrTime", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmrTime);
                this.columnmrFrom = new global::System.Data.DataColumn("mrFrom", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmrFrom);
                this.columnisHistory = new global::System.Data.DataColumn("isHistory", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnisHistory);
                this.columnsubType = new global::System.Data.DataColumn("subType", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsubType);
                this.columnemail = new global::System.Data.DataColumn("email", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnemail);
                this.columnmid = new global::System.Data.DataColumn("mid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmid);
                this.constraint1 = new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnid}, true);
                this.Constraints.Add(this.constraint1);
                this.columnid.AllowDBNull = false;
                this.columnid.Unique = true;
                this.columnid.AutoIncrement = true;
                this.columncontent.AllowDBNull = false;
                this.columncontent.DefaultValue = global::System.DBNull.Value;
                this.columncontent.MaxLength = 0;
                this.columnisSplit.AllowDBNull = false;
                this.columnmarkid.AllowDBNull = false;
                this.columnmarkid.DefaultValue = global::System.DBNull.Value;
                this.columnmarkid.MaxLength = 0;
                this.columntype.AllowDBNull = false;
                this.columntype.DefaultValue = global::System.DBNull.Value;
                this.columntype.MaxLength = 0;
                this.columnisActionMsg.AllowDBNull = false;
                this.columntoUser.AllowDBNull = false;
                this.columntoUser.DefaultValue = global::System.DBNull.Value;
                this.columntoUser.MaxLength = 0;
                this.columnfromUser.AllowDBNull = false;
                this.columnfromUser.DefaultValue = global::System.DBNull.Value;
                this.columnfromUser.MaxLength = 0;
                this.columnconversationUser.AllowDBNull = false;
                this.columnconversationUser.DefaultValue = global::System.DBNull.Value;
                this.columnconversationUser.MaxLength = 0;
                this.columnloginUser.AllowDBNull = false;
                this.columnloginUser.DefaultValue = global::System.DBNull.Value;
                this.columnloginUser.MaxLength = 0;
                this.columncreateTime.AllowDBNull = false;
                this.columncreateTime.MaxLength = 0;
                this.columnreceiveTime.AllowDBNull = false;
                this.columnreceiveTime.MaxLength = 0;
                this.columnupdateTime.AllowDBNull = false;
                this.columnupdateTime.MaxLength = 0;
                this.columnisDelete.AllowDBNull = false;
                this.columnisSend.AllowDBNull = false;
                this.columnisRead.AllowDBNull = false;
                this.columnisReadSelf.AllowDBNull = false;
                this.columnisNew.AllowDBNull = false;
                this.columnErrCode.AllowDBNull = false;
                this.columnisSilence.AllowDBNull = false;
                this.columnisVisibleWhenSilence.AllowDBNull = false;
                this.columnillegalType.AllowDBNull = false;
                this.columnseid.AllowDBNull = false;
                this.columnseid.DefaultValue = global::System.DBNull.Value;
                this.columnseid.MaxLength = 0;
                this.columnservertime.AllowDBNull = false;
                this.columnservertime.MaxLength = 0;
                this.columnmrmsgid.AllowDBNull = false;
                this.columnmrmsgid.DefaultValue = global::System.DBNull.Value;
                this.columnmrmsgid.MaxLength = 0;
                this.columnmrSvrid.AllowDBNull = false;
                this.columnmrSvrid.DefaultValue = global::System.DBNull.Value;
                this.columnmrSvrid.MaxLength = 0;
                this.columnmrSeid.AllowDBNull = false;
                this.columnmrSeid.DefaultValue = global::System.DBNull.Value;
                this.columnmrSeid.MaxLength = 0;
                this.columnmrTime.AllowDBNull = false;
                this.columnmrTime.DefaultValue = global::System.DBNull.Value;
                this.columnmrTime.MaxLength = 0;
                this.columnmrFrom.AllowDBNull = false;
                this.columnmrFrom.DefaultValue = global::System.DBNull.Value;
                this.columnmrFrom.MaxLength = 0;
                this.columnisHistory.AllowDBNull = false;
                this.columnsubType.AllowDBNull = false;
                this.columnemail.AllowDBNull = false;
                this.columnemail.DefaultValue = global::System.DBNull.Value;
                this.columnemail.MaxLength = 0;
                this.columnmid.AllowDBNull = false;
                this.columnmid.DefaultValue = global::System.DBNull.Value;
                this.columnmid.MaxLength = 0;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public ChatMessageRow NewChatMessageRow() {
                return ((ChatMessageRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ChatMessageRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Type GetRowType() {
                return typeof(ChatMessageRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.ChatMessageRowChanged != null)) {
                    this.ChatMessageRowChanged(this, new ChatMessageRowChangeEvent(((ChatMessageRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.ChatMessageRowChanging != null)) {
                    this.ChatMessageRowChanging(this, new ChatMessageRowChangeEvent(((ChatMessageRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.ChatMessageRowDeleted != null)) {
                    this.ChatMessageRowDeleted(this, new ChatMessageRowChangeEvent(((ChatMessageRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.ChatMessageRowDeleting != null)) {
                    this.ChatMessageRowDeleting(this, new ChatMessageRowChangeEvent(((ChatMessageRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public void RemoveChatMessageRow(ChatMessageRow row) {
                this.Rows.Remove(row);
            }
        }
    }
}
