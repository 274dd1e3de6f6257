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
using Newtonsoft.Json.Linq;

namespace WCClient.Code.WeiXin.Services
{
	public partial class ChatService
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object LoginCheck()
		{
			// Without this value no status request can be built, so the caller gets null and
			// should keep polling.
			if (string.IsNullOrEmpty(Yv4NuVZxGW))
			{
				return null;
			}
			// Both query values are Unix milliseconds in UTC; the two reads may differ by a
			// millisecond. For example, 00:00:01 UTC on 1 January 1970 gives 1000.
			string url = LEtNzkDOVu + Yv4NuVZxGW + LookupString(96494)
				+ ((long)(DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString()
				+ LookupString(96516)
				+ ((long)(DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
			byte[] array = iM1N1vNJHC.GetBytes(url);
			string text = Encoding.UTF8.GetString(array);
			if (text.Contains(LookupString(96526)))
			{
				if (!text.Contains(LookupString(96538)))
				{
					return GetDefaultAvatar();
				}
				// This needs the separator in the response and a comma after it. Only the text
				// between the first and second comma after it is decoded as Base64.
				string text2 = text.Split(new string[] { LookupString(584) }, StringSplitOptions.None)[1].Split(new char[] { ',' })[1];
				byte[] array2 = Convert.FromBase64String(text2);
				// The stream is not disposed, because Image.FromStream needs its stream open for
				// the life of the image.
				MemoryStream memoryStream = new MemoryStream(array2, 0, array2.Length);
				memoryStream.Write(array2, 0, array2.Length);
				return Image.FromStream(memoryStream);
			}
			// The result is an Image, a redirect string or null, so callers must check the runtime
			// type.
			if (!text.Contains(LookupString(96580)))
			{
				return null;
			}
			// Only the first segment after the separator is kept as the redirect.
			string text3 = text.Split(new string[] { LookupString(96440) }, StringSplitOptions.None)[1];
			string text4 = text3.ToLower();
			// The first matching branch wins, so reordering changes which hosts are chosen if one
			// marker occurs inside another. YeRNg9C2WU is the API host, liTNarZtKL the file host
			// and E03NsnL4xO the push host.
			if (text4.IndexOf(LookupString(96592)) > -1)
			{
				YeRNg9C2WU = LookupString(96616);
				liTNarZtKL = LookupString(96656);
				E03NsnL4xO = LookupString(96706);
			}
			else if (text4.IndexOf(LookupString(96762)) > -1)
			{
				YeRNg9C2WU = LookupString(96786);
				liTNarZtKL = LookupString(96826);
				E03NsnL4xO = LookupString(96876);
			}
			else if (text4.IndexOf(LookupString(96932)) > -1)
			{
				YeRNg9C2WU = LookupString(95622);
				liTNarZtKL = LookupString(95722);
				E03NsnL4xO = LookupString(96948);
			}
			else if (text4.IndexOf(LookupString(97002)) > -1)
			{
				YeRNg9C2WU = LookupString(97036);
				liTNarZtKL = LookupString(97084);
				E03NsnL4xO = LookupString(97136);
			}
			else if (text4.IndexOf(LookupString(97194)) > -1)
			{
				YeRNg9C2WU = LookupString(97228);
				liTNarZtKL = LookupString(97278);
				E03NsnL4xO = LookupString(97338);
			}
			else if (text4.IndexOf(LookupString(97404)) > -1)
			{
				YeRNg9C2WU = LookupString(97036);
				liTNarZtKL = LookupString(97428);
				E03NsnL4xO = LookupString(97486);
			}
			else if (text4.IndexOf(LookupString(97550)) > -1)
			{
				YeRNg9C2WU = LookupString(97590);
				liTNarZtKL = LookupString(97644);
				E03NsnL4xO = LookupString(97702);
			}
			else
			{
				// This fallback uses the same API and file hosts as the third branch but a
				// different push host.
				YeRNg9C2WU = LookupString(95622);
				liTNarZtKL = LookupString(95722);
				E03NsnL4xO = LookupString(95660);
			}
			return text3;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetSidUid(string login_redirect, ref string errmsg)
		{
			byte[] array = iM1N1vNJHC.GetBytes(login_redirect + LookupString(97766));
			string text = Encoding.UTF8.GetString(array);
			// A nonzero status aborts the call. The tickets and SMdTofAN0L are set only on
			// success, so a failed call keeps the previous redirect.
			int num = Convert.ToInt32(GetTagValue(text, LookupString(97830)));
			if (num != 0)
			{
				errmsg = GetTagValue(text, LookupString(42142));
				return false;
			}
			HiIN75K4n7 = GetTagValue(text, LookupString(97840));
			TqyNrQrmes = GetTagValue(text, LookupString(97866));
			SMdTofAN0L = login_redirect;
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitHandler()
		{
			if (string.IsNullOrEmpty(SMdTofAN0L))
			{
				WriteLog(LookupString(97878));
				return;
			}
			string text = string.Empty;
			// The outcome and error text are discarded here; cookies are stored even if the ticket
			// request failed.
			GetSidUid(SMdTofAN0L, ref text);
			iM1N1vNJHC.StoreCookies();
		}

		/// <summary>
		/// These URLs are built on each read from the hosts that LoginCheck chose, so they follow
		/// the last redirect seen.
		/// </summary>
		private string InitUrl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(97948);
			}
		}

		private string WebApiUrl1
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(98014);
			}
		}

		private string WebApiUrl2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(98104);
			}
		}

