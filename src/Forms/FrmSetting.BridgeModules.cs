/*
 * Chooses which settings module to show in the form's embedded browser and exposes that module's
 * .NET objects to the page script. LoadModule looks up the frame from a resource-table name and
 * prepares it. It then tests the requested module name against resource strings in a fixed order
 * and stops at the first match. Most branches first check one operator permission flag in
 * Config.Permission. A permitted branch registers one or more JS objects that hold this form and
 * runs the module's page script. A refused branch runs the no-access script instead, and any
 * exception is logged and swallowed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.JSObjects;
using BrowserBridge;

namespace WCClient.Forms
{
    public partial class frmSetting : Net.HtmlUI.WinFormium
    {
        /// <summary>
        /// Every frame name, module name, JS object name and script text in this file comes from
        /// the string table through this helper by numeric id, so renaming a module means editing
        /// the table, not this code.
        /// </summary>
        private static string GetText(int id) { return StringResources.StringTable.GetString(id); }
        /// <summary>
        /// NoInlining keeps the JIT from inlining LoadModule into its callers, so it always stays a
        /// separate method frame at run time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadModule(string module, string parms = null)
        {
            // The whole dispatch sits in one try, so a failure anywhere is logged and LoadModule
            // returns normally with nothing passed back to the caller.
            try
            {
                // The frame is looked up again by name on each call rather than cached, so each
                // load uses whatever frame the browser holds at that moment.
                var frame = GetFrame(GetBrowser(this), GetText(16998));
                // PrepareFrame runs before any module test, so it also runs for a module name that
                // matches no branch, and it always runs before any RegisterJsObject call.
                PrepareFrame(frame);
                // Branches are tested top to bottom and each matching branch returns. Only the
                // first name that matches is used. A name that matches none falls out of the try
                // with no script run and nothing logged.
                if (CompareText(module, GetText(36956)) == 0)
                {
                    // Permission-gated branches all follow this shape: if the flag is set,
                    // register objects and run the module script; if not, register nothing and run
                    // the no-access script.
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k10))
                    {
                        // Each JS object gets this form in its constructor. It is registered under
                        // the table name before the script runs, so the page can call it once its
                        // script starts.
                        RegisterJsObject(frame, GetText(36982), new JsCompanyObject(this));
                        // RunPageScriptWithArgB carries the module's own script text, while
                        // RunPageScriptWithArgA is used only with GetNoAccessScript in the refusal
                        // paths.
                        RunPageScriptWithArgB((string)GetText(37008));
                    }
                    else
                    {
                        // When access is refused no JS object is registered, so the no-access page
                        // has none of this module's objects from this call.
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    // Returning here stops later comparisons from also matching the same name.
                    return;
                }
                // This module has no permission check, so any operator who reaches LoadModule gets
                // its object and script.
                if (CompareText(module, GetText(37060)) == 0)
                {
                    RegisterJsObject(frame, GetText(37080), new JsPersonalObject(this));
                    RunPageScriptWithArgB((string)GetText(37108));
                    return;
                }
                if (CompareText(module, GetText(37154)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k11))
                    {
                        RegisterJsObject(frame, GetText(37184), new JsOperatorGroupObject(this));
                        RunPageScriptWithArgB((string)GetText(37222));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                if (CompareText(module, GetText(37262)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k12))
                    {
                        RegisterJsObject(frame, GetText(37288), new JsOperatorRoleObject(this));
                        RunPageScriptWithArgB((string)GetText(37324));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                if (CompareText(module, GetText(37362)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k13))
                    {
                        RegisterJsObject(frame, GetText(37396), new JsSecuritySetting(this));
                        RunPageScriptWithArgB((string)GetText(37438));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                // Unlike the other branches, this one is entered through TextEquals, and the
                // object registration inside depends on a second CompareText on the same name.
                if (TextEquals(module, GetText(37484)))
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k14))
                    {
                        // If this inner comparison does not return zero, the permitted path
                        // registers nothing and runs no script, and the branch still returns.
                        if (CompareText(module, GetText(37484)) == 0)
                        {
                            RegisterJsObject(frame, GetText(37514), new JsWebPluginObject(this));
                            RegisterJsObject(frame, GetText(37544), new JsWeChatMediaObject(this));
                            RegisterJsObject(frame, GetText(37578), new JsWeChatProgramObject(this));
                            RegisterJsObject(frame, GetText(37616), new JsWeChatManagementObject(this));
                            RegisterJsObject(frame, GetText(37660), new JsWeChatMassObject(this));
                            RegisterJsObject(frame, GetText(37692), new JsWeChatAddressBookObject(this));
                            RegisterJsObject(frame, GetText(37738), new JsWeChatTranspondObject(this));
                            RegisterJsObject(frame, GetText(37780), new JsWeChatSettingObject(this));
                            RegisterJsObject(frame, GetText(37818), new JsWeChatDataAnalysisObject(this));
                            // This branch registers fourteen objects before running a single
                            // script, so the page can reach all of them at once.
                            RegisterJsObject(frame, GetText(37866), new WeChatJsBridge(this));
                            // Id 16072 is also the registration name JsMessageObject gets in a
                            // later branch, so the page sees different objects under that one name
                            // depending on which module was loaded.
                            RegisterJsObject(frame, GetText(16072), new JsSMSObject(this));
                            RegisterJsObject(frame, GetText(37888), new JsDouyinObject(this));
                            // The same name, 37912, is used for JsFeatureObject in the last
                            // branch, so both modules give the page a feature object under one
                            // name.
                            RegisterJsObject(frame, GetText(37912), new JsFeatureObject(this));
                            RegisterJsObject(frame, GetText(37932), new JsWeChatQiyeObject(this));
                            // The script runs only after all fourteen registrations, so none of
                            // them is missing when it starts.
                            RunPageScriptWithArgB((string)GetText(37952));
                        }
                    }
                    else
                    {
                        // The no-access path here matches the other gated branches.
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                // Like the personal module above, these ungated branches skip the permission test
                // completely.
                if (CompareText(module, GetText(38194)) == 0)
                {
                    RegisterJsObject(frame, GetText(38210), new JsFastReplyObject(this));
                    RunPageScriptWithArgB((string)GetText(38240));
                    return;
                }
                if (CompareText(module, GetText(38282)) == 0)
                {
                    RegisterJsObject(frame, GetText(38304), new JsAutoReplyObject(this));
                    RunPageScriptWithArgB((string)GetText(38334));
                    return;
                }
                if (CompareText(module, GetText(38372)) == 0)
                {
                    RegisterJsObject(frame, GetText(38398), new JsAutoKeywordObject(this));
                    // Only this module passes parms through. If parms is null or empty the script
                    // is GetText(38432) unchanged. Otherwise GetText(17468) and parms are
                    // appended. For example, parms "7" gives GetText(38432) + GetText(17468) +
                    // "7". parms is added as it stands, with no escaping.
                    RunPageScriptWithArgB((string)string.Concat(GetText(38432), string.IsNullOrEmpty(parms) ? "" : string.Concat(GetText(17468), parms)));
                    return;
                }
                if (CompareText(module, GetText(38486)) == 0)
                {
                    // The permission flags differ per module. The numbering of the flags used
                    // below is not continuous, and a new gated module needs its own flag in
                    // EnumOperatorPermission.
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k17))
                    {
                        RegisterJsObject(frame, GetText(38508), new JsAllotObject(this));
                        RunPageScriptWithArgB((string)GetText(38530));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                if (CompareText(module, GetText(38578)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k18))
                    {
                        RegisterJsObject(frame, GetText(38594), new JsInviteObject(this));
                        RunPageScriptWithArgB((string)GetText(38618));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                if (CompareText(module, GetText(38660)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k19))
                    {
                        RegisterJsObject(frame, GetText(38674), new JsLabelObject(this));
                        RunPageScriptWithArgB((string)GetText(38696));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                if (CompareText(module, GetText(38736)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k20))
                    {
                        RegisterJsObject(frame, GetText(38756), new JsCustomerObject(this));
                        RunPageScriptWithArgB((string)GetText(38784));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                if (CompareText(module, GetText(38830)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k21))
                    {
                        RegisterJsObject(frame, GetText(38844), new JsRobotObject(this));
                        RunPageScriptWithArgB((string)GetText(38866));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                if (CompareText(module, GetText(38906)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k22))
                    {
                        RegisterJsObject(frame, GetText(38930), new JsKnowledgeObject(this));
                        RunPageScriptWithArgB((string)GetText(38960));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                if (CompareText(module, GetText(39010)) == 0)
                {
                    // The branches from here to the survey form keep the same gate-register-run
                    // shape. Each one checks the single flag named in its test.
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k30))
                    {
                        RegisterJsObject(frame, GetText(39032), new JsWorkOrderSettingObject(this));
                        RunPageScriptWithArgB((string)GetText(39076));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                if (CompareText(module, GetText(39124)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k33))
                    {
                        RegisterJsObject(frame, GetText(39146), new JsAntiSetting(this));
                        RunPageScriptWithArgB((string)GetText(39180));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                if (CompareText(module, GetText(39228)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k37))
                    {
                        RegisterJsObject(frame, GetText(39248), new JsChatRuleObject(this));
                        RunPageScriptWithArgB((string)GetText(39276));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                if (CompareText(module, GetText(39322)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k38))
                    {
                        // This registers under id 16072, the same name the large multi-object
                        // branch gives JsSMSObject.
                        RegisterJsObject(frame, GetText(16072), new JsMessageObject(this));
                        RunPageScriptWithArgB((string)GetText(39340));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                if (CompareText(module, GetText(39384)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k39))
                    {
                        RegisterJsObject(frame, GetText(39400), new JsEvaluateSettingObject(this));
                        RunPageScriptWithArgB((string)GetText(39442));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                // This module name comes from id 15288, outside the id range the neighbouring
                // branches use. It is still compared the same way.
                if (CompareText(module, GetText(15288)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k40))
                    {
                        RegisterJsObject(frame, GetText(39484), new JsSurveyFormObject(this));
                        RunPageScriptWithArgB((string)GetText(39516));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                if (CompareText(module, GetText(39554)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k41))
                    {
                        RegisterJsObject(frame, GetText(39566), new JsWorkTimeObject(this));
                        RunPageScriptWithArgB((string)GetText(39594));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                if (CompareText(module, GetText(39632)) == 0)
                {
                    if (HasFlag(Config.Permission, EnumOperatorPermission.k42))
                    {
                        RegisterJsObject(frame, GetText(39652), new JsAppraiseObject(this));
                        RunPageScriptWithArgB((string)GetText(39680));
                    }
                    else
                    {
                        RunPageScriptWithArgA((string)GetNoAccessScript());
                    }
                    return;
                }
                // The last four modules, starting here, are not gated by any permission flag.
                if (CompareText(module, GetText(39726)) == 0)
                {
                    RegisterJsObject(frame, GetText(39744), new JsChatDisObject(this));
                    RunPageScriptWithArgB((string)GetText(39770));
                    return;
                }
                if (CompareText(module, GetText(39814)) == 0)
                {
                    RegisterJsObject(frame, GetText(39836), new JsSensitiveObject(this));
                    RunPageScriptWithArgB((string)GetText(39866));
                    return;
                }
                if (CompareText(module, GetText(39914)) == 0)
                {
                    RegisterJsObject(frame, GetText(39934), new JsSelfMenuObject(this));
                    RunPageScriptWithArgB((string)GetText(39962));
                    return;
                }
                // This module registers only JsFeatureObject, under the same name the multi-object
                // branch uses, but runs its own script.
                if (CompareText(module, GetText(40008)) == 0)
                {
                    RegisterJsObject(frame, GetText(37912), new JsFeatureObject(this));
                    RunPageScriptWithArgB((string)GetText(40032));
                    return;
                }
            }
            catch (Exception ex)
            {
                // The log line is the table prefix followed by the full exception text, stack
                // trace included. The exception is not rethrown, so callers cannot tell a failed
                // load from one that worked.
                WriteLog(GetText(40088) + ex.ToString());
                // Nothing runs after the catch, so on failure the frame may hold only the objects
                // registered before the exception.
                return;
            }
        }
    }
}
