/*
 * Sends a visitor's remark name, with an optional group id and tags, to a remote service chosen by
 * an access-way code. SynchVisitorRemarkName wraps the work in an Action and hands it to
 * CommonPlatform.ConListExcuting with no cancellation source, rather than calling it directly.
 * DoSynchVisitorRemarkName picks a token source, host and payload keys by that code, builds a
 * JObject, URL-encodes it as one parameter of RequestCommon.HttpGet, and judges success by a field
 * in the JSON reply. Every failure is logged and turned into false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using WCClient.Code.Models;
using WCClient.Code.Common;

namespace WCClient.Code
{
  public partial class SynchCommonData
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SynchVisitorRemarkName(int accessway, string appid, string openid, string name, string groupid = null, string tags = null)
    {
      try
      {
        Action action = (Action) (() =>
        {
          // The bool result is discarded here, so a failed sync shows up only in the log written
          // by the worker method.
          SynchCommonData.DoSynchVisitorRemarkName(accessway, appid, openid, name, groupid, tags);
        });
        CommonPlatform.ConListExcuting(action, (CancellationTokenSource) null);
      }
      catch (Exception ex)
      {
        // This catch only covers building and handing off the action; exceptions raised while the
        // action runs are caught inside DoSynchVisitorRemarkName.
        LogHelper.Error("同步访客备注异常" + ex.ToString());
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool DoSynchVisitorRemarkName(int type, string appid = null, string openid = null, string name = null, string groupid = null, string tags = null)
    {
      bool result;
      try
      {
        // appid and openid are required despite their null defaults, while name, groupid and tags
        // may be absent.
        if (string.IsNullOrEmpty(appid) || string.IsNullOrEmpty(openid))
          return false;
        TokenItem token = null;
        JObject data = null;
        string response = string.Empty;
        string url = string.Empty;
        string method = string.Empty;
        if (type == 3)
        {
          token = SettingCacheManager.GetMPAccessToken(true);
          if (token == null)
            return false;
          data = new JObject();
          data.Add("unreadable_9410", (JToken) appid);
          data.Add("unreadable_67134", (JToken) openid);
          // A null optional value is left out of the payload entirely, but an empty string is
          // still sent.
          if (name != null)
            data.Add("unreadable_56896", (JToken) name);
          if (groupid != null)
            data.Add("unreadable_67988", (JToken) groupid);
          if (tags != null)
            data.Add("unreadable_68012", (JToken) tags);
          data.Add("unreadable_27540", (JToken) token.token);
          method = "unreadable_68030";
          // The URL joins eight pieces: fixed segments, the host, the account id, the current tick
          // count and the token, so the token travels in both the URL and the payload, and the
          // ticks make each request URL differ.
          url = string.Concat(new string[8]
          {
            "unreadable_10814",
            Config.MPHost,
            "unreadable_10832",
            Config.AccountID.ToString(),
            "unreadable_10802",
            DateTime.Now.Ticks.ToString(),
            "unreadable_10988",
            token.token
          });
        }
        else if (type == 4)
        {
          token = SettingCacheManager.GetMPAccessToken(true);
          if (token == null)
            return false;
          data = new JObject();
          data.Add("unreadable_9410", (JToken) appid);
          // Type 4 sends appid and openid joined under its own key instead of openid alone; appid
          // "a1" and openid "o9" give "a1o9".
          data.Add("unreadable_32050", (JToken) (appid + openid));
          if (name != null)
            data.Add("unreadable_56896", (JToken) name);
          if (groupid != null)
            data.Add("unreadable_67988", (JToken) groupid);
          if (tags != null)
            data.Add("unreadable_68012", (JToken) tags);
          data.Add("unreadable_27540", (JToken) token.token);
          method = "unreadable_68054";
          url = string.Concat(new string[8]
          {
            "unreadable_10814",
            Config.MPHost,
            "unreadable_10910",
            Config.AccountID.ToString(),
            "unreadable_10802",
            DateTime.Now.Ticks.ToString(),
            "unreadable_10988",
            token.token
          });
        }
        else if (type == 6)
        {
          // Type 6 uses a different token source and host, and its own keys for appid, openid and
          // name.
          token = SettingCacheManager.GetWAccessToken(true);
          if (token == null)
            return false;
          data = new JObject();
          data.Add("unreadable_22268", (JToken) appid);
          data.Add("unreadable_68090", (JToken) openid);
          if (name != null)
            data.Add("unreadable_68100", (JToken) name);
          if (groupid != null)
            data.Add("unreadable_67988", (JToken) groupid);
          if (tags != null)
            data.Add("unreadable_68012", (JToken) tags);
          data.Add("unreadable_27540", (JToken) token.token);
          method = "unreadable_68124";
          url = string.Concat(new string[8]
          {
            "unreadable_10814",
            Config.WeChatHost,
            "unreadable_68144",
            Config.AccountID.ToString(),
            "unreadable_10802",
            DateTime.Now.Ticks.ToString(),
            "unreadable_10988",
            token.token
          });
        }
        else if (type == 7)
        {
          // Type 7 uses the same payload keys and method as type 3, but a different token source
          // and host.
          token = SettingCacheManager.GetWeiboAccessToken(true);
          if (token == null)
            return false;
          data = new JObject();
          data.Add("unreadable_9410", (JToken) appid);
          data.Add("unreadable_67134", (JToken) openid);
          if (name != null)
            data.Add("unreadable_56896", (JToken) name);
          if (groupid != null)
            data.Add("unreadable_67988", (JToken) groupid);
          if (tags != null)
            data.Add("unreadable_68012", (JToken) tags);
          data.Add("unreadable_27540", (JToken) token.token);
          method = "unreadable_68030";
          url = string.Concat(new string[8]
          {
            "unreadable_10814",
            Config.WeiboHost,
            "unreadable_36604",
            Config.AccountID.ToString(),
            "unreadable_10802",
            DateTime.Now.Ticks.ToString(),
            "unreadable_10988",
            token.token
          });
        }
        // Reached with empty method and null data when the type code matched no branch.
        if (string.IsNullOrEmpty(method) || data == null)
          return false;
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // The payload is serialized without indentation, then URL-encoded so it fits in a single
        // parameter value.
        parameters.Add("unreadable_10712", data == null ? null : HttpUtility.UrlEncode(data.ToString(Formatting.None)));
        response = RequestCommon.HttpGet(url, method, parameters, "");
        // A reply equal to this fixed string counts as failure before any parsing is tried.
        if (string.Compare("unreadable_27596", response) == 0)
        {
          LogHelper.Error("unreadable_68220" + response);
          return false;
        }
        // Valid JSON that is not an object yields null through the as cast, while text that is not
        // JSON throws and lands in the catch below.
        JObject json = JsonConvert.DeserializeObject(response) as JObject;
        if (json == null || string.IsNullOrEmpty(json.Value<string>("unreadable_27622")))
        {
          LogHelper.Error("unreadable_68220" + response);
          return false;
        }
        result = true;
      }
      catch (Exception ex)
      {
        // Request or parse exceptions end here and are reported as false.
        LogHelper.Error("同步访客备注异常" + ex.ToString());
        result = false;
      }
      return result;
    }
  }
}
