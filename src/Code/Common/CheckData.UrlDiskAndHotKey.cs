using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Common.API;
using System.Collections.Specialized;
using System.Web;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace WCClient.Code.Common
{
    public static partial class CheckData
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NameValueCollection ParseUrl(string url)
        {
            NameValueCollection result;
            if (!string.IsNullOrEmpty(url))
            {
                NameValueCollection nameValueCollection = new NameValueCollection();
                try
                {
                    Regex regex = new Regex(@"(?<name>[^?=&]+)(\=(?<value>[^&]+))?", RegexOptions.Compiled);
                    var matches = regex.Matches(url);
                    foreach (Match current in matches)
                    {
                        nameValueCollection.Add(HttpUtility.HtmlDecode(current.Result("${name}")), current.Result("${value}"));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("CheckData.ParseUrl: " + ex.ToString());
                }
                result = nameValueCollection;
                return result;
            }
            result = null;
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetHeadImgUrlSeq(string headimgurl)
        {
            long result = 0L;
            if (string.IsNullOrEmpty(headimgurl))
            {
                result = 0L;
                return result;
            }
            NameValueCollection nameValueCollection = CheckData.ParseUrl(HttpUtility.HtmlDecode(headimgurl));
            if (nameValueCollection == null)
            {
                result = 0L;
            }
            else
            {
                string[] values = nameValueCollection.GetValues("seq");
                bool flag3;
                if (values != null)
                {
                    flag3 = (values.Length == 0);
                }
                else
                {
                    flag3 = true;
                }
                if (!flag3)
                {
                    result = CheckData.Check_Long(values[0]);
                }
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteObjectToDisk(string file, object obj)
        {
            try
            {
                using (Stream stream = new FileStream(file, FileMode.Create))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(stream, obj);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object ReadObjectFromDisk(string file)
        {
            object result;
            try
            {
                using (Stream stream = new FileStream(file, FileMode.Open))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    result = binaryFormatter.Deserialize(stream);
                }
            }
            catch
            {
                result = null;
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Check_ShortCut(string shortcut, ref int modifiers, ref int key)
        {
            bool result = false;
            try
            {
                if (string.IsNullOrEmpty(shortcut))
                {
                    return result;
                }
                shortcut = shortcut.Trim();
                string[] array = shortcut.Split(new char[]
                {
                    '+'
                }, StringSplitOptions.RemoveEmptyEntries);
                if (array.Length == 0)
                {
                    return result;
                }
                if (Array.IndexOf<string>(array, "Control") == -1 && Array.IndexOf<string>(array, "Shift") == -1 && Array.IndexOf<string>(array, "Alt") == -1)
                {
                    return result;
                }
                Keys keys = Keys.None;
                WCClient.Code.Common.API.User32.Modifiers modifiers2 = WCClient.Code.Common.API.User32.Modifiers.None;
                if (Array.IndexOf<string>(array, "Control") > -1)
                {
                    modifiers2 |= WCClient.Code.Common.API.User32.Modifiers.MOD_CONTROL;
                }
                if (Array.IndexOf<string>(array, "Shift") > -1)
                {
                    modifiers2 |= WCClient.Code.Common.API.User32.Modifiers.MOD_SHIFT;
                }
                if (Array.IndexOf<string>(array, "Alt") > -1)
                {
                    modifiers2 |= WCClient.Code.Common.API.User32.Modifiers.MOD_ALT;
                }
                keys = (Keys)Enum.Parse(typeof(Keys), array[array.Length - 1]);
                if ((int)modifiers2 == 0 || keys == Keys.None || keys == Keys.ControlKey || keys == Keys.ShiftKey || keys == Keys.Menu)
                {
                    return result;
                }
                modifiers = (int)modifiers2;
                key = (int)keys;
                result = true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("CheckData.Check_ShortCut: " + ex.ToString());
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string HotKeyString(int m, int k)
        {
            string text = string.Empty;
            if ((m & 2) == 2)
            {
                text += "Control";
            }
            if ((m & 4) == 4)
            {
                if (text.Length != 0)
                {
                    text += " + ";
                }
                text += "Shift";
            }
            if ((m & 1) == 1)
            {
                if (text.Length != 0)
                {
                    text += " + ";
                }
                text += "Alt";
            }
            if ((m & 8) == 8)
            {
                if (text.Length != 0)
                {
                    text += " + ";
                }
                text += "Win";
            }
            if (text.Length != 0)
            {
                text += " + ";
            }
            text += ((Keys)k).ToString();
            string result;
            if (string.Compare(text, "Return", true) == 0)
            {
                result = "";
            }
            else
            {
                result = text;
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string HotKeyString(string shortcut)
        {
            string text = string.Empty;
            if (!string.IsNullOrEmpty(shortcut))
            {
                text = string.Empty;
                string[] array = shortcut.Split(new char[]
                {
                    '|'
                }, StringSplitOptions.RemoveEmptyEntries);
                bool flag;
                if (array.Length > 1)
                {
                    flag = (CheckData.Check_Int(array[0]) > 0 && CheckData.Check_Int(array[1]) > 0);
                }
                else
                {
                    flag = false;
                }
                if (flag)
                {
                    text = CheckData.HotKeyString(CheckData.Check_Int(array[0]), CheckData.Check_Int(array[1]));
                }
                else
                {
                    text = "";
                }
                return text;
            }
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string[] GetHtmlImageUrlList(string sHtmlText)
        {
            string pattern = "<img[^>]+src\\s*=\\s*['\"]([^'\"]+)['\"][^>]*>";
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
            var matches = regex.Matches(sHtmlText);
            string[] array;
            if (matches.Count == 0)
            {
                array = null;
            }
            else
            {
                array = new string[matches.Count];
                int num = 0;
                foreach (Match match in matches)
                {
                    array[num++] = match.Groups["1"].Value;
                }
            }
            return array;
        }
    }
}
