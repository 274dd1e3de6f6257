/*
 * Settings are read from and written to the server here, and the embedded Chromium page is fed
 * with resources and environment data. Each settings method builds a small form dictionary, adds
 * an account-specific URL to setting.ashx and passes both, with an action name, to
 * RequestCommon.HttpGetData, returning its string unchanged. Resource requests follow a fixed
 * order: WebBrowser_OnGetResourceHandler stores the resource bytes and a zero read offset under
 * the new handler, then the header and read callbacks look up that handler's entries by sender.
 * After the main frame loads, account, role, operator and host values are sent to the page's
 * SetEnv function.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using Chromium.WebBrowser;
using Chromium.Event;
using System.Web;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Models;
using System.Management;
using WCClient.Code;
using System.Runtime.Serialization.Json;
using Chromium;
using System.Runtime;

namespace WCClient.Forms
{
    public partial class frmSetting : Net.HtmlUI.WinFormium
    {
        /// <summary>
        /// Holds the bytes of the latest resHost request. The header and read handlers use the
        /// bytes kept for their own handler in resourceContents.
        /// </summary>
        private byte[] content;

        /// <summary>
        /// Each resource handler maps to its own bytes and read position, so several resources can
        /// load at once without sharing the single content field; entries are removed once a
        /// handler's data is fully read.
        /// </summary>
        private readonly Dictionary<object, byte[]> resourceContents = new Dictionary<object, byte[]>();
        private readonly Dictionary<object, int> readOffsets = new Dictionary<object, int>();

        /// <summary>
        /// 获取服务器设置
        /// </summary>
        /// <param name="parms"></param>
        /// <returns></returns>
        public string GetSettings(List<SettingParam> parms,long groupid=1)
        {

            // The parameter list is sent as one JSON string under "param", next to the group id,
            // which defaults to 1.
            Dictionary<string, string> dics = new Dictionary<string, string>();
            dics.Add("groupid", groupid.ToString());
            dics.Add("param", Newtonsoft.Json.JsonConvert.SerializeObject(parms));

            // The MicroTime value is the current tick count, so every call produces a different
            // URL; the action name passed to HttpGetData tells the requests to this endpoint
            // apart.
            string url = WCClient.Code.Config.ServerURL + "/account/setting.ashx?accountid=" + WCClient.Code.Config.AccountID.ToString() + "&MicroTime=" + DateTime.Now.Ticks.ToString();
            return WCClient.Code.RequestCommon.HttpGetData(url, "GetSettings", dics);
        }

        /// <summary>
        /// 获取连锁服务器设置
        /// </summary>
        /// <param name="parms"></param>
        /// <returns></returns>
        public string GetLMSettings(List<SettingParam> parms, long groupid = 1)
        {

            Dictionary<string, string> dics = new Dictionary<string, string>();
            dics.Add("groupid", groupid.ToString());
            dics.Add("param", Newtonsoft.Json.JsonConvert.SerializeObject(parms));

            string url = WCClient.Code.Config.ServerURL + "/account/setting.ashx?accountid=" + WCClient.Code.Config.AccountID.ToString() + "&MicroTime=" + DateTime.Now.Ticks.ToString();
            return WCClient.Code.RequestCommon.HttpGetData(url, "GetLMSettings", dics);
        }

        /// <summary>
        /// 获取自动回复设置
        /// </summary>
        /// <param name="parms"></param>
        /// <returns></returns>
        public string GetAutoReplySettings(List<SettingParam> parms, long groupid = 1)
        {

            Dictionary<string, string> dics = new Dictionary<string, string>();
            dics.Add("groupid", groupid.ToString());
            dics.Add("param", Newtonsoft.Json.JsonConvert.SerializeObject(parms));

            string url = WCClient.Code.Config.ServerURL + "/account/setting.ashx?accountid=" + WCClient.Code.Config.AccountID.ToString() + "&MicroTime=" + DateTime.Now.Ticks.ToString();
            return WCClient.Code.RequestCommon.HttpGetData(url, "GetAutoReplySettings", dics);
        }

        /// <summary>
        /// 获取渠道设置
        /// </summary>
        /// <param name="parms"></param>
        /// <returns></returns>
        public string GetChannelSettings(List<SettingParam> parms, long groupid = 1)
        {

            Dictionary<string, string> dics = new Dictionary<string, string>();
            dics.Add("groupid", groupid.ToString());
            dics.Add("param", Newtonsoft.Json.JsonConvert.SerializeObject(parms));

            string url = WCClient.Code.Config.ServerURL + "/account/setting.ashx?accountid=" + WCClient.Code.Config.AccountID.ToString() + "&MicroTime=" + DateTime.Now.Ticks.ToString();
            return WCClient.Code.RequestCommon.HttpGetData(url, "GetChannelSettings", dics);
        }

        /// <summary>
        /// 获取机器人设置
        /// </summary>
        /// <param name="parms"></param>
        /// <returns></returns>
        public string GetRobotSettings(List<SettingParam> parms, long groupid = 1)
        {

            Dictionary<string, string> dics = new Dictionary<string, string>();
            dics.Add("groupid", groupid.ToString());
            dics.Add("param", Newtonsoft.Json.JsonConvert.SerializeObject(parms));

            string url = WCClient.Code.Config.ServerURL + "/account/setting.ashx?accountid=" + WCClient.Code.Config.AccountID.ToString() + "&MicroTime=" + DateTime.Now.Ticks.ToString();
            return WCClient.Code.RequestCommon.HttpGetData(url, "GetRobotSettings", dics);
        }

        /// <summary>
        /// 获取关键词设置
        /// </summary>
        public string GetKeywordReplySettings(int accessway=0)
        {
            // Only the access way is sent here; no group id or parameter list is included.
            Dictionary<string, string> dics = new Dictionary<string, string>();            
            dics.Add("accessway", accessway.ToString());
            string url = WCClient.Code.Config.ServerURL + "/account/setting.ashx?accountid=" + WCClient.Code.Config.AccountID.ToString() + "&MicroTime=" + DateTime.Now.Ticks.ToString();
            return WCClient.Code.RequestCommon.HttpGetData(url, "GetKeywordReplySettings", dics);


        }

        /// <summary>
        /// 修改设置
        /// </summary>
        /// <param name="parms"></param>
        /// <returns></returns>
        public string UpdateSettings(List<object> parms,long groupid=1)
        {
            Dictionary<string, string> dics = new Dictionary<string, string>();
            dics.Add("groupid", groupid.ToString());
            // Unlike the read methods, the serialized parameter JSON is URL-encoded before it is
            // placed in the dictionary.
            dics.Add("param", System.Web.HttpUtility.UrlEncode(Newtonsoft.Json.JsonConvert.SerializeObject(parms)));
           
            string url = WCClient.Code.Config.ServerURL + "/account/setting.ashx?accountid=" + WCClient.Code.Config.AccountID.ToString() + "&MicroTime=" + DateTime.Now.Ticks.ToString();
            return WCClient.Code.RequestCommon.HttpGetData(url, "UpdateSettings", dics);
        }

        //加载资源
        private void WebBrowser_OnGetResourceHandler(object sender, CfxGetResourceHandlerEventArgs e)
        {
            CfxResourceHandler handler = null;
            try
            {

                // Local file URLs get no custom handler; returning null leaves them to the
                // browser's own loading.
                bool isSysFile = e.Url.StartsWith("file:///");
                  
                if (isSysFile)
                {
                    handler = null;
                    e.SetReturnValue(handler);
                    return;
                }

                content = (byte[])Resources.ResourceManager.GetObject(e.Url.Replace("resHost://", ""));
                // A name with no matching resource returns null, so no handler is created and no
                // dictionary entries are added.
                if (content == null)
                {
                    e.SetReturnValue(null);
                    return;
                }
                handler = new CfxResourceHandler();
                // Both entries must exist before the handler is returned, because the header
                // callback reads this buffer through the indexer and would throw if it were
                // missing.
                resourceContents[handler] = content;
                readOffsets[handler] = 0;
                handler.GetResponseHeaders += HandlerGetResponseHeaders;
                handler.ReadResponse += HandlerReadResponse;
                handler.ProcessRequest += HandlerProcessRequest;

                e.SetReturnValue(handler);
            }
            catch (Exception ex)
            {
                // Any failure is logged and answered with null, so the browser gets no custom
                // handler for this URL.
                Code.Log.WriteError("FrmSetting.WebBrowser_OnGetResourceHandler:" + ex.ToString());

                e.SetReturnValue(null);
                return;
            }
        }
        //处理请求
        private void HandlerProcessRequest(object sender, CfxProcessRequestEventArgs e)
        {
            //响应
            e.Callback.Continue();

            // The data is already in memory, so the request continues at once and returns true to
            // accept it.
            e.SetReturnValue(true);
        }
        //读取response
        private void HandlerReadResponse(object sender, CfxReadResponseEventArgs e)
        {
            byte[] File;

            // The bytes come from the entry registered for this handler, not from the shared
            // content field, which a later request may have replaced.
            File = resourceContents[sender];
            int offset;
            // If no offset is stored, TryGetValue leaves offset at 0, so reading starts at the
            // beginning.
            readOffsets.TryGetValue(sender, out offset);
            // The resource is copied in pieces no larger than the browser's buffer.
            int count = Math.Min(e.BytesToRead, File.Length - offset);
            // When nothing is left, both entries are dropped and false is returned, which ends the
            // response. Example: 10000 bytes with a 4096-byte buffer are copied as 4096, 4096 and
            // 1808 bytes; the fourth call finds count 0 and finishes.
            if (count <= 0)
            {
                resourceContents.Remove(sender);
                readOffsets.Remove(sender);
                e.BytesRead = 0;
                e.SetReturnValue(false);
                return;
            }
            // The chunk is copied into the browser's unmanaged output buffer, and the offset
            // advances by the same count so the next call continues where this one stopped.
            Marshal.Copy(File, offset, e.DataOut, count);
            readOffsets[sender] = offset + count;
            e.BytesRead = count;

            e.SetReturnValue(true);
        }

        //响应头
        private void HandlerGetResponseHeaders(object sender, CfxGetResponseHeadersEventArgs e)
        {
            e.ResponseHeaders.StatusCode = 200;
            e.ResponseHeaders.MimeType = "text/html";
            // Every resource is answered as 200 text/html. The return value is the response
            // length, taken from this handler's own buffer that is read afterwards.
            e.SetReturnValue(resourceContents[sender].Length);

        }




        //在网页渲染完成的时候调用
        private void WebBrowser_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                JObject obj = new JObject();
                // Subframe loads are ignored; only the main frame receives the environment.
                if (e.Frame.IsMain == false)
                {
                    return;
                }
                obj.Add("MPHost", Config.MPHost);


                RoleItem roleModel = null;
                List<OperatorGroupItem> gitems = null;
                List<SimpleOperatorItem> _operators = null;



                obj.Add("AccountID", Config.AccountID.ToString());
                obj.Add("User_Account", Config.OperatorID);
                obj.Add("OperatorName", Config.OperatorName);

                // The role is taken from the operator cache under the key "roleID" followed by the
                // role id; if there is no role id or no cached entry, role name and type are sent
                // as empty strings.
                if (Config.RoleID != null)
                    roleModel = OperatorCacheManager.GetCacheModel<RoleItem>("roleID"+Config.RoleID.ToString(), "");

                obj.Add("User_RoleName",roleModel==null?"": roleModel.RoleName);
                obj.Add("User_RoleType", roleModel == null ? "" : roleModel.RoleType);
                obj.Add("User_Avatar", Config.Avatar);
                obj.Add("UserSetting", JsonConvert.SerializeObject(Config.UserSetting));


                //获取操作员组列表

                gitems = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                // Operator groups and operators are sent as JSON strings, or as null when the
                // cache returns no list.
                obj.Add("User_OperGroup", gitems == null ? null : JsonConvert.SerializeObject(gitems));


                _operators = OperatorCacheManager.GetOperators();
                obj.Add("User_Operators", _operators == null ? null : JsonConvert.SerializeObject(_operators));

                //获取连锁
                obj.Add("Group_Name", Config.GroupName);
                obj.Add("Group_ID", Config.GroupID.ToString());
                obj.Add("Group_Parent", Config.GroupParent.ToString());
                //获取环境变量
                obj.Add("Platform", "chrome");
                obj.Add("GroupCode", Config.GroupCode.ToString());
                // Boolean flags are sent as the strings "1" and "0", not as JSON booleans.
                obj.Add("IsChain", Config.IsChain ? "1" : "0");
                obj.Add("Odinaryperm", Config.Odinaryperm ? "1" : "0");
                obj.Add("ShieldTencent", Config.ShieldTencent ? "1" : "0");
                obj.Add("AccountPermission", Config.AccountPermission.ToString());
                //设置服务器
                obj.Add("StaticHost", Config.StaticHost);
                obj.Add("ServerURL", Config.ServerURL);
                obj.Add("WeChatHost", Config.WeChatHost);
                obj.Add("WebURL", Config.WebURL);
                obj.Add("WeiboHost", Config.WeiboHost);
                obj.Add("QQHost", Config.QQHost);
                obj.Add("SMSHost", Config.SMSHost);
                obj.Add("QYHost", Config.QYHost);
                obj.Add("MailHost", Config.MailHost);
                obj.Add("WXKFHost", Config.WXKFHost);
                obj.Add("APPKFHost", Config.APPKFHost);

                obj.Add("WeChatMode", Config.WeChatMode);
                //客户端版本
                obj.Add("ClientVersion", Config.Version);
                //服务器版本
                obj.Add("ServerVersion", Config.ServerVersion);

                // Backslashes and single quotes are escaped because the JSON is placed inside a single-quoted
                // JavaScript string literal passed to SetEnv.
                otherThis.ExecuteJavaScript("SetEnv('" + obj.ToString(Formatting.None).Replace("\\", "\\\\").Replace("'", "\\'") + CommonJs.ScriptLoadingPrext);
                return;
            }
            catch (Exception ex)
            {
                // Errors while building or sending the environment are only logged; the page is
                // then left without its SetEnv call.
                Code.Log.WriteError("FrmSetting.frmMain_OnLoadEnd:" + ex.ToString());
            }
        }
        //截获WndProc
        protected override void WndProc(ref Message m)
        {

            // The message is handled normally first; F12 only adds the developer tools on top of
            // that handling.
            base.WndProc(ref m);

            //按下F12，打开开发工具
            if (m.Msg == NativeMethods.WM_KEYDOWN && m.WParam.ToInt32() == NativeMethods.VK_F12)
            {
                otherThis.ShowDevTools();
            }
        }


    }
}
