using System;
using System.Text.RegularExpressions;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Services;


namespace WCClient.Code.WeiXin.Models
{
    public partial class WXUser
    {
        private sealed partial class MsgTask
        {
            private static string k8bknSoMrsRXxbxs21Ga(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
            public WXUser user;
            public WXMsg msg;

            /// <summary>
            /// 发送消息，失败时通知发送结果
            /// </summary>
            internal void SendMsg()
            {
                ChatService service = (ChatService)GlobalService.GetService(user.Owner);
                string svrMsgId = string.Empty;
                bool sent = service.SendMsg(msg.Content, msg.FromUserName, msg.ToUserName, msg.Type, msg.MsgId, ref svrMsgId);
                // Status 1 marks a sent message and 5 a failed one; the same 5 is passed to the
                // failure handler and the application report.
                msg.Status = sent ? 1 : 5;
                if (sent)
                {
                    // The server id is stored only on success, so a failed message keeps its
                    // previous SvrMsgId.
                    msg.SvrMsgId = svrMsgId;
                    return;
                }
                // Both the failure event and the application report happen only when this handler
                // is set.
                if (user.msgSentResultHandler != null)
                {
                    user.msgSentResultHandler.Invoke(msg, 5);
                    // Falls back to Owner when Uin is null or empty.
                    WeiXinApp.Instance.TelsaRenMsgSentResult(msg, 5, string.IsNullOrEmpty(user.Uin) ? user.Owner : user.Uin);
                }
            }

            /// <summary>
            /// 同步消息
            /// </summary>
            internal void SyncMsg()
            {
                try
                {
                    ChatContext context = (ChatContext)GlobalContext.GetChatContext(user.Owner);
                    // Nothing is queued without a chat context or either user name.
                    if (context == null || string.IsNullOrEmpty(user.UinUserName) || string.IsNullOrEmpty(context.me.UinUserName))
                    {
                        return;
                    }

                    SyncWXMsg syncMsg = new SyncWXMsg();
                    Yy726MooQgl3nJpiAID6(syncMsg, 0);
                    fucqQLoo48QcR7jPkJMy(syncMsg, msg.MsgId);
                    gPtyPcoonrkvVX6DKjjl(syncMsg, msg.Content);
                    aSIaZQoovHqIgqqVUhxt(syncMsg, OIdirfooXt3jAOj2p7j8(msg).Ticks);
                    RfpORpoofXhuEGfrl0El(syncMsg, msg.Type);
                    clFnB1oo66THsaXijPV2(syncMsg, user.Owner);
                    sALcEgoozK8DUQcvg4cy(syncMsg, user.SyncUser);
                    rU2lWToM78hbTK0fJKIs(syncMsg, IITqQCoM8ouTjj1cGbQY(msg));

                    // Type 1 keeps the content. Types 10000 and 10002 keep it after a
                    // case-insensitive regex removal. Type 49 with value 2000 keeps it too. Every
                    // other type is sent with empty content.
                    if (msg.Type != 1)
                    {
                        if (msg.Type == 10000 || msg.Type == 10002)
                        {
                            gPtyPcoonrkvVX6DKjjl(syncMsg, KsbxLloMTpBPa1mXN4HZ(msg.Content, k8bknSoMrsRXxbxs21Ga(80504), "", RegexOptions.IgnoreCase));
                        }
                        else if (!(msg.Type == 49 && IITqQCoM8ouTjj1cGbQY(msg) == 2000))
                        {
                            gPtyPcoonrkvVX6DKjjl(syncMsg, "");
                        }
                    }

                    bqVEANoMMr1uxOa8yCKj(P0C1VDoMoGkI8uAnec5b(), syncMsg);
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so a failed sync never reaches the caller.
                    knfoMsoMaeMwJyouMETy(OHubXqoMV8d9JN7IYAE1(k8bknSoMrsRXxbxs21Ga(389132), ex.ToString()));
                }
            }
        }
    }
}
