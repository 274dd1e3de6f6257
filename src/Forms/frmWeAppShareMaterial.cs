using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.JSObjects;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// 小程序分享素材选择窗口：页面通过 jsWeAppShareMaterialObject 取素材、回传所选素材
    /// </summary>
    public class frmWeAppShareMaterial : WinFormium
    {
        public string AppID { get; set; }

        public string MediaContent { get; set; }

        public frmWeAppShareMaterial()
        {
            this.ClientSize = new Size(1006, 721);
            this.Name = "frmWeAppShareMaterial";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.GlobalObject.AddObject("jsWeAppShareMaterialObject", new JsWeAppShareMaterialObject(this));
        }

        /// <summary>
        /// 小程序接口请求(同设置窗口的 WeChatProgramClientHttpRequest)
        /// </summary>
        public string WeChatProgramClientHttpRequest(string act, JObject obj, string file = "")
        {
            TokenItem mPAccessToken = SettingCacheManager.GetMPAccessToken(true);
            if (mPAccessToken == null)
            {
                return "";
            }
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("postdata", (obj == null) ? null : obj.ToString(Formatting.None));
            string api = string.Concat(new object[]
            {
                "http://",
                Config.MPHost,
                "/wechat_client/",
                Config.AccountID,
                "/",
                DateTime.Now.Ticks,
                "/token/",
                mPAccessToken.token
            });
            return RequestCommon.HttpGetData(api, act, dictionary, file);
        }
    }
}
