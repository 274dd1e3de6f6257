#pragma warning disable 1591

namespace WCClient.Code.DS {
    
    
    public partial class DSMessageCache : global::System.Data.DataSet {
        
        private ChatMessageDataTable tableChatMessage;
        
        private MoreMessageDataTable tableMoreMessage;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        public DSMessageCache() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public ChatMessageDataTable ChatMessage {
            get {
                return this.tableChatMessage;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private void InitClass() {
            this.DataSetName = "DSMessageCache";
            this.EnforceConstraints = true;
            this.tableChatMessage = new ChatMessageDataTable();
            base.Tables.Add(this.tableChatMessage);
            this.tableMoreMessage = new MoreMessageDataTable();
            base.Tables.Add(this.tableMoreMessage);
        }
        
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        public partial class ChatMessageDataTable : ModelDataTable<ChatMessageRow> {
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public ChatMessageDataTable() : 
                    base("ChatMessage", typeof(global::WCClient.Code.Models.MessageItem), "msgid") {
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ChatMessageRow(builder);
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class ChatMessageRow : global::System.Data.DataRow {
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            internal ChatMessageRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        public delegate void MoreMessageRowChangeEventHandler(object sender, MoreMessageRowChangeEvent e);
        
        public partial class MoreMessageDataTable : global::System.Data.TypedTableBase<MoreMessageRow> {
            
            private global::System.Data.DataColumn columnmsgid;
            
            private global::System.Data.DataColumn columncontent;
            
            private global::System.Data.DataColumn columnmsgtype;
            
            private global::System.Data.DataColumn columncontenttype;
            
            private global::System.Data.DataColumn columnother;
            
            private global::System.Data.DataColumn columnsender;
            
            private global::System.Data.DataColumn columnsendername;
            
            private global::System.Data.DataColumn columnnickname;
            
            private global::System.Data.DataColumn columnreceiver;
            
            private global::System.Data.DataColumn columnreceivername;
            
            private global::System.Data.DataColumn columncreatetime;
            
            private global::System.Data.DataColumn columnclientmsgid;
            
            private global::System.Data.DataColumn columntemp;
            
            private global::System.Data.DataColumn columnstate;
            
            private global::System.Data.DataColumn columnavatar;
            
            private global::System.Data.DataColumn columnappdata;
            
            private global::System.Data.DataColumn columnvisitorid;
            
            private global::System.Data.DataColumn columntranslate;
            
            private global::System.Data.DataColumn columninterrupt;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public MoreMessageDataTable() {
                this.TableName = "MoreMessage";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class MoreMessageRow : global::System.Data.DataRow {
            
            private MoreMessageDataTable tableMoreMessage;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            internal MoreMessageRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableMoreMessage = ((MoreMessageDataTable)(this.Table));
            }
        }
        
        /// <summary>
        ///Row event argument class
        ///</summary>
        public class MoreMessageRowChangeEvent : global::System.EventArgs {
            
            private MoreMessageRow eventRow;
            
            private global::System.Data.DataRowAction eventAction;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public MoreMessageRowChangeEvent(MoreMessageRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
        }
    }
}

#pragma warning restore 1591
