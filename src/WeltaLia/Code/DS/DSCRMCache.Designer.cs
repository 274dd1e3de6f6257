namespace WeltaLia.Code.DS {
    
    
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
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void InitClass() {
                this.columnCustName = new global::System.Data.DataColumn("CustName", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustName);
                this.columnCustAddress = new global::System.Data.DataColumn("CustAddress", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustAddress);
                this.columnCustCity = new global::System.Data.DataColumn("CustCity", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustCity);
                this.columnCustDistrict = new global::System.Data.DataColumn("CustDistrict", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustDistrict);
                this.columnCustState = new global::System.Data.DataColumn("CustState", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustState);
                this.columnCustPostCode = new global::System.Data.DataColumn("CustPostCode", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustPostCode);
                this.columnCustContactName = new global::System.Data.DataColumn("CustContactName", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustContactName);
                this.columnCustContactPhone = new global::System.Data.DataColumn("CustContactPhone", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustContactPhone);
                this.columnCustContactMobile = new global::System.Data.DataColumn("CustContactMobile", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustContactMobile);
                this.columnCustContactFax = new global::System.Data.DataColumn("CustContactFax", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustContactFax);
                this.columnCustContactEmail = new global::System.Data.DataColumn("CustContactEmail", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustContactEmail);
                this.columnCustSalesName = new global::System.Data.DataColumn("CustSalesName", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesName);
                this.columnCustSalesMobile = new global::System.Data.DataColumn("CustSalesMobile", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesMobile);
                this.columnCustSalesEmail = new global::System.Data.DataColumn("CustSalesEmail", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesEmail);
                this.columnCustSalesQQ = new global::System.Data.DataColumn("CustSalesQQ", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesQQ);
                this.columnCustSalesMSN = new global::System.Data.DataColumn("CustSalesMSN", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesMSN);
                this.columnCustSalesSkype = new global::System.Data.DataColumn("CustSalesSkype", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesSkype);
                this.columnCustSalesBBS = new global::System.Data.DataColumn("CustSalesBBS", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesBBS);
                this.columnCustRemark = new global::System.Data.DataColumn("CustRemark", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustRemark);
                this.columnCustLevel = new global::System.Data.DataColumn("CustLevel", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustLevel);
                this.columnCustType = new global::System.Data.DataColumn("CustType", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustType);
                this.columnCustMode = new global::System.Data.DataColumn("CustMode", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustMode);
                this.columnCustWebsite = new global::System.Data.DataColumn("CustWebsite", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustWebsite);
                this.columnCustCurrency = new global::System.Data.DataColumn("CustCurrency", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustCurrency);
                this.columnCustPayment = new global::System.Data.DataColumn("CustPayment", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustPayment);
                this.columnCustRate = new global::System.Data.DataColumn("CustRate", typeof(global::System.Decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustRate);
                this.columnID = new global::System.Data.DataColumn("ID", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnID);
                this.columnCustScale = new global::System.Data.DataColumn("CustScale", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustScale);
                this.columnCustIndustry = new global::System.Data.DataColumn("CustIndustry", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustIndustry);
                this.columnCustSource = new global::System.Data.DataColumn("CustSource", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSource);
                this.columnCustArea = new global::System.Data.DataColumn("CustArea", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustArea);
                this.columnCustStock = new global::System.Data.DataColumn("CustStock", typeof(global::System.Decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustStock);
                this.columnCustBankName = new global::System.Data.DataColumn("CustBankName", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustBankName);
                this.columnCustBankAccount = new global::System.Data.DataColumn("CustBankAccount", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustBankAccount);
                this.columnCustTaxno = new global::System.Data.DataColumn("CustTaxno", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustTaxno);
                this.columnCustCreditTerm = new global::System.Data.DataColumn("CustCreditTerm", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustCreditTerm);
                this.columnCustCreditQuota = new global::System.Data.DataColumn("CustCreditQuota", typeof(global::System.Decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustCreditQuota);
                this.columnCustCreditDay1 = new global::System.Data.DataColumn("CustCreditDay1", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustCreditDay1);
                this.columnCustCreditDay2 = new global::System.Data.DataColumn("CustCreditDay2", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustCreditDay2);
                this.columnCustProvince = new global::System.Data.DataColumn("CustProvince", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustProvince);
                this.columnCustCounty = new global::System.Data.DataColumn("CustCounty", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustCounty);
                this.columnCustSalesName2 = new global::System.Data.DataColumn("CustSalesName2", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesName2);
                this.columnCustSalesMobile2 = new global::System.Data.DataColumn("CustSalesMobile2", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesMobile2);
                this.columnCustSalesEmail2 = new global::System.Data.DataColumn("CustSalesEmail2", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesEmail2);
                this.columnCustSalesQQ2 = new global::System.Data.DataColumn("CustSalesQQ2", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesQQ2);
                this.columnCustSalesMSN2 = new global::System.Data.DataColumn("CustSalesMSN2", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesMSN2);
                this.columnCustSalesSkype2 = new global::System.Data.DataColumn("CustSalesSkype2", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesSkype2);
                this.columnCustSalesBBS2 = new global::System.Data.DataColumn("CustSalesBBS2", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesBBS2);
                this.columnCustSalesMobile3 = new global::System.Data.DataColumn("CustSalesMobile3", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesMobile3);
                this.columnCustSalesEmail3 = new global::System.Data.DataColumn("CustSalesEmail3", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesEmail3);
                this.columnCustSalesQQ3 = new global::System.Data.DataColumn("CustSalesQQ3", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesQQ3);
                this.columnCustSalesMSN3 = new global::System.Data.DataColumn("CustSalesMSN3", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesMSN3);
                this.columnCustSalesSkype3 = new global::System.Data.DataColumn("CustSalesSkype3", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesSkype3);
                this.columnCustSalesBBS3 = new global::System.Data.DataColumn("CustSalesBBS3", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustSalesBBS3);
                this.columnCustPayDate = new global::System.Data.DataColumn("CustPayDate", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustPayDate);
                this.columnCustBelong = new global::System.Data.DataColumn("CustBelong", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustBelong);
                this.columnCoName = new global::System.Data.DataColumn("CoName", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCoName);
                this.columnCoAddress = new global::System.Data.DataColumn("CoAddress", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCoAddress);
                this.columnCoCity = new global::System.Data.DataColumn("CoCity", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCoCity);
                this.columnCoDistrict = new global::System.Data.DataColumn("CoDistrict", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCoDistrict);
                this.columnCoState = new global::System.Data.DataColumn("CoState", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCoState);
                this.columnCoPostCode = new global::System.Data.DataColumn("CoPostCode", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCoPostCode);
                this.columnmycontactname = new global::System.Data.DataColumn("mycontactname", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmycontactname);
                this.columnmycontactmobile = new global::System.Data.DataColumn("mycontactmobile", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmycontactmobile);
                this.columnmycontactemail = new global::System.Data.DataColumn("mycontactemail", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmycontactemail);
                this.columnmysalesname = new global::System.Data.DataColumn("mysalesname", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmysalesname);
                this.columnmysalesmobile = new global::System.Data.DataColumn("mysalesmobile", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmysalesmobile);
                this.columnmysalesemail = new global::System.Data.DataColumn("mysalesemail", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmysalesemail);
                this.columnmysalesqq = new global::System.Data.DataColumn("mysalesqq", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmysalesqq);
                this.columnmysalesmsn = new global::System.Data.DataColumn("mysalesmsn", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmysalesmsn);
                this.columnmysalesskype = new global::System.Data.DataColumn("mysalesskype", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmysalesskype);
                this.columnmysalesbbs = new global::System.Data.DataColumn("mysalesbbs", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnmysalesbbs);
                this.columnCustTel = new global::System.Data.DataColumn("CustTel", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustTel);
                this.columnCustEmail = new global::System.Data.DataColumn("CustEmail", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustEmail);
                this.columnCustDeposit = new global::System.Data.DataColumn("CustDeposit", typeof(global::System.Decimal), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustDeposit);
                this.columnTransDate = new global::System.Data.DataColumn("TransDate", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTransDate);
                this.columnCreateDate = new global::System.Data.DataColumn("CreateDate", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreateDate);
                this.columnoperatorid = new global::System.Data.DataColumn("operatorid", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnoperatorid);
                this.columnaccountid = new global::System.Data.DataColumn("accountid", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnaccountid);
                this.columnCustBirthday1 = new global::System.Data.DataColumn("CustBirthday1", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustBirthday1);
                this.columnCustBirthday2 = new global::System.Data.DataColumn("CustBirthday2", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustBirthday2);
                this.columnCustBirthday3 = new global::System.Data.DataColumn("CustBirthday3", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustBirthday3);
                this.columncardissue = new global::System.Data.DataColumn("cardissue", typeof(object), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columncardissue);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("PK_DSCRMCache_CRM", new global::System.Data.DataColumn[] {
                                this.columnCustName}, true));
                this.columnCustName.AllowDBNull = false;
                this.columnCustName.Unique = true;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public CRMRow NewCRMRow() {
                return ((CRMRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new CRMRow(builder);
            }
        }
    }
}

#pragma warning restore 1591
