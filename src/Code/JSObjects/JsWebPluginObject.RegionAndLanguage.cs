/*
 * Three methods run the same flow, each for its own fixed set of setting names. Each asks
 * SETM.GetSettings for the named settings (with argument 3L) and gets back a JSON string. If that
 * string is non-empty and its "error" flag is false, the method deserializes the "params" array
 * into the shared field IYYmNNWmPc3, overwriting the previous value, and builds a payload with
 * SETM.ParamsToJObject. The success flag and payload are then passed to SetBrowserReq on SETM's
 * thread through Invoke. Any exception is shown in a message box whose prefix is a REG string
 * specific to that method.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
public partial class JsWebPluginObject : JSObject
{
/// <summary>
/// Fetches nine connection, account and printing settings and sends them to the browser through
/// SetBrowserReq.
/// </summary>
void GetWebPluginParams()
{
try
{
List<SettingParam> paramlist = new List<SettingParam>();
// Every requested entry carries EnumLng.none as its language tag, and this same list is later
// paired with the returned values.
paramlist.Add(new SettingParam() { varName = "WebServerIP", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "company", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "branch", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "mobile", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "smsid", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "CptbzjLoginID", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "CptbzjLoginPWD", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "PrintLable", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "PrintCount", paramLng = EnumLng.none.ToString() });

// An empty reply skips all parsing, so the browser receives success false with null data.
string sett = SETM.GetSettings(paramlist, 3L);
bool success = false;
object data = null;
if (string.Compare("", sett) != 0)
{
JObject json = JsonTool.ToJson(sett) as JObject;
if (!(bool)json["error"])
{
// The shared field is overwritten on every successful parse, so after the call it holds whichever
// method's settings were read last.
IYYmNNWmPc3 = JsonConvert.DeserializeObject<List<SettingParam>>(json["params"].ToString());
if (IYYmNNWmPc3 != null)
{
// Pairs the requested names with the returned parameters to build the object handed to the
// browser.
data = SETM.ParamsToJObject(paramlist, IYYmNNWmPc3);
success = true;
}
}
}
// Control.Invoke needs a created, undisposed window handle, so the reply is dropped silently once
// SETM is gone rather than throwing.
if (!SETM.IsHandleCreated || SETM.IsDisposed) return;
// Invoke blocks until SetBrowserReq finishes on SETM's UI thread, and the lambda captures the
// final success and data values.
SETM.Invoke(new Action(() => { this.SetBrowserReq(success, data); }));
}
catch (System.Exception ex)
{
// Parse, cast and invoke failures all end here, and in that case the browser receives no reply at
// all.
MessageBox_Show(REG.Reg_184 + ex.ToString());
}
}

/// <summary>
/// Same flow as GetWebPluginParams for nine region settings, with errors prefixed by REG.Reg_185.
/// </summary>
private void GetWebPluginRegion()
{
try
{
List<SettingParam> paramlist = new List<SettingParam>();
paramlist.Add(new SettingParam() { varName = "GridViewRegion", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "leftRegion", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "topRegion", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "regionParam4", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "regionParam5", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "regionParam6", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "regionParam7", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "regionParam8", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "regionParam9", paramLng = EnumLng.none.ToString() });

string sett = SETM.GetSettings(paramlist, 3L);
bool success = false;
object data = null;
if (string.Compare("", sett) != 0)
{
JObject json = JsonTool.ToJson(sett) as JObject;
if (!(bool)json["error"])
{
IYYmNNWmPc3 = JsonConvert.DeserializeObject<List<SettingParam>>(json["params"].ToString());
if (IYYmNNWmPc3 != null)
{
data = SETM.ParamsToJObject(paramlist, IYYmNNWmPc3);
success = true;
}
}
}
// Same handle check as in GetWebPluginParams, so the region reply is skipped if SETM is not
// usable.
if (!SETM.IsHandleCreated || SETM.IsDisposed) return;
SETM.Invoke(new Action(() => { this.SetBrowserReq(success, data); }));
}
catch (System.Exception ex)
{
MessageBox_Show(REG.Reg_185 + ex.ToString());
}
}

/// <summary>
/// Same flow for twelve language settings, with errors prefixed by REG.Reg_187.
/// </summary>
private void GetWebPluginLanguage()
{
try
{
List<SettingParam> paramlist = new List<SettingParam>();
paramlist.Add(new SettingParam() { varName = "aisleLng", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "toolBar1Lng", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "lngParam3", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "lngParam4", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "lngParam5", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "lngParam6", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "lngParam7", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "lngParam8", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "lngParam9", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "lngParam10", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "lngParam11", paramLng = EnumLng.none.ToString() });
paramlist.Add(new SettingParam() { varName = "lngParam12", paramLng = EnumLng.none.ToString() });

string sett = SETM.GetSettings(paramlist, 3L);
bool success = false;
object data = null;
if (string.Compare("", sett) != 0)
{
JObject json = JsonTool.ToJson(sett) as JObject;
if (!(bool)json["error"])
{
IYYmNNWmPc3 = JsonConvert.DeserializeObject<List<SettingParam>>(json["params"].ToString());
if (IYYmNNWmPc3 != null)
{
data = SETM.ParamsToJObject(paramlist, IYYmNNWmPc3);
success = true;
}
}
}
// The language reply is likewise dropped when SETM has no handle or has been disposed.
if (!SETM.IsHandleCreated || SETM.IsDisposed) return;
SETM.Invoke(new Action(() => { this.SetBrowserReq(success, data); }));
}
catch (System.Exception ex)
{
MessageBox_Show(REG.Reg_187 + ex.ToString());
}
}
}
}
