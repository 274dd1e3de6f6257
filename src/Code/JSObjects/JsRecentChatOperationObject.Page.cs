using System;
using System.Data;
using System.Windows.Forms;
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 近期会话页面：查询列表、导出Excel，以及构造函数绑定而在任何版本中都没有实现的处理
    /// </summary>
    public partial class JsRecentChatOperationObject : JSObject
    {
        /// <summary>
        /// 查询近期会话(分页)：参数为查询条件JSON，后台请求服务端后由 RecentChatListState 回传页面
        /// (构造函数绑定的查询只有这一个，RecentChatListState 也没有别的调用处)
        /// </summary>
        private void SearchFriend(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    RecentChatListState state = new RecentChatListState();
                    state.owner = this;
                    state.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (state.data == null)
                    {
                        return;
                    }
                    new Action(state.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                LogHelper.WriteError("SearchFriend Error:" + exp.ToString());
            }
        }

        /// <summary>
        /// 选择导出文件的保存位置，返回所选路径(取消时为空)
        /// </summary>
        private void OpenSaveFileDialog(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "Excel|*.xls;*.xlsx";
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    sfd.FileName = e.Arguments[0].ToString();
                }
                string filename = sfd.ShowDialog() == DialogResult.OK ? sfd.FileName : string.Empty;
                e.SetReturnValue(CfrV8Value.CreateString(filename));
            }
            catch (Exception exp)
            {
                LogHelper.WriteError("OpenSaveFileDialog Error:" + exp.ToString());
            }
        }

        /// <summary>
        /// 把页面的会话记录(JSON数组)导出到Excel文件，返回保存的文件(失败时为空)
        /// </summary>
        private void ExportSqliteToExcel(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            bool success = false;
            string filename = string.Empty;
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 1)
                {
                    filename = e.Arguments[1].ToString();
                    //json转换为tabel
                    DataTable dt = JsonConvert.DeserializeObject<DataTable>(e.Arguments[0].ToString());
                    //保存数据到excel
                    success = NPOIHelper.DataTableToExcel(dt, filename, true);
                }
            }
            catch (Exception exp)
            {
                LogHelper.WriteError("ExportSqliteToExcel Error:" + exp.ToString());
            }
            e.SetReturnValue(CfrV8Value.CreateString(success ? filename : string.Empty));
        }

        /// <summary>
        /// 服务端返回的文本转为JSON对象；不是JSON对象时为空对象(其结果标志为假)
        /// </summary>
        private JObject ParseResponse(string ret, string chattype)
        {
            JObject response = null;
            try
            {
                response = JsonConvert.DeserializeObject(ret) as JObject;
            }
            catch (Exception exp)
            {
                LogHelper.WriteError("RecentChat(" + chattype + ") response:" + exp.Message);
            }
            return response ?? new JObject();
        }

        #region 构造函数绑定、任何版本中都没有实现的处理(空)

        private void DirectGetImageData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void CutPicSecond(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void ChangeFriendRemarkName(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void DownExtFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void GetQYApp(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void SendFileMessage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        // 以下由上面已有的处理在选择文件后调用，任何版本中都没有实现

        private void ReturnSelectedFile(JObject obj, OpenFileDialog ofd)
        {
        }

        private void ReturnImageData(JObject obj, string filename, string successCallBack)
        {
        }

        private void ReturnFileData(JObject obj, string filename, string successCallBack)
        {
        }

        private void SendPicMessage(JObject obj, string filename, string successCallBack)
        {
        }

        private void ShareMaterial(JObject obj, frmQYShareMaterial frmqy)
        {
        }

        #endregion

        private sealed partial class VisitorQueryResult
        {
            private static bool ToBool(object value)
            {
                return CheckData.Check_Bool(value);
            }

            private static BrowserCore GetChromium(frmRecentChat frm)
            {
                return frm.Chromium;
            }

            private static CfxBrowser GetBrowser(BrowserCore chromium)
            {
                return chromium.Browser;
            }

            private static CfxFrame GetFrame(CfxBrowser browser, string name)
            {
                return browser.GetFrame(name);
            }

            private static void ExecuteScript(CfxFrame frame, string code)
            {
                frame.ExecuteJavaScript(code, null, 0);
            }

            private static string ConcatStrings(string first, string second, string third)
            {
                return string.Concat(first, second, third);
            }
        }
    }
}
