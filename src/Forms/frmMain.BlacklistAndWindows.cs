/*
 * Manages the visitor blacklist and opens the main form's child windows. Add, remove and edit each
 * look up the visitor's cached SessionItem first and stop if it is missing; they post to the
 * blacklist web API and, in the response callback, update that same session's Blacklist property
 * with what the server returned. The Show methods open other forms through FormHelper, and
 * ShowWorkOrder reuses an open work order window when there is one. The rest initialises the
 * dialogue and right-hand tab controls inside InvokeOn, and handles clicks on the session and
 * queue status-bar buttons.
 */
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Controls;
using WCClient.Properties;
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 增加访客至黑名单
        /// </summary>
        /// <param name="visitorid"></param>
        public void AddVisitorBlack(string visitorid)
        {
            try
            {
                // The cache key is built by formatting SessionHelper.CKEY_INFO with the visitor
                // id; the same lookup is used by the remove and edit methods.
                var session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format(SessionHelper.CKEY_INFO, visitorid));
                bool unlink = (session == null);
                // Without a cached session, no request is sent, because the callback has nowhere
                // to store the result.
                if (unlink)
                    return;

                InvokeOn(() =>
                {
                    WebApi.PostAsync(WebRoutingManager.API_BLACKLIST_ADD, new
                    {
                        agent = WCClient.Code.Config.UserSetting.UserID,
                        visitorid = visitorid,
                        body = new
                        {
                            type = "visitor"
                        }
                    }, res =>
                    {
                        // The session captured above is updated only when both the HTTP code is OK
                        // and result.success is true; the new Blacklist holds the server's entry
                        // id and expiration_at.
                        res.GetDynamic(dynRes =>
                        {
                            if (res.code == WebApiResponseCodes.OK && dynRes.result.success == true)
                            {
                                session.Blacklist = new
                                {
                                    id = dynRes.result.it.id,
                                    expiration_at = dynRes.result.it.expiration_at
                                };
                            }
                            else
                            {
                                // Any other outcome is thrown with the whole response serialised,
                                // so the message carries the raw server reply.
                                throw new Exception(JSON.Stringify(res));
                            }
                        });
                    });
                });
            }
            catch (Exception ex)
            {
                LogHelper.Error($"添加黑名单异常-{ex.ToString()}");
            }
        }

        /// <summary>
        /// 取消访客倒计时
        /// </summary>
        /// <param name="visitorid"></param>
        public void CancelCountDown(string visitorid)
        {
            try
            {
                // When TurnoffWaiting equals 1 the countdown is left running and nothing is done.
                bool auto_offline_timeout = WCClient.Code.Config.UserSetting.TurnoffWaiting == 1;
                if (auto_offline_timeout)
                    return;

                // Control.Invoke needs a live window handle, so the call is skipped before the
                // handle exists or after disposal.
                bool unlink = !IsHandleCreated || IsDisposed;
                if (unlink)
                    return;

                Invoke(new Action(() =>
                {
                    dialogue.CancelCountDown(visitorid);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Error($"取消访客倒计时异常-{ex.ToString()}");
            }
        }

        /// <summary>
        /// 将会话ID从黑名单中移除
        /// </summary>
        /// <param name="visitorid"></param>
        public void RemoveVisitorBlack(string visitorid)
        {
            try
            {
                // As with adding, a visitor with no cached session is ignored.
                var session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format(SessionHelper.CKEY_INFO, visitorid));
                bool unlink = (session == null);
                if (unlink)
                    return;

                InvokeOn(() =>
                {
                    WebApi.PostAsync(WebRoutingManager.API_BLACKLIST_REMOVE, new
                    {
                        agent = WCClient.Code.Config.UserSetting.UserID,
                        visitorid = visitorid,
                    }, res =>
                    {
                        // Only the HTTP code is checked here; unlike add and edit, the response
                        // body is not read before Blacklist is cleared to null.
                        if (res.code == WebApiResponseCodes.OK)
                        {
                            session.Blacklist = null;
                        }
                        else
                        {
                            throw new Exception(JSON.Stringify(res));
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                LogHelper.Error($"移除黑名单异常-{ex.ToString()}");
            }
        }
        /// <summary>
        /// 编辑访客黑名单
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="expirekind"></param>
        public void EditVisitorBlack(string visitorid, int expirekind = 1)//1一年2一月3八小时4一小时5一分钟
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format(SessionHelper.CKEY_INFO, visitorid));
                bool unlink = (session == null);
                if (unlink)
                    return;

                InvokeOn(() =>
                {
                    // The expiry is counted from the local time when the delegate runs. For
                    // example, kind 3 at 10:00 gives 18:00 the same day, and kind 2 on the 15th
                    // gives the 15th of the next month.
                    DateTime expiration = DateTime.Now;
                    // An expirekind outside 1 to 5 matches no case, so the expiry stays at the
                    // current time.
                    switch (expirekind)
                    {
                        case 1: expiration = expiration.AddYears(1); break;
                        case 2: expiration = expiration.AddMonths(1); break;
                        case 3: expiration = expiration.AddHours(8); break;
                        case 4: expiration = expiration.AddHours(1); break;
                        case 5: expiration = expiration.AddMinutes(1); break;
                    }

                    // The entry is fetched first, and the edit request is sent only if the visitor
                    // already has an entry on the server. Otherwise nothing further happens and no
                    // error is thrown.
                    WebApi.Post(WebRoutingManager.API_BLACKLIST_INFO, new
                    {
                        agent = WCClient.Code.Config.UserSetting.UserID,
                        visitorid = visitorid
                    }, res =>
                    {
                        res.GetDynamic(dynRes =>
                        {
                            // This response is read at its top level (success, it), whereas the
                            // edit response below is read under result.
                            if (res.code == WebApiResponseCodes.OK && dynRes.success == true && dynRes.it != null)
                            {
                                WebApi.Post(WebRoutingManager.API_BLACKLIST_EDIT, new
                                {
                                    agent = WCClient.Code.Config.UserSetting.UserID,
                                    visitorid = visitorid,
                                    body = new
                                    {
                                        expiration_at = expiration
                                    }
                                }, response =>
                                {
                                    response.GetDynamic(r =>
                                    {
                                        // On success the session receives the edited entry as the
                                        // server returns it, so the stored expiry is the server's
                                        // value rather than the locally computed one.
                                        if (response.code == WebApiResponseCodes.OK && r.result.success == true)
                                        {
                                            session.Blacklist = new
                                            {
                                                id = r.result.it.id,
                                                expiration_at = r.result.it.expiration_at
                                            };
                                        }
                                        else
                                        {
                                            throw new Exception(JSON.Stringify(response));
                                        }
                                    });
                                });
                            }
                        });
                    });
                });
            }
            catch (Exception ex)
            {
                LogHelper.Error($"编辑黑名单异常-{ex.ToString()}");
            }
        }

        public void ShowSetting()
        {
            FormHelper.OpenForm<frmSetting>();
        }

        public void ShowLeaveMessage()
        {
            FormHelper.OpenForm<frmLeaveMessage>();
        }

        public void ShowHelp()
        {
            FormHelper.OpenForm<frmHelp>();
        }

        public void ShowPersonalSetting()
        {
            // Unlike most Show methods, this one and ShowAbout pass the main form to FormHelper as
            // the owner.
            FormHelper.OpenOwnedForm<frmPersonalSetting>(this);
        }

        public void ShowAbout()
        {
            FormHelper.OpenOwnedForm<frmAbout>(this);
        }

        public void ShowCRM()
        {
            FormHelper.OpenForm<frmSCRM>();
        }

        public void ShowReport()
        {
            FormHelper.OpenForm<frmReport>();
        }

        public void ShowHistory()
        {
            FormHelper.OpenForm<frmHistory>();
        }

        /// <summary>
        /// An id of 0 is the default and is assigned to Selected like any other id.
        /// </summary>
        public void ShowWorkOrder(long id = 0)
        {
            try
            {
                frmWorkOrder wo = null;
                // Open forms are matched by their Name being exactly "frmWorkOrder". The first
                // match is restored from minimised, brought forward and given the id, and the
                // method returns without creating a second window.
                for (int i = 0; i < Application.OpenForms.Count; i++)
                {
                    if (string.Compare(Application.OpenForms[i].Name, nameof(frmWorkOrder)) != 0)
                        continue;

                    wo = Application.OpenForms[i] as frmWorkOrder;
                    wo.WindowState = FormWindowState.Normal;
                    wo.Activate();
                    wo.BringToFront();
                    wo.Selected = id;
                    return;
                }

                // A new window is created only when the loop finds no match.
                wo = new frmWorkOrder();
                wo.Selected = id;
                wo.Show();
            }
            catch (Exception ex)
            {
                LogHelper.Error($"查看工单异常-{ex.ToString()}");
            }
        }

        public void ShowInteractive()
        {
            FormHelper.OpenForm<frmInteractive>();
        }

        public void ShowCloudTask()
        {
            FormHelper.OpenForm<frmCloudTask>();
        }

        public void ShowGuide()
        {
            // No existing instance is looked for here, so each call opens another guide window.
            new frmGuidePage().Show();
        }

        public void ShowRecentChat()//近期咨询
        {
            FormHelper.OpenForm<frmRecentChat>();
        }

        public void ShowContacts() // 通讯录
        {
            FormHelper.OpenForm<frmContacts>();
        }

        public void ShowNews()//浏览快照
        {
            FormHelper.OpenForm<frmNews>();
        }

        public void ShowMarketTasks()//营销任务
        {
            FormHelper.OpenForm<frmMarketing>();
        }

        public void InitDialogue()
        {
            InvokeOn(() =>
            {
                dialogue.InitAsync(this);
            });
        }

        public void InitRightTabContent()
        {
            InvokeOn(() =>
            {
                // Initialize receives this form before InitUIAsync is started on the tab.
                tabRightContent.Initialize(this);
                tabRightContent.InitUIAsync();
            });
        }

        public void UpdateWorkOrders(string visitorid)
        {
            try
            {
                // Updates are ignored for an empty id or for any visitor other than the one
                // currently selected, so only the visible panel is refreshed.
                if (String.IsNullOrEmpty(visitorid)
                || string.Compare(visitorid, AppGlobal.CurrentSelected) != 0)
                    return;

                InvokeOn(() =>
                {
                    splitRightBox.UpdateWorkOrders();
                });
            }
            catch (Exception ex)
            {
                LogHelper.Error($"更新工单统计异常-{ex.ToString()}");
            }
        }

        /// <summary>
        /// 点击访客名称事件
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void panUserInfo_VisitorClicked(object a, EventArgs b)
        {
            try
            {
                ScriptUserInfo();
                ScriptSessionUserInfo();
            }
            catch (Exception ex)
            {
                LogHelper.Error($"访客点击异常-{ex.ToString()}");
            }
        }

        /// <summary>
        /// 点击会话
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void sllSession_Click(object a, EventArgs b)
        {
            try
            {
                // The button's Tag holds a state number, and the icon is toggled only while the
                // dialogue panel is hidden.
                bool hidden = !IsDialoguePanelVisibled();
                if (hidden)
                {
                    // Convert.ToInt32 returns 0 for a null Tag, and zero or negative states leave
                    // the button unchanged.
                    int state = Convert.ToInt32(sllSession.Tag);
                    if (state > 0)
                    {
                        // State 1 switches to the plain chat icon and state 2. Any other positive
                        // value switches back to the new-message icon and state 1, so repeated
                        // clicks alternate between the two.
                        if (state == 1)
                        {
                            sllSession.Icon = Resources.sess_chat;
                            sllSession.Tag = 2;
                        }
                        else
                        {
                            sllSession.Tag = 1;
                            sllSession.Icon = Resources.sess_chat_new;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error($"会话按钮点击异常-{ex.ToString()}");
            }
        }

        /// <summary>
        /// 显示自动接起的
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void ssbnAutoAcceptSession_Click(object a, EventArgs b)
        {
            // Passes false to the same toggle that the queue button calls with true, and unlike
            // that handler it has no visibility check or try/catch.
            tglistAcceptingVisitor2(false);
        }

        /// <summary>
        /// 显示排队的
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void ssbnWaitingSession_Click(object a, EventArgs b)
        {
            try
            {
                // The toggle runs only while the main form is visible; clicks on a hidden form do
                // nothing.
                bool show = Visible;
                if (show)
                {
                    tglistAcceptingVisitor2(true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error($"隐藏自动接起过期异常-{ex.ToString()}");
            }
        }
    }
}
