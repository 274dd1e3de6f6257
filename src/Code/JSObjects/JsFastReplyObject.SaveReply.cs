/*
 * Saves a fast reply or a reply type to the server using data from the page, then reports the
 * outcome back to the browser. Both methods build a form dictionary and call
 * RequestCommon.HttpGetData synchronously. A save counts as successful only when the response is
 * not the failure marker and its error flag is false. On success the local item is updated from
 * the returned result, and UI work is then queued through mainForm.BeginInvoke. Exceptions are
 * logged, not rethrown.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using WCClient.Code.Models;
using WCClient.Code.Common;
namespace WCClient.Code.JSObjects
{
	public partial class JsFastReplyObject : JSObject
	{
		private void saveReply(JObject data)
		{
			try
			{
				bool success = false;
				JObject jData = null;
				int isPersonal = CheckData.Check_Int(data[RemoteConstants.Key_IsPersonal]);
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				// An IsPersonal of 0 sends operator ID "0"; any other value sends the current
				// operator's ID. For example, IsPersonal 1 with operator 42 sends "42".
				dictionary.Add(RemoteConstants.Key_OperatorID, (isPersonal == 0) ? "0" : Config.OperatorID.ToString());
				// ReplyID, Title and Content are read without a null check, so a missing key
				// throws inside the try and is only logged.
				dictionary.Add(RemoteConstants.Key_ReplyID, data[RemoteConstants.Key_ReplyID].ToString());
				dictionary.Add(RemoteConstants.Key_Title, HttpUtility.UrlEncode(data[RemoteConstants.Key_Title].ToString()));
				dictionary.Add(RemoteConstants.Key_Content, HttpUtility.UrlEncode(data[RemoteConstants.Key_Content].ToString()));
				// Optional fields fall back to defaults when absent: the type ID to "0", and the
				// media paths and sort index to an empty string.
				dictionary.Add(RemoteConstants.Key_ReplyTypeID, (data[RemoteConstants.Key_ReplyTypeID] == null) ? "0" : data[RemoteConstants.Key_ReplyTypeID].ToString());
				dictionary.Add(RemoteConstants.Key_ImagePath, (data[RemoteConstants.Key_ImagePath] == null) ? "" : HttpUtility.UrlEncode(data[RemoteConstants.Key_ImagePath].ToString()));
				dictionary.Add(RemoteConstants.Key_VoicePath, (data[RemoteConstants.Key_VoicePath] == null) ? "" : HttpUtility.UrlEncode(data[RemoteConstants.Key_VoicePath].ToString()));
				dictionary.Add(RemoteConstants.Key_VideoPath, (data[RemoteConstants.Key_VideoPath] == null) ? "" : HttpUtility.UrlEncode(data[RemoteConstants.Key_VideoPath].ToString()));
				dictionary.Add(RemoteConstants.Key_FilePath, (data[RemoteConstants.Key_FilePath] == null) ? "" : HttpUtility.UrlEncode(data[RemoteConstants.Key_FilePath].ToString()));
				dictionary.Add(RemoteConstants.Key_SortIndex, (data[RemoteConstants.Key_SortIndex] == null) ? "" : data[RemoteConstants.Key_SortIndex].ToString());
				// The URL ends with the current tick count, so each request URL differs.
				string url = string.Concat(new string[]
				{
					Config.ServerURL,
					RemoteConstants.URL_Common_SaveReply,
					Config.AccountID.ToString(),
					RemoteConstants.URL_SRC_SaveReply,
					DateTime.Now.Ticks.ToString()
				});
				string response = RequestCommon.HttpGetData(url, RemoteConstants.URL_Common_PostData, dictionary);
				// string.Compare returns 0 only for an exact match, so every response other than
				// the failure marker is parsed as JSON.
				if (string.Compare(RemoteConstants.Response_Failed, response) != 0)
				{
					jData = JsonConvert.DeserializeObject(response) as JObject;
					if (!CheckData.Check_Bool(jData[RemoteConstants.Key_IsError]))
					{
						success = true;
						this.updateReplyItem(JsonConvert.DeserializeObject<ReplyItem>(jData[RemoteConstants.Key_Result].ToString()));
					}
				}
				// The local item may already be updated at this point; only the UI notification is
				// skipped when the form cannot accept BeginInvoke.
				if (!this.mainForm.IsHandleCreated || this.mainForm.IsDisposed)
				{
					return;
				}
				// The delegate runs later on the UI thread and reads the captured success and
				// jData values.
				this.mainForm.BeginInvoke(new Action(delegate()
				{
					if (success)
					{
						// The result is serialized on one line and placed between the callback
						// start and end script fragments in the fast-reply frame.
						this.mainForm.Chromium.Browser.GetFrame(JsScripts.FastReplyFrame).ExecuteJavaScript(JsScripts.SaveReplyCallbackStart + JsonConvert.SerializeObject(jData[RemoteConstants.Key_Result], Formatting.None) + JsScripts.ScriptCallEnd);
						this.mainForm.Chromium.ExecuteJavascript(JsScripts.ShowSuccessTipStart + TipMessages.SaveSucceeded() + JsScripts.TipEnd);
						SynchCommonData.SynchReply();
					}
					else
					{
						string message = (string)TipMessages.SaveFailed();
						this.mainForm.Chromium.ExecuteJavascript(JsScripts.ShowErrorTipStart + message + JsScripts.TipEnd);
					}
				}));
			}
			catch (Exception ex)
			{
				LogHelper.Log("JsFastReplyObject_saveReply : " + ex);
			}
		}
		private void saveReplyType(JObject data)
		{
			try
			{
				bool success = false;
				JObject jData = null;
				int isPersonal = CheckData.Check_Int(data[RemoteConstants.Key_IsPersonal]);
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add(RemoteConstants.Key_OperatorID, (isPersonal == 0) ? "0" : Config.OperatorID.ToString());
				dictionary.Add(RemoteConstants.Key_ReplyTypeName, HttpUtility.UrlEncode(data[RemoteConstants.Key_ReplyTypeName].ToString()));
				// This builds the same URL as saveReply; only the second HttpGetData argument
				// differs.
				string url = string.Concat(new string[]
				{
					Config.ServerURL,
					RemoteConstants.URL_Common_SaveReply,
					Config.AccountID.ToString(),
					RemoteConstants.URL_SRC_SaveReply,
					DateTime.Now.Ticks.ToString()
				});
				string response = RequestCommon.HttpGetData(url, RemoteConstants.URL_Common_PostReplyType, dictionary);
				if (string.Compare(RemoteConstants.Response_Failed, response) != 0)
				{
					jData = JsonConvert.DeserializeObject(response) as JObject;
					if (!CheckData.Check_Bool(jData[RemoteConstants.Key_IsError]))
					{
						success = true;
						this.updateReplyTypeItem(JsonConvert.DeserializeObject<ReplyTypeItem>(jData[RemoteConstants.Key_Result].ToString()));
					}
				}
				if (!this.mainForm.IsHandleCreated || this.mainForm.IsDisposed)
				{
					return;
				}
				this.mainForm.BeginInvoke(new Action(delegate()
				{
					// jData is still null here when the server returned the failure marker.
					this.showReplyTypeSaveResult(success, jData);
				}));
			}
			catch (Exception ex)
			{
				LogHelper.Log("JsFastReplyObject_saveReplyType : " + ex);
			}
		}
	}
}
