using Microsoft.Win32;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Management;
using System.Web;
using System.Web.Security;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// 主界面窗体
    /// </summary>
    public partial class frmMain : Formium
    {
        public void UpdateTransferCount()
        {
            int count = SessionCacheManager.GetCacheCount<TransferItem>(null);
            runJs("$show(document.getElementById('divtamsgcount'));$html(document.getElementById('numtamsg'),'" + count + "');");
        }

        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private void refreshSession(MessageItem msg)
        {
            try
            {
                JObject d = JsonConvert.DeserializeObject<JObject>(JsonConvert.SerializeObject(msg));
                if (d == null)
                {
                    return;
                }

                //修改会话缓存
                Dictionary<string, object> updateitem = CheckData.JObjectToDic<SessionItem>(d);
                if (updateitem == null || updateitem.Count == 0)
                {
                    return;
                }

                bool ret = SessionCacheManager.UpdateCacheModel<SessionItem>(updateitem, "ModelID='" + escapeSql(msg.SessionID) + "'");
                if (ret)
                {
                    SessionItem model = SessionCacheManager.GetCacheModel<SessionItem>("ModelID='" + escapeSql(msg.SessionID) + "'", "");
                    if (model != null)
                    {
                        if (updateitem.ContainsKey("NickName") && !string.IsNullOrEmpty(updateitem["NickName"].ToString()))
                        {
                            Dictionary<string, object> customupdate = new Dictionary<string, object>();
                            customupdate["CustomName"] = updateitem["NickName"].ToString();
                            CRMCacheManager.UpdateCacheModel<CustomItem>(customupdate, "SessionId='" + escapeSql(model.ModelID) + "'");

                            if (!string.IsNullOrEmpty(AppGlobal.CurrentSelected) && string.Compare(AppGlobal.CurrentSelected, model.ModelID) == 0)
                            {
                                CustomItem ci = SessionCacheManager.GetCustom(model);
                                this.Invoke(new Action(delegate
                                {
                                    showCustomInfo(ci);
                                }));
                            }
                        }

                        this.Invoke(new Action(delegate
                        {
                            runJs("dispatcher(\"msgpush\",{data:{Item:" + JsonConvert.SerializeObject(model) + "}});");
                        }));
                    }
                }
            }
            catch (Exception ee)
            {
                LOG.WriteLog("解析消息类型57异常：" + ee.ToString());
            }
        }

        private bool checkTransfer(MessageItem msg)
        {
            bool retbool = false;
            CustomItem custom = null;

            try
            {
                JObject json = JsonConvert.DeserializeObject<JObject>(JsonConvert.SerializeObject(msg));

                if (json == null)
                {
                    return retbool;
                }

                custom = JsonConvert.DeserializeObject<CustomItem>(json["Custom"].ToString());
                if (custom == null)
                {
                    return retbool;
                }

                CRMCacheManager.AddCacheModel<CustomItem>(custom);

                //转的是我的
                if (!string.IsNullOrEmpty(msg.TransferOperatorId) && string.Compare(msg.TransferOperatorId, WCClient.Code.Config.OperatorID.ToString()) == 0)
                {
                    showTransferCustom(custom);
                }
            }
            catch (Exception ee)
            {
                LOG.WriteLog("检查转客服消息异常：" + ee.ToString());
            }

            return retbool;
        }

        private void updateChild(string sessions) //打开页面
        {
            try
            {
                string[] sess = null;

                if (string.IsNullOrEmpty(sessions))
                {
                    return;
                }

                sess = sessions.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (sess.Length == 0)
                {
                    return;//不刷新右侧
                }

                List<SessionItem> allsessions = new List<SessionItem>();
                Dictionary<string, object> update = new Dictionary<string, object>();
                SessionItem chatsession = null;
                SessionItem tmpsession = null;

                for (int i = 0; i < sess.Length; i++)
                {
                    string cmid = sess[i];
                    long cmidvalue;
                    if (!long.TryParse(cmid, out cmidvalue))
                    {
                        continue;
                    }
                    tmpsession = SessionCacheManager.GetCacheModel<SessionItem>("CMID=" + cmidvalue, "");
                    if (tmpsession == null || tmpsession.IsRead == 0)
                    {
                        continue;
                    }

                    if (AppGlobal.CurrentUser.ReadMode == 1 && tmpsession.SessionType == 1)
                    {
                        continue;
                    }

                    tmpsession.IsRead = 0;
                    update["IsRead"] = tmpsession.IsRead;
                    SessionCacheManager.UpdateCacheModel<SessionItem>(update, "ModelID='" + escapeSql(tmpsession.ModelID) + "'");
                    allsessions.Add(tmpsession);

                    if (string.Compare(tmpsession.ModelID, Convert.ToString(AppGlobal.CurrentSelected)) == 0)
                    {
                        chatsession = tmpsession;
                    }
                }

                this.Invoke(new Action(delegate
                {
                    if (chatsession != null)
                    {
                        showChat = chatsession;
                        //更换会话

                        consoleWindow.root.tabpage.chrTabControl1.SelectedTab.Text = chatsession.CustomName;
                        if (chatsession.CustomName == "")
                        {
                            consoleWindow.root.tabpage.chrTabControl1.SelectedTab.Text = "更多";
                        }
                        if (consoleWindow.getTabShowPayBtn())
                        {
                            //显示发起支付按钮
                            Show(consoleWindow.root.tabpage.panel3);
                        }
                        else
                        {
                            Hide(consoleWindow.root.tabpage.panel3);
                        }
                    }

                    for (int n = 0; n < allsessions.Count; n++)
                    {
                        SessionCacheManager.UpdateSessionLastMessageTime(allsessions[n]);
                        runJs("dispatcher(\"msgpush\",{data:{Item:" + JsonConvert.SerializeObject(allsessions[n]) + "}});");
                    }
                }));
            }
            catch (Exception ee)
            {
                LOG.WriteLog("打开会话异常：" + ee.ToString());
            }
        }

        private void delSession(MessageItem msg)
        {
            try
            ///收到会话删除信息
            {
                if (msg != null)
                {
                    MessageCacheManager.RemoveCacheModel<MessageItem>("ClientOrderNumber='" + escapeSql(msg.ClientOrderNumber) + "'");
                }
            }
            catch (Exception ee)
            {
                LOG.WriteLog("删除会话异常：" + ee.ToString());
            }
        }

        private void refreshOnline(MessageItem msg)
        {
            try
            ///更新在线状态信息
            {
                this.Invoke(new Action(delegate
                {
                    runJs("updateclientstate({\"clientid\":\"" + msg.CMID + "\",\"lastActiveTime\":\"" + msg.LastOnlineTime + "\"})");
                }));
            }
            catch (Exception ee)
            {
                LOG.WriteLog("更新在线状态异常：" + ee.ToString());
            }
        }

        private void refreshStatus()
        {
            try
            ///更新营监状态
            {
                var result = SynchCommonData.CheckLMState();
                if (!result.Item1)
                {
                    return;
                }

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.Invoke(new Action(delegate
                    {
                        bool state = result.Item1;

                        consoleWindow.root.txt_msgcenter.ForeColor = state ? Color.FromArgb(212, 65, 65) : Color.White;
                        consoleWindow.root.txt_msgcenter.HoverColor = state ? Color.FromArgb(212, 65, 65) : Color.FromArgb(230, 230, 230);
                        consoleWindow.root.txt_msgcenter.BackColor = Color.Transparent;
                        consoleWindow.root.txt_msgcenter.IconImage = state ? WCClient.Resources.Resource1.focus : WCClient.Resources.Resource1.focus_nor;

                        consoleWindow.root.txt_triaded.ForeColor = state ? Color.FromArgb(212, 65, 65) : Color.White;
                        consoleWindow.root.txt_triaded.HoverColor = state ? Color.FromArgb(212, 65, 65) : Color.FromArgb(230, 230, 230);
                        consoleWindow.root.txt_triaded.BackColor = Color.Transparent;
                        consoleWindow.root.txt_triaded.IconImage = state ? WCClient.Resources.Resource1.focus : WCClient.Resources.Resource1.focus_nor;

                        consoleWindow.root.btn_status.ForeColor = !state ? WindowConfig.colormenu1 : WindowConfig.coloruiGreen;
                        consoleWindow.root.btn_status.HoverColor = consoleWindow.root.btn_status.ForeColor;
                        consoleWindow.root.btn_status.BackColor = Color.Transparent;
                        consoleWindow.root.btn_status.Image = !state ? WCClient.Resources.Resource1.status_on : WCClient.Resources.Resource1.status_off;
                        consoleWindow.root.btn_status.Text = !state ? "指标锁定" : "指标解锁";

                        //消息中心切换显示采购添加按钮
                        consoleWindow.root.btn_batchadd.Visible = state;
                    }));
                }
            }
            catch (Exception ee)
            {
                LOG.WriteLog("更新营监状态异常：" + ee.ToString());
            }
        }

        private void refreshTransfer(MessageItem msg)
        {
            try
            ///刷新转接信息
            {
                if (msg == null)
                {
                    return;
                }

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.Invoke(new Action(delegate
                    {
                        Program.mainform.UpdateTransferCount();
                    }));
                }
            }
            catch (Exception ee)
            {
                LOG.WriteLog("刷新转接异常：" + ee.ToString());
            }
        }

        private void transferToOperator(MessageItem msg)
        {
            try
            ///转接会话给客服
            {
                if (msg == null)
                {
                    return;
                }

                if (Convert.ToInt64(msg.TransferOperatorId) != WCClient.Code.Config.OperatorID)
                {
                    return;
                }

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.Invoke(new Action(delegate
                    {
                        acceptTransfer(msg);
                    }));
                }
            }
            catch (Exception ee)
            {
                LOG.WriteLog("转接会话异常：" + ee.ToString());
            }
        }

        private void dealSessionAppend(MessageItem msg)
        {
            try
            ///更新会话信息
            {
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>("CMID=" + msg.CMID.ToString(), "");
                if (session == null)
                {
                    return;
                }

                SessionCacheManager.overwrite(session, JsonConvert.SerializeObject(msg));

                Dictionary<string, object> update = new Dictionary<string, object>();
                update["LastMessage"] = JsonConvert.SerializeObject(msg);
                SessionCacheManager.UpdateCacheModel<SessionItem>(update, "ModelID='" + escapeSql(session.ModelID) + "'");

                this.Invoke(new Action(delegate
                {
                    runJs("dispatcher(\"msgpush\",{data:{Item:" + JsonConvert.SerializeObject(session) + "}});");
                }));
            }
            catch (Exception ee)
            {
                LOG.WriteLog("处理追加会话异常：" + ee.ToString());
            }
        }

    }
}
