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
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class ChatSessionDataTable : global::System.Data.TypedTableBase<ChatSessionRow> {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void InitClass() {
                this.columnSessionId = new global::System.Data.DataColumn("SessionId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSessionId);
                this.columnTitle = new global::System.Data.DataColumn("Title", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTitle);
                this.columnCreateTime = new global::System.Data.DataColumn("CreateTime", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreateTime);
                this.columnIsPin = new global::System.Data.DataColumn("IsPin", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsPin);
                this.columnLastChatTime = new global::System.Data.DataColumn("LastChatTime", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastChatTime);
                this.columnLastChatDetail = new global::System.Data.DataColumn("LastChatDetail", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastChatDetail);
                this.columnLogo = new global::System.Data.DataColumn("Logo", typeof(byte[]), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLogo);
                this.columnLogoBig = new global::System.Data.DataColumn("LogoBig", typeof(byte[]), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLogoBig);
                this.columnType = new global::System.Data.DataColumn("Type", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnType);
                this.columnUserNum = new global::System.Data.DataColumn("UserNum", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserNum);
                this.columnChatroomID = new global::System.Data.DataColumn("ChatroomID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnChatroomID);
                this.columnGroupTag = new global::System.Data.DataColumn("GroupTag", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupTag);
                this.columnIsAtMe = new global::System.Data.DataColumn("IsAtMe", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsAtMe);
                this.columnMentionMessageId = new global::System.Data.DataColumn("MentionMessageId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMentionMessageId);
                this.columnNickname = new global::System.Data.DataColumn("Nickname", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNickname);
                this.columnAlias = new global::System.Data.DataColumn("Alias", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAlias);
                this.columnWxid = new global::System.Data.DataColumn("Wxid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWxid);
                this.columnGroupRemark = new global::System.Data.DataColumn("GroupRemark", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupRemark);
                this.columnMessageId = new global::System.Data.DataColumn("MessageId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMessageId);
                this.columnRedPointType = new global::System.Data.DataColumn("RedPointType", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRedPointType);
                this.columnRedPointNum = new global::System.Data.DataColumn("RedPointNum", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRedPointNum);
                this.columnIsMessageMute = new global::System.Data.DataColumn("IsMessageMute", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsMessageMute);
                this.columnRemark = new global::System.Data.DataColumn("Remark", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRemark);
                this.columnRemarkPYInitial = new global::System.Data.DataColumn("RemarkPYInitial", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRemarkPYInitial);
                this.columnRemarkQuanPin = new global::System.Data.DataColumn("RemarkQuanPin", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRemarkQuanPin);
                this.columnPYInitial = new global::System.Data.DataColumn("PYInitial", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPYInitial);
                this.columnQuanPin = new global::System.Data.DataColumn("QuanPin", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuanPin);
                this.columnLastDisplayTime = new global::System.Data.DataColumn("LastDisplayTime", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastDisplayTime);
                this.columnContactLastUpdatedTime = new global::System.Data.DataColumn("ContactLastUpdatedTime", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnContactLastUpdatedTime);
                this.columnRemarkPYFull = new global::System.Data.DataColumn("RemarkPYFull", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRemarkPYFull);
                this.columnHeadImgUrl = new global::System.Data.DataColumn("HeadImgUrl", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHeadImgUrl);
                this.columnPYFull = new global::System.Data.DataColumn("PYFull", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPYFull);
                this.columniContactFlag = new global::System.Data.DataColumn("iContactFlag", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columniContactFlag);
                this.columnDeleteFlag = new global::System.Data.DataColumn("DeleteFlag", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDeleteFlag);
                this.columnSerializeXmlBytes = new global::System.Data.DataColumn("SerializeXmlBytes", typeof(byte[]), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSerializeXmlBytes);
                this.columnChatRoomNickname = new global::System.Data.DataColumn("ChatRoomNickname", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnChatRoomNickname);
                this.columnChatRoomNoticeVersion = new global::System.Data.DataColumn("ChatRoomNoticeVersion", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnChatRoomNoticeVersion);
                this.columnChatRoomNotice = new global::System.Data.DataColumn("ChatRoomNotice", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnChatRoomNotice);
                this.columnIsShowNotice = new global::System.Data.DataColumn("IsShowNotice", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsShowNotice);
                this.columnMemberLimit = new global::System.Data.DataColumn("MemberLimit", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMemberLimit);
                this.columnIsColseInviteChatRoom = new global::System.Data.DataColumn("IsColseInviteChatRoom", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsColseInviteChatRoom);
                this.columnIsAnnouncementMobileMenu = new global::System.Data.DataColumn("IsAnnouncementMobileMenu", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsAnnouncementMobileMenu);
                this.columnIsChatroomCommitMember = new global::System.Data.DataColumn("IsChatroomCommitMember", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsChatroomCommitMember);
                this.columnIsHideMessage = new global::System.Data.DataColumn("IsHideMessage", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsHideMessage);
                this.columnIsShareRoomCard = new global::System.Data.DataColumn("IsShareRoomCard", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsShareRoomCard);
                this.columnChatRoomOwner = new global::System.Data.DataColumn("ChatRoomOwner", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnChatRoomOwner);
                this.columnChatRoomDataBuffer = new global::System.Data.DataColumn("ChatRoomDataBuffer", typeof(byte[]), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnChatRoomDataBuffer);
                this.columnSKeyBuf = new global::System.Data.DataColumn("SKeyBuf", typeof(byte[]), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSKeyBuf);
                this.columnSessionBuf = new global::System.Data.DataColumn("SessionBuf", typeof(byte[]), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSessionBuf);
                this.columnDeviceId = new global::System.Data.DataColumn("DeviceId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDeviceId);
                this.columnEmail = new global::System.Data.DataColumn("Email", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEmail);
                this.columnPhone = new global::System.Data.DataColumn("Phone", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPhone);
                this.columnCountry = new global::System.Data.DataColumn("Country", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCountry);
                this.columnProvince = new global::System.Data.DataColumn("Province", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProvince);
                this.columnCity = new global::System.Data.DataColumn("City", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCity);
                this.columnSign = new global::System.Data.DataColumn("Sign", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSign);
                this.columnCountFriendCircleNotViewed = new global::System.Data.DataColumn("CountFriendCircleNotViewed", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCountFriendCircleNotViewed);
                this.columnFriendCircleLastUpdatedTime = new global::System.Data.DataColumn("FriendCircleLastUpdatedTime", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFriendCircleLastUpdatedTime);
                this.columnRemendMediaId = new global::System.Data.DataColumn("RemendMediaId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRemendMediaId);
                this.columnGender = new global::System.Data.DataColumn("Gender", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGender);
                this.columnReceiveMsgStatus = new global::System.Data.DataColumn("ReceiveMsgStatus", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnReceiveMsgStatus);
                this.columnSearchFlag = new global::System.Data.DataColumn("SearchFlag", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSearchFlag);
                this.columnArrangeToGroup = new global::System.Data.DataColumn("ArrangeToGroup", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnArrangeToGroup);
                this.columnHasFinishedSyncBubbleFromServer = new global::System.Data.DataColumn("HasFinishedSyncBubbleFromServer", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHasFinishedSyncBubbleFromServer);
                this.columnIsHideUnreadCountNumber = new global::System.Data.DataColumn("IsHideUnreadCountNumber", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsHideUnreadCountNumber);
                this.columnIsInMacDock = new global::System.Data.DataColumn("IsInMacDock", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsInMacDock);
                this.columnLastDisappearTime = new global::System.Data.DataColumn("LastDisappearTime", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastDisappearTime);
                this.columnIndex = new global::System.Data.DataColumn("Index", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIndex);
                this.columnIsSelected = new global::System.Data.DataColumn("IsSelected", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsSelected);
                this.columnPlayIcon = new global::System.Data.DataColumn("PlayIcon", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPlayIcon);
                this.columnLastChatContent = new global::System.Data.DataColumn("LastChatContent", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastChatContent);
                this.columnLastChatDescription = new global::System.Data.DataColumn("LastChatDescription", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastChatDescription);
                this.columnLongLastChatTime = new global::System.Data.DataColumn("LongLastChatTime", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLongLastChatTime);
                this.columnSignature = new global::System.Data.DataColumn("Signature", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSignature);
                this.columnSex = new global::System.Data.DataColumn("Sex", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSex);
                this.columnNewSessionFlag = new global::System.Data.DataColumn("NewSessionFlag", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNewSessionFlag);
            }
        }
    }
}

#pragma warning restore 1591
