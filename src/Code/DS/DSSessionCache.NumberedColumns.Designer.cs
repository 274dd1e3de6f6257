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
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class ChatSessionDataTable : global::System.Data.TypedTableBase<ChatSessionRow> {
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void InitializeChatSessionColumns() {
                this.ChatSessionColumn32 = new global::System.Data.DataColumn("chatsessioncolumn32", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn32);
                this.ChatSessionColumn82 = new global::System.Data.DataColumn("chatsessioncolumn82", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn82);
                this.ChatSessionColumn80 = new global::System.Data.DataColumn("chatsessioncolumn80", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn80);
                this.ChatSessionColumn41 = new global::System.Data.DataColumn("chatsessioncolumn41", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn41);
                this.ChatSessionColumn65 = new global::System.Data.DataColumn("chatsessioncolumn65", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn65);
                this.ChatSessionColumn28 = new global::System.Data.DataColumn("chatsessioncolumn28", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn28);
                this.ChatSessionColumn16 = new global::System.Data.DataColumn("chatsessioncolumn16", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn16);
                this.ChatSessionColumn38 = new global::System.Data.DataColumn("chatsessioncolumn38", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn38);
                this.ChatSessionColumn62 = new global::System.Data.DataColumn("chatsessioncolumn62", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn62);
                this.ChatSessionColumn05 = new global::System.Data.DataColumn("chatsessioncolumn05", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn05);
                this.ChatSessionColumn91 = new global::System.Data.DataColumn("chatsessioncolumn91", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn91);
                this.ChatSessionColumn92 = new global::System.Data.DataColumn("chatsessioncolumn92", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn92);
                this.ChatSessionColumn09 = new global::System.Data.DataColumn("chatsessioncolumn09", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn09);
                this.ChatSessionColumn101 = new global::System.Data.DataColumn("chatsessioncolumn101", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn101);
                this.ChatSessionColumn85 = new global::System.Data.DataColumn("chatsessioncolumn85", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn85);
                this.ChatSessionColumn53 = new global::System.Data.DataColumn("chatsessioncolumn53", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn53);
                this.ChatSessionColumn47 = new global::System.Data.DataColumn("chatsessioncolumn47", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn47);
                this.ChatSessionColumn03 = new global::System.Data.DataColumn("chatsessioncolumn03", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn03);
                this.ChatSessionColumn06 = new global::System.Data.DataColumn("chatsessioncolumn06", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn06);
                this.ChatSessionColumn93 = new global::System.Data.DataColumn("chatsessioncolumn93", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn93);
                this.ChatSessionColumn97 = new global::System.Data.DataColumn("chatsessioncolumn97", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn97);
                this.ChatSessionColumn51 = new global::System.Data.DataColumn("chatsessioncolumn51", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn51);
                this.ChatSessionColumn67 = new global::System.Data.DataColumn("chatsessioncolumn67", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn67);
                this.ChatSessionColumn26 = new global::System.Data.DataColumn("chatsessioncolumn26", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn26);
                this.ChatSessionColumn43 = new global::System.Data.DataColumn("chatsessioncolumn43", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn43);
                this.ChatSessionColumn81 = new global::System.Data.DataColumn("chatsessioncolumn81", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn81);
                this.ChatSessionColumn34 = new global::System.Data.DataColumn("chatsessioncolumn34", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn34);
                this.ChatSessionColumn84 = new global::System.Data.DataColumn("chatsessioncolumn84", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn84);
                this.ChatSessionColumn44 = new global::System.Data.DataColumn("chatsessioncolumn44", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn44);
                this.ChatSessionColumn30 = new global::System.Data.DataColumn("chatsessioncolumn30", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn30);
                this.ChatSessionColumn75 = new global::System.Data.DataColumn("chatsessioncolumn75", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn75);
                this.ChatSessionColumn08 = new global::System.Data.DataColumn("chatsessioncolumn08", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn08);
                this.ChatSessionColumn33 = new global::System.Data.DataColumn("chatsessioncolumn33", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn33);
                this.ChatSessionColumn102 = new global::System.Data.DataColumn("chatsessioncolumn102", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn102);
                this.ChatSessionColumn72 = new global::System.Data.DataColumn("chatsessioncolumn72", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn72);
                this.ChatSessionColumn78 = new global::System.Data.DataColumn("chatsessioncolumn78", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn78);
                this.ChatSessionColumn45 = new global::System.Data.DataColumn("chatsessioncolumn45", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn45);
                this.ChatSessionColumn96 = new global::System.Data.DataColumn("chatsessioncolumn96", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn96);
                this.ChatSessionColumn29 = new global::System.Data.DataColumn("chatsessioncolumn29", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn29);
                this.ChatSessionColumn83 = new global::System.Data.DataColumn("chatsessioncolumn83", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn83);
                this.ChatSessionColumn74 = new global::System.Data.DataColumn("chatsessioncolumn74", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn74);
                this.ChatSessionColumn25 = new global::System.Data.DataColumn("chatsessioncolumn25", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn25);
                this.ChatSessionColumn90 = new global::System.Data.DataColumn("chatsessioncolumn90", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn90);
                this.ChatSessionColumn57 = new global::System.Data.DataColumn("chatsessioncolumn57", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn57);
                this.ChatSessionColumn100 = new global::System.Data.DataColumn("chatsessioncolumn100", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn100);
                this.ChatSessionColumn94 = new global::System.Data.DataColumn("chatsessioncolumn94", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn94);
                this.ChatSessionColumn66 = new global::System.Data.DataColumn("chatsessioncolumn66", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn66);
                this.ChatSessionColumn71 = new global::System.Data.DataColumn("chatsessioncolumn71", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn71);
                this.ChatSessionColumn70 = new global::System.Data.DataColumn("chatsessioncolumn70", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn70);
                this.ChatSessionColumn79 = new global::System.Data.DataColumn("chatsessioncolumn79", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn79);
                this.ChatSessionColumn12 = new global::System.Data.DataColumn("chatsessioncolumn12", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn12);
                this.ChatSessionColumn56 = new global::System.Data.DataColumn("chatsessioncolumn56", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn56);
                this.ChatSessionColumn23 = new global::System.Data.DataColumn("chatsessioncolumn23", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn23);
                this.ChatSessionColumn77 = new global::System.Data.DataColumn("chatsessioncolumn77", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn77);
                this.ChatSessionColumn95 = new global::System.Data.DataColumn("chatsessioncolumn95", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn95);
                this.ChatSessionColumn14 = new global::System.Data.DataColumn("chatsessioncolumn14", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn14);
                this.ChatSessionColumn10 = new global::System.Data.DataColumn("chatsessioncolumn10", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn10);
                this.ChatSessionColumn48 = new global::System.Data.DataColumn("chatsessioncolumn48", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn48);
                this.ChatSessionColumn76 = new global::System.Data.DataColumn("chatsessioncolumn76", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn76);
                this.ChatSessionColumn60 = new global::System.Data.DataColumn("chatsessioncolumn60", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn60);
                this.ChatSessionColumn15 = new global::System.Data.DataColumn("chatsessioncolumn15", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn15);
                this.ChatSessionColumn50 = new global::System.Data.DataColumn("chatsessioncolumn50", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn50);
                this.ChatSessionColumn68 = new global::System.Data.DataColumn("chatsessioncolumn68", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn68);
                this.ChatSessionColumn86 = new global::System.Data.DataColumn("chatsessioncolumn86", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn86);
                this.ChatSessionColumn61 = new global::System.Data.DataColumn("chatsessioncolumn61", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn61);
                this.ChatSessionColumn98 = new global::System.Data.DataColumn("chatsessioncolumn98", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn98);
                this.ChatSessionColumn17 = new global::System.Data.DataColumn("chatsessioncolumn17", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn17);
                this.ChatSessionColumn58 = new global::System.Data.DataColumn("chatsessioncolumn58", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn58);
                this.ChatSessionColumn35 = new global::System.Data.DataColumn("chatsessioncolumn35", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn35);
                this.ChatSessionColumn27 = new global::System.Data.DataColumn("chatsessioncolumn27", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn27);
                this.ChatSessionColumn02 = new global::System.Data.DataColumn("chatsessioncolumn02", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn02);
                this.ChatSessionColumn64 = new global::System.Data.DataColumn("chatsessioncolumn64", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn64);
                this.ChatSessionColumn22 = new global::System.Data.DataColumn("chatsessioncolumn22", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn22);
                this.ChatSessionColumn73 = new global::System.Data.DataColumn("chatsessioncolumn73", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn73);
                this.ChatSessionColumn42 = new global::System.Data.DataColumn("chatsessioncolumn42", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn42);
                this.ChatSessionColumn21 = new global::System.Data.DataColumn("chatsessioncolumn21", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn21);
                this.ChatSessionColumn11 = new global::System.Data.DataColumn("chatsessioncolumn11", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn11);
                this.ChatSessionColumn89 = new global::System.Data.DataColumn("chatsessioncolumn89", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn89);
                this.ChatSessionColumn49 = new global::System.Data.DataColumn("chatsessioncolumn49", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn49);
                this.ChatSessionColumn54 = new global::System.Data.DataColumn("chatsessioncolumn54", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn54);
                this.ChatSessionColumn59 = new global::System.Data.DataColumn("chatsessioncolumn59", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn59);
                this.ChatSessionColumn69 = new global::System.Data.DataColumn("chatsessioncolumn69", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn69);
                this.ChatSessionColumn13 = new global::System.Data.DataColumn("chatsessioncolumn13", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn13);
                this.ChatSessionColumn55 = new global::System.Data.DataColumn("chatsessioncolumn55", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn55);
                this.ChatSessionColumn88 = new global::System.Data.DataColumn("chatsessioncolumn88", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn88);
                this.ChatSessionColumn63 = new global::System.Data.DataColumn("chatsessioncolumn63", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn63);
                this.ChatSessionColumn40 = new global::System.Data.DataColumn("chatsessioncolumn40", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn40);
                this.ChatSessionColumn19 = new global::System.Data.DataColumn("chatsessioncolumn19", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn19);
                this.ChatSessionColumn103 = new global::System.Data.DataColumn("chatsessioncolumn103", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn103);
                this.ChatSessionColumn20 = new global::System.Data.DataColumn("chatsessioncolumn20", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn20);
                this.ChatSessionColumn07 = new global::System.Data.DataColumn("chatsessioncolumn07", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn07);
                this.ChatSessionColumn52 = new global::System.Data.DataColumn("chatsessioncolumn52", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn52);
                this.ChatSessionColumn18 = new global::System.Data.DataColumn("chatsessioncolumn18", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn18);
                this.ChatSessionColumn01 = new global::System.Data.DataColumn("chatsessioncolumn01", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn01);
                this.ChatSessionColumn104 = new global::System.Data.DataColumn("chatsessioncolumn104", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn104);
                this.ChatSessionColumn24 = new global::System.Data.DataColumn("chatsessioncolumn24", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn24);
                this.ChatSessionColumn04 = new global::System.Data.DataColumn("chatsessioncolumn04", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn04);
                this.ChatSessionColumn87 = new global::System.Data.DataColumn("chatsessioncolumn87", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn87);
                this.ChatSessionColumn31 = new global::System.Data.DataColumn("chatsessioncolumn31", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn31);
                this.ChatSessionColumn99 = new global::System.Data.DataColumn("chatsessioncolumn99", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn99);
                this.ChatSessionColumn39 = new global::System.Data.DataColumn("chatsessioncolumn39", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn39);
                this.ChatSessionColumn37 = new global::System.Data.DataColumn("chatsessioncolumn37", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn37);
                this.ChatSessionColumn46 = new global::System.Data.DataColumn("chatsessioncolumn46", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn46);
                this.ChatSessionColumn36 = new global::System.Data.DataColumn("chatsessioncolumn36", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.ChatSessionColumn36);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.ChatSessionColumn65}, true));
                this.ChatSessionColumn32.AllowDBNull = false;
                this.ChatSessionColumn32.DefaultValue = 0L;
                this.ChatSessionColumn82.DefaultValue = 0;
                this.ChatSessionColumn65.AllowDBNull = false;
                this.ChatSessionColumn65.Unique = true;
                this.ChatSessionColumn16.DefaultValue = 0;
                this.ChatSessionColumn92.DefaultValue = 0;
                this.ChatSessionColumn09.DefaultValue = 0;
                this.ChatSessionColumn101.DefaultValue = 0;
                this.ChatSessionColumn85.DefaultValue = 0L;
                this.ChatSessionColumn08.DefaultValue = 0;
                this.ChatSessionColumn102.DefaultValue = 0;
                this.ChatSessionColumn96.DefaultValue = 0L;
                this.ChatSessionColumn100.DefaultValue = 0;
                this.ChatSessionColumn94.DefaultValue = 0;
                this.ChatSessionColumn66.DefaultValue = 0;
                this.ChatSessionColumn56.DefaultValue = 0;
                this.ChatSessionColumn23.DefaultValue = 0;
                this.ChatSessionColumn21.AutoIncrement = true;
                this.ChatSessionColumn21.AutoIncrementSeed = 1;
                this.ChatSessionColumn59.DefaultValue = 0;
                this.ChatSessionColumn88.DefaultValue = 0;
                this.ChatSessionColumn103.DefaultValue = 0;
                this.ChatSessionColumn18.DefaultValue = 0;
                this.ChatSessionColumn46.DefaultValue = 0;
            }
        }
    }
}

#pragma warning restore 1591
