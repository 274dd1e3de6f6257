/*
 * Exposes .NET objects to the settings form's HTML page by registering each one with the host
 * returned by GetFormiumHost under a fixed JavaScript name, so the page for a given module can
 * call into it. Every call first registers three shared objects, then the module string picks a
 * switch case that registers that module's own objects. Many of these are registered only when
 * Config.Permission.GetPermission grants a given permission value, and some also need
 * UserInfoHelper.IsRunRoberPermission. Each object receives this form, and the page can reach only
 * the names registered here.
 */
using Net.HtmlUI;
using System;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.JSObjects;

namespace WCClient.Forms
{
    /// <summary>
    /// 设置
    /// </summary>
    public class frmSetting : WinFormium
    {
        /// <summary>
        /// 模块加载器
        /// </summary>
        public void LoadModule(string module, string parms= null)
        {
            //扩展应用
            this.GetFormiumHost().RegisterJsObject("ILeXingRemoteObject", new JsWeChatTranspondObject(this));

            //超快速回复
            this.GetFormiumHost().RegisterJsObject("QuickReplyObject", new JsFastReplyObject(this));

            //知识库
            this.GetFormiumHost().RegisterJsObject("ShopTemplateObject", new JsKnowledgeObject(this));

            // The three registrations above sit outside this try, so an exception there reaches
            // the caller, while one thrown inside the switch is logged and skips the rest of that
            // case's registrations.
            try
            {
                // Cases are matched by exact, case-sensitive string, so a null or unmatched value
                // such as "Customer" falls to the default case.
                switch (module)
                {
                    case "customer":
                        //客户资料
                        this.GetFormiumHost().RegisterJsObject("CustomerFuncObject", new JsCustomerObject(this));

                        //邀评价
                        this.GetFormiumHost().RegisterJsObject("InviteEvaluateObject", new JsInviteObject(this));

                        //客户标签管理
                        this.GetFormiumHost().RegisterJsObject("LabelConfigObject", new JsLabelObject(this));

                        #region 机器人客服

                        // The robot object needs both permission k13 and the
                        // IsRunRoberPermission("") check. RunRoberPermission_21 is read again at
                        // the customer tag push step below.
                        bool RoberPermission_21 = Config.Permission.GetPermission(EnumOperatorPermission.k13);
                        bool RunRoberPermission_21 = UserInfoHelper.IsRunRoberPermission("");

                        //机器人客服
                        if (RoberPermission_21&& (RunRoberPermission_21))
                        {
                            this.GetFormiumHost().RegisterJsObject("RobberObject", new JsRobotObject(this));
                        }

                        #endregion 机器人客服


                        #region 业务员角色
                        //业务员角色
                        bool operatorRoleObject_2 = Config.Permission.GetPermission(EnumOperatorPermission.k14);
                        // OperatorRoleObject is registered only when k14 is granted; otherwise the
                        // page gets no object under that name.
                        if (operatorRoleObject_2 == true)
                        {
                            this.GetFormiumHost().RegisterJsObject("OperatorRoleObject", new JsOperatorRoleObject(this));
                        }
                        #endregion


                        #region 设置权限
                        ///指令类型 分配客户
                        bool widsetPermission_30 = Config.Permission.GetPermission(EnumOperatorPermission.k18);

                        // The permission result is written through LogHelper.Error on every load
                        // of this module, whether it is true or false.
                        LogHelper.Error("分配客户权限" + widsetPermission_30);

                        //分配客户
                        if (widsetPermission_30 == true)
                        {
                            // ChatDistribution depends only on k18, independent of the other
                            // checks in this case.
                            this.GetFormiumHost().RegisterJsObject("ChatDistribution", new JsChatDisObject(this));
                        }

                        ///指令类型 敏感词管理
                        bool AntiSettingObject_23 = Config.Permission.GetPermission(EnumOperatorPermission.k20);

                        // k20 gates the sensitive-word object here and again in the openapi case,
                        // under the same JavaScript name.
                        LogHelper.Error("敏感词管理权限" + AntiSettingObject_23);

                        //敏感词管理
                        if (AntiSettingObject_23 == true)
                        {
                            this.GetFormiumHost().RegisterJsObject("AntiSettingObject", new JsAntiSetting(this));
                        }
                        #endregion



                        #region   工作时间设置

                        ///指令类型 工作时间设置
                        bool widworktimePermission_42 = Config.Permission.GetPermission(EnumOperatorPermission.k30);

                        // k30 is logged, then gates the work time object the same way.
                        LogHelper.Error("工作时间设置" + widworktimePermission_42);

                        //工作时间设置
                        if (widworktimePermission_42 == true)
                        {
                            this.GetFormiumHost().RegisterJsObject("WorkTimeObject", new JsWorkTimeObject(this));
                        }

                        #endregion


                        #region 客户标签推送
                        //客户标签推送
                        bool cucPermission37 = Config.Permission.GetPermission(EnumOperatorPermission.k37);
                        // Both flags must hold. For example, with k37 granted but
                        // IsRunRoberPermission false, CustomerPushSetting is not registered in
                        // this case, although the jurisdiction and openapi cases would register it
                        // on k37 alone.
                        if ((cucPermission37 == true) && (RunRoberPermission_21))
                        {
                            this.GetFormiumHost().RegisterJsObject("CustomerPushSetting", new JsCustomerPushSettingObject(this));
                        }
                        #endregion


                        #region  聊天规则设置

                        ///指令类型 聊天规则设置
                        bool widChatRulePermission_19 = Config.Permission.GetPermission(EnumOperatorPermission.k19);

                        // k19 gates the chat rule object. Its result is logged first, like the
                        // other setting permissions.
                        LogHelper.Error("聊天规则设置" + widChatRulePermission_19);

                        //聊天规则设置
                        if (widChatRulePermission_19 == true)
                        {
                            this.GetFormiumHost().RegisterJsObject("ChatRuleObject", new JsChatRuleObject(this));
                        }
                        #endregion

                        // Each case ends with break, so only one module's objects are registered
                        // per call, plus the three shared ones.
                        break;
                    // The personal and employee objects are always registered here. Only the
                    // permission setting object depends on k22.
                    case "jurisdiction":
                        //个性化设置
                        this.GetFormiumHost().RegisterJsObject("SelfFuncObject", new JsPersonalObject(this));

                        //员工账号
                        this.GetFormiumHost().RegisterJsObject("EmployeeObject", new JsCompanyObject(this));
                        //员工权限设置
                        bool ptrpObject_8 = Config.Permission.GetPermission(EnumOperatorPermission.k22);
                        if (ptrpObject_8 == true)
                        {
                            this.GetFormiumHost().RegisterJsObject("PermissionSettingObject", new JsSelfMenuObject(this));
                        }

                        #region 消息免打扰
                        //客户标签推送
                        cucPermission37 = Config.Permission.GetPermission(EnumOperatorPermission.k37);
                        // cucPermission37 is declared in the customer case but shares the switch
                        // block's scope, so it is assigned here without a declaration and then
                        // checked against k37 only.
                        if (cucPermission37 == true)
                        {
                            this.GetFormiumHost().RegisterJsObject("CustomerPushSetting", new JsCustomerPushSettingObject(this));
                        }
                        #endregion

                        break;
                    case "openapi":
                        ///敏感词管理
                        bool AntiSettingObject_231 = Config.Permission.GetPermission(EnumOperatorPermission.k20);

                        // A new variable name is needed because AntiSettingObject_23 is already
                        // declared in the switch block's shared scope.
                        LogHelper.Error("敏感词管理权限" + AntiSettingObject_231);

                        //敏感词管理
                        if (AntiSettingObject_231 == true)
                        {
                            this.GetFormiumHost().RegisterJsObject("AntiSettingObject", new JsAntiSetting(this));
                        }
                        //评价设置
                        this.GetFormiumHost().RegisterJsObject("EvaluateSettingObject", new JsEvaluateSettingObject(this));

                        #region 消息免打扰
                        //客户标签推送
                        cucPermission37 = Config.Permission.GetPermission(EnumOperatorPermission.k37);
                        // This case checks only k37 for CustomerPushSetting, without the robot-run
                        // condition.
                        if (cucPermission37 == true)
                        {
                            this.GetFormiumHost().RegisterJsObject("CustomerPushSetting", new JsCustomerPushSettingObject(this));
                        }
                        #endregion


                        // The evaluate setting object above is registered unconditionally; the
                        // other two depend on k20 and k37.
                        break;
                    #region 快捷短信
                    // The auto-reply object is always registered, and the record analysis object
                    // is added when k34 is granted.
                    case "sms":
                        //自动回复
                        this.GetFormiumHost().RegisterJsObject("SmsReplyFuncObject", new JsSMSObject(this));

                        #region 短信消息记录
                        bool SmsRecordAnalysisObject = Config.Permission.GetPermission(EnumOperatorPermission.k34);
                        if (SmsRecordAnalysisObject)
                        {
                            //微信数据分析
                            this.GetFormiumHost().RegisterJsObject("SmsRecordAnalysisObject", new JsWeChatDataAnalysisObject(this));
                        }
                        #endregion

                        break;
                    #endregion
                    #region 工单
                    // This case has no unconditional registration, so with neither k46 nor k47
                    // granted the page gets only the three shared objects.
                    case "workOrder":

                        #region 工单设置
                        bool workOrderPermission = Config.Permission.GetPermission(EnumOperatorPermission.k46);
                        if (workOrderPermission == true)
                        {
                            this.GetFormiumHost().RegisterJsObject("WorkOrderObject", new JsWorkOrderSettingObject(this));
                        }
                        #endregion


                        #region 工单部门
                        // The department object depends on k47 alone, separate from the work order
                        // setting object's k46.
                        bool workOrdersPermission = Config.Permission.GetPermission(EnumOperatorPermission.k47);
                        if (workOrdersPermission == true)
                        {
                            this.GetFormiumHost().RegisterJsObject("Depart", new JsDepartObject(this));
                        }
                        #endregion

                        break;
                    #endregion

                    #region 通用群发
                    // MassObject is always registered. The same SmsRecordAnalysisObject name and
                    // type as in the sms case is bound here, but under k36 instead of k34.
                    case "mass":

                        ///通用群发
                        this.GetFormiumHost().RegisterJsObject("MassObject", new JsCommonGroupObject(this));


                        #region 短信消息记录
                        // SmsRecordAnalysisObject is already declared in the sms case within the
                        // same switch scope, hence the separate name.
                        bool SmsRecordAnalysisObject1 = Config.Permission.GetPermission(EnumOperatorPermission.k36);
                        if (SmsRecordAnalysisObject1)
                        {
                            //微信数据分析
                            this.GetFormiumHost().RegisterJsObject("SmsRecordAnalysisObject", new JsWeChatDataAnalysisObject(this));
                        }
                        #endregion

                        break;
                    #endregion

                    #region 抖音


                    // The Douyin settings object is registered unconditionally, with no permission
                    // check.
                    case "douyin":
                        this.GetFormiumHost().RegisterJsObject("DouyinSettingObject", new JsDouyinObject(this));
                        break;
                    #endregion 抖音

                    // SAppObject and WchatPrompt are always registered here. Third-party settings,
                    // red dot and login settings depend on k24, k48 and k55 respectively.
                    case "system":
                        //系统设置
                        this.GetFormiumHost().RegisterJsObject("SAppObject", new JsSystemObject(this));

                        #region 第三方软件设置
                        bool widTplatformObject_24 = Config.Permission.GetPermission(EnumOperatorPermission.k24);
                        if (widTplatformObject_24 == true)
                        {
                            this.GetFormiumHost().RegisterJsObject("TPlatformObject", new JsTplatformObject(this));
                        }
                        #endregion

                        #region 消息红点常亮
                        //消息红点常亮
                        bool widTplatformRedObject = Config.Permission.GetPermission(EnumOperatorPermission.k48);
                        if (widTplatformRedObject == true)
                        {
                            // RedSiting appears only when k48 is granted.
                            this.GetFormiumHost().RegisterJsObject("RedSiting", new JsRedObject(this));
                        }
                        #endregion

                        #region 消息提示设置
                        //微信消息通知
                        this.GetFormiumHost().RegisterJsObject("WchatPrompt", new JsWchatPromptObject(this));
                        #endregion

                        #region 登录设置 

                        bool loginout = Config.Permission.GetPermission(EnumOperatorPermission.k55);
                        if (loginout == true)
                        {
                            // LoginoutSet needs k55.
                            this.GetFormiumHost().RegisterJsObject("LoginoutSet", new JsLoginoutSetObject(this));
                        }

                        #endregion

                        break;

                    // Statistics, tag push and distribution notification objects are each gated by
                    // their own permission checks.
                    case "tuisong":

                        // The k52 result is read here but used only at the statistics registration
                        // below.
                        bool customerPushStatistics = Config.Permission.GetPermission(EnumOperatorPermission.k52);

                        #region 客户标签推送
                        //客户标签推送
                        RunRoberPermission_21 = UserInfoHelper.IsRunRoberPermission("");
                        // RunRoberPermission_21 is declared in the customer case. A value assigned
                        // there does not carry into this case, so the line above fetches it again
                        // before both flags are tested.
                        bool cucPermission371 = Config.Permission.GetPermission(EnumOperatorPermission.k37);
                        if ((cucPermission371 == true) && (RunRoberPermission_21))
                        {
                            this.GetFormiumHost().RegisterJsObject("CustomerPushSetting", new JsCustomerPushSettingObject(this));
                        }
                        #endregion


                        // CustomerPushStatisticSetting is registered when k52, read at the start
                        // of this case, is granted.
                        if (customerPushStatistics == true)
                        {
                            this.GetFormiumHost().RegisterJsObject("CustomerPushStatisticSetting", new JsCustomerPushStatisticObject(this));
                        }

                        #region 分配工作通知
                        // The SmsRecordAnalysisObject1 variable declared in the mass case is
                        // reused here for k34, and gates a different object than in that case.
                        SmsRecordAnalysisObject1 = Config.Permission.GetPermission(EnumOperatorPermission.k34);

                        //微信分配工作通知
                        if (SmsRecordAnalysisObject1 == true)
                        {
                            // The object is registered under the name
                            // WchatDistributionInfoObjectValue, which differs from its type name.
                            this.GetFormiumHost().RegisterJsObject("WchatDistributionInfoObjectValue", new JsWchatDistributionInfoObject(this));
                        }
                        #endregion
                        break;

                    // The same class is registered under two names as two separate instances,
                    // Setting and WxSetting.
                    default:
                        //默认首页
                        this.GetFormiumHost().RegisterJsObject("Setting", new WCClient.Code.JSObjects.JsWeChatSettingObject(this));

                        //微信设置
                        this.GetFormiumHost().RegisterJsObject("WxSetting", new WCClient.Code.JSObjects.JsWeChatSettingObject(this));

                        break;
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including its stack trace, is logged, and the method
                // then returns normally.
                LogHelper.Error("frmSetting LoadModule Error: " + ex.ToString());
            }
        }


    }
}
