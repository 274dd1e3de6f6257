/*
 * A WinFormium window hosts a Chromium page and, once the main frame finishes loading, pushes
 * account, operator, host and cached dictionary data into it as one JSON object run through
 * ExecuteJavascript. Several request helpers build URLs from configured hosts, the account id, a
 * tick-based value and, for two of them, a cached access token. These helpers send an optional
 * JSON payload, URL-encoded under a single looked-up key, through RequestCommon. Get and Post are
 * standalone WebRequest helpers. WndProc opens the browser's DevTools on one specific window
 * message.
 */
using Chromium.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using BrowserCore = Chromium.WebBrowser.BrowserCore;

namespace WCClient.Forms
{
  public partial class frmMarketing : WinFormium
  {
    /// <summary>
    /// Every JSON key, URL fragment, script piece and form title in this class is fetched by
    /// numeric id through I39m704EPVs, and the result is cast to string.
    /// </summary>
    private static string GetString(int id)
    {
      return (string) s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
    }

    private void Browser_LoadEnd(object sender, CfxOnLoadEndEventArgs e)
    {
      try
      {
        // Subframe loads return here, so the data is injected at most once per main-frame load.
        if (!e.Frame.IsMain)
          return;
        // JObject.Add throws on a duplicate key, and the catch below would log that.
        JObject jobject = new JObject();
        jobject.Add(GetString(4842), (string) O3lO2q3sobUbvZp5Bo.KEP6yvpDIElbXrHwGB.AppTitle);
        jobject.Add(GetString(4132), Config.AccountID);
        jobject.Add(GetString(4182), Config.OperatorID);
        jobject.Add(GetString(4154), Config.OperatorName);
        jobject.Add(GetString(8866), Config.GroupID);
        jobject.Add(GetString(8884), Config.ServerURL);
        jobject.Add(GetString(29380), Config.WebURL);
        jobject.Add(GetString(29396), Config.StaticHost);
        jobject.Add(GetString(29420), Config.ServerDomain);
        jobject.Add(GetString(8906), Config.UploadURL);
        jobject.Add(GetString(29448), Config.StyleURL);
        jobject.Add(GetString(8928), Config.FaceURL);
        jobject.Add(GetString(8946), Config.AvatarURL);
        jobject.Add(GetString(8968), Config.Avatar);
        // UserSetting and the cached list go in as nested JSON tokens, not as strings.
        jobject.Add(GetString(20766), JToken.FromObject(Config.UserSetting));
        jobject.Add(GetString(11034), PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
        jobject.Add(GetString(9888), Config.MPHost);
        jobject.Add(GetString(11212), Config.WeChatHost);
        jobject.Add(GetString(29468), Config.WeiboHost);
        // The cache key is the looked-up prefix with "4" appended.
        List<DictionaryItem> cacheList = SettingCacheManager.GetCacheList<DictionaryItem>(GetString(8992) + 4.ToString(), "");
        jobject.Add(GetString(12124), JToken.FromObject(cacheList));
        // The compact JSON sits between two looked-up strings, forming a single script for the
        // page.
        ExecuteJavascript(GetString(29490) + JsonConvert.SerializeObject(jobject, Formatting.None) + GetString(702));
      }
      catch (Exception ex)
      {
        // Failures are only logged, so the page loads without the data and no error reaches the
        // caller.
        LogHelper.Log(GetString(29540) + ex.ToString());
      }
    }

    private void frmMarketing_Load(object sender, EventArgs e)
    {
      // The DevTools hook is registered only when AppGlobal enables it.
      if (AppGlobal.DevToolsEnabled())
        noFZeCzlT2EdQohCGb.vvVZfjnrxnBC96wNgQ.XZ4noRx2dv(this);
    }

    protected override void WndProc(ref Message m)
    {
      base.WndProc(ref m);
      // The base handler runs first. DevTools opens only when both the message id and WParam match
      // the two values on vvVZfjnrxnBC96wNgQ.
      if (m.Msg != noFZeCzlT2EdQohCGb.vvVZfjnrxnBC96wNgQ.jFknmuEfyt || (int) m.WParam != noFZeCzlT2EdQohCGb.vvVZfjnrxnBC96wNgQ.svpnkxkMHr)
        return;
      ((BrowserCore) Chromium).ShowDevTools(new IntPtr?());
    }

    public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
    {
      Dictionary<string, string> dictionary = new Dictionary<string, string>();
      // A null obj stores a null value under the key. Otherwise the compact JSON is URL-encoded.
      dictionary.Add(GetString(10712), obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
      // DateTime.Now.Ticks makes each URL differ between calls.
      string url = string.Concat(new string[] { GetString(10814), Config.MPHost, GetString(29614), Config.AccountID.ToString(), GetString(10802), DateTime.Now.Ticks.ToString() });
      return RequestCommon.HttpGetData(url, act, dictionary, file);
    }

    public string WeChatHttpRequest(string act, JObject obj, string file = "")
    {
      Dictionary<string, string> postDataDic = new Dictionary<string, string>();
      postDataDic.Add(GetString(10712), obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
      string url = string.Concat(new string[] { Config.ServerURL, GetString(10726), Config.AccountID.ToString(), GetString(10802), DateTime.Now.Ticks.ToString() });
      string httpDataSync = RequestCommon.HttpGetData(url, act, postDataDic, file);
      return httpDataSync;
    }

    public string WeChatKfHttpRequest(string method, string act, JObject obj, string file = "")
    {
      // When no token is available, this returns "" and sends no request.
      TokenItem wAccessToken = SettingCacheManager.GetWAccessToken(true);
      if (wAccessToken == null)
        return "";
      Dictionary<string, string> postDataDic = new Dictionary<string, string>();
      postDataDic.Add(GetString(10712), obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
      string url = string.Concat(new string[] { GetString(10814), Config.WeChatHost, GetString(11338), method, GetString(11366), Config.AccountID.ToString(), GetString(10802), DateTime.Now.Ticks.ToString(), GetString(10988), wAccessToken.token });
      // This one calls RequestCommon.HttpGet, while the other three call HttpGetData.
      return RequestCommon.HttpGet(url, act, postDataDic, file);
    }

    public string WeChatProgramClientHttpRequest(string act, JObject obj, string file = "")
    {
      // GetMPAccessToken(true) is tried only when the call with false returns null.
      TokenItem mpAccessToken = SettingCacheManager.GetMPAccessToken(false);
      if (mpAccessToken == null)
        mpAccessToken = SettingCacheManager.GetMPAccessToken(true);
      Dictionary<string, string> postDataDic = new Dictionary<string, string>();
      postDataDic.Add(GetString(10712), obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
      string url = string.Concat(new string[] { GetString(10814), Config.MPHost, GetString(29684), Config.AccountID.ToString(), GetString(10802), DateTime.Now.Ticks.ToString(), GetString(10988), mpAccessToken.token });
      string httpDataSync = RequestCommon.HttpGetData(url, act, postDataDic, file);
      return httpDataSync;
    }

    public string Get(string url)
    {
      string s = "";
      // GetResponse throws WebException for error statuses. The body is read whole with
      // StreamReader's default encoding detection.
      HttpWebRequest httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
      HttpWebResponse httpWebResponse = (HttpWebResponse) httpWebRequest.GetResponse();
      Stream responseStream = httpWebResponse.GetResponseStream();
      try
      {
        using (StreamReader streamReader = new StreamReader(responseStream))
        {
          s = streamReader.ReadToEnd();
        }
      }
      finally
      {
        responseStream.Close();
      }
      return s;
    }

    public string Post(string posturl, string strParam)
    {
      // The same named encoding is used to encode the request body and to decode the response.
      Encoding encoding = Encoding.GetEncoding(GetString(29756));
      Stream stream = null;
      WebRequest webRequest = WebRequest.Create(posturl);
      webRequest.Method = GetString(29770);
      byte[] buffer = encoding.GetBytes(strParam);
      webRequest.ContentType = GetString(29782);
      // ContentLength counts encoded bytes, so a body with multibyte characters is longer than its
      // character count.
      webRequest.ContentLength = buffer.Length;
      try
      {
        stream = webRequest.GetRequestStream();
        stream.Write(buffer, 0, buffer.Length);
        // The request stream must be closed before GetResponse is called. The finally block closes
        // it again if it was opened.
        stream.Close();
        using (HttpWebResponse httpWebResponse = (HttpWebResponse) webRequest.GetResponse())
        using (StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), encoding))
        {
          string str = streamReader.ReadToEnd();
          return str;
        }
      }
      catch (Exception)
      {
        // The exception is rethrown unchanged and keeps its stack trace.
        throw;
      }
      finally
      {
        if (stream != null)
          stream.Close();
      }
    }

    protected override void Dispose(bool disposing)
    {
      // The designer's components are disposed only on an explicit dispose, not during
      // finalization.
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// The form's Name and Text share one looked-up string. Load is wired to frmMarketing_Load, and
    /// the minimum size is larger than the initial client size.
    /// </summary>
    private void InitializeComponent()
    {
      SuspendLayout();
      AutoScaleDimensions = new SizeF(6f, 12f);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(1008, 561);
      MinimumSize = new Size(1024, 600);
      Name = GetString(29818);
      StartPosition = FormStartPosition.CenterScreen;
      Text = GetString(29818);
      Load += new EventHandler(frmMarketing_Load);
      ResumeLayout(false);
    }
  }
}
