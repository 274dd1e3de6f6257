/*
 * Exposes named functions to JavaScript running in the CRM page's Chromium browser, and the
 * constructor wires each name to a handler that receives the call's arguments. The handlers shown
 * here take their first argument, either as an encrypted string decoded through this.crypt or as
 * JSON. They pass it on to logging, to OCR prediction, or to a message box raised on the form's UI
 * thread. Most handlers catch failures in a try block and write them through SimpleLogHelper
 * instead of reporting back to the page. Two helpers turn dictionary ids into display names, and a
 * flag records whether the page is still active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Chromium;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using WCClient.Core;
using WCClient.Data;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 通讯录页面的JsObject
    /// </summary>
    public partial class JsCrmObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// 当前页面是否活动的
        /// </summary>
        private bool _isActive = true;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="frm"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal JsCrmObject(Forms.frmCRM frm)
        {
            // The form is stored first because handlers such as alert_Execute marshal work onto
            // it. Each AddFunction call registers a name callable from page script, and its
            // Execute event is bound to the handler. The script name "onload" is bound to
            // JsCrmObject_Execute.
            this.browserForm = frm;
            AddFunction("openLocalUrl").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(openLocalUrl_Execute);
            AddFunction("custTransfer").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(custTransfer_Execute);
            AddFunction("SwitchOrder").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(SwitchOrder_Execute);
            AddFunction("SaveExportInfo").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(SaveExportInfo_Execute);
            AddFunction("crmFunction1").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(crmFunction1_Execute);
            AddFunction("crmFunction2").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(crmFunction2_Execute);
            AddFunction("crmFunction3").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(crmFunction3_Execute);
            AddFunction("crmFunction4").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(crmFunction4_Execute);
            AddFunction("crmFunction5").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(crmFunction5_Execute);
            AddFunction("showConfirm").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(showConfirm_Execute);
            AddFunction("alert").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(alert_Execute);
            AddFunction("errorLog").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(errorLog_Execute);
            AddFunction("genOcrPredict").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(genOcrPredict_Execute);
            AddFunction("setMaximize").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(setMaximize_Execute);
            AddFunction("close").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(close_Execute);
            AddFunction("onload").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(JsCrmObject_Execute);
            AddFunction("crmFunction6").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(crmFunction6_Execute);
            AddFunction("crmFunction7").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(crmFunction7_Execute);
        }

        /// <summary>
        /// Handles genOcrPredict. A call with no arguments does nothing. Otherwise the first
        /// argument is decrypted and passed to Ocr.GenOcrPredict, and any exception from either
        /// step is only logged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void genOcrPredict_Execute(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string data = (string)this.crypt.UnCryptString(e.Arguments[0].ToString());
                    Ocr.GenOcrPredict(data);
                }
            }
            catch (Exception ex)
            {
                SimpleLogHelper.Error("genOcrPredict_Execute出错:" + ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void errorLog_Execute(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            bool isLog = false;
            string log = "";
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The page sends the log text encrypted. It is decrypted here, and only a
                    // non-empty result is written to the log file, so an empty or missing message
                    // leaves the file untouched.
                    log = (string)this.crypt.UnCryptString(e.Arguments[0].ToString());
                    isLog = !string.IsNullOrEmpty(log);
                    if (isLog)
                        Log.SaveLogToFile(log);
                }
            }
            catch (Exception ex)
            {
                SimpleLogHelper.Error(PublicData.localError130 + ex.ToString());
            }
        }

        /// <summary>
        /// Handles alert. The first argument must be a JSON object with a "content" field holding
        /// encrypted text. A null parse result returns quietly, while malformed JSON throws and is
        /// logged by the catch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void alert_Execute(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data;
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                        return;
                    // BeginInvoke runs this delegate asynchronously, so decryption happens off the
                    // calling thread and the script call returns without waiting for the box to be
                    // dismissed.
                    new Action(delegate
                    {
                        string tmp = (string)crypt.UnCryptString((string)data["content"]);
                        // MessageBox must be shown on the UI thread, so the decrypted text is
                        // marshalled to the form with Invoke.
                        this.browserForm.Invoke(new Action(delegate
                        {
                            MessageBox.Show(tmp);
                        }));
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                SimpleLogHelper.Error("JsCrmObject.alert_Execute错误:" + ex);
            }
        }

        /// <summary>
        /// Handles showConfirm, but no dialog is shown. The JSON argument's content and title are
        /// combined into a log entry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void showConfirm_Execute(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // Parsing and the field reads come before the try block, so a missing "type" value or
            // invalid JSON throws out of the handler rather than reaching the catch.
            JObject data = null;
            if (e.Arguments != null && e.Arguments.Length > 0)
                data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            if (data == null)
                return;
            string content = (string)data["content"];
            int type = (int)data["type"];
            string title = (string)data["title"];
            try
            {
                // Content that already starts with either prefix is logged unchanged. Any other
                // content is wrapped into a line that starts with the local server's base URL and
                // carries the title plus the account, SID and operator ids from Config.
                if (!content.StartsWith(PublicData.dllCrypt10, StringComparison.OrdinalIgnoreCase)
                    && !content.StartsWith(PublicData.dllCrypt11, StringComparison.OrdinalIgnoreCase))
                {
                    content = LocalWebServer.BASE_URL + PublicData.localError125 + content + PublicData.localError126 + title
                        + PublicData.localError127 + Config.AccountID.ToString()
                        + PublicData.localError128 + Config.SID.ToString() + PublicData.localError129 + Config.OperatorID.ToString();
                }
                Log.SaveLogToFile(content);
            }
            catch (Exception ex)
            {
                SimpleLogHelper.Error(PublicData.localError133 + ex.ToString());
            }
        }

        /// <summary>
        /// 获取字典值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetDictValue(List<DictionaryItem> dictList, long id)
        {
            // Looks up an item by its numeric dictid and returns its name. For example, id 7
            // against items with dictid 5 and 7 returns the second item's name. A null or empty
            // list, an id of 0, or no match all give an empty string.
            if (dictList == null || dictList.Count == 0 || id == 0)
            {
                return string.Empty;
            }
            var tmp = dictList.Find(t => t.dictid == id);
            if (tmp != null)
                return tmp.name;
            else
                return string.Empty;
        }

        /// <summary>
        /// 获取多选项字典值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetMultiSelectDictValue(List<DictionaryItem> dictList, string ids)
        {
            // Maps a '|'-separated list of item ids to a '|'-separated list of their names. Unlike
            // GetDictValue, it matches on the string id field, not on dictid.
            if (dictList == null || dictList.Count == 0 || string.IsNullOrEmpty(ids))
            {
                return string.Empty;
            }
            // RemoveEmptyEntries drops blanks from doubled or trailing separators, so "3||5|"
            // yields just "3" and "5".
            string[] arrIds = ids.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (arrIds == null || arrIds.Length == 0)
                return string.Empty;
            List<string> arrTmp = new List<string>();
            foreach (var id in arrIds)
            {
                var tmp = dictList.Find(t => t.id == id);
                // Ids with no match are skipped, and a name already collected is not added again.
                // If ids 3 and 8 both map to "A" and id 5 maps to "B", the input "3|5|8" gives
                // "A|B", in first-seen order.
                if (tmp != null && arrTmp.IndexOf(tmp.name) == -1)
                {
                    arrTmp.Add(tmp.name);
                }
            }

            return string.Join("|", arrTmp);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void close_Execute(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // The flag starts as true and is only cleared by the page calling close. Nothing in
            // this handler closes the form itself.
            _isActive = false;
        }
    }
}
