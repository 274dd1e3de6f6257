/*
 * Handles a chat session's join and invite requests to the server and loads the quick-message and
 * auto-reply caches for the main form. inviteAuthJoin and inviteAuthJoinShare put the request
 * parameters in a dictionary, send them with RequestCommon.HttpGetData, and turn the JSON "ok" and
 * "message" fields into a communicate_back. GetJoinType maps a join name to the integer codes that
 * inviteAuthJoin branches on. The two list builders and InviteAssisit read the form's current
 * session, and InviteAssisit sends page calls through Invoke so they run on the UI thread.
 */
using Chromium;
using Chromium.Event;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Microsoft.Win32;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using System.Web.Script.Serialization;
using System.Media;
using System.Collections.Generic;
using WCClient.Code.Models;
using System.Drawing.Drawing2D;
using WCClient.Code.UITools;
using WCClient.Code.Dispatcher;
using WCClient.Code.Controls;
using System.Security.Cryptography;
using WCClient.Code.Log.UploadLog;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Gets the page's session log for the current visitor, takes its "history" string and
        /// caches it under ServerURL followed by "SessionLog-" and the visitorid (visitorid 42
        /// gives ServerURL + "SessionLog-42"), then asks the page to update. Nothing here catches
        /// errors, so a reply that is not JSON throws to the caller.
        /// </summary>
        private void callOnLoad1()
        {
            var load_json = (string)JObject.Parse((string)this.Invoke_GetData("getSessionLog", this.session.visitorid))["history"];
            chatSessionCache.SetData<string>(string.Format("{0}SessionLog-{1}", Config.ServerURL, this.session.visitorid), load_json);
            this.Invoke_SetData("updateSessionLog", this.session);
        }

        private void callOnLoad2()
        {
            try
            {
            }
            catch (Exception ex)
            {
                AppLog.WriteError("AppMethod.cs LoadSessionData block.1 error:" + ex.Message);
            }

        }

        /// <summary>
        /// jointype 1 posts to WCOperateSession with OnlyThisVisitor set to the sessionid. jointype
        /// 4 uses WCCoop join with no sessionid. Jointypes 2 and 3 use WCCoop join with examining,
        /// the sessionid and a server jointype of 1 or 2. Any other value, such as 5, stays on
        /// WCOperateSession with examining and jointype 1. On an exception the error is only logged
        /// and the communicate_back comes back as it was built.
        /// </summary>
        public communicate_back inviteAuthJoin(SessionItem session, int jointype)
        {
            //{OnlyThisVisitor: 13, cmd: 5}
            communicate_back back = new communicate_back();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                string url = Config.ServerURL + "/NEditor/WCOperateSession.ashx";
                // Codes 1 and 4 send force=true and leave out "examining". Every other code takes
                // the else path.
                if (jointype == 1 || jointype == 4)
                {
                    dic.Add("visitorid", session.visitorid);
                    dic.Add("force", "true");
                    if (jointype == 1)
                    {
                        dic.Add("OnlyThisVisitor", session.sessionid.ToString());
                    }
                    else
                    {
                        url = Config.ServerURL + "/NEditor/WCCoop.ashx?action=join";
                    }
                    dic.Add("cmd", "5");
                }
                else //邀请协作
                {
                    dic.Add("visitorid", session.visitorid);
                    dic.Add("examining", "true");
                    // This default of 1 is what gets sent when jointype is neither 2 nor 3.
                    int type = 1;
                    if (jointype == 2)
                    {
                        dic.Add("sessionid", session.sessionid.ToString());
                        dic.Add("force", "true");
                        type = 1;
                        url = Config.ServerURL + "/NEditor/WCCoop.ashx?action=join";
                    }
                    else if (jointype == 3)
                    {
                        dic.Add("sessionid", session.sessionid.ToString());
                        dic.Add("force", "true");
                        type = 2;
                        url = Config.ServerURL + "/NEditor/WCCoop.ashx?action=join";
                    }
                    dic.Add("jointype", type.ToString());
                    dic.Add("cmd", "5");
                }

                // The second argument is empty because all parameters are in dic. For codes 2 to 4
                // the action=join query is already part of url.
                string strResult = RequestCommon.HttpGetData(url, "", dic);
                JObject json = JsonConvert.DeserializeObject(strResult) as JObject;
                // "message" is read only when "ok" is false, so on success back.message keeps its
                // initial value.
                bool result = CheckData.Check_Bool(json["ok"]);
                if (result)
                {
                    back.status = true;
                }
                else
                {
                    back.message = CheckData.Check_String(json["message"]);
                }
            }
            catch (Exception ex)
            {
                AppLog.WriteError("InviteAuthJoin 异常：" + ex.Message);
            }
            return back;
        }
        /// <summary>
        /// Always calls WCCoop with the invited staff id and the caller's jointype. Here
        /// "action=join" is passed as HttpGetData's second argument, not added to the URL. The
        /// result is handled the same way as in inviteAuthJoin.
        /// </summary>
        public communicate_back inviteAuthJoinShare(SessionItem session, int type, string staffid)
        {
            communicate_back back = new communicate_back();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                string url = Config.ServerURL + "/NEditor/WCCoop.ashx";
                dic.Add("visitorid", session.visitorid);
                dic.Add("sessionid", session.sessionid.ToString());
                dic.Add("force", "true");
                dic.Add("invite_staff", staffid);
                dic.Add("jointype", type.ToString());
                dic.Add("cmd", "5");
                string strResult = RequestCommon.HttpGetData(url, "action=join", dic);
                JObject json = JsonConvert.DeserializeObject(strResult) as JObject;
                bool result = CheckData.Check_Bool(json["ok"]);
                if (result)
                {
                    back.status = true;
                }
                else
                {
                    back.message = CheckData.Check_String(json["message"]);
                }
            }
            catch (Exception ex)
            {
                AppLog.WriteError("InviteAuthJoin 异常：" + ex.Message);
            }
            return back;
        }
        //--------------------自动消息回复------------------

        public void loadAllAutoQuickMsg()
        {
            // This catch covers building the two delegates and starting AsyncCallBack. It covers
            // code inside the delegates only if AsyncCallBack calls them before returning.
            try
            {
                // Runs last in the chain. It posts to WCAutoRevert and caches the reply as
                // re-serialized JSON. Its argument must be JSON that contains data.interval_set,
                // or the parse or the indexer throws.
                Action<string> loadQuickMethod = delegate (string interval_set)
                {
                    #region 自动回复
                    var autorevert = RequestCommon.HttpPostData(Config.ServerURL + "/NEditor/WCAutoRevert.ashx", "");
                    var json = JObject.Parse(autorevert);
                    AutoQuickMsgCache.SetCache(json.ToString());
                    string intervaltemp = JObject.Parse(interval_set)["data"]["interval_set"].ToString();
                    #endregion
                };
                //加载快捷消息
                Action<string> loadAutoMethod = delegate (string quick_set)
                {
                    // Receives the reply to the query_quickset request. It loads the visitor
                    // phrase library into QuickMsgCache and then passes the same reply string on
                    // to loadQuickMethod.
                    var quickrevert = RequestCommon.HttpPostData(Config.ServerURL + "/NEditor/WCEditor_LibPhrase.ashx", "action=getUserAllVisitorLib&type=html");
                    var json = JObject.Parse(quickrevert);
                    QuickMsgCache.SetCache(json.ToString());
                    // When the form is already disposed, the page is not updated and the
                    // auto-reply load is skipped.
                    if (!this.IsDisposed)
                    {
                        this.Invoke_SetData("updateQuickMsgCache", 0);
                        loadQuickMethod(quick_set);
                    }
                };
                //加载快捷消息设置开关
                RequestCommon.AsyncCallBack(Config.ServerURL + "/NEditor/WCSetting_AutoRevert.ashx", "action=query_quickset", QuickMsgCache.TemplateClick.ToString(), loadAutoMethod);
            }
            catch (Exception ex)
            {
                AppLog.WriteError("frm_main.loadAllAutoQuickMsg 异常：" + ex.Message);
            }
        }
        /// <summary>
        /// Trims the name and maps it to a code. An unknown name falls back to 1, the same as
        /// "monitor". A null name throws on Trim. In inviteAuthJoin, code 5 takes the else path and
        /// is sent to the server as jointype 1.
        /// </summary>
        private int GetJoinType(string joinType)
        {
            switch (joinType.Trim())
            {
                case "cooperate":
                    return 4;
                case "monitor":
                    return 1;
                case "invite_normal":
                    return 2;
                case "invite_special":
                    return 3;
                case "invite_share":
                    return 5;
            }
            return 1;
        }
        //获取需要邀请哪些人工客服
        private AuthJoinPageServicorList GetAuthJoinAssignToStaffGroupForList()
        {
            // Sends the assignoragent request for the current visitor, with the sessionstate as
            // "type". On "ok" it starts from GetAuthJoinassignToStaffList and removes each
            // staffname listed under "service". For example, a full list [A, B, C] with B in the
            // session leaves [A, C]. On failure the info comes back with the StaffList its
            // constructor gave.
            AuthJoinPageServicorList info = new AuthJoinPageServicorList();
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("visitorid", this.session.visitorid);
                dic.Add("gettransfermenu", "true");
                dic.Add("type", this.session.sessionstate.ToString());
                dic.Add("cmd", "5");
                var result = RequestCommon.HttpGetData(Config.ServerURL + "/NEditor/WCOperateSession.ashx?action=assignoragent", "", dic);
                JObject json = JsonConvert.DeserializeObject(result) as JObject;
                bool status = CheckData.Check_Bool(json["ok"]);
                if (status)
                {
                    
                    //staff list
                    info.StaffList = GetAuthJoinassignToStaffList();
                    //当前人工会话所有客服
                    JArray data_json = json["service"] as JArray;
                    string name = "";
                    for (int i = 0; i < data_json.Count; i++)
                    {
                        name = CheckData.Check_String(data_json[i]["staffname"]);
                        // Remove takes out one matching entry per service row, so a name that
                        // appears twice in the full list keeps one copy.
                        if (info.StaffList.IndexOf(name) != -1)
                        {
                            info.StaffList.Remove(name);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                AppLog.UI_Track("获取列表错误-GetAuthJoinAssignToStaffGroupForList:" + ex.Message);
            }
            return info;
        }
        //获取需要邀请哪些人工客服
        private AuthJoinPageServicorList GetAuthJoinAssignToStaffGroupForSpecialList()
        {
            // Sends the same request as the staff version, but starts from
            // GetAuthJoinassignTotDepartList and removes the "groupname" entries listed under
            // "skills".
            AuthJoinPageServicorList info = new AuthJoinPageServicorList();
            // Declared outside the try so that the catch can log the raw server reply next to the
            // error.
            string result = "";
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("visitorid", this.session.visitorid);
                dic.Add("gettransfermenu", "true");
                dic.Add("type", this.session.sessionstate.ToString());
                dic.Add("cmd", "5");
                result = RequestCommon.HttpGetData(Config.ServerURL + "/NEditor/WCOperateSession.ashx?action=assignoragent", "", dic);
                JObject json = JsonConvert.DeserializeObject(result) as JObject;
                bool status = CheckData.Check_Bool(json["ok"]);
                if (status)
                {
                    //staff list
                    info.StaffList = GetAuthJoinassignTotDepartList();
                    //当前人工会话客服技能组
                    JArray data_json = json["skills"] as JArray;
                    string name = "";
                    for (int i = 0; i < data_json.Count; i++)
                    {
                        name = CheckData.Check_String(data_json[i]["groupname"]);
                        if (info.StaffList.IndexOf(name) != -1)
                        {
                            info.StaffList.Remove(name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.UI_Track("获取列表错误-GetAuthJoinAssignToStaffGroupForSpecialList:" + ex.Message + ":" + result);
            }
            return info;
        }
        /// <summary>
        /// Runs in two steps. First, on the UI thread, it closes the page's inviteAssisit panel if
        /// that panel is open and the join state is ok. Control.Invoke blocks, so the close
        /// finishes before the state is read a second time.
        /// </summary>
        private void InviteAssisit()
        {
            this.Invoke(new Action(() =>
            {
                // Both checks must pass: the page script has to run, and it has to return true.
                if (Invoke_Eval("inviteAssisit.isOpen()").success && CheckData.Check_Bool(Invoke_Eval("inviteAssisit.isOpen()").result))
                {
                    var s = AuthJoinFarme.GetIsNotAuthJoinState(this.session.visitorid);
                    if (s.ok)
                    {
                        Invoke_Eval("inviteAssisit.close()");
                    }
                }
            }));
            var m = AuthJoinFarme.GetIsNotAuthJoinState(this.session.visitorid);
            if (!m.ok) return;
            if (m.yaoqing_list == null || m.yaoqing_list.Count == 0) return;
            // FindLast picks the newest entry for this visitor that is neither delded nor sened.
            YaoqingMsgInfo info = m.yaoqing_list.FindLast(f => f.visitorid == this.session.visitorid && !f.delded && !f.sened) as YaoqingMsgInfo;
            if (info == null) return;
            // An entry from another session of the same visitor is dropped, so the message goes
            // only to the session that is open now.
            if (info.sessionid != this.session.sessionid) return;

            try
            {
                var data_json = JsonConvert.SerializeObject(info);
                this.Invoke(new Action(() =>
                {
                    // Sends the entry to the page as JSON text. Invoke_SetData1 is called inside
                    // Invoke so it runs on the UI thread.
                    this.Invoke_SetData1("inviteAssisit.insterYaoqingMsg", data_json);
                }));
            }
            catch (Exception ex)
            {
                AppLog.WriteError("DalmeRia.frmMain.cs InviteAssisit 异常:" + ex.Message);
            }
        }
    }
}
