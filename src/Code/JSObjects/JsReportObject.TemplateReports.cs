/*
 * Connects the embedded Chromium page to the service client for the report screens. Each public
 * method fetches data through Adapter.RunAllFunc or HostWindow.AppClient, reshapes it as JSON, and
 * returns it to the page by naming a JavaScript callback in CallJsMethod. Operator and statistics
 * reports get derived names, are filtered by a selection encoded in a string, and are summed into
 * totals before the callback. The template methods list, filter, open, copy, delete and save
 * custom report templates. Copying renumbers query ids, and saving requires names to be unique
 * within a template class. Most failed fetches end the call without any callback, so the page gets
 * no reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WCClient.Code.Controls;
using WCClient.Code.WCF;
using WCClient.Code.Models;
using System.Web;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using WCClient.Properties;
using System.Windows.Forms;
using WCClient.Code.Factory;
using WCClient.Code.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.Event;

namespace WCClient.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        /// <summary>
        /// Entry point for the page. It passes a null report, so the report property of the
        /// callback is null.
        /// </summary>
        public void LoadOperatorReport()
        {
            loadOperatorReport(null);
        }
        private void loadOperatorReport(JObject report)
        {
            // Fetches the operator list for the current user. On failure the method returns before
            // any callback; the second lambda only formats a message from the failed result's Msg.
            var retEnumOper = Adapter.RunAllFunc(retClient =>
            {
                return retClient.Obj.GetEnumOper(CurrentUser.UserOID);
            }, result => string.Format("result:{0}", result.Msg));
            if (!retEnumOper.Success)
            {
                return;
            }
            var enumOpers = retEnumOper.Data;
            // Only JObject elements are enriched here. JArray elements are handled by the later
            // loop, and other tokens pass through unchanged.
            foreach (var op in enumOpers.OfType<JObject>())
            {
                var g = op["operpri"];
                JObject pris = null;
                // If operpri is a JValue whose text, after CheckData.Check_Long, is blank, the row
                // is left without groupname and operatorname. Otherwise operpri is read as a JSON
                // string that holds an object.
                if (g is JValue && string.IsNullOrWhiteSpace(CheckData.Check_Long(g.ToString()).ToString()))
                {
                }
                else
                {
                    pris = JsonConvert.DeserializeObject<JObject>(op["operpri"].ToString());
                    var groupName = pris["groupname"];
                    // Missing keys are written as explicit JSON nulls, so the row still carries
                    // the property.
                    op["groupname"] = groupName ?? new JValue((string)null);
                    var operName = pris["operatorname"];
                    op["operatorname"] = operName ?? new JValue((string)null);
                }
                // statustype gets the same blank check as operpri, here using
                // CheckData.Check_Byte.
                var status = op["statustype"];
                if (status is JValue && string.IsNullOrWhiteSpace(CheckData.Check_Byte(status.ToString()).ToString()))
                {
                }
                else
                {
                    tbldefbase statusInfo;
                    // int.Parse throws on text that is not an integer, and that ends the whole
                    // call with no callback.
                    var statuId = int.Parse(op["statustype"].ToString());
                    var statusType = JsUtils.Model.EnumField.GetField<StatusType>(statuId);
                    var statusName = statusType.Description;
                    // The enum description is the fallback. A matching entry in ReportDataMgr's
                    // StatusTypes overrides it, using its Name first and its Description when Name
                    // is null.
                    ReportDataMgr.ReportModel.StatusTypes.TryGetValue(statuId, out statusInfo);
                    if (statusInfo != null)
                    {
                        statusName = statusInfo.Name ?? statusInfo.Description;
                    }
                    op["statusname"] = statusName;
                }
                // serviceranking is normalised through CheckData.Check_Byte and written back, then
                // mapped to a label. Values 1, 2, 3 and 255 each have their own text; every other
                // value, including 0, gets the last label.
                var rank = CheckData.Check_Byte(op.Get("serviceranking"));
                op["serviceranking"] = rank;
                if (rank == 1)
                {
                    op["rankname"] = "排序靠前";
                }
                else if (rank == 2)
                {
                    op["rankname"] = "顾客最多";
                }
                else if (rank == 3)
                {
                    op["rankname"] = "按接待量排序";
                }
                else if (rank == 255)
                {
                    op["rankname"] = "特殊用途";
                }
                else
                {
                    op["rankname"] = "排序靠后";
                }
            }
            // Each empty nested array gets one object with the current user's OID as operatorid,
            // so no nested array reaches the page empty.
            foreach (var a in enumOpers.OfType<JArray>())
            {
                if (a.Count == 0)
                {
                    a.Add(new JObject { new JProperty("operatorid", CurrentUser.UserOID) });
                }
            }

            // The list, enriched in place, goes to onOperatorInit together with the report
            // argument.
            CallJsMethod("onOperatorInit", new JObject {
                new JProperty("enumOpers", enumOpers),
                new JProperty("report", report)
            });
        }

        /// <summary>
        /// Called with null words and a null id, so key is empty and selectOid stays 0. No
        /// appraisal row is filtered out, and the totals cover every row.
        /// </summary>
        public void LoadStatisticsReport()
        {
            loadStatisticsReport(HostWindow.Chromium,null, null);
        }

        private void loadStatisticsReport(BrowserCore browser, string inWords, string selectId)
        {
            // inWords is split on underscores, and the first part becomes the key that picks the
            // filter. Example: "group_x_12" gives key "group" and, since "x" is not the fixed
            // label compared below, selectOid 12.
            string[] wordArray = string.IsNullOrEmpty(inWords) ? new string[0] : inWords.Split(new[] { '_' }, StringSplitOptions.None);
            string key = wordArray.Length > 0 ? wordArray[0] : string.Empty; //关键字 
            long selectOid = 0; //被选中项
            // Only a three-part string takes its own third part as the selection. Any other length
            // falls back to selectId, where a blank value or "0" leaves selectOid at 0. long.Parse
            // throws on a non-numeric part.
            if (wordArray.Length == 3)
            {
                if (wordArray[1] != "全部")
                {
                    selectOid = long.Parse(wordArray[2]);
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(selectId) && selectId != "0")
                {
                    selectOid = long.Parse(selectId);
                }
            }

            // Fetches the statistics report for the current user. On failure the method returns
            // before any callback.
            var retReport = Adapter.RunAllFunc(retClient =>
            {
                return retClient.Obj.GetStatisticsReport(CurrentUser.UserOID);
            }, result => string.Format("报表获取失败，{0}", result.Msg));
            if (!retReport.Success)
            {
                return;
            }
            var report = retReport.Data;

            var appraises = report["appraises"];
            string grpOid = null;
            // grpOid chooses group filtering. "client" takes the group from the report itself,
            // "group" and "manager" use the selected OID when one was given, and any other key
            // leaves grpOid null.
            switch (key)
            {
                case "client":
                    grpOid = (string)report["grpOid"];
                    break;
                case "group":
                case "manager":
                    if (selectOid != 0)
                    {
                        grpOid = selectOid.ToString();
                    }
                    break;
            }

            // enumOpers maps each operator to its group. It is used to test the group of every
            // appraisal row.
            var enumOpers = report["enumOpers"].ToObject<List<SimpleOperatorItem>>();
            var totalAppraise = new StatisticsAppraiseItem();
            var filteredAppraises = new JArray();
            // Each row either passes the filter or is skipped with continue before it reaches the
            // totals. The totals and the returned list therefore cover the same rows.
            foreach (JObject appraise in appraises)
            {
                var item = Newtonsoft.Json.JsonConvert.DeserializeObject<StatisticsAppraiseItem>(appraise.ToString());
                // Under group filtering a row is kept only if its operator is listed and its
                // groupid equals grpOid after CheckData.Check_Long. A row whose operator is
                // missing from enumOpers is dropped.
                if (grpOid != null)
                {
                    var group = enumOpers.FirstOrDefault(op => op.operatorid == item.operatorid);
                    if (group == null || group.groupid != CheckData.Check_Long(grpOid))
                    {
                        continue;
                    }
                }
                else if ("operator" == key && selectOid != 0)
                {
                    // Without a group, key "operator" with a selection keeps only that operator's
                    // rows. Every other case keeps all rows.
                    if (item.operatorid != selectOid)
                    {
                        continue;
                    }
                }

                // Each counter of a kept row is added to the running total. The rates are not
                // summed; they are derived afterwards from the summed counts.
                totalAppraise.validchat = totalAppraise.validchat + item.validchat;
                totalAppraise.chatcount = totalAppraise.chatcount + item.chatcount;
                totalAppraise.invalidcount = totalAppraise.invalidcount + item.invalidcount;
                totalAppraise.generalcount = totalAppraise.generalcount + item.generalcount;
                totalAppraise.goodcount = totalAppraise.goodcount + item.goodcount;
                totalAppraise.bestcount = totalAppraise.bestcount + item.bestcount;
                totalAppraise.msgcount = totalAppraise.msgcount + item.msgcount;
                totalAppraise.ocount = totalAppraise.ocount + item.ocount;
                totalAppraise.vcount = totalAppraise.vcount + item.vcount;
                totalAppraise.scorecount = totalAppraise.scorecount + item.scorecount;
                totalAppraise.scoregood = totalAppraise.scoregood + item.scoregood;
                totalAppraise.scoregeneral = totalAppraise.scoregeneral + item.scoregeneral;
                totalAppraise.scorebad = totalAppraise.scorebad + item.scorebad;
                totalAppraise.oscoredcount = totalAppraise.oscoredcount + item.oscoredcount;

                // Sum of the good, general and bad scores of this row.
                var tdScore = new int[] { item.scoregood, item.scoregeneral, item.scorebad }.Sum();

                // Rates are percentages of scorecount, passed through CheckData.Check_Double and
                // suffixed with "%". Example: scoregood 3, scoregeneral 1, scorebad 0 and
                // scorecount 8 give 4 * 100 / 8 = 50 before the check.
                item.scorerate = (CheckData.Check_Double(tdScore * 1.0 * 100.0 / item.scorecount)) + "%";
                item.oscoredrate = (CheckData.Check_Double(item.oscoredcount * 1.0 * 100.0 / item.scorecount)) + "%";

                // The rates are also written into the JSON row, because the row that is returned
                // is the JSON one, not the deserialized item.
                appraise["scorerate"] = item.scorerate;
                appraise["oscoredrate"] = item.oscoredrate;
                filteredAppraises.Add(appraise);
            }
            // appraises is replaced so that the page receives only the kept rows.
            report["appraises"] = filteredAppraises;

            // The total rates come from the summed counts, so they are weighted by each row's
            // scorecount. Example: rows scoring 1 of 2 and 1 of 8 give 2 * 100 / 10 = 20, not the
            // mean of 50 and 12.5.
            var totalScore = new int[] { totalAppraise.scoregood, totalAppraise.scoregeneral, totalAppraise.scorebad }.Sum();
            totalAppraise.scorerate = (CheckData.Check_Double(totalScore * 1.0 * 100.0 / totalAppraise.scorecount)) + "%";
            totalAppraise.oscoredrate = (CheckData.Check_Double(totalAppraise.oscoredcount * 1.0 * 100.0 / totalAppraise.scorecount)) + "%";
            report["totalAppraise"] = JToken.FromObject(totalAppraise);

            // A missing pjTrends becomes an empty array so the query below has something to
            // enumerate. Under key "operator" only trends whose operatorid equals selectOid are
            // kept.
            var pjTrend = report["pjTrends"] ?? new JArray();
            if ("operator" == key)
            {
                report["pjTrends"] = new JArray(
                    from pj in pjTrend.OfType<JObject>()
                    where (long)pj["operatorid"] == selectOid
                    select pj);
            }
            // The report, modified in place, goes to onStatisticsInit.
            CallJsMethod("onStatisticsInit", report);
        }

        /// <summary>
        /// Loads the custom appraisal levels and sends them to onAppraiseLevelInit as JSON. On
        /// failure no callback is made.
        /// </summary>
        public void GetAppraiseLevel()
        {
            var retLevel = Adapter.RunAllFunc(retClient =>
            {
                return retClient.Obj.GetAppraiseLevel();
            }, result => string.Format("获取自定义评价等级出错,{0}", result.Msg));
            if (!retLevel.Success)
            {
                return;
            }
            var appraiseLevels = JToken.FromObject(retLevel.Data);
            CallJsMethod("onAppraiseLevelInit", appraiseLevels);
        }

        /// <summary>
        /// Reloads the page shown in the given browser by running location.reload() in it.
        /// </summary>
        private void refresh(BrowserCore browser)
        {
            browser.ExecuteJavascript("location.reload();");
        }

        #region 自定义报表导出功能
        /// <summary>
        /// Scans all templates for the lowest and highest tempid and sends both with the full list.
        /// With no templates, maxId stays 0 and minId stays int.MaxValue. After a failed fetch the
        /// callback gets null.
        /// </summary>
        public void LoadTemplateReport(IChromiumWebBrowser browseruri)
        {
            var result = new JObject();
            var rectp = HostWindow.AppClient.GetAllTemplates();
            if (rectp.Success)
            {
                var templates = rectp.Data.ToList();
                int imaxid = 0;
                int iminid = int.MaxValue;
                foreach (var item in templates)
                {
                    // tempid is cast to int for both bounds.
                    if (item.tempid > imaxid)
                    {
                        imaxid = (int)item.tempid;
                    }
                    if (item.tempid <iminid)
                    {
                        iminid = (int)item.tempid;
                    }
                }
                result["templates"] = JToken.FromObject(templates);
                result["maxId"] = imaxid;
                result["minId"] = iminid;
                CallJsMethod("onQueryTemplateListPanelInit", result);
            }
            else
            {
                CallJsMethod("onQueryTemplateListPanelInit", null);
            }
        }

        /// <summary>
        /// Sends only the templates of the given kind. Here maxId and minId are the first and last
        /// entries in the order the service returned them, not the result of a scan.
        /// </summary>
        public void FilterTemplateRepots(int kind)
        {
            var rectp = HostWindow.AppClient.GetAllTemplates();
            if (rectp.Success)
            {
                var templates = rectp.Data.Where(g => g.kind == kind).ToList();
                JObject obj = new JObject();
                if (templates != null && templates.Count > 0)
                {
                    obj["maxId"] = templates[0].tempid;
                    obj["minId"] = templates[templates.Count - 1].tempid;
                }
                else
                {
                    // When no template has that kind, the bounds come from all templates sorted by
                    // tempid, and the list sent is empty. With no templates at all, neither bound
                    // is set.
                    var ordered = rectp.Data.OrderByDescending(g => g.tempid).Take(1).ToList();
                    if (ordered.Count > 0)
                    {
                        obj["maxId"] = ordered[0].tempid;
                        ordered = rectp.Data.OrderBy(g => g.tempid).Take(1).ToList();
                        obj["minId"] = ordered[0].tempid;
                    }
                }
                obj["templates"] = JToken.FromObject(templates);
                CallJsMethod("onQueryTemplateListPanelInit", obj);
            }
        }

        /// <summary>
        /// tmpId goes through long.Parse, which throws on non-numeric text. The panel is called
        /// only when the fetch succeeded and returned data.
        /// </summary>
        public void ShowTemplateDetailPanel(string tmpId)
        {
            var rettp = HostWindow.AppClient.GetTemplateById(long.Parse(tmpId));
            if (rettp.Success)
            {
                if (rettp.Data != null)
                {
                    CallJsMethod("onLoadTemplateDetailPanel", JToken.FromObject(rettp.Data));
                }
            }
        }

        /// <summary>
        /// A tmpId of 0, or one that int.TryParse cannot read, leaves rid at 0 and opens a blank
        /// new template. Any other id loads that template, which is then copied, edited or viewed.
        /// </summary>
        public void LoadPanel(string tmpId, bool isEdit, bool isCopy)
        {
            TemplateModel tp = null;
            var isNew = false;
            int rid;
            int.TryParse(tmpId, out rid);
            if (rid != 0)
            {
                var rettp = HostWindow.AppClient.GetTemplateById(rid);
                if (rettp.Success)
                {
                    tp = rettp.Data;
                }
                // Copying turns the loaded template into a new one. isCopy is cleared, isNew is
                // set, and the copy's id becomes the source id plus one.
                if (isCopy && tp != null)
                {
                    isCopy = false;
                    isNew = true;
                    tp.tempid = rid + 1 > int.MaxValue ? int.MinValue : rid + 1;
                    // Query ids fall into two ranges by source: source 0 is counted from -100 and
                    // every other source from 100. The highest id in each range among the existing
                    // query templates becomes the base for renumbering.
                    var retnj = HostWindow.AppClient.GetQueryInfoTemplate();
                    if (retnj.Success)
                    {
                        var queryObj = retnj.Data;
                        int codemaxid = -100;
                        int buriedmaxid = 100;
                        foreach (QueryInfoTemplateModel item in queryObj)
                        {
                            if (item.source == 0)
                            {
                                if (item.queryid > codemaxid)
                                {
                                    codemaxid = (int)item.queryid;
                                }
                            }
                            else
                            {
                                if (item.queryid > buriedmaxid)
                                {
                                    buriedmaxid = (int)item.queryid;
                                }
                            }
                        }
                        // The next id is one above the highest found; if nothing exceeded the
                        // start value, numbering begins at the start value itself. Example: code
                        // ids -100, -99 and -97 give -96, and buried ids 101 and 104 give 105.
                        var nextcodeid = codemaxid==0-100?0-100:codemaxid + 1;
                        var nextburiedid = buriedmaxid == 100 ? 100 : buriedmaxid + 1;
                        // Columns are renumbered before query entries, and both draw from the same
                        // two counters. Each entry takes the next number in its range in that
                        // order. Example: two code columns and one code query get -96, -95 and
                        // -94.
                        foreach (ItemModel itemModel in tp.columns)
                        {
                            if (itemModel.source == 0)
                            {
                                itemModel.queryid = nextcodeid;
                                nextcodeid = nextcodeid + 1;
                            }else{
                                itemModel.queryid = nextburiedid;
                                nextburiedid = nextburiedid + 1;
                            }
                        }
                        foreach (QueryModel query in tp.query)
                        {
                            if (query.source == 0)
                            {
                                query.queryid = nextcodeid;
                                nextcodeid = nextcodeid + 1;
                            }
                            else
                            {
                                query.queryid = nextburiedid;
                                nextburiedid = nextburiedid + 1;
                            }
                        }
                    }
                }
                JObject temp = new JObject();
                // The edit panel receives tempti and attach as Base64 of their UTF-8 bytes, along
                // with isNew. When the template could not be loaded, nothing is sent.
                if (isEdit)
                {
                    if (tp != null)
                    {
                        temp["attach"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(tp.attach));
                        temp["tempclass"] = tp.tempclass;
                        temp["kind"] = tp.kind;
                        temp["tempid"] = tp.tempid;
                        temp["isEdit"] = isEdit;
                        temp["isNew"] = isNew;
                        string str = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(tp.tempti));
                        temp["tempti"] = str;
                        temp["self"] = tp.self;
                        temp["copy"] = tp.copy;
                        temp["maxrow"] = tp.maxrow;
                        temp["maxid"] = tp.maxid;
                        temp["count"] = tp.count;
                        temp["querycount"] = tp.querycount;
                        temp["querymaxpri"] = tp.querymaxpri;
                        temp["mainment"] = tp.mainment;
                        temp["columns"] = JToken.FromObject(tp.columns);
                        temp["query"] = JToken.FromObject(tp.query);
                        temp["handlenj"] = JToken.FromObject(tp.handlenj);
                        temp["helper"] = JToken.FromObject(tp.helper);
                        temp["order"] = JToken.FromObject(tp.order);

                        CallJsMethod("onLoadTnputTemplatePanel", temp);
                    }
                }
                else if (tp != null)
                {
                    // The view panel receives attach as Base64 but tempti as plain text, and gets
                    // isCopy instead of isNew.
                    temp["attach"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(tp.attach));
                    temp["tempclass"] = tp.tempclass;
                    temp["kind"] = tp.kind;
                    temp["tempid"] = tp.tempid;
                    temp["isEdit"] = isEdit;
                    temp["isCopy"] = isCopy;
                    temp["tempti"] = tp.tempti;
                    temp["self"] = tp.self;
                    temp["copy"] = tp.copy;
                    temp["maxrow"] = tp.maxrow;
                    temp["maxid"] = tp.maxid;
                    temp["count"] = tp.count;
                    temp["querycount"] = tp.querycount;
                    temp["querymaxpri"] = tp.querymaxpri;
                    temp["mainment"] = tp.mainment;
                    temp["columns"] = JToken.FromObject(tp.columns);
                    temp["query"] = JToken.FromObject(tp.query);
                    temp["handlenj"] = JToken.FromObject(tp.handlenj);
                    temp["helper"] = JToken.FromObject(tp.helper);
                    temp["order"] = JToken.FromObject(tp.order);
                    CallJsMethod("onLoadTemplatePanel", temp);
                }
            }
            else
            {
                // A new template starts with kind 0, is neither a copy nor an edit, and takes its
                // id from AppClient.GetNextTempId and a fixed default class label. It opens in the
                // edit panel.
                var script = new JObject();
                script["kind"] = 0;
                script["isCopy"] = false;
                script["isEdit"] = false;
                script["tempid"] = HostWindow.AppClient.GetNextTempId();
                script["tempclass"] = "新建分类";
                CallJsMethod("onLoadTnputTemplatePanel", script);
            }
        }

        /// <summary>
        /// Only the creator may delete a template, matched by comparing self with the current
        /// user's OID. Anyone else sees a message that closes after 3000 ms. If the fetch fails, no
        /// callback is made.
        /// </summary>
        public void DeleteDesingInfo(int delId)
        {
            var rectp = HostWindow.AppClient.GetTemplateById(delId);
            if (rectp.Success)
            {
                var itemModel = rectp.Data;
                // deleteTemplateResult receives false when the user is refused or cancels, and
                // true once DelTemplateById has been called.
                if (CurrentUser.UserOID != itemModel.self)
                {
                    MessageBoxHelper.Timeout("只能删除自己创建的模板！", 3000);
                    CallJsMethod("deleteTemplateResult", false);
                }
                else
                {
                    var result = MessageBoxHelper.ShowQuestion(string.Format("确定要删除模板{0}吗?", itemModel.tempti));
                    // Only Cancel stops the deletion. Any other dialog result proceeds to delete.
                    if (result == DialogResult.Cancel)
                    {
                        CallJsMethod("deleteTemplateResult", false);
                    }
                    else
                    {
                        HostWindow.AppClient.DelTemplateById(delId);
                        CallJsMethod("deleteTemplateResult", true);
                    }
                }
            }
        }

        /// <summary>
        /// message is the page's JSON for a TemplateModel. It is checked against every stored
        /// template before being added or updated.
        /// </summary>
        public void SaveTemplateDefine(string message)
        {
            var tmptp = Newtonsoft.Json.JsonConvert.DeserializeObject<TemplateModel>(message);
            var retTps = HostWindow.AppClient.GetAllTemplates();
            var templates = retTps.Data.ToList();
            int tempid = tmptp.tempid;
            string savetempName = tmptp.tempti;
            int savetempClass = tmptp.tempclass;
            bool isEdit = Convert.ToBoolean(tmptp.isEdit);

            // Same id without isEdit is refused. Same id with isEdit, when not a copy, rechecks
            // the name only if the class or name changed. A different id with the same class and
            // name is refused. Every refusal shows a message and returns with no callback.
            foreach (var item in templates)
            {
                if (item.tempid == tempid)
                {
                    if (!isEdit)
                    {//不覆盖功能
                        MessageBoxHelper.Show("ID号为 " + tempid + " 模板已经存在,修改为覆盖请勾选高级选项！");
                        return;
                    }
                    if (!tmptp.isCopy)
                    {//不是复制功能
                        if (item.tempclass != savetempClass)
                        { //模板分类变更，重新检查模板名称
                            // The stored version of this template has a different class, so it
                            // cannot match itself in this scan.
                            foreach (var detailItem in templates)
                            {
                                if (detailItem.tempclass == savetempClass && detailItem.tempti == savetempName)
                                {
                                    MessageBoxHelper.Show("分类 " + savetempClass + " 的模板已经存在 " + savetempName + " ,同一分类模板名称不能重复！");
                                    return;
                                }
                            }
                        }
                        else
                        { //判断是否模板名称变更
                            if (item.tempti != savetempName)
                            {//模板名称变更，重新检查模板名称
                                // The stored version has the old name, so only another template in
                                // the same class can match here.
                                foreach (var detailItem in templates)
                                {
                                    if (detailItem.tempclass == savetempClass && detailItem.tempti == savetempName)
                                    {
                                        MessageBoxHelper.Show("分类 " + savetempClass + " 的模板已经存在 " + savetempName + " ,同一分类模板名称不能重复！");
                                        return;
                                    }
                                }

                            }
                        }
                    }
                }
                else
                {
                    if (item.tempclass == savetempClass && item.tempti == savetempName)
                    {//分类下面的ID可以不相同，但是名称不能相同
                        MessageBoxHelper.Show("分类 " + savetempClass + " 的模板已经存在 " + savetempName + " ,同一分类模板名称不能重复！");
                        return;
                    }
                }
            }
            // isEdit updates the template; otherwise it is added. saveTemplateResult gets true
            // only when the client call returns true, and nothing is sent otherwise.
            if (isEdit)
            {
                if (HostWindow.AppClient.UpdTemplate(tmptp))
                {
                    CallJsMethod("saveTemplateResult", true);
                }
            }
            else
            {
                if (HostWindow.AppClient.AddTemplate(tmptp))
                {
                    CallJsMethod("saveTemplateResult", true);
                }
            }
        }

        #endregion
    }
}
