/*
 * Renders one stored chat message as an HTML fragment, picking the markup from the item's
 * StyleType code. Text, titles and names are HTML-encoded, and local media paths are resolved
 * through Camera.GetDir. Emoticons point at a fixed hosted image URL. Any exception while building
 * is swallowed, so a malformed item yields an empty string instead of an error.
 */
using System;
using System.Web;
using System.Data;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.IO;
using System.Net;
using WCClient.Code.Models;
using System.Text;
using WCClient.Code.WeChat;

namespace WCClient.Code.Data.History
{
    public partial class HSessionData : BaseData
    {
        /// <summary>
        /// Returns the markup for v. Each case appends to the result in one expression, so a
        /// failure inside a case leaves nothing partial behind.
        /// </summary>
        public string buildMsg(TmpMessageItem v)
        {
            // Starts empty and is returned as is when any cast, lookup or index in a case throws.
            string rtn = "";
            try
            {
                int type = v.StyleType;
                switch (type)
                {
                    case 0:
                        rtn += WebUtility.HtmlEncode((string)v.Msg);
                        break;
                    case 1:
                        // Index selects an entry of Jarr, and that entry's emoticonHot value
                        // becomes part of the smiley image file name.
                        rtn += "<img src='https://res.wx.qq.com/mmbizwap/zh_CN/htmledition/images/icon/common/emotion_panel/smiley/smiley_" + ((JArray)v.Jarr)[v.Index]["emoticonHot"] + ".png' />";
                        break;
                    case 2:
                        // Data holds "width,height", for example "200,150" gives max-width:200px
                        // and max-height:150px. The same string is also passed to Camera.GetDir.
                        // If there is no comma, imgsize[1] throws and the result stays empty.
                        string[] imgsize = ((string)v.Data).Split(',');
                        rtn += "<img src='" + Camera.GetDir((string)v.Data) + "' style='max-width:" + imgsize[0] + "px; max-height:" + imgsize[1] + "px' />";
                        break;
                    case 3:
                        rtn += "<video src='" + Camera.GetDir((string)v.Data) + "' style='max-width:380;max-height:300'></video>";
                        break;
                    case 4:
                        rtn += "<img class='audiostop' src='" + Camera.GetDir((string)v.Data) + "' />";
                        break;
                    case 5:
                        // TalkType 31 shows only a placeholder label. Other items get a card with
                        // the encoded Data text and a thumbnail from Path.
                        if (v.TalkType == 31)
                        {
                            rtn += "[位置]";
                        }

                        else
                        {
                            rtn += @"<div style='height:60px;width:240px;border:solid #505050 1px;color:#505050'><div style='position:relative;height:16px;overflow:hidden;border-bottom:1px solid #505050;padding:4px 6px'>" + WebUtility.HtmlEncode(Convert.ToString(v.Data)) + "</div><div style='height:37px;font-size:0'><img width='60' height='60' style='float:left;margin-left:5px;' src='" + Camera.GetDir((string)v.Path) + "'/></div></div>";
                        }
                        break;
                    case 6:
                        // Content longer than 50 characters is cut to its first 50 before
                        // encoding, so 80 characters show as 50. A missing content key makes
                        // Length throw, which gives an empty result.
                        rtn += @"<div style='height:60px;width:240px;border:solid #505050 1px;color:#505050'><div style='position:relative;height:16px;overflow:hidden;border-bottom:1px solid #505050;padding:4px 6px'>" + WebUtility.HtmlEncode(((string)((JObject)v.Jobj)["content"]).Length > 50 ? ((string)((JObject)v.Jobj)["content"]).Substring(0, 50) : ((string)((JObject)v.Jobj)["content"])) + "</div><div style='height:37px;font-size:0'><img width='37' height='37' style='float:left;margin-left:5px;' src='" + Camera.GetDir((string)v.Path) + "'/></div></div>";
                        break;
                    case 7:
                        rtn += @"<img src='" + v.midImage + "' /><video controls='controls' src='" + Camera.GetDir((string)((JObject)v.Jobj)["thumb_url"]) + "'></video>";
                        break;
                    case 8:
                        if (SHome.hmenuId == 4)
                        {
                            rtn += @"<div style='height:93px;width:240px;display:flex;border:solid #505050 1px;color:#505050'><div style='width:94px;height:93px;border:solid 1px;border-color:transparent #505050 transparent transparent'><img width='94' height='93' src='" + Camera.GetDir((string)v.Path) + "'/></div><div style='width:230px;height:93px;position:relative'><h3 style='margin-top:10px'><a target='_blank' href='https://" + WebUtility.HtmlEncode(WCDes.Decrypt(((string)((JObject)v.Jobj)["hosturl"]))) + "'>" + WebUtility.HtmlEncode((string)((JObject)v.Jobj)["title"]) + "</a></h3><div style='width:100%;position:absolute;bottom:0'><img src='img/sessionico.png' style='float:left' /><a style='margin-left:4px' href='javascript:;'>" + WebUtility.HtmlEncode((string)((JObject)v.Jobj)["appname"]) + "</a></div></div></div>";
                        }

                        else
                        {
                            rtn += @"<div style='height:60px;width:220px;border:solid #505050 1px;color:#505050'><div style='position:relative;height:16px;overflow:hidden;border-bottom:1px solid #505050;padding:4px 6px'>" + WebUtility.HtmlEncode((string)((JObject)v.Jobj)["title"]) + "</div><div style='height:37px;font-size:0'><img width='37' height='37' style='float:left;margin-left:5px;' src='" + Camera.GetDir((string)v.Path) + "'/></div></div>";
                        }
                        break;
                    case 9:
                        rtn += @"<img src='img/sessionfile.png'  />" + WebUtility.HtmlEncode((string)((JObject)v.Jobj)["title"]);
                        break;
                    case 10:
                        // Data is a JSON string array whose first element names the first smiley.
                        // The second smiley's number is the hash of the md5 field's bytes in the
                        // default encoding, cast to int.
                        string[] array = JsonConvert.DeserializeObject<string[]>((string)v.Data);
                        rtn += "<div style='width:330px'><img src='https://res.wx.qq.com/mmbizwap/zh_CN/htmledition/images/icon/common/emotion_panel/smiley/smiley_" + array[0] + ".png' /><img src='https://res.wx.qq.com/mmbizwap/zh_CN/htmledition/images/icon/common/emotion_panel/smiley/smiley_" + (int)ToolsMgr.getHash(Encoding.Default.GetBytes((string)((JObject)v.Jobj)["md5"])) + ".png' /></div>";
                        break;
                    default:
                        // An unrecognised style code is emitted as its decimal number, so the gap
                        // is visible in the output.
                        rtn += type;
                        break;
                }
            }
            catch (Exception e)
            { }

            return rtn;

        }
    }
}
