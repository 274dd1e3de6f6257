/*
 * Serves the settings window's embedded browser. Before each request, URLs under the view or
 * resource prefix are mapped to files in matching local directories and registered once as web
 * resources. Popups are kept out of the browser, and http or https targets are passed to
 * Process.Start. Both handlers are browser event callbacks, and the resource loader fills the
 * form's WebResources map.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Management;
using System.Runtime.CompilerServices;
using WCClient;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using WCClient.Properties;

namespace WCClient.Forms
{
	public partial class frmSetting : WinFormium
	{
		//響應資源處理程序
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBeforeResourceLoad(object sender, CfxOnBeforeResourceLoadEventArgs e)
		{
			try
			{
				string url = e.Request.Url;
				// Requests matching the ignored query or either external marker are not mapped to
				// files, but they still continue.
				bool skip = url.LastIndexOf(Constant.IgnoredQuery) > -1
					|| url.Contains(Constant.ExternalPrefix)
					|| url.Contains(Constant.ExternalScheme);
				if (!skip)
				{
					if (url.Contains(Constant.ViewUrl))
					{
						// Each URL is registered only once, and later requests reuse the stored
						// resource.
						if (!this.Chromium.WebResources.ContainsKey(url))
						{
							string path = Path.Combine(Constant.ViewDirectory, url.Replace(Constant.ViewUrl, ""));
							string root = Path.GetFullPath(Constant.ViewDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
							// The resolved path must lie inside the view directory, so a URL whose
							// ".." segments escape it is not served.
							if (Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase) && File.Exists(path))
							{
								WebResource resource = this.Chromium.CreateFileResource(Path.Combine(Constant.ViewDirectory, path));
								if (resource != null)
								{
									this.Chromium.WebResources.Add(url, resource);
								}
							}
						}
					}
					else if (url.Contains(Constant.ResourceUrl))
					{
						if (!this.Chromium.WebResources.ContainsKey(url))
						{
							string path = Path.Combine(Constant.ResourceDirectory, url.Replace(Constant.ResourceUrl, ""));
							string root = Path.GetFullPath(Constant.ResourceDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
							// The same containment check applies to the resource directory.
							if (Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase) && File.Exists(path))
							{
								WebResource resource = this.Chromium.CreateFileResource(Path.Combine(Constant.ResourceDirectory, path));
								if (resource != null)
								{
									this.Chromium.WebResources.Add(url, resource);
								}
							}
						}
					}
				}
				// The request continues whether or not a resource was registered.
				e.Callback.Continue(true);
			}
			catch (Exception ex)
			{
				MessageBox.Show("HandlerOnBeforeResourceLoad" + ex.ToString());
				// The request still proceeds after an error.
				e.Callback.Continue(true);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
		{
			try
			{
				// Returning true cancels the popup in every case.
				e.SetReturnValue(true);
				Uri target;
				// Only absolute http or https URLs are opened. Any other target, such as file or
				// javascript, is dropped without notice.
				bool flag = !string.IsNullOrEmpty(e.TargetUrl)
					&& Uri.TryCreate(e.TargetUrl, UriKind.Absolute, out target)
					&& (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps);
				if (flag)
				{
					Process.Start(new Uri(e.TargetUrl, UriKind.Absolute).AbsoluteUri);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("OnBeforePopup" + ex.ToString());
			}
		}
	}
}
