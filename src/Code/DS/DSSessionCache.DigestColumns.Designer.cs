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
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class ChatSessionDataTable : global::System.Data.TypedTableBase<ChatSessionRow> {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void InitVars() {
                this.columnStrUsrName = ((global::System.Data.DataColumn)(this.Columns["StrUsrName"]));
                this.columnTitle = ((global::System.Data.DataColumn)(this.Columns["Title"]));
                this.columnSynchronous = ((global::System.Data.DataColumn)(this.Columns["Synchronous"]));
                this.columnDigest = ((global::System.Data.DataColumn)(this.Columns["Digest"]));
                this.columnStrContent = ((global::System.Data.DataColumn)(this.Columns["StrContent"]));
                this.columnDtCreateTime = ((global::System.Data.DataColumn)(this.Columns["DtCreateTime"]));
                this.columnUnRead = ((global::System.Data.DataColumn)(this.Columns["UnRead"]));
                this.columnAtMe = ((global::System.Data.DataColumn)(this.Columns["AtMe"]));
                this.columnSld_MD5 = ((global::System.Data.DataColumn)(this.Columns["Sld_MD5"]));
                this.columnStrLocationX = ((global::System.Data.DataColumn)(this.Columns["StrLocationX"]));
                this.columnStrLocationY = ((global::System.Data.DataColumn)(this.Columns["StrLocationY"]));
                this.columnTitle2 = ((global::System.Data.DataColumn)(this.Columns["Title2"]));
                this.columnSrvStatus = ((global::System.Data.DataColumn)(this.Columns["SrvStatus"]));
                this.columnNickName = ((global::System.Data.DataColumn)(this.Columns["NickName"]));
                this.columnHeadImgUrl = ((global::System.Data.DataColumn)(this.Columns["HeadImgUrl"]));
                this.columnContactType = ((global::System.Data.DataColumn)(this.Columns["ContactType"]));
                this.columnTop = ((global::System.Data.DataColumn)(this.Columns["Top"]));
                this.columnHasLNLastMsg = ((global::System.Data.DataColumn)(this.Columns["HasLNLastMsg"]));
                this.columnHasMyAt = ((global::System.Data.DataColumn)(this.Columns["HasMyAt"]));
                this.columnAtMeString = ((global::System.Data.DataColumn)(this.Columns["AtMeString"]));
                this.columnAtAll = ((global::System.Data.DataColumn)(this.Columns["AtAll"]));
                this.columnAtAllString = ((global::System.Data.DataColumn)(this.Columns["AtAllString"]));
                this.columnSid = ((global::System.Data.DataColumn)(this.Columns["Sid"]));
                this.columnSessionTag = ((global::System.Data.DataColumn)(this.Columns["SessionTag"]));
                this.columnCreateTime = ((global::System.Data.DataColumn)(this.Columns["CreateTime"]));
                this.columnShowVal = ((global::System.Data.DataColumn)(this.Columns["ShowVal"]));
                this.columnProtectRead = ((global::System.Data.DataColumn)(this.Columns["ProtectRead"]));
                this.columnProtectDeadtime = ((global::System.Data.DataColumn)(this.Columns["ProtectDeadtime"]));
                this.columnProtectDeadline = ((global::System.Data.DataColumn)(this.Columns["ProtectDeadline"]));
                this.columnSessionShowMute = ((global::System.Data.DataColumn)(this.Columns["SessionShowMute"]));
                this.columnMuteNotDistrub = ((global::System.Data.DataColumn)(this.Columns["MuteNotDistrub"]));
                this.columnSendingMsgID = ((global::System.Data.DataColumn)(this.Columns["SendingMsgID"]));
                this.columnIDRB = ((global::System.Data.DataColumn)(this.Columns["IDRB"]));
                this.columnCountType = ((global::System.Data.DataColumn)(this.Columns["CountType"]));
                this.columnCountTitle = ((global::System.Data.DataColumn)(this.Columns["CountTitle"]));
                this.columnBankRechargeOperator = ((global::System.Data.DataColumn)(this.Columns["BankRechargeOperator"]));
                this.columnPaySubType = ((global::System.Data.DataColumn)(this.Columns["PaySubType"]));
                this.columnBankWithdrawQueryid = ((global::System.Data.DataColumn)(this.Columns["BankWithdrawQueryid"]));
                this.columnBankCardTailNum = ((global::System.Data.DataColumn)(this.Columns["BankCardTailNum"]));
                this.columnBankCardTailNumDesc = ((global::System.Data.DataColumn)(this.Columns["BankCardTailNumDesc"]));
                this.columnBankCardType = ((global::System.Data.DataColumn)(this.Columns["BankCardType"]));
                this.columnCardIndex = ((global::System.Data.DataColumn)(this.Columns["CardIndex"]));
                this.columnPurpose = ((global::System.Data.DataColumn)(this.Columns["Purpose"]));
                this.columnSubPurpose = ((global::System.Data.DataColumn)(this.Columns["SubPurpose"]));
                this.columnBankErrText = ((global::System.Data.DataColumn)(this.Columns["BankErrText"]));
                this.columnMixBankInner = ((global::System.Data.DataColumn)(this.Columns["MixBankInner"]));
                this.columnErrMsg = ((global::System.Data.DataColumn)(this.Columns["ErrMsg"]));
                this.columnMixBankHelp = ((global::System.Data.DataColumn)(this.Columns["MixBankHelp"]));
                this.columnReaderTypes = ((global::System.Data.DataColumn)(this.Columns["ReaderTypes"]));
                this.columnStrFirstPY = ((global::System.Data.DataColumn)(this.Columns["StrFirstPY"]));
                this.columnAlias = ((global::System.Data.DataColumn)(this.Columns["Alias"]));
                this.columnLogLocation = ((global::System.Data.DataColumn)(this.Columns["LogLocation"]));
                this.columnHasRead = ((global::System.Data.DataColumn)(this.Columns["HasRead"]));
                this.columnCountryCode = ((global::System.Data.DataColumn)(this.Columns["CountryCode"]));
                this.columnProvince = ((global::System.Data.DataColumn)(this.Columns["Province"]));
                this.columnCity = ((global::System.Data.DataColumn)(this.Columns["City"]));
                this.columnAlbumFlag = ((global::System.Data.DataColumn)(this.Columns["AlbumFlag"]));
                this.columnAlbumStyle = ((global::System.Data.DataColumn)(this.Columns["AlbumStyle"]));
                this.columnSign = ((global::System.Data.DataColumn)(this.Columns["Sign"]));
                this.columnExtFlag = ((global::System.Data.DataColumn)(this.Columns["ExtFlag"]));
                this.columnAddContactScene = ((global::System.Data.DataColumn)(this.Columns["AddContactScene"]));
                this.columnMyShopFlag = ((global::System.Data.DataColumn)(this.Columns["MyShopFlag"]));
                this.columnHttpsHeadImgUrl = ((global::System.Data.DataColumn)(this.Columns["HttpsHeadImgUrl"]));
                this.columnWeiXinHao = ((global::System.Data.DataColumn)(this.Columns["WeiXinHao"]));
                this.columnFriendStatus = ((global::System.Data.DataColumn)(this.Columns["FriendStatus"]));
                this.columnLNFlag = ((global::System.Data.DataColumn)(this.Columns["LNFlag"]));
                this.columnPinYin = ((global::System.Data.DataColumn)(this.Columns["PinYin"]));
                this.columnRemarkName = ((global::System.Data.DataColumn)(this.Columns["RemarkName"]));
                this.columnMsgGroup = ((global::System.Data.DataColumn)(this.Columns["MsgGroup"]));
            }
        }
    }
}
#pragma warning restore 1591
