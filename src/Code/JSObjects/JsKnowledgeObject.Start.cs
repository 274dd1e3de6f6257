using System;
using System.Collections.Generic;
using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 知识库接口：构造函数所挂的页面方法用到的窗体、调用助手和后台工作
    /// </summary>
    public partial class JsKnowledgeObject
    {
        private frmSetting frm;

        /// <summary>
        /// 页面回调的调用方式（LoadKnowledgeQuestions / TakeKnowledgeQuestion 读取）
        /// </summary>
        internal int _isJsonp;
        internal int _isrefer;

        /// <summary>
        /// 知识库加载的提示文字：原文不在源码中，返回其自身名称作为中性标记(不含原文)
        /// (放在类内：WCClient.Code.Common 下同名会与窗体里的 System.Windows.Forms.Message 冲突)
        /// </summary>
        private static class Message
        {
            public static string LoadDataFalue
            {
                get { return "LoadDataFalue"; }
            }
        }

        #region 调用助手

        //导出文件的默认名称
        private static string c5p5a6rtHwBGlAXtLuCR()
        {
            return "c5p5a6rtHwBGlAXtLuCR";
        }

        //导出进度文字（第{0}/{1}页）
        private static string OZgm4irtmHCjK5TjfUjn()
        {
            return "OZgm4irtmHCjK5TjfUjn";
        }

        private static BrowserCore GetChromium(frmSetting form)
        {
            return form.Chromium;
        }

        private static CfxBrowser GetBrowser(BrowserCore chromium)
        {
            return chromium.Browser;
        }

        private static CfxFrame GetFrame(CfxBrowser browser, string name)
        {
            return browser.GetFrame(name);
        }

        private static void ExecuteJavaScript(CfxFrame frame, string code)
        {
            frame.ExecuteJavaScript(code);
        }

        private static void WriteLog(string text)
        {
            LogHelper.Log(text);
        }

        private static int CompareStrings(string strA, string strB)
        {
            return string.Compare(strA, strB);
        }

        private static object DeserializeJson(string value)
        {
            return JsonConvert.DeserializeObject(value);
        }

        private static bool CheckBool(object value)
        {
            return CheckData.Check_Bool(value);
        }

        private static JToken GetToken(JObject obj, string key)
        {
            return obj[key];
        }

        private static long ToInt64(string value)
        {
            return Convert.ToInt64(value);
        }

        private static object CheckString(object value)
        {
            return CheckData.Check_String(value);
        }

        private static bool IsHandleCreated(System.Windows.Forms.Control control)
        {
            return control.IsHandleCreated;
        }

        private static bool IsDisposed(System.Windows.Forms.Control control)
        {
            return control.IsDisposed;
        }

        private static IAsyncResult BeginInvoke(System.Windows.Forms.Control control, Delegate method)
        {
            return control.BeginInvoke(method);
        }

        private static void LogMessage(string text)
        {
            LogHelper.Log(text);
        }

        private static string Concat(string str0, string str1)
        {
            return string.Concat(str0, str1);
        }

        /// <summary>
        /// 取出页面传来的值：字符串或空
        /// </summary>
        private static object Unpack(CfrV8Value value)
        {
            return (string)value;
        }

        private static object Unpack(JToken value)
        {
            JValue v = value as JValue;
            return v == null ? null : v.Value;
        }

        #endregion

        #region 后台工作

        /// <summary>
        /// 导出最近一段时间（ExportRecentData 的后台工作）
        /// </summary>
        private sealed class ExportRecentDataContext
        {
            public JsKnowledgeObject owner;
            public DateTime begin;
            public DateTime end;
            public string filename;

            internal void Run()
            {
                owner.ExportKnowledge(begin, end, filename);
            }
        }

        /// <summary>
        /// 按页导出所选时间段（ExportRangeData 的后台工作）
        /// </summary>
        private sealed class ExportRangeDataContext
        {
            public JsKnowledgeObject owner;
            public int currpage;
            public int pagesize;
            public int totalpage;
            public DateTime begintime;
            public DateTime endtime;
            public string filename;

            internal void Run()
            {
                owner.SaveDataToFile(begintime, endtime, filename, totalpage);
            }
        }

        /// <summary>
        /// 上传所选图片，结果交给页面的回调（NativeSelectImage 的后台工作）
        /// </summary>
        private sealed class NativeSelectImageContext
        {
            public JsKnowledgeObject owner;
            public JObject data;
            public string successCallBack;
            public string filename;
            public System.IO.FileInfo fi;

            internal void Run()
            {
                try
                {
                    string url = Config.ServerURL + "api/uploadfile2?accountid=" + Config.AccountID + "&t=" + DateTime.Now.Ticks;
                    string ret = RequestCommon.HttpGetData(url, "file", filename, null);
                    JObject jRet = JsonConvert.DeserializeObject(ret) as JObject;
                    bool success = jRet != null && !CheckData.Check_Bool(jRet["error"]);
                    if (success)
                    {
                        data["url"] = jRet["data"];
                    }
                    if (!owner.frm.IsHandleCreated || owner.frm.IsDisposed) return;
                    owner.frm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            owner.frm.Chromium.Browser.GetFrame(LookupText(19246)).ExecuteJavaScript(successCallBack + "(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                        }
                        else
                        {
                            owner.frm.Chromium.ExecuteJavascript(LookupText(43056) + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + LookupText(8526));
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("NativeSelectImage:" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// 页面的数据请求（NativeInvokeData 的后台工作）
        /// </summary>
        private sealed class NativeInvokeDataContext
        {
            public JsKnowledgeObject owner;
            public JObject data;

            internal void Run()
            {
                owner.RequestAndShow("NativeInvokeData", owner.ToParams(data));
            }
        }

        /// <summary>
        /// 群发知识（SendGroup 的后台工作）
        /// </summary>
        private sealed class SendGroupContext
        {
            public JsKnowledgeObject owner;
            public string id;
            public string passed;

            internal void Run()
            {
                try
                {
                    SendGroupResult result = new SendGroupResult();
                    result.request = this;
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add(LookupText(32050), id);
                    dic.Add(LookupText(159572), passed);
                    result.success = owner.Request("SendGroup", dic, out result.error) != null;
                    if (!owner.frm.IsHandleCreated || owner.frm.IsDisposed) return;
                    owner.frm.BeginInvoke(new Action(result.ShowResult));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(LookupText(159866) + ex.ToString());
                }
            }
        }

        private sealed partial class SendGroupResult
        {
            public SendGroupContext request;
            public bool success;
            public string error;
        }

        /// <summary>
        /// 保存知识的结果交给页面（EditContext 的结果）
        /// </summary>
        private sealed class EditResult
        {
            public EditContext request;
            public bool success;
            public string error;

            internal void ShowResult()
            {
                global::Net.HtmlUI.WinFormium form = request.owner.frm;
                if (!success)
                {
                    string message = string.Compare(error, LookupText(400140)) == 0
                        ? LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.TTGJMBQpdy()
                        : LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S();
                    form.Chromium.ExecuteJavascript(LookupText(43056) + message + LookupText(8526));
                    return;
                }
                form.Chromium.Browser.GetFrame(LookupText(19246)).ExecuteJavaScript("Edit_Callback(" + JsonConvert.SerializeObject(request.data, Formatting.None) + ");");
                form.Chromium.ExecuteJavascript(LookupText(119420) + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.aYQJLogsEj() + LookupText(8526));
                SynchCommonData.SynchKnowledge();
            }
        }

        /// <summary>
        /// 删除知识库（KbDele 的后台工作）
        /// </summary>
        private sealed class KbDeleContext
        {
            public JsKnowledgeObject owner;
            public int id;

            internal void Run()
            {
                owner.DelKnowLedge(id);
            }
        }

        /// <summary>
        /// 收藏知识（FavoriteKb 的后台工作）
        /// </summary>
        private sealed class FavoriteKbContext
        {
            public JsKnowledgeObject owner;
            public JObject result;

            internal void Run()
            {
                owner.RequestAndShow("FavoriteKb", owner.ToParams(result));
            }
        }

        /// <summary>
        /// 保存标签（SaveTags 的后台工作）
        /// </summary>
        private sealed class SaveTagsContext
        {
            public JsKnowledgeObject owner;
            public string ids;

            internal void Run()
            {
                owner.RequestAndShow("SaveTags", new Dictionary<string, string> { { "ids", ids } });
            }
        }

        /// <summary>
        /// 加载知识的标签（LoadTags 的后台工作）
        /// </summary>
        private sealed class LoadTagsContext
        {
            public JsKnowledgeObject owner;
            public int id;

            internal void Run()
            {
                owner.RequestAndShow("LoadTags", new Dictionary<string, string> { { LookupText(32050), id.ToString() } });
            }
        }

        /// <summary>
        /// 按页搜索知识（SearchKb 的后台工作）
        /// </summary>
        private sealed class SearchKbContext
        {
            public JsKnowledgeObject owner;
            public JObject data;
            public int currpage;
            public int pagesize;
            public DateTime begintime;
            public DateTime endtime;
            public int recordcount;

            internal void Run()
            {
                owner.LoadNextKnowledgeData(currpage, pagesize, begintime, endtime, data);
            }
        }

        /// <summary>
        /// 给知识投票（VoteDocKb 的后台工作）
        /// </summary>
        private sealed class VoteDocKbContext
        {
            public JsKnowledgeObject owner;
            public JObject data;

            internal void Run()
            {
                owner.RequestAndShow("VoteDocKb", owner.ToParams(data));
            }
        }

        /// <summary>
        /// 按所选时间段加载知识（ChangeKbDate 的后台工作）
        /// </summary>
        private sealed class ChangeKbDateContext
        {
            public JsKnowledgeObject owner;
            public JObject data;
            public DateTime begin;
            public DateTime end;

            internal void Run()
            {
                owner.LoadKnowledgeData(begin, end, data);
            }
        }

        /// <summary>
        /// 页面参数逐项转为表单字段
        /// </summary>
        internal Dictionary<string, string> ToParams(JObject data)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (data != null)
            {
                foreach (JProperty property in data.Properties())
                {
                    dic.Add(property.Name, property.Value.ToString());
                }
            }
            return dic;
        }

        /// <summary>
        /// 向知识库接口提交（与删除、保存同一接口），成功返回服务器的回复，失败返回 null
        /// </summary>
        private JObject Request(string act, Dictionary<string, string> dic, out string error)
        {
            string url = Config.ServerURL + LookupText(65792) + Config.AccountID.ToString() + LookupText(10802) + DateTime.Now.Ticks.ToString();
            string ret = RequestCommon.HttpGetData(url, act, dic);
            error = string.Empty;
            if (string.Compare(LookupText(27596), ret) == 0)
            {
                return null;
            }
            JObject jRet = JsonConvert.DeserializeObject(ret) as JObject;
            if (CheckData.Check_Bool(jRet[LookupText(27622)]))
            {
                error = CheckData.Check_String(jRet[LookupText(27640)]);
                return null;
            }
            return jRet;
        }

        /// <summary>
        /// 提交后把结果交给页面：成功调用 {act}_Callback，失败提示
        /// </summary>
        internal void RequestAndShow(string act, Dictionary<string, string> dic)
        {
            try
            {
                string error;
                JObject jRet = Request(act, dic, out error);
                if (!frm.IsHandleCreated || frm.IsDisposed) return;
                frm.BeginInvoke(new Action(() =>
                {
                    if (jRet != null)
                    {
                        frm.Chromium.Browser.GetFrame(LookupText(19246)).ExecuteJavaScript(act + "_Callback(" + JsonConvert.SerializeObject(jRet, Formatting.None) + ");");
                        frm.Chromium.ExecuteJavascript(LookupText(119420) + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.aYQJLogsEj() + LookupText(8526));
                    }
                    else
                    {
                        string message = string.Compare(error, LookupText(400140)) == 0
                            ? LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.TTGJMBQpdy()
                            : LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S();
                        frm.Chromium.ExecuteJavascript(LookupText(43056) + message + LookupText(8526));
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(act + ":" + ex.ToString());
            }
        }

        /// <summary>
        /// 访客信息（FuncVisitorInfo）
        /// </summary>
        private void LoadVisitorInfo(string visitorid)
        {
            RequestAndShow("LoadVisitorInfo", new Dictionary<string, string> { { "visitorid", visitorid } });
        }

        /// <summary>
        /// 按id批量取知识（FuncBatchByIds）
        /// </summary>
        private void ProcessBatchIds(string ids)
        {
            RequestAndShow("ProcessBatchIds", new Dictionary<string, string> { { "ids", ids } });
        }

        /// <summary>
        /// 导出导入用的模版：LoadData 读取的各列
        /// </summary>
        private void ExportCollectSceen(string filename)
        {
            try
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                Dictionary<string, string> columns = new Dictionary<string, string>();
                foreach (string name in new string[] { "文本问法", "回答内容", "分类1", "分类2", "分类3", "匹配类型", "匹配比例", "优先级", "备注" })
                {
                    dt.Columns.Add(new System.Data.DataColumn(name, typeof(string)));
                    columns.Add(name, name);
                }
                dt.Rows.Add(dt.NewRow());
                bool success = NPOIHelper.PageSaveToXls(filename, dt, columns);
                if (!frm.IsHandleCreated || frm.IsDisposed) return;
                frm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        frm.Chromium.ExecuteJavascript("$('#message').popup3s('提示','" + MessageText.ExportSucceeded + "');");
                    }
                    else
                    {
                        frm.Chromium.ExecuteJavascript("$('#message').popup3s('错误','" + MessageText.ExportFailed + "');");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("ExportCollectSceen:" + ex.ToString());
            }
        }

        //导入的文件没有数据
        private void ShowNoDataMessage()
        {
            frm.Chromium.ExecuteJavascript("app.showErrMsgTxt('" + PromptTexts.KnowledgeImportNoData() + "');");
        }

        //导入的文件缺少必需的列
        private void ShowColumnErrorMessage()
        {
            frm.Chromium.ExecuteJavascript("app.showErrMsgTxt('" + PromptTexts.KnowledgeImportColumnError() + "');");
        }

        /// <summary>
        /// 从文件导入知识（FuncOpenImportFile）
        /// </summary>
        private void ImportCollectSceen(string filename)
        {
            LoadData(filename);
        }

        #endregion
    }
}
