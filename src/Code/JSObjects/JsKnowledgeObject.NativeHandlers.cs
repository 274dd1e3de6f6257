/*
 * Handles calls made from page JavaScript through CfrV8 handler events, plus the in-memory lists
 * those calls update. Each handler reads its first argument as either a JSON object or encoded
 * text. Image selection and data invocation put the parsed JSON into context objects and start
 * their Run methods through Action.BeginInvoke, so the handler returns without waiting. Link and
 * page handlers turn the argument into a URL and open it. Exceptions caught here appear as
 * two-second tray notifications. The list helpers keep m_ListQuestion, m_ListType and m_ListStudy
 * in step by matching ids, and they act on every entry with a matching id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 考试模块JS SDK
    /// </summary>
    public partial class JsKnowledgeObject:JSObject
    {
        /// <summary>
        /// The argument must be a JSON object with a non-empty __callback, or nothing happens. The
        /// user picks a file, and files that pass the size check are handed to
        /// NativeSelectImageContext.Run in the background.
        /// </summary>
        private void NativeSelectImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JsKnowledgeObject.NativeSelectImageContext state = new JsKnowledgeObject.NativeSelectImageContext();
                state.owner = this;
                // A missing argument or text that is not a JSON object throws here, and the catch
                // below turns that into a notification.
                state.data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                if (state.data == null || state.data["__callback"] == null)
                {
                    return;
                }
                state.successCallBack = string.Empty;
                state.successCallBack = (string)(state.data["__callback"]);
                if (string.IsNullOrEmpty(state.successCallBack))
                {
                    return;
                }
                OpenFileDialog dialog = new OpenFileDialog();
                // ShowDialog blocks until the user closes it. On Cancel nothing further runs, so
                // the page callback is never called.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    state.filename = dialog.FileName;
                    state.fi = new FileInfo(state.filename);
                    // FileInfo.Length is in bytes, so Config.Pic_Size_Max is compared as a byte
                    // count. An oversized file only produces the size-limit notice.
                    if (state.fi.Length > Config.Pic_Size_Max)
                    {
                        WinFormUIHelper.ShowNotifyIcon("图片尺寸超过限制。建议不要使用高清大图。", 2000, Keys.None, null);
                    }
                    else
                    {
                        // Run executes on a pool thread without EndInvoke, so exceptions thrown
                        // inside Run are not seen by the catch below.
                        new Action(state.Run).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception err)
            {
                WinFormUIHelper.ShowNotifyIcon("当前操作有异常:"+err.ToString(),2000,Keys.None,null);
            }
        }

        /// <summary>
        /// Expects a JSON object with url, enc and appforward. An empty argument list, a null
        /// result or an empty url does nothing.
        /// </summary>
        private void NativeLink(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                JObject data = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(e.Arguments[0].ToString());
                if (data == null)
                {
                    return;
                }
                string url = (string)(data["url"]);
                string enc = (string)(data["enc"]);
                int appforward;
                // If appforward is missing or not an integer, TryParse leaves it at 0.
                int.TryParse(Convert.ToString(data["appforward"]), out appforward);
                if (string.IsNullOrEmpty(url))
                {
                    return;
                }
                try
                {
                    // Absolute http or https URLs, in any letter case, are opened unchanged. Any
                    // other value is treated as site-relative and wrapped in the jump page with
                    // account, session and operator ids. For example, "a/b.jsp" becomes
                    // Config.WebURL + "page/jump/jump.jsp?...&srurl=a/b.jsp&enc=..." followed by
                    // the gid, sid and oid values.
                    if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    { }
                    else
                    {
                        url = Config.WebURL + "page/jump/jump.jsp?action=双向&srurl=" + url + "&enc=" + enc + "&gid=" + Config.AccountID + "&sid=" + Config.SID + "&oid=" + Config.OperatorID;
                    }
                    FormHelper.OpenUrl(url);
                }
                catch (Exception err)
                {
                    WinFormUIHelper.ShowNotifyIcon("当前操作有异常:" + err.ToString(), 2000, Keys.None, null);
                }
            }
        }

        /// <summary>
        /// Sends the parsed JSON object to NativeInvokeDataContext.Run on a pool thread. JSON that
        /// deserializes to null is ignored.
        /// </summary>
        private void NativeInvokeData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try {
                if (e.Arguments != null && e.Arguments.Length > 0) {
                    JsKnowledgeObject.NativeInvokeDataContext state = new JsKnowledgeObject.NativeInvokeDataContext();
                    state.owner = this;
                    state.data = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (state.data != null) {
                        new Action(state.Run).BeginInvoke(null, null);
                    }
                }
             } catch (Exception ex) {
                WinFormUIHelper.ShowNotifyIcon("当前操作有异常:" + ex.ToString(), 2000, Keys.None, null);
            }
        }

        /// <summary>
        /// The decoded argument is a path appended to Config.WebURL and opened through
        /// WindowsAPIHelper.OpenBrowse. NativeOpenUrl, by contrast, opens a full address through
        /// FormHelper.OpenUrl.
        /// </summary>
        private void NativeOpenPage(object sender, CfrV8HandlerExecuteEventArgs e) {
            try {
                if (e.Arguments != null && e.Arguments.Length > 0) {
                    string path = WindowsAPIHelper.ConvertUnicodeToStr(e.Arguments[0].ToString());
                    WindowsAPIHelper.OpenBrowse(Config.WebURL + path);
                }
            } catch (Exception ex) {
                WinFormUIHelper.ShowNotifyIcon("当前操作有异常:" + ex.ToString(), 2000, Keys.None, null);
            }
        }

        private void NativeOpenUrl(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    string str = WindowsAPIHelper.ConvertUnicodeToStr(e.Arguments[0].ToString());
                    // An empty decoded string is skipped rather than opened.
                    if (!string.IsNullOrEmpty(str))
                    {
                        FormHelper.OpenUrl(str);
                    }
                }
            }
            catch (Exception ex)
            {
                WinFormUIHelper.ShowNotifyIcon("当前操作有异常:" + ex.ToString(), 2000, Keys.None, null);
            }

        }

        /// <summary>
        /// Creates the list on first use. It does not check for an existing kqitem_id, so repeated
        /// adds leave duplicates that the remove and update helpers then handle together.
        /// </summary>
        private void AddQuestion(KnowledgeQuestionItem newItem)
        {
            if (m_ListQuestion == null)
            {
                m_ListQuestion = new List<KnowledgeQuestionItem>();
            }
            m_ListQuestion.Add(newItem);
        }

        private void RemoveQuestion(long kqitem_id)
        {
            if (m_ListQuestion != null)
            {
                // The loop walks backwards so RemoveAt does not shift entries that have not yet
                // been checked. Every entry with the id is removed.
                for (int index = m_ListQuestion.Count - 1; index >= 0; --index)
                {
                    if (m_ListQuestion[index].kqitem_id == kqitem_id)
                    {
                        m_ListQuestion.RemoveAt(index);
                    }
                }
            }
        }

        private void UpdateQuestion(KnowledgeQuestionItem targetItem)
        {
            if (m_ListQuestion != null)
            {
                // Every entry whose kqitem_id matches is replaced by targetItem. If none matches,
                // the item is not added.
                for (int index = 0; index < m_ListQuestion.Count; index++)
                {
                    if (m_ListQuestion[index].kqitem_id == targetItem.kqitem_id)
                    {
                        m_ListQuestion[index] = targetItem;
                    }
                }
            }
        }

        private void AddKnowledgeType(KnowledgeTypeItem newItem)
        {
            if (m_ListType == null)
            {
                m_ListType = new List<KnowledgeTypeItem>();
            }
            m_ListType.Add(newItem);
        }

        /// <summary>
        /// Removes every type entry with the id, walking backwards for the same reason as
        /// RemoveQuestion.
        /// </summary>
        private void RemoveKnowledgeType(long examtype_id)
        {
            if (m_ListType != null)
            {
                for (int index = m_ListType.Count - 1; index >= 0; --index)
                {
                    if (m_ListType[index].examtype_id == examtype_id)
                    {
                        m_ListType.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the name on every type entry with a matching examtype_id. A null list or no match
        /// leaves everything unchanged.
        /// </summary>
        private void UpdateKnowledgeTypeName(long examtype_id, string examtype_name)
        {
            if (m_ListType != null)
            {
                for (int index = 0; index < m_ListType.Count; index++)
                {
                    if (m_ListType[index].examtype_id == examtype_id)
                    {
                        m_ListType[index].examtype_name = examtype_name;
                    }
                }
            }
        }

        /// <summary>
        /// Removes every study entry with the given kw_id. A null m_ListStudy is left as it is,
        /// since nothing here creates it.
        /// </summary>
        private void RemoveStudyItem(long kw_id)
        {
            if (m_ListStudy != null)
            {
                for (int index = m_ListStudy.Count - 1; index >= 0; --index)
                {
                    if (m_ListStudy[index].kw_id == kw_id)
                    {
                        m_ListStudy.RemoveAt(index);
                    }
                }
            }
        }
    }
}
