/*
 * Feeds the main form's embedded Chromium page with the data it needs: operator filter maps for
 * the chat list, the current chat user, a settings object and the contents of a data file. Page
 * scripts are built by concatenating a script prefix, serialized or encoded text and a closing
 * suffix, then run in a named frame. Background work is queued with delegate BeginInvoke, and
 * window-state saves are routed back to the UI thread with Invoke. Most entry points catch and log
 * exceptions instead of letting them escape, and ShutdownClient tears services down in a fixed
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.WeiXin.Modules;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.DB;
using WCClient.Code;
using WCClient.Code.Services.HTTP;
using WCClient.Code.Services.HTTP.Services;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using System.Web;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        private static readonly JsonSerializerSettings ScriptJsonSettings = new JsonSerializerSettings
        {
            StringEscapeHandling = StringEscapeHandling.EscapeHtml
        };

        #region 聊天窗口itemClicked后回调JS函数
        /// <summary>
        /// 设置为同步会话列表时，后台加载在线会话
        /// </summary>
        /// <param name="chatUserName"></param>
        private void SyncChatListIfEnabled(string chatUserName)
        {
            // Only the value 1 turns syncing on; any other value leaves the list alone.
            if (Config.UserSetting.WeChatSyncChatlist == 1)
            {
                // Runs on a thread-pool thread with no callback and no EndInvoke, so the caller
                // does not wait and never sees an exception that LoadOnlineSessions throws.
                new Action(LoadOnlineSessions).BeginInvoke(null, null);
            }
        }

        #endregion

        #region 聊天窗口切换

        /// <summary>
        /// 切换聊天页面时把会话用户信息传给页面
        /// </summary>
        /// <param name="chatUserName"></param>
        private void SendUserInfo(string chatUserName, WXUser wcuser, int operatorId = 0)
        {
            try
            {
                if (wcuser == null)
                {
                    return;
                }
                // The chat context is only checked for null: no user info goes to the page for a
                // user who has no chat context.
                ChatContext mcc = (ChatContext)MessageManager.Instance.GetChatContext(chatUserName);
                if (mcc == null)
                {
                    return;
                }

                // The default operatorId of 0 picks the first prefix, closed with the literal
                // "');". Any other id uses a second prefix and a looked-up suffix.
                if (operatorId == 0)
                {
                    Chromium.Browser.GetFrame(LookupString(17038)).ExecuteJavascript(string.Concat(LookupString(19954), JsonConvert.SerializeObject(wcuser, Formatting.None, ScriptJsonSettings), "');"));
                }
                else
                {
                    Chromium.Browser.GetFrame(LookupString(17038)).ExecuteJavascript(string.Concat(LookupString(19998), JsonConvert.SerializeObject(wcuser, Formatting.None, ScriptJsonSettings), LookupString(7868)));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("setChatUnreadCount error:" + ex.ToString());
            }
        }

        #endregion

        private void RunGuardedAction()
        {
            try
            {
                // Invoke runs SaveWindowState on the UI thread and blocks until it finishes, so
                // this can be called from a worker thread, and an exception raised there comes
                // back to this catch.
                Invoke(new Action(SaveWindowState));
            }
            catch (Exception ex)
            {
                LogHelper.Error(LookupString(20116) + ex.ToString());
            }
        }

        private void RunGuardedSecondaryAction(string value)
        {
            try
            {
                Invoke(new Action(SaveWindowLayout));
            }
            catch (Exception ex)
            {
                LogHelper.Error(LookupString(20178) + ex.ToString());
            }
        }

        private void QueueBackgroundTask()
        {
            // Fire-and-forget: nothing waits for SendDictionaryData or observes its errors.
            new Action(SendDictionaryData).BeginInvoke(null, null);
        }

        private void QueueBackgroundJob()
        {
            new Action(SendReplyData).BeginInvoke(null, null);
        }

        #region 更新聊天列表需要的JS函数
        /// <summary>
        /// 后台加载会话列表
        /// </summary>
        private void StartChatListLoad()
        {
            // The map is built on the calling thread and captured by the closure. When it is null,
            // SerializeObject sends the text "null".
            Dictionary<long, string> dics = BuildOperatorMap();

            new Action(() =>
            {
                // The controller is checked when the worker runs, so no event is emitted while it
                // is null.
                if (controller != null)
                {
                    controller.emitEvent(EventType.ChatListQuyerUpdate, JsonConvert.SerializeObject(dics), 0);
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 生成会话列表的客服选项
        /// </summary>
        private Dictionary<long, string> BuildOperatorMap()
        {
            Dictionary<long, string> dics = null;
            // ChatListStyle 0 gives a friends-only map that may be null. Any other style always
            // returns a map with the fixed entries.
            if (WCClient.Properties.Settings.Default.ChatListStyle == 0)
            {
                // With no FriendlyObjects or without permission k29, style 0 returns null.
                if (!string.IsNullOrEmpty(Config.UserSetting.FriendlyObjects) && PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k29))
                {
                    // Example: "12|12|0" yields "12", "12", "0". The first 12 is added, the second
                    // is skipped by ContainsKey and 0 is skipped by the <= 0 test.
                    string[] arrs = Config.UserSetting.FriendlyObjects.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrs.Length > 0)
                    {
                        dics = new Dictionary<long, string>();
                        int tmpopid = 0;
                        var operatorModel = (OperatorItem)null;
                        //管理员
                        dics.Add(Config.OperatorID, ProfileHost.SystemInfo.GetManagerTitle());
                        foreach (string str in arrs)
                        {
                            tmpopid = CheckData.Check_Int(str);
                            if (tmpopid <= 0 || dics.ContainsKey(tmpopid))
                            {
                                continue;
                            }
                            // Ids are compared as text with RobotID. The robot gets RobotName and
                            // skips the operator cache.
                            if (string.Compare(tmpopid.ToString(), Config.RobotID) == 0)
                            {
                                dics.Add(tmpopid, Config.RobotName);
                            }
                            else
                            {
                                // Friends missing from the operator cache are left out, not added
                                // with an empty name.
                                operatorModel = OperatorCacheManager.GetCacheModel<OperatorItem>(CacheNameDefine.gOperatorInfo + tmpopid, "");
                                if (operatorModel == null)
                                {
                                    continue;
                                }
                                dics.Add(tmpopid, operatorModel.operatorname);
                            }
                        }

                        //第一项是管理员会话,说明没有好友数据, 设置为null
                        if (dics.Count <= 1)
                        {
                            dics = null;
                        }
                    }
                }
            } else
            {
                dics = new Dictionary<long, string>();
                int tmpopid = 0;
                var operatorModel = (OperatorItem)null;
                // Key 0 holds the all-dialogs title. Config.OperatorID must not be 0 here, or the
                // Add below throws and the whole call fails.
                dics.Add(0, ProfileHost.SystemInfo.GetAllDialogTitle());
                //管理员
                dics.Add(Config.OperatorID, ProfileHost.SystemInfo.GetManagerTitle());

                //好友
                if (!string.IsNullOrEmpty(Config.UserSetting.FriendlyObjects) && PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k29))
                {
                    string[] arrs = Config.UserSetting.FriendlyObjects.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrs.Length > 0)
                    {                        
                        foreach (string str in arrs)
                        {
                            tmpopid = CheckData.Check_Int(str);
                            if (tmpopid <= 0 || dics.ContainsKey(tmpopid))
                            {
                                continue;
                            }
                            if (string.Compare(tmpopid.ToString(), Config.RobotID) == 0)
                            {
                                dics.Add(tmpopid, Config.RobotName);
                            }
                            else
                            {
                                operatorModel = OperatorCacheManager.GetCacheModel<OperatorItem>(CacheNameDefine.gOperatorInfo + tmpopid, "");
                                if (operatorModel == null)
                                {
                                    continue;
                                }
                                dics.Add(tmpopid, operatorModel.operatorname);
                            }
                        }
                    }
                }                         
                
                // The indexer overwrites rather than throwing, so an own or friend entry keyed 1
                // or 2 is replaced by these titles.
                dics[1] = ProfileHost.SystemInfo.GetSystemInfoTitle();
                dics[2] = ProfileHost.SystemInfo.GetWorkOrderTitle();
            }

            // Null is possible only from the style-0 branch.
            return dics;
        }

        /// <summary>
        /// 点击刷新会话列表后的回调函数
        /// </summary>
        public void RefreshChatList()
        {
            // Same flow as StartChatListLoad: the map is built here and the event is emitted from
            // a worker thread.
            Dictionary<long, string> dics = BuildOperatorMap();

            new Action(() =>
            {
                if (controller != null)
                {
                    controller.emitEvent(EventType.ChatListQuyerUpdate, JsonConvert.SerializeObject(dics), 0);
                }
            }).BeginInvoke(null, null);
        }


        /// <summary>
        /// 获取浏览器配置信息JSON格式
        /// </summary>
        private void BuildSettingsJson()
        {
            //获得浏览器设置信息

            var settingMode = new JObject();
            // The client tag and version go under looked-up key names, and the remaining entries
            // use literal keys.
            settingMode.Add(LookupString(4510), GetClientTag());
            settingMode.Add(LookupString(4840), GetClientVersion());
            //帐户号
            settingMode.Add("accountId", Config.AccountID);
            //操作员号
            settingMode.Add("operatorId", Config.OperatorID);
            //用户标题
            settingMode.Add("operatorName", Config.OperatorName);
            //客户ZD组别
            settingMode.Add("groupId", Config.GroupID);
            //服务器地址
            settingMode.Add("serverURL", Config.ServerURL);
            settingMode.Add(LookupString(8366), GetHostAddress());
            settingMode.Add(LookupString(8388), GetUploadAddress());
            settingMode.Add(LookupString(8406), GetResourceAddress());
            settingMode.Add(LookupString(8428), Config.Avatar);
            //快捷键发送消息
            settingMode.Add("sendShortCut", Config.UserSetting.SendShortCut);
            //客户端用户配置信息
            settingMode.Add("userSetting", JToken.FromObject(Config.UserSetting));
            //是否开启等待响应屏蔽超时客户功能
            settingMode.Add("turnoffWaiting", Config.UserSetting.TurnoffWaiting);
            //是否开启等待响应功能
            settingMode.Add("waitingRemindEnabled", Config.UserSetting.WaitingRemindEnabled);
            settingMode.Add("waitingRemindTimeout", Config.UserSetting.WaitingRemindTimeout);

            // A role missing from the cache sends an empty roleKind instead of failing.
            var roleitem = OperatorCacheManager.GetCacheModel<RoleItem>(CacheNameDefine.gRoleInfo + Config.RoleID, "");
            //客服级别
            settingMode.Add("roleKind", roleitem == null ? "" : roleitem.rolekind.ToString());
            //添加权限列表
            settingMode.Add("accountPermission", Config.AccountPermission.Trim(new char[] { '|' }));
            //米云绑定
            settingMode.Add("telsaRenBind", Config.TelsaRenBind);
            //打印服务器地址
            settingMode.Add("mpHost", Config.MPHost);
            //代码服务器地址
            settingMode.Add("wechatHost", Config.WeChatHost);
            //用户列表数据
            settingMode.Add("operators", JToken.FromObject(OperatorCacheManager.GetOperators()));
            //自定义字段
            settingMode.Add("customerFieldsName", Config.CustomerFieldsName);
            //客服设置，不保存在客户端
            settingMode.Add("customerVisibleFields", Config.CustomerVisibleFields);
            //配置的AppID
            settingMode.Add("dataAccessAppID", Config.DataAccessAppID);
            //配置的AppSecret
            settingMode.Add("dataAccessAppSecret", Config.DataAccessAppSecret);
            //获取Token的URL
            settingMode.Add("dataAccessTokenURL", Config.DataAccessTokenURL);
            //查看订单URL
            settingMode.Add("dataAccessOrderGetURL", Config.DataAccessOrderGetURL);
            //工单推送URL
            settingMode.Add("dataAccessWorkOrderPushURL", Config.DataAccessWorkOrderPushURL);

            //感应词回复
            settingMode.Add("sensEnable", Config.SensEnable);
            settingMode.Add("sensWords", Config.SensWords);
            settingMode.Add("sensAttEnable", Config.SensAttEnable);
            //感应词标记颜色
            settingMode.Add("sensAttWords", Config.SensAttWords);
            //感应词颜色修改
            settingMode.Add("sensAttColor", Config.SensAttColor);
            //自动邀请成为客户(绑定的情形不送请求, 如果绑定的人工客服确实不处于可处理中的客户只能换客户端)
            settingMode.Add("mInviteEnable", Config.MInviteEnable);
            //拒收拒添处理
            settingMode.Add("mIRefusedForbid", Config.MIRefusedForbid);
            //拒添好友自动延迟通过功能
            settingMode.Add("mIRefusedDelay", Config.MIRefusedDelay);
            //执行json脚本
            ExecuteJSFunction(string.Concat(CNativeAPIEventName.GetSettingInfoCallBack, "('", JsonConvert.SerializeObject(settingMode, Formatting.None, ScriptJsonSettings), "');"));

        }

        #endregion

        /// <summary>
        /// 关闭客户端时释放资源
        /// </summary>
        private void ShutdownClient()
        {
            try
            {
                // The flag is set before any teardown. All steps share one try, so an exception in
                // one step skips every later step and is only logged.
                SysShutDown = true;
                ReleaseListener(listener);
                PrepareClose(this);
                StopMessageServices();
                StopSyncServices();
                StopCacheServices();
                StopNetworkServices();
                ReleaseResources();
                StopTimer(syncTimer);
                StopTimer(refreshTimer);
                SaveClientTag(this, GetClientTag());
                SetNotifyIconTag(trayIcon, null);
                SetNotifyIconInfo(trayIcon, GetNativeInfo());
                // The binding client is released only when TelsaRenBind is on.
                if (Config.TelsaRenBind)
                {
                    ReleaseBinding(GetBindingClient());
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(LookupString(20970) + ex.ToString());
            }
        }

        /// <summary>
        /// 读取数据文件内容传给页面
        /// </summary>
        private void HandleFormattedInput(string fileName)
        {
            try
            {
                // The folder is prepared only for a non-empty path, but BuildDataPath is still
                // called with an empty or null one.
                string path = (string)GetDataFolder();
                if (!string.IsNullOrEmpty(path))
                {
                    PrepareDataFolder(path);
                }
                path = (string)BuildDataPath(path, fileName);
                // A missing file is silent: nothing is sent to the page.
                if (!DataExists(path))
                {
                    return;
                }
                string content = (string)ReadData(path);
                // JavaScriptStringEncode escapes quotes, backslashes and control characters
                // without adding surrounding quotes, so the prefix and the shared suffix supply
                // the string delimiters.
                Chromium.Browser.GetFrame(LookupString(17082)).ExecuteJavascript(string.Concat(LookupString(21012), HttpUtility.JavaScriptStringEncode(content), LookupString(7868)));
            }
            catch (Exception ex)
            {
                LogHelper.Error(LookupString(21076) + ex.ToString());
            }
        }

    }
}
