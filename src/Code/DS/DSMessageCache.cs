/*
 * Keeps message records in an in-memory typed table with nineteen columns, keyed by a unique,
 * non-null msgid that also serves as the primary key. InitClass builds the columns in a fixed
 * order, sets zero defaults on four integer columns and adds the key constraint. New rows come out
 * typed through NewRowFromBuilder. The nineteen-argument AddMoreMessageRow fills a row
 * positionally in the same column order. FindBymsgid relies on that primary key to look rows up.
 * Clone and CreateInstance keep copies of the table typed, and InitVars then rebinds the cached
 * column fields by name on the copy.
 */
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

            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public void AddMoreMessageRow(MoreMessageRow row) {
                // The row must come from this table's NewRow or NewMoreMessageRow and must not be
                // attached yet. Otherwise Rows.Add throws, as it also does when the msgid is null
                // or duplicates a stored one.
                this.Rows.Add(row);
            }

            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public MoreMessageRow AddMoreMessageRow(string msgid, string content, int msgtype, int contenttype, string other, string sender, string sendername, string nickname, string receiver, string receivername, System.DateTime createtime, string clientmsgid, int temp, int state, string avatar, string appdata, string visitorid, string translate, int interrupt) {
                // NewRow goes through NewRowFromBuilder, which is why the cast to MoreMessageRow
                // holds.
                MoreMessageRow rowMoreMessageRow = ((MoreMessageRow)(this.NewRow()));
                // Positions here must match the column order built in InitClass: index 0 is msgid,
                // index 10 is createtime and index 18 is interrupt, 19 values in all. Reordering
                // either list would silently put values in the wrong columns, or make the
                // assignment fail where the types differ.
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
                // The assignment checks each value against its column type. Because every integer
                // column gets an explicit argument here, the zero defaults from InitClass never
                // apply to rows built this way.
                rowMoreMessageRow.ItemArray = columnValuesArray;
                // Adding enforces the msgid constraints: a null or already-present msgid throws
                // and the row is not stored. The row is returned only after it is attached.
                this.Rows.Add(rowMoreMessageRow);
                return rowMoreMessageRow;
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public MoreMessageRow FindBymsgid(string msgid) {
                // Find searches on the primary key set up in InitClass. It returns null when no
                // row has this msgid, so callers must check the result before using it.
                return ((MoreMessageRow)(this.Rows.Find(new object[] {
                            msgid})));
            }

            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public override global::System.Data.DataTable Clone() {
                // The base clone copies the schema, including the columns, defaults and key
                // constraint, but not the rows. It creates the new instance through
                // CreateInstance, so the cast succeeds. The clone's cached column fields are still
                // unset at this point, hence the InitVars call before returning it.
                MoreMessageDataTable cln = ((MoreMessageDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Data.DataTable CreateInstance() {
                // The base class calls this when it needs a fresh empty table, for example inside
                // Clone. Returning the typed class here is what lets copies keep the
                // MoreMessageDataTable type.
                return new MoreMessageDataTable();
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            internal void InitVars() {
                // Lookups are by column name. If a column with that name is absent, the indexer
                // yields null and the matching field stays null rather than throwing here.
                this.columnmsgid = base.Columns["msgid"];
                this.columncontent = base.Columns["content"];
                this.columnmsgtype = base.Columns["msgtype"];
                this.columncontenttype = base.Columns["contenttype"];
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
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            private void InitClass() {
                // The order of these Add calls fixes each column's ordinal, which
                // AddMoreMessageRow's value array depends on. A new column belongs in both places
                // at the same position.
                this.columnmsgid = new global::System.Data.DataColumn("msgid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmsgid);
                this.columncontent = new global::System.Data.DataColumn("content", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncontent);
                this.columnmsgtype = new global::System.Data.DataColumn("msgtype", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmsgtype);
                this.columncontenttype = new global::System.Data.DataColumn("contenttype", typeof(int), null, global::System.Data.MappingType.Element);
                // A default of 0 means a row from NewMoreMessageRow starts with contenttype equal
                // to 0 instead of DBNull. The same applies to temp, state and interrupt below,
                // while every other column starts as DBNull.
                this.columncontenttype.DefaultValue = ((int)(0));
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
                // createtime is a DateTime column, so string values assigned to it are converted
                // by the table and fail if they cannot be parsed.
                this.columncreatetime = new global::System.Data.DataColumn("createtime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncreatetime);
                this.columnclientmsgid = new global::System.Data.DataColumn("clientmsgid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnclientmsgid);
                this.columntemp = new global::System.Data.DataColumn("temp", typeof(int), null, global::System.Data.MappingType.Element);
                // temp defaults to 0 for rows created without going through the typed add method.
                this.columntemp.DefaultValue = ((int)(0));
                base.Columns.Add(this.columntemp);
                this.columnstate = new global::System.Data.DataColumn("state", typeof(int), null, global::System.Data.MappingType.Element);
                // state also starts at 0 on fresh rows, matching the other integer defaults.
                this.columnstate.DefaultValue = ((int)(0));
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
                // interrupt is the last column, ordinal 18, and the last position in
                // AddMoreMessageRow's value array.
                this.columninterrupt.DefaultValue = ((int)(0));
                base.Columns.Add(this.columninterrupt);
                // Passing true marks msgid as the table's primary key, which FindBymsgid needs.
                // Without a primary key, Rows.Find throws instead of searching.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnmsgid}, true));
                // With DBNull disallowed, a row whose msgid was never set cannot be added to the
                // table.
                this.columnmsgid.AllowDBNull = false;
                // This marks the column unique, in line with the primary-key constraint added just
                // above, so two rows can never share a msgid.
                this.columnmsgid.Unique = true;
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public MoreMessageRow NewMoreMessageRow() {
                // The returned row is detached: it counts toward no lookup or constraint until
                // passed to AddMoreMessageRow(MoreMessageRow). Its four integer columns already
                // hold 0 from their defaults.
                return ((MoreMessageRow)(this.NewRow()));
            }

            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // Every row the base class creates for this table, whether from NewRow or from
                // loading data, goes through here and is therefore a MoreMessageRow.
                return new MoreMessageRow(builder);
            }
            
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Type GetRowType() {
                // Reports the typed row class to the base table, so its row-typed operations use
                // MoreMessageRow rather than the plain DataRow.
                return typeof(MoreMessageRow);
            }
        }
    }
}

#pragma warning restore 1591
