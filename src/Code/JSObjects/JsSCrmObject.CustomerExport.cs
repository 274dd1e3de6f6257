 /*
  * Exports customer records to an Excel file. dof pages through the server's customer query and
  * turns each returned record into a DisplayCustomItem, with labels looked up from cached
  * dictionaries and operators. It then writes the rows with NPOIHelper to the file named by
  * this.filename. Column titles come from a built-in map, and a server-side setting can replace
  * the title of any field. The result flag and collected rows live in a vo instance, which is
  * passed to the form's thread through BeginInvokeEx when the check at the end passes.
  */
 using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.SessionState;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// CRM对象实体(给公海池或个人客户使用)
    /// </summary>
    public partial class JsSCrmObject : JSObject
    {
        private sealed partial class vn
        {
            /// <summary>
            /// Runs the whole export in one call. The hand-off after the try block does not depend
            /// on success, so it is reached both after a written file and after a caught exception.
            /// </summary>
            internal void dof()
            {
                // state gathers rows across all pages, and its success flag stays false unless the
                // file write at the end reports success.
                vo state = new vo();
                state.dog = this;
                state.success = false;
                state.list = new List<DisplayCustomItem>();
                try
                {
                    // filter must be a JSON object of string values, and its keys are sent as
                    // query parameters. Invalid JSON throws into the catch below.
                    Dictionary<string, string> objParams = JsonConvert.DeserializeObject<Dictionary<String, String>>(this.filter);
                    // The cache key is string concatenation: the numeric value of customer_class
                    // as text with "1" appended, or "2" on the next line. For example, a value of
                    // 4 would give the keys "41" and "42".
                    List<DictionaryItem> typeDictionarys = SettingCacheManager.GetCacheList<DictionaryItem>(((int)EnumDicType.customer_class).ToString() + 1, "");
                    List<DictionaryItem> dictionarys = SettingCacheManager.GetCacheList<DictionaryItem>(((int)EnumDicType.customer_class).ToString() + 2, "");
                    List<SimpleOperatorItem> operators = OperatorCacheManager.GetCacheList<SimpleOperatorItem>(null, "");
                    objParams["currentPage"] = EnumCustomerPoolType.manager.ToString();
                    List<CustomItem> objs = null;
                    DisplayCustomItem obj = null;
                    DictionaryItem dictionary = null;
                    SimpleOperatorItem simpleOperator = null;
                    string[] importTypes = null;
                    string[] statusDisplayList = new string[] { "已发放", "保护中", "配额内", "已接触", "阶段性", "已成交", "暂停联系", "流失", "无效", "禁用", "冻结" };
                    // Every entry is an empty string. A value outside 0 to 2 at the indexing below
                    // throws, which ends the export in the catch.
                    string[] optionDisplayList = new string[] { "", "", "" };
                    // At most 20 pages are requested. The loop can stop earlier through the
                    // totalCount check at its end.
                    for (int i = 0; i < 20; i++)
                    {
                        // Pages are numbered from 1, so i = 0 requests page 1.
                        objParams["currentPage"] = (i + 1).ToString();
                        // Ticks changes on every request, so each page gets a different URL.
                        string url = Config.ServerURL + "myphp/crm/v10/selectCrmCustomers.php" + "?accountID=" + Config.AccountID + "&token=" + DateTime.Now.Ticks;
                        if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.pool_manager))
                        {
                            objParams["currentOperatorID"] = Config.OperatorID.ToString(); //如果没有公海池的管理权限，那么必须加上此参数
                        }
                        // Each request asks for up to 1000 rows of the crmUserCenter data type.
                        string responseJson = RequestCommon.HttpGetData(url, "max=1000&dataType=crmUserCenter", objParams);
                        // An empty response skips both parsing and the totalCount check, so the
                        // loop moves on to the next page.
                        if (responseJson != "")
                        {
                            JObject jo = JsonConvert.DeserializeObject<JObject>(responseJson);
                            // A code that Check_Bool reads as false is treated as success. Only
                            // then is data parsed into rows.
                            if (!CheckData.Check_Bool(jo["code"]))
                            {
                                objs = JsonConvert.DeserializeObject<List<CustomItem>>(jo["data"].ToString());
                                if (objs != null && objs.Count > 0)
                                {
                                    foreach (CustomItem customItem in objs)
                                    {
                                        // A new vp is made per record because the lookup
                                        // predicates current.doi and current.doj are bound to that
                                        // instance.
                                        vp current = new vp();
                                        current.c = customItem;
                                        obj = new DisplayCustomItem();
                                        obj.name = CheckData.Check_String(current.c.name);
                                        obj.tel = CheckData.Check_String(current.c.tel);
                                        obj.email = CheckData.Check_String(current.c.email);
                                        obj.age = CheckData.Check_Int(current.c.age);
                                        obj.qq = CheckData.Check_String(current.c.qq);
                                        obj.weixin = CheckData.Check_String(current.c.weixin);
                                        obj.weibo = CheckData.Check_String(current.c.weibo);
                                        obj.contact = CheckData.Check_String(current.c.contact);
                                        obj.address = CheckData.Check_String(current.c.address);
                                        obj.remark = CheckData.Check_String(current.c.remark);
                                        obj.province = CheckData.Check_String(current.c.province);
                                        obj.city = CheckData.Check_String(current.c.city);
                                        obj.field1 = CheckData.Check_String(current.c.field1);
                                        // Each of these calls passes the row and a value derived
                                        // from the record, through Check_String or ToString("") or
                                        // by indexing optionDisplayList.
                                        JrvAGDMV8xtLea4vVHep(obj, CheckData.Check_String(z7ZtovMMzKGooUSO9qOF(current.c)));
                                        teTtGVMVrRcQNAq3dIXC(obj, CheckData.Check_String(kpymJKMV7bJhTXTGyeyD(current.c)));
                                        GDKSS4MVoTYM4Xgt2f5h(obj, CheckData.Check_String(NWmBHvMVTe4LcLCiqvKj(current.c)));
                                        FJxECCMVVmV0dyy2713f(obj, CheckData.Check_String(ExHl7lMVM73LUH72WXZu(current.c)));
                                        WbF0ASMVLZvRTP7vn8kL(obj, CheckData.Check_String(aEQE5KMVafAwgSEWtreN(current.c)));
                                        EAAfsxMVSeno6QonnLLe(obj, optionDisplayList[cjXfK6MVRBLusmauwxIB(current.c)]);
                                        OrpIrhMVIMo7pyU7fnsJ(obj, aYoxCiMV1U6aWdTKgTG5(current.c).ToString(""));
                                        Sq0KBLMVd2gAGjjPdLbI(obj, r0CjFTMVJ7uWPowZKflh(current.c).ToString(""));
                                        // A status within the table's bounds maps to its display
                                        // text, and anything at or above 11 becomes an empty
                                        // string.
                                        if (current.c.status < statusDisplayList.Length)
                                        {
                                            obj.status = statusDisplayList[current.c.status];
                                        }
                                        else
                                        {
                                            obj.status = "";
                                        }
                                        obj.dicItem = "";
                                        if (dictionarys != null && dictionarys.Count > 0)
                                        {
                                            // FirstOrDefault leaves dicItem empty when the
                                            // predicate matches no entry.
                                            dictionary = dictionarys.FirstOrDefault(new Func<DictionaryItem, bool>(current.doi));
                                            if (dictionary != null)
                                            {
                                                obj.dicItem = dictionary.Desc;
                                            }
                                        }
                                        obj.broker = "";
                                        if (operators != null && operators.Count > 0)
                                        {
                                            // broker likewise stays empty when no operator
                                            // matches.
                                            simpleOperator = operators.FirstOrDefault(new Func<SimpleOperatorItem, bool>(current.doj));
                                            if (simpleOperator != null)
                                            {
                                                obj.broker = simpleOperator.simName;
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(current.c.importTypes))
                                        {
                                            // importTypes is a '|'-separated list of dictionary
                                            // values, compared as text against each entry's value.
                                            importTypes = current.c.importTypes.Split('|');
                                            if (typeDictionarys != null && typeDictionarys.Count > 0)
                                            {
                                                foreach (DictionaryItem tempItem in typeDictionarys)
                                                {
                                                    if (importTypes.Contains(tempItem.value.ToString()))
                                                    {
                                                        // Matches are added in typeDictionarys order, not in
                                                        // importTypes order, and each is followed by a
                                                        // comma. For example, matched descriptions A and B
                                                        // give "A,B,", with a trailing comma.
                                                        obj.field5 = obj.field5 + tempItem.Desc + ",";
                                                    }
                                                }
                                            }
                                        }
                                        state.list.Add(obj);
                                    }
                                }
                            }
                            // Uses 500 per page. With totalCount 1200, the loop stops after page 3
                            // because 3 * 500 = 1500 ≥ 1200.
                            if ((i + 1) * 500 >= CheckData.Check_Int(jo["totalCount"])) { break; }
                        }
                    }
                    // With no rows, no file is written and success stays false.
                    if (state.list.Count > 0)
                    {
                        // Maps DisplayCustomItem property names to column titles. The settings
                        // read below can overwrite these titles or add new keys.
                        Dictionary<string, string> objPageField = new Dictionary<string, string>();
                        objPageField.Add("name", "姓名");
                        objPageField.Add("tel", "电话号码");
                        objPageField.Add("currentOperatorID", "当前所属人");
                        objPageField.Add("status", "状态");
                        objPageField.Add("email", "邮箱");
                        objPageField.Add("age", "年龄");
                        objPageField.Add("qq", "QQ");
                        objPageField.Add("weixin", "微信号");
                        objPageField.Add("weibo", "微博");
                        objPageField.Add("company", "公司名称");
                        objPageField.Add("field1", "公司地址");
                        objPageField.Add("dicItem", "客户类别");
                        objPageField.Add("broker", "经纪人");
                        objPageField.Add("contact", "联系人");
                        objPageField.Add("address", "个人地址");
                        objPageField.Add("remark", "备注");
                        objPageField.Add("province", "省份");
                        objPageField.Add("city", "城市");
                        objPageField.Add("field5", "意向地区");
                        objPageField.Add("field2", "意向楼盘");
                        objPageField.Add("field3", "意向产品");
                        objPageField.Add("field4", "意向亚类");
                        objPageField.Add("field6", "意向房型");
                        objPageField.Add("field7", "意向面积");
                        objPageField.Add("field8", "意向总价");
                        WCClient.Forms.frmSCRM frm = doe.scrmForm;
                        List<SettingParam> settings = new List<SettingParam>();
                        settings.Add(new SettingParam
                        {
                            key = "crm_source",
                            valueStr = EnumLng.none.ToString()
                        });
                        // Reads the crm_source setting through the form. An empty result leaves
                        // the built-in titles unchanged.
                        string jsonStr = frm.GetSettings(settings, 1L);
                        if (string.Compare("", jsonStr) != 0)
                        {
                            JObject json = JsonConvert.DeserializeObject(jsonStr) as JObject;
                            if (!CheckData.Check_Bool(json["code"]) && !string.IsNullOrEmpty(json["data"].ToString()))
                            {
                                string[] item = new string[2];
                                if (!string.IsNullOrEmpty(json["data"][0]["value"].ToString()))
                                {
                                    // The decoded value is a '|'-separated list of "field,title"
                                    // pairs. For example, "field2,Project|bad" sets field2's title
                                    // to "Project" and ignores "bad" because it has no comma. Any
                                    // parts after the second are also ignored.
                                    foreach (string str in ((string)PXafdNMVpMT2CSkhXpFs(json["data"][0]["value"].ToString())).Split('|'))
                                    {
                                        item = str.Split(',');
                                        if (item.Length > 1)
                                        {
                                            // Assigning through the indexer replaces an existing
                                            // title or adds a new key without throwing on
                                            // duplicates.
                                            objPageField[item[0]] = item[1];
                                        }
                                    }
                                }
                            }
                        }
                        // The helper's return value becomes the export's success flag.
                        state.success = NPOIHelper.ChartDataSaveToXls<DisplayCustomItem>(this.filename, state.list, objPageField);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is only reported here. Execution then continues to the
                    // hand-off, with success still false.
                    MessageBoxEx.Show("错误信息：" + ex.ToString());
                }
                if (doe.scrmForm.CanBeInvokeForce && !HlcRGwMV9KdmxZSWSPaI(doe.scrmForm))
                {
                    // state.doh is queued on the form's thread without waiting, and it carries the
                    // result and rows collected above.
                    doe.scrmForm.BeginInvokeEx(new Action(state.doh));
                }
            }
        }
    }
}
