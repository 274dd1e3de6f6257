/*
 * Builds request URLs for several back-end hosts and sends them through RequestCommon,
 * AdvHttpHelper or HttpUtil. Most methods first fetch a channel-specific TokenItem from
 * SettingCacheManager and return an empty string, or null, when none comes back. Most URLs then
 * join a host, a path segment, Config.AccountID, DateTime.Now.Ticks and the token. JSON payloads
 * are serialized on one line into a single "postdata" entry. The same partial class also opens
 * developer tools, disposes the panel field and sets up the form layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using WCClient.Code;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Net.HtmlUI;
namespace WCClient.Forms
{
	public partial class frmSetting : WinFormium
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string WeChatProgramClientHttpRequest(string act, JObject obj, string file = "")
		{
			// Without a token, no request is sent and the caller gets an empty string.
			TokenItem mPAccessToken = SettingCacheManager.GetMPAccessToken(true);
			if (mPAccessToken == null)
			{
				return "";
			}
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			// A null obj still adds the "postdata" key, with a null value. A non-null obj is
			// written on one line because of Formatting.None.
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
			// The act name, the postdata dictionary and file go to HttpGetData unchanged.
			return RequestCommon.HttpGetData(api, act, dictionary, file);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string WeChatKfHttpRequest(string method, string act, JObject obj, string file = "")
		{
			TokenItem wAccessToken = SettingCacheManager.GetWAccessToken(true);
			if (wAccessToken == null)
			{
				return "";
			}
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("postdata", (obj == null) ? null : obj.ToString(Formatting.None));
			string api = string.Concat(new object[]
			{
				"http://",
				Config.WeChatHost,
				"/wechat/",
				method,
				"/",
				Config.AccountID,
				"/",
				DateTime.Now.Ticks,
				"/token/",
				wAccessToken.token
			});
			// Unlike WeChatProgramClientHttpRequest, this method sends through HttpGet rather than
			// HttpGetData.
			return RequestCommon.HttpGet(api, act, dictionary, file);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string WeChatWbHttpRequest(string act, JObject obj, string file = "")
		{
			TokenItem weiboAccessToken = SettingCacheManager.GetWeiboAccessToken(true);
			if (weiboAccessToken == null)
			{
				return "";
			}
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("postdata", (obj == null) ? null : obj.ToString(Formatting.None));
			string api = string.Concat(new object[]
			{
				Config.ServerURL,
				"/weibo/token/",
				Config.AccountID,
				"/",
				DateTime.Now.Ticks,
				"/token/",
				weiboAccessToken.token
			});
			return RequestCommon.HttpGetData(api, act, dictionary, file);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string WeChat_Token_WbHttpRequest(string act, JObject obj, string file = "")
		{
			TokenItem weiboAccessToken = SettingCacheManager.GetWeiboAccessToken(true);
			if (weiboAccessToken == null)
			{
				return "";
			}
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("postdata", (obj == null) ? null : obj.ToString(Formatting.None));
			// This uses the same token lookup as WeChatWbHttpRequest, but a different host and
			// prefix, and it adds Config.OperatorID after the account id.
			string api = string.Concat(new object[]
			{
				"http://",
				Config.WeiboHost,
				"/wxwb/",
				Config.AccountID,
				"/",
				Config.OperatorID,
				"/",
				DateTime.Now.Ticks,
				"/token/",
				weiboAccessToken.token
			});
			return RequestCommon.HttpGet(api, act, dictionary, file);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ClientSmsHttpRequest(string api, string act, Dictionary<string, string> dicdata, string uploadfile = "")
		{
			TokenItem sMSAccessToken = SettingCacheManager.GetSMSAccessToken(true);
			if (sMSAccessToken == null)
			{
				return "";
			}
			// The api argument becomes the first path segment. dicdata is sent as given, with no
			// "postdata" wrapping.
			string url = string.Concat(new object[]
			{
				"http://",
				Config.SMSHost,
				"/",
				api,
				"/",
				Config.AccountID,
				"/",
				DateTime.Now.Ticks,
				"/token/",
				sMSAccessToken.token
			});
			return RequestCommon.HttpGet(url, act, dicdata, uploadfile);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ClientHttpRequest(string api, string act, Dictionary<string, string> dicdata)
		{
			// No token is looked up, so the URL ends at the ticks segment.
			string url = string.Concat(new object[]
			{
				Config.ServerURL,
				"/gzh/v1/",
				api,
				"/",
				Config.AccountID,
				"/",
				DateTime.Now.Ticks
			});
			return RequestCommon.HttpGetData(url, act, dicdata);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public HttpResult Http_Qy_Post(string cmd, JObject data = null)
		{
			// When no token is found, this returns null, not an empty string, because the method
			// returns HttpResult.
			TokenItem token = SettingCacheManager.GetQYAccessToken(true);
			if (token == null)
			{
				return null;
			}
			AdvHttpHelper advHttpHelper = new AdvHttpHelper();
			// The token goes in the "Tag" header, not in the URL. The connection timeout is 10000
			// ms and the read/write timeout is 30000 ms. Expect100Continue is false, so the body
			// is sent without first waiting for a 100-Continue reply.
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
					{
						"AccountID",
						Config.AccountID.ToString()
					},
					{
						"Tag",
						token.token
					},
					{
						"Operator",
						Config.OperatorID.ToString()
					}
				}
			};
			// When data is null, Postdata is never set and the POST goes out without a body.
			if (data != null)
			{
				httpItem.Postdata = data.ToString(Formatting.None);
			}
			return advHttpHelper.GetHtml(httpItem);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string QyHttpRequest(string act, JObject obj, string file = "")
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("postdata", (obj == null) ? null : obj.ToString(Formatting.None));
			// No token is used, and the URL stops at the ticks segment under "/QYWorkerAPI/".
			string api = string.Concat(new object[]
			{
				"http://",
				Config.QYHost,
				"/QYWorkerAPI/",
				Config.AccountID,
				"/",
				DateTime.Now.Ticks
			});
			return RequestCommon.HttpGet(api, act, dictionary, file);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string NetVerify(string host)
		{
			// The caller supplies the host. The act is fixed to "verify" and no data dictionary is
			// sent.
			string api = string.Concat(new object[]
			{
				"http://",
				host,
				"/",
				Config.AccountID,
				"/",
				DateTime.Now.Ticks
			});
			return RequestCommon.HttpGetData(api, "verify", null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string DoYinHttpRequest(string act, Dictionary<string, string> dicdata = null, string file = "")
		{
			// The call goes straight to HttpUtil, with no token check or URL building here.
			return HttpUtil.DoYinHttpRequest(act, dicdata, file);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetOAuthUrl()
		{
			TokenItem dYAccessToken = SettingCacheManager.GetDYAccessToken(true);
			// This builds a query-string URL and returns it without sending anything. It returns
			// null when no token exists. Example: accountid 5, token "t", operatorid 2 ends
			// "...&accountid=5&token=t&operatorid=2".
			return (dYAccessToken == null) ? null : string.Concat(new string[]
			{
				"http://",
				Config.DYHost,
				"/index.php?g=user&a=oauth&accountid=",
				Config.AccountID.ToString(),
				"&token=",
				dYAccessToken.token,
				"&operatorid=",
				Config.OperatorID.ToString()
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string MiniHttpRequest(string act, Dictionary<string, string> dicdata = null, string file = "", string ashx = "")
		{
			TokenItem aPPKFAccessToken = SettingCacheManager.GetAPPKFAccessToken(true);
			if (aPPKFAccessToken == null)
			{
				return "";
			}
			// A null or empty ashx falls back to "default.ashx", which becomes the first path
			// segment.
			ashx = ((string.IsNullOrEmpty(ashx) ? "default.ashx" : ashx));
			string api = string.Concat(new object[]
			{
					"http://",
					Config.APPKFHost,
					"/",
					ashx,
					"/",
					Config.AccountID,
					"/",
					DateTime.Now.Ticks,
					"/token/",
					aPPKFAccessToken.token
			});
			return RequestCommon.HttpGetData(api, act, dicdata, file);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string MiniDownLoadSDK(string appid)
		{
			TokenItem token = SettingCacheManager.GetAPPKFAccessToken(true);
			if (token == null)
			{
				return "";
			}
			string api = string.Concat(new object[]
			{
				"https://",
				Config.APPKFHost,
				"/download_exe/",
				Config.AccountID,
				"/",
				DateTime.Now.Ticks,
				"/token/",
				token.token,
				"/appid/",
				appid
			});
			return RequestCommon.HttpGetData(api, "", null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string BCPHttpRequest(string act, Dictionary<string, string> dicdata = null)
		{
			TokenItem bCPAccessToken = SettingCacheManager.GetBCPAccessToken(true);
			if (bCPAccessToken == null)
			{
				return "";
			}
			// No path prefix sits between the host and the account id.
			string api = string.Concat(new object[]
			{
				"http://",
				Config.BCPHost,
				"/",
				Config.AccountID,
				"/",
				DateTime.Now.Ticks,
				"/token/",
				bCPAccessToken.token
			});
			return RequestCommon.HttpGetData(api, act, dicdata);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowDev()
		{
			// Opens the browser core's developer tools window.
			this.BrowserCore.ShowDevTools(null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			// The panel is disposed only on an explicit dispose, and always before base.Dispose
			// runs.
			if (disposing && this._panel6 != null)
			{
				this._panel6.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout is suspended while the form's size, scaling and start state are set, then resumed
		/// without forcing a layout pass. The form opens centered and maximized.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(8f, 15f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(1342, 713);
			this.Margin = new Padding(3, 2, 3, 2);
			this.MinimumSize = new Size(1360, 760);
			this.Name = "frmSetting";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "frmSetting";
			this.WindowState = FormWindowState.Maximized;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// AccessedThroughProperty marks this field as the backing store of a property named
		/// panel6.
		/// </summary>
		[AccessedThroughProperty("panel6")]
		private Panel _panel6;
	}
}
