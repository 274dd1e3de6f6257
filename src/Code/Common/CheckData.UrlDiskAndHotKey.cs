/*
 * Turns text into data and back for client utilities: query parameters pulled from URLs, image
 * sources pulled from HTML, hotkey text turned into Win32-style modifier and key codes, and
 * objects saved to or loaded from files with BinaryFormatter. GetHeadImgUrlSeq builds on ParseUrl.
 * The string overload of HotKeyString checks its input and then calls the numeric overload. The
 * methods keep no shared state, so they can be called in any order.
 */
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
            // A null or empty url returns null rather than an empty collection, so callers must
            // check for null.
            if (!string.IsNullOrEmpty(url))
            {
                NameValueCollection nameValueCollection = new NameValueCollection();
                try
                {
                    Regex regex = new Regex(@"(?<name>[^?=&]+)(\=(?<value>[^&]+))?", RegexOptions.Compiled);
                    var matches = regex.Matches(url);
                    foreach (Match current in matches)
                    {
                        // Only the name is HTML-decoded. A missing value group gives an empty
                        // string, and repeated names add more values under the same key.
                        nameValueCollection.Add(HttpUtility.HtmlDecode(current.Result("${name}")), current.Result("${value}"));
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged and whatever was collected so far is still returned.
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
            // Entities are decoded first so that "&amp;" becomes a real "&" separator; otherwise
            // the regex would see "amp;seq" as the name.
            NameValueCollection nameValueCollection = CheckData.ParseUrl(HttpUtility.HtmlDecode(headimgurl));
            if (nameValueCollection == null)
            {
                result = 0L;
            }
            else
            {
                string[] values = nameValueCollection.GetValues("seq");
                bool noSeqValue;
                if (values != null)
                {
                    noSeqValue = (values.Length == 0);
                }
                else
                {
                    noSeqValue = true;
                }
                // Only the first seq value is used; when seq is absent the result stays 0.
                if (!noSeqValue)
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
                // FileMode.Create replaces any existing file of that name.
                using (Stream stream = new FileStream(file, FileMode.Create))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(stream, obj);
                }
            }
            catch (Exception ex)
            {
                // Errors go back to the caller, unlike the read path below.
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
                // Expects text like "Control+Alt+F5". Pieces are compared exactly and
                // case-sensitively, and the pieces themselves are not trimmed.
                string[] parts = shortcut.Split(new char[]
                {
                    '+'
                }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    return result;
                }
                // At least one modifier name must be present.
                if (Array.IndexOf<string>(parts, "Control") == -1 && Array.IndexOf<string>(parts, "Shift") == -1 && Array.IndexOf<string>(parts, "Alt") == -1)
                {
                    return result;
                }
                Keys keys = Keys.None;
                WCClient.Code.Common.API.User32.Modifiers modifierFlags = WCClient.Code.Common.API.User32.Modifiers.None;
                if (Array.IndexOf<string>(parts, "Control") > -1)
                {
                    modifierFlags |= WCClient.Code.Common.API.User32.Modifiers.MOD_CONTROL;
                }
                if (Array.IndexOf<string>(parts, "Shift") > -1)
                {
                    modifierFlags |= WCClient.Code.Common.API.User32.Modifiers.MOD_SHIFT;
                }
                if (Array.IndexOf<string>(parts, "Alt") > -1)
                {
                    modifierFlags |= WCClient.Code.Common.API.User32.Modifiers.MOD_ALT;
                }
                // The last piece names the key. An unknown name throws, and the handler below logs
                // it and returns false.
                keys = (Keys)Enum.Parse(typeof(Keys), parts[parts.Length - 1]);
                // Rejects a bare modifier key as the main key. For "Control+Alt+F5", modifiers
                // become MOD_CONTROL|MOD_ALT and key becomes Keys.F5 (116).
                if ((int)modifierFlags == 0 || keys == Keys.None || keys == Keys.ControlKey || keys == Keys.ShiftKey || keys == Keys.Menu)
                {
                    return result;
                }
                // The ref outputs are written only on success and are left untouched otherwise.
                modifiers = (int)modifierFlags;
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
        public static string HotKeyString(int modifiers, int key)
        {
            string text = string.Empty;
            // The bit values follow the Win32 hotkey flags: 1 Alt, 2 Control, 4 Shift, 8 Win.
            // Names are emitted in the order Control, Shift, Alt, Win, whatever the bit order.
            if ((modifiers & 2) == 2)
            {
                text += "Control";
            }
            if ((modifiers & 4) == 4)
            {
                if (text.Length != 0)
                {
                    text += " + ";
                }
                text += "Shift";
            }
            if ((modifiers & 1) == 1)
            {
                if (text.Length != 0)
                {
                    text += " + ";
                }
                text += "Alt";
            }
            if ((modifiers & 8) == 8)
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
            text += ((Keys)key).ToString();
            string result;
            // Text equal to "Return" can only come from no modifier bits plus that key, and it is
            // shown as empty.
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
                // Expects "modifiers|key", for example "3|65", which becomes "Control + Alt + A".
                string[] parts = shortcut.Split(new char[]
                {
                    '|'
                }, StringSplitOptions.RemoveEmptyEntries);
                bool valid;
                if (parts.Length > 1)
                {
                    // Both numbers must be positive. Anything else, including a string with a
                    // single part, gives an empty string.
                    valid = (CheckData.Check_Int(parts[0]) > 0 && CheckData.Check_Int(parts[1]) > 0);
                }
                else
                {
                    valid = false;
                }
                if (valid)
                {
                    text = CheckData.HotKeyString(CheckData.Check_Int(parts[0]), CheckData.Check_Int(parts[1]));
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
            // Matches only src values inside single or double quotes; unquoted src attributes are
            // skipped.
            string pattern = "<img[^>]+src\\s*=\\s*['\"]([^'\"]+)['\"][^>]*>";
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
            var matches = regex.Matches(sHtmlText);
            string[] urls;
            if (matches.Count == 0)
            {
                // No matches returns null, not an empty array.
                urls = null;
            }
            else
            {
                urls = new string[matches.Count];
                int index = 0;
                foreach (Match match in matches)
                {
                    // Group "1" is the first unnamed capture, which holds the src value.
                    urls[index++] = match.Groups["1"].Value;
                }
            }
            return urls;
        }
    }
}
