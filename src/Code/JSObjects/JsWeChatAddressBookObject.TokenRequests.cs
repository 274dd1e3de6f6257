/*
 * Sends requests that carry an access token through the cTamjWFS83D form's WeChatKfHttpRequest and
 * pushes the parsed JSON results into its embedded Chromium browser as script calls. Each response
 * is parsed by RnAmj2OeXne and dropped unless CheckData.Check_Bool accepts its flag field, and the
 * data that passes goes to a named frame. The request methods block the calling thread on the HTTP
 * call, then use BeginInvoke to run the script or callback on the form's UI thread.
 */
using System;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using Chromium.Event;
using WCClient.Code;
using WCClient.Code.Models;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
  //客服通讯录JsObject
  public partial class JsWeChatAddressBookObject:JSObject
  {
      private static string url702jVloM9Pm0tAMGNd(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
    private void ShowResult(string result)
    {
      JObject json = RnAmj2OeXne(result);
      // Nothing reaches the browser when Check_Bool rejects the flag field.
      if (!CheckData.Check_Bool(json[url702jVloM9Pm0tAMGNd(8476)]))
        return;
      cTamjWFS83D.Chromium.ExecuteJavascript(url702jVloM9Pm0tAMGNd(119420) + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.bKG6DM7QKo() + url702jVloM9Pm0tAMGNd(8526));
      cTamjWFS83D.Chromium.Browser.GetFrame(url702jVloM9Pm0tAMGNd(19246)).ExecuteJavaScript(url702jVloM9Pm0tAMGNd(421268) + json?.ToString() + url702jVloM9Pm0tAMGNd(702));
    }

    private void RequestAndShow(JObject data)
    {
      TokenItem token = SettingCacheManager.GetWAccessToken(true);
      // With no token, no request is sent and nothing is shown.
      if (token == null)
        return;
      data.Add(url702jVloM9Pm0tAMGNd(27540), token.token);
      string ret = cTamjWFS83D.WeChatKfHttpRequest(url702jVloM9Pm0tAMGNd(148100), url702jVloM9Pm0tAMGNd(409308), data, "");
      // The form may close during the blocking request, and BeginInvoke needs a live handle, so
      // the result is dropped then.
      if (!cTamjWFS83D.IsHandleCreated || cTamjWFS83D.IsDisposed)
        return;
      cTamjWFS83D.BeginInvoke(new Action(() =>
      {
        JObject json = RnAmj2OeXne(ret);
        if (!CheckData.Check_Bool(json[url702jVloM9Pm0tAMGNd(8476)]))
          return;
        // The payload field is parsed again into its own JObject, and only that object is passed
        // to the frame.
        JObject resultData = JsonConvert.DeserializeObject<JObject>(json[url702jVloM9Pm0tAMGNd(27676)].ToString());
        cTamjWFS83D.Chromium.ExecuteJavascript(url702jVloM9Pm0tAMGNd(119420) + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.KshArHIhaI() + url702jVloM9Pm0tAMGNd(8526));
        cTamjWFS83D.Chromium.Browser.GetFrame(url702jVloM9Pm0tAMGNd(19246)).ExecuteJavaScript(url702jVloM9Pm0tAMGNd(421338) + resultData?.ToString() + url702jVloM9Pm0tAMGNd(702));
      }));
    }

    private void ShowResultData(string ret)
    {
      JObject json = RnAmj2OeXne(ret);
      if (!CheckData.Check_Bool(json[url702jVloM9Pm0tAMGNd(8476)]))
        return;
      cTamjWFS83D.Chromium.Browser.GetFrame(url702jVloM9Pm0tAMGNd(19246)).ExecuteJavaScript(url702jVloM9Pm0tAMGNd(421410) + json[url702jVloM9Pm0tAMGNd(27676)]?.ToString() + url702jVloM9Pm0tAMGNd(702));
    }

    private void RequestUrl(JObject data, Action<string> callback)
    {
      try
      {
        string url = (string)data[url702jVloM9Pm0tAMGNd(113378)];
        string result = "";
        TokenItem token = SettingCacheManager.GetWAccessToken(true);
        // JObject.Add throws if data already holds this property; that error and any request error
        // are only logged in the catch, so the callback does not run.
        data.Add(url702jVloM9Pm0tAMGNd(27540), token.token);
        result = cTamjWFS83D.WeChatKfHttpRequest(url702jVloM9Pm0tAMGNd(409468), url, data, "");
        if (!cTamjWFS83D.IsHandleCreated || cTamjWFS83D.IsDisposed)
          return;
        cTamjWFS83D.BeginInvoke(new Action(() => callback(result)));
      }
      catch (Exception e)
      {
        LogHelper.Log(url702jVloM9Pm0tAMGNd(148616) + e.ToString());
      }
    }
  }
}
