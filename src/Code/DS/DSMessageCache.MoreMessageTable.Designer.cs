#pragma warning disable 1591

namespace WCClient.Code.DS {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("DSMessageCache")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class DSMessageCache : global::System.Data.DataSet {
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class MoreMessageDataTable : global::System.Data.TypedTableBase<MoreMessageRow> {
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public event MoreMessageRowChangeEventHandler MoreMessageRowDeleted;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            internal void InitVars() {
                this.columnmsgid = base.Columns["msgid"];
                this.columncontenttype = base.Columns["contenttype"];
                this.columncontent = base.Columns["content"];
                this.columnmsgtype = base.Columns["msgtype"];
                this.columnother = base.Columns["other"];
                this.columnsender = base.Columns["sender"];
                this.columnsendername = base.Columns["sendername"];
                this.columnnickname = base.Columns["nickname"];
                this.columnreceiver = base.Columns["receiver"];
                this.columnreceivername = base.Columns["receivername"];
                this.columncreatetime = base.Columns["createtime"];
                this.columnclientmsgid = base.Columns["clientmsgid"];
                this.columntemp = base.Columns["temp"];
                this.columnstate = base.Columns["state"];
                this.columnavatar = base.Columns["avatar"];
                this.columnappdata = base.Columns["appdata"];
                this.columnvisitorid = base.Columns["visitorid"];
                this.columntranslate = base.Columns["translate"];
                this.columninterrupt = base.Columns["interrupt"];
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            private void InitClass() {
                this.columnmsgid = new global::System.Data.DataColumn("msgid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmsgid);
                this.columncontent = new global::System.Data.DataColumn("content", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncontent);
                this.columnmsgtype = new global::System.Data.DataColumn("msgtype", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmsgtype);
                this.columncontenttype = new global::System.Data.DataColumn("contenttype", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncontenttype);
                this.columnother = new global::System.Data.DataColumn("other", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnother);
                this.columnsender = new global::System.Data.DataColumn("sender", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsender);
                this.columnsendername = new global::System.Data.DataColumn("sendername", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnsendername);
                this.columnnickname = new global::System.Data.DataColumn("nickname", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnnickname);
                this.columnreceiver = new global::System.Data.DataColumn("receiver", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnreceiver);
                this.columnreceivername = new global::System.Data.DataColumn("receivername", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnreceivername);
                this.columncreatetime = new global::System.Data.DataColumn("createtime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncreatetime);
                this.columnclientmsgid = new global::System.Data.DataColumn("clientmsgid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnclientmsgid);
                this.columntemp = new global::System.Data.DataColumn("temp", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntemp);
                this.columnstate = new global::System.Data.DataColumn("state", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnstate);
                this.columnavatar = new global::System.Data.DataColumn("avatar", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnavatar);
                this.columnappdata = new global::System.Data.DataColumn("appdata", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnappdata);
                this.columnvisitorid = new global::System.Data.DataColumn("visitorid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnvisitorid);
                this.columntranslate = new global::System.Data.DataColumn("translate", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntranslate);
                this.columninterrupt = new global::System.Data.DataColumn("interrupt", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columninterrupt);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnmsgid}, true));
                this.columnmsgid.AllowDBNull = false;
                this.columnmsgid.Unique = true;
                this.columncontenttype.DefaultValue = ((int)(0));
                this.columntemp.DefaultValue = ((int)(0));
                this.columnstate.DefaultValue = ((int)(0));
                this.columninterrupt.DefaultValue = ((int)(0));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public MoreMessageRow NewMoreMessageRow() {
                return ((MoreMessageRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new MoreMessageRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Type GetRowType() {
                return typeof(MoreMessageRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Data.DataTable CreateInstance() {
                return new MoreMessageDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public override global::System.Data.DataTable Clone() {
                MoreMessageDataTable cln = ((MoreMessageDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public void AddMoreMessageRow(MoreMessageRow row) {
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public MoreMessageRow AddMoreMessageRow(string msgid, string content, int msgtype, int contenttype, string other, string sender, string sendername, string nickname, string receiver, string receivername, System.DateTime createtime, string clientmsgid, int temp, int state, string avatar, string appdata, string visitorid, string translate, int interrupt) {
                MoreMessageRow rowMoreMessageRow = ((MoreMessageRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        msgid,
                        content,
                        msgtype,
                        contenttype,
                        other,
                        sender,
                        sendername,
                        nickname,
                        receiver,
                        receivername,
                        createtime,
                        clientmsgid,
                        temp,
                        state,
                        avatar,
                        appdata,
                        visitorid,
                        translate,
                        interrupt};
                rowMoreMessageRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowMoreMessageRow);
                return rowMoreMessageRow;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public MoreMessageRow FindBymsgid(string msgid) {
                return ((MoreMessageRow)(this.Rows.Find(new object[] {
                            msgid})));
            }
        }
    }
}

#pragma warning restore 1591
