/*
 * Static helpers for this partial class cover several jobs. They scan text against the
 * pipe-separated SensitiveWords setting and decode the pipe-separated FriendCategory setting. They
 * build SQLite connection strings and DES-encrypt strings to uppercase hex and back. They classify
 * contact names and cache avatar and message images under the Config directories. One instance
 * method hands a file to an asynchronous upload. Encrypt and Decrypt only round-trip when given
 * the same key. Most failures in crypto and in saving images are caught and reported as an empty
 * string or false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms; 
using System.Drawing;
using System.Data;
using System.Security.Cryptography;
using System.Web;
using Newtonsoft.Json;
using ThoughtWorks.QRCode.Codec;
using Newtonsoft.Json.Linq;
using ICSharpCode.SharpZipLib.Zip;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;

namespace WCClient.Code.WeiXin
{
    public partial class WeiXinApp
    {
        public static bool FindSensitiveWords(string txt, out string word)
        {
            // Returns true at the first listed word that occurs in txt, with word holding that
            // match. When nothing matches, word is left as the last entry tried, or empty if the
            // list was empty. For example, SensitiveWords "abc|xyz" and txt "the xyz" give "abc"
            // not found, then "xyz" at index 4, so the result is true and word is "xyz".
            bool ok = false;
            word = string.Empty;
            string[] ws = { };
            if (!string.IsNullOrEmpty(txt) && !string.IsNullOrEmpty(SensitiveWords))
            {
                // RemoveEmptyEntries drops the blanks produced by "a||b" or a trailing '|'. This
                // matters because IndexOf("") returns 0, so an empty entry would match every text.
                ws = SensitiveWords.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            }
            if (ws.Length > 0)
            {
                foreach (var w in ws)
                {
                    word = w;
                    if (txt.IndexOf(word) > -1)
                    {
                        ok = true;
                        break;
                    }
                }
            }
            return ok;
        }

        //获取分组列表
        public static List<string> GetCategoryList()
        {
            // Returns an empty list, not null, when the setting is empty. Each entry is
            // URL-decoded, so "a%20b|c" yields "a b" and "c".
            List<string> lst = new List<string>();
            if (string.IsNullOrEmpty(FriendCategory)) return lst;
            string[] list = FriendCategory.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var fc in list)
            {
                lst.Add(HttpUtility.UrlDecode(fc));
            }
            return lst;
        }

        #region 数据库连接字符串 sqlite3 

        public static string GetSQLiteConnectionString(string sqlitePath)
        {
            // The path is inserted as-is, without quoting or escaping.
            return "Data Source=" + sqlitePath + ";";
        }

        #endregion

        #region 加解密

        public static string Encrypt(string pToEncrypt, string sKey)
        {
            try
            {
                // The text is taken as UTF-8 bytes and encrypted with DES. Both the key and the IV
                // are the ASCII bytes of sKey, so sKey must produce exactly 8 bytes; otherwise
                // setting Key throws and the method returns "".
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();

                //把字符串放到byte数组中 
                byte[] inputByteArray = Encoding.UTF8.GetBytes(pToEncrypt);

                //建立加密对象的密钥和偏移量 
                //原文使用ASCIIEncoding.ASCII方法的GetBytes方法 
                //使得输入密码必须输入英文文本 
                des.Key = Encoding.ASCII.GetBytes(sKey);
                des.IV = Encoding.ASCII.GetBytes(sKey);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock writes the last padded block, and without it ms would be missing
                // the final bytes. With default PKCS7 padding, a 5-byte input becomes 8 ciphertext
                // bytes, which is 16 hex characters.
                cs.FlushFinalBlock();
                byte[] ret = ms.ToArray();
                StringBuilder ret2 = new StringBuilder();
                for (int i = 0; i < ret.Length; i++)
                {
                    // Each byte becomes two uppercase hex digits, for example 10 becomes "0A".
                    // This is the format Decrypt parses.
                    ret2.AppendFormat("{0:X2}", ret[i]);
                }
                return ret2.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// DES 解密字符串
        /// </summary>
        public static string Decrypt(string pToDecrypt, string sKey)
        {
            try
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // Pairs of hex digits are turned back into bytes, so "0AFF" becomes {0x0A, 0xFF}.
                // A trailing odd character is ignored by the integer division. Non-hex input, a
                // wrong key or bad padding throws inside the try, giving "".
                byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
                for (int x = 0; x < pToDecrypt.Length / 2; x++)
                {
                    int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
                    inputByteArray[x] = (byte)i;
                }

                //建立加密对象的密钥和偏移量，此值重要，不能修改 
                des.Key = Encoding.ASCII.GetBytes(sKey);
                des.IV = Encoding.ASCII.GetBytes(sKey);
                MemoryStream _ms = new MemoryStream();
                CryptoStream _cs = new CryptoStream(_ms, des.CreateDecryptor(), CryptoStreamMode.Write);
                _cs.Write(inputByteArray, 0, inputByteArray.Length);
                _cs.FlushFinalBlock();
                // Padding has been removed by FlushFinalBlock, and the bytes are read as UTF-8 to
                // mirror Encrypt.
                return System.Text.Encoding.UTF8.GetString(_ms.ToArray());
            }
            catch
            {
                return "";
            }
        }

        #endregion

        public static bool isRoomContact(string name)
        {
            // A name counts as a group-chat contact when it contains "@chatroom"; null or empty
            // gives false.
            if (string.IsNullOrEmpty(name)) 
                return false;
            else return name.Contains("@chatroom");
        }

        public static bool IsNormalUser(string name)
        {
            // Null or empty names are not normal users.
            if (string.IsNullOrEmpty(name)) return false;

            string[] specNames = new string[]
            {
                "weixin","filehelper","floatbottle","shakeapp","lbsapp","medianote",
                "qqmail","fmessage","tmessage","qmessage","qqsync","mmsportshare",
                "unfinmpessagelist","wechatpaysuggestion","newsapp","facebookapp","masssendapp",
                "brandsessionholder","officialaccounts","notification_messages","galleryapp",
                "newappbox","newsapp_fav","appsearch_greeting","popularize","marketingbizcomm",
                "wegame_invite_card","weixinweibin","openim_weblogin_floatbar","jdcs_utf8",
                "voip_hide","voiceremindmsg","kefupack_level_1","kefutoolsmsgrecord",
                "kefutest033001","kefu_wechat_test","keyunehco","dingyue","filehelper",
                "appbrandcustomerservicemsg",
                "gh_43f2581f6fd6",
                "gh_f0a92aa7146c" ,
                "gh_8f470dead092" ,
                "gh_3dfda90e39d6",
                "gh_9554a1a40cf1",
                "weixingongzhong",
                "gh_16b7c7a5a501",
                "gh_93ec9662505d" ,
                "gh_c450bbaf3233" ,
                "gh_fa7fab6e64bf",
                "gh_fa7fab6e64bf" ,
                "gh_ed09b718e69a",
                "gh_c112c643dab9",
                "gh_ddaa86d6bd07",
                "gh_560421a5c01c",
                "gh_779acce19bb8" ,
                "gh_ebd4222f4aba",
                "gh_a274c60c603e" ,
                "gh_880d416092d8" ,
                "gh_357848cba941",
                "gh_5e82fbe6c31a" ,
                "gh_411c7875da2f",
                "gh_a13db3bda209",
                "gh_8aaa3de94d93",
                "gh_9526358d1360" ,
                "gh_92cb04d70d46",
                "gh_11cd231dab0a",
                "gh_21ffea8de27f",
                "gh_b083c10cb9ba" ,
                "gh_6319eb3e09eb",
                "gh_2024ed5a4426",
                "gh_1167c46826c3" ,
                "gh_771dd0da9699",
                "gh_03a15ba965e5",
                "gh_c826b05d95de" ,
                "gh_67d87370da1e" ,
                "gh_6b5d44b2175c" ,
                "gh_dda1143ccb80",
                "gh_3ce5a9d5e150" ,
                "gh_cb7b68a008da" ,
                "gh_c16e7184178b",
                "gh_df545a8cc31b" ,
                "gh_06a923aef827" ,
                "gh_76eeaedda7ab" ,
                "gh_431e5803f994",
                "gh_64b9809479a5" ,
                "gh_c3880f313e95",
                "gh_accd159b2d79" ,
                "gh_1616856a402a"  ,
                "gh_4699c67d9f5a" ,
            };
            // Any name not in the built-in list of service and system account names counts as a
            // normal user. Enumerable.Contains uses the default string comparer here, so the match
            // is exact and case-sensitive.
            return !specNames.Contains(name);
        }

        /// <summary>
        /// 保存头像到指定目录
        /// </summary>
        public static bool SaveAvatar(string fileid, Image img, string extension = ".jpg")
        {
            try
            {
                // A null image returns false at once, so ok is false from here on.
                bool ok = img == null;
                if (ok) return false;
                // The file name is fileid plus extension, for example "u1" gives "u1.jpg".
                // Image.Save(string) does not pick the format from this extension.
                string file = Path.Combine(Config.CacheAvatarDir, fileid + extension);
                if (!ok && !Directory.Exists(Config.CacheAvatarDir))
                {
                    Directory.CreateDirectory(Config.CacheAvatarDir);
                }
                // An already cached file is kept rather than overwritten, and the method still
                // returns true.
                if (!ok && !File.Exists(file))
                {
                    img.Save(file);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as a directory that cannot be created or a failed save, is
                // logged and reported as false.
                LogHelper.Log(string.Format("保存头像错误：{0}", ex.ToString()));
                return false;
            }
        }

        public static bool SaveMsgImage(Image img, string name)
        {
            try
            {
                bool ok = img == null;
                if (ok) return false;
                // The same rules as SaveAvatar apply, except that name is used as the complete
                // file name, extension included.
                string file = Path.Combine(Config.CacheImageDir, name);
                if (!ok && !Directory.Exists(Config.CacheImageDir))
                {
                    Directory.CreateDirectory(Config.CacheImageDir);
                }
                if (!ok && !File.Exists(file))
                {
                    img.Save(file);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log(string.Format("保存消息图片错误：{0}", ex.ToString()));
                return false;
            }
        }

        /// <summary>
        /// 发送文件给微信用户,文件可以是图片，视频，文本
        /// </summary>
        public void SendFileToWXUser(string file, WXUser _friendUser, WXUser _meUser, string filerename = "")
        {
            try
            {
                FileInfo fi = new FileInfo(file);
                string[] picExts = new string[] { "{PIC_EXT_1}", "{PIC_EXT_2}", "{PIC_EXT_3}", "{PIC_EXT_4}", "{PIC_EXT_5}" };
                // FileInfo.Extension includes the leading dot and is lowercased, so the lookup in
                // picExts is case-insensitive on the file side.
                bool ispic = Array.IndexOf(picExts, fi.Extension.ToLower()) > -1;
                if (_friendUser != null && _meUser != null)
                {
                    // BeginInvoke runs the upload on a pool thread, so this method returns at
                    // once. Exceptions thrown inside UploadSendFromFileAsync are not caught by the
                    // surrounding try. Nothing is sent if either user is null.
                    new Action(() => UploadSendFromFileAsync(fi, ispic, _friendUser, _meUser, filerename)).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // Only errors during setup land here, such as an invalid path passed to FileInfo.
                LogHelper.Log(string.Format("Send file to wx user error：{0}", ex.ToString()));
            }
        }
    }
}
