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
            ///Represents strongly named DataRow class.
            ///</summary>
        public partial class CloudTaskRow : global::System.Data.DataRow {

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static System.Object GetOpennameColumn(System.Object a) { return ((global::WCClient.Code.DS.DSSessionCache.CloudTaskDataTable)a).opennameColumn; }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static System.Object GetOperatornameColumn(System.Object a) { return ((global::WCClient.Code.DS.DSSessionCache.CloudTaskDataTable)a).operatornameColumn; }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsColumnNull(System.Object a, System.Object b) { return ((System.Data.DataRow)a).IsNull((System.Data.DataColumn)(b)); }
        }
    }
}

#pragma warning restore 1591
