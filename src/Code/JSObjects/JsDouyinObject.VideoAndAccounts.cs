/*
 * Bridges the embedded browser page to the short-video server for video statistics and account
 * handling. Each public method reads fields from the JObject the page script passes in and copies
 * them into a string dictionary of form fields. It posts that dictionary through
 * AppGlobal.Client.DoYinHttpRequest to a path under /Action/V1_2/DouYin/ and reports back by
 * running a script that calls a named JS callback only if the page defines one. Most methods
 * forward the deserialized JsResultModel, the two account lists forward the raw response text, and
 * the export writes an xls file through NPOIHelper instead.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.Models.DouYin;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using WCClient.Code.Service;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 短视频管理
    /// </summary>
    public partial class JsDouyinObject : JSObject
    {

        /// <summary>
        /// JS调用方法
        /// </summary>
        /// <param name="jobj"></param>
        public void DoyinReadFromServer(JObject jobj)
        {
            // The page number comes from the page script, and the next line clamps anything at or
            // below 1 (for example 0 or -2) to 1, while 5 passes through unchanged.
            int pageno = Validate.GetValue(jobj, "pageno").ToString().ToInt();
            pageno = pageno <= 1 ? 1 : pageno;
            Dictionary<string, string> p = new Dictionary<string, string>();
            p.Add("pageno", pageno.ToString());
            // The page size is fixed at 10 here, so the page script only chooses which page to
            // load, not how many rows it holds.
            p.Add("pagesize", "10");
             // The search filter is sent only when the key yields a value, but orderby, ordertype
             // and host below are always sent, so the page must supply all three.
             if (Validate.GetValue(jobj, "searchjson") != null)
            {
                p.Add("searchjson", Validate.GetValue(jobj, "searchjson").ToString());
            }
            p.Add("orderby", Validate.GetValue(jobj, "orderby").ToString());
            p.Add("ordertype", Validate.GetValue(jobj, "ordertype").ToString());
            p.Add("host",Validate.GetValue(jobj, "host").ToString());

            var result = AppGlobal.Client.DoYinHttpRequest("/Action/V1_2/DouYin/VideoManageList", p, "");
            JsResultModel jsResultModel =Newtonsoft.Json.JsonConvert.DeserializeObject<JsResultModel>(result);
            // On a failed result nothing is sent back and the callback is not run, so the page
            // gets no signal of the failure.
            if (jsResultModel.success)
            {
                // msg holds JSON text. It is parsed, written out compactly, then serialized again
                // as a string, so the callback receives a quoted, escaped JS string literal that
                // the page script has to parse itself.
                JObject rows = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(jsResultModel.msg.ToString());
                this.ExecuteScript(@"if(typeof(readFromServerCallback)=='function'){readFromServerCallback("+ Newtonsoft.Json.JsonConvert.SerializeObject(rows.ToString(Newtonsoft.Json.Formatting.None)) + ");}");
            }
        }

        /// <summary>
        /// 导出所有的
        /// </summary>
        /// <param name="jobj"></param>
        public void ExportVideoXls(JObject jobj)
        {
            Dictionary<string, string> p = new Dictionary<string, string>();
            // Page and size are fixed here rather than read from the page: one request for all the
            // matching rows.
            p.Add("pageno", "1");
            // int.MaxValue as the page size makes the server return the whole filtered result set
            // as page 1.
            p.Add("pagesize", int.MaxValue.ToString());
            if (Validate.GetValue(jobj, "searchjson") != null)
            {
                p.Add("searchjson",  Validate.GetValue(jobj, "searchjson").ToString());
            }
            p.Add("orderby", Validate.GetValue(jobj, "orderby").ToString());
            p.Add("ordertype", Validate.GetValue(jobj, "ordertype").ToString());
            p.Add("host", Validate.GetValue(jobj, "host").ToString());
            // The filename from the page is the target path handed to NPOIHelper.PageSaveToXls.
            string filename = Validate.GetValue(jobj, "filename").ToString();
            List<OperatorItem> operators = OperatorCacheManager.GetCacheList<OperatorItem>(null,"");
           

            var result = AppGlobal.Client.DoYinHttpRequest("/Action/V1_2/DouYin/VideoManageList", p, "");
            JsResultModel jsResultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<JsResultModel>(result);

            if (jsResultModel.success)
            {
                JObject recjo = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(jsResultModel.msg.ToString());
                // The rows array becomes a DataTable whose column names come from the JSON
                // property names of the rows.
                DataTable dt =  JsonConvert.DeserializeObject<DataTable>(recjo["rows"].ToSafeString());
                // The text label for the view status goes into a separate string column. The
                // numeric viewstatus column is read in the loop and dropped after it.
                dt.Columns.Add(new DataColumn("_viewstatus", typeof(System.String)));
                //过滤掉不需要的字段
                dt.Columns.Remove("backimgid");
                // DataColumnCollection.Remove(string) throws ArgumentException when the column is
                // absent, so every removed field must be present in the server's rows, or the
                // export stops here.
                dt.Columns.Remove("filesize");
                dt.Columns.Remove("shimgid");
                dt.Columns.Remove("vheight");
                dt.Columns.Remove("videoDesc");
                dt.Columns.Remove("vlength");
                dt.Columns.Remove("vwidth");
                dt.Columns.Remove("bimgname");
                dt.Columns.Remove("mittime");
                dt.Columns.Remove("simgname");
                dt.Columns.Remove("videoID");




                dt.Columns.Add(new DataColumn("_operator", typeof(System.String)));


                for (int i=0;i< dt.Rows.Count;i++)
                {
                    // The publish time is rewritten as text with minute precision, so seconds are
                    // dropped from the exported value.
                    dt.Rows[i]["pubdate"] = Validate.ToDateTime(dt.Rows[i]["pubdate"]).ToString("yyyy-MM-dd HH:mm");
                    // A positive opID copies the operator name into _operator; zero or a negative
                    // value gets the fixed placeholder label instead.
                    if (Validate.ToInt32(dt.Rows[i]["opID"]) >0)
                    {
                        dt.Rows[i]["_operator"] = dt.Rows[i]["opname"];

                    }
                    else
                    {
                        dt.Rows[i]["_operator"] = "未登记";
                    }

                    


                    // Only viewstatus 0 and 1 map to a label. Any other value leaves the empty
                    // string in _viewstatus.
                    string vs = "";
            
                    if (dt.Rows[i]["viewstatus"].ToInt() == 0)
                    {
                        vs = "正常";
                    }
                    else if (dt.Rows[i]["viewstatus"].ToInt() == 1)
                    {
                        vs = "停止展示";
                    }
                    dt.Rows[i]["_viewstatus"] = vs;
                }
                // opID, opname and viewstatus are removed only after the loop, because the loop
                // still reads them for every row.
                dt.Columns.Remove("opID");
                dt.Columns.Remove("opname");
                dt.Columns.Remove("viewstatus");
                // Maps the remaining column names to the sheet headings passed to PageSaveToXls;
                // the labels match the ones UpdateVideoDate converts back.
                Dictionary<string,string> cols = new Dictionary<string, string>();
                cols.Add("nname", "昵称");
                cols.Add("visitcount", "浏览");
                cols.Add("zancount", "点赞");
                cols.Add("commentcount", "评论");
                cols.Add("pubdate", "发布时间");
                cols.Add("vurl", "短视频地址");
                cols.Add("hotindex", "评分");
                cols.Add("_operator", "登记人");
                cols.Add("_viewstatus", "状态");

                // The page's callback runs with no argument and only when the save reports true; a
                // false return is silent.
                if (NPOIHelper.PageSaveToXls(filename, dt,cols))
                {
                    this.ExecuteScript("if(typeof(exportvideoxlsCallback)=='function'){exportvideoxlsCallback();}");
                }
            }
        }
        /// <summary>
        /// Runs the list request in a loop and reshapes each response with the same column removals
        /// and label mapping as ExportVideoXls. Each table is local to its own pass.
        /// </summary>
        public void Newmsg(JObject jobj)
        {
            
            Dictionary<string, string> p = new Dictionary<string, string>();
            int pageno = 1;
            int totalpage = 1;
            int pagesize = 0;

            // The same column-to-heading pairs as the export's cols dictionary.
            Dictionary<string, string> column = new Dictionary<string, string>();
            column.Add("nname", "昵称");
            column.Add("visitcount", "浏览");
            column.Add("zancount", "点赞");
            column.Add("commentcount", "评论");
            column.Add("pubdate", "发布时间");
            column.Add("vurl", "短视频地址");
            column.Add("hotindex", "评分");
            column.Add("_operator", "登记人");
            column.Add("_viewstatus", "状态");
            List<OperatorItem> operators = OperatorCacheManager.GetCacheList<OperatorItem>(null, "");

            // With pageno 1 and pagesize 0, the start index is (1 - 1) * 0 = 0, and the test is i
            // <= totalpage with totalpage 1, so the body runs for i = 0 and i = 1, two requests.
            for (int i = ((pageno - 1) * pagesize); i <= totalpage; i++)
            {


                // p has no entries at this point, so each request is sent with an empty form.
                var result = AppGlobal.Client.DoYinHttpRequest("/Action/V1_2/DouYin/VideoManageList", p, "");
                JsResultModel jsResultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<JsResultModel>(result);

                if (jsResultModel.success)
                {
                    JObject recjo = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(jsResultModel.msg.ToString());
                    DataTable dt = JsonConvert.DeserializeObject<DataTable>(recjo["rows"].ToSafeString());
                    dt.Columns.Add(new DataColumn("_viewstatus", typeof(System.String)));
                    //过滤掉不需要的字段
                    dt.Columns.Remove("backimgid");
                    dt.Columns.Remove("filesize");
                    dt.Columns.Remove("shimgid");
                    dt.Columns.Remove("vheight");
                    dt.Columns.Remove("videoDesc");
                    dt.Columns.Remove("vlength");
                    dt.Columns.Remove("vwidth");
                    dt.Columns.Remove("bimgname");
                    dt.Columns.Remove("mittime");
                    dt.Columns.Remove("simgname");
                    dt.Columns.Remove("videoID");

                    dt.Columns.Add(new DataColumn("_operator", typeof(System.String)));


                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        dt.Rows[j]["pubdate"] = Validate.ToDateTime(dt.Rows[j]["pubdate"]).ToString("yyyy-MM-dd HH:mm");
                        if (Validate.ToInt32(dt.Rows[j]["opID"]) > 0)
                        {
                            dt.Rows[j]["_operator"] = dt.Rows[j]["opname"];

                        }
                        else
                        {
                            dt.Rows[j]["_operator"] = "未登记";
                        }




                        string vs = "";

                        if (dt.Rows[j]["viewstatus"].ToInt() == 0)
                        {
                            vs = "正常";
                        }
                        else if (dt.Rows[j]["viewstatus"].ToInt() == 1)
                        {
                            vs = "停止展示";
                        }
                        dt.Rows[j]["_viewstatus"] = vs;
                    }
                    // Same cleanup as the export: the helper source columns go only after the row
                    // loop has read them.
                    dt.Columns.Remove("opID");
                    dt.Columns.Remove("opname");
                    dt.Columns.Remove("viewstatus");
                }
            }
                
        }



        /// <summary>
        /// 短视频账号录入
        /// </summary>
        /// <param name="jobj"></param>
        public void DouYinSaveNexinfo(JObject jobj)
        {
            Dictionary<string, string> p = new Dictionary<string, string>();
            p.Add("xinId", Validate.GetValue(jobj, "xinid").ToString());
            p.Add("url", Validate.GetValue(jobj, "url").ToString());
            p.Add("title", Validate.GetValue(jobj, "title").ToString());
            p.Add("rname", Validate.GetValue(jobj, "rname").ToString());
            // The page's xindex and yindex values are sent under the short keys x and y.
            p.Add("x",  Validate.GetValue(jobj, "xindex",false).ToString());
            p.Add("y", Validate.GetValue(jobj, "yindex", false).ToString());
            p.Add("errmsg", Validate.GetValue(jobj, "errmsg", false).ToString());
            p.Add("hotindex", Validate.GetValue(jobj, "hotindex", false).ToString());
            // type is always sent as 1, whatever the page passes.
            p.Add("type", "1");

            // Image ids and the operator id are added only when non-empty, so blank values are
            // left out of the request.
            if (Validate.GetValue(jobj, "headimg").ToString()!="")
            {
                p.Add("headimgid", Validate.GetValue(jobj, "headimg").ToString());
            }
            if (Validate.GetValue(jobj, "shimg").ToString() != "")
            {
                p.Add("shimgid", Validate.GetValue(jobj, "shimg").ToString());
            }
            if (Validate.GetValue(jobj, "bimg").ToString() != "")
            {
                p.Add("bimgid", Validate.GetValue(jobj, "bimg").ToString());
            }
            if (Validate.GetValue(jobj, "opID").ToString() != "")
            {
                p.Add("opid", Validate.GetValue(jobj, "opID").ToString());
            }

            // An empty xinId drops the id and the fields tied to it. Removing "nick", which was
            // never added, just returns false from Dictionary.Remove and does not throw.
            if (p["xinId"] == "")
            {
                p.Remove("xinId");
                p.Remove("x");
                p.Remove("y");
                p.Remove("nick");
                p.Remove("errmsg");
                p.Remove("hotindex");
            }

            string url = "/Action/v1_2/DouYin/DouYinSaveAccount";

            var result = AppGlobal.Client.DoYinHttpRequest(url, p, "");
            JsResultModel jsResultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<JsResultModel>(result);

            // The whole JsResultModel, success flag included, is handed to the callback whether or
            // not the save succeeded.
            this.ExecuteScript("if(typeof(nexSaveinfoCallback)=='function'){nexSaveinfoCallback("  + Newtonsoft.Json.JsonConvert.SerializeObject(jsResultModel)  + ")}");
        }

        public void DeleteVideoDate(JObject jobj)
        {
            Dictionary<string, string> p = new Dictionary<string, string>();
            // Only the record id is sent; the server decides what is deleted.
            p.Add("dataid", Validate.GetValue(jobj, "dataid").ToString());

            JsResultModel jsResultModel = null;
            var result = AppGlobal.Client.DoYinHttpRequest("/Action/V1_2/DouYin/VideoStatistics_Delete", p, "");
            jsResultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<JsResultModel>(result);

            // The callback always runs and receives the serialized result, success or failure.
            this.ExecuteScript("if(typeof(deletevideodateCallback)=='function'){deletevideodateCallback("+ Newtonsoft.Json.JsonConvert.SerializeObject(jsResultModel) + ")}");
        }

        public void UpdateVideoDate(JObject jobj)
        {
            Dictionary<string, string> p = new Dictionary<string, string>();
            p.Add("dataid",  Validate.GetValue(jobj, "dataid").ToString());
            p.Add("visitcount",  Validate.GetValue(jobj, "visitcount").ToString());
            p.Add("zancount",  Validate.GetValue(jobj, "zancount").ToString());
            p.Add("commentcount",  Validate.GetValue(jobj, "commentcount").ToString());
            p.Add("published",  Validate.GetValue(jobj, "published").ToString());
            p.Add("hotindex",  Validate.GetValue(jobj, "hotindex").ToString());
    
            // Converts the status label shown on the page back to its numeric code (the first
            // label becomes 0, the second 1), the reverse of the export mapping. Any other text is
            // sent unchanged.
            string vs = Validate.GetValue(jobj, "viewstatus").ToString();
            if (vs == "正常")
            {
                vs ="0";
            }
            else if (vs == "停止展示")
            {
                vs = "1";
 
            }
            p.Add("viewstatus", vs);

            JsResultModel jsResultModel = null;
            var result = AppGlobal.Client.DoYinHttpRequest("/Action/V1_2/DouYin/VideoStatistics_Edit", p, "");
            jsResultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<JsResultModel>(result);

            // The callback always runs and receives the serialized result.
            this.ExecuteScript("if(typeof(updateVideoDateCallback)=='function'){updateVideoDateCallback(" + Newtonsoft.Json.JsonConvert.SerializeObject(jsResultModel) + ")}");
        }

        /// <summary>
        /// 获取短视频账号
        /// </summary>
        /// <param name="jobj"></param>
        public void GetDoyinAccountItems(JObject jobj)
        {
            Dictionary<string, string> p = new Dictionary<string, string>();
            if (Validate.GetValue(jobj, "searchjson") != null)
            {
                p.Add("searchjson", Validate.GetValue(jobj, "searchjson").ToString());
            }
            var result = AppGlobal.Client.DoYinHttpRequest("/Action/v1_2/DouYin/DouYinSelectAccountList", p, "");
            // The raw response text is placed directly into the script as the callback argument,
            // so it must be valid JS (such as a JSON object); it is not re-serialized as a string.
            this.ExecuteScript("if(typeof(getdoyinaccountitemsCallback)=='function'){getdoyinaccountitemsCallback("+ result + ")}");
        }

        /// <summary>
        /// 获取短视频账号
        /// </summary>
        /// <param name="jobj"></param>
        public void GetDoyinMyAccountItems(JObject jobj)
        {
            Dictionary<string, string> p = new Dictionary<string, string>();
            // A fixed job value is sent with every request to the DouYinNav endpoint.
            p.Add("job", "getdoyinmyaccounttems");
            if (Validate.GetValue(jobj, "searchjson") != null)
            {
                p.Add("searchjson", Validate.GetValue(jobj, "searchjson").ToString());
            }

            var result = AppGlobal.Client.DoYinHttpRequest("/Action/v1_2/DouYin/DouYinNav", p, "");
            // As with the other account list, the raw response text becomes the callback argument
            // unchanged.
            this.ExecuteScript("if(typeof(getdoyinmyaccountitemsCallback)=='function'){getdoyinmyaccountitemsCallback(" + result + ")}");
        }

        /// <summary>
        /// 短视频账号领取
        /// </summary>
        /// <param name="jobj"></param>
        public void GetDoyinAccountItem(JObject jobj)
        {
            Dictionary<string, string> p = new Dictionary<string, string>();
            // The page's xinids key is sent as xinIds. Both fields are dropped when empty.
            if (Validate.GetValue(jobj, "xinids").ToString() != "")
            {
                p.Add("xinIds", Validate.GetValue(jobj, "xinids").ToString());
            }
            if (Validate.GetValue(jobj, "opid").ToString() != "")
            {
                p.Add("opid", Validate.GetValue(jobj, "opid").ToString());
            }
            var result = AppGlobal.Client.DoYinHttpRequest("/Action/v1_2/DouYin/DouYinGetAccount", p, "");

            JsResultModel jsResultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<JsResultModel>(result);

            // The result is deserialized and serialized again before reaching the callback, so the
            // page sees only the fields JsResultModel holds.
            this.ExecuteScript("if(typeof(getdoyinaccountitemCallback)=='function'){getdoyinaccountitemCallback(" + Newtonsoft.Json.JsonConvert.SerializeObject(jsResultModel) + ")}");
        }

        /// <summary>
        /// 短视频账号移交
        /// </summary>
        /// <param name="jobj"></param>
        public void TransferAccountitem(JObject jobj)
        {
            // Takes the same fields as GetDoyinAccountItem but posts them to the transfer
            // endpoint.
            Dictionary<string, string> p = new Dictionary<string, string>();
            if (Validate.GetValue(jobj, "xinids").ToString() != "")
            {
                p.Add("xinIds", Validate.GetValue(jobj, "xinids").ToString());
            }
            if (Validate.GetValue(jobj, "opid").ToString() != "")
            {
                p.Add("opid", Validate.GetValue(jobj, "opid").ToString());
            }
            var result = AppGlobal.Client.DoYinHttpRequest("/Action/v1_2/DouYin/DouYinTransferSetting", p, "");

            JsResultModel jsResultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<JsResultModel>(result);

            this.ExecuteScript("if(typeof(transferaccountitemCallback)=='function'){transferaccountitemCallback(" + Newtonsoft.Json.JsonConvert.SerializeObject(jsResultModel) + ")}");
        }


        /// <summary>
        /// 通用方法
        /// </summary>
        /// <param name="jobj"></param>
        public void TranDouYinAct(JObject jobj)
        {

            bool isok = true;
            string roleMsg = "";
            Dictionary<string, string> p = new Dictionary<string, string>();
            p.Clear();
            // Every top-level property becomes a form field. JToken.ToString gives a plain string
            // value without quotes, but nested objects or arrays become indented JSON text.
            foreach (var item in jobj)
            {
                p.Add(item.Key, item.Value.ToString());
            }


            JsResultModel jsResultModel = null;
            if (isok)
            {
                // actionname picks the endpoint path segment and is also sent as a form field;
                // without it, the Dictionary indexer throws KeyNotFoundException before any
                // request is made.
                var result = AppGlobal.Client.DoYinHttpRequest("/Action/v1_2/DouYin/" + p["actionname"], p, "");
                jsResultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<JsResultModel>(result);
            }
            else
            {
                // Builds a failed result carrying roleMsg as its message, so the page gets the
                // same callback shape as after a request.
                jsResultModel = new JsResultModel() { success = false, code = 0, msg = roleMsg };
            }

            // The callback receives the serialized JsResultModel from whichever branch ran.
            this.ExecuteScript(@"
if(typeof(trandouyinactCallback)=='function'){trandouyinactCallback("+ Newtonsoft.Json.JsonConvert.SerializeObject(jsResultModel) + ")}");

        }




    }
}
