using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.JSObjects;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// 企业微信分享素材选择窗口：页面通过 jsQYShareMaterialObject 取素材、添加素材并回传所选素材
    /// </summary>
    public class frmQYShareMaterial : WinFormium
    {
        public string AppID { get; set; }

        /// <summary>
        /// 是否企业号(页面传来的原文)
        /// </summary>
        public string IsQY { get; set; }

        /// <summary>
        /// 页面传来的素材
        /// </summary>
        public string Material { get; set; }

        public string MediaContent { get; set; }

        public frmQYShareMaterial()
        {
            this.ClientSize = new Size(1006, 721);
            this.Name = "frmQYShareMaterial";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.GlobalObject.AddObject("jsQYShareMaterialObject", new JsQYShareMaterialObject(this));
        }

        /// <summary>
        /// 企业微信接口请求(同设置窗口的 Http_Qy_Post)
        /// </summary>
        public HttpResult Http_Qy_Post(string cmd, JObject data = null)
        {
            TokenItem token = SettingCacheManager.GetQYAccessToken(true);
            if (token == null)
            {
                return null;
            }
            AdvHttpHelper advHttpHelper = new AdvHttpHelper();
            HttpItem httpItem = new HttpItem
            {
                URL = "http://" + Config.QYHost + "/qy/" + cmd,
                Method = "post",
                PostDataType = PostDataType.String,
                ContentType = "application/json;",
                ResultType = ResultType.String,
                Expect100Continue = false,
                Timeout = 10000,
                ReadWriteTimeout = 30000,
                Header = new WebHeaderCollection
                {
                    { "AccountID", Config.AccountID.ToString() },
                    { "Tag", token.token },
                    { "Operator", Config.OperatorID.ToString() }
                }
            };
            if (data != null)
            {
                httpItem.Postdata = data.ToString(Formatting.None);
            }
            return advHttpHelper.GetHtml(httpItem);
        }
    }
}
