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
            internal void InitVars() {
                this.columnUniqueID = base.Columns["UniqueID"];
                this.columnNewMessageCount = base.Columns["NewMessageCount"];
                this.columnIsShowHead = base.Columns["IsShowHead"];
                this.columnContent = base.Columns["Content"];
                this.columnTime = base.Columns["Time"];
                this.columnChatTimestamp = base.Columns["ChatTimestamp"];
                this.columnMyUniqueID = base.Columns["MyUniqueID"];
                this.columnMyUserName = base.Columns["MyUserName"];
                this.columnMyNickname = base.Columns["MyNickname"];
                this.columnMyWeChatNo = base.Columns["MyWeChatNo"];
                this.columnMyAvatarImageUrl = base.Columns["MyAvatarImageUrl"];
                this.columnDisplayName = base.Columns["DisplayName"];
                this.columnUserName = base.Columns["UserName"];
                this.columnNickname = base.Columns["Nickname"];
                this.columnRemarkName = base.Columns["RemarkName"];
                this.columnWeChatNo = base.Columns["WeChatNo"];
                this.columnChatType = base.Columns["ChatType"];
                this.columnSnsFlag = base.Columns["SnsFlag"];
                this.columnDeleted = base.Columns["Deleted"];
                this.columnStickTag = base.Columns["StickTag"];
                this.columnAvatarImageUrl = base.Columns["AvatarImageUrl"];
                this.columnSex = base.Columns["Sex"];
                this.columnProvince = base.Columns["Province"];
                this.columnCity = base.Columns["City"];
                this.columnContactAddScene = base.Columns["ContactAddScene"];
                this.columnTag = base.Columns["Tag"];
                this.columnLastActiveTimestamp = base.Columns["LastActiveTimestamp"];
                this.columnDeleteTimestamp = base.Columns["DeleteTimestamp"];
                this.columnText = base.Columns["Text"];
            }
        }
    }
}
