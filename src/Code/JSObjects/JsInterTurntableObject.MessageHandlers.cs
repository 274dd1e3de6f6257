/*
 * Forwards message-manager events to a hosted browser page. The constructor subscribes four
 * handlers to WcThreadMessageManager. Each handler wraps its event data in a JObject tagged with a
 * "Cmd" notification name. SendMessageToWebBrowser turns every payload into a script call in the
 * page, and events that arrive while WebBrowserExt is null are dropped.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace WCClient.Code.JSObjects
{
    public partial class JsInterTurntableObject : JSObject
    {
        public JsInterTurntableObject()
        {
            // Each new instance registers its own set of handlers as soon as it is constructed.
            WcThreadMessageManager.AddNewMsgerHandler(OnChatMessageLoopa);
            WcThreadMessageManager.AddReMoveMessageHandler(OnMessageRemover);
            WcThreadMessageManager.RefreshCacheHandler += OnReflushcacheShow;
            WcThreadMessageManager.SetValueMessageHandler += OnSetValueMessage;
        }

        public void OnSetValueMessage(string key, object value) {
            SendMessageToWebBrowser(new JObject()
                            {
                                {"Cmd",WCClient.Code.Jscript.JScriptManager.NotificationMethodName.JSProcoolHandel},
                                {"Key",key},
                                {"Value",JToken.FromObject(value)}
                            });
        }


        public void OnChatMessageLoopa(long messageId, string talkerId, WeChatMessageType messageType, string time, string content, bool isHistory, List<string> extraList, long messageSvrid)
        {
            // If the id is not positive or the talker is empty, the page still gets an add
            // command, with the literal "{}" as its message.
            string value = "{}";
            if (messageId > 0 && !string.IsNullOrEmpty(talkerId))
            {
                // The item becomes text here, so ChatMessage reaches the page as a JSON string
                // nested inside the outer JSON, not as an object.
                value = new Model.WebMessageItem()
                {
                    MessageId = messageId,
                    MessageSvrid = messageSvrid,
                    TalkerId = talkerId,
                    Type = messageType,
                    MySelf = false,
                    Time = time,
                    Content = content,
                }.JSONSerialize();
            }
            SendMessageToWebBrowser(new JObject()
                            {
                                {"Cmd",WCClient.Code.Jscript.JScriptManager.NotificationMethodName.JSChatAddHandler},
                                {"ChatMessage",value},
                                {"isHis",isHistory}
                            });
        }


        /// <summary>
        /// Only the message id is sent to the page; the other parameters are not used.
        /// </summary>
        public void OnMessageRemover(long messageId, string talkerId, WeChatMessageType messageType, string time, string content)
        {
            SendMessageToWebBrowser(new JObject()
                            {
                                {"Cmd",WCClient.Code.Jscript.JScriptManager.NotificationMethodName.JSChatRemover},
                                {"MessageId",messageId}
                            });
        }


        public void OnReflushcacheShow()
        {
            SendMessageToWebBrowser(new JObject()
                            {
                                {"Cmd",WCClient.Code.Jscript.JScriptManager.NotificationMethodName.JSReflushCacheShow}
                            });
        }

        private void SendMessageToWebBrowser(params JObject[] msgs)
        {
            // Because of params, the page always receives an array: one message becomes
            // [{"Cmd":...}]. StringEnumConverter writes enum values as their names, not numbers.
            string msgStr = Newtonsoft.Json.JsonConvert.SerializeObject(msgs,
           Newtonsoft.Json.Formatting.None,
            new Newtonsoft.Json.JsonConverter[] { new Newtonsoft.Json.Converters.StringEnumConverter() });

            // The JSON array is valid script as written, so it is passed unquoted, as in
            // Name([...]).
            msgStr = WCClient.Code.Jscript.JScriptManager.NotificationMethodName.SendPendingMessagesCommandName
                + "(" + msgStr + ")";
            // Serialization has already run by this point, so that work is done even when no
            // browser is attached.
            if (WebBrowserExt == null) return;
            WebBrowserExt.ExecuteJavascript(msgStr);
        }
    }

}
