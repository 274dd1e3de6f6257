/*
 * Exposes functions that page script can call in a Chromium browser hosted by a settings form.
 * Every handler shown here follows the same path: it reads the first script argument as JSON text
 * and turns it into a JObject. It then hands an action that captures that object to
 * UIHelper.Invoke, and logs any exception through LogHelper instead of letting it escape to the
 * browser. Only RulesPageLoad and SaveRuleItem forward the payload, re-serialized without
 * indentation, to a WxKF_ method. None of the handlers shown set a return value for the script
 * call.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Models;
using WCClient.Code.Controls;
using WCClient.Code.Common;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWXKFObject : JSObject
    {
        /// <summary>
        /// Holds reply rules; it starts as null and is not assigned by any of the code shown here.
        /// </summary>
        private List<ReplyRuleItem> replyRuleList = null;

        /// <summary>
        /// Settings form passed in by the creator, kept so the handlers can reach it later.
        /// </summary>
        private Forms.frmSetting mainForm;

        /// <summary>
        /// Each AddFunction call publishes a script-visible name and binds its Execute event to a
        /// handler, so a page calling that name runs the matching method below. The string names
        /// are what scripts must use, so renaming one breaks its callers.
        /// </summary>
        internal JsWXKFObject(Forms.frmSetting frm)
        {
            mainForm = frm;
            this.AddFunction("deleteRuleItem").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(DeleteRuleItem);
            this.AddFunction("unnamedFunction").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(UnnamedFunction);
            this.AddFunction("getOneRuleItem").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(GetOneRuleItem);
            this.AddFunction("getRuleItemConditionTypes").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(GetRuleItemConditionTypes);
            this.AddFunction("getActionTypesWithWX").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(GetActionTypesWithWX);
            this.AddFunction("ruleEditPageLoad").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(RuleEditPageLoad);
            this.AddFunction("choiceAccepter").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(ChoiceAccepter);
            this.AddFunction("showAccepters").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(ShowAccepters);
            this.AddFunction("indexPageLoad").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(IndexPageLoad);
            this.AddFunction("saveSettingBase").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(SaveSettingBase);
            this.AddFunction("saveRuleItem").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(SaveRuleItem);
            this.AddFunction("getSettingSelectLists").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(GetSettingSelectLists);
            this.AddFunction("getAccepters").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(GetAccepters);
            this.AddFunction("openDbContent").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(OpenDbContent);
            this.AddFunction("rulesPageLoad").Execute += new Chromium.Remote.Event.CfrV8HandlerExecuteEventHandler(RulesPageLoad);
        }
        /// <summary>
        /// Loads the reply rule list for the page, using the filter or paging object the page sends
        /// as its first argument.
        /// </summary>
        private void RulesPageLoad(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call with no arguments is ignored silently rather than treated as an error.
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    // The JSON text "null" deserializes to a null JObject, which the next check
                    // turns into a quiet return. JSON that is not an object, such as an array,
                    // makes deserialization throw, and the catch logs it.
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // The closure captures data, so the action works on this call's payload even
                    // when it runs after the handler has returned.
                    UIHelper.Invoke(new Action(delegate
                    {
                        // Formatting.None re-emits the object compactly, for example {"page": 1}
                        // becomes {"page":1}, so WxKF_GetReplyRuleList receives a single-line JSON
                        // string.
                        WxKF_GetReplyRuleList(data.ToString(Formatting.None));
                    }), null, null);
                }
            }
            catch (Exception ex)
            {
                // Logging here keeps a bad payload from reaching the browser callback as an
                // unhandled exception.
                LogHelper.HandleException(ex.ToString());
            }
        }
        /// <summary>
        /// Validates the index page payload before dispatching anything to UIHelper.Invoke.
        /// </summary>
        private void IndexPageLoad(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // A missing "value" key yields null, and Convert.ToString(null) gives an empty
                    // string, so both a missing key and an empty value end the call early.
                    if (string.IsNullOrEmpty(Convert.ToString(data["value"])))
                    {
                        return;
                    }
                    UIHelper.Invoke(new Action(delegate
                    {
                    }), null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.HandleException(ex.ToString());
            }
        }
        /// <summary>
        /// Accepts an accepter query as a JSON object and dispatches through UIHelper.Invoke, like
        /// the other handlers.
        /// </summary>
        private void GetAccepters(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    UIHelper.Invoke(new Action(delegate
                    {
                    }), null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.HandleException(ex.ToString());
            }
        }
        /// <summary>
        /// Takes the base settings object from the page, checked with the same argument and null
        /// rules as the other handlers.
        /// </summary>
        private void SaveSettingBase(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    UIHelper.Invoke(new Action(delegate
                    {
                    }), null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.HandleException(ex.ToString());
            }
        }
        /// <summary>
        /// Receives one edited reply rule as a JSON object and hands it on for saving.
        /// </summary>
        private void SaveRuleItem(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    UIHelper.Invoke(new Action(delegate
                    {
                        // The rule is passed on as compact JSON text rather than as the JObject,
                        // so WxKF_SaveReplyRule does its own parsing of the fields.
                        WxKF_SaveReplyRule(data.ToString(Formatting.None));
                    }), null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.HandleException(ex.ToString());
            }
        }
        /// <summary>
        /// Expects a JSON object argument even though it only requests select list data, so a call
        /// made without arguments does nothing.
        /// </summary>
        private void GetSettingSelectLists(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    UIHelper.Invoke(new Action(delegate
                    {
                    }), null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.HandleException(ex.ToString());
            }
        }
        /// <summary>
        /// Reads the first argument as a JSON object; a payload that is null or not an object stops
        /// the call before UIHelper.Invoke.
        /// </summary>
        private void OpenDbContent(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    UIHelper.Invoke(new Action(delegate
                    {
                    }), null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.HandleException(ex.ToString());
            }
        }
        /// <summary>
        /// Handles the accepter display request, guarded and logged in the same way as
        /// GetAccepters.
        /// </summary>
        private void ShowAccepters(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    UIHelper.Invoke(new Action(delegate
                    {
                    }), null, null);
                }
            }
            catch (Exception ex)
            {
                // Only exceptions raised while parsing or dispatching on this call's path reach
                // this handler.
                LogHelper.HandleException(ex.ToString());
            }
        }
    }
}
