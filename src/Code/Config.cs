/*
 * Holds the client's process-wide state in static members: session identity, server hosts, upload
 * size limits and user preferences. It also has helpers that derive cache paths, upload URLs and
 * lists from that state. Login code fills fields such as AccountID, OperatorID, WebURL and
 * ServerURL, and the derived properties read them on every call, so folders and URLs follow the
 * current account. Most per-account cache getters build on CacheDir and create their folder when
 * it is missing. Setting changes go through UpdateSetting, which writes both the in-memory
 * UserSetting and the SettingManage store. The group-reply list, the language dictionary and the
 * font name are built on first use and cached after that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using System.Windows.Forms;
using System.Drawing;
using System.Management;
using System.IO;


namespace WCClient.Code
{
    public class Config
    {
        public static string Auth_Code = string.Empty;
        public static string Auth_Did = string.Empty;
		
        //账号的管理
        public static long Auth_Aid = 0;
        /// <summary>
        /// Every per-account cache path and upload URL reads this value. It stays 0 until it is
        /// assigned, so a path built before that points under a "0/" folder, for example CacheDir +
        /// "0/Image/".
        /// </summary>
        public static long AccountID = 0;
        public static long AccountPermission = 0;
        public static long OperatorID = 0;
        public static long LoginTicks = 0;
        public static long MsgTicks = 0;
        public static long TrackTicks = 0;
        public static DateTime ServerStart = DateTime.MinValue;
        public static long GroupID = 0;
        public static long RoleID = 0;
        public static string RoleName = string.Empty;
        public static string Build = string.Empty;
        public static long Permission = 0;
        //权限
        public static long GZHPermission = 0;
        public static long XCXPermission = 0;
        public static long WBPermission = 0;
        public static string OperatorName = string.Empty;
        public static string Avatar = string.Empty;
        public static string LoginPwd = string.Empty;
        public static int LoginStatus = 0;
        public static long SID = 0;
        public static string HistoryPWD = string.Empty;
        public static string ClientPWD = string.Empty;
        public static string EncryptKey = "CHANGEME";
        //图片、文件大小控制
        public static int MaxFileCount = 10;
        /// <summary>
        /// 3145728 is 3 × 1024 × 1024 bytes. GetPicSizeMaxText turns it into readable text.
        /// </summary>
        public static long Pic_Size_Max = 3145728;  //3mb
        /// <summary>
        /// 选择图片对话框的文件过滤
        /// </summary>
        public static string GetImageFilter()
        {
            // Uses the OpenFileDialog filter format: a description, a '|', then patterns separated
            // by ';'.
            return "图片文件（JPG，PNG，GIf）|*.jpg;*.jpeg;*.png;*.gif";
        }
        /// <summary>
        /// 图片大小上限的文本(提示图片过大时用)
        /// </summary>
        public static string GetPicSizeMaxText()
        {
            // Formats the limit through FileHelper.CountSize on each call, so a change to
            // Pic_Size_Max at runtime is reflected in the text.
            return FileHelper.CountSize(Pic_Size_Max);
        }
        public static long Send_Pic_Size_Max = 5242880; //5mb
        public static long Style_Pic_Size_Max = 512000; //500kb
        public static long Avatar_Pic_Size_Max = 512000; //500kb 
        public static long Pic_Normal_Size_Max = 1048576 ; //1mb
        public static long Doc_Size_Max = 6291456; //6mb
        public static long Voice_Size_Max = 2097152; //2mb
        public static long MP4_Size_Max = 6291456;  //6mb
        public static long KF_Size_Max = 1048576; //1mb
        public static long Poster_Size_Max = 614400; //600kb
        public static long App_Size_Max = 2097152; //2mb
        /// <summary>
        /// 选择文件对话框的文件过滤(所有文件)
        /// </summary>
        public static string File_Filter = "所有文件|*.*";
        /// <summary>
        /// 大小上限的文本(提示文件、发送图片过大时用)，发送图片的尺寸上限(宽、高各1500像素)
        /// </summary>
        public static string App_Size_Max_Tip = FileHelper.CountSize(App_Size_Max);
        /// <summary>
        /// These tips are computed once, in the static initializer, from the limits declared above
        /// them. Static field initializers run in textual order, so the limit fields must stay
        /// above these lines. Later runtime changes to App_Size_Max or Send_Pic_Size_Max are not
        /// reflected here.
        /// </summary>
        public static string Send_Pic_Size_Max_Tip = FileHelper.CountSize(Send_Pic_Size_Max);
        /// <summary>
        /// Only display text; nothing in this class checks image dimensions against it.
        /// </summary>
        public static string Send_Pic_Dimension_Tip = "1500x1500";
        /// <summary>抖音上传图片的动作名(原文不在源码中，中性标记)</summary>
        public static string Url_Douyin_UploadImg = "Url_Douyin_UploadImg";
        /// <summary>抖音关键词报表查看页(原文不在源码中，中性标记)</summary>
        public static string Url_DouYinKeyWords_Check = "Url_DouYinKeyWords_Check";
        /// <summary>抖音关键词回复与群发的请求</summary>
        public static DouyinRequest Do()
        {
            // Returns a new DouyinRequest on each call, so callers share no request state through
            // it.
            return new DouyinRequest();
        }
        /// <summary>当前客服在企业微信中的 cid(网页插件重置令牌后保存)</summary>
        public static int OperatorCid;
        /// <summary>
        /// Plain static assignment that is not written to Properties.Settings, so the value lasts
        /// only for the life of the process.
        /// </summary>
        public static void SaveOperatorCid(int cid)
        {
            OperatorCid = cid;
        }
        public static long Sound_Size_Max = 512000;
        public static int TranslateText_Length_Max = 1000;
        //设置管理的实例
        public static Data.SettingData SettingManage;
        public static string ServiceURL = "http://127.0.0.1/WC_PHP/Service/82477"; 
        public static string ServerURL = string.Empty;
        public static int ServerVersion = 0;
        public static string WebURL = string.Empty;
        public static string StaticHost = string.Empty;
        public static string UpdateURL = string.Empty;
        public static string RobotID = string.Empty;
        public static string RobotName = string.Empty;
        public static string RobotSignature = string.Empty;
        public static string RobotAvatar = string.Empty;
        public static bool TelsaRenBind = false;
        public static string MPHost = string.Empty;
        /// <summary>
        /// 是否开通公众号功能：登录时取得了公众号服务器地址
        /// </summary>
        public static bool HaveMPFunction
        {
            // Reads MPHost on each access, so it becomes true as soon as a non-empty host is
            // assigned.
            get { return !string.IsNullOrEmpty(MPHost); }
        }
        public static string QYHost = string.Empty;
        public static string DYHost = string.Empty;
        public static string WXKFHost = string.Empty;
        public static string APPKFHost = string.Empty;
        public static string BCPHost = string.Empty;
        public static string WeChatHost = string.Empty;
        public static int WeChatMode = 0;
        public static string WeiboHost = string.Empty;
        public static string IPlatformHost = string.Empty;
        public static long IPlatformModule = 0;
        public static string SMSHost = string.Empty;
        public static string DataAccessAppID = string.Empty;
        public static string DataAccessAppSecret = string.Empty;
        public static string DataAccessTokenURL = string.Empty;
        public static string DataAccessCardPushURL = string.Empty;
        public static string DataAccessOrderGetURL = string.Empty;
        public static string DataAccessWorkOrderPushURL = string.Empty;
        public static int MInviteEnable = 1;
        public static int MIRefusedForbid = 0;
        public static int MIRefusedDelay = 10;
        public static int ShieldTencent = 0;
        public static int SelfFavoriteLoaded = 0;
        /// <summary>
        /// Stays null until assigned. UpdateSetting and GetSoundFile both check for null and do
        /// nothing, or return empty, while it is unset.
        /// </summary>
        public static Models.SettingItem UserSetting = null;
        public static int SensEnable = 0;
        public static string SensWords = string.Empty;
        public static int SensAttEnable = 0;
        public static string SensAttWords = string.Empty;
        public static string SensAttColor = string.Empty;
        public static int SensAttGroup = 0;
        public static int SensAttOperator = 0;
        public static int SensAttCurrent = 0;
        /// <summary>
        /// Tries the MAC address first, then the disk number, and only if both are empty generates
        /// a GUID in "N" format (32 hex digits, no hyphens). The GUID is written to
        /// Settings.ClientID and saved. The getter queries the hardware again on each read and does
        /// not read Settings.ClientID back.
        /// </summary>
        public static string ClientID
		{
			get
			{
				var result = string.Empty;
				result = WCClient.Code.Common.SystemInfo.GetMacAddress();
				if (string.IsNullOrEmpty(result) || result == string.Empty)
				{
                    result = WCClient.Code.Common.SystemInfo.GetDiskNumber();
				}
				if (string.IsNullOrEmpty(result) || result == string.Empty)
				{
					result = System.Guid.NewGuid().ToString("N");
					WCClient.Properties.Settings.Default.ClientID = result;
					WCClient.Properties.Settings.Default.Save();
				}
				return result;
			}
		}
        /// <summary>
        /// Tries Environment.MachineName, then SystemInformation.ComputerName, then the
        /// COMPUTERNAME environment variable. Any exception gives an empty string, so the result is
        /// never null.
        /// </summary>
        public static string ComputerName
        {
         get
			{
				string name;
				try
				{
					if (!string.IsNullOrEmpty(System.Environment.MachineName))
					{
						name = System.Environment.MachineName;
					}
					else
					{
						if (!string.IsNullOrEmpty(System.Windows.Forms.SystemInformation.ComputerName))
						{
							name = System.Windows.Forms.SystemInformation.ComputerName;
						}
						else
						{
							if (!string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("COMPUTERNAME")))
							{
								name = System.Environment.GetEnvironmentVariable("COMPUTERNAME");
							}
							else
							{
								name = string.Empty;
							}
						}
					}
				}
				catch
				{
					name = string.Empty;
				}
				return name;
			}
        }
        /// <summary>
        /// With a CacheFolder setting the result is CacheFolder/&lt;CacheFolderName&gt;/. Without
        /// one it is the Personal folder + "/" + CacheFolderName + "/". The trailing slash matters
        /// because callers append account IDs to it. The folder is created on read if it is
        /// missing.
        /// </summary>
        public static string CacheDir
		{
			get
			{
				string dir = WCClient.Properties.Settings.Default.CacheFolder;
                if (!string.IsNullOrEmpty(dir))
                {
                    dir = System.IO.Path.Combine(WCClient.Properties.Settings.Default.CacheFolder, Common.AppInfo.CacheFolderName + "/");
                }
                else
                {
                    dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/" + Common.AppInfo.CacheFolderName + "/";
                }
				if (!System.IO.Directory.Exists(dir))
				{
					System.IO.Directory.CreateDirectory(dir);
				}
				return dir;
			}
			set
			{
				// Stores the raw base folder only in memory, without calling Save. The getter
				// appends CacheFolderName to whatever is set here.
				WCClient.Properties.Settings.Default.CacheFolder = value;
			}
		}
		/// <summary>
		/// Unlike the account folders, this one is not created here and has no trailing slash.
		/// </summary>
		public static string AllCacheDir
		{
			get
			{
				return System.IO.Path.Combine(CacheDir, "All");
			}
		}
		/// <summary>
		/// For AccountID 123456 this gives CacheDir + "123456/". The folder is not created by this
		/// getter.
		/// </summary>
		public static string AccountCacheDir
		{
			get
			{
				return System.IO.Path.Combine(CacheDir, AccountID.ToString() + "/");
			}
		}
		/// <summary>
		/// For AccountID 123456 and OperatorID 1001 this gives CacheDir + "123456/1001/". This is
		/// the layout that GetCacheOperators scans. The folder is not created here.
		/// </summary>
		public static string OperatorCacheDir
		{
			get
			{
				return System.IO.Path.Combine(CacheDir, string.Concat(new string[]
				{
					AccountID.ToString(),
					"/",
					OperatorID.ToString(),
					"/"
				}));
			}
		}
		/// <summary>
		/// Each getter in this group combines CacheDir, the account folder and a sub-folder, then
		/// creates the whole chain if it is missing. For AccountID 123456 this one gives CacheDir +
		/// "123456/Image/".
		/// </summary>
		public static string CacheImageDir
		{
			get
			{
				string dir = System.IO.Path.Combine(CacheDir, AccountID.ToString() + "/", "Image/");
				if (!System.IO.Directory.Exists(dir))
				{
					System.IO.Directory.CreateDirectory(dir);
				}
				return dir;
			}
		}
		public static string CacheVoiceDir
		{
			get
			{
				// Same pattern as CacheImageDir, giving CacheDir + "<AccountID>/Voice/".
				string dir = System.IO.Path.Combine(CacheDir, AccountID.ToString() + "/", "Voice/");
				if (!System.IO.Directory.Exists(dir))
				{
					System.IO.Directory.CreateDirectory(dir);
				}
				return dir;
			}
		}
		public static string CacheVideoDir
		{
			get
			{
				// Same pattern, giving CacheDir + "<AccountID>/Video/".
				string dir = System.IO.Path.Combine(CacheDir, AccountID.ToString() + "/", "Video/");
				if (!System.IO.Directory.Exists(dir))
				{
					System.IO.Directory.CreateDirectory(dir);
				}
				return dir;
			}
		}
		public static string CacheTmpLogDir
		{
			get
			{
				// Same pattern, giving CacheDir + "<AccountID>/TmpLog/".
				string dir = System.IO.Path.Combine(CacheDir, AccountID.ToString() + "/", "TmpLog/");
				if (!System.IO.Directory.Exists(dir))
				{
					System.IO.Directory.CreateDirectory(dir);
				}
				return dir;
			}
		}
		public static string CacheAvatarDir
		{
			get
			{
				// Same pattern, giving CacheDir + "<AccountID>/Avatar/".
				string dir = System.IO.Path.Combine(CacheDir, AccountID.ToString() + "/", "Avatar/");
				if (!System.IO.Directory.Exists(dir))
				{
					System.IO.Directory.CreateDirectory(dir);
				}
				return dir;
			}
		}
		public static string CacheFriendAvatar
		{
			get
			{
				// Nested under the account's Avatar folder. Directory.CreateDirectory creates any
				// missing intermediate folders, so Avatar/ need not exist first.
				string dir = System.IO.Path.Combine(CacheDir, AccountID.ToString() + "/", "Avatar/Friend/");
				if (!System.IO.Directory.Exists(dir))
				{
					System.IO.Directory.CreateDirectory(dir);
				}
				return dir;
			}
		}
		/// <summary>
		/// 收发文件的缓存目录：CacheDir + "&lt;AccountID&gt;/File/"，不存在时创建
		/// </summary>
		public static string FilePath
		{
			get
			{
				string dir = System.IO.Path.Combine(CacheDir, AccountID.ToString() + "/", "File/");
				if (!System.IO.Directory.Exists(dir))
				{
					System.IO.Directory.CreateDirectory(dir);
				}
				return dir;
			}
		}
        public static string AppStartPath
        {
            get
            {
				// The application's base directory. SoundDir builds on it, so bundled sounds are
				// read from the install location, not from the cache.
				return AppDomain.CurrentDomain.BaseDirectory;
            }
        }
		public static string SoundDir
		{
			get
			{
				// Not created here. The bundled default files that GetSoundFile falls back to are
				// expected under this folder.
				return System.IO.Path.Combine(AppStartPath, "Sound");
			}
		}
		public static string CustomSoundDir
		{
			get
			{
				// Per-account custom sound folder in the cache, kept separate from the bundled
				// SoundDir.
				string dir = System.IO.Path.Combine(CacheDir, AccountID.ToString() + "/", "Sound/");
				if (!System.IO.Directory.Exists(dir))
				{
					System.IO.Directory.CreateDirectory(dir);
				}
				return dir;
			}
		}
		/// <summary>
		/// Works only when both SettingManage and UserSetting are non-null; otherwise the call is
		/// silently ignored. The in-memory field is set first, so if SetField throws, the store is
		/// not updated. Exceptions are logged and not rethrown.
		/// </summary>
		public static void UpdateSetting(string name, object value)
		{
			try
			{
                if (Config.SettingManage != null)
                {
                    if (UserSetting != null)
                    {
                        Common.CheckData.SetField<Models.SettingItem>(UserSetting, name, value);
                        Config.SettingManage.UpdateSetting(name, value);
                    }
                }
			}
			catch (Exception ex)
			{
				Code.Common.LogHelper.Log("UpdateSetting error:" + ex.ToString());
			}
		}
        /// <summary>
        /// A null or empty dictionary is a no-op. Each pair goes through UpdateSetting on its own,
        /// and that method catches its own errors, so one failing key does not stop the others.
        /// </summary>
        public static void UpdateSettings(Dictionary<string,object> dicData)
        {
			if (dicData == null || dicData.Count == 0) return;
			foreach (KeyValuePair<string,object> de in dicData)
			{
				UpdateSetting(de.Key, de.Value);
			}
        }
		public static string ServerDomain
		{
			get
			{
				// Derived from WebURL on every read, so it is only meaningful once WebURL is set.
				return Common.CheckData.GetDomain(WebURL);
			}
		}
        public static string UploadURL
        {
            get
            {
                return WebURL + "upload/upload.php?accountid=" + AccountID + "&operatorid=0";
            }
        }
        public static string StyleURL
        {
            get
            {
                // Same as UploadURL with an extra storage parameter.
                return WebURL + "upload/upload.php?accountid=" + AccountID + "&operatorid=0" + "&storage=way";
            }
        }
        public static string FaceURL
        {
            get
            {
                // Always uses the http scheme; StaticHost must be a bare host name without a
                // scheme.
                return "http://" + StaticHost + "/D.gif";
            }
        }
        //DOWNLOAD
        public static string DownloadURL
        {
            get
            {
                // Built from ServerURL, not WebURL, which also needs a trailing "/".
                return ServerURL + "download.php";
            }
        }
        public static string AvatarURL
        {
            get
            {
                // Uses ServerURL and, unlike UploadURL, has no operatorid parameter.
                return ServerURL + "upload/upload.php?accountid=" + AccountID;
            }
        }
        /// <summary>
        /// The _V and _O members come in pairs for the best, good and normal tiers. They are filled
        /// by SetChatType, which takes the first number of each pair as _V and the second as _O.
        /// </summary>
        public static int ChatTypeBest_O
        {
            get;
            set;
        }
        public static int ChatTypeBest_V
        {
            get;
            set;
        }
        public static int ChatTypeGood_O
        {
            get;
            set;
        }
        public static int ChatTypeGood_V
        {
            get;
            set;
        }
        public static int ChatTypeNormal_O
        {
            get;
            set;
        }
        public static int ChatTypeNormal_V
        {
            get;
            set;
        }
        /// <summary>
        /// Resets every tier to its default first (best 10/10, good 3/3, normal 1/1), so each call
        /// starts clean. If any argument is null or empty, all three tiers keep their defaults.
        /// Each argument is "V,O". For example, "20,15" sets Best_V to 20 and Best_O to 15. A
        /// string that does not split into exactly two parts, such as "20", leaves only that tier
        /// at its default. Exceptions are logged.
        /// </summary>
        public static void SetChatType(string best,string good,string normal)
        {
            try
            {
                ChatTypeBest_V = 10;
                ChatTypeBest_O = 10;
                ChatTypeGood_V = 3;
                ChatTypeGood_O = 3;
                ChatTypeNormal_V = 1;
                ChatTypeNormal_O = 1;
                
                if (string.IsNullOrEmpty(best) || string.IsNullOrEmpty(good) || string.IsNullOrEmpty(normal))
                {
                    return;
                }
                //最佳
                string[] arr = best.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (arr.Length == 2)
                {
                    Config.ChatTypeBest_V = Common.CheckData.Check_Int(arr[0]);
                    Config.ChatTypeBest_O = Common.CheckData.Check_Int(arr[1]);
                }
                //良好
                arr = good.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (arr.Length == 2)
                {
                    Config.ChatTypeGood_V = Common.CheckData.Check_Int(arr[0]);
                    Config.ChatTypeGood_O = Common.CheckData.Check_Int(arr[1]);
                }
                //一般
                arr = normal.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (arr.Length == 2)
                {
                    Config.ChatTypeNormal_V = Common.CheckData.Check_Int(arr[0]);
                    Config.ChatTypeNormal_O = Common.CheckData.Check_Int(arr[1]);
                }
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("SetSessionTime error:" + ex.ToString());
            }
        }
        public static string CustomerVisibleFields = string.Empty;
        public static string CustomerFieldsName = string.Empty;
        /// <summary>
        /// CustomerFieldsName is URL-decoded before it is split, into "field,name" pairs separated
        /// by '|'. The first pair whose field matches exactly is used, with string.Compare's
        /// culture-sensitive, case-sensitive rules. For example, "phone,Mobile|email,Mail" with
        /// field "email" returns "Mail". Because decoding happens first, a name cannot contain ','
        /// or '|'. No match returns an empty string.
        /// </summary>
        public static string GetCustomerFieldName(string field)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(CustomerFieldsName))
            {
                string[] arr = System.Web.HttpUtility.UrlDecode(CustomerFieldsName).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (arr.Length > 0)
                {
                    foreach (string item in arr)
                    {
                        string[] arrSub = item.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrSub.Length > 1)
                        {
                            if (string.Compare(arrSub[0], field) == 0)
                            {
                                result = arrSub[1];
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 获取账号缓存文件夹中所有账号ID，排序，最近的在前
        /// </summary>
        /// <returns></returns>
        public static List<long> GetCacheAccounts()
        {
            List<long> accounts = new List<long>();
            List<DirectoryInfo> listTemp = new List<DirectoryInfo>();
            long accountid = 0;
            DirectoryInfo[] dirs = new DirectoryInfo(Config.CacheDir).GetDirectories("*", SearchOption.TopDirectoryOnly);
            foreach (DirectoryInfo item in dirs)
			{
				accountid = Common.CheckData.Check_Long(item.Name);
				if (accountid >= 100000 && accountid <= 999999)
				{
					listTemp.Add(item);
				}
			}
            var orderDir = from e in listTemp orderby e.LastWriteTime descending select e;
            foreach (DirectoryInfo item in orderDir)
            {
                accounts.Add(Common.CheckData.Check_Long(item.Name));
            }
            return accounts;
        }
        /// <summary>
        /// 获取指定账号的操作员缓存，降序排序，最近的在前
        /// </summary>
        /// <param name="accountid"></param>
        /// <returns></returns>
        public static List<long> GetCacheOperators(long accountid)
        {
            List<long> operators = new List<long>();
            List<DirectoryInfo> listTemp = new List<DirectoryInfo>();
            long operatorid = 0;
            string strDir = System.IO.Path.Combine(Config.CacheDir, accountid.ToString() + "/");
            DirectoryInfo[] dirs = new DirectoryInfo(strDir).GetDirectories("*", SearchOption.TopDirectoryOnly);
            foreach (DirectoryInfo item in dirs)
            {
                operatorid = Common.CheckData.Check_Long(item.Name);
                if (operatorid >= 1000 && operatorid <= 9999)
                {
                    listTemp.Add(item);
                }
            }
            var orderDir = from e in listTemp orderby e.LastWriteTime descending select e;
            foreach (DirectoryInfo item in orderDir)
            {
                operators.Add(Common.CheckData.Check_Long(item.Name));
            }
            return operators;
        }
        /// <summary>
        /// This getter and the Defender and group-setup getters below return fixed values and read
        /// no field. Callers always get these constants.
        /// </summary>
        public static string DefenderAdmins
        {
            get
            {
                return "";
            }
        }
        public static string DefenderWhiteList
        {
            get
            {
              return "";
            }
        }
        public static string DefenderBlackList
        {
            get
            {
              return "";
            }
        }
        public static string DefenderKeywords
        {
            get
            {
                return "";
            }
        }
		public static int DefenderKeywordsSpan
		{
			get
			{
				return 0;
			}
		}
		public static int DefenderKeywordsTimes
		{
			get
			{
				return 1;
			}
		}
        public static string DefenderGroups
        {
            get
            {
                return "";
            }
        }
        public static string GroupAddFriendCall
        {
            get { return "sbornot"; }
        }
        //间隔时间
        public static int GroupAddFriendInterval
        {
            get
            {
                return 180;
            }
        }
        public static int GroupSetupMembers
        {
            get
            {
                return 6;
            }
        }
        //间隔时间
        public static int GroupSetupInterval
        {
            get
            {
                return 15;
            }
        }
        public static string GroupSetupKeywords
        {
            get
            {
                return "";
            }
        }
        //关键词回复
        public static List<WeiXin.Models.GroupReplyItem> GroupReplyList
        {
            // Built once, on the first read, under objlockGroupReplyList. Entries are separated by
            // '|', and each entry is a URL-encoded "keywords,reply" pair. Entries with fewer than
            // two parts are skipped, and parts after the second are ignored. While
            // GroupReplyKeyWords returns an empty string, the list stays empty. The same instance
            // is returned on every call, and the lock covers only its creation, not later use by
            // callers.
            get
            {
                lock (objlockGroupReplyList)
                {
                    if (_listGroupReplys==null)
                    {
                        _listGroupReplys = new List<WeiXin.Models.GroupReplyItem>();
                        if (!string.IsNullOrEmpty(GroupReplyKeyWords))
                        {
                            //第一个参数为关键词列表，如暗号、333,第二个参数为回复的内容列表002,我爱你|003,xian
                            string[] arr = GroupReplyKeyWords.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                            string[] arrSub = null;
                            foreach (string item in arr)
                            {
                                arrSub =  item.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                if (arrSub.Length > 1)
                                {
                                    WeiXin.Models.GroupReplyItem gp = new WeiXin.Models.GroupReplyItem();
                                    gp.Keywords = System.Web.HttpUtility.UrlDecode(arrSub[0]);
                                    gp.ReplyContent = System.Web.HttpUtility.UrlDecode(arrSub[1]);
                                    _listGroupReplys.Add(gp);
                                }
                            }
                        }
                    }
                    return _listGroupReplys;
                }
            }
        }
        public static string GroupReplyKeyWords
        {
            get
            {
                return "";
            }
        }
        //启用关键词自动回复
        public static int GroupReplyEnable
        {
            get
            {
                return 1;
            }
        }
        public static int GroupReplyInterval
        {
            get
            {
                return 10;
            }
        }
        //匹配模式
        public static int GroupReplyMatchMode
        {
            get
            {
                return 0;
            }
        }
        public static string GroupReplyGroups
        {
            get
            {
                return "";
            }
        }
        public static string GroupReplyReport
        {
            get { return "manage"; }
        }
        //启动关键词回复汇报审计
        public static int GroupReplyReportEnable
        {
            get { return 1; }
        }
        //私聊、会话窗口
        public static bool AutoSaveChatList { get { return true; }  }
        public static bool AllChatTopEnable { get { return false; } }
        /// <summary>
        /// Parses the string saved for uin, such as "op1@123,op2@456,", into a Hashtable of {"op1":
        /// 123L, "op2": 456L}. Keys are URL-decoded, the first occurrence of a duplicate wins, and
        /// items that do not split into exactly two parts are skipped. The method returns null for
        /// an empty uin, an unknown uin, or when no item is valid.
        /// </summary>
        public static System.Collections.Hashtable GetChatList(string uin)
        {
            System.Collections.Hashtable result = null;
            if (string.IsNullOrEmpty(uin) || ChatList.Count == 0)
            {
                return null;
            }
            if (!ChatList.ContainsKey(uin))
            {
                return null;
            }
            string str =  ChatList[uin].ToString();
            string[] strList = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (strList.Length == 0)
            {
                return null;
            }
            string[] strSub = null;
            string operatorid = string.Empty;
            foreach (string item in strList)
            {
                strSub = item.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
                if (strSub.Length == 2)
                {
                    if (result == null)
                    {
                        result = new System.Collections.Hashtable();
                    }
                    operatorid = System.Web.HttpUtility.UrlDecode(strSub[0]);
                    if (!result.ContainsKey(operatorid))
                    {
                        result.Add(operatorid, Common.CheckData.Check_Long(strSub[1]));
                    }
                }
            }
            return result;
        }
        //保存聊天列表
        public static void SaveChatList(List<string> list,string uin)
        {
            if (list == null) return;
            string str = string.Empty;
            foreach (string item in list)
            {
                str += (item + ",");
            }
            if (_hashChatList.ContainsKey(uin))
            {
                _hashChatList[uin] = str;
            }
            else
            {
                _hashChatList.Add(uin, str);
            }
        }
        /// <summary>
        /// Exposes the live table itself, so changes made through it affect what GetChatList reads.
        /// </summary>
        public static System.Collections.Hashtable ChatList
        {
            get
            {
                return _hashChatList;
            }
        }
        public static string AppVersion
        {
            get 
            {
                // Reads the version resource of the running executable on each call. FileVersion
                // can be null when the file has no such resource.
                System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
                return fvi.FileVersion;
            }
        }
        /// <summary>
        /// The font name is resolved once and cached in fontname. It prefers 新宋体, then Microsoft
        /// YaHei UI, and otherwise falls back to 新宋体 even when that font is not installed.
        /// Assigning fontname before the first call skips the detection. The size comes from
        /// fontsize, in points. On failure the error is logged and null is returned, so callers
        /// must handle null.
        /// </summary>
        public static Font SelectFont()
        {
            if (fontname == null)
            {
                FontFamily[] ffs = FontFamily.Families;
                string[] fs = new string[ffs.Length];
                for (int i = 0; i < ffs.Length; i++)
                {
                    fs[i] = ffs[i].Name; 
                }
                if (Array.IndexOf(fs, "新宋体") != -1)
                    fontname = "新宋体";
                else
                    if (Array.IndexOf(fs, "Microsoft YaHei UI") != -1)
                        fontname = "Microsoft YaHei UI";
                if (fontname == null)
                {
                    fontname = "新宋体";
                }
            }
            try
            {
                return new Font(fontname, (float)fontsize, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            }
            catch (Exception e)
            {
                Code.Common.LogHelper.Log("初将始字体异常,error:" + e.ToString());
                return null;
            }
        }
        public static void SetProxy()
        {
            try
            {
                bool enable = Properties.Settings.Default.UseProxy > 0;
                string sProxyAddress = Properties.Settings.Default.ProxyAddress;
                int proxyPort = Properties.Settings.Default.ProxyPort;
                string proxyUserName = Properties.Settings.Default.ProxyUsername;
                string proxyPassword = Properties.Settings.Default.ProxyPassword;
                string proxyDomain = Properties.Settings.Default.ProxyDomain;
                System.Net.WebRequest.DefaultWebProxy = null;
                if (enable && !string.IsNullOrEmpty(sProxyAddress))
                {
                    if (!sProxyAddress.ToLower().StartsWith("http://"))
                    {
                        sProxyAddress = "http://" + sProxyAddress;
                    }
                    if (sProxyAddress.Length > 0)
                    {
                        string sProxyUri = sProxyAddress + ":" + proxyPort.ToString();
                        System.Uri proxyUri = new System.Uri(sProxyUri);
                        System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy(proxyUri);
                        bool enableDomain = proxyDomain.Length > 0;
                        if (enableDomain)
                        {
                            System.Net.WebRequest.DefaultWebProxy.Credentials = new System.Net.NetworkCredential(proxyUserName, proxyPassword, proxyDomain);
                        }
                        else if (proxyUserName.Length > 0)
                        {
                            System.Net.WebRequest.DefaultWebProxy.Credentials = new System.Net.NetworkCredential(proxyUserName, proxyPassword);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("SetProxy error:" + ex.ToString());
            }
        }
	
		/// <summary>
		/// Returns an empty string while UserSetting is null, or for any kind not handled below.
		/// The user's file is used only if it exists on disk; otherwise the bundled default is
		/// used. NewChat and NewWait fall back to Chat/default.wav, and NewMsg and NewVisitor fall
		/// back to Msg/default.wav.
		/// </summary>
		public static string GetSoundFile(RemindKind kind)
		{
			string text = string.Empty;
			if (Config.UserSetting == null)
			{
				return text;
			}
			if (kind == RemindKind.NewChat)
			{
				string file = Config.UserSetting.NewChatSoundFile;
				if (!string.IsNullOrEmpty(file) && System.IO.File.Exists(file))
					text = file;
				else
					text = System.IO.Path.Combine(Config.SoundDir, "Chat/default.wav");
			}
			else if (kind == RemindKind.NewMsg)
			{
				string file = Config.UserSetting.NewMsgSoundFile;
				if (!string.IsNullOrEmpty(file) && System.IO.File.Exists(file))
					text = file;
				else
					text = System.IO.Path.Combine(Config.SoundDir, "Msg/default.wav");
			}
			else if (kind == RemindKind.NewVisitor)
			{
				string file = Config.UserSetting.NewVisitorSoundFile;
				if (!string.IsNullOrEmpty(file) && System.IO.File.Exists(file))
					text = file;
				else
					text = System.IO.Path.Combine(Config.SoundDir, "Msg/default.wav");
			}
			else if (kind == RemindKind.NewWait)
			{
				string file = Config.UserSetting.NewWaitSoundFile;
				if (!string.IsNullOrEmpty(file) && System.IO.File.Exists(file))
					text = file;
				else
					text = System.IO.Path.Combine(Config.SoundDir, "Chat/default.wav");
			}
			return text;
		}
        /// <summary>
        /// 根据KEY值返回语言文字：语言的KEY值返回其区域名称(用于CultureInfo)，其他KEY(文字键，原文不在源码中)返回KEY本身
        /// </summary>
        /// <param name="lng"></param>
        /// <returns></returns>
        public static string GetLngFromKey(string lng)
        {
            string result = string.Empty;
            string key = lng;
            if (lng != null)
            {
                // Input is lowercased first, so "English" and "Chinese" match the lowercase cases.
                lng = lng.ToLower();
            }
            switch (lng)
            {
                case "chinese":
                    result = "zh-CN";
                    break;
                case "繁中":
                case "繁體中文":
                    result = "zh-TW";
                    break;
                case "翻体中文":
                    result = "zh-TW";
                    break;
                case "english":
                    result = "en-US";
                    break;
                default:
                    result = key;
                    break;
            }
            return result;
        }
        /// <summary>
        /// 根据名称返回语言KEY值
        /// </summary>
        /// <param name="lng"></param>
        /// <returns></returns>
        public static string GetLngKey(string lng)
        {
            string result = string.Empty;
            if (lng != null)
            {
                lng = lng.ToLower();
            }
            switch (lng)
            {
                case "简体中文":
                    result = "Chinese";
                    break;
                case "繁中":
                case "繁體中文":
                case "翻体中文":
                    result = "翻体中文";
                    break;
                case "english":
                    result = "English";
                    break;
                default:
                    if (string.IsNullOrEmpty(WCClient.Properties.Settings.Default.Language))
                        result = "Chinese";
                    else
                        result = WCClient.Properties.Settings.Default.Language;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Built on the first read from the saved language, with the current language inserted
        /// first, and cached for the rest of the process. Later language changes do not rebuild it
        /// here, so the labels keep the values read from Lng.Instance at build time.
        /// </summary>
        public static Dictionary<string,string> LngDic
        {
            get
            {
                if (_dicLng == null)
                {
                    _dicLng = new Dictionary<string, string>();
                    string sLng = GetLngKey(WCClient.Properties.Settings.Default.Language);
                    switch (sLng)
                    {
                        case "翻体中文":
                            _dicLng.Add("翻体中文", Language.Lng.Instance.MenuLng_TW);
                            _dicLng.Add("简体中文", Language.Lng.Instance.MenuLng_CN);
                            _dicLng.Add("English", Language.Lng.Instance.MenuLng_EN);
                            break;
                        case "English":
                            _dicLng.Add("English", Language.Lng.Instance.MenuLng_EN);
                            _dicLng.Add("简体中文", Language.Lng.Instance.MenuLng_CN);
                            _dicLng.Add("翻体中文", Language.Lng.Instance.MenuLng_TW);
                            break;
                        default:
                            _dicLng.Add("简体中文", Language.Lng.Instance.MenuLng_CN);
                            _dicLng.Add("翻体中文", Language.Lng.Instance.MenuLng_TW);
                            _dicLng.Add("English", Language.Lng.Instance.MenuLng_EN);
                            break;
                    }        
                }
                return _dicLng;
            }
        }
        /// <summary>
        /// 通过KEY值返回语言的显示名称
        /// </summary>
        /// <param name="lng"></param>
        /// <returns></returns>
        public static string GetLngName(string lng)
        {
            string result = string.Empty;
            if (LngDic.ContainsKey(lng))
            {
                result = LngDic[lng];
            }else
            result = lng;
            return result;
        }
        /// <summary>
        /// Guards only the lazy creation of _listGroupReplys in GroupReplyList.
        /// </summary>
        private static object objlockGroupReplyList = new object();
        private static List<Code.WeiXin.Models.GroupReplyItem> _listGroupReplys;  
        /// <summary>
        /// Created eagerly, so ChatList is never null and SaveChatList can add to it at any time.
        /// </summary>
        private static System.Collections.Hashtable _hashChatList = new System.Collections.Hashtable();
		/// <summary>
		/// Font size in points, read by SelectFont on each call, so a change affects every font
		/// created afterwards.
		/// </summary>
		public static decimal fontsize = new decimal(9);
        /// <summary>
        /// Null until SelectFont first runs. A non-null value skips the installed-font detection.
        /// </summary>
        public static string fontname;
        private static Dictionary<string, string> _dicLng;
    }
}
