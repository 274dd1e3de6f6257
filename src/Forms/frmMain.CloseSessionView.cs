/*
 * Handlers on the main form that act on a visitor's chat session and keep the HTML view in step by
 * running script strings through ExecHtmFunction. Most handlers first read the visitor's
 * SessionItem from SessionCacheManager under the key "model_visitor_session_{visitorid}", and if
 * it is missing they only remove the page element whose data-vid matches. Several steps run later
 * on a thread-pool thread through Action.BeginInvoke, so the surrounding try/catch covers only the
 * synchronous part of each handler. The remaining handlers write edited fields back to the cache
 * or to a bound record, and start a download.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.WeiXin.Models;


namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 关闭访客会话
        /// </summary>
        /// <param name="visitorid">访客编号，为空时当前操作聊天窗口的访客</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CloseChat(string visitorid)
        {
            try
            {
                // For visitorid "42" the cache key is "model_visitor_session_42", the same key the
                // update calls below use.
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"model_visitor_session_{visitorid}", "");
                if (session == null)
                {
                    // With no cached session there is nothing else to close, so only the visitor's
                    // entry is dropped from the page.
                    ExecHtmFunction("document.querySelector('[data-vid=\"" + visitorid + "\"]').remove();");
                    return;
                }

                // This check runs before the Kind branches, so the cached SessionId is reset to 0
                // for every kind whenever Tag1 is 1.
                if (session.Tag1 == 1)
                {
                    SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>() { ["SessionId"] = 0 }, $"model_visitor_session_{visitorid}");
                }

                // For Kind 3 the related events are removed at once, while the database update and
                // the removal of the element happen afterwards in the background.
                if (session.Kind == 3)
                {
                    ExecHtmFunction("cs.wx.delRelatedEvent('" + session.VisitorId + "');");
                    new Action((() =>
                    {
                        // Only the SessionState value comes from the setting; the visitor id is
                        // passed as a query parameter.
                        string sqltts = $@"update session set SessionState = {Properties.Settings.Default.erro} where VisitorId = @VisitorId;";
                        using (var dbhelper = DbHelper.GetDbHelper())
                        {
                            dbhelper.Execute(sqltts,
                                new
                                {
                                    VisitorId = visitorid
                                });
                        }
                        ExecHtmFunction("document.querySelector('[data-vid=\"" + visitorid + "\"]').remove();");
                    })).BeginInvoke(null, null);
                }
                else if (session.Kind == 4)
                {
                    // For Kind 4 only the view is closed, and no database update is made.
                    CloseSessionView(session);
                }
                else
                {
                    // For any other kind with Tag1 equal to 1, an extra delRelatedEvent call with
                    // just the id is queued. It may run before or after the synchronous call
                    // below, which also passes the kind.
                    if (session.Tag1 == 1)
                    {
                        new Action((() =>
                        {
                            this.ExecHtmFunction("cs.wx.delRelatedEvent('" + visitorid + "');");
                        })).BeginInvoke(null, null);
                    }

                    ExecHtmFunction("cs.wx.delRelatedEvent('" + session.VisitorId + "', " + session.Kind.ToString() + ");");

                    // Compares by text, so a CurrentSelected of 42 matches visitorid "42". Only
                    // the open chat is refreshed in the page.
                    if (string.Compare(visitorid, Convert.ToString(AppGlobal.CurrentSelected)) == 0)
                    {
                        // The session is read again because the update above may have changed
                        // SessionId since the first read.
                        session = SessionCacheManager.GetCacheModel<SessionItem>($"model_visitor_session_{visitorid}", "");
                        ExecHtmFunction("cs.wx.updateSession(" + JsonConvert.SerializeObject(session, Formatting.None) + ");");
                    }
                }
            }
            catch (Exception ex)
            {
                // The handler name is prefixed so that the reported error shows which UI action
                // failed.
                Program.ShowError("CloseChat：" + ex.ToString());
            }
        }

        /// <summary>
        /// 拒绝访客请求
        /// </summary>
        /// <param name="visitorid">访客编号，为空时当前操作聊天窗口的访客</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefuseChat(string visitorid)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"model_visitor_session_{visitorid}", "");
                if (session == null)
                {
                    ExecHtmFunction("document.querySelector('[data-vid=\"" + visitorid + "\"]').remove();");
                    return;
                }
                // Only Kind 2 sessions are refused; for a cached session of any other kind this
                // method changes nothing.
                if (session.Kind == 2)
                {
                    new Action((() =>
                    {
                        string sqltts = $@"update session set SessionState = {Properties.Settings.Default.erro} where VisitorId = @VisitorId;";
                        using (var dbhelper = DbHelper.GetDbHelper())
                        {
                            dbhelper.Execute(sqltts,
                                new
                                {
                                    VisitorId = visitorid
                                });
                        }
                        ExecHtmFunction("document.querySelector('[data-vid=\"" + visitorid + "\"]').remove();");
                    })).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Program.ShowError("RefuseChat：" + ex.ToString());
            }
        }

        /// <summary>
        /// 邀请坐席加入会话
        /// </summary>
        /// <param name="visitorid">访客编号，为空时当前操作聊天窗口的访客</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InviteChat(string visitorid)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"model_visitor_session_{visitorid}", "");
                if (session == null)
                {
                    ExecHtmFunction("document.querySelector('[data-vid=\"" + visitorid + "\"]').remove();");
                    return;
                }
                // When a session exists, the only effect is to remove the visitor's element in the
                // background, the same as in DirectChat.
                new Action((() =>
                {
                    ExecHtmFunction("document.querySelector('[data-vid=\"" + visitorid + "\"]').remove();");
                })).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Program.ShowError("InviteChat：" + ex.ToString());
            }
        }

        /// <summary>
        /// 直接对话
        /// </summary>
        /// <param name="visitorid">访客编号，为空时当前操作聊天窗口的访客</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DirectChat(string visitorid)
        {
            try
            {
                var session = SessionCacheManager.GetCacheModel<SessionItem>($"model_visitor_session_{visitorid}", "");
                if (session == null)
                {
                    ExecHtmFunction("document.querySelector('[data-vid=\"" + visitorid + "\"]').remove();");
                    return;
                }
                // Same as InviteChat: the element is removed in the background and the session is
                // left unchanged.
                new Action((() =>
                {
                    ExecHtmFunction("document.querySelector('[data-vid=\"" + visitorid + "\"]').remove();");
                })).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Program.ShowError("DirectChat：" + ex.ToString());
            }
        }

        /// <summary>
        /// 关闭会话视图
        /// </summary>
        /// <param name="session">会话</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseSessionView(SessionItem session)
        {
            // The element is found by session.VisitorId rather than by the caller's id, and it is
            // removed after this method returns.
            new Action((() =>
            {
                ExecHtmFunction("document.querySelector('[data-vid=\"" + session.VisitorId + "\"]').remove();");
            })).BeginInvoke(null, null);
        }


        /// <summary>
        /// 保存自定义信息
        /// </summary>
        /// <param name="data">自定义数据</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveCustomInfo(JObject data)
        {
            try
            {
                // Null data is ignored without any error being reported.
                if (data == null) return;

                string visitorid = (string)data["visitorid"];
                string column = (string)data["column"];
                // If the "value" key is missing, the cast gives null and Trim throws, and the
                // catch below reports it.
                string value = ((string)data["value"]).Trim();
                string tagact = string.Empty;//2020-08-08：tag标签字段
                long tagid = 0;
                // If there is no "tagact" key, TagId 0 and an empty TagName are still written
                // below, replacing any earlier tag in the cache.
                if (data["tagact"] != null)
                {
                    tagact = (string)data["tagact"];
                    tagid = Convert.ToInt64(data["tagid"]);
                }

                new Action((() =>
                {
                    // Indexer initializers apply in order, so a column of "TagId" or "TagName" is
                    // overwritten by the tag values that follow. For example, column "TagName"
                    // with value "x" ends up holding tagact.
                    SessionCacheManager.UpdateCacheModel<SessionItem>(new Dictionary<string, object>()
                    {
                        [column] = value,
                        ["TagId"] = tagid,
                        ["TagName"] = tagact
                    }, $"model_visitor_session_{visitorid}");
                })).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Program.ShowError("SaveCustomInfo：" + ex.ToString());
            }
        }


        /// <summary>
        /// 保存微信自定义信息
        /// </summary>
        /// <param name="data">自定义数据</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveWeChatCustomInfo(JObject data)
        {
            try
            {
                if (data == null) return;

                // The "visitorid" field carries "orderid|bindname". For example, "123|abc" gives
                // visitorid "123" and bindname "abc". Text without '|' makes vs[1] throw, which
                // the catch reports.
                string orderid = data["visitorid"].ToString();
                var vs = orderid.Split('|');
                string visitorid = vs[0];
                string bindname = vs[1];
                // The first part is used as an order id to find the chat context; if none is
                // found, the method returns quietly.
                var context = (ChatContext)ChattList.GetChatContextForOrderId(visitorid);
                if (context == null) return;

                // A bind record that is missing or is not a WXUser makes the method stop without
                // changes.
                var wx = context.GetBindRecord(bindname) as WXUser;
                if (wx == null) return;

                string column = (string)data["column"];
                string value = ((string)data["value"]).Trim();
                string tagact = string.Empty;//2020-08-08：tag标签字段
                long tagid = 0;
                // tagid is read the same way as in SaveCustomInfo, but the switch below uses only
                // tagact and value.
                if (data["tagact"] != null)
                {
                    tagact = (string)data["tagact"];
                    tagid = Convert.ToInt64(data["tagid"]);
                }

                new Action((() =>
                {
                    // The field to change is chosen by tagact. An empty tagact, or any name not
                    // listed, matches no case and leaves the record unchanged. The cases are
                    // case-sensitive.
                    switch (tagact)
                    {
                        case "NickName":
                            wx.NickName = value;
                            break;
                        case "Alias":
                            wx.Alias = value;//2020-06-29：增加更新微信号逻辑
                            break;
                        case "RebateAmount":
                            wx.RebateAmount = value;
                            break;
                        case "SaleAmount":
                            // A value that is not a number throws here on the background thread,
                            // outside the surrounding catch. PriceType and FixType convert the
                            // same way.
                            wx.SaleAmount = Convert.ToDecimal(value);
                            break;
                        case "Remarks":
                            wx.Remarks = value;
                            break;
                        case "Telephone":
                            wx.Telephone = value;
                            break;
                        case "PriceType":
                            wx.PriceType = Convert.ToInt32(value);
                            break;
                        case "FixType":
                            wx.FixType = Convert.ToInt32(value);//2020-09-04：新增楼盘
                            break;
                        case "CollateralAmount":
                            wx.CollateralAmount = value;//2020-09-20：新增担保金额
                            break;
                        case "Trusteeship":
                            // Trusteeship becomes true only for the exact text "1", so any other
                            // value, including "true", sets it to false.
                            wx.Trusteeship = value == "1";
                            break;
                        case "sqAmounts":
                            wx.SqAmounts = value;
                            break;
                        case "sqUnitPrice":
                            wx.SqUnitPrice = value;
                            break;
                        case "usecategory":
                            wx.usecategory = value;
                            break;
                        case "contractnumber":
                            wx.contractnumber = value;
                            break;
                        case "communitycode":
                            wx.communitycode = value;
                            break;
                        case "payment":
                            wx.payment = value;
                            break;
                        // This lowercase spelling also sets Alias, so both "Alias" and "alais"
                        // update the same property.
                        case "alais":
                            wx.Alias = value;
                            break;
                        case "yearttb":
                            wx.yearttb = value;
                            break;
                    }
                })).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Program.ShowError("SaveWeChatCustomInfo：" + ex.ToString());
            }
        }

        #region
        /// <summary>
        /// 视频下载。
        /// </summary>
        /// <param name="url"></param>
        /// <param name="name"></param>
        /// <param name="accessway">1：单个文件 2：多个*.ts文件。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Download(string url, string name, int accessway)
        {
            try
            {
                if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    // For example, url "abc" becomes ApiBaseUrl + "/exp/abc.mp4?name=…", followed
                    // by the account, session and operator ids taken from Config.
                    url = App.Current.ApiBaseUrl + "/exp/" + url + $".mp4?name={name.WeiXinEmojiEncode()}&accountid=" + Config.AccountID + "&sessionid=" + Config.SID + "&userid=" + Config.OperatorID;
                }
                // The built or given URL is passed on unchanged, and accessway plays no part in
                // it.
                App.ShowDownload(url);

            }
            catch (Exception ex)
            {
                Program.ShowError("Download：" + ex.ToString());
            }
        }
        #endregion
    }
}
