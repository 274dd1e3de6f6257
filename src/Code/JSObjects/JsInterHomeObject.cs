/*
 * Exposes three JavaScript-callable functions to the Chromium page and routes them to the
 * interactive form. LoadPresence and OpenModule pass their first argument straight to the form.
 * GetClientParameter runs a token request off the calling thread, stores the returned account on
 * the form, then marshals back to the UI thread to either close the module or push a JSON block of
 * client settings into the page. Each handler logs exceptions instead of letting them reach the
 * browser callback.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;
namespace WCClient.Code.JSObjects
{
	public class JsInterHomeObject : JSObject
	{
		private frmInteractive frm;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal JsInterHomeObject(frmInteractive frm)
		{
			this.frm = frm;
			// The page calls these by the registered names, which differ from the handler method
			// names.
			this.AddFunction("LoadPresence").Execute += new CfrV8HandlerExecuteEventHandler(this.LoadEvent);
			this.AddFunction("GetClientParameter").Execute += new CfrV8HandlerExecuteEventHandler(this.InitialEvent);
			this.AddFunction("OpenModule").Execute += new CfrV8HandlerExecuteEventHandler(this.OpenEvent);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OpenEvent(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				string data = string.Empty;
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					// The argument arrives URL-encoded; with no argument the form still gets an
					// empty string.
					data = HttpUtility.UrlDecode(e.Arguments[0].ToString());
				}
				this.frm.ApplyOpen(data);
			}
			catch (Exception ex)
			{
				LogHelper.Log("OpenEvent Error:" + ex.ToString());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadEvent(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			string module = null;
			try
			{
				if (e.Arguments != null && e.Arguments.Length != 0)
				{
					module = e.Arguments[0].StringValue;
					// LoadModule is only called when an argument exists; with none, nothing
					// happens.
					this.frm.LoadModule(module);
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log("LoadEvent Error:" + ex.ToString());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitialEvent(object sender, CfrV8HandlerExecuteEventArgs e)
		{
			try
			{
				// The delegate's BeginInvoke runs the request on a pool thread, so this handler
				// returns at once and the page receives its data later through receiveFormClient.
				new Action(delegate()
				{
					bool success = false;
					// Without a platform host the token step is skipped and the page is treated as
					// ready.
					if (!string.IsNullOrEmpty(Config.IPlatformHost))
					{
						string ret = this.frm.Inter_Token_HttpRequest("https://platform.example/inter/getToken", "id=OPERATOR_ID&name=OPERATOR_NAME&authcode=AUTH_CODE", null, "");
						JObject jobject = null;
						// An empty response leaves success false, which later makes the page close
						// the module.
						if (string.Compare("", ret) != 0)
						{
							jobject = JsonConvert.DeserializeObject(ret) as JObject;
							if (jobject == null)
							{
								return;
							}
							// Success is taken when the "bl" flag does not check true; any other
							// code than TokenExpired also leaves success false.
							if (!CheckData.Check_Bool(jobject["bl"]))
							{
								success = true;
								this.frm.IPAccount = JsonConvert.DeserializeObject<IPAccountItem>(jobject["dt"].ToString());
							}
							else if (jobject["code"].ToString() == "TokenExpired")
							{
								// Clearing the cached token before closing lets a later request
								// fetch a fresh one.
								SettingCacheManager.ResetIPlatformAccessToken();
								this.frm.BeginInvoke(new Action(delegate()
								{
									this.frm.Chromium.ExecuteJavascript(JsObject.JS_VARNAME + ".closeModule();");
								}));
								return;
							}
						}
					}
					else
					{
						success = true;
					}
					// BeginInvoke needs a live window handle, so a closed or unready form ends the
					// work here.
					if (!this.frm.IsHandleCreated || this.frm.IsDisposed)
					{
						return;
					}
					this.frm.BeginInvoke(new Action(delegate()
					{
						if (!success)
						{
							this.frm.Chromium.ExecuteJavascript(JsObject.JS_VARNAME + ".closeModule();");
							return;
						}
						JObject jobject = new JObject();
						jobject.Add("nickname", AppInfo.AppTitle);
						jobject.Add("accountId", Config.AccountID);
						jobject.Add("operatorId", Config.OperatorID);
						jobject.Add("operatorName", Config.OperatorName);
						jobject.Add("groupID", Config.GroupID);
						jobject.Add("serverUrl", Config.ServerURL);
						jobject.Add("uploadUrl", Config.UploadURL);
						jobject.Add("faceUrl", Config.FaceURL);
						jobject.Add("avatarUrl", Config.AvatarURL);
						jobject.Add("mpUrl", Config.MPHost);
						jobject.Add("WeChatUrl", Config.WeChatHost);
						jobject.Add("HeaderImage", Config.Avatar);
						RoleItem roleItem = OperatorCacheManager.GetCacheModel<RoleItem>("role-" + Config.RoleID.ToString(), "");
						// Sends an empty role string when the role is not in the operator cache.
						jobject.Add("roleid", (roleItem == null) ? "" : PermissionHelper.GetOperatorPermissionString(roleItem.permission));
						jobject.Add("permission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
						jobject.Add("module", PermissionHelper.GetAccountModuleString(Config.IPlatformModule));
						jobject.Add("chatUrl", Config.IPlatformHost);
						// Stays null when no platform account was fetched, including when the host
						// is unset.
						jobject.Add("gateWayUrl", (this.frm.IPAccount == null) ? null : JObject.FromObject(this.frm.IPAccount));
						this.frm.Chromium.ExecuteJavascript(string.Concat(new string[]
						{
							JsObject.JS_VARNAME,
							".receiveFormClient(",
							JsonConvert.SerializeObject(jobject, Formatting.None),
							");"
						}));
					}));
				}).BeginInvoke(null, null);
			}
			catch (Exception ex)
			{
				LogHelper.Log("InitialEvent Error:" + ex.ToString());
			}
		}
	}
}
