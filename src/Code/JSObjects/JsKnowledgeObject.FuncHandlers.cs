/*
 * Bridges calls from the page's V8 context into C#: each handler reads the JavaScript arguments,
 * turns them into C# values through Unpack or JSON parsing, and hands the work to
 * Tools.BackgroundBeginTask so the V8 callback returns at once. None of the handlers sets a return
 * value on e, so the page gets no synchronous result. Most handlers wrap parsing in try/catch and
 * log through ClientApp.WriteLog, but FuncTranslateByAPI, FuncVideoFix and FuncVisitorInfo do not.
 * Two handlers show Windows Forms file dialogs on the calling thread before scheduling the import
 * or export.
 */
using System;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace WCClient.Code.JSObjects
{
    public partial class JsKnowledgeObject : Chromium.WebBrowser.JSObject
    {
        //添加商品
        private void FuncItem(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call with no arguments is dropped silently, with nothing logged.
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                // Convert.ToInt32 maps a null object to 0, which the next check drops. A
                // non-numeric string throws FormatException, which the catch below logs.
                int id = Convert.ToInt32(Unpack(e.Arguments[0]));

                if (id == 0) return;

                // The lambda captures this and id and runs later, so exceptions thrown inside the
                // task are not caught by this try block.
                Tools.BackgroundBeginTask(() => ExecLogic.StartAddItemThread(this, id), null, null);
            }
            catch (Exception ex)
            {
                ClientApp.WriteLog("FuncItem error:" + ex.ToString());
            }
        }

        //加载图片
        private void FuncImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // No arguments are read here; any values the page passes are ignored.
                Tools.BackgroundBeginTask(() => WCClient.Code.ExecLogic.RenderImage(this), null, null);
            }
            catch (Exception ex)
            {
                ClientApp.WriteLog("FuncImage error:" + ex.ToString());
            }
        }

        #region "采集插件"

        private void FuncCollectList(object sender, CfrV8HandlerExecuteEventArgs e)
        {


            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;

                // The first argument's text is parsed as JSON. Malformed JSON throws and is
                // logged, and a JSON null literal yields null, which the next check catches.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                if (data == null) return;

                int loadtype;

                //如果参数不存在
                if (data["loadtype"] == null)
                {
                    // A missing loadtype becomes 0. The other numeric fields below also become 0
                    // when their key is absent, because Convert.ToInt32 maps a null token to 0.
                    loadtype = 0;
                }
                else
                //如果参数存在
                {
                    loadtype = Convert.ToInt32(data["loadtype"]);
                }

                int currpage = Convert.ToInt32(data["currpage"]);

                int pagesize = Convert.ToInt32(data["pagesize"]);

                int typeid = Convert.ToInt32(data["typeid"]);

                // The cast throws InvalidCastException if Unpack yields a non-string, and the
                // catch below logs it.
                string keyword = (string)Unpack(data["keyword"]);

                int isrefer = Convert.ToInt32(data["isrefer"]);

                // recordcount is passed by value as 0, and the whole data object is forwarded
                // along with the extracted fields.
                int recordcount = 0;

                //调用C#采集逻辑
                WCClient.Tools.BackgroundBeginTask(() => (new CollectConstructor()).OpenCollect(this, data, pagesize, currpage, typeid, keyword, loadtype, isrefer, recordcount), null, null);

            }
            catch (Exception ex)
            {
                ClientApp.WriteLog("FuncCollectList error:" + ex.ToString());
            }
        }
        private void FuncTranslateByAPI(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // There is no try/catch here, so malformed JSON throws out of the handler into the V8
            // callback.
            if (e.Arguments == null || e.Arguments.Length == 0) return;

            JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            WCClient.Tools.BackgroundBeginTask(() => (new CollectConstructor()).TranslateArticleByApi(this, data), null, null);
        }
        //删除草稿
        private void FuncDraftDel(object sender, CfrV8HandlerExecuteEventArgs e)
        {


            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;

                string msg = (string)Unpack(e.Arguments[0]);

                // The cast throws if the message parses to something other than an object, for
                // example an array. A null message makes DeserializeObject throw, and both errors
                // are logged.
                JObject o = (JObject)JsonConvert.DeserializeObject(msg);

                string ids = (string)Unpack(o["ids"]);

                string passed = (string)Unpack(o["passed"]);

                WCClient.Tools.BackgroundBeginTask(() => (new CollectConstructor()).DelDraftBatch(this, ids, passed), null, null);

            }
            catch (Exception ex)
            {
                ClientApp.WriteLog("FuncDraftDel error:" + ex.ToString());
            }
        }
        //过滤采集类型
        private void FuncFilterInput(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;
                // The keyword is forwarded without checks, so an empty string is still scheduled
                // for filtering.
                string keyword = (string)Unpack(e.Arguments[0]);
                //处理不满足条件的关键词
                WCClient.Tools.BackgroundBeginTask(() => (new CollectConstructor()).FilterKeyword(this, keyword), null, null);
            }
            catch (Exception ex)
            {
                ClientApp.WriteLog("FuncFilterInput error:" + ex.ToString());
            }
        }


        //视频处理
        private void FuncVideoFix(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0) return;

            JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

            WCClient.Tools.BackgroundBeginTask(() => (new CollectConstructor()).VideoFix(this, data), null, null);
        }

        private void FuncVisitorInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0) return;

            // Indexes 1 and 2 are read below, so this handler expects three arguments in the order
            // first, visitor id, last.
            long first = Convert.ToInt64(Unpack(e.Arguments[0]));

            string visitorid = (string)Unpack(e.Arguments[1]);

            long last = Convert.ToInt64(Unpack(e.Arguments[2]));

            // LoadVisitorInfo runs in the background with the visitor id taken from the second
            // argument.
            Tools.BackgroundBeginTask(() => LoadVisitorInfo(visitorid), null, null);
        }

        private void FuncBatchByIds(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;

                string ids = (string)Unpack(e.Arguments[0]);

                // Null or empty id lists stop here before any task is queued.
                if (string.IsNullOrEmpty(ids)) return;

                Tools.BackgroundBeginTask(() => ProcessBatchIds(ids), null, null);
            }
            catch (Exception ex)
            {
                ClientApp.WriteLog("FuncBatchByIds error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 打开文件选择框
        /// </summary>
        private void FuncOpenImportSceen(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                string filename = string.Empty;

                System.Windows.Forms.SaveFileDialog fd;

                // The dialog runs modally on the handler's thread. Cancelling returns before any
                // export is scheduled.
                fd = new System.Windows.Forms.SaveFileDialog();

                fd.InitialDirectory = Application.StartupPath;

                // The suggested file name is ClientApp.kinds followed by a fixed suffix, opened in
                // the application's startup folder.
                fd.FileName = ClientApp.kinds + "采集名单模版";

                if (fd.ShowDialog() != DialogResult.OK)
                    return;

                filename = fd.FileName;

                // Only the chosen path crosses into the background task that writes the export.
                Tools.BackgroundBeginTask(() => ExportCollectSceen(filename), null, null);
            }
            catch (Exception ex)
            {
                ClientApp.WriteLog("FuncOpenImportSceen error:" + ex.ToString());
            }
        }

        private void FuncOpenImportFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                string filename = string.Empty;

                System.Windows.Forms.OpenFileDialog fd;

                // No filter is set, so the user can pick any file type for import.
                fd = new System.Windows.Forms.OpenFileDialog();

                fd.InitialDirectory = Application.StartupPath;

                if (fd.ShowDialog() != DialogResult.OK)
                    return;

                filename = fd.FileName;

                Tools.BackgroundBeginTask(() => ImportCollectSceen(filename), null, null);
            }
            catch (Exception ex)
            {
                ClientApp.WriteLog("FuncOpenImportFile error:" + ex.ToString());
            }
        }
        #endregion

        #region  "批量导出"


        //已提请的草稿
        private void FuncDrafFormal(object sender, CfrV8HandlerExecuteEventArgs e)
        {


            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;

                // An id that unpacks to null converts to 0 and is rejected just below.
                int id = Convert.ToInt32(Unpack(e.Arguments[0]));

                if (id == 0)
                {
                    return;
                }
                WCClient.Tools.BackgroundBeginTask(() => (new CollectConstructor()).EditKnowledgeFormalBatch(this, id), null, null);

            }
            catch (Exception ex)
            {
                ClientApp.WriteLog("FuncDrafFormal error:" + ex.ToString());
            }
        }

        //未提请的草稿
        private void FuncDraftToFormal(object sender, CfrV8HandlerExecuteEventArgs e)
        {


            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;

                int id = Convert.ToInt32(Unpack(e.Arguments[0]));

                if (id == 0) return;

                // This makes the same EditKnowledgeFormalBatch call as FuncDrafFormal, so both
                // handlers currently do identical work for a given id.
                WCClient.Tools.BackgroundBeginTask(() => (new CollectConstructor()).EditKnowledgeFormalBatch(this, id), null, null);

            }
            catch (Exception ex)
            {
                ClientApp.WriteLog("FuncDraftToFormal error:" + ex.ToString());
            }
        }
        #endregion
    }
}
