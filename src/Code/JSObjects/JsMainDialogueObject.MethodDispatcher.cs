/*
 * Routes named commands from the browser page of the main chat window to the C# side and returns a
 * value to the page. CallCSMethod switches on the command string and decodes the JSON text in
 * param where a command needs it. It resolves the chat session through ChatService, then hands the
 * work to the main form from GetFrmMain, opening file pickers or modal dialogs on the way. Text
 * messages go through SendMsgToWX, which rewrites embedded img tags, saves a type 1 MessageItem
 * and then asks the main form to send the session. Most commands answer null; only chat import,
 * file import and the latest-message query hand data back.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Forms;
using System.Data.SQLite;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 主界面
    /// </summary>
    public partial class JsMainDialogueObject : JSObject
    {
        /// <summary>
        /// 处理的操作有：
        ///     1.微信开始
        ///     2.微信结束
        ///     3.微信消息
        ///     4.暂停微信
        ///     5.继续微信
        ///     6.发送撤回、重发消息
        ///     7.发送文本
        ///     8.发送聊天
        ///     9.发送图片
        /// </summary>
        /// <param name="msgtype">类型</param>
        /// <param name="param">参数</param>
        /// <returns>接口返回数据</returns>
        [Method(MethodName = null)]
        public object CallCSMethod(object msgtype, object param)
        {
            // Holds the value returned to the page. Every branch that breaks sets it, and only
            // ImportChat and ImportFile can leave something other than null. GetLatestMessages and
            // a failed screenshot decode return directly.
            object obj;
            // Any open frmEvaluate window is closed before every command, whatever its name,
            // unknown ones included.
            if (Application.OpenForms["frmEvaluate"] != null)
            {
                Application.OpenForms["frmEvaluate"].Close();
            }
            // The command name must be a string or the cast throws; a null name casts fine and
            // falls to the default branch.
            switch ((string)msgtype)
            {
                case "ImportChat":
                    {
                        // The main form returns JSON text, which is parsed into a Json.NET object
                        // so the page gets structured data. An empty or null result gives null
                        // without a parse call.
                        string source = GetFrmMain().ImportChat((string)param);
                        if (!string.IsNullOrEmpty(source))
                        {
                            obj = JsonConvert.DeserializeObject(source);
                        }
                        else
                        {
                            obj = null;
                        }
                        break;
                    }
                case "ImportFile":
                    {
                        // param is JSON carrying filter and title for the picker, in the
                        // OpenFileDialog filter syntax such as "Text|*.txt".
                        dynamic dynamic = JsonConvert.DeserializeObject((string)param);
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.Filter = (string)dynamic.filter;
                        openFileDialog.Title = (string)dynamic.title;
                        // Cancelling the picker returns null to the page and imports nothing.
                        if (openFileDialog.ShowDialog() != DialogResult.OK)
                        {
                            obj = null;
                            break;
                        }
                        string fileName = openFileDialog.FileName;
                        GetFrmMain().ImportWxFile(fileName);
                        // Only the bare file name goes back, so C:\data\chat.db gives chat.db; the
                        // import itself receives the full path.
                        obj = Path.GetFileName(fileName);
                        break;
                    }
                case "HistoryImport":
                    GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq.XUq4LCxA5Q().dFg4sG10B1();
                    obj = null;
                    break;
                case "QuitWeChat":
                    // Close is queued with BeginInvoke on the main form's UI thread, so this call
                    // returns null at once, before the window actually closes.
                    GetFrmMain().BeginInvoke(new Action(delegate ()
                    {
                        GetFrmMain().Close();
                    }));
                    obj = null;
                    break;
                case "StartWeChat":
                    // param must be JSON object text; JObject.Parse throws on anything else,
                    // including arrays.
                    GetFrmMain().StartWeChat(JObject.Parse((string)param));
                    obj = null;
                    break;
                case "GetLatestMessages":
                    // Returns the main form's result unchanged and skips the shared return at the
                    // end.
                    return GetFrmMain().QueryLatestMsg();
                case "PauseWeChat":
                    // The only step taken for a pause here is posting a system notice through the
                    // main form.
                    GetFrmMain().SendSysMsg("您已暂停接受微信。", "");
                    obj = null;
                    break;
                case "ContinueWeChat":
                    GetFrmMain().BeginInvoke(new Action(delegate ()
                    {
                        GetFrmMain().InitDialogue();
                    }));
                    obj = null;
                    break;
                case "ReloadRightTabPage":
                    GetFrmMain().BeginInvoke(new Action(delegate ()
                    {
                        GetFrmMain().InitRightTabContent();
                    }));
                    obj = null;
                    break;
                case "ScreenShot":
                    GetFrmMain().ScreenShot();
                    obj = null;
                    break;
                case "RefuseChat":
                    GetFrmMain().RefuseChat((string)param);
                    obj = null;
                    break;
                case "StartInnerChat":
                    // Convert.ToInt64 accepts numeric or numeric-string values from the page; a
                    // null param becomes 0.
                    GetFrmMain().StartInnerChat(Convert.ToInt64(param));
                    obj = null;
                    break;
                case "DirectChat":
                    GetFrmMain().DirectChat((string)param);
                    obj = null;
                    break;
                case "InviteChat":
                    GetFrmMain().InviteChat((string)param);
                    obj = null;
                    break;
                case "Download":
                    {
                        // The param JSON needs filename, url and accessway. accessway arrives as
                        // text and is converted to an int, and a null value becomes 0.
                        dynamic dynamic2 = JsonConvert.DeserializeObject((string)param);
                        GetFrmMain().Download((string)dynamic2.filename, (string)dynamic2.url, Convert.ToInt32((string)dynamic2.accessway));
                        obj = null;
                        break;
                    }
                case "Screenie":
                    {
                        // Reaches the Chromium browser behind the open frmMain form directly, not
                        // through GetFrmMain, and runs script in the frame named by an empty
                        // string.
                        Formium formium = (Formium)Application.OpenForms["frmMain"];
                        CfxBrowser browser = ((BrowserCore)formium.Chromium).Browser;
                        CfxFrame frame = browser.GetFrame("");
                        // Drops the last character from the chatinput box, so "hello!" becomes
                        // "hello".
                        frame.ExecuteJavaScript("document.getElementById('chatinput').value=document.getElementById('chatinput').value.slice(0,-1)");
                        obj = null;
                        break;
                    }
                case "UndoMsg":
                    {
                        // UndoMsg and ReSend both resolve the session and client message id before
                        // queuing, so the delegate captures ready values. The work itself runs
                        // later on the main form's UI thread.
                        dynamic dynamic3 = JsonConvert.DeserializeObject((string)param);
                        SessionItem session10 = ChatService.Instance.GetSession((long)dynamic3.session);
                        string clientmsgid10 = (string)dynamic3.clientmsgid;
                        GetFrmMain().BeginInvoke(new Action(delegate ()
                        {
                            GetFrmMain().UndoMsg(session10, clientmsgid10);
                        }));
                        obj = null;
                        break;
                    }
                case "ReSend":
                    {
                        dynamic dynamic4 = JsonConvert.DeserializeObject((string)param);
                        SessionItem session9 = ChatService.Instance.GetSession((long)dynamic4.session);
                        string clientmsgid9 = (string)dynamic4.clientmsgid;
                        GetFrmMain().BeginInvoke(new Action(delegate ()
                        {
                            GetFrmMain().ResendMsg(session9, clientmsgid9);
                        }));
                        obj = null;
                        break;
                    }
                case "SendTextMsg":
                    {
                        // Expects JSON with session, a numeric id, and content, the editor's HTML
                        // text.
                        dynamic dynamic5 = JsonConvert.DeserializeObject((string)param);
                        SessionItem session8 = ChatService.Instance.GetSession((long)dynamic5.session);
                        SendMsgToWX((string)dynamic5.content, session8);
                        obj = null;
                        break;
                    }
                case "SendMP":
                    {
                        dynamic dynamic6 = JsonConvert.DeserializeObject((string)param);
                        // The template dialog is modal, so this branch blocks until it closes. If
                        // AppData is still null afterwards, nothing is sent.
                        frmMPTemplate frmMPTemplate = new frmMPTemplate();
                        frmMPTemplate.AppID = (string)dynamic6.appid;
                        frmMPTemplate.OpenID = (string)dynamic6.openid;
                        frmMPTemplate.ShowDialog();
                        frmMPTemplate.Dispose();
                        dynamic appData = frmMPTemplate.AppData;
                        if (appData == null)
                        {
                            obj = null;
                            break;
                        }
                        SessionItem session4 = ChatService.Instance.GetSession((long)dynamic6.session);
                        // The chosen payload is sent as its JSON text, tagged with the content
                        // type the dialog picked and the logged-in user's id.
                        GetFrmMain().SendMaterialMsg(appData.ToString(), frmMPTemplate.Contenttype, session4, Config.LoginUser.user_id);
                        obj = null;
                        break;
                    }
                case "SendMPMaterial":
                    {
                        dynamic dynamic7 = JsonConvert.DeserializeObject((string)param);
                        // Same flow as SendMP, but the material dialog receives only the appid and
                        // no openid.
                        frmMPMaterial frmMPMaterial = new frmMPMaterial();
                        frmMPMaterial.AppID = (string)dynamic7.appid;
                        frmMPMaterial.ShowDialog();
                        frmMPMaterial.Dispose();
                        dynamic appData2 = frmMPMaterial.AppData;
                        if (appData2 == null)
                        {
                            obj = null;
                            break;
                        }
                        SessionItem session3 = ChatService.Instance.GetSession((long)dynamic7.session);
                        int contenttype = frmMPMaterial.Contenttype;
                        string empid = Config.LoginUser.user_id;
                        GetFrmMain().SendMaterialMsg(appData2.ToString(), contenttype, session3, empid);
                        obj = null;
                        break;
                    }
                case "SendApp":
                    {
                        dynamic dynamic8 = JsonConvert.DeserializeObject((string)param);
                        frmWeAppMaterial frmWeAppMaterial = new frmWeAppMaterial();
                        // This command reads the app id from the key app_Id, unlike appid in the
                        // two material commands.
                        frmWeAppMaterial.AppID = (string)dynamic8.app_Id;
                        frmWeAppMaterial.ShowDialog();
                        frmWeAppMaterial.Dispose();
                        dynamic appData3 = frmWeAppMaterial.AppData;
                        if (appData3 == null)
                        {
                            obj = null;
                            break;
                        }
                        SessionItem session2 = ChatService.Instance.GetSession((long)dynamic8.session);
                        int contenttype2 = frmWeAppMaterial.Contenttype;
                        string empid2 = Config.LoginUser.user_id;
                        GetFrmMain().SendMaterialMsg(appData3.ToString(), contenttype2, session2, empid2);
                        obj = null;
                        break;
                    }
                case "SendEmoji":
                    {
                        dynamic dynamic9 = JsonConvert.DeserializeObject((string)param);
                        SessionItem session7 = ChatService.Instance.GetSession((long)dynamic9.session);
                        // A dialog result with no value ends the command without saving anything;
                        // any value, true or false, carries on.
                        if (!new SelectEmoji().ShowDialog().HasValue)
                        {
                            obj = null;
                            break;
                        }
                        // The message is saved with empty content and type 47, and then DirectSend
                        // is called for the session, the same save-then-send order as in
                        // SendMsgToWX.
                        MessageItem session5 = new MessageItem
                        {
                            session = session7.id,
                            type = 47,
                            content = "",
                            empid = Config.Employee.emp_id
                        };
                        session5.Save();
                        GetFrmMain().DirectSend(session7);
                        obj = null;
                        break;
                    }
                case "SendFile":
                    {
                        dynamic dynamic10 = JsonConvert.DeserializeObject((string)param);
                        SessionItem session6 = ChatService.Instance.GetSession((long)dynamic10.session);
                        // The picker allows one file of any type; cancelling simply returns null.
                        OpenFileDialog openFileDialog2 = new OpenFileDialog();
                        openFileDialog2.Filter = "全部文件(*.*)|*.*";
                        openFileDialog2.Title = "选择一个文件";
                        if (openFileDialog2.ShowDialog() == DialogResult.OK)
                        {
                            string fileName2 = openFileDialog2.FileName;
                            GetFrmMain().SendFileMsg(session6, fileName2);
                        }
                        obj = null;
                        break;
                    }
                case "SendVoice":
                    {
                        // Only one voice window is kept. If one already exists, it is shown and
                        // focused again and the session in param is not read at all.
                        if (frmSendVoice.Instance != null)
                        {
                            frmSendVoice.Instance.Show();
                            frmSendVoice.Instance.Activate();
                        }
                        else
                        {
                            dynamic dynamic11 = JsonConvert.DeserializeObject((string)param);
                            SessionItem session = ChatService.Instance.GetSession((long)dynamic11.session);
                            frmSendVoice frmSendVoice = new frmSendVoice(session);
                            frmSendVoice.Show();
                            frmSendVoice.Dock = DockStyle.None;
                            Screen primaryScreen = Screen.PrimaryScreen;
                            // Places the new window at the bottom right of the primary screen, its
                            // bottom edge 100 pixels above the screen bottom. On a 1920×1080
                            // screen, a window 300 wide and 400 high gets Top 1080 − (400 + 100) =
                            // 580 and Left 1920 − 300 = 1620.
                            frmSendVoice.Top = primaryScreen.Bounds.Height - (frmSendVoice.Height + 100);
                            frmSendVoice.Left = primaryScreen.Bounds.Right - frmSendVoice.Width;
                            frmSendVoice.Activate();
                        }
                        obj = null;
                        break;
                    }
                case "SendImage":
                    {
                        dynamic dynamic12 = JsonConvert.DeserializeObject((string)param);
                        SessionItem session12 = ChatService.Instance.GetSession((long)dynamic12.session);
                        OpenFileDialog openFileDialog3 = new OpenFileDialog();
                        // Several images can be chosen; each one goes out as its own message, in
                        // the order the picker returns them.
                        openFileDialog3.Multiselect = true;
                        openFileDialog3.Filter = "图片文件(*.gif;*.png;*.jpg;*.jpeg;*.bmp)|*.gif;*.png;*.jpg;*.jpeg;*.bmp";
                        openFileDialog3.Title = "选择图片";
                        if (openFileDialog3.ShowDialog() == DialogResult.OK)
                        {
                            string[] fileNames = openFileDialog3.FileNames;
                            foreach (string imgfile in fileNames)
                            {
                                GetFrmMain().SendImageMsg(session12, imgfile);
                            }
                        }
                        obj = null;
                        break;
                    }
                case "SendDialogueImage":
                    {
                        dynamic dynamic13 = JsonConvert.DeserializeObject((string)param);
                        SessionItem session11 = ChatService.Instance.GetSession((long)dynamic13.session);
                        // data is a JSON array whose items carry base64 image text in url. An
                        // empty array returns null without touching the cache folder.
                        int num = dynamic13.data.Count;
                        if (num <= 0)
                        {
                            obj = null;
                            break;
                        }
                        for (int i = 0; i < num; i++)
                        {
                            // Items whose base64 does not decode to an image are skipped, and the
                            // rest still go out.
                            Image dialogueImage = CImageLibrary.FromBase64((string)dynamic13.data[i].url.Value);
                            if (dialogueImage == null)
                            {
                                continue;
                            }
                            // Each decoded image gets a fresh GUID file name under the image cache
                            // folder, so repeated sends do not overwrite one another.
                            string text = Path.Combine(Config.CacheImageDir, Guid.NewGuid().ToString() + ".png");
                            dialogueImage.Save(text);
                            if (!string.IsNullOrEmpty(text) && File.Exists(text))
                            {
                                GetFrmMain().SendImageMsg(session11, text);
                            }
                        }
                        obj = null;
                        break;
                    }
                case "SendScreenShotImage":
                    {
                        // param here is the bare base64 image text, not JSON.
                        Image image = CImageLibrary.FromBase64((string)param);
                        if (image == null)
                        {
                            return null;
                        }
                        string text2 = Path.Combine(Config.CacheImageDir, Guid.NewGuid().ToString() + ".png");
                        // Failures in Save or SetPath are swallowed, so the page still gets null.
                        // SetPath is reached only when the save succeeded.
                        try
                        {
                            image.Save(text2);
                            Config.ScreenShotForm.SetPath(text2);
                        }
                        catch (Exception)
                        {
                        }
                        obj = null;
                        break;
                    }
                case "ForwordMessage":
                    {
                        dynamic dynamic14 = JsonConvert.DeserializeObject((string)param);
                        // The chat context is looked up by the sender name from param, and
                        // forwarding goes on only while that context has the WechatChating status.
                        ChatContext chatContext = GlobalContext.GetChatContext((string)dynamic14.fromusername);
                        if (chatContext.Status != ChatStatus.WechatChating)
                        {
                            obj = null;
                            break;
                        }
                        string toUserName = (string)dynamic14.tousername;
                        SessionItem session14;
                        // The stored forward session is reused only when the context's latest
                        // contact is the target and Config.ForwordSessionItem is set. In every
                        // other case the target is looked up among all contacts.
                        if (chatContext.Latest == null || !(chatContext.Latest.UserName == toUserName) || Config.ForwordSessionItem == null)
                        {
                            WXUser contactInAll = chatContext.GetContactInAll(toUserName);
                            // An unknown target name ends the command quietly with null.
                            if (contactInAll == null)
                            {
                                obj = null;
                                break;
                            }
                            session14 = ChatService.Instance.GetSession(contactInAll);
                            // When the session found by lookup is not a transfer, the contact is
                            // removed from the context's latest list.
                            if (!session14.IsTransfer())
                            {
                                chatContext.RemoveFromLatest(contactInAll.UserName);
                            }
                        }
                        else
                        {
                            session14 = Config.ForwordSessionItem;
                        }
                        if (session14 == null)
                        {
                            obj = null;
                            break;
                        }
                        // The message array from param is forwarded to the target session from the
                        // context's own session, under the current chat user's name.
                        GetFrmMain().SendMessage(session14, chatContext.Session, ((JArray)dynamic14.message), ChatService.Instance.ChatUser.UserName);
                        obj = null;
                        break;
                    }
                case "ResponseMessage":
                    {
                        dynamic dynamic15 = JsonConvert.DeserializeObject((string)param);
                        Formium formium2 = (Formium)Application.OpenForms["frmMain"];
                        // Calls the page function named in jsfunc with the json text
                        // base64-encoded over UTF-8 and wrapped in double quotes, so quotes or
                        // line breaks in the JSON cannot break the script. With jsfunc onReply and
                        // json {}, the page runs onReply("e30=").
                        formium2.ExecuteJavascript((string)(dynamic15.jsfunc + "(\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes((string)dynamic15.json)) + "\")"));
                        obj = null;
                        break;
                    }
                case "AcceptChat":
                    GetFrmMain().AcceptChat((string)param);
                    obj = null;
                    break;
                default:
                    obj = null;
                    break;
            }
            return obj;
        }

        /// <summary>
        /// Turns editor HTML into a text message: img tags become bracketed placeholders, entities
        /// are decoded, and the message is saved before DirectSend is called for the session.
        /// </summary>
        private void SendMsgToWX(string rawcontent, SessionItem session)
        {
            string text = rawcontent.Trim();
            // Matches img tags with a quoted src in the untrimmed input, while the replacements
            // are applied to the trimmed copy.
            foreach (Match item in new Regex("<img[^>]+src=[\"']([^\"^']+)[\"'][^>]*>").Matches(rawcontent))
            {
                // The tag is HTML-decoded before Replace, so it is searched for in its decoded
                // form. Where found, it becomes a bracketed placeholder ending in .jpg, built from
                // ReadableGuid.
                text = text.Replace(WebUtility.HtmlDecode(item.Value), "[" + ReadableGuid() + ".jpg]");
            }
            MessageItem messageItem = new MessageItem
            {
                session = session.id,
                type = 1,
                content = WebUtility.HtmlDecode(text.Trim()),
                empid = Config.Employee.emp_id
            };
            // DirectSend receives only the session, not this message, so the message is saved
            // first.
            messageItem.Save();
            GetFrmMain().DirectSend(session);
        }
    }
}
