using System;
using System.Collections.Generic;
using WCClient.Code;
using WCClient.Code.Models;
using Net.HtmlUI;
namespace WCClient.Forms
{
	public partial class frmSetting : WinFormium
	{
		/// <summary>
		/// 微信客服规则请求(JsWXKFObject 的规则页调用)
		/// </summary>
		public string WXKFHttpRequest(string act, Dictionary<string, string> dicdata, string file = "")
		{
			TokenItem wXKFAccessToken = SettingCacheManager.GetWXKFAccessToken(true);
			if (wXKFAccessToken == null)
			{
				return "";
			}
			string api = string.Concat(new object[]
			{
				"http://",
				Config.WXKFHost,
				"/wxkf/",
				Config.AccountID,
				"/",
				DateTime.Now.Ticks,
				"/token/",
				wXKFAccessToken.token
			});
			return RequestCommon.HttpGetData(api, act, dicdata, file);
		}
	}
}
