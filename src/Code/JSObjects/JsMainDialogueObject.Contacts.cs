/*
 * Exposes two methods to the embedded Chromium page, and each one does its work on a background
 * task and then posts back to mainForm's thread with BeginInvoke to run JavaScript. ShowUserInfo
 * builds a JSON profile from a message's RecommendInfo and hands it to a script in a named frame.
 * AddUserToContact sends an add request through the session's ChatService and reports the outcome
 * by script. Both resolve per-session state with GlobalService.GetService(uin) and log exceptions
 * instead of passing them to the caller.
 */
using System;
using System.Threading.Tasks;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.WeiXin.Models;
using Chromium;
using WCClient.Code.Common;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace WCClient.Code.JSObjects
{
    public partial class JsMainDialogueObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Returns at once, and the page receives the profile later through JavaScript, or nothing
        /// if the contact or message is missing.
        /// </summary>
        public void ShowUserInfo(string uin, string username, string msgid, string ticket)
        {
            // This is resolved before the task starts; if the service is not a ChatContext, it is
            // null, so its first use inside the task throws and the catch logs it.
            var conttext = GlobalService.GetService(uin) as ChatContext;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    WXUser user = conttext.GetContactInAll(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(88736)) as WXUser;
                    if (user == null)
                    {
                        return;
                    }
                    WXMsg msg = user.GetMsg(msgid);
                    // Only a message whose Type equals 37 proceeds; an unknown msgid or any other
                    // type ends the task silently.
                    if (msg == null || msg.Type != 37)
                    {
                        return;
                    }
                    var profile = new JObject();
                    profile.Add(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(22268), uin);
                    profile.Add(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(164092), ticket);
                    profile.Add(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(94324), msgid);
                    profile.Add(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(117114), msg.RecommendInfo.UserName);
                    profile.Add(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(68308), msg.RecommendInfo.NickName);
                    // Province and city are joined with a separator string into a single field.
                    profile.Add(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(14444), msg.RecommendInfo.Province + s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(1028) + msg.RecommendInfo.City);
                    profile.Add(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(56806), CheckData.Check_Int(msg.RecommendInfo.Sex));
                    // The recommended user is looked up among all contacts; the resulting flag,
                    // plus the RemarkName when the match is a WXUser (empty otherwise), goes into
                    // the profile.
                    var existing = conttext.GetContactInAll(msg.RecommendInfo.UserName);
                    if (existing != null)
                    {
                        profile.Add(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(434142), true);
                        WXUser existingUser = existing as WXUser;
                        profile.Add(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(68100), existingUser != null ? existingUser.RemarkName : "");
                    }
                    else
                    {
                        profile.Add(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(434142), false);
                    }
                    // Queued on mainForm's thread without waiting, so the worker task finishes
                    // independently of the script run.
                    mainForm.BeginInvoke(new Action(() =>
                    {
                        // The profile is serialized as single-line JSON and placed between two
                        // script fragments before it runs in the named frame.
                        mainForm.Chromium.Browser.GetFrame(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(19330)).ExecuteJavaScript(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(434588) + JsonConvert.SerializeObject(profile, Formatting.None) + s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(702));
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(165164) + ex.ToString());
                }
            });
        }
        public void AddUserToContact(string uin, string username)
        {
            var conttext = GlobalService.GetService(uin) as ChatContext;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Same lookup by uin, hard-cast to ChatService, so a different type throws and
                    // is logged, while a null result ends the task.
                    var service = (ChatService)GlobalService.GetService(uin);
                    if (service == null)
                    {
                        return;
                    }
                    // The request text is a format string filled with the signed-in user's
                    // nickname; the returned boolean picks which script fragment the page runs.
                    bool success = service.WxAddUser(username, string.Format(GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq.fehQ9WZiae(), conttext.me.NickName));
                    mainForm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            mainForm.ExecuteJavascript(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(21278) + GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq.IRxQkJTm12() + s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(21328));
                        }
                        else
                        {
                            mainForm.ExecuteJavascript(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(21340) + GESjIr5o6jJo2nt7OB.b29hMshVVec180eFVq.mVyQQoBr9Q() + s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(21328));
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(165260) + ex.ToString());
                }
            });
        }
    }
}
