/*
 * Turns server responses about a turntable into JavaScript calls run in the form's embedded
 * Chromium browser, and exports JSON rows to an Excel file. OnTableInfoLoaded derives paging
 * figures from a returned total, OnTableLoaded forwards the raw obj_data payload, and SaveExcel
 * converts JSON to a DataTable and writes it with NPOIHelper. Each script is built by joining a
 * config-supplied prefix, the payload and a config-supplied suffix. Success results go to the UI
 * thread through BeginInvoke, while the failure branches of both callbacks call ExecuteJavascript
 * directly on the calling thread.
 */
using System;

using System.Windows.Forms;
using Newtonsoft.Json;
using Chromium;
using System.Data;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
  
  
namespace WCClient.Code.JSObjects
{
    public partial class JsInterTurntableObject : JSObject
    {
        #region 查询转盘信息
        /// <summary>
        /// 处理查询转盘信息的返回结果
        /// </summary>
        /// <param name="success">是否成功</param>
        /// <param name="jData">返回数据</param>
        /// <param name="num">多少个码</param>
        /// <param name="page">多少页</param>
        private void OnTableInfoLoaded(bool success, JObject jData, int num, int page)
        {
            if (success)
            {
                // obj_data arrives as a JSON string and is parsed a second time; if it is not an
                // object, the page is sent nothing at all, not even the failure message.
                JObject obj_data = JsonConvert.DeserializeObject(CheckData.Check_String(jData["obj_data"])) as JObject;
                if (obj_data != null)
                {
                    int total = CheckData.Check_Int(obj_data[(string)Common.CommonData.CDGet_Config_data(188806)]);
                    // Ceiling counts a partial last page as a full page, so a total of 45 with num
                    // 10 gives 4.5, which becomes 5; a total of 0 gives 0.
                    int totalpage = (int)Math.Ceiling((double)total / (double)num);
                    // total and totalpage are computed off the UI thread, and the delegate
                    // captures them for the later UI call.
                    this.winForm.BeginInvoke(new Action(delegate
                    {
                        JObject data = new JObject();
                        // Only this one field of obj_data is passed on, together with the paging
                        // values added below.
                        data.Add((string)Common.CommonData.CDGet_Config_data(49732), obj_data[(string)Common.CommonData.CDGet_Config_data(49732)]);
                        data.Add("page", (JToken)page);
                        data.Add("num", (JToken)num);
                        data.Add("totalpage", (JToken)totalpage);
                        data.Add("total", (JToken)total);

                        // The shared DateTimeConverter controls how dates inside the copied field
                        // are written into the script.
                        this.winForm.Chromium.ExecuteJavascript(string.Concat((string)Common.CommonData.CDGet_Config_data(401316), JsonConvert.SerializeObject(data, Formatting.None, new JsonConverter[]
                        {
                            Consts.DateTimeConverter
                        }), (string)Common.CommonData.CDGet_Config_data(702)));
                    }));
                }
            }
            else
            {
                this.winForm.Chromium.ExecuteJavascript(string.Concat((string)Common.CommonData.CDGet_Config_data(118332), Lang.RequestFailed(), (string)Common.CommonData.CDGet_Config_data(8526)));
            }
        }
        #endregion

        #region 获取转盘信息
        /// <summary>
        /// 处理获取转盘信息的返回结果
        /// </summary>
        /// <param name="success">是否成功</param>
        /// <param name="jData">返回数据</param>
        private void OnTableLoaded(bool success, JObject jData)
        {
            if (success)
            {
                this.winForm.BeginInvoke(new Action(delegate
                {
                    JToken data = jData["obj_data"];
                    // A missing obj_data becomes null, and string.Concat treats null as empty, so
                    // the script then has only the prefix and suffix.
                    this.winForm.Chromium.ExecuteJavascript(string.Concat((string)Common.CommonData.CDGet_Config_data(401390), data != null ? data.ToString() : null, (string)Common.CommonData.CDGet_Config_data(702)));
                }));
            }
            else
            {
                this.winForm.Chromium.ExecuteJavascript(string.Concat((string)Common.CommonData.CDGet_Config_data(118332), Lang.RequestFailed(), (string)Common.CommonData.CDGet_Config_data(8526)));
            }
        }
        #endregion

        #region 保存数据为Excel

        public void SaveExcel(string json, string filename)
        {
            try
            {
                //json转换为tabel
                DataTable dt = new DataTable();
                // A JSON array of flat objects is expected; a parse failure throws and falls into
                // the catch below.
                dt = JsonConvert.DeserializeObject<DataTable>(json);
                bool success = false;
                //保存数据到excel
                success = NPOIHelper.DataTableToExcel(dt, filename, true);
                // BeginInvoke needs a live window handle, so the method stops silently here, after
                // the file has already been written.
                if (!this.winForm.IsHandleCreated || this.winForm.IsDisposed) return;
                // 在WinForm线程调用
                this.winForm.BeginInvoke(new Action(delegate
                 {
                     // 在窗体中调用JS函数
                     if (success)
                     {
                         this.winForm.Chromium.ExecuteJavascript(string.Concat((string)Common.CommonData.CDGet_Config_data(118840), Lang.SaveSuccess(), (string)Common.CommonData.CDGet_Config_data(8526)));
                     }
                     else
                     {
                         this.winForm.Chromium.ExecuteJavascript(string.Concat((string)Common.CommonData.CDGet_Config_data(118332), Lang.SaveFailed(), (string)Common.CommonData.CDGet_Config_data(8526)));
                     }
                 }));
            }
            catch (Exception exp)
            {
                // Thrown errors are only logged, so the page gets no save message in that case.
                LogHelper.Log("[SaveExcel | 保存数据为Excel执行出错]" + exp.ToString());
            }
        }

        #endregion

    }
}
