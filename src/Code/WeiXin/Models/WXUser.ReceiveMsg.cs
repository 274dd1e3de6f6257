/*
 * ReceiveMsg takes an incoming WXMsg for this contact, copies it into a SyncWXMsg and passes that
 * copy on. It stops early when there is no chat context, either Uin is empty, or the sender is
 * listed in _msgIds. It then stores the message, updates LastMsgTime and notifies
 * msgRecvedHandler. For one-to-one text or voice messages in robot mode it also builds a reply,
 * may send a one-time greeting first, and sends the reply in the background. Room messages may go
 * on to npJiVfO72W and MIgiD5oTjV.
 */
namespace WCClient.Code.WeiXin.Models
{
    using System;
    using System.Text.RegularExpressions;
    using WCClient;
    using WCClient.Code;
    using WCClient.Code.WeiXin.Services;

    public partial class WXUser
    {
        /// <summary>
        /// Looks up a string by its numeric id; every pattern, placeholder and prefix literal in
        /// ReceiveMsg comes from here.
        /// </summary>
        private static string NrKaUM79uwvwQkxZ4W8c(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
        public void ReceiveMsg(WXMsg msg)
        {
            ChatContext context = ChatContext.GetInstance(this.Owner);
            // This check comes before setRobotType, so a message rejected here is left unchanged.
            if (context == null || string.IsNullOrEmpty(this.UinUserName) || string.IsNullOrEmpty(context.me.Uin))
            {
                return;
            }
            msg.setRobotType(1);
            try
            {
                // The lookup uses the sender name, not a message id, so every message from a
                // listed sender is dropped without being stored or handled.
                bool blocked = this._msgIds.Contains(msg.getFromUser());
                if (blocked)
                {
                    return;
                }
                SyncWXMsg message = new SyncWXMsg();
                SW2G1y7lppQL0uTo8yiq(message, 1);
                SVeaGW7l2Y9DZBqLtiNi(message, msg.getFromUser());
                message.Content = msg.getTextContent();
                Bgnfn57l9w12CNqpcb9t(message, msg.getCreateTime().Ticks);
                DIhsx77lyRgjCT1VO4pj(message, msg.getMsgType());
                W5CsIG7ll12x7CkCs5RJ(message, this.Owner);
                GMmYO07lUijcHPhuCweO(message, this.SyncUser);
                gZ6ib47lii3WgVXS7v2B(message, Y2CGaS7yJdnZeEmiDbir(msg));
                // Runs only when the TIa5rE79lAYHbTw6NH3F test on ViidcW7lsoVswnGW8jWM(msg) holds
                // and GroupMembers is not empty. The pattern's first capture group is then used as
                // a member key.
                if (TIa5rE79lAYHbTw6NH3F(ViidcW7lsoVswnGW8jWM(msg), NrKaUM79uwvwQkxZ4W8c(21954)) && this.GroupMembers.Count > 0)
                {
                    string empty = string.Empty;
                    Match match = Regex.Match(msg.getTextContent(), NrKaUM79uwvwQkxZ4W8c(21962), RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        empty = match.Groups[1].Value;
                        // The pattern is stripped only from the copy's Content, so msg keeps its
                        // original text.
                        message.Content = Regex.Replace(msg.getTextContent(), NrKaUM79uwvwQkxZ4W8c(21962), "", RegexOptions.IgnoreCase);
                        message.Content = message.Content.Replace(NrKaUM79uwvwQkxZ4W8c(22040), NrKaUM79uwvwQkxZ4W8c(22046));
                    }
                    // If the captured key is not in GroupMembers, the sender fields stay unchanged
                    // even though the content was already stripped.
                    if (!string.IsNullOrEmpty(empty) && this.GroupMembers.ContainsKey(empty))
                    {
                        iJQkoo7lFHm1Z24NDvPE(message, DJsPN77yxDRwQVZVeW7m(this.GroupMembers[empty]));
                        JAYbuA7lYVFTpgSiGAr8(msg, y8qeJY7lDhUoXmnCoAH6(message));
                    }
                }
                // Types 10000 and 10002 keep their text with the pattern removed. Type 49 keeps
                // the copied text only when Y2CGaS7yJdnZeEmiDbir returns 2000. Every other
                // non-text type gets empty content.
                if (msg.getMsgType() != 1)
                {
                    if (msg.getMsgType() == 10000 || msg.getMsgType() == 10002)
                    {
                        message.Content = Regex.Replace(msg.getTextContent(), NrKaUM79uwvwQkxZ4W8c(80504), "", RegexOptions.IgnoreCase);
                    }
                    else if (msg.getMsgType() != 49 || Y2CGaS7yJdnZeEmiDbir(msg) != 2000)
                    {
                        message.Content = "";
                    }
                }
                GUHqKo7ljasWxiqMEEy6(MlH8Q47lBYP6KjBRt0Pl(), message);
                this.AddMsgToALL(msg);
                this.LastMsgTime = msg.getCreateTime();
                if (this.msgRecvedHandler != null)
                {
                    this.msgRecvedHandler(msg);
                }
                // The Owner is used as the key when this contact has no Uin.
                ty9dnZ7lnGTlEGLv7re0(IBqCc27l4vRYkC8dxU8N(), msg, string.IsNullOrEmpty(this.Uin) ? this.Owner : this.Uin);

                // Automatic replies go only to one-to-one text (1) or voice (34) messages with
                // non-empty text, and only to contacts that are neither brand nor room contacts,
                // with robot mode turned on.
                if ((msg.getMsgType() == 1 || msg.getMsgType() == 34)
                    && !string.IsNullOrEmpty(msg.getTextContent())
                    && !this.isBrandContact
                    && !this.isRoomContact()
                    && context.me.RobotMode)
                {
                    WXMsg answer = new WXMsg();
                    answer.setFrom(context.me.UserName);
                    nWem8f7lvvZinFmOG8Wc(answer, false);
                    answer.setCaseSensitive(this.UserName);
                    answer.setIsSend(1);
                    answer.setCreateTime(DateTime.Now);
                    answer.setMsgID(DateTime.Now.Ticks.ToString());
                    KfS26Z7U7wSM3NBEmX2D(answer, 0);
                    C0jKRR7UrUA7JMYaKhA6(answer, 1);
                    // The first message after RobotReceived is cleared resets both counters. It
                    // also sends the greeting, with its placeholder replaced by Config.RobotName,
                    // through SendMsg before the reply goes out.
                    if (!this.RobotReceived)
                    {
                        this.NoAnswerCount = 0;
                        this.SoundAnswerCount = 0;
                        this.RobotReceived = true;
                        if (!string.IsNullOrEmpty(ko5Ne17UTYstgfiHME7p()))
                        {
                            WXMsg data = new WXMsg();
                            data.setFrom(context.me.UserName);
                            nWem8f7lvvZinFmOG8Wc(data, false);
                            data.setCaseSensitive(this.UserName);
                            data.setIsSend(1);
                            data.setCreateTime(DateTime.Now);
                            data.setMsgID(DateTime.Now.Ticks.ToString());
                            KfS26Z7U7wSM3NBEmX2D(data, 0);
                            data.setTextContent(ko5Ne17UTYstgfiHME7p().Replace(NrKaUM79uwvwQkxZ4W8c(108736), Config.RobotName));
                            C0jKRR7UrUA7JMYaKhA6(data, 1);
                            this.SendMsg(data, false);
                        }
                    }
                    if (msg.getMsgType() == 34)
                    {
                        answer.setTextContent(nlBVWW7UM7f2oAkvxhOx());
                        nWem8f7lvvZinFmOG8Wc(msg, true);
                        this.SoundAnswerCount++;
                        // When YB8Jqy7UVOSvZvYWFRVG() returns 1, only the first voice reply is
                        // sent. For example, a second voice message raises SoundAnswerCount to 2,
                        // which is greater than 1, so the reply text is cleared.
                        if (YB8Jqy7UVOSvZvYWFRVG() == 1 && this.SoundAnswerCount > 1)
                        {
                            answer.setTextContent("");
                        }
                    }
                    else
                    {
                        // Works like the voice case: the counter is raised before the check, so
                        // when the mode is 1 the second text message gets no reply.
                        this.NoAnswerCount++;
                        answer.setTextContent(kNAOZY7ULKKYZsRnaLbD());
                        nWem8f7lvvZinFmOG8Wc(msg, false);
                        if (YB8Jqy7UVOSvZvYWFRVG() == 1 && this.NoAnswerCount > 1)
                        {
                            answer.setTextContent("");
                        }
                    }
                    ChatService service = (ChatService)c7StF779grLFytDRnRBf(this.Owner);
                    if (service != null)
                    {
                        sB94Ke7URALEoRrBch4u(service, context.me.UserName, this.UserName);
                    }
                    if (!string.IsNullOrEmpty(answer.getTextContent()))
                    {
                        // The reply goes out through an asynchronous delegate call, so ReceiveMsg
                        // does not wait for it, and exceptions thrown by SendRobotAnswer never
                        // reach the catch below.
                        Action reply = () => this.SendRobotAnswer(context, answer);
                        reply.BeginInvoke(null, null);
                    }
                }

                // Room text messages are forwarded only when this user owns the room and
                // sKy7cj7US5gjaJPund3j() returns a non-empty value.
                if (msg.getMsgType() == 1
                    && !string.IsNullOrEmpty(msg.getTextContent())
                    && this.isRoomContact()
                    && this.IsOwner == 1
                    && !string.IsNullOrEmpty(sKy7cj7US5gjaJPund3j()))
                {
                    npJiVfO72W(msg, context, (string)ViidcW7lsoVswnGW8jWM(msg));
                }
                if ((msg.getMsgType() == 1 || msg.getMsgType() == 10000)
                    && this.isRoomContact()
                    && !string.IsNullOrEmpty(LlC8tU7U1CuwUhvgLk5C()))
                {
                    MIgiD5oTjV(msg, context);
                }
            }
            catch (Exception exception)
            {
                // Any failure after setRobotType ends up here. The prefixed exception text is
                // passed on and nothing is rethrown, so the remaining steps are skipped.
                xIfe2d79ejg1IxkHw5YL(NrKaUM79uwvwQkxZ4W8c(108754) + exception.ToString());
            }
        }
    }
}
