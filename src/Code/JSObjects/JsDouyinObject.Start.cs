using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsDouyinObject : JSObject
    {
        private frmSetting setting;

        /// <summary>当前页面调用的参数(GetParameters 读取)</summary>
        private CfrV8Value[] parameters;

        /// <summary>
        /// 设置窗口(frmSetting.LoadModule)创建的抖音页面 JS 对象
        /// </summary>
        internal JsDouyinObject(frmSetting frm)
        {
            setting = frm;
            // 页面调用名同首个版本的构造函数(JsDouyinObject.cs)，只绑定有处理方法的项
            AddFunction("GetMassList").Execute += GetMassList;
            AddFunction("GetMassDetails").Execute += GetMassDetails;
            AddFunction("DelMass").Execute += DelMass;
            AddFunction("CancelMass").Execute += CancelMass;
            AddFunction("AddMass").Execute += AddMass;
            AddFunction("InitKeyWordReply").Execute += InitKeyWordReply;
            AddFunction("GetKeyWord").Execute += GetKeyWordReply;
            AddFunction("AddKeyWord").Execute += AddKeyWordReply;
            AddFunction("GetKeyAllWordReply").Execute += GetKeyAllWordReply;
            // 导出/打开关键词报表：构造函数未给名称，页面调用名即方法名
            AddFunction("ExportKeyWordReply").Execute += (s, e) =>
            {
                parameters = e.Arguments;
                ExportKeyWordReply(s, e);
            };
        }

        /// <summary>页面主框架</summary>
        private CfxFrame Frame
        {
            get { return setting.Chromium.Browser.GetFrame(""); }
        }

        /// <summary>在窗口线程中执行</summary>
        private void BeginInvokeOnMainThread(Action action)
        {
            setting.BeginInvoke(action);
        }

        /// <summary>当前页面调用的第 index 个参数</summary>
        private CfrV8Value GetParameters(int index)
        {
            return parameters[index];
        }

        /// <summary>页面转到 url</summary>
        private void DoJump(string url)
        {
            setting.Chromium.LoadUrl(url);
        }

        /// <summary>
        /// 导出关键词：按页面参数(第一个参数)生成关键词回复报表，存到用户选择的文件
        /// </summary>
        private void DoExportKeyWordExcel()
        {
            try
            {
                string filename = SelectExportFile("douyin_keyword");
                if (filename == null)
                {
                    return;
                }
                JArray arr = JsonConvert.DeserializeObject<JArray>(GetParameters(0).ToString());
                string file = DouYinKeyWordReportHelper.GenerateKeyWord(arr, arr.ToObject<List<MiniParamItem>>());
                if (file != null)
                {
                    File.Copy(file, filename, true);
                }
                Frame.ExecuteJavaScript("alert('" + (file != null ? MessageText.ExportSucceeded : MessageText.ExportFailed) + "');", "", 0);
            }
            catch (Exception ex)
            {
                LogHelper.Log("DoExportKeyWordExcel:" + ex.ToString());
            }
        }

        /// <summary>
        /// 导出群发记录：按页面参数(第一个参数)取群发记录，存为 Excel
        /// </summary>
        private void DoExportExcel()
        {
            try
            {
                string filename = SelectExportFile("douyin_mass");
                if (filename == null)
                {
                    return;
                }
                List<MiniParamItem> parmlist = JsonConvert.DeserializeObject<List<MiniParamItem>>(GetParameters(0).ToString());
                DataTable dt = DouYinKeyWordReportHelper.ToDataTable(Config.Do().GetDySendMasLogList(DouYinKeyWordReportHelper.ToParams(parmlist)));
                bool success = dt != null && NPOIHelper.DataTableToExcel(dt, filename, true);
                Frame.ExecuteJavaScript("alert('" + (success ? MessageText.ExportSucceeded : MessageText.ExportFailed) + "');", "", 0);
            }
            catch (Exception ex)
            {
                LogHelper.Log("DoExportExcel:" + ex.ToString());
            }
        }

        /// <summary>选择导出文件；取消时为 null</summary>
        private string SelectExportFile(string name)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Excel|*.xls";
            sfd.FileName = name + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xls";
            return sfd.ShowDialog() == DialogResult.OK ? sfd.FileName : null;
        }
    }
}
