/*
 * Exposes two calls to the embedded Chromium page, each doing one server sync request on a
 * background task and then reporting back to the page on the UI thread. loadFavorite posts a
 * pipe-separated id list, records each id through AddFavorite on success, and then calls page
 * functions to refresh favourites or show an error. updateKnowledge fetches knowledge content,
 * flattens its question items into a DataTable and writes that as XML to the given file, then
 * calls the page's completion or error hook. Any exception is only logged, and if it is thrown
 * before the UI step the page gets no callback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using WeltaLia.Code.Common;
using WeltaLia.Code.Models;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace WeltaLia.Code.JSObjects
{
    public partial class JsKnowledgeObject : JSObject
    {
        public void loadFavorite(string ids)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Dictionary<string, string> pars = new Dictionary<string, string>();
                    pars.Add("favorites", ids);

                    // The s_ts query value is the current tick count, so each request URL differs
                    // from the last.
                    string url = Config.ServerURL + "/v1/eclass/user/" + Config.AccountID + "/student/sync/knowledge/enquiry?s_ts=" + DateTime.Now.Ticks.ToString();
                    string result = RequestCommon.HttpGetData(url, "POST", pars);

                    bool success = false;
                    JObject data = null;
                    string error = string.Empty;

                    // An empty response skips parsing and leaves success false, so the page is
                    // shown the generic load-failed message.
                    if (string.Compare("", result) != 0)
                    {
                        // If the response is not a JSON object, the cast yields null and the
                        // indexer below throws, which is caught and logged with no page callback.
                        data = JsonConvert.DeserializeObject(result) as JObject;
                        if (CheckData.Check_Bool(data["success"]))
                        {
                            success = true;

                            // Empty segments are dropped, e.g. "12||34|" yields "12" and "34", and
                            // each is converted with Check_Long before being added.
                            string[] favorites = ids.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string favorite in favorites)
                            {
                                AddFavorite(CheckData.Check_Long(favorite));
                            }
                        }
                        else
                        {
                            error = CheckData.Check_String(data["message"]);
                        }
                    }

                    // BeginInvoke needs a created window handle, so a form that is not yet shown
                    // or already disposed gets no callback at all.
                    if (HostForm.IsHandleCreated && !HostForm.IsDisposed)
                    {
                        HostForm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // The favourites refresh runs inside the frame named "ecpMain",
                                // while the tip runs in the main frame.
                                HostForm.Chromium.Browser.GetFrame("ecpMain").ExecuteJavaScript("updateFavorites('" + ids + "');");
                                HostForm.Chromium.ExecuteJavascript("showTips('" + LangText.GetFavoriteSuccess() + "');");
                            }
                            else
                            {
                                string message = LangText.GetLoadFailed();
                                // The server-error text is used only when the message field is
                                // exactly "401"; any other message falls back to the load-failed
                                // text.
                                if (string.Compare(error, "401") == 0)
                                {
                                    message = LangText.GetServerError();
                                }
                                HostForm.Chromium.ExecuteJavascript("showError('" + message + "');");
                            }
                        }));
                    }
                }
                catch (Exception ex) { LogHelper.Log("loadFavorite Exception" + ex.ToString()); }
            });
        }

        public void updateKnowledge(string filename)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var pars = new Dictionary<string, string>();
                    pars.Add("Content-Encoding", "gzip");

                    string url = Config.ServerURL + "/v1/eclass/user/" + Config.AccountID + "/student/sync/knowledge/enquiry?s_ts=" + DateTime.Now.Ticks.ToString();
                    string result = RequestCommon.HttpGetData(url, "GET", pars);

                    bool success = false;
                    JObject data = null;
                    KnowledgeContent dataContent = null;

                    if (string.Compare("", result) != 0)
                    {
                        data = JsonConvert.DeserializeObject(result) as JObject;
                        if (CheckData.Check_Bool(data["success"]))
                        {
                            success = true;

                            // The content is read from the "debug" field; if that field is absent,
                            // success stays true and the page is told the sync completed even
                            // though no file is written.
                            if (data[("debug")] != null)
                            {
                                dataContent = JsonConvert.DeserializeObject<KnowledgeContent>(data[("debug")].ToString());

                                if (dataContent != null)
                                {
                                    // Columns created by name alone are string-typed, so every
                                    // value is stored as text, e.g. the fallback page value 0 is
                                    // written as "0".
                                    DataTable kltable = new DataTable("KnowledgeList");
                                    kltable.Columns.AddRange(new DataColumn[]{
                                                new DataColumn("KLID"),
                                                new DataColumn("KLCID"),
                                                new DataColumn("KLPAGE"),
                                                new DataColumn("KLDATA"),
                                                new DataColumn("KLACTION"),
                                                new DataColumn("KLNAME"),
                                                new DataColumn("KLBPID"),
                                                new DataColumn("KLBTID"),
                                                new DataColumn("KLBCID"),
                                                new DataColumn("KLCMD"),
                                                new DataColumn("KLRESULT"),
                                                new DataColumn("KLANSWERID"),
                                                new DataColumn("KLSECONDS"),
                                                new DataColumn("KLICON"),
                                            });

                                    // A null question list still produces the file, holding only
                                    // an empty KnowledgeList table.
                                    if (dataContent.KnowledgeQuestionList != null)
                                    {
                                        foreach (KnowledgeQuestionItem kqi in dataContent.KnowledgeQuestionList)
                                        {
                                            DataRow dr = kltable.NewRow();

                                            dr["KLID"] = kqi.KQI_ID;

                                            dr["KLCID"] = kqi.KQI_KSID;
                                            // The page is the KLL1_NAME of the first
                                            // KnowledgeContent10List entry whose KLL1_KSID equals
                                            // the item's KQI_KPID, or 0 when none matches; a null
                                            // list here throws and ends the task with only a log
                                            // entry.
                                            dr["KLPAGE"] = dataContent.KnowledgeContent10List.Exists(t => t.KLL1_KSID == kqi.KQI_KPID) ? (object)dataContent.KnowledgeContent10List.Find(t => t.KLL1_KSID == kqi.KQI_KPID).KLL1_NAME : 0;
                                            dr["KLDATA"] = kqi.KQI_URL;
                                            dr["KLACTION"] = kqi.KQI_ACTION;
                                            dr["KLNAME"] = kqi.KQI_TITLE;
                                            dr["KLRESULT"] = kqi.KQI_ASKTYPE;
                                            dr["KLANSWERID"] = kqi.KQI_ANSWERID;
                                            dr["KLSECONDS"] = kqi.KQI_ANSWERSECONDS;
                                            dr["KLICON"] = kqi.KQI_ICON;

                                            dr["KLBPID"] = kqi.KQI_BPID;

                                            dr["KLBTID"] = kqi.KQI_BTID;

                                            dr["KLBCID"] = kqi.KQI_BCID;
                                            dr["KLCMD"] = kqi.KQI_CMD;

                                            kltable.Rows.Add(dr);
                                        }
                                    }

                                    DataSet ds = new DataSet();
                                    ds.Tables.Add(kltable);
                                    // WriteXml with just a path writes the data without its
                                    // schema, one KnowledgeList element per row under the
                                    // DataSet's default root, replacing any existing file.
                                    ds.WriteXml(filename);
                                }
                            }
                        }
                    }

                    if (HostForm.IsHandleCreated && !HostForm.IsDisposed)
                    {
                        HostForm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // Success reflects only the server's success flag, not whether a
                                // file was written.
                                HostForm.Chromium.ExecuteJavascript("WKREADER.ME.SYNC.info.SYNCUPDATE2COMPLETE();");
                            }
                            else
                            {
                                HostForm.Chromium.ExecuteJavascript("WKREADER.ME.SYNC.info.SYNCUPDATE2ERROR();");
                            }
                        }));
                    }
                }
                catch (Exception ex) { LogHelper.Log("Exception" + ex.ToString()); }
            });
        }
    }
}
