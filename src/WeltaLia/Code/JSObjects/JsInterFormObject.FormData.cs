/*
 * Serves form-template data from the local SQLite store to the embedded Chromium page, and exports
 * Word outlines of report forms. Each query method reads one table into a JArray of small JObjects
 * wrapped in a ServiceResult. The bool-returning entry points serialize those results with Json_Do
 * and push them to the page by running IMPManager callback scripts, so data reaches the page
 * through script calls rather than return values. The export method builds one .docx per
 * hard-coded form code through the shared DocxHelper.xdoc document, which InitWord must prepare
 * before each file's paragraphs are added.
 */
using Chromium.WebBrowser;
using Chromium.Remote;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json;
using WeltaLia.Code.Service;
using Newtonsoft.Json.Linq;
using WeltaLia.Code.Common;
using WeltaLia.Code.DBOpts;
using WeltaLia.Code.Models.DBTables;
using WeltaLia.Code.Service.Xml;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;
using System.Media;
using NPOI.XWPF.UserModel;
using WeltaLia.Code.JSObjects;
namespace WeltaLia.Code.JSObjects
{
    public partial class JsInterFormObject : JSObject
    {
        /// <summary>
        /// 加载的时候载入模板数据
        /// </summary>
        /// <returns></returns>
        public bool loadFormList()
        {
            // success turns true only after the callback script has been dispatched; if anything
            // throws, the catch sends the page a false callback with a server-busy message
            // instead.
            bool success = false;
            try
            {              
                // loadFormList1 catches its own exceptions, so a query failure never reaches the
                // catch below; the page then gets true together with whatever the unfilled
                // ServiceResult serializes to.
                hostForm.Chromium.ExecuteJavascript("IMPManager.loadFormListCallBack(true, "+Json_Do.Json_to_String(loadFormList1())+",'')");
                success = true;
            }
            catch
            {
                hostForm.Chromium.ExecuteJavascript("IMPManager.loadFormListCallBack(false,'','服务器繁忙')");
            }            

            return success;
        }
        /// <summary>
        /// 1 执行SQLITE的表单信息
        /// </summary>
        /// <returns></returns>
        public ServiceResult loadFormList1()
        {
            // Set_Success is called only when the query returns a table; a null table or an
            // exception leaves the result as constructed, and the caller still serializes it.
            ServiceResult result = new ServiceResult();
            try
            {
                List<object> sqlobjexc = new List<object>();
                List<object> sqlparameterArry = new List<object>();

                string userid = ServiceManager.Instance.UserAccountService.getLoginAccount().UserID;

                // The category join filters on UserID inside ON rather than WHERE, so templates
                // with no category row for this user are kept with null d columns, which IFNULL
                // labels 未分类. Sorting by IFNULL(ShowIndex,100) puts those after categories with a
                // lower ShowIndex: categories at 1 and 5 come first, then uncategorized templates
                // at 100, each group ordered by BindUnit.
                sqlobjexc.Add(@"SELECT a.*,b.Caption AS ChannelName,c.Caption AS SourceName,IFNULL(d.CategoryName,'未分类') AS CategoryName FROM cst_template_t a
                                                LEFT JOIN cst_crm_source_channel b ON a.WcChannelID = b.WcID 
                                                LEFT JOIN cst_crm_source c ON a.SourceType = c.WcID
                                                LEFT JOIN cst_template_category_t d ON a.TemplateGroup = d.FormCode AND d.UserID = @UserID
                                                WHERE a.UserID = @UserID ORDER BY IFNULL(d.ShowIndex,100) ASC , a.BindUnit ASC");

                // One anonymous object supplies @UserID for both placeholders in the query.
                sqlparameterArry.Add(new { UserID = userid });
                
                object oobjcource = ServiceManager.Instance.SqliteConService.Sql_GetData(sqlobjexc.ToArray(),true, sqlparameterArry.ToArray());
                // The cast assumes any non-null result is a DataTable; anything else throws
                // InvalidCastException, which the catch below logs.
                DataTable objcource = oobjcource == null ? null : (DataTable)oobjcource;
                if (objcource != null)
                {
                    JArray array = new JArray();                                               
                    // Output order follows the ORDER BY above, so the page receives templates
                    // already grouped by category. Each row becomes one object with six lower-case
                    // keys that the page reads.
                    for (int i = 0; i < objcource.Rows.Count; i++)
                    {
                        JObject itemdata = new JObject();
                        itemdata.Add("formname", CheckData.Check_String(objcource.Rows[i]["TemplateName"]));
                        itemdata.Add("formcode", CheckData.Check_String(objcource.Rows[i]["TemplateCode"]));
                        itemdata.Add("unitname", CheckData.Check_String(objcource.Rows[i]["BindUnit"]));
                        itemdata.Add("channelname", CheckData.Check_String(objcource.Rows[i]["ChannelName"]));
                        itemdata.Add("sourcename", CheckData.Check_String(objcource.Rows[i]["SourceName"]));
                        itemdata.Add("categoryname", CheckData.Check_String(objcource.Rows[i]["CategoryName"]));
                        array.Add(itemdata);

                    }
                    // An empty table still yields success with an empty array.
                    result.Set_Success(array);
                    
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("表单1" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// 当创建表单的时候加载数据
        /// </summary>
        /// <returns></returns>
        public bool loadCreateFormData()
        {
            bool success = false;
            try
            {
                // success is set before any script runs, so it stays true only if all 23 callbacks
                // are dispatched without throwing. An exception partway leaves the earlier lists
                // already delivered and skips the rest; this method sends the page no failure
                // callback.
                success = true;

                #region ***绑定部门**

                // Every list goes to the same loadCreateCallBack, so the page must dispatch on the
                // tag in the third argument; changing a tag here means changing the page script
                // too.
                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String( ServiceManager.Instance.ContactService.Load_List(EnumContactType.部门, CheckData.Check_Int(0)))+",'channel')");

                #endregion

                #region *** 绑定渠道**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadCrmch())+",'unit')");

                #endregion

                #region ***绑定客源来源**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadCrmso())+",'source')");

                #endregion

                #region ***数据的类型**

                // doAskLoadDict leaves its result unset when the query returns no table, so a tag
                // can arrive with an unfilled ServiceResult even though the first argument is
                // true.
                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(1001))+",'docvtype')");

                #endregion

                #region ***户型结构**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(1002))+",'httype')");

                #endregion

                #region ***装修情况**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(1006))+",'decorate')");

                #endregion

                #region ***朝向**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(1010))+",'housedir')");

                #endregion

                #region ***客户归属**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(1007))+",'ucdel')");

                #endregion

                #region ***客户状态**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(1008))+",'ucstatus')");

                #endregion

                #region ***意向状态**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String( doAskLoadDict(1009))+",'uisid')");

                #endregion

                #region ***客户来源**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(1012))+",'ucsid')");

                #endregion

                #region ***是否建档**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(5005))+",'isarch')");

                #endregion

                #region ***需求类型**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(5007))+",'demandtype')");

                #endregion

                #region ***客户类型**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(5008))+",'custype')");

                #endregion

                #region ***性别**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(1005))+",'gender')");

                #endregion

                #region ***客户属性**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(1019))+",'custprop')");

                #endregion

                #region ***户主**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(1022))+",'owner')");

                #endregion

                #region ***最高学历**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(5010))+",'xueli')");

                #endregion

                #region ***客户职业**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(1021))+",'occupa')");

                #endregion

                #region ***信用度**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(5012))+",'creditdegree')");

                #endregion

                #region ***付款方式**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(1013))+",'paytype')");

                #endregion

                #region ***客户姓氏**

                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true,"+Json_Do.Json_to_String(doAskLoadDict(1015))+",'xingshi')");

                #endregion
 
     
                #region report表单类型
                hostForm.Chromium.ExecuteJavascript("IMPManager.loadCreateCallBack(true," + Json_Do.Json_to_String(doAskLoadDict(5009)) + ",'reportinggroupcode')");
                
                #endregion
            }
            catch (Exception ex)
            {
                LogHelper.Log("加载数据出错：" + ex.ToString());
                success = false;
            }
            return success;

        }

        /// <summary>
        /// 建表单1
        /// </summary>
        /// <returns></returns>
        public ServiceResult doAskLoadCrmch()
        {
            // Unlike doAskLoadDict, this method calls Set_Success even when the query returns
            // null, giving the page an empty array; only an exception leaves the result unset.
            ServiceResult result = new ServiceResult();
            try
            {
                JArray arry = new JArray();                            
                List<object> sqlobjexc2 = new List<object>();
                // Reads the whole channel table with no filter or ordering, so rows arrive in
                // whatever order SQLite returns them.
                sqlobjexc2.Add("SELECT * FROM cst_crm_source_channel");
                object oobjchan = ServiceManager.Instance.SqliteConService.Sql_GetData(sqlobjexc2.ToArray(), true);
                DataTable objchan = oobjchan == null ? null : (DataTable)oobjchan;
                if (objchan != null)
                {                   
                    for (int itermchan = 0; itermchan < objchan.Rows.Count; itermchan++)
                    {
                        JObject item = new JObject();
                        // The page receives Caption under chid and WcID under name; renaming
                        // either key requires matching changes in the page script.
                        item.Add("chid", CheckData.Check_String(objchan.Rows[itermchan]["Caption"]));
                        item.Add("name",CheckData.Check_String(objchan.Rows[itermchan]["WcID"]));
                        arry.Add(item);
                    }

                }             
                   result.Set_Success(arry);
            }
            catch (Exception ex)
            {
                LogHelper.Log("建表单项273：" + ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// 查询客源来源列表
        /// </summary>
        /// <returns></returns>
        public ServiceResult doAskLoadCrmso()
        {
            ServiceResult result = new ServiceResult();
            try
            {
                JArray arry = new JArray();
                List<object> sqlobjexc1 = new List<object>();
                // Same unfiltered whole-table read as the channel query, with no parameters.
                sqlobjexc1.Add("SELECT* FROM cst_crm_source");
                object oobjsoure = ServiceManager.Instance.SqliteConService.Sql_GetData(sqlobjexc1.ToArray(), true);

                DataTable objsoure = oobjsoure == null ? null : (DataTable)oobjsoure;
                if (objsoure != null)
                {
                    for (int itemsoure = 0; itemsoure < objsoure.Rows.Count; itemsoure++)
                    {
                        JObject item = new JObject();
                        // Caption is stored under sourceid and WcID under value, the keys the page
                        // reads for the source list.
                        item.Add("sourceid", CheckData.Check_String(objsoure.Rows[itemsoure]["Caption"]));
                        item.Add("value", CheckData.Check_String(objsoure.Rows[itemsoure]["WcID"]));
                        arry.Add(item);
                    }

                }
                // Reached even when the query returned null, so a missing table still produces
                // success with an empty array.
                result.Set_Success(arry);
            }

            catch (Exception ex)
            {
                LogHelper.Log("建表单487：" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// 根据技术参数，传进去对应的值绑定
        /// </summary>
        /// <param name="WcCategory"></param>
        /// <returns></returns>
        public ServiceResult doAskLoadDict(int WcCategory)
        {
            ServiceResult result = new ServiceResult();
            try
            {

                JArray arry = new JArray();    
                List<object> sqlobjexc1 = new List<object>();
                // The category is passed as a parameter rather than concatenated. Rows are ordered
                // by WCID, which SQLite matches to the WcID column because its identifiers are
                // case-insensitive.
                sqlobjexc1.Add("Select* From cst_dict_t Where WcCategory=@WcCategory Order By WCID");

                List<object> sqlparameterArry1 = new List<object>();
                sqlparameterArry1.Add(new { WcCategory = WcCategory });
                object oobjdict = ServiceManager.Instance.SqliteConService.Sql_GetData(sqlobjexc1.ToArray(), false, sqlparameterArry1.ToArray());

                DataTable objdict = oobjdict == null ? null : (DataTable)oobjdict;
                if (objdict != null)
                {
                    for (int itemdict = 0; itemdict < objdict.Rows.Count; itemdict++)
                    {
                        JObject item = new JObject();

                        item.Add("Caption", CheckData.Check_String(objdict.Rows[itemdict]["Caption"]));
                        item.Add("WcID", CheckData.Check_String(objdict.Rows[itemdict]["WcID"]));
                        arry.Add(item);

                    }
                    // Success is set only inside the null check: a null table leaves the result
                    // unset, while a category with no rows gives success with an empty array.
                    result.Set_Success(arry);

                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("创建复写全部载入：" + ex.ToString());
            }
            return result;
        }
        #region 导出表单

        /// <summary>
        /// Writes one Word outline per entry of the fixed form list into the configured save path.
        /// An exception stops the loop, so later forms are skipped while files already written stay
        /// on disk, and the method can still return true.
        /// </summary>
        public bool doExportFormWord()
        {
            bool success = false;
            try
            {
                String filepath = ServiceManager.Instance.ConfigServcie.savePath;
                // Items are anonymous objects stored as object, so their properties cannot be read
                // directly; the JSON round-trip below recovers them.
                List<Object>  reportitemlist=new List<object>();
                reportitemlist.Add(new { formcode = "promotion", formname = "楼盘推广" });
                reportitemlist.Add(new { formcode = "badweather", formname = "膠着天气" });
                reportitemlist.Add(new { formcode = "reception", formname = "來访接待" });
                reportitemlist.Add(new { formcode = "timeather", formname = "天氣报告" });
                reportitemlist.Add(new { formcode = "salepromotion", formname = "促销活动" });
                reportitemlist.Add(new { formcode = "workreport", formname = "工作费用报告" });
                reportitemlist.Add(new { formcode = "monthwork", formname = "每日工作报告" });
                reportitemlist.Add(new { formcode = "mediaannounce", formname = "媒体报道" });
                reportitemlist.Add(new { formcode = "msalecomplete", formname = "销售活动的回顾" });
                reportitemlist.Add(new { formcode = "msaleplan", formname = "销售活动的建议" });
                foreach (var reportItem in reportitemlist)
                {
                    // Serializing and reparsing each item yields formcode and formname. formcode
                    // selects the item list loaded below, and formname becomes both the heading
                    // text and the file name.
                    string formtype =Newtonsoft.Json.Linq.JObject.Parse(JsonConvert.SerializeObject(reportItem))["formcode"].ToString();
                    string formname = Newtonsoft.Json.Linq.JObject.Parse(JsonConvert.SerializeObject(reportItem))["formname"].ToString();
                    // InitWord must run before any CreateParagraph call because every paragraph
                    // below is appended to the static DocxHelper.xdoc. It receives the same path
                    // that File.Create writes to at the end of this iteration.
                    DocxHelper.InitWord(filepath + "\\" + formname + ".docx");
                    XWPFParagraph p9 = DocxHelper.xdoc.CreateParagraph();
                    XWPFRun p9r0 = p9.CreateRun();
                    p9r0.FontFamily = "微软雅黑";
                    p9r0.FontSize = 21;
                    p9r0.SetText(formname);
                    p9r0.IsBold = true;
                    XWPFParagraph p91 = DocxHelper.xdoc.CreateParagraph();
                    XWPFRun p9r0t0=p91.CreateRun();
                    p9r0t0.FontFamily = "微软雅黑";
                    p9r0t0.FontSize = 17;                    
                    // A literal ##FormRemark line follows the title, written in the same ## marker
                    // style as the item lines below.
                    p9r0t0.SetText("##FormRemark");
                    p9r0t0.IsBold = true;
                    // Each item from Load_ItemList2 becomes one paragraph of two ## markers
                    // separated by a colon; an item with titleName Name and titleCode name gives
                    // ##Name:##name.
                    foreach (WeltaLia.Code.Models.UITable.Inf.XinXiMobanXiangxi row in ServiceManager.Instance.formManagerService.Load_ItemList2(formtype))
                    {
                        XWPFParagraph p = DocxHelper.xdoc.CreateParagraph();
                        XWPFRun r0 = p.CreateRun();
                        r0.FontFamily = "微软雅黑";
                        r0.FontSize = 16;                           
                        r0.SetText("##"+row.titleName+":"+"##"+row.titleCode);
                        r0.AddBreak();
                    }
                    // File.Create truncates any existing file at this path, so repeated exports
                    // overwrite earlier ones, and two forms with the same formname would overwrite
                    // each other.
                    FileStream fsnew = File.Create(filepath + "\\" + formname+ ".docx");
                    DocxHelper.xdoc.Write(fsnew);
                    fsnew.Close();
                    fsnew.Dispose();
                    LogHelper.Log("导出word成功！");
                    // Once set, success stays true even if a later form throws, so true means at
                    // least one file was written.
                    success = true;
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("导出WORD错误：" + ex.ToString());
            }
            return success;
        }

        #endregion
    }
}
