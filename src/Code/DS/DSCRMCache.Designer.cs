namespace WCClient.Code.DS {
    using System;
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("DSCRMCache")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class DSCRMCache : global::System.Data.DataSet {
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class CRMDataTable : global::System.Data.TypedTableBase<CRMRow> {
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            internal void InitVars() {
                this.columnID = base.Columns["ID"];
                this.columnNickName = base.Columns["NickName"];
                this.columnName = base.Columns["Name"];
                this.columnUserType = base.Columns["UserType"];
                this.columnBrithday = base.Columns["Brithday"];
                this.columnSeniority = base.Columns["Seniority"];
                this.columnDepartment = base.Columns["Department"];
                this.columnPosition = base.Columns["Position"];
                this.columnPositionStr = base.Columns["PositionStr"];
                this.columnPosition2 = base.Columns["Position2"];
                this.columnPosition2Str = base.Columns["Position2Str"];
                this.columnLevel = base.Columns["Level"];
                this.columnLevelStr = base.Columns["LevelStr"];
                this.columnEducation = base.Columns["Education"];
                this.columnSchool = base.Columns["School"];
                this.columnNation = base.Columns["Nation"];
                this.columnNativePlace = base.Columns["NativePlace"];
                this.columnHukou = base.Columns["Hukou"];
                this.columnCurrentAddress = base.Columns["CurrentAddress"];
                this.columnCurrentCity = base.Columns["CurrentCity"];
                this.columnMaritalStatus = base.Columns["MaritalStatus"];
                this.columnContactPerson = base.Columns["ContactPerson"];
                this.columnContactPhone = base.Columns["ContactPhone"];
                this.columnEmergencyContact = base.Columns["EmergencyContact"];
                this.columnEmergencyPhone = base.Columns["EmergencyPhone"];
                this.columnSpecialCase = base.Columns["SpecialCase"];
                this.columnDoctorPhone = base.Columns["DoctorPhone"];
                this.columnDoctorEmail = base.Columns["DoctorEmail"];
            }
        }
    }
}

#pragma warning restore 1591
