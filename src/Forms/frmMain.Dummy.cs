/*
 * Handles chat events: each handler resolves a ChatContext from a context key through
 * bbY7jbEuudlbirhTl4l, gathers what it needs, stores it in fields of a nested-class instance and
 * passes that instance's method as an Action to mTQlt3P6POw8gDjKnHt or V9vgT9bKvseWwcEL4OC. The
 * fields must be filled before the Action is created, because the queued method reads them later.
 * GetOperatorDictionary builds an operator id to name map from the '|'-separated FriendlyObjects
 * setting, and both RefreshOperatorFilter and RefreshChatList hand its result to queued work.
 * Every handler with a try block passes a caught exception's text to F7sm8EbW4GJFNB0lYwm instead
 * of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Net.HtmlUI;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Turns a numeric id into a string through I39m704EPVs; every fixed string in these
        /// handlers comes from here, so a changed id changes the text used.
        /// </summary>
        private static string YWkW2QbMVnCLDVA9Ewc(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnReceiveMessage(WXMsg msg, string contextKey)
        {
            // The message instance keeps both this form and the incoming msg; state.chl links to
            // it so the queued chm can reach both.
            frmMain.ek message = new frmMain.ek();
            message.chk = this;
            message.msg = msg;
            try
            {
                frmMain.el state = new frmMain.el();
                state.chl = message;
                // An unknown context key ends the handler quietly and queues nothing.
                ChatContext context = (ChatContext)bbY7jbEuudlbirhTl4l(contextKey);
                if (context == null)
                {
                    return;
                }
                state.user = null;
                // The user is looked up in the context by a value taken from the message; the as
                // cast gives null for a non-WXUser result, which also ends the handler.
                state.user = mKx4AEEWdOd35MQfHI1(context, Do9rNuEGWY0gTXIsk1o(state.chl.msg)) as WXUser;
                if (state.user == null)
                {
                    return;
                }
                state.chatting = false;
                // Chatting becomes true only when AUWLdGPQbr3pIQ3pJfG returns 0 for the current
                // selection against the value built from contextKey, a fixed string and the same
                // message value used for the user lookup.
                bool isCurrent = AUWLdGPQbr3pIQ3pJfG(AppGlobal.CurrentSelected, qexUrSbOfL1bfqWcRfl(contextKey, YWkW2QbMVnCLDVA9Ewc(21948), Do9rNuEGWY0gTXIsk1o(state.chl.msg))) == 0;
                if (isCurrent)
                {
                    state.chatting = true;
                }
                // The Action is created only after user and chatting are set, since chm reads them
                // when it runs.
                mTQlt3P6POw8gDjKnHt(this, new Action(state.chm));
            }
            catch (Exception ex)
            {
                F7sm8EbW4GJFNB0lYwm(YSiWkmbLwEH68xtPYdt(YWkW2QbMVnCLDVA9Ewc(22110), ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogChatListMessage(string message)
        {
            try
            {
                // Passes two values to d0km9DE7RHBpRVlZ1OC: one built from this form through three
                // calls plus a fixed string, and the message placed between two fixed strings;
                // LogReceiverInfo uses the same first value.
                d0km9DE7RHBpRVlZ1OC(HAixpBE8vm93RL35UAo(PWEx1yPzVomskKLh2Dy(rUKV65bIhaVgdwvvrCc(this)), YWkW2QbMVnCLDVA9Ewc(19286)), qexUrSbOfL1bfqWcRfl(YWkW2QbMVnCLDVA9Ewc(22174), message, YWkW2QbMVnCLDVA9Ewc(8526)));
            }
            catch (Exception ex)
            {
                F7sm8EbW4GJFNB0lYwm(YSiWkmbLwEH68xtPYdt(YWkW2QbMVnCLDVA9Ewc(22218), ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnGroupContactsChanged(string contextKey)
        {
            try
            {
                // Only the wuser and wfriend selection kinds lead to any work; with any other kind
                // the call does nothing.
                if (AppGlobal.CurrentSelectedKind == EnumSelectedKind.wuser || AppGlobal.CurrentSelectedKind == EnumSelectedKind.wfriend)
                {
                    frmMain.em state = new frmMain.em();
                    state.chn = this;
                    List<FriendGroupItem> groups = null;
                    ChatContext context = (ChatContext)bbY7jbEuudlbirhTl4l(contextKey);
                    if (context != null)
                    {
                        groups = context.Get_GroupContacts();
                    }
                    // Groups stay null when the context is missing or Get_GroupContacts returns
                    // null, and then nothing is queued; an empty list still goes on.
                    if (groups == null)
                    {
                        return;
                    }
                    state.data = new JObject();
                    // The JObject gets two entries, one derived from contextKey and one from the
                    // groups list, before cho is queued to read state.data.
                    fiFISYbv4UkgLj0tKhr(state.data, YWkW2QbMVnCLDVA9Ewc(22268), KELd6vEkBIu2e70PuPv(contextKey));
                    fiFISYbv4UkgLj0tKhr(state.data, YWkW2QbMVnCLDVA9Ewc(22278), n53qkOErjC8sMi5O5GZ(groups));
                    mTQlt3P6POw8gDjKnHt(this, new Action(state.cho));
                }
            }
            catch (Exception ex)
            {
                F7sm8EbW4GJFNB0lYwm(YSiWkmbLwEH68xtPYdt(YWkW2QbMVnCLDVA9Ewc(22294), ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnChatListChanged(string contextKey)
        {
            // Only a setting of exactly 1 queues KqBZTcyroJ; any other value makes the call do
            // nothing.
            if (Config.UserSetting.WeChatSyncChatlist == 1)
            {
                V9vgT9bKvseWwcEL4OC(new Action(KqBZTcyroJ), null, null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogReceiverInfo(string contextKey, WXUser user, int mode = 0)
        {
            try
            {
                if (user == null)
                {
                    return;
                }
                // The context is fetched only as a check: a missing context stops the write even
                // though the context is not used further.
                ChatContext context = (ChatContext)bbY7jbEuudlbirhTl4l(contextKey);
                if (context == null)
                {
                    return;
                }
                // Mode 0, the default, writes the user through IvQvDqbfoNoeFQvXdQH with
                // Formatting.None, so the text carries no indentation; any other mode writes the
                // result of B5cKU1EDWj4ttIpJLj5 with a different fixed prefix and suffix.
                if (mode == 0)
                {
                    d0km9DE7RHBpRVlZ1OC(HAixpBE8vm93RL35UAo(PWEx1yPzVomskKLh2Dy(rUKV65bIhaVgdwvvrCc(this)), YWkW2QbMVnCLDVA9Ewc(19286)), qexUrSbOfL1bfqWcRfl(YWkW2QbMVnCLDVA9Ewc(22364), IvQvDqbfoNoeFQvXdQH(EUqvxNEFTr808iCbYlw(user), Formatting.None), YWkW2QbMVnCLDVA9Ewc(702)));
                }
                else
                {
                    d0km9DE7RHBpRVlZ1OC(HAixpBE8vm93RL35UAo(PWEx1yPzVomskKLh2Dy(rUKV65bIhaVgdwvvrCc(this)), YWkW2QbMVnCLDVA9Ewc(19286)), qexUrSbOfL1bfqWcRfl(YWkW2QbMVnCLDVA9Ewc(22408), B5cKU1EDWj4ttIpJLj5(user), YWkW2QbMVnCLDVA9Ewc(8526)));
                }
            }
            catch (Exception ex)
            {
                F7sm8EbW4GJFNB0lYwm(YSiWkmbLwEH68xtPYdt(YWkW2QbMVnCLDVA9Ewc(22468), ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLogout()
        {
            try
            {
                // The handler adds no work of its own; it only passes qfuZLDQ1wo to
                // mTQlt3P6POw8gDjKnHt, the same call used by OnReceiveMessage.
                mTQlt3P6POw8gDjKnHt(this, new Action(qfuZLDQ1wo));
            }
            catch (Exception ex)
            {
                F7sm8EbW4GJFNB0lYwm(YSiWkmbLwEH68xtPYdt(YWkW2QbMVnCLDVA9Ewc(22526), ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFrontMessage(string message)
        {
            try
            {
                // The message argument is not passed on; XwmZdewG6T is queued with no input from
                // it.
                mTQlt3P6POw8gDjKnHt(this, new Action(XwmZdewG6T));
            }
            catch (Exception ex)
            {
                F7sm8EbW4GJFNB0lYwm(YSiWkmbLwEH68xtPYdt(YWkW2QbMVnCLDVA9Ewc(22588), ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginFirstBackgroundWork()
        {
            // Passes xu1Z4ieGAv and two nulls to V9vgT9bKvseWwcEL4OC.
            V9vgT9bKvseWwcEL4OC(new Action(xu1Z4ieGAv), null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginSecondBackgroundWork()
        {
            V9vgT9bKvseWwcEL4OC(new Action(MoSZFMiM2Z), null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshOperatorFilter()
        {
            frmMain.er state = new frmMain.er();
            state.chv = this;
            // The dictionary is built here, before the Action exists, and may be null in list
            // style 0; chw must cope with that.
            state.dics = GetOperatorDictionary();
            V9vgT9bKvseWwcEL4OC(new Action(state.chw), null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<long, string> GetOperatorDictionary()
        {
            Dictionary<long, string> operators = null;
            // List style 0 yields a map only when extra operators are configured and allowed; any
            // other style always yields a map with built-in entries.
            if (WCClient.Properties.Settings.Default.ChatListStyle == 0)
            {
                // Without FriendlyObjects text or the k29 permission, style 0 returns null.
                if (!string.IsNullOrEmpty(Config.UserSetting.FriendlyObjects) && Code.PermissionHelper.CheckPermission(Config.Permission, Code.EnumOperatorPermission.k29))
                {
                    string[] ids = Config.UserSetting.FriendlyObjects.Split(new char[1] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length != 0)
                    {
                        operators = new Dictionary<long, string>();
                        int id = 0;
                        OperatorItem item = null;
                        // The current operator goes in first, so the ContainsKey check below drops
                        // its id if it is also configured.
                        operators.Add(Config.OperatorID, GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq.r8w0ud11yW());
                        foreach (string text in ids)
                        {
                            id = CheckData.Check_Int(text);
                            // Ids that parse to 0 or less and repeated ids are skipped, and the
                            // first occurrence keeps its name.
                            if (id > 0 && !operators.ContainsKey(id))
                            {
                                // An id equal in text to Config.RobotID takes the robot's name and
                                // skips the cache lookup.
                                if (string.Compare(id.ToString(), Config.RobotID) == 0)
                                {
                                    operators.Add(id, Config.RobotName);
                                }
                                else
                                {
                                    // Other ids are looked up in the operator cache under a fixed
                                    // prefix plus the id; an id not found is left out.
                                    item = OperatorCacheManager.GetCacheModel<OperatorItem>(string.Concat(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(22644), id.ToString()), "");
                                    if (item == null)
                                    {
                                        continue;
                                    }
                                    operators.Add(id, item.operatorname);
                                }
                            }
                        }
                        // Only the current operator left means no extra names, so null is
                        // returned; for example "5|5|7" with 7 not cached gives two entries and is
                        // kept, while "7" alone gives null.
                        if (!(operators.Count > 1))
                        {
                            operators = null;
                        }
                    }
                }
            }
            else
            {
                operators = new Dictionary<long, string>();
                int id = 0;
                OperatorItem item = null;
                // Key 0 goes in first. A key already present keeps the entry added first under it.
                operators.Add(0, GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq.ha4QTMyGsS());
                // When OperatorID is 0, key 0 is already taken and the current operator gets no
                // separate entry.
                if (!operators.ContainsKey(Config.OperatorID)) operators.Add(Config.OperatorID, GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq.r8w0ud11yW());
                if (!string.IsNullOrEmpty(Config.UserSetting.FriendlyObjects) && Code.PermissionHelper.CheckPermission(Config.Permission, Code.EnumOperatorPermission.k29))
                {
                    string[] ids = Config.UserSetting.FriendlyObjects.Split(new char[1] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length != 0)
                    {
                        foreach (string text in ids)
                        {
                            id = CheckData.Check_Int(text);
                            // Key 0 and the current operator are already present here, so
                            // configured ids matching them are ignored.
                            if (id > 0 && !operators.ContainsKey(id))
                            {
                                if (string.Compare(id.ToString(), Config.RobotID) == 0)
                                {
                                    operators.Add(id, Config.RobotName);
                                }
                                else
                                {
                                    item = OperatorCacheManager.GetCacheModel<OperatorItem>(string.Concat(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(22644), id.ToString()), "");
                                    if (item == null)
                                    {
                                        continue;
                                    }
                                    operators.Add(id, item.operatorname);
                                }
                            }
                        }
                    }
                }
                // Keys 1 and 2 are added last, unless a configured operator or the current
                // operator already used 1 or 2.
                if (!operators.ContainsKey(1)) operators.Add(1, GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq.sG9QdgSbkI());
                if (!operators.ContainsKey(2)) operators.Add(2, GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq.aBdQFly75t());
            }
            // Null is possible only from the style-0 branch; the other branch always returns at
            // least key 0.
            return operators;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshChatList()
        {
            frmMain.et state = new frmMain.et();
            state.chz = this;
            // Same flow as RefreshOperatorFilter, but the dictionary is stored on this instance
            // and cia is the method queued.
            state.dics = GetOperatorDictionary();
            V9vgT9bKvseWwcEL4OC(new Action(state.cia), null, null);
        }
    }
}
