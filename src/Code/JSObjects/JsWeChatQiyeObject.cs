/*
 * Bridges JavaScript calls from the embedded Chromium page to native work on the desktop side.
 * Each handler except the image picker reads its first argument as JSON text, parses it into a
 * JObject, checks it, and passes it to a worker method through Action.BeginInvoke, so the V8
 * callback returns before that work runs on a thread-pool thread. The setter, URL and item
 * handlers also require a non-empty "key" field; the notice handlers need only a non-null object.
 * Each try/catch covers parsing and dispatch only, because the queued work runs after the handler
 * has returned.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatQiyeObject : JSObject
    {
        /// <summary>
        /// Queues ShowNotice for any parsed object, without checking "key".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowNotice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
			if (e.Arguments != null)
				if (e.Arguments.Length != 0)
				{
					// JSON text "null" gives a null JObject, which the next check skips. Text that
					// is not a JSON object throws and ends up in the catch below.
					JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (data != null)
						new Action(delegate
        			{
        				// The lambda captures this call's own data, so overlapping calls each hand
        				// off their own object.
        				ShowNotice(data);
        			}).BeginInvoke(null, null);
				}
            }
            catch (Exception ex)
            {
                WriteDebug("ScreenShotImageEx()出错 " + ex.ToString());
            }
        }

        /// <summary>
        /// Same flow as OnShowNotice, but it first triggers the page's loading indicator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowTextNotice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
			if (e.Arguments != null)
				if (e.Arguments.Length != 0)
				{
					JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (data != null)
					{
						// Runs on the calling thread before the work is queued, so showLoading()
						// is requested in mainFrame before ShowTextNotice can start.
						mainForm.ChromiumBrowser.Browser.GetFrame("mainFrame").LoadUrl("javascript:showLoading()");
						new Action(delegate
        			{
        				ShowTextNotice(data);
        			}).BeginInvoke(null, null);
					}
				}
            }
            catch (Exception ex)
            {
                WriteDebug("ScreenShotImageEx()出错 " + ex.ToString());
            }
        }

        /// <summary>
        /// Queues ShowImageNotice with the same null-only check as the other notice handlers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnShowImageNotice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
			if (e.Arguments != null)
				if (e.Arguments.Length != 0)
				{
					JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (data != null)
						new Action(delegate
        			{
        				ShowImageNotice(data);
        			}).BeginInvoke(null, null);
				}
            }
            catch (Exception ex)
            {
                WriteDebug("出错" + ex.ToString());
            }
        }

        /// <summary>
        /// Queues SetClientId only when "key" holds a non-empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSetClientId(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
			if (e.Arguments != null)
				if (e.Arguments.Length != 0)
				{
					// A missing "key" casts to null and is skipped. A "key" holding an object or
					// array makes the string cast throw, which the catch logs.
					JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (data != null)
						if (!string.IsNullOrEmpty((string)data["key"]))
						{
							new Action(delegate
        					{
        						SetClientId(data);
        					}).BeginInvoke(null, null);
						}
				}
            }
            catch (Exception ex)
            {
                WriteDebug("出错" + ex.ToString());
            }
        }

        /// <summary>
        /// Same "key" gate as OnSetClientId, passing the object to SetCorpId.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSetCorpId(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
			if (e.Arguments != null)
				if (e.Arguments.Length != 0)
				{
					JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (data != null)
						if (!string.IsNullOrEmpty((string)data["key"]))
						{
							new Action(delegate
        					{
        						SetCorpId(data);
        					}).BeginInvoke(null, null);
						}
				}
            }
            catch (Exception ex)
            {
                WriteDebug("出错" + ex.ToString());
            }
        }

        /// <summary>
        /// Same "key" gate, passing the object to SetAppId.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSetAppId(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
			if (e.Arguments != null)
				if (e.Arguments.Length != 0)
				{
					JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (data != null)
						if (!string.IsNullOrEmpty((string)data["key"]))
						{
							new Action(delegate
        					{
        						SetAppId(data);
        					}).BeginInvoke(null, null);
						}
				}
            }
            catch (Exception ex)
            {
                WriteDebug("出错" + ex.ToString());
            }
        }

        /// <summary>
        /// Same "key" gate, passing the object to SetAgentId.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSetAgentId(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
			if (e.Arguments != null)
				if (e.Arguments.Length != 0)
				{
					JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (data != null)
						if (!string.IsNullOrEmpty((string)data["key"]))
						{
							new Action(delegate
        					{
        						SetAgentId(data);
        					}).BeginInvoke(null, null);
						}
				}
            }
            catch (Exception ex)
            {
                WriteDebug("出错" + ex.ToString());
            }
        }

        /// <summary>
        /// Takes no arguments and is not queued, so the modal dialog blocks this callback until the
        /// user closes it. The picked image goes back to the page by calling onImageSelected in
        /// mainFrame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        	try
        	{
        		OpenFileDialog openFileDialog = new OpenFileDialog();
        		openFileDialog.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.bmp;*.gif";
        		// Cancel or close ends the handler without calling the page.
        		if (openFileDialog.ShowDialog() != DialogResult.OK)
        			return;
        		string saveFileToPath = openFileDialog.FileName;
        		FileInfo fileInfo = new FileInfo(saveFileToPath);
        		// Only sizes strictly above the limit are rejected, so a file exactly Pic_Size_Max
        		// bytes long is accepted.
        		if (fileInfo.Length > Config.Pic_Size_Max)
        		{
        			mainForm.ChromiumBrowser.ExecuteJavascript("alert('图片大小不能超过" + Config.Pic_Size_Max + "')");
        			return;
        		}
        		// The whole file is loaded into memory. Base64 grows it by a third: a 3-byte file
        		// becomes 4 characters and a 300-byte file 400.
        		string imageBase64 = Convert.ToBase64String(File.ReadAllBytes(saveFileToPath));
        		// The full path is passed as base64 of its UTF-8 bytes. Backslashes, quotes and
        		// non-ASCII characters therefore can't break the single-quoted JavaScript literal,
        		// since base64 uses only letters, digits, '+', '/' and '='.
        		string pathBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(saveFileToPath));
        		// Only the short file name is escaped with JavaScriptStringEncode. The two base64
        		// values need no escaping inside the quotes.
        		mainForm.ChromiumBrowser.Browser.GetFrame("mainFrame").LoadUrl(string.Concat(new string[] { "javascript:onImageSelected('", imageBase64, "','", pathBase64, "','", HttpUtility.JavaScriptStringEncode(openFileDialog.SafeFileName), "')" }));
        	}
        	catch (Exception ex)
        	{
        		WriteDebug("出错" + ex.ToString());
        	}
        }

        /// <summary>
        /// Same "key" gate, passing the object to SetType.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSetType(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
			if (e.Arguments != null)
				if (e.Arguments.Length != 0)
				{
					JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (data != null)
						if (!string.IsNullOrEmpty((string)data["key"]))
						{
							new Action(delegate
        					{
        						SetType(data);
        					}).BeginInvoke(null, null);
						}
				}
            }
            catch (Exception ex)
            {
                WriteDebug("出错" + ex.ToString());
            }
        }

        /// <summary>
        /// Same "key" gate, passing the object to OpenUrl. What the key holds is not checked here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOpenUrl(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
			if (e.Arguments != null)
				if (e.Arguments.Length != 0)
				{
					JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (data != null)
						if (!string.IsNullOrEmpty((string)data["key"]))
						{
							new Action(delegate
        					{
        						OpenUrl(data);
        					}).BeginInvoke(null, null);
						}
				}
            }
            catch (Exception ex)
            {
                WriteDebug("出错" + ex.ToString());
            }
        }

        /// <summary>
        /// Same "key" gate, passing the object to SelectItem.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectItem(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
			if (e.Arguments != null)
				if (e.Arguments.Length != 0)
				{
					JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
					if (data != null)
						if (!string.IsNullOrEmpty((string)data["key"]))
						{
							new Action(delegate
        					{
        						SelectItem(data);
        					}).BeginInvoke(null, null);
						}
				}
            }
            catch (Exception ex)
            {
                WriteDebug("出错" + ex.ToString());
            }
        }
    }
}
