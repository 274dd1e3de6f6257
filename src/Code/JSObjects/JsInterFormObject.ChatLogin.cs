/*
 * Handlers for calls from the page's JavaScript into the host form. Each handler reads its
 * arguments from the event args, then either sends a built string back through frm or acts on the
 * host side (a file download, closing a chat). Every handler wraps its work in try/catch and logs
 * the exception text after a looked-up prefix, so a failure never reaches the caller.
 * onDownloadFileSave and onLogin end with the same guarded step on frm, which queues a follow-up
 * action.
 */
using Chromium.Remote;
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Chromium.Remote.Event;
namespace WCClient.Code.JSObjects
{
	public partial class JsInterFormObject : Chromium.WebBrowser.JSObject
	{
		/// <summary>
		/// Every key and log prefix that is not a literal comes from this lookup by numeric id,
		/// with the result cast to string.
		/// </summary>
		private static string LookupString(int id)
		{
			return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
		}

		private void onGetLoginData(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				// Each property is set by key, so if two lookups return the same key, the later
				// value wins.
				Newtonsoft.Json.Linq.JObject jObject = new Newtonsoft.Json.Linq.JObject();
				jObject[LookupString(4842)] = (string)T1kfvRrrkbqXLyObfB4u();
				jObject[LookupString(4132)] = Config.AccountID;
				jObject["operatorid"] = Config.OperatorID;
				jObject["operatorname"] = Config.OperatorName;
				jObject[LookupString(8866)] = Config.GroupID;
				jObject["serverurl"] = Config.ServerURL;
				jObject[LookupString(8906)] = (string)Y71b9SrrDNHO8wbUppuF();
				jObject[LookupString(8928)] = (string)J6N3NMrrYrbAu4eveWlW();
				jObject[LookupString(8946)] = (string)BQgnbQrrBQYnFRCVgVON();
				jObject["mphost"] = Config.MPHost;
				jObject["weixinhost"] = Config.WeChatHost;
				jObject["avatar"] = Config.Avatar;
				jObject["weburl"] = Config.WebURL;
				// The cache key is "ROLEKAY_" plus the role id; for example, RoleID 7 gives
				// "ROLEKAY_7".
				WCClient.Code.Models.RoleItem cacheModel = OperatorCacheManager.GetCacheModel<WCClient.Code.Models.RoleItem>("ROLEKAY_" + Config.RoleID.ToString(), "");
				// When no role is cached, "userpermission" is an empty string rather than null.
				jObject["userpermission"] = (string)((cacheModel == null) ? "" : HSsMC0rrQVhOKdLTMrvd(rJxH3grrjfGbFRfcHZRx(cacheModel)));
				jObject["accountpermission"] = (string)BsKOvXrr4vUwcZQHBZyW(Config.AccountPermission);
				jObject["iplatformmodule"] = (string)lW5l8OrrnvCfOgViymm2(Config.IPlatformModule);
				jObject["iplatformhost"] = Config.IPlatformHost;
				// "account" stays null when frm has no IPAccount, so the JSON holds a null there.
				jObject["account"] = (string)((frm.IPAccount == null) ? null : MZ3xdCrrX7gBBtZWepSe(frm.IPAccount));
				jObject["pf"] = TfYmJTljgir;
				jObject["icon"] = z3emJNYXy9u;
				jObject["sys_user_id"] = FfRmJXZwd9w;
				// The object is serialized on one line (Formatting.None) and placed between two
				// looked-up strings before it is passed on through frm.
				BJdRwnrrWbjwl1QKps3u(bNnJsvrrmiE2CAXhveZG(frm), uWvMSgrrGGKDoBjmZ2eR(LookupString(132170), NGjtJ5rrfOHfZJ6VBSBx(jObject, Newtonsoft.Json.Formatting.None), LookupString(702)));
			}
			catch (Exception ex)
			{
				WCClient.Code.Common.LogHelper.Log(LookupString(132220) + ex.ToString());
			}
		}

