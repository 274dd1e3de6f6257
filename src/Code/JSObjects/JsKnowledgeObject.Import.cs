/*
 * Reads the "知识库" sheet of a spreadsheet into a table and checks that the three required columns
 * exist. Each row that has a question becomes a JSON object of URL-encoded cells. All rows are
 * posted together in one "para" form field to the batch knowledge endpoint. The server reply
 * decides which message the embedded browser shows, and a success also triggers a knowledge sync,
 * with browser calls sent through frm.BeginInvoke so they run on the form's thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 加载知识库数据
    /// </summary>
    public partial class JsKnowledgeObject : Chromium.WebBrowser.JSObject
    {
        //加载知识库内容
        public void LoadData(string filename)
        {
            try
            {
                DataTable tb = null;
                // A null or empty table ends the import with the no-data message, before any
                // request is sent.
                tb = WCClient.Code.Common.NPOIHelper.ReadToDataTable(filename, "知识库");
                if(tb == null || tb.Rows.Count == 0)
                {
                    frm.BeginInvoke(new Action(ShowNoDataMessage));
                    return;
                }
                // Only 文本问法, 回答内容 and 分类1 are required; every other column is optional and gets a
                // default below.
                if(!tb.Columns.Contains("文本问法") 
                    || !tb.Columns.Contains("回答内容")
                    || !tb.Columns.Contains("分类1"))
                {
                    frm.BeginInvoke(new Action(ShowColumnErrorMessage));
                    return;
                }
                var jocontent = new JObject();
                var jolist = new JArray();
                JObject kdata = null;
                //遍历
                if(tb != null && tb.Rows.Count > 0)
                {
                    foreach (DataRow r in tb.Rows)
                    {
                        // Rows whose question cell is empty are skipped, so a sheet of 10 rows
                        // with 2 blank questions posts 8 items.
                        if (!string.IsNullOrEmpty(CheckData.Check_String(r["文本问法"])))
                        {
                            kdata = new JObject();
                            // Text values are URL-encoded before being placed in the JSON.
                            kdata.Add("文本问法", HttpUtility.UrlEncode(CheckData.Check_String(r["文本问法"])));
                            kdata.Add("回答内容", HttpUtility.UrlEncode(CheckData.Check_String(r["回答内容"])));
                            kdata.Add("分类1", HttpUtility.UrlEncode(CheckData.Check_String(r["分类1"])));
                            // 匹配比例 is the only numeric field; when its column is absent each row
                            // gets 0, while absent text columns give an empty string.
                            kdata.Add("匹配比例", tb.Columns.Contains("匹配比例") ? CheckData.Check_Int(r["匹配比例"]) : 0);
                            kdata.Add("匹配类型", tb.Columns.Contains("匹配类型") ? HttpUtility.UrlEncode(CheckData.Check_String(r["匹配类型"])) : string.Empty);
                            kdata.Add("分类2", tb.Columns.Contains("分类2") ? HttpUtility.UrlEncode(CheckData.Check_String(r["分类2"])) : string.Empty);
                            kdata.Add("分类3", tb.Columns.Contains("分类3") ? HttpUtility.UrlEncode(CheckData.Check_String(r["分类3"])) : string.Empty);
                            kdata.Add("素材IDS", tb.Columns.Contains("素材IDS") ? HttpUtility.UrlEncode(CheckData.Check_String(r["素材IDS"])) : string.Empty);
                            kdata.Add("实体文本1", tb.Columns.Contains("实体文本1") ? HttpUtility.UrlEncode(CheckData.Check_String(r["实体文本1"])) : string.Empty);
                            kdata.Add("实体文本2", tb.Columns.Contains("实体文本2") ? HttpUtility.UrlEncode(CheckData.Check_String(r["实体文本2"])) : string.Empty);
                            kdata.Add("场景号", tb.Columns.Contains("场景号") ? HttpUtility.UrlEncode(CheckData.Check_String(r["场景号"])) : string.Empty);
                            kdata.Add("备注", tb.Columns.Contains("备注") ? HttpUtility.UrlEncode(CheckData.Check_String(r["备注"])) : string.Empty);
                            kdata.Add("上传音频", tb.Columns.Contains("上传音频") ? HttpUtility.UrlEncode(CheckData.Check_String(r["上传音频"])) : string.Empty);
                            // r.Table is the same table as tb, so this check behaves like the
                            // others.
                            kdata.Add("优先级", r.Table.Columns.Contains("优先级") ? HttpUtility.UrlEncode(CheckData.Check_String(r["优先级"])) : string.Empty);
                            jolist.Add(kdata);
                        }
                    }
                }
                jocontent.Add("数据", jolist);
                // The whole payload is sent as one compact JSON string in the "para" field, shaped
                // like {"数据":[{...},{...}]}.
                Dictionary<string, string> postData = new Dictionary<string, string>() { { "para", jocontent.ToString(Formatting.None) } };
                
                // The tick value makes each request URL different.
                string requesturl = Config.ServerURL + "/" + "wechat/batch/knowledge?aid=" + Config.AccountID + "&_=" + DateTime.Now.Ticks;
                string resultstr = RequestCommon.HttpGetData(requesturl, "POST", postData);
                
                bool success = false;
                // A reply of exactly "[]" counts as failure without parsing; any other reply is
                // parsed as an object, and only a true "success" flag marks the import as
                // succeeded.
                if (String.Compare("[]", resultstr) != 0)
                {
                    //返回为字符串为对象
                    JObject resultObj = JsonConvert.DeserializeObject(resultstr) as JObject;
                    if (CheckData.Check_Bool(resultObj["success"]) == true)
                    {
                        success = true;
                    }
                }
                // The result message is only posted while the form still has a live handle.
                if (frm.IsHandleCreated && !frm.IsDisposed)
                    frm.BeginInvoke(new Action(() => {
                        // Success first calls showMsg inside the "lrfrm" frame, then shows the
                        // success text in the main page and syncs the knowledge data.
                        if (success == true)
                        {
                            //加载成功
                            frm.Chromium.Browser.GetFrame("lrfrm").ExecuteJavaScript("app.showMsg();");
                            frm.Chromium.ExecuteJavascript("app.showMsgTxt('" + PromptTexts.KnowledgeImportSucceeded() + "');");
                            SynchCommonData.SynchKnowledge();
                        }
                        else
                        {
                            //加载失败
                            frm.Chromium.ExecuteJavascript("app.showErrMsgTxt('" + PromptTexts.KnowledgeImportFailed() + "');");
                        }
                    }));
            }
            catch (Exception ex)
            {
                // Any exception from reading, posting or parsing is only logged, and no message is
                // shown to the user.
                LogHelper.Log("知识:" + ex.ToString());
            }
        }
    }
}
