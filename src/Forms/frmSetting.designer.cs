using Chromium;
using Chromium.Event;
using NPOI.SS.Formula.PTG;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public class frmSetting : Net.HtmlUI.WinFormium
    {
        byte[] content;
        int contentOffset;
        Dictionary<object, byte[]> handlerContents = new Dictionary<object, byte[]>();
        Dictionary<object, int> handlerOffsets = new Dictionary<object, int>();
        public string GetSettings(List<SettingParam> parms, long groupid = 1)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("groupid", groupid.ToString());
            param.Add("parms", Newtonsoft.Json.JsonConvert.SerializeObject(parms));
            string url = Config.ServerURL + "api/set/get/" + Config.AccountID + "/" + DateTime.Now.Ticks;
            return RequestCommon.HttpGetData(url, "wclientapi", param);
        }
        public string GetLMSettings(List<SettingParam> parms, long groupid = 1)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("groupid", groupid.ToString());
            param.Add("parms", Newtonsoft.Json.JsonConvert.SerializeObject(parms));
            string url = Config.ServerURL + "api/set/get/" + Config.AccountID + "/" + DateTime.Now.Ticks;
            return RequestCommon.HttpGetData(url, "wclientapi/lmsetting", param);
        }
        public string GetAutoReplySettings(List<SettingParam> parms, long groupid = 1)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("groupid", groupid.ToString());
            param.Add("parms", Newtonsoft.Json.JsonConvert.SerializeObject(parms));
            string url = Config.ServerURL + "api/set/get/" + Config.AccountID + "/" + DateTime.Now.Ticks;
            return RequestCommon.HttpGetData(url, "wclientapi/autoreplysetting", param);
        }
        public string GetChannelSettings(List<SettingParam> parms, long groupid = 1)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("groupid", groupid.ToString());
            param.Add("parms", Newtonsoft.Json.JsonConvert.SerializeObject(parms));
            string url = Config.ServerURL + "api/set/get/" + Config.AccountID + "/" + DateTime.Now.Ticks;
            return RequestCommon.HttpGetData(url, "wclientapi/channelsetting", param);
        }
        public string GetRobotSettings(List<SettingParam> parms, long groupid = 1)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("groupid", groupid.ToString());
            param.Add("parms", Newtonsoft.Json.JsonConvert.SerializeObject(parms));
            string url = Config.ServerURL + "api/set/get/" + Config.AccountID + "/" + DateTime.Now.Ticks;
            return RequestCommon.HttpGetData(url, "wclientapi/robotsetting", param);
        }
        public string GetKeywordReplySettings(int accessway = 0)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            string url = Config.ServerURL + "api/set/get/" + Config.AccountID + "/" + DateTime.Now.Ticks;
            param.Add("accessway", accessway.ToString());
            return RequestCommon.HttpGetData(url, "channel/keyword/reply/setting", param);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void frmSetting_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                var notMainFrame = !e.Frame.IsMain;
                if (notMainFrame)
                {
                    return;
                }
                var callbackData = new Newtonsoft.Json.Linq.JObject();
                callbackData["startupstorage"] = Config.StartupStorage;
                callbackData["recvmsg"] = RecvMsg.GetRecvMsg();
                callbackData["AccountID"] = Config.AccountID;
                callbackData["OperatorID"] = Config.OperatorID;
                callbackData["operatorName"] = Config.OperatorName;
                callbackData["GroupID"] = Config.GroupID;
                callbackData["serverUrl"] = Config.ServerURL;
                callbackData["WebURL"] = Config.WebURL;
                callbackData["StaticHost"] = Config.StaticHost;
                callbackData["FileHost"] = Config.FileHost;
                callbackData["userinfo"] = Config.UserInfo;
                callbackData["ImageHost"] = Config.ImageHost;
                callbackData["role"] = Config.RoleInfo;
                callbackData["token"] = Config.Token;
                callbackData["Avatar"] = Config.Avatar;
                callbackData["settings"] = Newtonsoft.Json.Linq.JToken.FromObject(Config.UserSetting);
                callbackData["WeChatMode"] = Config.WeChatMode;
                callbackData["ShieldTencent"] = Config.ShieldTencent;
                callbackData["AccountPermission"] = Config.AccountPermission.ToJsonString();
                callbackData["MPHost"] = Config.MPHost;
                callbackData["WeChatHost"] = Config.WeChatHost;
                callbackData["WeiboHost"] = Config.WeiboHost;
                callbackData["SMSHost"] = Config.SMSHost;
                callbackData["QYHost"] = Config.QYHost;
                callbackData["WXKFHost"] = Config.WXKFHost;
                callbackData["APPKFHost"] = Config.APPKFHost;
                var groupList = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                callbackData["cacheGroupList"] = groupList == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(groupList);
                var operators = OperatorCacheManager.GetOperators();
                callbackData["operators"] = operators == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(operators);
                var currentRole = OperatorCacheManager.GetCacheModel<RoleItem>(string.Format("{0}", Config.RoleID), "");
                callbackData["roleID"] = currentRole == null ? "" : currentRole.ID.ToString();
                callbackData["roleType"] = currentRole == null ? "" : currentRole.Type.ToString();
                callbackData["roleLevel"] = currentRole == null ? "" : currentRole.Level.ToString();

                callbackData["Shield"] = WebViewManager.GetShield().ToJsonString();

                ExecuteJavascript("window.initSetting(" + callbackData.ToString(Newtonsoft.Json.Formatting.None) + ")");
            }
            catch (Exception ex)
            {
                LogHelper.Common("设置页加载完成：" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == NativeConstants.DevToolsMessage && (int)m.WParam == NativeConstants.DevToolsCommand)
            {
                Chromium.ShowDevTools(null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void frmSetting_OnProcessRequest(object sender, CfxProcessRequestEventArgs e)
        {
            e.Callback.Continue();
            e.SetReturnValue(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void frmSetting_OnResourceHandlerRequested(object sender, CfxGetResourceHandlerEventArgs e)
        {
            try
            {
                if (!e.Request.Url.Contains("channel/keyword"))
                {
                    e.SetReturnValue(null);
                }

                else
                {
                    byte[] requestContent = Encoding.UTF8.GetBytes(RequestCommon.HttpGet(e.Request.Url));
                    CfxResourceHandler cr = new CfxResourceHandler();
                    lock (handlerContents)
                    {
                        handlerContents[cr] = requestContent;
                        handlerOffsets[cr] = 0;
                    }
                    cr.ProcessRequest += new CfxProcessRequestEventHandler(frmSetting_OnProcessRequest);
                    cr.GetResponseHeaders += new CfxGetResponseHeadersEventHandler(cr_OnGetResponseHeaders);
                    cr.ReadResponse += new CfxReadResponseEventHandler(cr_OnReadResponse);
                    e.SetReturnValue(cr);
                }


            }
            catch (Exception ex)
            {
                LogHelper.Common("BeforeResourceLoad:" +ex.ToString());
                e.SetReturnValue(null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void  cr_OnGetResponseHeaders(object sender, CfxGetResponseHeadersEventArgs e)
        {
            byte[] c;
            lock (handlerContents)
            {
                c = handlerContents[sender];
            }
            e.ResponseLength = c.Length;
            e.Response.MimeType = "application/json";
            e.Response.Status = 200;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cr_OnReadResponse(object sender, CfxReadResponseEventArgs e)
        {
            byte[] c = null;
            int offset;
            lock (handlerContents)
            {
                c = handlerContents[sender];
                offset = handlerOffsets[sender];
            }
            int count = Math.Min(c.Length - offset, e.BytesToRead);
            if (count <= 0)
            {
                lock (handlerContents)
                {
                    handlerContents.Remove(sender);
                    handlerOffsets.Remove(sender);
                }
                e.BytesRead = 0;
                e.SetReturnValue(false);
                return;
            }
            e.BytesRead = count;
            Marshal.Copy(c, offset, e.DataOut, count);
            lock (handlerContents)
            {
                handlerOffsets[sender] = offset + count;
            }
            e.SetReturnValue(true);
        }
    }
}
