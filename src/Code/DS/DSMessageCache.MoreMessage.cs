using System;
using System.Data;
using System.Xml.Serialization;

namespace WCClient.Code.DS
{
    [Serializable()]
    [XmlSchemaProvider("GetTypedDataSetSchema")]
    [XmlRoot("DSMessageCache")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(true)]
    [System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class DSMessageCache : DataSet
    {
        /// <summary>
        /// Represents the strongly named DataTable class.
        /// </summary>
        [Serializable()]
        [XmlSchemaProvider("GetTypedTableSchema")]
        public partial class MoreMessageDataTable : TypedTableBase<MoreMessageRow>
        {

            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public event MoreMessageRowChangeEventHandler MoreMessageRowDeleted;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public void AddMoreMessageRow(MoreMessageRow row)
            {
                this.Rows.Add(row);
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public MoreMessageRow AddMoreMessageRow(string msgid, string content, int msgtype, int contenttype, string other, string sender, string sendername, string nickname, string receiver, string receivername, System.DateTime createtime, string clientmsgid, int temp, int state, string avatar, string appdata, string visitorid, string translate, int interrupt)
            {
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

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public MoreMessageRow FindBymsgid(string msgid)
            {
                return ((MoreMessageRow)(this.Rows.Find(new object[] {
                            msgid})));
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public override System.Data.DataTable Clone()
            {
                MoreMessageDataTable cln = ((MoreMessageDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override System.Data.DataTable CreateInstance()
            {
                return new MoreMessageDataTable();
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            internal void InitVars()
            {
                this.columnmsgid = base.Columns["mid"];
                this.columncontent = base.Columns["ccnt"];
                this.columnmsgtype = base.Columns["mtyp"];
                this.columncontenttype = base.Columns["ctyp"];
                this.columnother = base.Columns["others"];
                this.columnsender = base.Columns["sinf"];
                this.columnsendername = base.Columns["snam"];
                this.columnnickname = base.Columns["snic"];
                this.columnreceiver = base.Columns["rinf"];
                this.columnreceivername = base.Columns["rnam"];
                this.columncreatetime = base.Columns["ctme"];
                this.columnclientmsgid = base.Columns["cmsgid"];
                this.columntemp = base.Columns["temp"];
                this.columnstate = base.Columns["stat"];
                this.columnavatar = base.Columns["avat"];
                this.columnappdata = base.Columns["appd"];
                this.columnvisitorid = base.Columns["vstid"];
                this.columntranslate = base.Columns["tranx"];
                this.columninterrupt = base.Columns["intp"];
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            private void InitSchema()
            {
                this.columnmsgid = new System.Data.DataColumn("mid", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnmsgid);
                this.columncontent = new System.Data.DataColumn("ccnt", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columncontent);
                this.columnmsgtype = new System.Data.DataColumn("mtyp", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnmsgtype);
                this.columncontenttype = new System.Data.DataColumn("ctyp", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columncontenttype);
                this.columnother = new System.Data.DataColumn("others", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnother);
                this.columnsender = new System.Data.DataColumn("sinf", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnsender);
                this.columnsendername = new System.Data.DataColumn("snam", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnsendername);
                this.columnnickname = new System.Data.DataColumn("snic", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnnickname);
                this.columnreceiver = new System.Data.DataColumn("rinf", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnreceiver);
                this.columnreceivername = new System.Data.DataColumn("rnam", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnreceivername);
                this.columncreatetime = new System.Data.DataColumn("ctme", typeof(System.DateTime), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columncreatetime);
                this.columnclientmsgid = new System.Data.DataColumn("cmsgid", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnclientmsgid);
                this.columntemp = new System.Data.DataColumn("temp", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columntemp);
                this.columnstate = new System.Data.DataColumn("stat", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnstate);
                this.columnavatar = new System.Data.DataColumn("avat", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnavatar);
                this.columnappdata = new System.Data.DataColumn("appd", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnappdata);
                this.columnvisitorid = new System.Data.DataColumn("vstid", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnvisitorid);
                this.columntranslate = new System.Data.DataColumn("tranx", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columntranslate);
                this.columninterrupt = new System.Data.DataColumn("intp", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columninterrupt);
                this.Constraints.Add(new System.Data.UniqueConstraint("Constraint1", new System.Data.DataColumn[] {
                                this.columnmsgid}, true));
                this.columnmsgid.AllowDBNull = false;
                this.columnmsgid.Unique = true;
                this.columncontenttype.DefaultValue = 0;
                this.columntemp.DefaultValue = 0;
                this.columnstate.DefaultValue = 0;
                this.columninterrupt.DefaultValue = 0;
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public MoreMessageRow NewMoreMessageRow()
            {
                return ((MoreMessageRow)(this.NewRow()));
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override System.Data.DataRow NewRowFromBuilder(System.Data.DataRowBuilder builder)
            {
                return new MoreMessageRow(builder);
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override System.Type GetRowType()
            {
                return typeof(MoreMessageRow);
            }
        }
    }
}

#pragma warning restore 1591
