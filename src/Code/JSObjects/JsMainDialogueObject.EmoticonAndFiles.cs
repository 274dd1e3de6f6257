/*
 * Handles calls from page JavaScript for emoticons, contact choosing, message files, operator
 * removal and file sending. Each handler ignores a call without arguments. Otherwise it reads its
 * first argument as either a JSON object or a plain string, and then either passes the values to
 * mainform or works on the session and operator caches and on the chat contexts held by AppGlobal.
 * Replies reach the page as script run through mainform.evaluateJavascript or run directly in the
 * frame named "contacts". Chat identifiers of the form "cachekey|name" are split on the pipe to
 * find the chat context and then the contact inside it.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.WeiXin;
using WCClient.Code.Models;
using System.Web;


namespace WCClient.Code.JSObjects
{
    public partial class JsMainDialogueObject : JSObject
    {
        /// <summary>
        /// Reads md5, Size and Emojitype from a JSON object and asks mainform to download the
        /// emoticon.
        /// </summary>
        private void emoticonShowWindow(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length != 0)
            {
                var obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (obj == null)
                {
                    return;
                }
                // Convert.ToString turns a missing md5 token into an empty string, so the check
                // below ends the call. A missing Emojitype becomes 0, because Convert.ToInt32 maps
                // null to zero.
                var md5 = Convert.ToString(obj["md5"]);
                var Size = Convert.ToString(obj["Size"]);
                var type = Convert.ToInt32(obj["Emojitype"]);
                if (string.IsNullOrEmpty(md5))
                {
                    return;
                }

                mainform.DownloadEmoji(md5, Size, type);
            }
        }



        /// <summary>
        /// Builds the data for the contact chooser of one chat. The session is looked up under
        /// "CHAT_" plus the key, so key "abc" is read from "CHAT_abc". The operator list is then
        /// filtered by the session's chat type, and the group list is fetched with a null first
        /// argument.
        /// </summary>
        private void chooseContactLists(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                string cachekey;
                SessionItem si;
                string type;
                List<OperatorItem> list;
                List<OperatorGroupItem> grouplist;

                JObject resultFunc;

                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    cachekey = (string)(e.Arguments[0]);
                    si = SessionCacheManager.GetCacheModel<SessionItem>($"CHAT_{cachekey}", "");
                    // When the session is no longer cached, the contact is removed from the
                    // "contacts" frame instead. JsonConvert.ToString turns the key into a quoted,
                    // escaped JavaScript string literal.
                    if (si == null)
                    {
                        mainform.chromiumWebBrowser.Browser.GetFrame("contacts").ExecuteJavaScript("window.removeContact(" + JsonConvert.ToString(cachekey) + ")", null, 0);
                        return;
                    }
                    type = si.ChatType.ToString();
                    list = OperatorCacheManager.GetCacheList<OperatorItem>(type, "");

                    //加入分组
                    grouplist = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");

                    resultFunc = new JObject();

                    resultFunc.Add("data", cachekey);
                    // The lists and Me are each serialized to a JSON string and stored as string
                    // values, so the page receives them as text nested in the outer object.
                    resultFunc.Add("Opearlist", JsonConvert.SerializeObject(list));
                    resultFunc.Add("Grouplist", JsonConvert.SerializeObject(grouplist));
                    resultFunc.Add("Me", JsonConvert.SerializeObject(si.Me));


                    // Formatting.None keeps the whole object on one line inside the script call.
                    mainform.evaluateJavascript($"window.initChooseContacts({resultFunc.ToString(Newtonsoft.Json.Formatting.None)})");
                }

            }
            catch (Exception exp)
            {

                // Any exception raised while building or sending the data is logged, and the call
                // returns with no reply to the page.
                LogHelper.Error(exp);
            }
        }

        /// <summary>
        /// Passes the first argument, taken as a file path, to mainform.openMsgFile with no checks
        /// of its own.
        /// </summary>
        private void openMsgFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length != 0)
            {
                string path = (string)(e.Arguments[0]);
                mainform.openMsgFile(path);
            }
        }

        private void updateOpeartor(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    var obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    // ChatId is expected as "cachekey|userName", and the NickName field carries
                    // the numeric EnumSelectedKind rather than a name.
                    string tp = obj["ChatId"].ToString();
                    var kind = (EnumSelectedKind)Convert.ToInt32(obj["NickName"]);
                    if (kind == EnumSelectedKind.wchat)
                    {
                        string[] temp = tp.Split('|');
                        // If the entry being removed is the current selection, the selection is
                        // cleared first.
                        if (string.Compare(tp, AppGlobal.CurrentSelected) == 0)
                        {
                            AppGlobal.CurrentSelected = string.Empty;
                        }
                        // A ChatId without a pipe leaves temp with one element, so reading temp[1]
                        // throws and the catch below logs it.
                        string cachekey = temp[0];
                        string userName = temp[1];
                        var chatcontext = (ChatContext)AppGlobal.getChatContext(cachekey);
                        if (chatcontext != null)
                        {
                            var user = chatcontext.GetContact(userName) as WXUser;
                            if (user != null)
                            {
                                chatcontext.RemoveOperator(user.UserName);
                                user.IsOperator = false;
                                // The nickname is URL-encoded before it is placed in quotes for
                                // window.removeContact.
                                mainform.chromiumWebBrowser.Browser.GetFrame("contacts").ExecuteJavaScript("window.removeContact(\"" + HttpUtility.UrlEncode(user.NickName) + "\")", null, 0);
                            }
                        }
                    }
                    else
                    {
                        // For all other kinds, the whole ChatId goes to mainform.updateOperator.
                        mainform.updateOperator(tp);
                    }
                }
            }
            catch (Exception exp)
            {

                LogHelper.Error(exp);
            }


        }

        /// <summary>
        /// Parses the JSON argument and hands the whole object to mainform.emoticonUpLoad, with
        /// parse or upload errors logged.
        /// </summary>
        private void emoticonUpLoad(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    var obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    mainform.emoticonUpLoad(obj);
                }
            }
            catch (Exception exp)
            {

                LogHelper.Error(exp);
            }
        }

        /// <summary>
        /// Sends a user-chosen file to a contact. Kinds other than wchat go straight to
        /// mainform.sendFileToOperator. For wchat, the file dialog opens first, then file size,
        /// chat context and online status are checked in that order before sending.
        /// </summary>
        private void sendFileToWXUser(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length != 0)
            {
                var obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                string tp = obj["ChatId"].ToString();
                var kind = (EnumSelectedKind)Convert.ToInt32(obj["NickName"]);
                if (kind != EnumSelectedKind.wchat)
                {
                    mainform.sendFileToOperator(tp);
                    return;
                }
                OpenFileDialog openFileDialog1 = new OpenFileDialog();
                openFileDialog1.InitialDirectory = getInitialDirectory();
                if (openFileDialog1.ShowDialog() != DialogResult.OK)
                    return;
                string path = openFileDialog1.FileName;
                FileInfo fileInfo = new FileInfo(path);
                // FileInfo.Length is in bytes, so files over Config.Doc_Size_Max bytes are refused
                // before any chat lookup.
                if (fileInfo.Length > Config.Doc_Size_Max)
                {
                    mainform.evaluateJavascript("window.showTransferProgressError(\"" + Lang.FileOverSize + "\")");
                    return;
                }
                string[] temp = tp.Split('|');
                string cachekey = temp[0];
                string sendtoCachekey = temp[1];
                var chatcontext = (ChatContext)AppGlobal.getChatContext(cachekey);
                if (chatcontext == null)
                {
                    return;
                }
                // Unlike the oversize error, the offline error passes true as a second argument to
                // showTransferProgressError.
                if (chatcontext.GetStatus() == ChatStatus.offline)
                {
                    mainform.evaluateJavascript("window.showTransferProgressError(\"" + Lang.ChatOffline + "\", true)");
                    return;
                }
                // The second part of ChatId is used as the contact key. Only a WXUser receives the
                // file, which is sent with chatcontext.me as sender and an empty last argument.
                var user = chatcontext.GetContact(sendtoCachekey) as WXUser;
                if (user != null)
                {
                    ((WeiXinApp)AppGlobal.wxApp).SendFileToWXUser(path, user, chatcontext.me, "");
                }
            }
        }
    }
}
