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

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class ChatSessionDataTable : global::System.Data.TypedTableBase<ChatSessionRow> {

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            private void InitClass() {
                this._userDataColumn = new global::System.Data.DataColumn("User", global::System.Type.GetType("System.Int64"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._userDataColumn);
                this._userNameDataColumn = new global::System.Data.DataColumn("UserName", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._userNameDataColumn);
                this._userAccountDataColumn = new global::System.Data.DataColumn("UserAccount", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._userAccountDataColumn);
                this._mobileDataColumn = new global::System.Data.DataColumn("Mobile", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._mobileDataColumn);
                this._emailDataColumn = new global::System.Data.DataColumn("Email", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._emailDataColumn);
                this._passwordDataColumn = new global::System.Data.DataColumn("Password", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._passwordDataColumn);
                this._lastLoginPasswordDataColumn = new global::System.Data.DataColumn("LastLoginPassword", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._lastLoginPasswordDataColumn);
                this._statusDataColumn = new global::System.Data.DataColumn("Status", global::System.Type.GetType("System.Int32"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._statusDataColumn);
                this._departmentDataColumn = new global::System.Data.DataColumn("Department", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._departmentDataColumn);
                this._rtxDataColumn = new global::System.Data.DataColumn("Rtx", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._rtxDataColumn);
                this._rtxRegDataColumn = new global::System.Data.DataColumn("RtxReg", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._rtxRegDataColumn);
                this._rtxRemarkDataColumn = new global::System.Data.DataColumn("RtxRemark", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._rtxRemarkDataColumn);
                this._logDateDataColumn = new global::System.Data.DataColumn("LogDate", global::System.Type.GetType("System.DateTime"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._logDateDataColumn);
                this._toUserNameDataColumn = new global::System.Data.DataColumn("ToUserName", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._toUserNameDataColumn);
                this._sendStatusDataColumn = new global::System.Data.DataColumn("SendStatus", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._sendStatusDataColumn);
                this._sendErrorDataColumn = new global::System.Data.DataColumn("SendError", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._sendErrorDataColumn);
                this._sendTypeDataColumn = new global::System.Data.DataColumn("SendType", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._sendTypeDataColumn);
                this._fromTypeDataColumn = new global::System.Data.DataColumn("FromType", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._fromTypeDataColumn);
                this._fromScenesDataColumn = new global::System.Data.DataColumn("FromScenes", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._fromScenesDataColumn);
                this._contentTypeDataColumn = new global::System.Data.DataColumn("ContentType", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._contentTypeDataColumn);
                this._isReadDataColumn = new global::System.Data.DataColumn("IsRead", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._isReadDataColumn);
                this._msgLocalIdDataColumn = new global::System.Data.DataColumn("MsgLocalId", global::System.Type.GetType("System.Int64"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._msgLocalIdDataColumn);
                this._strTalkerDataColumn = new global::System.Data.DataColumn("StrTalker", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._strTalkerDataColumn);
                this._contentDataColumn = new global::System.Data.DataColumn("Content", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._contentDataColumn);
                this._otherContentDataColumn = new global::System.Data.DataColumn("OtherContent", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._otherContentDataColumn);
                this._msgSvrIdDataColumn = new global::System.Data.DataColumn("MsgSvrId", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._msgSvrIdDataColumn);
                this._imgPathDataColumn = new global::System.Data.DataColumn("ImgPath", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._imgPathDataColumn);
                this._firstDataColumn = new global::System.Data.DataColumn("First", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._firstDataColumn);
                this._groupNameDataColumn = new global::System.Data.DataColumn("GroupName", global::System.Type.GetType("System.String"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._groupNameDataColumn);
                this._sendDateTimeDataColumn = new global::System.Data.DataColumn("SendDateTime", global::System.Type.GetType("System.DateTime"), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this._sendDateTimeDataColumn);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this._userDataColumn}, true));
                this._userDataColumn.AllowDBNull = false;
                this._userDataColumn.Unique = true;
                this._userNameDataColumn.AllowDBNull = false;
                this._userAccountDataColumn.AllowDBNull = false;
                this._mobileDataColumn.AllowDBNull = false;
                this._emailDataColumn.AllowDBNull = false;
                this._passwordDataColumn.AllowDBNull = false;
                this._lastLoginPasswordDataColumn.AllowDBNull = false;
                this._statusDataColumn.AllowDBNull = false;
                this._logDateDataColumn.AllowDBNull = false;
                this._toUserNameDataColumn.AllowDBNull = false;
                this._sendStatusDataColumn.AllowDBNull = false;
                this._sendErrorDataColumn.AllowDBNull = false;
                this._sendTypeDataColumn.AllowDBNull = false;
                this._fromTypeDataColumn.AllowDBNull = false;
                this._fromScenesDataColumn.AllowDBNull = false;
                this._contentTypeDataColumn.AllowDBNull = false;
                this._isReadDataColumn.AllowDBNull = false;
                this._msgLocalIdDataColumn.AllowDBNull = false;
                this._strTalkerDataColumn.AllowDBNull = false;
                this._contentDataColumn.AllowDBNull = false;
                this._otherContentDataColumn.AllowDBNull = false;
                this._msgSvrIdDataColumn.AllowDBNull = false;
                this._imgPathDataColumn.AllowDBNull = false;
                this._firstDataColumn.AllowDBNull = false;
                this._groupNameDataColumn.AllowDBNull = false;
                this._sendDateTimeDataColumn.AllowDBNull = false;
            }
        }
    }
}