		private void onUndo(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				// A call with no arguments does nothing.
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					string s = (string)pv2PTTrrlljpNkfaSPwS(e.Arguments[0]);
					A73OdQrr6T6FWW7lgHIk(frm, s);
				}
			}
			catch (Exception ex)
			{
				WCClient.Code.Common.LogHelper.Log(LookupString(132280) + ex.ToString());
			}
		}

		private void onCloseChat(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					JsInterFormObject.abw closeBtn = new JsInterFormObject.abw();
					closeBtn.eap = this;
					// The argument is URL-decoded first; for example, "a%20b" becomes "a b".
					closeBtn.src = System.Web.HttpUtility.UrlDecode(e.Arguments[0].ToString());
					if (DjR5tIrrzp53f9KbaX02(closeBtn.src, "wc_chat"))
					{
						// BeginInvoke runs eaq on a thread-pool thread and is not awaited, so an
						// exception thrown there is not caught by this handler's catch.
						new Action(closeBtn.eaq).BeginInvoke(null, null);
					}
					else
					{
						LtMvksrT7rFgGwqweRes(nF9OCLrT8X3gREVVCIQ1(), closeBtn.src);
					}
				}
			}
			catch (Exception ex)
			{
				WCClient.Code.Common.LogHelper.Log(LookupString(132342) + ex.ToString());
			}
		}

		private void onDownloadFileSave(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					// The first argument must be a JSON object text; the "url" field and the
					// looked-up field are read from it.
					Newtonsoft.Json.Linq.JObject cfrV8Value = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
					if (cfrV8Value == null)
					{
						return;
					}
					SaveFileDialog saveFileDialog = new SaveFileDialog();
					saveFileDialog.Filter = (string)Mk7S0vrTr69oqlAISlOt();
					jsuLEjrTTkUQ10A2jjyC(saveFileDialog, 0);
					oZxZAVrToWyBAHVe6JXP(saveFileDialog, true);
					saveFileDialog.Title = (string)QsvujYrTMlJY2pTiVKj0();
					oCwnrTrrEgJu9EFgX2jc(saveFileDialog, WCClient.Code.Common.CheckData.Check_String(cfrV8Value[LookupString(26434)]));
					// A cancelled dialog ends the handler before any network request is made.
					if (saveFileDialog.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					string fileName = saveFileDialog.FileName;
					HttpWebRequest httpWebRequest = (HttpWebRequest)b6dYo5rTVljubh239n4v((object)WCClient.Code.Common.CheckData.Check_String(cfrV8Value["url"]));
					Stream responseStream = (Stream)qMPfIfrTLOMJWpXiv8Q8(TRx3orrTau76C91eI9mu(httpWebRequest));
					// The response is copied in 512-byte chunks until a read returns 0. Only the
					// count actually read is written each pass, so a short final chunk writes no
					// stale bytes.
					byte[] array = new byte[512];
					int num4 = c55culrTRE7UINff52Bl(responseStream, array, 0, array.Length);
					FileStream fileStream = (FileStream)iw9XmarTS17kd9xldy3K(fileName);
					while (num4 > 0)
					{
						SqyhxxrT1fSZoitDf1T1(fileStream, array, 0, num4);
						num4 = c55culrTRE7UINff52Bl(responseStream, array, 0, array.Length);
					}
					CRZHaorTIuGUfE9JTH4R(fileStream);
					CRZHaorTIuGUfE9JTH4R(responseStream);
					// The follow-up runs only when this frm check passes and frm reports no
					// executing dialog. Note that this queues OnLogin, not onLogin.
					if (Nt8pVNrTJT29k00OO6J0(frm))
					{
						bool hasExecutingDialog = rMA10vrTd32vUeME5hym(frm);
						if (!hasExecutingDialog)
						{
							cCCNs2rrKb16SrepTA15(frm, new Action(OnLogin));
						}
					}
				}
			}
			catch (Exception ex)
			{
				WCClient.Code.Common.LogHelper.Log(LookupString(132406) + ex.ToString());
			}
		}

		private void GetSystemLanguage()
		{
			// Builds the same call as OnLogin below.
			BJdRwnrrWbjwl1QKps3u(bNnJsvrrmiE2CAXhveZG(frm), uWvMSgrrGGKDoBjmZ2eR(LookupString(132464), TIi0J4rThdEEFei02HA7(), LookupString(8526)));
		}

		private void onLogin()
		{
			try
			{
				JsInterFormObject.abl loginState = new JsInterFormObject.abl();
				// The result starts as false and becomes true only when the text matches neither
				// compared string and the isSuccess check fails.
				string text = x6mmJxESNEu(LookupString(132524), null, "");
				loginState.success = false;
				if (Ynigijrrx3Aov1SOPor6(LookupString(27596), text) != 0 && Ynigijrrx3Aov1SOPor6(LookupString(116236), text) != 0)
				{
					Newtonsoft.Json.Linq.JObject jObject = u2euaMrTwm4QlCPlfTYs(text) as Newtonsoft.Json.Linq.JObject;
					if (!I8Ode4rTHgfjZw9lK3l7(jObject["isSuccess"]))
					{
						loginState.success = true;
					}
				}
				if (Nt8pVNrTJT29k00OO6J0(frm))
				{
					bool hasExecutingDialog = rMA10vrTd32vUeME5hym(frm);
					if (!hasExecutingDialog)
					{
						// loginState.dzu receives the captured success flag through the same
						// guarded dispatch used in onDownloadFileSave.
						cCCNs2rrKb16SrepTA15(frm, new Action(loginState.dzu));
					}
				}
			}
			catch (Exception ex)
			{
				WCClient.Code.Common.LogHelper.Log(LookupString(131556) + ex.ToString());
			}
		}

		private void onLoginOut()
		{
			// onLoginOut and onSetCloseDialogStatus send an identical call with the same strings.
			BJdRwnrrWbjwl1QKps3u(bNnJsvrrmiE2CAXhveZG(frm), uWvMSgrrGGKDoBjmZ2eR(LookupString(132546), u0HSMQrT5ewE5X12FOSW(), LookupString(8526)));
		}

		private void onSetCloseDialogStatus()
		{
			BJdRwnrrWbjwl1QKps3u(bNnJsvrrmiE2CAXhveZG(frm), uWvMSgrrGGKDoBjmZ2eR(LookupString(132546), u0HSMQrT5ewE5X12FOSW(), LookupString(8526)));
		}

		private void OnLogin()
		{
			BJdRwnrrWbjwl1QKps3u(bNnJsvrrmiE2CAXhveZG(frm), uWvMSgrrGGKDoBjmZ2eR(LookupString(132464), TIi0J4rThdEEFei02HA7(), LookupString(8526)));
		}
	}
}
