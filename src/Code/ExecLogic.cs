using WCClient.Code.JSObjects;

namespace WCClient.Code
{
    /// <summary>
    /// 知识库页面的单项操作
    /// </summary>
    public static class ExecLogic
    {
        /// <summary>
        /// 按id取一条知识交给页面
        /// </summary>
        public static void StartAddItemThread(JsKnowledgeObject obj, int id)
        {
            obj.TakeKnowledgeQuestion(id);
        }

        /// <summary>
        /// 加载知识的图片
        /// </summary>
        public static void RenderImage(JsKnowledgeObject obj)
        {
            obj.RequestAndShow("RenderImage", null);
        }
    }
}
