/*
 * Handles requests from page script: each method does its work on the calling thread, then posts a
 * result back to the embedded browser by running a named JavaScript callback through
 * Q5Qm6EAk3SV.BeginInvoke. Before posting, each method checks that Q5Qm6EAk3SV has a handle and is
 * not disposed; if that check fails, no callback runs. InitEvaluation submits a rating,
 * SelectHistoryFile reports a chosen file path, and GetVisitorMessage builds one JSON object from
 * session history, dictionary lists and a customer record. InitEvaluation and GetVisitorMessage
 * log exceptions and do not rethrow them.
 */
using System;
using System.Collections.Generic;
using Net.HtmlUI;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using WCClient.Code.Data;
using WCClient.Code.Common;
using WCClient.Code.Data.History;

namespace WCClient.Code.JSObjects
{
    public partial class JsMarketingObject : JSObject
    {
        /// <summary>
        /// js发来获取坐席评价
        /// </summary>
        /// <param name="visitorid">访客编号</param>
        /// <param name="sessionid">会话编号</param>
        public void InitEvaluation(string visitorid, long sessionid, int evaluateid, string evaluateremark)
        {
            JObject data = new JObject();
            try
            {
                // The boolean result decides only which arguments the script callback receives;
                // nothing else from the call is passed back.
                bool success = SynchCommonData.ChatEvaluate(visitorid, sessionid, evaluateid, evaluateremark, string.Empty, true);

                if (Q5Qm6EAk3SV.IsHandleCreated && !Q5Qm6EAk3SV.IsDisposed)
                {
                    Q5Qm6EAk3SV.BeginInvoke(new Action(delegate
                    {
                        // On success the first argument is the text of `data`, which is still an
                        // empty object here; on failure it is the text null.
                        if (success)
                            Q5Qm6EAk3SV.Chromium.ExecuteJavascript(string.Format("MarketInitEvaluation(\"{0}\",{1})", JsonConvert.SerializeObject(data, Formatting.None), "null"));
                        else
                            Q5Qm6EAk3SV.Chromium.ExecuteJavascript(string.Format("MarketInitEvaluation(\"{0}\",{1})", "null", ""));
                    }));
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("js发来获取坐席评价" + e.ToString());
            }
        }

        public void SelectHistoryFile()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = false;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                string filename = ofd.FileName;
                System.IO.FileInfo info = new System.IO.FileInfo(filename);
                // 52428800 is 50 × 1024 × 1024 bytes. The check uses >=, so a file of exactly that
                // size is also rejected.
                if (info.Length >= 52428800)
                {
                    MessageBox.Show("选择的文件超过50M。");
                    return;
                }
                if (Q5Qm6EAk3SV.IsHandleCreated && !Q5Qm6EAk3SV.IsDisposed)
                {
                    Q5Qm6EAk3SV.BeginInvoke(new Action(delegate
                    {
                        // Backslashes are doubled so the path survives inside a JavaScript string
                        // literal. For example, C:\a\b.txt is written as C:\\a\\b.txt and reads
                        // back as C:\a\b.txt.
                        Q5Qm6EAk3SV.Chromium.ExecuteJavascript(string.Format("UploadHistoryEnd(\"{0}\")", filename.Replace("\\", "\\\\")));
                    }));
                }
            }
        }

        public void GetVisitorMessage(string visitorid)
        {
            try
            {
                HSessionData _tmpSessionData = new HSessionData();
                string session = string.Empty;
                JObject data = new JObject();
                List<TmpSessionData> list = null;

                // The HSessionData store is tried first. When it returns null or an empty list,
                // the same query goes to TmpData.
                list = _tmpSessionData.GetHistoryData(visitorid, 0, 0);
                if (list == null || list.Count == 0)
                {
                    TmpData tmpData = new TmpData();
                    list = tmpData.GetHistoryData(visitorid, 0, 0);
                }

                JArray jarray = null;
                HSessionItem chatInfoItem = null;
                if (list != null && list.Count > 0)
                {
                    // The top-level "session" entry comes from the first listed session only. When
                    // no history is found, this key is never added and chatInfoItem stays null.
                    chatInfoItem = _tmpSessionData.GetHSessionItem(list[0].session.sessionid);
                    data.Add("session", chatInfoItem == null ? null : JToken.FromObject(chatInfoItem));
                    jarray = new JArray();
                    foreach (TmpSessionData item in list)
                    {
                        JObject obj = new JObject();
                        obj.Add("session", JToken.FromObject(item.session));
                        obj.Add("msgs", JToken.FromObject(item.msgs));
                        obj.Add("tracks", JToken.FromObject(item.tracks));
                        jarray.Add(obj);
                    }
                }
                // "sessions" is added even when no history was found, in which case its value is
                // null.
                data.Add("sessions", jarray);
                // The cache key is the prefix followed by the enum's integer value.
                List<DictionaryItem> msgLevel = SettingCacheManager.GetCacheList<DictionaryItem>(Consts.DIC_REFERRERTYPE + ((int)EnumReferrerType.Msg).ToString(), "");
                data.Add("msgLevel", msgLevel == null ? null : JToken.FromObject(msgLevel));
                List<DictionaryItem> labelLevel = SettingCacheManager.GetCacheList<DictionaryItem>(Consts.DIC_REFERRERTYPE + ((int)EnumReferrerType.Label).ToString(), "");
                data.Add("labelLevel", labelLevel == null ? null : JToken.FromObject(labelLevel));
                if (!string.IsNullOrEmpty(visitorid))
                {
                    // chatInfoItem is still null here when no history was found.
                    CustomItem custom = CRMCacheManager.GetCustomItem(chatInfoItem);
                    if (custom != null)
                    {
                        data.Add("CustomItem", JToken.FromObject(custom));
                    }
                }

                if (Q5Qm6EAk3SV.IsHandleCreated && !Q5Qm6EAk3SV.IsDisposed)
                {
                    Q5Qm6EAk3SV.BeginInvoke(new Action(delegate
                    {
                        // The first argument is always "OK". If an exception occurs, this callback
                        // never runs and the error is only logged.
                        Q5Qm6EAk3SV.Chromium.ExecuteJavascript(string.Format("GetVisitorMessageEnd(\"{0}\",{1})", "OK", JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter)));
                    }));
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("CCAccountPage.cs文件GetVisitorMessage方法" + e.ToString());
            }
        }
    }
}
