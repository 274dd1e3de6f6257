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
    /// 小程序素材选择窗口：页面通过 jsWeAppMaterialObject 取素材、回传所选素材
    /// </summary>
    public class frmWeAppMaterial : WinFormium
    {
        public string AppID { get; set; }

        public string AppData { get; set; }

        public string Content { get; set; }

        public int Contenttype { get; set; }

        public frmWeAppMaterial()
        {
            this.ClientSize = new Size(1006, 721);
            this.Name = "frmWeAppMaterial";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.GlobalObject.AddObject("jsWeAppMaterialObject", new JsWeAppMaterialObject(this));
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
