/*
 * Routes a settings-page request to the matching script-facing object. Each call empties the
 * shared "AppMemoryCleanFree" container and, for most modules, checks the operator's permission.
 * It then registers one or more Js*Object instances under fixed script names and runs that name's
 * init() in the page. Because the container is shared, only the objects of the module loaded last
 * are registered at any moment. A denied permission shows Lang.NoPermissionTip instead, and any
 * exception raised while registering or executing is shown in a message box and does not reach the
 * caller.
 */
using Net.HtmlUI;
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.JSObjects;

namespace WCClient.Forms
{
    public partial class frmSetting : WinFormium
    {
        /// <summary>
        /// Loads one settings module by its key; only the "autokeyword" branch reads parms.
        /// NoInlining stops the JIT from inlining this method into its callers. A null or
        /// unrecognised key matches no branch, so the call only clears the container and returns
        /// with nothing shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadModule(string module, string parms = null)
        {
            try
            {
                // The container is cleared before the key is examined, so a denied or unknown
                // module also leaves it empty. This also stops two branches that reuse a script
                // name, such as "message" or "weworkParam", from meeting in the same container.
                GlobalObject.GetObject("AppMemoryCleanFree").Clear();
                // Keys are compared with ordinal, case-sensitive string equality, so
                // "Company_Setting" would fall through every branch. Each branch has the same
                // shape: an optional permission check, AddObject, then Execute of
                // "<name>.init();".
                if (module == "company_setting")
                {
                    // Config.Permission is tested against one EnumOperatorPermission code per
                    // module, and k10 gates this one. If the check fails, nothing is registered,
                    // so the page gets no "company" object.
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k10))
                    {
                        // Registration must come before the Execute below, because the init script
                        // looks up "company" by name in the page and would fail if the object were
                        // not yet added.
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("company", new JsCompanyObject(this));
                        // The object is built with this form, so its callbacks act on the same
                        // window that runs the script.
                        Execute("company.init();");
                    }
                    else
                    {
                        // When permission is denied, a message is shown and nothing else happens:
                        // nothing is registered, no script runs, and the container stays empty
                        // after the Clear above.
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "personal_setting")
                {
                    // The personal page has no permission check, so any caller that reaches this
                    // branch gets the object registered and initialised.
                    GlobalObject.GetObject("AppMemoryCleanFree").AddObject("personal", new JsPersonalObject(this));
                    Execute("personal.init();");
                }
                else if (module == "group_setting")
                {
                    // This follows the same pattern as company_setting, gated by k11 and
                    // registered under "operatorGroup".
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k11))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("operatorGroup", new JsOperatorGroupObject(this));
                        Execute("operatorGroup.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "operator_role")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k12))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("operatorRole", new JsOperatorRoleObject(this));
                        Execute("operatorRole.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "security_setting")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k13))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("securitySetting", new JsSecuritySetting(this));
                        Execute("securitySetting.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "wechat_setting")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k14))
                    {
                        // All fifteen objects are added under the single k14 check before any
                        // script runs. Whichever of them the page script later uses already exists
                        // by then.
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("webPlugin", new JsWebPluginObject(this));
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("wechatMedia", new JsWeChatMediaObject(this));
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("wechatProgram", new JsWeChatProgramObject(this));
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("wechatManagement", new JsWeChatManagementObject(this));
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("wechatMass", new JsWeChatMassObject(this));
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("wechatAddressBook", new JsWeChatAddressBookObject(this));
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("wechatTranspond", new JsWeChatTranspondObject(this));
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("wechatSetting", new JsWeChatSettingObject(this));
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("wechatDataAnalysis", new JsWeChatDataAnalysisObject(this));
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("wechatMoments", new JsWeChatMomentsObject(this));
                        // In this module the script name "message" is bound to JsSMSObject, while
                        // message_setting binds the same name to JsMessageObject. The Clear at the
                        // top keeps the two from coexisting.
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("message", new JsSMSObject(this));
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("douyin", new JsDouyinObject(this));
                        // "weworkParam" is registered here and also by the "wework" branch at the
                        // end. That branch has no check, so the object is reachable with k14 and
                        // also without any permission.
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("weworkParam", new JsWeWorkParamObject(this));
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("wechatQiye", new JsWeChatQiyeObject(this));
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("wxkf", new JsWXKFObject(this));
                        // Only wechatSetting.init() is executed. The other fourteen objects are
                        // registered but not initialised by this method.
                        Execute("wechatSetting.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "fastreply")
                {
                    // Like personal_setting, the fastreply, autoreply_setting and autokeyword
                    // branches register their objects without any permission check.
                    GlobalObject.GetObject("AppMemoryCleanFree").AddObject("fastReply", new JsFastReplyObject(this));
                    Execute("fastReply.init();");
                }
                else if (module == "autoreply_setting")
                {
                    GlobalObject.GetObject("AppMemoryCleanFree").AddObject("autoReply", new JsAutoReplyObject(this));
                    Execute("autoReply.init();");
                }
                else if (module == "autokeyword")
                {
                    GlobalObject.GetObject("AppMemoryCleanFree").AddObject("autoKeyword", new JsAutoKeywordObject(this));
                    // parms is appended as raw script text after the init call, so the id is set
                    // only once init has run. For parms "42" the script becomes
                    // "autoKeyword.init();autoKeyword.id=42", which sets the number 42. A null or
                    // empty parms leaves just the init call.
                    Execute("autoKeyword.init();" + (string.IsNullOrEmpty(parms) ? "" : "autoKeyword.id=" + parms));
                }
                else if (module == "allot_setting")
                {
                    // k17 gates allot. From here on, every branch except the final "wework" one
                    // checks a permission before registering anything.
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k17))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("allot", new JsAllotObject(this));
                        Execute("allot.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "invite")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k18))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("invite", new JsInviteObject(this));
                        Execute("invite.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "label")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k19))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("label", new JsLabelObject(this));
                        Execute("label.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "customer")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k20))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("customer", new JsCustomerObject(this));
                        Execute("customer.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "robot")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k21))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("robot", new JsRobotObject(this));
                        Execute("robot.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "knowledge")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k22))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("knowledge", new JsKnowledgeObject(this));
                        Execute("knowledge.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "workorder_settings")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k30))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("workOrderSetting", new JsWorkOrderSettingObject(this));
                        Execute("workOrderSetting.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "anti_setting")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k33))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("antiSetting", new JsAntiSetting(this));
                        Execute("antiSetting.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "chat_rule")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k37))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("chatRule", new JsChatRuleObject(this));
                        Execute("chatRule.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "message_setting")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k38))
                    {
                        // This registers JsMessageObject under "message", the same name the WeChat
                        // branch gives to JsSMSObject.
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("message", new JsMessageObject(this));
                        Execute("message.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "evaluate_setting")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k39))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("evaluateSetting", new JsEvaluateSettingObject(this));
                        Execute("evaluateSetting.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "survey_form")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k40))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("surveyForm", new JsSurveyFormObject(this));
                        Execute("surveyForm.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "work_time")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k41))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("workTime", new JsWorkTimeObject(this));
                        Execute("workTime.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "appraise")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k42))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("appraise", new JsAppraiseObject(this));
                        Execute("appraise.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "chat_dis")
                {
                    // chat_dis checks k52 and sensitive_setting below checks k51, so the codes do
                    // not follow branch order. When adding or moving branches, match each key to
                    // its code one by one.
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k52))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("chatDis", new JsChatDisObject(this));
                        Execute("chatDis.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "sensitive_setting")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k51))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("sensitive", new JsSensitiveObject(this));
                        Execute("sensitive.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "self_menu")
                {
                    if (PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.k53))
                    {
                        GlobalObject.GetObject("AppMemoryCleanFree").AddObject("selfMenu", new JsSelfMenuObject(this));
                        Execute("selfMenu.init();");
                    }
                    else
                    {
                        ShowMessage(Lang.NoPermissionTip);
                    }
                }
                else if (module == "wework")
                {
                    // The final key registers only weworkParam and initialises it, with no
                    // permission check. Unlike the wechat_setting branch, it adds none of the
                    // other fourteen objects.
                    GlobalObject.GetObject("AppMemoryCleanFree").AddObject("weworkParam", new JsWeWorkParamObject(this));
                    Execute("weworkParam.init();");
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown inside the try block is caught here and shown with its full
                // ToString(), including the stack trace, prefixed by "Error in JS:". This covers
                // GetObject, AddObject, a Js*Object constructor, Execute or a permission check.
                // The method then returns normally, and objects registered before the failure stay
                // in the container.
                MessageBox.Show("Error in JS:" + ex.ToString());
            }
        }
    }
}
