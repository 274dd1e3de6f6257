using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using WCClient.Code.Common;
using WCClient.Code.JSObjects;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Code.WeiXin
{
	public class WeiXinLogin
	{
		private JsMainObject mainObj = null;
		public WXUser _me = null;
		public List<object> _contact_all;
		public List<object> _contact_all_format;
		public List<WXUser> _contact_latest;
		public ChatService _chatservice = null;
		private int getQRCodeCount = 0;
		public bool RestoreChatList = false;
		public bool CheckLogin = false;
		public int seq = 0;

		public List<string> chatSets = null;

		public WeiXinLogin(JsMainObject parent)
		{
			_contact_all = new List<object>();
			_contact_all_format = new List<object>();
			_contact_latest = new List<WXUser>();
			_chatservice = null;
			CheckLogin = false;
			mainObj = parent;
			seq = 0;
			chatSets = new List<string>();
		}

		/// <summary>
		/// Matches UserName with a case-sensitive ordinal compare and returns the first hit.
		/// Entries that are not WXUser are skipped, and null means no match.
		/// </summary>
		private WXUser GetContact(string userName)
		{
			foreach (object o in _contact_all)
			{
				WXUser g = o as WXUser;
				if (g != null && String.Compare(g.UserName, userName) == 0)
				{
					return g;
				}
			}
			return null;
		}

		/// <summary>
		/// Only user names starting with "@@" are queried, each once. Errors are logged and
		/// swallowed, so the list may be left partly filled.
		/// </summary>
		private void GetGroupContacts(List<WXUser> list)
		{
			if (list == null)
			{
				return;
			}
			try
			{
				Dictionary<string, WXUser> dicts = new Dictionary<string, WXUser>();
				foreach (WXUser o in list)
				{
					if (o.UserName.StartsWith("@@") && !dicts.ContainsKey(o.UserName))
					{
						dicts.Add(o.UserName, o);
					}
				}
				if (dicts.Count == 0)
				{
					return;
				}
				Newtonsoft.Json.Linq.JObject result = _chatservice.GetGroupContact(dicts.Keys.ToList());
				if (result == null)
				{
					return;
				}
				if (CheckData.Check_Int(result["Count"]) == 0)
				{
					return;
				}
				string userName = String.Empty;
				foreach (Newtonsoft.Json.Linq.JToken rt in (result["ContactList"]))
				{
					Newtonsoft.Json.Linq.JObject user = (Newtonsoft.Json.Linq.JObject)rt;
					userName = user["UserName"].ToString();
					if (!dicts.ContainsKey(userName))
					{
						continue;
					}
					WXUser o = dicts[userName];
					o.IsOwner = CheckData.Check_Int(user["IsOwner"]);
						// Members are rebuilt from the reply; a repeated member UserName keeps its
						// first entry.
						o.GroupMembers.Clear();
						int count_g = 0;
						string users = string.Empty;
						foreach (Newtonsoft.Json.Linq.JToken gt in (user["MemberList"]))
						{
							Newtonsoft.Json.Linq.JObject guser = (Newtonsoft.Json.Linq.JObject)gt;
							WXUser gu = new WXUser();
							gu.UserName = guser["UserName"].ToString();
							gu.NickName = guser["NickName"].ToString();
							gu.DisplayName = guser["DisplayName"].ToString();
							if (!o.GroupMembers.ContainsKey(gu.UserName))
							{
								o.GroupMembers.Add(gu.UserName, gu);
							}
							// Up to three non-empty member nicknames are joined as the group name,
							// used only when the group has none.
							if (!string.IsNullOrEmpty(gu.NickName) && count_g < 3)
							{
								users = users + gu.NickName + "、";
								count_g++;
							}
						}
						if (String.IsNullOrEmpty(o.NickName))
						{
							o.NickName = users.TrimEnd(new char[] { ',' });
						}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log("WeiXinLogin:GetGroupContact-Error：" + ex.ToString());
			}
		}

		/// <summary>
		/// Returns at once and runs the login on a thread-pool task, so every
		/// ReportWeiXinLoginState call comes from a background thread. Setting CheckLogin to false
		/// ends the polling loop.
		/// </summary>
		public void DoLogin()
		{
			CheckLogin = true;
			System.Threading.Tasks.Task.Factory.StartNew(
				new Action(()=>{

			try
			{
				_chatservice = new ChatService();
				Image image = _chatservice.GetQRCode();
				if (image != null)
				{
					mainObj.ReportWeiXinLoginState(0, null, CImageLibrary.ToBase64(image));
					object resultImg = null;
					// A string result from LoginCheck ends the loop; an Image reports state 1 and
					// polls again without a pause. Any other result waits one second.
					while (CheckLogin)
					{
						resultImg = _chatservice.LoginCheck();
						if (resultImg is Image)
						{
							mainObj.ReportWeiXinLoginState(1, null, CImageLibrary.ToBase64(resultImg as Image));
							continue;
						}
						if (resultImg is string)
						{
							string uid = string.Empty;
							// State 2 is reported only when GetSidUid fails but still yields a
							// uid. A failure with an empty uid carries on with the login.
							if (!_chatservice.GetSidUid(resultImg as string, ref uid) && !string.IsNullOrEmpty(uid))
							{
								mainObj.ReportWeiXinLoginState(2, uid, null);
								return;
							}
							List<WXUser> _contact_user = new List<WXUser>();
							List<String> skipUsers = new List<string>();
							string loginUsers = string.Empty;
							Hashtable sets = null;
							if (Config.AutoSaveChatList)
							{
								sets = Config.GetChatList(_chatservice.uin);
							}
							List<string> users = new List<string>();
							Newtonsoft.Json.Linq.JObject initResult = _chatservice.WxInit();
							if (initResult != null)
							{
								_me = new WXUser();
								_me.Uin = _chatservice.uin;
								_me.Owner = _chatservice.uin;

								_me.UserName = initResult["User"]["UserName"].ToString();
								_me.City = "";
								_me.HeadImgUrl = string.Empty;
								_me.NickName = initResult["User"]["NickName"].ToString();
								_me.Province = "";
								_me.PYQuanPin = initResult["User"]["PYQuanPin"].ToString();
								_me.RemarkName = initResult["User"]["RemarkName"].ToString();
								_me.RemarkPYQuanPin = initResult["User"]["RemarkPYQuanPin"].ToString();
								_me.Sex = initResult["User"]["Sex"].ToString();
								_me.Signature = initResult["User"]["Signature"].ToString();
								_me.Alias = "";
								_me.Icon = _chatservice.GetIcon(_me.UserName);
								WeiXinApp.SaveAvatar(_me.Uin, _me.Icon, "WeiXin");
								_me.LastMsgTime = DateTime.Now;
								_me.Seq = CheckData.GetHeadImgUrlSeq(initResult["User"]["HeadImgUrl"].ToString());
								if (_contact_user.Count > 0)
								{
									GetGroupContacts(_contact_user);
									foreach (WXUser guser in _contact_user)
									{
										if (_contact_all.Where(p => String.Compare(((WXUser)p).UserName, guser.UserName) == 0).Count() == 0)
										{
											_contact_all.Add(guser);
										}
									}
								}
								// InitSyncKey runs only when the init reply carries a non-zero
								// sync key count.
								if (String.Compare(initResult["SyncKey"]["Count"].ToString(), "0") != 0)
								{
									_chatservice.InitSyncKey(initResult);
								}
								Newtonsoft.Json.Linq.JObject wxStatus = _chatservice.WxStatusNotify(_me.UserName, _me.UserName);
								if (initResult["ChatSet"] != null)
								{
									loginUsers = initResult["ChatSet"].ToString();
								}
							}
							if (!String.IsNullOrEmpty(loginUsers))
							{
								// ChatSet is a comma list; empty entries are dropped and the rest
								// are filtered before being added to chatSets.
								string[] ids = loginUsers.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
								foreach (string ss in ids)
								{
									if (!skipUsers.Contains(ss) && !users.Contains(ss) && WeiXinApp.IsNormalUser(ss))
									{
										chatSets.Add(ss);
									}
								}
							}
							Newtonsoft.Json.Linq.JObject meUser = new Newtonsoft.Json.Linq.JObject();
							meUser.Add("Uin", (Newtonsoft.Json.Linq.JToken)_me.Uin);
							meUser.Add("NickName", (Newtonsoft.Json.Linq.JToken)_me.NickName);
							meUser.Add("DisplayName", (Newtonsoft.Json.Linq.JToken)_me.DisplayName);
							meUser.Add("Alias", (Newtonsoft.Json.Linq.JToken)_me.Alias);
							meUser.Add("RemarkName", (Newtonsoft.Json.Linq.JToken)_me.RemarkName);
							meUser.Add("Sex", (Newtonsoft.Json.Linq.JToken)_me.Sex);
							meUser.Add("City", (Newtonsoft.Json.Linq.JToken)_me.City);
							meUser.Add("Province", (Newtonsoft.Json.Linq.JToken)_me.Province);
							meUser.Add("PYQuanPin", (Newtonsoft.Json.Linq.JToken)_me.PYQuanPin);
							meUser.Add("RemarkPYQuanPin", (Newtonsoft.Json.Linq.JToken)_me.RemarkPYQuanPin);
							meUser.Add("Api_CreateTime", (Newtonsoft.Json.Linq.JToken)"");

							HttpHelper httpHelper = new HttpHelper();
							httpHelper.AddPostKey("deviceType", "webwxOpenAPIClient");
							httpHelper.AddPostKey("clientSiteId", WeiXinApp.SiteID);
							httpHelper.AddPostKey("operatorId", WeiXinApp.OperatorID);
							httpHelper.AddPostKey("sessionId", WeiXinApp.SessionID);
							// The account is sent as one line of JSON built from _me.
							httpHelper.AddPostKey("account", Newtonsoft.Json.JsonConvert.SerializeObject(meUser, Newtonsoft.Json.Formatting.None));
							string apiURL = WeiXinApp.ServerURL + "/app/webwx/api/login";
							var result = httpHelper.GetUrl(apiURL);
							bool loginSucc = false;
							if (httpHelper.Error)
							{
								LogHelper.Log("LoginError：" + httpHelper.ErrorMsg);
							}
							else
							{
								Newtonsoft.Json.Linq.JObject user = Newtonsoft.Json.JsonConvert.DeserializeObject(result) as Newtonsoft.Json.Linq.JObject;
								if (user != null)
								{
									loginSucc = String.Compare(user["result"].ToString(), "succ") == 0;
									if (!loginSucc)
									{
										// An "exist" result logs the chat session out and reports
										// state 3. Any other non-"succ" result is logged and ends
										// in state 4. A reply without "result" throws and ends in
										// state 7.
										if (String.Compare("exist", user["result"].ToString()) == 0)
										{
											_chatservice.WxLogout();
											mainObj.ReportWeiXinLoginState(3, null, null);
											return;
										}
										LogHelper.Log("LoginAPI错误：" + user["result"].ToString());
									}
									else
									{
										_me.CName = CheckData.Check_String(user["apiHost"]);
										_me.id = CheckData.Check_Int(user["id"]);
									}
								}
							}
							if (!loginSucc)
							{
								mainObj.ReportWeiXinLoginState(4, null, null);
								return;
							}
							mainObj.ReportWeiXinLoginState(5, null, null);
							return;
						}
						Thread.Sleep(1000);
					}
				}
				else
				{
					// The counter is a field, so it carries across the retry calls. The first
					// failure waits 2 s and the second waits 4 s, each before a fresh DoLogin. The
					// third failure reports state 6.
					getQRCodeCount++;
					if (getQRCodeCount < 3)
					{
						Thread.Sleep(2000 * getQRCodeCount);
						DoLogin();
						return;
					}
					mainObj.ReportWeiXinLoginState(6, null, null);
					return;
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log("LoginError：" + ex.ToString());
				mainObj.ReportWeiXinLoginState(7, null, null);
			}
				}));
		}

	}
}