		private string WebApiUrl3
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(98200);
			}
		}

		private string WebApiUrl4
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(98278);
			}
		}

		private string PushApiUrl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return E03NsnL4xO + LookupString(98366);
			}
		}

		private string WebApiUrl5
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(98542);
			}
		}

		private string WebApiUrl6
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(98616);
			}
		}

		private string WebApiUrl7
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(98690);
			}
		}

		private string WebApiUrl8
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(98770);
			}
		}

		private string WebApiUrl9
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(98852);
			}
		}

		private string WebApiUrl10
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(98922);
			}
		}

		private string WebApiUrl11
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(98990);
			}
		}

		private string WebApiUrl12
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(99068);
			}
		}

		private string WebApiUrl13
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(99154);
			}
		}

		private string FileApiUrl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return liTNarZtKL + LookupString(99240);
			}
		}

		private string WebApiUrl14
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(99314);
			}
		}

		public string webwxgetmsgimg_url
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(99392);
			}
		}

		public string webwxgetvoice_url
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(99468);
			}
		}

		private string WebApiUrl15
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(99542);
			}
		}

		private string WebApiUrl16
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(99620);
			}
		}

		private string WebApiUrl17
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return YeRNg9C2WU + LookupString(99702);
			}
		}

		public string webwxuploadmedia_url
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return liTNarZtKL + LookupString(99776);
			}
		}

		public string uin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The value is cached after the first nonempty read, so later cookie changes are
				// not picked up.
				if (string.IsNullOrEmpty(ta6T9kPCPK))
				{
					ta6T9kPCPK = iM1N1vNJHC.GetCookie(LookupString(99868)).Value;
				}
				return ta6T9kPCPK;
			}
		}

		public DateTime CookieExpireTime
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return iM1N1vNJHC.GetCookie(LookupString(99882)).Expires;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public JObject WxInit()
		{
			string text = string.Empty;
			try
			{
				// The body is a format string: {0} receives the uin cookie and {1} the session
				// cookie.
				string body = LookupString(99896) + GetDeviceId() + LookupString(100028);
				Cookie sessionCookie = iM1N1vNJHC.GetCookie(LookupString(99882));
				Cookie uinCookie = iM1N1vNJHC.GetCookie(LookupString(99868));
				if (sessionCookie != null && uinCookie != null)
				{
					body = string.Format(body, uinCookie.Value, sessionCookie.Value);
					text = iM1N1vNJHC.SendPostRequest(InitUrl + LookupString(100042) + GetTimeStamp().ToString() + LookupString(100052) + UrlEncode(HiIN75K4n7), body);
					JObject jobject = JsonConvert.DeserializeObject(text) as JObject;
					// The contact map is rebuilt from scratch on each init.
					QyLTmejWhi.Clear();
					foreach (JObject contact in jobject[LookupString(90572)][LookupString(100100)])
					{
						QyLTmejWhi.Add(contact[LookupString(100112)].ToString(), contact[LookupString(100122)].ToString());
					}
					// This follow-up request runs only after the contact list has been parsed
					// successfully.
					iM1N1vNJHC.SendGetRequest(YeRNg9C2WU + LookupString(80718));
					return jobject;
				}
				return null;
			}
			catch (JsonReaderException)
			{
				WriteLog(LookupString(100132) + text);
				return null;
			}
		}
	}
}
