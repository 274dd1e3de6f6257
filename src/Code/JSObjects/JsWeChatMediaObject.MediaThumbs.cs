/*
 * Fetches a media list through the main form's token request on a background task, swaps each
 * item's thumbnail URL for a base64 image or the configured cover, and hands the array to script
 * in the browser frame. Form and browser calls are marshalled back with BeginInvoke.
 */
using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.JSObjects;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
	public partial class JsWeChatMediaObject : JSObject
	{
		public void GetMPMediaList(JObject data)
		{
			// Without a created handle BeginInvoke would throw, so no task is started.
			if (mainForm.IsHandleCreated)
			{
				System.Threading.Tasks.Task.Run(new Action(delegate ()
				{
					string text = mainForm.WeChat_Token_HttpRequest("", data, "");
					if (string.Compare("", text) == 0)
					{
						return;
					}
					JObject jobject = JsonConvert.DeserializeObject(text) as JObject;
					// The form may close while the request runs, so this is checked before any
					// BeginInvoke.
					if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
					{
						return;
					}
					if (jobject == null)
					{
						mainForm.BeginInvoke(new Action(HandleMediaListError));
						return;
					}
					if (Convert.ToBoolean(jobject[""]))
					{
						mainForm.BeginInvoke(new Action(HandleMediaListFlag));
						return;
					}
					// The payload is itself a JSON string nested in the response, so it is parsed
					// a second time.
					JObject jobject2 = JsonConvert.DeserializeObject(CheckData.Check_String(jobject[""])) as JObject;
					if (jobject2 == null)
					{
						mainForm.BeginInvoke(new Action(delegate ()
						{
							mainForm.Chromium.Browser.GetFrame("").ExecuteJavaScript(CheckData.Check_String(data[""]) + "");
						}));
						return;
					}
					JArray jarray = JsonConvert.DeserializeObject<JArray>(CheckData.Check_String(jobject2["media_list"]));
					foreach (JToken texture in jarray)
					{
						if (!string.IsNullOrEmpty(CheckData.Check_String(texture["thumb"])))
						{
							// Thumbnails download and decode one after another on this task, so a
							// long list delays the final callback.
							byte[] buffer = DownLoadFile.DownloadFile(CheckData.Check_String(texture["thumb"]));
							Image image = Image.FromStream(new MemoryStream(buffer));
							string base64 = CImageLibrary.ToBase64(image);
							texture["thumb"] = base64;
						}
						else
						{
							texture["thumb"] = Config.cover;
						}
					}
					mainForm.BeginInvoke(new Action(delegate ()
					{
						// Concatenating the JArray serializes it to JSON text inside the script.
						mainForm.Chromium.Browser.GetFrame("").ExecuteJavaScript(CheckData.Check_String(data[""]) + "" + jarray + "");
					}));
				}));
			}
		}
	}
}
