/*
 * Handles calls made from page JavaScript through Chromium V8 handlers. Each handler reads its
 * first argument as JSON text into a JObject. It then does one of two things: it hands the work to
 * ucplayer or a Do* method on a thread-pool thread through Action.BeginInvoke, or it updates the
 * shared fields TfYmJTljgir, FfRmJXZwd9w and z3emJNYXy9u and sends the serialized
 * Program.GetStatusInfo() back to the page. Every handler catches its exceptions and logs them
 * with BrowserBase.LogException, so no error reaches the V8 callback.
 */
using System;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public partial class JsInterFormObject : JSObject
    {
	    private void StartExam(object a, CfrV8HandlerExecuteEventArgs b)
	    {
		    try
		    {
			    if (b.Arguments != null && b.Arguments.Length != 0)
			    {
				    JObject data = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				    if (data == null)
				    {
					    return;
				    }
				    if (data["supchapterids"] != null)
				    {
					    // Each entry is skipped if chapterid is missing, subcode is empty,
					    // chapterid text is non-empty, or TestPageURL returns true. The first
					    // entry that passes every check runs a browser script and returns, so the
					    // ids below are never added and SetExamExtraInfo is not called. An entry
					    // without subcode throws a NullReferenceException, which the outer catch
					    // logs.
					    foreach (JObject i in data["supchapterids"])
					    {
						    if (i["chapterid"] == null)
						    {
							    continue;
						    }
						    if (string.IsNullOrEmpty(i["subcode"].ToString()))
						    {
							    continue;
						    }
                            if (string.Compare(i["chapterid"].ToString(), "") != 0)
                            {
							    continue;
						    }
						    if (RequestCommon.TestPageURL(i["subcode"].ToString(), null))
						    {
							    continue;
						    }
						    this.ucplayer.Browser.ExecuteJavascript("" + Config.ServerURL + "");
						    return;
					    }
				    }
                    // JObject.Add throws ArgumentException if the payload already has either key.
                    // The catch logs it and nothing is forwarded.
                    data.Add("exam_provinceid", Config.OperatorID.ToString());
                    data.Add("subprovinceid", Config.OperatorID.ToString());
				    // BeginInvoke lets the V8 callback return without waiting. The delegate
				    // captures the same data object that was just extended.
				    new Action(delegate
				    {
					    this.ucplayer.SetExamExtraInfo(data);
				    }).BeginInvoke(null, null);
			    }
		    }
		    catch (Exception ex)
		    {
			    BrowserBase.LogException("JsInterFormObject.StartExam" + ex.ToString());
		    }
	    }
	    private void MoveCourse(object a, CfrV8HandlerExecuteEventArgs b)
	    {
		    try
		    {
			    // The three group fields are reset before the payload is parsed, so they end up
			    // reset even when parsing fails or no argument is given.
			    TfYmJTljgir = 0;
			    FfRmJXZwd9w = 0L;
			    z3emJNYXy9u = string.Empty;
			    if (b.Arguments != null && b.Arguments.Length != 0)
			    {
				    JObject jobject = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				    if (jobject == null)
				    {
					    return;
				    }
				    // Convert.ToInt32 of a missing token (null) gives 0. For example,
				    // {"groupid":3,"courseid":12,"sort":1} becomes DoMoveCourse(12, 3, 1), with
				    // courseid passed first.
				    int groupid = Convert.ToInt32(jobject["groupid"]);
				    int init = Convert.ToInt32(jobject["courseid"]);
				    int sort = Convert.ToInt32(jobject["sort"]);
				    new Action(delegate
				    {
					    this.DoMoveCourse(init, groupid, sort);
				    }).BeginInvoke(null, null);
			    }
		    }
		    catch (Exception ex)
		    {
			    BrowserBase.LogException("moveCourse" + ex.ToString());
		    }
	    }
	    private void SavePassword(object a, CfrV8HandlerExecuteEventArgs b)
	    {
		    try
		    {
			    // With no argument, SetPassword still runs, with an unencrypted empty string. This
			    // handler calls ucplayer synchronously on the callback thread, unlike the form
			    // handlers.
			    string a2 = string.Empty;
			    if (b.Arguments != null && b.Arguments.Length != 0)
			    {
				    a2 = Program.DoEncrypt(b.Arguments[0].ToString());
			    }
			    this.ucplayer.SetPassword(a2);
		    }
		    catch (Exception ex)
		    {
			    BrowserBase.LogException("loginSuccess" + ex.ToString());
		    }
	    }
	    private void OpenForm(object a, CfrV8HandlerExecuteEventArgs b)
	    {
		    try
		    {
			    if (b.Arguments != null && b.Arguments.Length != 0)
			    {
				    JObject jobject = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				    if (jobject == null)
				    {
					    return;
				    }
				    // No empty check is made here, so a null or empty id is still forwarded to
				    // DoOpenForm.
				    string formid = (string)jobject[""];
				    new Action(delegate
				    {
					    this.DoOpenForm(formid);
				    }).BeginInvoke(null, null);
			    }
		    }
		    catch (Exception ex)
		    {
			    BrowserBase.LogException("" + ex.ToString());
		    }
	    }
	    private void ActivateForm(object a, CfrV8HandlerExecuteEventArgs b)
	    {
		    try
		    {
			    // Unlike its siblings, this handler does not check the argument list. A call with
			    // no arguments throws, and the catch logs it.
			    JObject jobject = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
			    if (jobject == null)
			    {
				    return;
			    }
			    string formid = (string)jobject[""];
			    // An empty id aborts the handler before any work is queued.
			    if (string.IsNullOrEmpty(formid))
			    {
				    return;
			    }
			    new Action(delegate
			    {
				    this.DoActivateForm(formid);
			    }).BeginInvoke(null, null);
		    }
		    catch (Exception ex)
		    {
			    BrowserBase.LogException("" + ex.ToString());
		    }
	    }
	    private void CloseForm(object a, CfrV8HandlerExecuteEventArgs b)
	    {
		    try
		    {
			    if (b.Arguments != null && b.Arguments.Length != 0)
			    {
				    JObject jobject = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				    if (jobject == null)
				    {
					    return;
				    }
				    string formid = (string)jobject[""];
				    if (string.IsNullOrEmpty(formid))
				    {
					    return;
				    }
				    new Action(delegate
				    {
					    this.DoCloseForm(formid);
				    }).BeginInvoke(null, null);
			    }
		    }
		    catch (Exception ex)
		    {
			    BrowserBase.LogException("" + ex.ToString());
		    }
	    }
	    private void EnterGroup(object a, CfrV8HandlerExecuteEventArgs b)
	    {
		    try
		    {
			    if (b.Arguments != null && b.Arguments.Length != 0)
			    {
				    JObject jobject = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				    if (jobject == null)
				    {
					    return;
				    }
				    // EnterGroup and ContinueGroup set the same state value, 1. EndGroup sets 2,
				    // and BeginGroup and MoveCourse set 0. The fields are assigned before the
				    // script runs, so GetStatusInfo is called after the update.
				    TfYmJTljgir = 1;
				    z3emJNYXy9u = (string)jobject[""];
				    // A missing groupid converts to 0. A non-numeric one throws FormatException,
				    // which is logged after the two fields above have already changed.
				    FfRmJXZwd9w = Convert.ToInt64(jobject["groupid"]);
				    // The status text is built and run synchronously through
				    // ucplayer.ExecuteScript, not queued like the form actions.
				    this.ucplayer.ExecuteScript("" + JsonConvert.SerializeObject(Program.GetStatusInfo()) + "");
			    }
		    }
		    catch (Exception ex)
		    {
			    BrowserBase.LogException("" + ex.ToString());
		    }
	    }
	    private void ContinueGroup(object a, CfrV8HandlerExecuteEventArgs b)
	    {
		    try
		    {
			    if (b.Arguments != null && b.Arguments.Length != 0)
			    {
				    JObject jobject = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				    if (jobject == null)
				    {
					    return;
				    }
				    TfYmJTljgir = 1;
				    z3emJNYXy9u = (string)jobject[""];
				    FfRmJXZwd9w = Convert.ToInt64(jobject["groupid"]);
				    this.ucplayer.ExecuteScript("" + JsonConvert.SerializeObject(Program.GetStatusInfo()));
			    }
		    }
		    catch (Exception ex)
		    {
			    BrowserBase.LogException("" + ex.ToString());
		    }
	    }
	    private void EndGroup(object a, CfrV8HandlerExecuteEventArgs b)
	    {
		    try
		    {
			    if (b.Arguments != null && b.Arguments.Length != 0)
			    {
				    JObject jobject = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				    if (jobject == null)
				    {
					    return;
				    }
				    // Same steps as EnterGroup but with state value 2.
				    TfYmJTljgir = 2;
				    z3emJNYXy9u = (string)jobject[""];
				    FfRmJXZwd9w = Convert.ToInt64(jobject["groupid"]);
				    this.ucplayer.ExecuteScript("" + JsonConvert.SerializeObject(Program.GetStatusInfo()));
			    }
		    }
		    catch (Exception ex)
		    {
			    BrowserBase.LogException("" + ex.ToString());
		    }
	    }
	    private void BeginGroup(object a, CfrV8HandlerExecuteEventArgs b)
	    {
		    try
		    {
			    if (b.Arguments != null && b.Arguments.Length != 0)
			    {
				    JObject jobject = JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
				    if (jobject == null)
				    {
					    return;
				    }
				    TfYmJTljgir = 0;
				    // This label comes from the current time rather than the payload: the first 15
				    // characters of the formatted date. If that text were shorter, Substring would
				    // throw ArgumentOutOfRangeException, the catch would log it, and groupid would
				    // stay unchanged.
				    z3emJNYXy9u = "" + DateTime.Now.ToString("").Substring(0, 15);
				    FfRmJXZwd9w = Convert.ToInt64(jobject["groupid"]);
				    this.ucplayer.ExecuteScript("" + JsonConvert.SerializeObject(Program.GetStatusInfo()));
			    }
		    }
		    catch (Exception ex)
		    {
			    BrowserBase.LogException("" + ex.ToString());
		    }
	    }
    }
}
