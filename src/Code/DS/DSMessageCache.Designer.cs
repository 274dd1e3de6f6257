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
            private void InitClass() {
                this.columnlocalId = new global::System.Data.DataColumn("localId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnlocalId);
                this.columnMsgId = new global::System.Data.DataColumn("MsgId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMsgId);
                this.columnMsgType = new global::System.Data.DataColumn("MsgType", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMsgType);
                this.columnWxid = new global::System.Data.DataColumn("Wxid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWxid);
                this.columnSender = new global::System.Data.DataColumn("Sender", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSender);
                this.columnNickName = new global::System.Data.DataColumn("NickName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNickName);
                this.columnHeadImgUrl = new global::System.Data.DataColumn("HeadImgUrl", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHeadImgUrl);
                this.columnContent = new global::System.Data.DataColumn("Content", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnContent);
                this.columnRaw = new global::System.Data.DataColumn("Raw", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRaw);
                this.columnFetchingJD = new global::System.Data.DataColumn("FetchingJD", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFetchingJD);
                this.columnSendTime = new global::System.Data.DataColumn("SendTime", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSendTime);
                this.columnProcessType = new global::System.Data.DataColumn("ProcessType", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProcessType);
                this.columnIsAllerror = new global::System.Data.DataColumn("IsAllerror", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsAllerror);
                this.columnCreateTime = new global::System.Data.DataColumn("CreateTime", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreateTime);
                this.columnMMImgPath = new global::System.Data.DataColumn("MMImgPath", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMMImgPath);
                this.columnIsPayed = new global::System.Data.DataColumn("IsPayed", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsPayed);
                this.columnMMPayMsgInfo = new global::System.Data.DataColumn("MMPayMsgInfo", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMMPayMsgInfo);
                this.columnMMPaySubType = new global::System.Data.DataColumn("MMPaySubType", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMMPaySubType);
                this.columnMMSenderUserName = new global::System.Data.DataColumn("MMSenderUserName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMMSenderUserName);
                this.columnMMDisplayMessageContent = new global::System.Data.DataColumn("MMDisplayMessageContent", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMMDisplayMessageContent);
                this.columnMMIsSend = new global::System.Data.DataColumn("MMIsSend", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMMIsSend);
                this.columnXmlData = new global::System.Data.DataColumn("XmlData", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnXmlData);
                this.columnAppend = new global::System.Data.DataColumn("Append", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAppend);
                this.columnMD5 = new global::System.Data.DataColumn("MD5", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMD5);
                this.columnShaping = new global::System.Data.DataColumn("Shaping", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnShaping);
                this.columnTranslation = new global::System.Data.DataColumn("Translation", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTranslation);
                this.columnCDNMidImgUrl = new global::System.Data.DataColumn("CDNMidImgUrl", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCDNMidImgUrl);
                this.columnCDNBigImgUrl = new global::System.Data.DataColumn("CDNBigImgUrl", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCDNBigImgUrl);
                this.columnFlowId = new global::System.Data.DataColumn("FlowId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFlowId);
                this.columnMMActualUserName = new global::System.Data.DataColumn("MMActualUserName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMMActualUserName);
                this.columnMMActualNickName = new global::System.Data.DataColumn("MMActualNickName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMMActualNickName);
                this.columnMMPeerUserName = new global::System.Data.DataColumn("MMPeerUserName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMMPeerUserName);
                this.columnMMPeerNickName = new global::System.Data.DataColumn("MMPeerNickName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMMPeerNickName);
                this.columnMMCreateChatRoomNickName = new global::System.Data.DataColumn("MMCreateChatRoomNickName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMMCreateChatRoomNickName);
                this.columnTag = new global::System.Data.DataColumn("Tag", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTag);
                this.columnRenderFlag = new global::System.Data.DataColumn("RenderFlag", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRenderFlag);
                this.columnMMFailReason = new global::System.Data.DataColumn("MMFailReason", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMMFailReason);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnlocalId}, true));
                this.columnlocalId.AllowDBNull = false;
                this.columnlocalId.ReadOnly = true;
                this.columnMsgId.DefaultValue = ((int)(0));
                this.columnMsgType.DefaultValue = ((int)(0));
                this.columnFetchingJD.DefaultValue = ((int)(-1));
                this.columnSendTime.DefaultValue = ((int)(0));
                this.columnProcessType.DefaultValue = ((int)(0));
                this.columnCreateTime.DefaultValue = ((int)(0));
                this.columnIsPayed.DefaultValue = ((int)(0));
                this.columnMMIsSend.DefaultValue = ((int)(0));
                this.columnShaping.DefaultValue = ((int)(0));
                this.columnRenderFlag.DefaultValue = ((int)(0));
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
#pragma warning restore 1591
