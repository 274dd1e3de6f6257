using Net.HtmlUI;

namespace WCClient.Forms
{
    /// <summary>
    /// 发起工单：对话页面(JsMainDialogueObject.setItem)经主窗体取得新建工单窗口
    /// </summary>
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 新建工单窗口（全程只有一个，关闭时隐藏）
        /// </summary>
        public Formium WorkOrderWindow
        {
            get { return frmAddWorkOrder.Instance; }
        }
    }
}
