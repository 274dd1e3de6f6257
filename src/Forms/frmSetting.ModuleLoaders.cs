/*
 * Routes a module name to the code that opens that settings page. Names are compared in a fixed
 * order and the first exact match wins. For most names the method checks one operator permission.
 * If the check passes, it registers a matching JS bridge object through Util.AddJsObject and calls
 * that module's LoadModule_ method; if it fails, it calls LoadModule_NoPermission. A separate
 * group of names is never loaded: the page receives a no-permission message and an error string
 * naming a loader. Any exception raised along the way is logged here and not passed back to the
 * caller.
 */
#region 命名空间

using Net.HtmlUI;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.JSObjects;
using WCClient.Controls;
using static WCClient.Code.Common.LogHelper;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using static WCClient.Code.HttpHelper;

#endregion

namespace WCClient.Forms
{
    public partial class frmSetting : WinFormium
    {
        /// <summary>
        /// Stops the JIT from inlining this method, so it keeps its own frame in stack traces, such
        /// as the one written by the catch block at the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadModule(string module, string parms = null)
        {
            // The try covers the whole dispatch. A null module makes the first Equals call throw a
            // NullReferenceException, which lands in the catch block and is only logged.
            try
            {
                // The loading indicator is shown before any branch is chosen, so it also appears
                // for a name that matches no branch. Nothing in this method hides it again.
                JS("AntUI.ShowLoading()");
                // string.Equals is ordinal and case-sensitive, so "SMS" reaches this branch but
                // "sms" matches nothing. There is no final else, so an unknown name does nothing
                // beyond showing the loading indicator.
                if (module.Equals("SMS"))
                {
                    // This is the only SMS entry with a permission check (k14). The smsbody,
                    // smstask and smssign branches below register the same object and load their
                    // pages without any check.
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k14))
                    {
                        // Each permitted branch builds its bridge object with this form and
                        // registers it before calling the loader. New branches should keep that
                        // order.
                        Invoke("Util.AddJsObject", new JsSMSObject(this));
                        // "SMS" and "smsbody" end in the same loader with parms. Only the four SMS
                        // loaders ever receive parms; every other loader in this method is passed
                        // null.
                        LoadModule_smsbody(parms);
                    }
                    else
                    {
                        // The denied path registers no bridge object and calls
                        // LoadModule_NoPermission in place of the module loader.
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("smsbody"))
                {
                    // No permission check: this name loads directly, even for an operator who
                    // would be refused by the "SMS" entry above.
                    Invoke("Util.AddJsObject", new JsSMSObject(this));
                    LoadModule_smsbody(parms);
                }
                else if (module.Equals("smstask"))
                {
                    // The SMS task page also skips the permission check and is handed the caller's
                    // parms unchanged.
                    Invoke("Util.AddJsObject", new JsSMSObject(this));
                    LoadModule_smstask(parms);
                }
                else if (module.Equals("smssign"))
                {
                    // The SMS signature entry follows the same unchecked pattern as smsbody and
                    // smstask, each creating a fresh JsSMSObject.
                    Invoke("Util.AddJsObject", new JsSMSObject(this));
                    LoadModule_smssign(parms);
                }
                else if (module.Equals("WorkOrderSetting"))
                {
                    // From here most entries follow one shape: permission check, bridge object
                    // registration, loader call with null, else LoadModule_NoPermission.
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k30))
                    {
                        Invoke("Util.AddJsObject", new JsWorkOrderSettingObject(this));
                        LoadModule_WorkOrderSetting(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("chatrule"))
                {
                    // Permission k17 is shared by chatrule, wechatsetting, stranger, transpond,
                    // media and addressbook. Changing who may open one of these pages means
                    // editing that branch alone; the others keep k17.
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k17))
                    {
                        Invoke("Util.AddJsObject", new JsChatRuleObject(this));
                        LoadModule_chatrule(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("people"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k37))
                    {
                        Invoke("Util.AddJsObject", new JsPersonalObject(this));
                        LoadModule_people(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("department"))
                {
                    // The department page checks k38 and registers JsOperatorGroupObject. The
                    // object names and loader names differ across branches, so each pair has to be
                    // looked up here.
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k38))
                    {
                        Invoke("Util.AddJsObject", new JsOperatorGroupObject(this));
                        LoadModule_department(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("role"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k39))
                    {
                        Invoke("Util.AddJsObject", new JsOperatorRoleObject(this));
                        LoadModule_role(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("SecuritySetting"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k40))
                    {
                        Invoke("Util.AddJsObject", new JsSecuritySetting(this));
                        LoadModule_SecuritySetting(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("fastreply"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k11))
                    {
                        Invoke("Util.AddJsObject", new JsFastReplyObject(this));
                        LoadModule_fastreply(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("invitelink"))
                {
                    // invitelink only registers JsInviteObject. It checks no permission and calls
                    // no LoadModule_ method.
                    Invoke("Util.AddJsObject", new JsInviteObject(this));
                }
                else if (module.Equals("label"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k13))
                    {
                        Invoke("Util.AddJsObject", new JsLabelObject(this));
                        LoadModule_Label(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("stat"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k34))
                    {
                        // Both "stat" and "analysis" check k34 and register a
                        // JsWeChatDataAnalysisObject, but they call different loaders.
                        Invoke("Util.AddJsObject", new JsWeChatDataAnalysisObject(this));
                        LoadModule_stat(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("keyword"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k12))
                    {
                        Invoke("Util.AddJsObject", new JsAutoKeywordObject(this));
                        LoadModule_keyword(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("knowledge"))
                {
                    // Permission k19 is shared by knowledge, massmsg and chatdis.
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k19))
                    {
                        Invoke("Util.AddJsObject", new JsKnowledgeObject(this));
                        LoadModule_KnowledgeBase(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }

                else if (module.Equals("sensitive"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k10))
                    {
                        Invoke("Util.AddJsObject", new JsSensitiveObject(this));
                        LoadModule_sensitive(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("evaluate"))
                {
                    // Permission k20 gates both evaluate and management.
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k20))
                    {
                        Invoke("Util.AddJsObject", new JsEvaluateSettingObject(this));
                        LoadModule_evaluate(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("appraise"))
                {
                    // Permission k52 gates both appraise and worktime, with different bridge
                    // objects and loaders.
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k52))
                    {
                        Invoke("Util.AddJsObject", new JsAppraiseObject(this));
                        LoadModule_appraise(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("wechatsetting"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k17))
                    {
                        Invoke("Util.AddJsObject", new JsWeChatSettingObject(this));
                        LoadModule_wechatsetting(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }

                else if (module.Equals("stranger"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k17))
                    {
                        // The stranger page passes the k17 check but registers no bridge object
                        // before its loader runs, unlike the other permitted branches.
                        LoadModule_stranger(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("transpond"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k17))
                    {
                        Invoke("Util.AddJsObject", new JsWeChatTranspondObject(this));
                        LoadModule_transpond(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("media"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k17))
                    {
                        Invoke("Util.AddJsObject", new JsWeChatMediaObject(this));
                        LoadModule_media(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }

                else if (module.Equals("massmsg"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k19))
                    {
                        Invoke("Util.AddJsObject", new JsWeChatMassObject(this));
                        LoadModule_massmsg(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }

                else if (module.Equals("qiye"))
                {
                    // qiye reuses k12, the same permission as keyword.
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k12))
                    {
                        Invoke("Util.AddJsObject", new JsWeChatQiyeObject(this));
                        LoadModule_qiye(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }

                else if (module.Equals("management"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k20))
                    {
                        Invoke("Util.AddJsObject", new JsWeChatManagementObject(this));
                        LoadModule_management(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }

                }
                else if (module.Equals("addressbook"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k17))
                    {
                        Invoke("Util.AddJsObject", new JsWeChatAddressBookObject(this));
                        LoadModule_addressbook(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("plugin"))
                {
                    // plugin reuses k14, the permission used by the "SMS" entry.
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k14))
                    {
                        Invoke("Util.AddJsObject", new JsWebPluginObject(this));
                        LoadModule_plugin(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }

                else if (module.Equals("analysis"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k34))
                    {
                        Invoke("Util.AddJsObject", new JsWeChatDataAnalysisObject(this));
                        LoadModule_analysis(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("chatdis"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k19))
                    {
                        Invoke("Util.AddJsObject", new JsChatDisObject(this));
                        LoadModule_chatdis(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }

                else if (module.Equals("seting"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k21))
                    {
                        Invoke("Util.AddJsObject", new JsCompanyObject(this));
                        LoadModule_Seting(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("robot"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k15))
                    {
                        Invoke("Util.AddJsObject", new JsRobotObject(this));
                        LoadModule_robot(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }

                else if (module.Equals("door"))
                {
                    // From here, a run of names (door through speedterm, plus keepword further
                    // down) uses no permission check and no bridge object. The page always gets
                    // the no-permission message, followed by PostErrorToPage with a string naming
                    // a loader.
                    PostMessageToPage(GetNoPermissionMessage());
                    PostErrorToPage("LoadModule_door");
                }
                else if (module.Equals("eptitle"))
                {
                    PostMessageToPage(GetNoPermissionMessage());
                    PostErrorToPage("LoadModule_eptitle");
                }
                else if (module.Equals("group"))
                {
                    PostMessageToPage(GetNoPermissionMessage());
                    // For "group" the error string is LoadModule_KxChatGroup rather than a name
                    // built from the module, so the two cannot be derived from each other.
                    PostErrorToPage("LoadModule_KxChatGroup");
                }
                else if (module.Equals("evpage"))
                {
                    PostMessageToPage(GetNoPermissionMessage());
                    PostErrorToPage("LoadModule_evpage");
                }
                else if (module.Equals("sensitivequery"))
                {
                    PostMessageToPage(GetNoPermissionMessage());
                    PostErrorToPage("LoadModule_sensitivequery");
                }
                else if (module.Equals("chatrules"))
                {
                    PostMessageToPage(GetNoPermissionMessage());
                    // chatrules differs from its neighbours. After the no-permission message it
                    // calls LoadModule_chatrules with the fixed path "chat/servicerules" instead
                    // of posting an error string.
                    LoadModule_chatrules("chat/servicerules");
                }
                else if (module.Equals("noreply"))
                {
                    PostMessageToPage(GetNoPermissionMessage());
                    PostErrorToPage("LoadModule_noreply");
                }
                else if (module.Equals("clearset"))
                {
                    PostMessageToPage(GetNoPermissionMessage());
                    PostErrorToPage("LoadModule_clearset");
                }
                else if (module.Equals("openInfor"))
                {
                    PostMessageToPage(GetNoPermissionMessage());
                    PostErrorToPage("LoadModule_openInfor");
                }
                else if (module.Equals("swichmod"))
                {
                    PostMessageToPage(GetNoPermissionMessage());
                    PostErrorToPage("LoadModule_swichmod");
                }
                else if (module.Equals("logauditing"))
                {
                    PostMessageToPage(GetNoPermissionMessage());
                    PostErrorToPage("LoadModule_logauditing");
                }
                else if (module.Equals("speedterm"))
                {
                    PostMessageToPage(GetNoPermissionMessage());
                    PostErrorToPage("LoadModule_speedterm");
                }
                else if (module.Equals("antiset"))
                {
                    // antiset returns to the checked pattern, with permission k51 and a
                    // JsAntiSetting bridge object.
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k51))
                    {
                        Invoke("Util.AddJsObject", new JsAntiSetting(this));
                        LoadModule_antiset(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("surveyform"))
                {
                    // surveyform is gated by k53, a value no other branch uses.
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k53))
                    {
                        Invoke("Util.AddJsObject", new JsSurveyFormObject(this));
                        LoadModule_surveyform(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }

                }
                else if (module.Equals("keepword"))
                {
                    // keepword sits apart from the earlier group but is handled the same way: a
                    // no-permission message, then an error string naming its loader.
                    PostMessageToPage(GetNoPermissionMessage());
                    PostErrorToPage("LoadModule_keepword");
                }
                else if (module.Equals("customer"))
                {
                    // customer registers its bridge object and loads without any permission check.
                    Invoke("Util.AddJsObject", new JsCustomerObject(this));
                    LoadModule_customer(null);
                }
                else if (module.Equals("worktime"))
                {
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k52))
                    {
                        Invoke("Util.AddJsObject", new JsWorkTimeObject(this));
                        LoadModule_worktime(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
                else if (module.Equals("doulive"))
                {
                    // doulive is gated by k59 and registers JsDouyinObject before its loader runs.
                    if (Config.Permission.CanOperation(EnumOperatorPermission.k59))
                    {
                        Invoke("Util.AddJsObject", new JsDouyinObject(this));
                        LoadModule_doulive(null);
                    }
                    else
                    {
                        LoadModule_NoPermission();
                    }
                }
            }
            catch (Exception ex)
            {
                // The log entry holds the full ex.ToString() text, including the stack trace,
                // after a fixed label. The exception is swallowed, so a failure partway through a
                // branch leaves whatever was already registered or posted in place.
                WriteLog("LoadModule异常：" + ex.ToString());
            }
        }
    }
}
