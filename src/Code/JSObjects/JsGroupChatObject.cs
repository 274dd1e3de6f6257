/*
 * Exposes a set of named functions to JavaScript running in the Chromium browser, each wired to a
 * C# handler when the object is constructed. Most handlers read only the first argument, parse it
 * as a JSON object with Json.NET, store it in a per-call state object along with a reference back
 * to this instance, and then start that state object's method through Action.BeginInvoke, so the
 * script call returns before the work finishes. CloseAll and CreateWebChatRoom take no arguments
 * and start a method of this class the same way. GetChatRoom passes the raw first argument as
 * text, and Invite builds an address and hands it straight to HandleExcute2. Handlers that read
 * arguments return without doing anything when none are given.
 */
using Chromium.WebBrowser;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsGroupChatObject : JSObject
    {
        /// <summary>
        /// Stores the settings form in a field of this partial class and registers every handler
        /// under its own C# method name via nameof, so renaming a method also renames the function
        /// the page script must call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal JsGroupChatObject(frmSetting frm)
        {
            this.Fjcmq57PVDl = frm;

            this.AddFunction(nameof(this.CreateWebChatRoom)).Execute += this.CreateWebChatRoom;
            this.AddFunction(nameof(this.CreateGroupResult)).Execute += this.CreateGroupResult;
            this.AddFunction(nameof(this.InviteResult)).Execute += this.InviteResult;
            this.AddFunction(nameof(this.GetChatRoom)).Execute += this.GetChatRoom;
            this.AddFunction(nameof(this.KickOutResult)).Execute += this.KickOutResult;
            this.AddFunction(nameof(this.KickOut)).Execute += this.KickOut;
            this.AddFunction(nameof(this.CloseAll)).Execute += this.CloseAll;
            this.AddFunction(nameof(this.DeleteChatRoomMember)).Execute += this.DeleteChatRoomMember;
            this.AddFunction(nameof(this.Invite)).Execute += this.Invite;
            this.AddFunction(nameof(this.GetUserInfo)).Execute += this.GetUserInfo;
            this.AddFunction(nameof(this.GetChat)).Execute += this.GetChat;
            this.AddFunction(nameof(this.CreateGroup)).Execute += this.CreateGroup;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateGroup(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            var state = new qo();
            state.dex = this;

            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }

            // Parsing happens outside the try block, so malformed JSON throws back to the caller
            // instead of being logged, while a JSON null literal yields a null data value that is
            // still handed on.
            state.data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());

            try
            {
                // BeginInvoke queues the work on a thread-pool thread and returns at once, so this
                // try only catches errors raised while starting it, not errors thrown inside the
                // queued method.
                new Action(state.dey).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Log($"{nameof(this.CreateGroup)} => {ex.ToString()}");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetChat(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            var state = new qr();
            state.dfb = this;

            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }

            // No null check follows, so a JSON null literal reaches the queued method as a null
            // data value.
            state.data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
            new Action(state.dfc).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetUserInfo(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // The whole handler, parsing included, runs inside the try, so malformed JSON is
            // logged rather than thrown back to the script.
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }

                var state = new qt();
                state.dff = this;
                state.data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());

                // A JSON null literal deserializes to null, and the handler stops here instead of
                // scheduling the work.
                if (state.data == null)
                {
                    return;
                }

                new Action(state.dfg).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Log($"{nameof(this.Invite)} => {ex.ToString()}");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Invite(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }

            // Parsing is outside the try, so malformed JSON propagates to the caller rather than
            // being logged.
            var data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
            if (data == null)
            {
                return;
            }

            // A missing key gives null here, and the IndexOf call below then throws inside the
            // try, where the error is only logged.
            string chatRoomName = (string)data["chatRoomName"];
            string newMemberName = (string)data["newMemberName"];

            try
            {
                // Input that already has "&nv=update" or "&region=" counts as a complete address
                // and is passed on unchanged. Anything else is treated as a bare room name and
                // wrapped with the account's credentials. For room "r1" and member "m1" the result
                // is the region.js path followed by
                // "?chatRoomName=r1&newMemberName=m1&accountId=…&sid=…&region=…".
                if (chatRoomName.IndexOf("&nv=update", StringComparison.OrdinalIgnoreCase) == -1 && chatRoomName.IndexOf("&region=", StringComparison.OrdinalIgnoreCase) == -1)
                {
                    // A missing newMemberName is joined as an empty string, since string.Join
                    // treats null elements as empty.
                    chatRoomName = string.Join("", new[] {
                        FileCache.GetJsFile("region.js"),
                        "?chatRoomName=",
                        chatRoomName,
                        "&newMemberName=",
                        newMemberName,

                        "&accountId=",
                        Config.AccountID.ToString(),

                        "&sid=",
                        Config.SID.ToString(),

                        "&region=",
                        Config.OperatorID.ToString()});
                }

                // Called directly on the handler's thread rather than through BeginInvoke, so the
                // script call does not return until this call does.
                HandleExcute2(chatRoomName);
            }
            catch (Exception ex)
            {
                Log($"{nameof(this.Invite)} => {ex.ToString()}");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseAll(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // Any arguments from the script are ignored; the method is started on a thread-pool
            // thread and the handler returns immediately.
            new Action(this.EPJmqDdRIMn).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateWebChatRoom(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // Ignores its arguments and returns without waiting, like CloseAll.
            new Action(this.OWHmqb3y1pM).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetChatRoom(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            var state = new qx();
            state.dfn = this;

            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }

            // The first argument is passed as its ToString text without JSON parsing, so a number
            // from the script arrives as its string form.
            state.id = ((object[])e.Arguments)[0].ToString();
            new Action(state.dfo).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InviteResult(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            var state = new ra();
            state.dfr = this;

            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }

            // There is no try block, so a parse error propagates to the caller, and a JSON null
            // literal is passed on as a null result.
            state.result = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
            new Action(state.dfs).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateGroupResult(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            var state = new qg();
            state.deh = this;

            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }

            // Same pattern as InviteResult: parse errors propagate and a null result is still
            // scheduled.
            state.result = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
            new Action(state.dei).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void KickOutResult(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            var state = new qi();
            state.del = this;

            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }

            // Same pattern as InviteResult: parse errors propagate and a null result is still
            // scheduled.
            state.result = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
            new Action(state.dem).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void KickOut(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            var state = new qk();
            state.dep = this;

            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }

            state.data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());

            // A JSON null literal deserializes to null, and the handler stops here instead of
            // scheduling the work.
            if (state.data == null) return;

            new Action(state.deq).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteChatRoomMember(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            var state = new qm();
            state.det = this;

            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }

            state.data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());

            // As in KickOut, a null payload ends the call before any work is queued.
            if (state.data == null) return;

            new Action(state.deu).BeginInvoke(null, null);
        }
    }
}
