/*
 * Holds one WeChat contact or group and the per-contact state around it: profile fields, flag
 * bits, a lazily loaded avatar, derived IDs and message bookkeeping. Sending goes through the
 * ChatService that GlobalService returns for Owner. That network work runs on a background
 * delegate, while the local list update, LastMsgTime and the handlers run at once on the caller's
 * thread. FriendID and MemberID are computed once and then cached, and MemberID is built from
 * FriendID. The avatar file name from GetHeadIcon is filled in later, once a background download
 * finishes.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using WCClient.Code.Common;

namespace WCClient.Code.WeiXin.Models
{
     //联系人模型（好友、群）
    public partial class WXUser
    {
        /// <summary>
        /// Key used with GlobalService.GetService to find the ChatService for this contact. It is
        /// also the fallback ID passed to TelsaRenMsgSend when Uin is empty.
        /// </summary>
        public string Owner;
        public bool IconReady;
        public bool RobotMode;
        public bool RobotReceived;
        public int NoAnswerCount;
        public int SoundAnswerCount;
        public bool AcceptReply;
        public int IsOwner;
        public int AutoreplyTimeoutCount;
        public bool GroupUserInfoLoaded;
        public bool IsCall;
        public Dictionary<string, WXUser> GroupMembers;

        private string nickName;
        private long seq;
        private string remarkName;
        private System.Drawing.Image icon;
        private string iconStr;
        private string friendId;
        private string memberId;
        private string _extraInfo;
        private string _extraData;
        private bool _pendingFlag;
        /// <summary>
        /// Created in the constructor. The copy constructor shares this object with the source
        /// contact rather than creating a new one.
        /// </summary>
        private ReaderWriterLockSlim _msgLock;
        private List<WXMsg> _messages;
        private List<string> _msgIds;
        private Queue<WXMsg> _msgQueue;
        private static object _syncRoot;
        private Dictionary<string, DefenderKeyword> _defenderKeywords;

        public string FriendLabel { get; set; }

        static WXUser()
        {
            // Static fields are not touched by the reflection copy, because that copy reads only
            // instance fields, so this one object stays shared by all contacts.
            _syncRoot = new object();
        }

        public WXUser()
        {
            Owner = string.Empty;
            LastMsgTime = DateTime.Now;
            seq = 0L;
            IconReady = false;
            tags = string.Empty;
            RobotMode = false;
            RobotReceived = false;
            NoAnswerCount = 0;
            SoundAnswerCount = 0;
            AcceptReply = false;
            IsOwner = 0;
            AutoreplyTimeoutCount = 0;
            GroupUserInfoLoaded = false;
            IsCall = false;
            _msgLock = new ReaderWriterLockSlim();
            _messages = new List<WXMsg>();
            _msgIds = new List<string>();
            GroupMembers = new Dictionary<string, WXUser>();
            _msgQueue = new Queue<WXMsg>();
            _defenderKeywords = new Dictionary<string, DefenderKeyword>();
        }

        /// <summary>
        /// 复制一个联系人(各字段照抄)
        /// </summary>
        public WXUser(WXUser user)
        {
            // A shallow copy. Value fields are duplicated, but reference fields such as the lock,
            // the message lists, the queue and GroupMembers end up shared with the source contact.
            // Auto-property backing fields are private instance fields, so they are copied as
            // well.
            foreach (System.Reflection.FieldInfo field in typeof(WXUser).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                field.SetValue(this, field.GetValue(user));
            }
        }

        /// <summary>
        /// 发送消息：加入消息列表并通知发送；showOnly 为 true 时只显示不发出
        /// </summary>
        public void SendMsg(WXMsg msg, bool showOnly)
        {
            // With showOnly set, nothing goes to the server and msg.Status is left as it was; the
            // message is only recorded and shown locally.
            if (!showOnly)
            {
                new Action(() =>
                {
                    Code.WeiXin.Services.ChatService service = (Code.WeiXin.Services.ChatService)Code.WeiXin.Services.GlobalService.GetService(Owner);
                    string svrMsgId = string.Empty;
                    // A missing service counts as a failed send. Status becomes 1 on success and 5
                    // on failure, and SvrMsgId is filled in only on success.
                    bool sent = service != null && service.SendMsg(msg.Content, msg.FromUserName, msg.ToUserName, msg.Type, msg.MsgId, ref svrMsgId);
                    msg.Status = sent ? 1 : 5;
                    if (sent)
                    {
                        msg.SvrMsgId = svrMsgId;
                    }
                }).BeginInvoke(null, null);
            }
            // These steps do not wait for the background send, so handlers may see msg.Status
            // before the send result is written to it.
            AddMsgToALL(msg);
            LastMsgTime = msg.CreateTime;
            if (msgSentHandler != null)
            {
                msgSentHandler(msg);
            }
            // Passes Uin when it is set, otherwise Owner.
            WeiXinApp.Instance.TelsaRenMsgSend(msg, string.IsNullOrEmpty(Uin) ? Owner : Uin);
        }

        /// <summary>
        /// 发送文件：上传后按媒体消息发出
        /// </summary>
        public void SendFile(WXMsg msg, string filepath)
        {
            // Runs entirely in the background and returns at once. If there is no service or the
            // upload result has no MediaId, the status is set to 5 and nothing is sent.
            new Action(() =>
            {
                Code.WeiXin.Services.ChatService service = (Code.WeiXin.Services.ChatService)Code.WeiXin.Services.GlobalService.GetService(Owner);
                JObject result = service == null ? null : service.UploadMedia(filepath, msg.FromUserName, msg.ToUserName);
                if (result == null || result["MediaId"] == null)
                {
                    msg.Status = 5;
                    return;
                }
                msg.MediaId = result["MediaId"].ToString();
                // Only reached once MediaId has been filled in from the upload result.
                MMechoUploadMessage(msg);
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 最后聊天时间
        /// </summary>
        public static DateTime GetLastTalkDate(WXUser user)
        {
            return user.LastMsgTime;
        }

        public int id { get; set; }
        public string CName { get; set; }
        //插入/修改时间
        public DateTime LastMsgTime { get; set; }
        //uin
        public string Uin{ get; set; }
        //账号
        public string UserName{ get; set; }
        //不会为空
        public string NickName
        {
            get
            {
                return this.nickName;
            }

            set
            {
                // Null becomes an empty string. The backing field is still null until this setter
                // first runs, so ShowName can return null for a contact whose nickname was never
                // set.
                this.nickName = (!String.IsNullOrEmpty((value)) ? value : string.Empty);
            }
        }
        public string HeadImgUrl { get; set; }
        //消息同步Key
        public long Seq
        {
            get
            {
                return this.seq;
            }
            set
            {
                // Write-once for positive values. For example, setting 100 and then 200 leaves
                // 100. While the value is 0 or negative, a new value is still accepted.
                if (this.seq > 0)
                    return;
                this.seq = value;
            }
        }
        public int AttrStatus { get; set; }
        public int delflag { get; set; }
        public string DisplayName{ get; set; }                   
        //微信号
        public string Alias { get; set; }       
        //备注
        public string RemarkName
        {           
            get
            {
                return this.remarkName;
            }
            set
            {
                // selfUpdateHandler fires on every assignment, even when the value is unchanged.
                this.remarkName = value;
                // selfUpdateHandler runs synchronously inside the setter, so any handler code runs
                // before the assignment returns.
                if (this.selfUpdateHandler != null)
                    this.selfUpdateHandler(this);                
            }
        }
        //性别
        public string Sex { get; set; }        
        //签名
        public string Signature { get; set; }       
        //市
        public string City { get; set; }        
        //省
        public string Province { get; set; }
        public string PYQuanPin { get; set; }
        public string RemarkPYQuanPin { get; set; }
        public int ContactFlag { get; set; }
        public string KeyWord { get; set; }
        public int Statues { get; set; }
        public int VerifyFlag { get; set; }
        public int Status { get; set; }
        public bool Chatting { get; set; }


        public bool isRoomContact(string name)
        {
            bool hit = false;
            if (!String.IsNullOrEmpty(name))
            {
                // Room status depends only on the name prefix configured in Core.Config. A null or
                // empty name gives false.
                hit = name.StartsWith(Core.Config.Default.RoomUserName);
            }
            return hit;
        }
        //判断是否置顶
        public bool isTop()
        {
            // Bit 11 marks the contact as pinned. For example, a ContactFlag of 0x0803 returns
            // true and a ContactFlag of 0x0003 returns false.
            return (ContactFlag & 0x0800) > 0;
        }
        //修改置顶
        public void SetContactTop(bool top)
        {
            // Only bit 0x0800 is changed and every other flag bit is kept. Setting it on 3 gives
            // 0x0803 (2051), and clearing it gives 3 again.
            if (top)
                this.ContactFlag = this.ContactFlag | 0x0800;
            else
                this.ContactFlag = this.ContactFlag & ~0x0800;
        }

        public bool isRoomContact()
        {
            return isRoomContact(UserName);
        }
        public bool isMuted
        {
            get
            {
                // Group and friend use different sources: a group counts as muted when Statues is
                // 0, and any other contact when bit 0x200 of ContactFlag is set.
                if (isRoomContact())
                    return Statues == 0;
                return (ContactFlag & 0x200) > 0;
            }
        }
        public bool isBrandContact
        {
            get
            {
                // Bit 8 of VerifyFlag marks an official account.
                return (VerifyFlag & 8) > 0;
            }
        }
        

        //联系人ContactFlag详细描述：
        //ContactFlag pow(2,9) & ContactFlag==0x00000200    消息免打扰
        //ContactFlag pow(2,11) & ContactFlag==0x00000800   置顶

        //VerifyFlag & 8        公众账号
        

        #region 图片，文件路径/内存
        //联系人头像（效率优先，还是维护在内存中)  
        public System.Drawing.Image Icon
        {
            get
            {
                // Loaded lazily on first read. If no service is registered for Owner, the getter
                // returns null and tries again on the next read.
                if (this.icon == null)
                {
                    Code.WeiXin.Services.ChatService chatservice = (Code.WeiXin.Services.ChatService)Code.WeiXin.Services.GlobalService.GetService(this.Owner);
                    if (chatservice != null)
                    {
                        // The file-transfer helper contact gets its picture from GetIcon; every
                        // other contact uses GetHeadImg.
                        if (this.UserName.Equals("filehelper"))
                        {
                            this.icon = chatservice.GetIcon(this.UserName);
                        }
                        else
                        {
                            this.icon = chatservice.GetHeadImg(this.UserName);
                        }
                    }
                }
                return this.icon;
            }
            set
            {
                this.icon = value;
            }
        }
        public string IconStr
        {
            get { return this.iconStr; }
            set { this.iconStr = value; }
        }
        public string FriendID { get {
                // Cached after the first computation, so a Seq that is set later does not change
                // an ID that was already derived from a hash.
                if (!String.IsNullOrEmpty(friendId))
                    return friendId;
                // A positive Seq is used directly as the ID; for example, Seq 12345 gives "12345".
                if (Seq > 0)
                    friendId = Seq.ToString();
                else
                {
                    try
                    {
                        try
                        {
                            // Takes 16 characters starting at offset 8 of the hash. If the hash
                            // string is shorter than 24 characters, Substring throws and the inner
                            // catch uses the first 8 characters instead.
                            friendId = Encryption.SHA_512(NickName + Sex).Substring(8, 16);
                        }
                        catch
                        {
                            friendId = Encryption.SHA_512(NickName + Sex).Substring(0, 8);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This fallback is reached only if hashing itself throws; the exception is
                        // then logged together with the nickname.
                        friendId = @"NickName" + Sex;
                        LogHelper.Log("errorid:" + ex.ToString() + @">>>>>" + NickName);
                    }
                }                       
                return friendId;
            }      
        }
        public string MemberID
        {
            get
            {                
                if (String.IsNullOrEmpty(memberId))
                {
                    try
                    {
                        try
                        {
                            // Depends on FriendID, so reading this property can also compute and
                            // cache FriendID. Once cached, later changes to Owner or NickName do
                            // not change MemberID.
                            memberId = Encryption.SHA_512(Owner + FriendID + NickName).Substring(8, 16);
                        }
                        catch
                        {
                            memberId = Encryption.SHA_512(Owner + FriendID + NickName).Substring(0, 8);
                        }
                    }
                    catch (Exception ex)
                    {
                        memberId = Owner + FriendID + @"NickName";
                        LogHelper.Log("errorid:" + ex.ToString() + @">>>>>" + NickName);
                    }
                }
                return memberId;
            }           
        }

        /// <summary>
        /// 下载GroupUser的头像
        /// </summary>
        public String GetHeadIcon()
        {
            string result = string.Empty;
            // A cached value is returned immediately, with no file check.
            if (!String.IsNullOrEmpty(IconStr))
            {
                return IconStr;
            }
            var iconfile = Path.Combine(System.Windows.Forms.Application.StartupPath, FriendID + @".png");
            if (File.Exists(iconfile))
            {
                // Found on disk: only the file name is stored, unlike the download branch below,
                // which stores the full path.
                iconStr = FriendID + @".png";
                return IconStr;
            }
            // Not on disk: the download starts in the background and this call returns an empty
            // string. A later call returns the path once SaveHeadImage has written the file, and
            // any exception during the save is swallowed.
            new Action(() =>
            {
                try
                {
                    SaveHeadImage(iconfile);
                    if (File.Exists(iconfile))
                    {
                        iconStr = iconfile;
                    }
                }
                catch
                {
                }
            }).BeginInvoke(null, null);
            return result;
        }

        #endregion


        #region "联系人昵称/备注/姓名简拼(半拼音/全拼音)"
        //联系人名字              
        public string OwnerName
        {
            get
            {
                // Priority is CName, then ShowName, then an empty string, so the result is never
                // null.
                return !String.IsNullOrEmpty(this.CName) ? this.CName : (!String.IsNullOrEmpty(ShowName) ? ShowName : string.Empty);
            }
        }

        //显示名字备注名
        public string ShowName
        {
            get
            {
                // A remark name takes priority over the nickname.
                return String.IsNullOrEmpty(this.remarkName) ? this.nickName : this.remarkName;
            }
        }
        //显示用的拼音
        public string ShowPinYin
        {
            get
            {
                // Mirrors ShowName: uses the remark pinyin when it is non-empty, otherwise the
                // full pinyin of the nickname, which may itself be null.
                return (RemarkPYQuanPin != null && RemarkPYQuanPin != "") ? RemarkPYQuanPin : PYQuanPin;
            }
        }
        #endregion
    }
}
