/*
 * Runs a login sequence in steps and builds the endpoint URLs used after it. LoginCheck polls with
 * the session id and returns one of three things: null, an image, or a string after it has chosen
 * the API, file and push hosts from the reply. GetSidUid reads pass_ticket and skey from a
 * redirect page. WxInit then posts an init request built from two cookies and pass_ticket. Every
 * URL property reads the host fields again on each get, so the URLs follow the latest LoginCheck
 * or the settings override.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.WeiXin.Services
{
	public partial class ChatService
	{
		/// <summary>
		/// Every literal in this file comes through this id lookup: markers, hosts, paths, cookie
		/// and tag names. Sites with the same id share one string, as 97036 does for two of the API
		/// hosts.
		/// </summary>
		private static string LookupString(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
		/// <summary>
		/// Callers must check the runtime type of the result. Null means there is no session id or
		/// no known marker, an Image comes back at one stage, and a string comes back once the
		/// hosts are set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object LoginCheck()
		{
			if (string.IsNullOrEmpty(this._session_id))
			{
				return null;
			}
			// The two timestamps are milliseconds since the Unix epoch in UTC. They are computed
			// separately, so they can differ by a millisecond.
			string url = this._login_check_url + this._session_id + LookupString(96494)
				+ ((long)(DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString()
				+ LookupString(96516)
				+ ((long)(DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
			string text = Encoding.UTF8.GetString(this.http.GetBytes(url));
			if (text.Contains(LookupString(96526)))
			{
				if (!text.Contains(LookupString(96538)))
				{
					return GetDefaultAvatar();
				}
				// The payload is taken from the first occurrence of the 584 marker up to the next
				// one, then from after the first comma. It is decoded as base64, and fails if
				// either piece is missing.
				byte[] array2 = Convert.FromBase64String(text.Split(new string[] { LookupString(584) }, StringSplitOptions.None)[1].Split(new char[] { ',' })[1]);
				MemoryStream memoryStream = new MemoryStream(array2, 0, array2.Length);
				memoryStream.Write(array2, 0, array2.Length);
				// The stream stays undisposed because Image.FromStream needs it open for the whole
				// life of the image.
				return Image.FromStream(memoryStream);
			}
			if (!text.Contains(LookupString(96580)))
			{
				return null;
			}
			// Element [1] is the text between the first and second occurrences of the marker. If
			// the marker is missing, the index throws.
			string text3 = text.Split(new string[] { LookupString(96440) }, StringSplitOptions.None)[1];
			// Only this lowercased copy is matched against the region markers. The returned text3
			// keeps its original case.
			string text4 = text3.ToLower();
			// The first matching branch wins, so reordering changes which hosts are chosen if one
			// marker occurs inside another. this._api_host_url is the API host, this._file_url the file host
			// and this._push_url the push host.
			if (text4.IndexOf(LookupString(96592)) > -1)
			{
				this._api_host_url = LookupString(96616);
				this._file_url = LookupString(96656);
				this._push_url = LookupString(96706);
			}
			else if (text4.IndexOf(LookupString(96762)) > -1)
			{
				this._api_host_url = LookupString(96786);
				this._file_url = LookupString(96826);
				this._push_url = LookupString(96876);
			}
			else if (text4.IndexOf(LookupString(96932)) > -1)
			{
				this._api_host_url = LookupString(95622);
				this._file_url = LookupString(95722);
				this._push_url = LookupString(96948);
			}
			else if (text4.IndexOf(LookupString(97002)) > -1)
			{
				this._api_host_url = LookupString(97036);
				this._file_url = LookupString(97084);
				this._push_url = LookupString(97136);
			}
			else if (text4.IndexOf(LookupString(97194)) > -1)
			{
				this._api_host_url = LookupString(97228);
				this._file_url = LookupString(97278);
				this._push_url = LookupString(97338);
			}
			else if (text4.IndexOf(LookupString(97404)) > -1)
			{
				this._api_host_url = LookupString(97036);
				this._file_url = LookupString(97428);
				this._push_url = LookupString(97486);
			}
			else if (text4.IndexOf(LookupString(97550)) > -1)
			{
				this._api_host_url = LookupString(97590);
				this._file_url = LookupString(97644);
				this._push_url = LookupString(97702);
			}
			else
			{
				// The fallback shares its API and file hosts with the 96932 branch and differs
				// only in the push host.
				this._api_host_url = LookupString(95622);
				this._file_url = LookupString(95722);
				this._push_url = LookupString(95660);
			}
			// Hosts set by the settings file (HttpService.UseHost) stand for every regional host.
			if (HttpService.HostSet)
			{
				this._api_host_url = (string)WCClient.Resources.Constants.get("weixin_api_host_url");
				this._file_url = (string)WCClient.Resources.Constants.get("weixin_file_url");
				this._push_url = (string)WCClient.Resources.Constants.get("weixin_push_url");
			}
			return text3;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetSidUid(string login_redirect, ref string errmsg)
		{
			// The GET response is decoded as UTF-8 and read as simple tags through GetTagValue.
			string text = Encoding.UTF8.GetString(this.http.GetBytes(login_redirect + LookupString(97766)));
			// A nonzero status aborts the call. The tickets and _login_redirect are set only on
			// success, so a failed call keeps the previous redirect.
			if (Convert.ToInt32(GetTagValue(text, LookupString(97830))) != 0)
			{
				// A missing status tag gives an empty string, and Convert.ToInt32 throws
				// FormatException instead of returning false.
				errmsg = GetTagValue(text, LookupString(42142));
				return false;
			}
			this.pass_ticket = GetTagValue(text, LookupString(97840));
			this.skey = GetTagValue(text, LookupString(97866));
			_login_redirect = login_redirect;
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitHandler()
		{
			// This needs a redirect stored by an earlier successful GetSidUid.
			if (string.IsNullOrEmpty(_login_redirect))
			{
				LogHelper.Log(LookupString(97878));
				return;
			}
			string text = string.Empty;
			// The result and the error text are ignored, so StoreCookies runs even when the ticket
			// request fails.
			GetSidUid(_login_redirect, ref text);
			this.http.StoreCookies();
		}

		private string InitUrl
		{
			// Each URL property joins the host field, read when get is called, to a fixed path. A
			// host change is seen at once.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(97948);
			}
		}

		private string WebApiUrl1
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(98014);
			}
		}

		private string WebApiUrl2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(98104);
			}
		}

		private string WebApiUrl3
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(98200);
			}
		}

		private string WebApiUrl4
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(98278);
			}
		}

		private string PushApiUrl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._push_url + LookupString(98366);
			}
		}

		private string WebApiUrl5
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(98542);
			}
		}

		private string WebApiUrl6
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(98616);
			}
		}

		private string WebApiUrl7
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(98690);
			}
		}

		private string WebApiUrl8
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(98770);
			}
		}

		private string WebApiUrl9
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(98852);
			}
		}

		private string WebApiUrl10
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(98922);
			}
		}

		private string WebApiUrl11
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(98990);
			}
		}

		private string WebApiUrl12
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(99068);
			}
		}

		private string WebApiUrl13
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(99154);
			}
		}

		private string FileApiUrl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._file_url + LookupString(99240);
			}
		}

		private string WebApiUrl14
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(99314);
			}
		}

		/// <summary>
		/// Public, unlike most of the endpoint properties, and built from the API host.
		/// </summary>
		public string webwxgetmsgimg_url
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(99392);
			}
		}

		public string webwxgetvoice_url
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(99468);
			}
		}

		private string WebApiUrl15
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(99542);
			}
		}

		private string WebApiUrl16
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(99620);
			}
		}

		private string WebApiUrl17
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._api_host_url + LookupString(99702);
			}
		}

		/// <summary>
		/// Built from the file host, like FileApiUrl, not from the API host.
		/// </summary>
		public string webwxuploadmedia_url
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._file_url + LookupString(99776);
			}
		}

		public string uin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The cookie is read only the first time. Later changes to that cookie are not
				// seen until _uin is cleared.
				if (string.IsNullOrEmpty(_uin))
				{
					_uin = this.http.GetCookie(LookupString(99868)).Value;
				}
				return _uin;
			}
		}

		public DateTime CookieExpireTime
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// This reads the same cookie that WxInit puts into the init body.
				return this.http.GetCookie(LookupString(99882)).Expires;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public JObject WxInit()
		{
			string text = string.Empty;
			try
			{
				// The init body must be formatted after both cookies are known. string.Format puts
				// the uin cookie value in slot 0 and the other cookie value in slot 1.
				string body = LookupString(99896) + RandomDeviceID + LookupString(100028);
				Cookie sessionCookie = this.http.GetCookie(LookupString(99882));
				Cookie uinCookie = this.http.GetCookie(LookupString(99868));
				// If either cookie is absent, no request is sent and null is returned.
				if (sessionCookie != null && uinCookie != null)
				{
					body = string.Format(body, uinCookie.Value, sessionCookie.Value);
					// pass_ticket must already be set by GetSidUid, or an empty ticket is
					// URL-encoded into the request.
					text = this.http.SendPostRequest(InitUrl + LookupString(100042) + Timestamp.ToString() + LookupString(100052) + HttpUtility.UrlEncode(this.pass_ticket), body);
					JObject jobject = JsonConvert.DeserializeObject(text) as JObject;
					// Clearing first means formatDict holds only the entries from this init reply,
					// with key 100112 mapped to value 100122.
					this.formatDict.Clear();
					foreach (JObject contact in jobject[LookupString(90572)][LookupString(100100)])
					{
						this.formatDict.Add(contact[LookupString(100112)].ToString(), contact[LookupString(100122)].ToString());
					}
					// A GET to a second path is sent after the dictionary is filled and its
					// response is discarded. The parsed init object is then returned.
					this.http.SendGetRequest(this._api_host_url + LookupString(80718));
					return jobject;
				}
				return null;
			}
			catch (JsonReaderException)
			{
				// Only JSON parse failures are caught, and the raw reply is logged. Network and
				// other exceptions propagate to the caller.
				LogHelper.Log(LookupString(100132) + text);
				return null;
			}
		}

		// 缓存的uin，登录跳转地址
		private string _uin;
		/// <summary>
		/// Only a successful GetSidUid writes _login_redirect. _uin is filled lazily by the uin
		/// getter.
		/// </summary>
		private string _login_redirect;

		/// <summary>
		/// 取出 &lt;tag&gt;值&lt;/tag&gt; 中的值，没有时返回空串
		/// </summary>
		private static string GetTagValue(string text, string tag)
		{
			// Example: with text "<ret>0</ret>" and tag "ret", start moves from 0 past the
			// five-character "<ret>" to 5. The end tag is found at 6, which yields "0".
			string begin = "<" + tag + ">";
			string end = "</" + tag + ">";
			int start = text.IndexOf(begin);
			if (start < 0)
			{
				return string.Empty;
			}
			start += begin.Length;
			// The search for the end tag begins after the opening tag, so an earlier closing tag
			// is never paired with it. Only the first occurrence is read.
			int stop = text.IndexOf(end, start);
			if (stop < 0)
			{
				return string.Empty;
			}
			return text.Substring(start, stop - start);
		}

		/// <summary>
		/// 已扫码、待手机确认时显示的默认头像
		/// </summary>
		private Image GetDefaultAvatar()
		{
			// Each call returns a new, empty 132×132 bitmap that the caller owns.
			return new Bitmap(132, 132);
		}
	}
}
