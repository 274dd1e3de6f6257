/*
 * Sends a visitor's edited column value, and optionally a tag action, to the server on a
 * background task. If the reply passes its check, the UI thread pushes the result to the shared
 * visitor data. The session is looked up from the session cache by visitor id, and without one
 * nothing is sent. Any exception in the background work is logged and not rethrown.
 */
#pragma warning disable
using ICSharpCode.SharpZipLib.Zip;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HPSF;
using NPOI.HSSF.Model;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Management;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Controls;
using WCClient.Forms;

namespace WCClient.Forms
{
	public partial class frmMain : Formium
	{
		private void RefreshRemarkName(string visitorid, long tagid, string column, string value, string tagact)
		{
			// Runs off the calling thread so the HTTP request does not block the form, and results
			// return through BeginInvoke.
			Task.Factory.StartNew(() =>
			{
				try
				{
					Dictionary<string, string> dictionary = default(Dictionary<string, string>);
					int num = default(int);
					string text = default(string);
					JObject val = default(JObject);
					bool success = false;
					CustomItem baseinfo = null;
					SessionItem currentsession;
					currentsession = SessionCacheManager.GetCacheModel<SessionItem>("" + visitorid + "", "");
					if (currentsession == null)
					{
						return;
					}
					dictionary = new Dictionary<string, string>();
					dictionary.Add("", currentsession.sessionid.ToString());
					dictionary.Add("", currentsession.visitorid);
					dictionary.Add("", column);
					// Only the edited value is URL-encoded, and the session fields are added
					// unchanged.
					dictionary.Add("", HttpUtility.UrlEncode(value));
					dictionary.Add("", currentsession.visitorname);
					// The tag action and tag id are sent only when tagact is non-empty.
					if (!string.IsNullOrEmpty(tagact))
					{
						dictionary.Add("", tagact);
						dictionary.Add("", tagid.ToString());
					}
					num = AppGlobal.AccesswayToChannel(currentsession.accessway);
					dictionary.Add("", currentsession.appid);
					dictionary.Add("", currentsession.openid);
					dictionary.Add("", currentsession.appname);
					dictionary.Add("", currentsession.province);
					dictionary.Add("", currentsession.city);
					dictionary.Add("", currentsession.nickname);
					dictionary.Add("", currentsession.sex.ToString());
					dictionary.Add("", num.ToString());
					// Appending DateTime.Now.Ticks makes each request URL distinct.
					text = Config.ServerURL + "" + Config.AccountID + "" + DateTime.Now.Ticks;
					string text2 = RequestCommon.HttpGetData(text, "", dictionary);
					success = false;
					val = null;
					baseinfo = null;
					if (string.Compare("", text2) != 0)
					{
						val = JsonConvert.DeserializeObject(text2) as JObject;
						// Success is set only when Check_Bool on the reply flag returns false, so
						// baseinfo can still be null when the nested object is absent.
						if (!CheckData.Check_Bool(val[""]))
						{
							if (val[""][""] != null)
							{
								baseinfo = JsonConvert.DeserializeObject<CustomItem>(val[""][""].ToString());
							}
							success = true;
						}
					}
					// The form may have closed while the request ran, and BeginInvoke needs a live
					// window handle.
					if (!IsHandleCreated || IsDisposed)
					{
						return;
					}
					BeginInvoke(new Action(() =>
					{
						if (!success)
						{
							return;
						}
						// Only access ways 3, 4, 6 and 7 are synchronised.
						if (currentsession.accessway != 3 && currentsession.accessway != 4 && currentsession.accessway != 6 && currentsession.accessway != 7)
						{
							return;
						}
						// The server's name, group id and tags are synced when returned, and
						// otherwise the locally entered value is used as the name.
						if (baseinfo != null)
						{
							if (string.Compare(column, "") == 0 || !string.IsNullOrEmpty(tagact) || string.Compare(column, "") == 0)
							{
								SynchCommonData.SynchVisitorRemarkName(currentsession.accessway, currentsession.appid, currentsession.openid, baseinfo.name, baseinfo.groupid.ToString(), baseinfo.tags);
							}
						}
						else if (string.Compare(column, "") == 0)
						{
							SynchCommonData.SynchVisitorRemarkName(currentsession.accessway, currentsession.appid, currentsession.openid, value, null, null);
						}
					}));
				}
				catch (Exception ex)
				{
					LogHelper.Log("RefreshRemarkName执行异常" + ex.ToString());
				}
			});
		}
	}
}
