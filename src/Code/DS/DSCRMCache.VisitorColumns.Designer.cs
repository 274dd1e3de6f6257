namespace WCClient.Code.DS {
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("DSCRMCache")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class DSCRMCache : global::System.Data.DataSet {
		#region CRMDataTable - 缓存表

		/// <summary>
		///代表“CRM”表的强类型化行集合类。
		///</summary>
		[global::System.Serializable()]
		[global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
		public partial class CRMDataTable : global::System.Data.TypedTableBase<CRMRow> {
			[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
			[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
			private void InitClass() {
				this.columnCHKUID = new global::System.Data.DataColumn("CHKUID", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnCHKUID);
				this.columnChatType = new global::System.Data.DataColumn("ChatType", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnChatType);
				this.columnContact = new global::System.Data.DataColumn("Contact", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnContact);
				this.columnContetn = new global::System.Data.DataColumn("Contetn", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnContetn);
				this.columnContype = new global::System.Data.DataColumn("Contype", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnContype);
				this.columnCreateTime = new global::System.Data.DataColumn("CreateTime", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnCreateTime);
				this.columnDepartmentName = new global::System.Data.DataColumn("DepartmentName", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnDepartmentName);
				this.columnEarthDoor = new global::System.Data.DataColumn("EarthDoor", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnEarthDoor);
				this.columnEarthid = new global::System.Data.DataColumn("Earthid", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnEarthid);
				this.columnEvaluate = new global::System.Data.DataColumn("Evaluate", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnEvaluate);
				this.columnExpandProid = new global::System.Data.DataColumn("ExpandProid", typeof(decimal), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnExpandProid);
				this.columnExtent1 = new global::System.Data.DataColumn("Extent1", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnExtent1);
				this.columnExtent2 = new global::System.Data.DataColumn("Extent2", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnExtent2);
				this.columnExtent3 = new global::System.Data.DataColumn("Extent3", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnExtent3);
				this.columnIPAddress = new global::System.Data.DataColumn("IPAddress", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnIPAddress);
				this.columnIPName = new global::System.Data.DataColumn("IPName", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnIPName);
				this.columnIsCall = new global::System.Data.DataColumn("IsCall", typeof(decimal), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnIsCall);
				this.columnIsCop = new global::System.Data.DataColumn("IsCop", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnIsCop);
				this.columnIsOpen = new global::System.Data.DataColumn("IsOpen", typeof(decimal), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnIsOpen);
				this.columnIsRead = new global::System.Data.DataColumn("IsRead", typeof(decimal), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnIsRead);
				this.columnMemName = new global::System.Data.DataColumn("MemName", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnMemName);
				this.columnOpenNetTime = new global::System.Data.DataColumn("OpenNetTime", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnOpenNetTime);
				this.columnPayTime = new global::System.Data.DataColumn("PayTime", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnPayTime);
				this.columnPCType = new global::System.Data.DataColumn("PCType", typeof(decimal), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnPCType);
				this.columnPrice = new global::System.Data.DataColumn("Price", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnPrice);
				this.columnProductName = new global::System.Data.DataColumn("ProductName", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnProductName);
				this.columnPurchaseTime = new global::System.Data.DataColumn("PurchaseTime", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnPurchaseTime);
				this.columnSenderID = new global::System.Data.DataColumn("SenderID", typeof(decimal), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnSenderID);
				this.columnSystemMsg = new global::System.Data.DataColumn("SystemMsg", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnSystemMsg);
				this.columnSystemResult = new global::System.Data.DataColumn("SystemResult", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnSystemResult);
				this.columnSystemStatus = new global::System.Data.DataColumn("SystemStatus", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnSystemStatus);
				this.columnSystemTime = new global::System.Data.DataColumn("SystemTime", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnSystemTime);
				this.columnVIPGradeName = new global::System.Data.DataColumn("VIPGradeName", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnVIPGradeName);
				this.columnVIPLevel = new global::System.Data.DataColumn("VIPLevel", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnVIPLevel);
				this.columnWeChatPublicName = new global::System.Data.DataColumn("WeChatPublicName", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnWeChatPublicName);
				this.columnWxAddress = new global::System.Data.DataColumn("WxAddress", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnWxAddress);
				this.columnWxFriendCount = new global::System.Data.DataColumn("WxFriendCount", typeof(string), null, global::System.Data.MappingType.Element);
				base.Columns.Add(this.columnWxFriendCount);
				base.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnCHKUID}, true));
				this.columnCHKUID.AllowDBNull = false;
				this.columnCHKUID.Unique = true;
			}
		}

		#endregion
	}
}

#pragma warning restore 1591
