using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 知识采集：列表、草稿、翻译与视频处理
    /// </summary>
    public class CollectConstructor
    {
        /// <summary>
        /// 按类别、关键词分页取知识问答
        /// </summary>
        public void OpenCollect(JsKnowledgeObject obj, JObject data, int pagesize, int currpage, int typeid, string keyword, int loadtype, int isrefer, int recordcount)
        {
            obj._isrefer = isrefer;
            obj.LoadKnowledgeQuestions(loadtype, currpage, pagesize, typeid, keyword);
        }

        public void TranslateArticleByApi(JsKnowledgeObject obj, JObject data)
        {
            obj.RequestAndShow("TranslateArticleByApi", obj.ToParams(data));
        }

        /// <summary>
        /// 删除草稿
        /// </summary>
        public void DelDraftBatch(JsKnowledgeObject obj, string ids, string passed)
        {
            obj.RequestAndShow("DelDraftBatch", new Dictionary<string, string> { { "ids", ids }, { "passed", passed } });
        }

        /// <summary>
        /// 过滤采集类型的关键词
        /// </summary>
        public void FilterKeyword(JsKnowledgeObject obj, string keyword)
        {
            obj.RequestAndShow("FilterKeyword", new Dictionary<string, string> { { "keyword", keyword } });
        }

        public void VideoFix(JsKnowledgeObject obj, JObject data)
        {
            obj.RequestAndShow("VideoFix", obj.ToParams(data));
        }

        /// <summary>
        /// 草稿转为正式知识
        /// </summary>
        public void EditKnowledgeFormalBatch(JsKnowledgeObject obj, int id)
        {
            obj.RequestAndShow("EditKnowledgeFormalBatch", new Dictionary<string, string> { { "id", id.ToString() } });
        }
    }
}
