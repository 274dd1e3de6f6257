namespace WCClient.Code.DS {
    using System;
    
    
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
            internal void InitChatSessionColumns() {
                this.columnLocalId = ((global::System.Data.DataColumn)(base.Columns["LocalId"]));
                this.columnUserName = ((global::System.Data.DataColumn)(base.Columns["UserName"]));
                this.columnNickName = ((global::System.Data.DataColumn)(base.Columns["NickName"]));
                this.columnConRemark = ((global::System.Data.DataColumn)(base.Columns["ConRemark"]));
                this.columnConRemarkPYQuanPin = ((global::System.Data.DataColumn)(base.Columns["ConRemarkPYQuanPin"]));
                this.columnConRemarkPYShort = ((global::System.Data.DataColumn)(base.Columns["ConRemarkPYShort"]));
                this.columnImgBuf = ((global::System.Data.DataColumn)(base.Columns["ImgBuf"]));
                this.columnBigHeadImgUrl = ((global::System.Data.DataColumn)(base.Columns["BigHeadImgUrl"]));
                this.columnSmallHeadImgUrl = ((global::System.Data.DataColumn)(base.Columns["SmallHeadImgUrl"]));
                this.columnPYInitial = ((global::System.Data.DataColumn)(base.Columns["PYInitial"]));
                this.columnQuanPin = ((global::System.Data.DataColumn)(base.Columns["QuanPin"]));
                this.columnSex = ((global::System.Data.DataColumn)(base.Columns["Sex"]));
                this.columnCapital = ((global::System.Data.DataColumn)(base.Columns["Capital"]));
                this.columnStarFriend = ((global::System.Data.DataColumn)(base.Columns["StarFriend"]));
                this.columnPhoneNumBuf = ((global::System.Data.DataColumn)(base.Columns["PhoneNumBuf"]));
                this.columnRemark = ((global::System.Data.DataColumn)(base.Columns["Remark"]));
                this.columnRemarkPYQuanPin = ((global::System.Data.DataColumn)(base.Columns["RemarkPYQuanPin"]));
                this.columnRemarkPYShort = ((global::System.Data.DataColumn)(base.Columns["RemarkPYShort"]));
                this.columnDisplayName = ((global::System.Data.DataColumn)(base.Columns["DisplayName"]));
                this.columnChatRoomNotify = ((global::System.Data.DataColumn)(base.Columns["ChatRoomNotify"]));
                this.columnChatRoomId = ((global::System.Data.DataColumn)(base.Columns["ChatRoomId"]));
                this.columnDeletedChatRoomMemList = ((global::System.Data.DataColumn)(base.Columns["DeletedChatRoomMemList"]));
                this.columnEncryptChatRoomId = ((global::System.Data.DataColumn)(base.Columns["EncryptChatRoomId"]));
                this.columnVerifyFlag = ((global::System.Data.DataColumn)(base.Columns["VerifyFlag"]));
                this.columnContactType = ((global::System.Data.DataColumn)(base.Columns["ContactType"]));
                this.columnCity = ((global::System.Data.DataColumn)(base.Columns["City"]));
                this.columnCountry = ((global::System.Data.DataColumn)(base.Columns["Country"]));
                this.columnProvince = ((global::System.Data.DataColumn)(base.Columns["Province"]));
                this.columnSignature = ((global::System.Data.DataColumn)(base.Columns["Signature"]));
                this.columnAlias = ((global::System.Data.DataColumn)(base.Columns["Alias"]));
                this.columnLabelList = ((global::System.Data.DataColumn)(base.Columns["LabelList"]));
                this.columnRemarkImg1 = ((global::System.Data.DataColumn)(base.Columns["RemarkImg1"]));
                this.columnExtFlag = ((global::System.Data.DataColumn)(base.Columns["ExtFlag"]));
                this.columnCustomizedInfo = ((global::System.Data.DataColumn)(base.Columns["CustomizedInfo"]));
                this.columnRemarkImg2 = ((global::System.Data.DataColumn)(base.Columns["RemarkImg2"]));
                this.columnCreateTime = ((global::System.Data.DataColumn)(base.Columns["CreateTime"]));
                this.columnSnsFlag = ((global::System.Data.DataColumn)(base.Columns["SnsFlag"]));
                this.columnRemarkDes = ((global::System.Data.DataColumn)(base.Columns["RemarkDes"]));
                this.columnChatRoomMemList = ((global::System.Data.DataColumn)(base.Columns["ChatRoomMemList"]));
                this.columnMemberCount = ((global::System.Data.DataColumn)(base.Columns["MemberCount"]));
                this.columnRawColContact = ((global::System.Data.DataColumn)(base.Columns["RawColContact"]));
                this.columnChatRoomCategory = ((global::System.Data.DataColumn)(base.Columns["ChatRoomCategory"]));
                this.columnChatRoomOwner = ((global::System.Data.DataColumn)(base.Columns["ChatRoomOwner"]));
                this.columnAdminChatRoomMemList = ((global::System.Data.DataColumn)(base.Columns["AdminChatRoomMemList"]));
                this.columnChatRoomOptimizeDesc = ((global::System.Data.DataColumn)(base.Columns["ChatRoomOptimizeDesc"]));
                this.columnChatRoomStatus = ((global::System.Data.DataColumn)(base.Columns["ChatRoomStatus"]));
                this.columnMaxMemberCount = ((global::System.Data.DataColumn)(base.Columns["MaxMemberCount"]));
                this.columnChatRoomOptimizeInfo = ((global::System.Data.DataColumn)(base.Columns["ChatRoomOptimizeInfo"]));
                this.columnTaskList = ((global::System.Data.DataColumn)(base.Columns["TaskList"]));
                this.columnChatRoomMemListExtInfo = ((global::System.Data.DataColumn)(base.Columns["ChatRoomMemListExtInfo"]));
                this.columnHasChatRoomMigrateContacts = ((global::System.Data.DataColumn)(base.Columns["HasChatRoomMigrateContacts"]));
                this.columnSnsUserInfo = ((global::System.Data.DataColumn)(base.Columns["SnsUserInfo"]));
                this.columnChatRoomOwner2Wxid = ((global::System.Data.DataColumn)(base.Columns["ChatRoomOwner2Wxid"]));
                this.columnAdminChatRoom2WxidMemList = ((global::System.Data.DataColumn)(base.Columns["AdminChatRoom2WxidMemList"]));
                this.columnAntiSpamTicket = ((global::System.Data.DataColumn)(base.Columns["AntiSpamTicket"]));
                this.columnCertificationFlag = ((global::System.Data.DataColumn)(base.Columns["CertificationFlag"]));
                this.columnCertificationBuff = ((global::System.Data.DataColumn)(base.Columns["CertificationBuff"]));
                this.columnBrandList = ((global::System.Data.DataColumn)(base.Columns["BrandList"]));
                this.columnChatroomMaxMemberCount = ((global::System.Data.DataColumn)(base.Columns["ChatroomMaxMemberCount"]));
            }
        }
    }
}
#pragma warning restore 1591
