namespace WCClient.Code.DS {
    
    
    /// <summary>
    ///表示类型化的 DataSet。
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("DSSessionCache")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class DSSessionCache : System.Data.DataSet {
        /// <summary>
        ///表示强类型化的 DataTable。
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class ChatSessionDataTable : global::System.Data.TypedTableBase<ChatSessionRow> {

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void InitColumns() {
                this.columnsession_type = ((global::System.Data.DataColumn)(base.Columns["session_type"]));
                this.columnuin = ((global::System.Data.DataColumn)(base.Columns["uin"]));
                this.columnlast_online_time = ((global::System.Data.DataColumn)(base.Columns["last_online_time"]));
                this.columntype = ((global::System.Data.DataColumn)(base.Columns["type"]));
                this.columnmsg_type = ((global::System.Data.DataColumn)(base.Columns["msg_type"]));
                this.columntime = ((global::System.Data.DataColumn)(base.Columns["time"]));
                this.columninsert_time = ((global::System.Data.DataColumn)(base.Columns["insert_time"]));
                this.columntime_show_doubt = ((global::System.Data.DataColumn)(base.Columns["time_show_doubt"]));
                this.columnis_kick_chatroom = ((global::System.Data.DataColumn)(base.Columns["is_kick_chatroom"]));
                this.columnis_kick_out_chatroom = ((global::System.Data.DataColumn)(base.Columns["is_kick_out_chatroom"]));
                this.columnmsg_content = ((global::System.Data.DataColumn)(base.Columns["msg_content"]));
                this.columnis_firend = ((global::System.Data.DataColumn)(base.Columns["is_firend"]));
                this.columnisvalided = ((global::System.Data.DataColumn)(base.Columns["isvalided"]));
                this.columnAccountIDNo = ((global::System.Data.DataColumn)(base.Columns["AccountIDNo"]));
                this.columnverifyFlag = ((global::System.Data.DataColumn)(base.Columns["verifyFlag"]));
                this.columnevel = ((global::System.Data.DataColumn)(base.Columns["evel"]));
                this.columnfriend_status = ((global::System.Data.DataColumn)(base.Columns["friend_status"]));
                this.columnnickname = ((global::System.Data.DataColumn)(base.Columns["nickname"]));
                this.columnuinid = ((global::System.Data.DataColumn)(base.Columns["uinid"]));
                this.columnhead_image_url = ((global::System.Data.DataColumn)(base.Columns["head_image_url"]));
                this.columnsex = ((global::System.Data.DataColumn)(base.Columns["sex"]));
                this.columnsignature = ((global::System.Data.DataColumn)(base.Columns["signature"]));
                this.columnprovince = ((global::System.Data.DataColumn)(base.Columns["province"]));
                this.columncity = ((global::System.Data.DataColumn)(base.Columns["city"]));
                this.columncountry = ((global::System.Data.DataColumn)(base.Columns["country"]));
                this.columnis_brand = ((global::System.Data.DataColumn)(base.Columns["is_brand"]));
                this.columnPreChatName = ((global::System.Data.DataColumn)(base.Columns["PreChatName"]));
                this.columncontact_flag = ((global::System.Data.DataColumn)(base.Columns["contact_flag"]));
                this.columnuser_flag = ((global::System.Data.DataColumn)(base.Columns["user_flag"]));
                this.columnuser_status = ((global::System.Data.DataColumn)(base.Columns["user_status"]));
                this.columnlabelid = ((global::System.Data.DataColumn)(base.Columns["labelid"]));
                this.columnimg_status = ((global::System.Data.DataColumn)(base.Columns["img_status"]));
                this.columnremark = ((global::System.Data.DataColumn)(base.Columns["remark"]));
                this.columnremark_pyjc = ((global::System.Data.DataColumn)(base.Columns["remark_pyjc"]));
                this.columnremark_pyqp = ((global::System.Data.DataColumn)(base.Columns["remark_pyqp"]));
                this.columncont_pyjc = ((global::System.Data.DataColumn)(base.Columns["cont_pyjc"]));
                this.columncont_pyqp = ((global::System.Data.DataColumn)(base.Columns["cont_pyqp"]));
                this.columnryq_id = ((global::System.Data.DataColumn)(base.Columns["ryq_id"]));
                this.columnryq_md5 = ((global::System.Data.DataColumn)(base.Columns["ryq_md5"]));
                this.columnryq_status = ((global::System.Data.DataColumn)(base.Columns["ryq_status"]));
                this.columnryq_rule = ((global::System.Data.DataColumn)(base.Columns["ryq_rule"]));
                this.columnSnsBgimgId = ((global::System.Data.DataColumn)(base.Columns["SnsBgimgId"]));
                this.columnSnsFlag = ((global::System.Data.DataColumn)(base.Columns["SnsFlag"]));
                this.columnSnsFlagEx = ((global::System.Data.DataColumn)(base.Columns["SnsFlagEx"]));
                this.columnreserved1 = ((global::System.Data.DataColumn)(base.Columns["reserved1"]));
                this.columnreserved2 = ((global::System.Data.DataColumn)(base.Columns["reserved2"]));
                this.columnextend = ((global::System.Data.DataColumn)(base.Columns["extend"]));
                this.columnis_xiuluo = ((global::System.Data.DataColumn)(base.Columns["is_xiuluo"]));
                this.columnis_opentan = ((global::System.Data.DataColumn)(base.Columns["is_opentan"]));
                this.columns_resend = ((global::System.Data.DataColumn)(base.Columns["s_resend"]));
                this.columns_failed = ((global::System.Data.DataColumn)(base.Columns["s_failed"]));
                this.columnts_resend = ((global::System.Data.DataColumn)(base.Columns["ts_resend"]));
                this.columnts_failed = ((global::System.Data.DataColumn)(base.Columns["ts_failed"]));
                this.columnarticlePicTitle = ((global::System.Data.DataColumn)(base.Columns["articlePicTitle"]));
                this.columnarticlePicUrl = ((global::System.Data.DataColumn)(base.Columns["articlePicUrl"]));
                this.columnarticlePicUrlOri = ((global::System.Data.DataColumn)(base.Columns["articlePicUrlOri"]));
                this.columntid = ((global::System.Data.DataColumn)(base.Columns["tid"]));
                this.columnext_reserved1 = ((global::System.Data.DataColumn)(base.Columns["ext_reserved1"]));
                this.columnext_reserved2 = ((global::System.Data.DataColumn)(base.Columns["ext_reserved2"]));
                this.columnlastmsgsend = ((global::System.Data.DataColumn)(base.Columns["lastmsgsend"]));
                this.columnlastmsginfo = ((global::System.Data.DataColumn)(base.Columns["lastmsginfo"]));
                this.columnat_msg_list = ((global::System.Data.DataColumn)(base.Columns["at_msg_list"]));
                this.columnat_msg_list_pyjc = ((global::System.Data.DataColumn)(base.Columns["at_msg_list_pyjc"]));
                this.columnat_msg_list_pyqp = ((global::System.Data.DataColumn)(base.Columns["at_msg_list_pyqp"]));
                this.columntext_draft = ((global::System.Data.DataColumn)(base.Columns["text_draft"]));
                this.columntext_draft_pyjc = ((global::System.Data.DataColumn)(base.Columns["text_draft_pyjc"]));
                this.columntext_draft_pyqp = ((global::System.Data.DataColumn)(base.Columns["text_draft_pyqp"]));
                this.columnjj_ydmdbh = ((global::System.Data.DataColumn)(base.Columns["jj_ydmdbh"]));
                this.columnjj_ydmdmc = ((global::System.Data.DataColumn)(base.Columns["jj_ydmdmc"]));
                this.columnis_sync = ((global::System.Data.DataColumn)(base.Columns["is_sync"]));
                this.columnis_sync_msg = ((global::System.Data.DataColumn)(base.Columns["is_sync_msg"]));
                this.columntodel = ((global::System.Data.DataColumn)(base.Columns["todel"]));
                this.columntodelname = ((global::System.Data.DataColumn)(base.Columns["todelname"]));
                this.columnuWechatBackup = ((global::System.Data.DataColumn)(base.Columns["uWechatBackup"]));
                this.columnuMsgIDWechatBackup = ((global::System.Data.DataColumn)(base.Columns["uMsgIDWechatBackup"]));
            }
        }
    }
}
#pragma warning restore 1591
