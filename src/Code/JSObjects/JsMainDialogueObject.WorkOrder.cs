using System;
using Chromium.WebBrowser;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.WeiXin.Services;
using System.Management;
using WCClient.Code.Models;
using WCClient.Forms;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsMainDialogueObject : JSObject
    {
        void setItem1(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string orderNo = null;
                    JObject data = null;
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // The payload must be a JSON object. A literal null deserializes to null and
                    // is ignored.
                    if (data == null)
                    {
                        return;
                    }
                    // A missing "ordernumber" throws here, and a non-numeric "ordertype" makes
                    // int.Parse throw. Both are logged by the catch below.
                    orderNo = data["ordernumber"].ToString();
                    int Type = int.Parse(data["ordertype"].ToString());
                    // The order number is the session's visitor id, looked up in the session
                    // cache. A cache miss ends the call without creating a work order.
                    SessionItem model = frmMain.GetCachedSession(orderNo);
                    if (model == null)
                    {
                        return;
                    }
                    // The business id is always empty here, and the cached session's WXID is
                    // passed as fkbillno.
                    setItem(orderNo, Type, string.Empty, model.WXID);
                }

            }
            catch (Exception exp)
            {
                // The log line starts with the localized prefix's key, followed by the full
                // exception text.
                LogHelper.Log("chat.css_EuaSjfJSC6" + exp.ToString());
            }
        }

        /// <summary>
        /// setItem has no try of its own. When called from setItem1, a null window or a work-order
        /// window of another type fails here and is logged by setItem1's catch.
        /// </summary>
        void setItem(string orderNo, int orderType, string bussinessId = null, string fkbillno = null)
        {
            WCClient.Forms.frmMain frm = this.mainForm;
            WCClient.Forms.frmAddWorkOrder frmAw = frm.WorkOrderWindow as WCClient.Forms.frmAddWorkOrder;
            frmAw.CreateWorkOrder(orderNo, orderType, bussinessId, fkbillno);
        }
    }
}
