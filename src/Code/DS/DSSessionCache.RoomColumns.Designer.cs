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
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void InitVars() {
                this.columnRoomName = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257560)]));
                this.columnRoomCreator = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(15158)]));
                this.columnRoomOwner = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(56494)]));
                this.columnRoomFlag = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257868)]));
                this.columnContent = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257262)]));
                this.columnTitle = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(207372)]));
                this.columnSubTitle = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(14426)]));
                this.columnSubTitleName = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(28250)]));
                this.columnBy = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(379454)]));
                this.columnByName = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(69194)]));
                this.columnCreateTime = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(67996)]));
                this.columnHyperLinkUrl = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(236764)]));
                this.columnHyperLinkText = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(258172)]));
                this.columnRoomUniqueKey = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(56618)]));
                this.columnMessageType = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(466462)]));
                this.columnK8ChatDataDecoded = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(466338)]));
                this.columnTo = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(2220)]));
                this.columnToName = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(466366)]));
                this.columnCC = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(208094)]));
                this.columnLastUpdate = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257436)]));
                this.columnK8KeyField1 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(15222)]));
                this.columnK8KeyField2 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(379528)]));
                this.columnK8KeyField3 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(43790)]));
                this.columnK8KeyField4 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(56644)]));
                this.columnK8KeyField5 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(389808)]));
                this.columnK8KeyField6 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(379738)]));
                this.columnK8KeyField7 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(56682)]));
                this.columnK8KeyField8 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(207760)]));
                this.columnK8KeyField9 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(379604)]));
                this.columnK8KeyField10 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(56662)]));
                this.columnK8KeyField11 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(14702)]));
                this.columnK8KeyField12 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(379388)]));
                this.columnK8KeyField13 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(207518)]));
                this.columnK8KeyField14 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(15418)]));
                this.columnK8KeyField15 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(466658)]));
                this.columnK8KeyField16 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257368)]));
                this.columnK8KeyField17 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(207466)]));
                this.columnK8KeyField18 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(2242)]));
                this.columnK8KeyField19 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(24528)]));
                this.columnK8KeyField20 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(466676)]));
                this.columnK8KeyField21 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257466)]));
                this.columnK8KeyField22 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(207612)]));
                this.columnK8KeyField23 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(258158)]));
                this.columnK8KeyField24 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(38040)]));
                this.columnK8KeyField25 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(466406)]));
                this.columnK8KeyField26 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(24690)]));
                this.columnK8KeyField27 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257898)]));
                this.columnK8KeyField28 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(28272)]));
                this.columnK8KeyField29 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(207822)]));
                this.columnK8KeyField30 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(379770)]));
                this.columnK8KeyField31 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(14372)]));
                this.columnK8KeyField32 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(15042)]));
                this.columnK8KeyField33 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(26208)]));
                this.columnK8KeyField34 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(207566)]));
                this.columnK8KeyField35 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(258068)]));
                this.columnK8KeyField36 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257842)]));
                this.columnK8KeyField37 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(56694)]));
                this.columnK8KeyField38 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(184264)]));
                this.columnK8KeyField39 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(207904)]));
                this.columnK8KeyField40 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(207660)]));
                this.columnK8KeyField41 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(28794)]));
                this.columnK8KeyField42 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(466532)]));
                this.columnK8KeyField43 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(15102)]));
                this.columnK8KeyField44 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(466624)]));
                this.columnK8KeyField45 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(466580)]));
                this.columnK8KeyField46 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(258120)]));
                this.columnK8KeyField47 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257512)]));
                this.columnK8KeyField48 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(379642)]));
                this.columnK8KeyField49 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(66838)]));
                this.columnK8KeyField50 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(118168)]));
                this.columnK8KeyField51 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257242)]));
                this.columnK8KeyField52 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(8570)]));
                this.columnK8KeyField53 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257168)]));
                this.columnK8KeyField54 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(44650)]));
                this.columnK8KeyField55 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(8504)]));
                this.columnFrom = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257190)]));
                this.columnMessage = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257826)]));
                this.columnFileName = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257810)]));
                this.columnFileSize = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(207866)]));
                this.columnK8KeyField1Name = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(24194)]));
                this.columnK8KeyField3Decoded = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(466496)]));
                this.columnIsMine = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257612)]));
                this.columnForceToInvisble = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(60576)]));
                this.columnISVRead = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(56626)]));
                this.columnInsertTime = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(207430)]));
                this.columnK8KeyField10Decoded = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257292)]));
                this.columnK8KeyField9Decoded = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(466432)]));
                this.columnNote = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(466602)]));
                this.columnSendErrorMsgType = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257536)]));
                this.columnSendErrorTimes = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257926)]));
                this.columnK8KeyField11Decoded = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(207732)]));
                this.columnK8SignalingCheckShake = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257492)]));
                this.columnK8KeyField56 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(258184)]));
                this.columnK8KeyField57 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(25020)]));
                this.columnK8KeyField58 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(379420)]));
                this.columnK8KeyField59 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(466384)]));
                this.columnK8KeyField60 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(208032)]));
                this.columnK8KeyField61 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(257216)]));
                this.columnK8KeyField62 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(9312)]));
                this.columnK8KeyField63 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(258216)]));
                this.columnK8KeyField64 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(25880)]));
                this.columnK8KeyField65 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(389704)]));
                this.columnK8KeyField66 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(66822)]));
                this.columnK8KeyField67 = ((global::System.Data.DataColumn)(this.Columns[wE0wjGrJEf7jTVYxm8E2(207696)]));
            }
        }
    }
}
