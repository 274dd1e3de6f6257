/*
 * Uploads a wrong-question album image, and submits a knowledge answer, first creating its
 * knowledge point when needed, for a page hosted in a Chromium form. The image upload runs on a
 * background task: it posts the file to the server's /img endpoint, copies the returned URL and
 * the image dimensions into the caller's JObject, then moves back to the form's UI thread to call
 * the named JavaScript callback or show an error. The album upload runs its network calls on the
 * calling thread. When id is 0 it creates the knowledge point before posting the answer, and it
 * records requests in local SQLite queue tables. Results reach the page through BeginInvoke on
 * _form, and a success is saved locally and then synced.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Chromium;
using Chromium.WebBrowser;
using System.IO;
using WeltaLia.Code.Common;
using System.Web;
using WeltaLia.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WeltaLia.Code.JSObjects
{
    /// <summary>
    /// 错题
    /// </summary>
    public partial class JsKnowledgeObject : JSObject
    {
        /// <summary>
        /// 上传错题集图片
        /// </summary>
        public void KnowledgeAlbumUploadFile(string filename, JObject data, string successCallBack)
        {
            // The FileInfo is created before the task starts, but its Length is read inside the
            // task, so the file must still exist at that point.
            FileInfo fi = new FileInfo(filename);

            // The method returns at once; the page learns the outcome only through the BeginInvoke
            // call below.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    bool success = false;

                    //宽 + 高
                    Size imgsize = new Size(0, 0);
                    // The width and height are later stored as strings in QcSpecs_W and QcSpecs_H.
                    imgsize = CImageLibrary.GetImageSize(filename);

                    string Encrypt = "";
                    // The cache parameter carries the current tick count, so each request URL
                    // differs.
                    string url = Config.ServerURL + "/img" + "?a=" + Config.AccountID + "&cache=" + DateTime.Now.Ticks;
                    string returnValue = string.Empty;

                    // 小于指定文件大小的情况下
                    if (fi.Length <= Config.Pic_Normal_Size_Max)
                    {
                        // A file at or below Config.Pic_Normal_Size_Max is sent straight from
                        // disk. A larger one is passed to CompressToBytes with 50, and those bytes
                        // are sent under the original filename.
                        returnValue = RequestCommon.HttpGetData(url, Encrypt, filename, null);
                    }
                    else
                    {
                        byte[] bytes = CImageLibrary.CompressToBytes(filename, 50);
                        returnValue = RequestCommon.HttpGetData(url, Encrypt, bytes, filename, null);
                    }

                    // An empty response leaves success false, so the page shows the upload-failed
                    // message.
                    if (string.Compare(string.Empty, returnValue) != 0)
                    {
                        var jUploadResult = JsonConvert.DeserializeObject(returnValue) as JObject;

                        // Only the exact, case-sensitive value "Success" counts here, unlike the
                        // lower-cased comparison in KnowledgeAlbumUpload.
                        if (jUploadResult["ask"].ToString() == "Success")
                        {
                            success = true;

                            data["QcURL"] = jUploadResult["data"]["url"];
                            // For a returned url of "/a.jpg", QcFullURL becomes Config.UploadURL
                            // followed by "/a.jpg", while QcURL keeps only the relative part.
                            data["QcFullURL"] = (Config.UploadURL + jUploadResult["data"]["url"]?.ToString());
                            data["QcSpecs_H"] = imgsize.Height.ToString();
                            data["QcSpecs_W"] = imgsize.Width.ToString();
                        }
                    }

                    // BeginInvoke on a form without a handle, or on a disposed form, would throw,
                    // so in that case the result is dropped.
                    if (!_form.IsHandleCreated || _form.IsDisposed)
                    {
                        return;
                    }

                    _form.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // The callback name is spliced into a call with the serialized data as
                            // its only argument and run in the "main" frame.
                            _form.Chromium.Browser.GetFrame("main").ExecuteJavaScript(string.Format("{0}({1})", successCallBack, JsonConvert.SerializeObject(data, Formatting.None)));
                        }
                        else
                        {
                            _form.Chromium.ExecuteJavascript("ShowError('" + LangResource.ImageUploadFailed() + "')");
                        }
                    }));
                }
                catch (Exception ex)
                {

                    // Exceptions are only logged, so the page gets neither the callback nor the
                    // error message.
                    LogHelper.Log("" + ex.ToString());

                }
            });
        }

        /// <summary>
        /// 上传 创建知识点的 错题集 需要先创建知识点
        /// </summary>
        /// <param name="id">已知知识点id</param>
        /// <param name="knowledgeTitle">知识点标题， 如果没有知识点id， 使用此字段创建知识点</param>
        /// <param name="data">错题集数据</param>
        public void KnowledgeAlbumUpload(long id, string knowledgeTitle, JObject data, string successCallBack)
        {
            // An id of 0 means there is no existing knowledge point, so one is created from the
            // item's Knowledge field first.
            bool isCreateKnowledgePoint = id == 0;
            bool success = false;
            string error = string.Empty;
            JObject jData = null;
            var dicdata = new Dictionary<string, string>();

            // data is round-tripped through JSON into KnowledgeQuestionItem only to read its
            // Knowledge member here.
            var knowledgeQuestionItem = JsonConvert.DeserializeObject<KnowledgeQuestionItem>(data.ToString());

            if (isCreateKnowledgePoint)
            {
                var jKnowledge = JsonConvert.DeserializeObject<JObject>(knowledgeQuestionItem.Knowledge.ToString());
                // CreateDate is stamped locally in "yyyy-MM-dd HH:mm:ss" format before the create
                // request is sent.
                jKnowledge.Add("CreateDate", (JToken)DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                var returnValue = NetWebApi.CreateKnowledgePoint(jKnowledge);

                if (returnValue["ask"].ToString().ToLower() == "success")
                {
                    // The server returns the new point's id as data; it becomes KAdd1, so the
                    // answer below is attached to that point.
                    id = (long)returnValue["data"];
                    data["KAdd1"] = id.ToString();

                    // Even after a successful create, the request is written to
                    // knowledge_free_creation_queue; single quotes are doubled to fit the SQL
                    // literal.
                    SqliteDBHelper.ExecuteNonQuery(string.Format("insert into  knowledge_free_creation_queue ( local_date_time,url,request_data) values ( '{0}','{1}', '{2}' )", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "/app/api/subject_knowledge/create", JsonConvert.SerializeObject(jKnowledge).Replace("'", "''")));
                }
                else
                {
                    // If the create fails, the whole answer is queued under a fresh GUID with
                    // KAdd1 set to -2. The method then returns without posting the answer or
                    // telling the page.
                    var knowledgeId = Guid.NewGuid().ToString("N");

                    data["KAdd1"] = -2;
                    SqliteDBHelper.ExecuteNonQuery(string.Format("insert into knowledge_free_creation_answer_queue (local_knowledge_id_guid,local_date_time,url,request_data) values ('{0}', '{1}','{2}', '{3}' )", knowledgeId, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "/set/get_knowledge_sum", JsonConvert.SerializeObject(data).Replace("'", "''")));

                    return;
                }
            }
            else
            {
                data["KAdd1"] = id;
            }

            var responseResult = NetWebApi.CreateKnowledgeAnswer(data);
            jData = responseResult;
            // The raw ask value is kept so the UI step can check it for "repeat".
            error = responseResult["ask"].ToString();

            if (responseResult["ask"].ToString().ToLower() == "success")
            {
                success = true;
                // On success, the server's K_SUM is cast to long and written back into data.
                data["K_SUM"] = (long)responseResult["data"]["K_SUM"];
            }
            else
            {
                // A failed answer is queued. An empty KAdd1 is first replaced with "-1", since it
                // is stored as local_knowledge_id_guid.
                if (string.IsNullOrEmpty(data["KAdd1"]?.ToString()))
                {
                    data["KAdd1"] = "-1";
                }

                SqliteDBHelper.ExecuteNonQuery(string.Format("insert into knowledge_free_creation_answer_queue ( local_date_time,local_knowledge_id_guid, url,request_data) values ('{0}', '{1}','{2}', '{3}' )", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), data["KAdd1"].ToString().Replace("'", "''"), "/set/get_knowledge_sum", JsonConvert.SerializeObject(data).Replace("'", "''")));
            }

            // KAdd1 is captured as a string for the UI closure.
            dicdata["KAdd1"] = data["KAdd1"]?.ToString();

            _form.BeginInvoke(new Action(() =>
            {
                if (success)
                {
                    KnowledgeQuestionItem questionItem = null;

                    if (isCreateKnowledgePoint)
                    {
                        // In the create path the page gets the server's response data, not the
                        // submitted data. Its CreateDate is rebuilt by treating CreateTicks as
                        // DateTime ticks.
                        var jKnowledgeData = JsonConvert.DeserializeObject<JObject>(jData["data"].ToString());
                        questionItem = JsonConvert.DeserializeObject<KnowledgeQuestionItem>(jData["data"].ToString());
                        jKnowledgeData.Add("CreateDate", (JToken)new DateTime(CheckData.Check_Long(jKnowledgeData["CreateTicks"])).ToString("yyyy-MM-dd HH:mm:ss"));

                        SaveKnowledgePointLocal(questionItem);

                        if (!string.IsNullOrEmpty(data["KAdd1"].ToString()))
                        {
                            // SetKnowledgeId runs before AddKnowledgePoint, so the page knows the
                            // new id when the point is added.
                            _form.Chromium.Browser.GetFrame("main").ExecuteJavaScript("SetKnowledgeId('" + dicdata["KAdd1"] + "')");
                        }

                        _form.Chromium.Browser.GetFrame("main").ExecuteJavaScript("AddKnowledgePoint(" + JsonConvert.SerializeObject(jKnowledgeData) + ")");
                        _form.Chromium.ExecuteJavascript("ShowSuccess('" + LangResource.KnowledgeCreated() + "')");
                    }
                    else
                    {
                        questionItem = JsonConvert.DeserializeObject<KnowledgeQuestionItem>(data.ToString());
                        // JObject.Add throws if the property already exists, so on this path data
                        // must not already carry CreateDate.
                        data.Add("CreateDate", (JToken)DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                        SaveKnowledgeAnswerLocal(questionItem);

                        _form.Chromium.Browser.GetFrame("main").ExecuteJavaScript("AddKnowledgeAnswer(" + JsonConvert.SerializeObject(data) + ")");
                        _form.Chromium.ExecuteJavascript("ShowSuccess('" + LangResource.KnowledgeAnswerAdded() + "')");
                    }

                    // Syncing runs after either success path and never after a failure.
                    SynchCommonData.SynchKnowledge();
                }
                else
                {
                    string message = LangResource.KnowledgeSaveFailed();

                    // Only an ask value of exactly "repeat" switches to the duplicate message; any
                    // other failure shows the generic save-failed text.
                    if (string.Compare(error, "repeat") == 0)
                    {
                        message = LangResource.KnowledgeRepeated();
                    }

                    _form.Chromium.ExecuteJavascript("ShowError('" + message + "')");
                }
            }));
        }
    }
}
