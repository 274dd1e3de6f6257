/*
 * Handles browser callbacks for a main form: popup requests, requests for resources before they
 * load, and the end of a page load; it also picks which login dialog to show. OnBeforeResourceLoad
 * maps each request URL to a WebResource and caches it in BrowserCore.WebResources under the full
 * request URL, so a later request for the same URL is skipped. Files named in URLs are read only
 * after IsUnderFolder confirms they lie inside the expected folder. Each callback catches its own
 * exceptions and passes the text to CCSOvmStPsOHfriEPKg, so no error reaches the browser.
 */
using Chromium.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace WCClient.Forms
{
	public partial class frmMain : Formium
	{
		/// <summary>
		/// Every string literal in this partial class is fetched by passing an integer id to this
		/// helper, which returns the string from
		/// s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs.
		/// </summary>
		private static string FEQ9jcSKZXWcZBVTdnZ(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
		/// <summary>
		/// Setting false only stores the flag. Setting true runs the two follow-up calls each time,
		/// so assigning true twice runs them twice.
		/// </summary>
		private bool IsReady
		{
			get
			{
				return g1FFEqZfig;
			}
			set
			{
				g1FFEqZfig = value;
				if (g1FFEqZfig)
				{
					// HCackgSUExNySwCwA2i runs before RLlvJMyiCD, and keeping that order is
					// required.
					HCackgSUExNySwCwA2i(sAgFbcaMXn, null);
					RLlvJMyiCD();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
		{
			try
			{
				// WRb9LPSvDETmKKWddh3 is called with true for every popup before the target is
				// checked. A non-empty target is then handed to FHCl87S5hXTS5QwU0SI.
				WRb9LPSvDETmKKWddh3(e, true);
				bool hasTarget = !CvFSULSD1ZarbcmwWW6(RLvWg9S6pnrurnXp6rr(e));
				if (hasTarget)
				{
					FHCl87S5hXTS5QwU0SI(RLvWg9S6pnrurnXp6rr(e));
				}
			}
			catch (Exception ex)
			{
				CCSOvmStPsOHfriEPKg(jM2DOFSAP26UVi8M2AB(FEQ9jcSKZXWcZBVTdnZ(19260), ex.ToString()));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBeforeResourceLoad(object sender, CfxOnBeforeResourceLoadEventArgs e)
		{
			try
			{
				// The URL is tested against each looked-up string in turn, and only the first
				// branch that matches runs. A URL that matches none adds nothing.
				bool isLocal = HGwNogS2lY8Dnrpxqc1(TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), FEQ9jcSKZXWcZBVTdnZ(19340));
				if (isLocal)
				{
					// Each branch checks ContainsKey before Add, so a URL that is already cached
					// is never added twice.
					bool missing = !((BrowserCore)A8avVMSSq6ZS22rlkyr(this)).WebResources.ContainsKey((string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)));
					if (missing)
					{
						string path = (string)YiVqlOSb8F9jqd2rv0r(TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), FEQ9jcSKZXWcZBVTdnZ(19340), "");
						string localFile = (string)Y8pnKxSJiCOQXS2br0t(u9NyHVS396eilF3DkDs(), path);
						// A path that resolves outside the folder, or a file that fails to load,
						// falls back to the resource from hjeX8bSE2c0UgmwdRFA.
						WebResource resource = IsUnderFolder((string)u9NyHVS396eilF3DkDs(), localFile) ? (WebResource)xPjwjRSOfoQI5pqLKWt(A8avVMSSq6ZS22rlkyr(this), localFile) : null;
						if (resource == null)
						{
							resource = (WebResource)hjeX8bSE2c0UgmwdRFA(A8avVMSSq6ZS22rlkyr(this), ME2VG7SNwWm1tL3rGnO(), FEQ9jcSKZXWcZBVTdnZ(19418));
						}
						((BrowserCore)A8avVMSSq6ZS22rlkyr(this)).WebResources.Add((string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), resource);
					}
				}
				else if (HGwNogS2lY8Dnrpxqc1(TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), FEQ9jcSKZXWcZBVTdnZ(19430)))
				{
					frmMain.be request = new frmMain.be();
					request.bze = this;
					request.url = (string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e));
					// If the marker is found, for example at index 40, request.url keeps
					// characters 0 to 39. The cache key still uses the full URL.
					if (CcKc79SgWH8QEGeFbtP(request.url, FEQ9jcSKZXWcZBVTdnZ(19502)) > -1)
					{
						request.url = (string)bXpGCZSdAZbXWa0XmGX(request.url, 0, CcKc79SgWH8QEGeFbtP(request.url, FEQ9jcSKZXWcZBVTdnZ(19502)));
					}
					bool missing = !((BrowserCore)A8avVMSSq6ZS22rlkyr(this)).WebResources.ContainsKey((string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)));
					if (missing)
					{
						frmMain.bc message = new frmMain.bc();
						message.bza = request;
						string path = (string)YiVqlOSb8F9jqd2rv0r(message.bza.url, FEQ9jcSKZXWcZBVTdnZ(19430), "");
						// The path must contain at least three '/'-separated segments. With fewer,
						// parts[2] throws IndexOutOfRangeException, the outer catch logs it, and
						// nothing is cached for that URL.
						string[] parts = (string[])q1MSGJS9jmZg1Fy70hA(path, new char[]
						{
							'/'
						});
						message.uin = parts[0];
						message.msgid = parts[1];
						message.@extension = parts[2];
						// The cache file name is built from msgid and extension joined by a
						// looked-up separator.
						string cacheFile = (string)Y8pnKxSJiCOQXS2br0t(AMfdIRShOV0xBXnfMwv(), aZx1wMS0Enyww7ic8Md(message.msgid, FEQ9jcSKZXWcZBVTdnZ(19508), message.@extension));
						bool inFolder = IsUnderFolder((string)AMfdIRShOV0xBXnfMwv(), cacheFile);
						WebResource resource = inFolder ? (WebResource)xPjwjRSOfoQI5pqLKWt(A8avVMSSq6ZS22rlkyr(this), cacheFile) : null;
						if (resource == null)
						{
							resource = (WebResource)hjeX8bSE2c0UgmwdRFA(A8avVMSSq6ZS22rlkyr(this), jcYKGuSsRGonGvcSuhh(), FEQ9jcSKZXWcZBVTdnZ(19418));
							// message.bzb is handed off only when the file was inside the folder
							// but produced no resource. A path outside the folder just gets the
							// fallback.
							if (inFolder)
							{
								E9DL5ESHPMHkclXsYvS(new System.Action(message.bzb), null, null);
							}
						}
						((BrowserCore)A8avVMSSq6ZS22rlkyr(this)).WebResources.Add((string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), resource);
					}
				}
				else if (HGwNogS2lY8Dnrpxqc1(TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), FEQ9jcSKZXWcZBVTdnZ(19514)))
				{
					frmMain.bh request = new frmMain.bh();
					request.bzj = this;
					request.url = (string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e));
					if (CcKc79SgWH8QEGeFbtP(request.url, FEQ9jcSKZXWcZBVTdnZ(19502)) > -1)
					{
						request.url = (string)bXpGCZSdAZbXWa0XmGX(request.url, 0, CcKc79SgWH8QEGeFbtP(request.url, FEQ9jcSKZXWcZBVTdnZ(19502)));
					}
					bool missing = !((BrowserCore)A8avVMSSq6ZS22rlkyr(this)).WebResources.ContainsKey((string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)));
					if (missing)
					{
						frmMain.bf avatar = new frmMain.bf();
						avatar.bzf = request;
						string path = (string)YiVqlOSb8F9jqd2rv0r(avatar.bzf.url, FEQ9jcSKZXWcZBVTdnZ(19514), "");
						string[] parts = (string[])q1MSGJS9jmZg1Fy70hA(path, new char[]
						{
							'/'
						});
						avatar.uin = parts[0];
						avatar.username = parts[1];
						// Unlike the message branch, this branch reads no file. It always caches
						// the resource from hjeX8bSE2c0UgmwdRFA and always hands avatar.bzg to
						// E9DL5ESHPMHkclXsYvS.
						WebResource resource = (WebResource)hjeX8bSE2c0UgmwdRFA(A8avVMSSq6ZS22rlkyr(this), FOEdnpSuZMFhbVYcrVb(), FEQ9jcSKZXWcZBVTdnZ(19418));
						E9DL5ESHPMHkclXsYvS(new System.Action(avatar.bzg), null, null);
						((BrowserCore)A8avVMSSq6ZS22rlkyr(this)).WebResources.Add((string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), resource);
					}
				}
				else if (HGwNogS2lY8Dnrpxqc1(TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), FEQ9jcSKZXWcZBVTdnZ(19602)))
				{
					frmMain.bk request = new frmMain.bk();
					request.bzo = this;
					request.url = (string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e));
					if (CcKc79SgWH8QEGeFbtP(request.url, FEQ9jcSKZXWcZBVTdnZ(19502)) > -1)
					{
						request.url = (string)bXpGCZSdAZbXWa0XmGX(request.url, 0, CcKc79SgWH8QEGeFbtP(request.url, FEQ9jcSKZXWcZBVTdnZ(19502)));
					}
					bool missing = !((BrowserCore)A8avVMSSq6ZS22rlkyr(this)).WebResources.ContainsKey((string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)));
					if (missing)
					{
						frmMain.bi image = new frmMain.bi();
						image.bzk = request;
						string path = (string)YiVqlOSb8F9jqd2rv0r(image.bzk.url, FEQ9jcSKZXWcZBVTdnZ(19602), "");
						string[] parts = (string[])q1MSGJS9jmZg1Fy70hA(path, new char[]
						{
							'/'
						});
						image.uin = parts[0];
						image.username = parts[1];
						WebResource resource = (WebResource)hjeX8bSE2c0UgmwdRFA(A8avVMSSq6ZS22rlkyr(this), FOEdnpSuZMFhbVYcrVb(), FEQ9jcSKZXWcZBVTdnZ(19418));
						E9DL5ESHPMHkclXsYvS(new System.Action(image.bzl), null, null);
						((BrowserCore)A8avVMSSq6ZS22rlkyr(this)).WebResources.Add((string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), resource);
					}
				}
				else if (HGwNogS2lY8Dnrpxqc1(TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), FEQ9jcSKZXWcZBVTdnZ(13582)))
				{
					bool missing = !((BrowserCore)A8avVMSSq6ZS22rlkyr(this)).WebResources.ContainsKey((string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)));
					if (missing)
					{
						string file = (string)Y8pnKxSJiCOQXS2br0t(tZQtm6S4mavToPoBhI2(), YiVqlOSb8F9jqd2rv0r(TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), FEQ9jcSKZXWcZBVTdnZ(13582), ""));
						// A file is cached only if it passes both the folder check and
						// NvXf0wSf337BsZci6Zv. Otherwise nothing is added, so the next request for
						// this URL tries again.
						if (IsUnderFolder((string)tZQtm6S4mavToPoBhI2(), file) && NvXf0wSf337BsZci6Zv(file))
						{
							WebResource resource = (WebResource)xPjwjRSOfoQI5pqLKWt(A8avVMSSq6ZS22rlkyr(this), Y8pnKxSJiCOQXS2br0t(tZQtm6S4mavToPoBhI2(), file));
							if (resource != null)
							{
								((BrowserCore)A8avVMSSq6ZS22rlkyr(this)).WebResources.Add((string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), resource);
							}
						}
					}
				}
				else if (HGwNogS2lY8Dnrpxqc1(TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), FEQ9jcSKZXWcZBVTdnZ(13648)))
				{
					bool missing = !((BrowserCore)A8avVMSSq6ZS22rlkyr(this)).WebResources.ContainsKey((string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)));
					if (missing)
					{
						string file = (string)Y8pnKxSJiCOQXS2br0t(PUue5VSpfQqXRGYnw4B(), YiVqlOSb8F9jqd2rv0r(TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), FEQ9jcSKZXWcZBVTdnZ(13648), ""));
						if (IsUnderFolder((string)PUue5VSpfQqXRGYnw4B(), file) && NvXf0wSf337BsZci6Zv(file))
						{
							WebResource resource = (WebResource)xPjwjRSOfoQI5pqLKWt(A8avVMSSq6ZS22rlkyr(this), Y8pnKxSJiCOQXS2br0t(PUue5VSpfQqXRGYnw4B(), file));
							if (resource != null)
							{
								((BrowserCore)A8avVMSSq6ZS22rlkyr(this)).WebResources.Add((string)TnA1spSi6lTHmGMOwCJ(uToQnuSoqjZeknqPmMl(e)), resource);
							}
						}
					}
				}
			}
			catch (Exception ex2)
			{
				CCSOvmStPsOHfriEPKg(jM2DOFSAP26UVi8M2AB(FEQ9jcSKZXWcZBVTdnZ(19706), ex2.ToString()));
			}
			// This call sits outside the try block, so it runs for every request, including ones
			// whose handling threw.
			XYYUbeSlmIclHPhHWCf(HapXejSGjov7Ayx9FRf(e), true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
		{
			try
			{
				// Only when korUxfq8YLnYBDs4IUF returns true for the frame does anything get sent.
				// Other load ends are ignored.
				bool isMain = korUxfq8YLnYBDs4IUF(OkK0YbSzgILY1jnGs3V(e));
				if (isMain)
				{
					JObject data = new JObject();
					GMq5QdqTJuX4JrMIPX6(data, FEQ9jcSKZXWcZBVTdnZ(19798), wdJynwqrtAdGq2D7wbD(G2gQK4q7IN2XkkXFFjF(rV4ZtHSVMKnc1WCevZ1())));
					// Formatting.None serializes the JObject on one line without indentation
					// before it is placed between the two looked-up strings.
					tsG3v1qLa4yPvDLk8QB(this, aZx1wMS0Enyww7ic8Md(FEQ9jcSKZXWcZBVTdnZ(19828), D3DBhBqkLAraRr4n1nT(data, Formatting.None), FEQ9jcSKZXWcZBVTdnZ(19880)));
				}
			}
			catch (Exception ex)
			{
				CCSOvmStPsOHfriEPKg(jM2DOFSAP26UVi8M2AB(FEQ9jcSKZXWcZBVTdnZ(19886), ex.ToString()));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShowLogin()
		{
			bool hasAuth;
			// The OAuth dialog is used only when both Auth_Did and Auth_Code pass the check and
			// Auth_Aid is non-zero. For example, a Did and Code with Aid = 0 still lead to
			// frmLogin.
			if (CvFSULSD1ZarbcmwWW6(WCClient.Code.Config.Auth_Did) || CvFSULSD1ZarbcmwWW6(WCClient.Code.Config.Auth_Code))
			{
				hasAuth = false;
			}
			else
			{
				hasAuth = WCClient.Code.Config.Auth_Aid != 0L;
			}
			if (hasAuth)
			{
				frmOAuth frmOAuth2 = new frmOAuth();
				// Only DialogResult.OK counts as a successful login. Closing or cancelling either
				// dialog returns false.
				return vJcPEdqR5p2hPp4WpS4(frmOAuth2, this) == DialogResult.OK;
			}
			frmLogin frmLogin2 = new frmLogin();
			return XvJ52yqa0kPvwfTSpwp(frmLogin2, this) == DialogResult.OK;
		}

		/// <summary>
		/// An empty or null folder means the current directory. GetFullPath resolves ".." segments,
		/// so "cache\..\x" is compared by where it really lands. GetFullPath can throw on invalid
		/// path characters, and the calling handler's catch logs that.
		/// </summary>
		private static bool IsUnderFolder(string folder, string path)
		{
			// Trailing separators are trimmed and exactly one is added back. This stops
			// "C:\data2\x" from matching folder "C:\data". It also means the folder path itself,
			// without a trailing separator, does not count as inside.
			string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
				.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
			string full = System.IO.Path.GetFullPath(path);
			// The comparison ignores case, so "C:\Data\x" counts as inside "c:\data".
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}
	}
}
