/*
 * Handlers called from the embedded Chromium page, each receiving arguments from JavaScript and
 * answering by running script in scrmForm's browser or by calling scrmForm methods. The picker
 * handlers parse the first argument as JSON, show a modal dialog, and on OK queue the dialog's
 * reply onto scrmForm's UI thread with BeginInvoke. File selection checks size limits, then
 * uploads on a thread-pool thread through delegate BeginInvoke. Cache and lock-setting results are
 * built off or on any thread and always posted back through scrmForm.BeginInvoke after checking
 * the form still has a live handle.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using WCClient.Forms;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using System.Windows.Forms;
using System.IO;
using System.Web;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsSCrmObject: JSObject
    {
        /// <summary>
        ///选择素材
        /// </summary>
        /// <param name="a">对象.</param>
        /// <param name="b">CfrV8HandlerExecuteEventArgs对象.</param>
        private void MaterialSelect(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            // Any exception from parsing, conversion or the dialog is logged with an "SCRM" prefix
            // and swallowed, so the JavaScript caller gets no error back.
            try
            {
                if (b.Arguments == null)
                    return;
                if (b.Arguments.Length > 0)
                {
                    // The first argument must be JSON object text; malformed or non-object text
                    // throws into the catch, and a null result stops here.
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                    bool isEmpty = data == null;
                    if (isEmpty)
                        return;
                    frmMPShareMaterial frmmp = new frmMPShareMaterial();
                    frmmp.MsgName = (string)data[Config.MSG_NAME];
                    // Convert.ToInt64 on a missing key receives null and yields 0, so an absent
                    // receiver or sender becomes 0; a non-numeric string throws FormatException
                    // into the catch.
                    frmmp.Receiver = Convert.ToInt64(data[Config.MSG_RECEIVER]);
                    frmmp.Sender = Convert.ToInt64(data[Config.MSG_SENDER]);
                    // Only an OK result continues; cancelling the dialog leaves the page without
                    // any reply.
                    if (frmmp.ShowDialog() != DialogResult.OK)
                        return;
                    // BeginInvoke on a form with no handle throws, so a closed or not-yet-shown
                    // form skips the reply.
                    if (!scrmForm.IsHandleCreated || scrmForm.IsDisposed)
                        return;
                    // The reply runs later on scrmForm's UI thread, after this handler has
                    // returned, using the dialog object that ShowDialog already closed.
                    scrmForm.BeginInvoke(new Action(() =>
                     {
                         frmmp.sendJSMessage(data[Config.MSG_NAME].ToString());
                     }));
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("SCRM" + e.ToString());
            }
        }

        /// <summary>
        ///选择模版消息
        /// </summary>
        /// <param name="a">对象.</param>
        /// <param name="b">CfrV8HandlerExecuteEventArgs对象.</param>
        private void TemplSelect(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments == null)
                    return;
                if (b.Arguments.Length > 0)
                {
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                    bool isEmpty = data == null;
                    if (isEmpty)
                        return;
                    frmMPTemplate frmmp = new frmMPTemplate();
                    // Unlike the material picker, only the message name is handed to the template
                    // dialog; no receiver or sender is set.
                    frmmp.MsgName = (string)data[Config.MSG_NAME];
                    if (frmmp.ShowDialog() != DialogResult.OK)
                        return;
                    if (!scrmForm.IsHandleCreated || scrmForm.IsDisposed)
                        return;
                    scrmForm.BeginInvoke(new Action((() =>
                    {
                        frmmp.sendJSMessage(data[Config.MSG_NAME].ToString());
                    })));

                }
            }
            catch (Exception e)
            {
                LogHelper.Log("SCRM" + e.ToString());
            }

        }
        /// <summary>
        /// 附件选择
        /// </summary>
        /// <param name="a">对象.</param>
        /// <param name="b">CfrV8HandlerExecuteEventArgs对象.</param>
        private void FilesSelec(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (b.Arguments == null)
                    return;
                if (b.Arguments.Length > 0)
                {
                    JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                    if (data == null)
                        return;
                    // A missing or empty message name ends the call before the file dialog opens.
                    if (string.IsNullOrEmpty((string)data[Config.MSG_NAME]))
                        return;

                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Filter = Config.FileFilter;
                    if (ofd.ShowDialog() != DialogResult.OK)
                        return;

                    // The media type is read only after a file is chosen; when absent it is null,
                    // which takes the App_Size_Max branch below and the UploadFile path.
                    string type = (string)data[Config.UploadType.MSG_FILE_MEDIATYPE];
                    string filename = ofd.FileName;
                    System.IO.FileInfo fi = new System.IO.FileInfo(filename);
                    // Size limits depend on type: KF_APP files are checked against KF_Size_Max,
                    // every other type, null included, against App_Size_Max; an oversize file only
                    // shows a page tip.
                    if (type == Config.UploadType.KF_APP)
                    {
                        if (fi.Length > Config.KF_Size_Max)//消息大小超限
                        {
                            scrmForm.Browser.ExecuteJavascript(Config.JS_SHOW_TIP + "文件大小不能超过25M" + Config.JS_TIP_END);
                            return;
                        }
                    }
                    else if (fi.Length > Config.App_Size_Max)//宣传物料超限
                    {
                        scrmForm.Browser.ExecuteJavascript(Config.JS_SHOW_TIP + "文件大小不能超过10M" + Config.JS_TIP_END);
                        return;
                    }
                    // The upload runs on a thread-pool thread through delegate BeginInvoke, so it
                    // continues after this method has returned and the surrounding catch does not
                    // cover it.
                    new Action((() =>
                    {
                        // When Ext.EqualsIgnoreCase matches the type to Type_Image the file goes
                        // to UploadImage as MsgConstType.Img; any other type string is passed
                        // through to UploadFile.
                        if (Ext.EqualsIgnoreCase(type, Config.UploadType.Type_Image))
                        {
                            FileHelper.Instance.UploadImage(filename, Convert.ToInt64(data[Config.MSG_RECEIVER]), MsgConstType.Img);
                        }
                        else
                        {
                            FileHelper.Instance.UploadFile(filename, type, Convert.ToInt64(data[Config.MSG_RECEIVER]));

                        }
                    })).BeginInvoke(null, null);
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("SCRM" + e.ToString());
            }
        }

        /// <summary>
        ///更新本地缓存
        /// </summary>
        private void UpDateCache()
        {
            try
            {
                // Both lists come from SettingCacheManager under keys made of CACHE_KEY_PREFIX
                // plus the integer value of a GetSource member, e.g. prefix followed by the int of
                // id_order.
                JObject obj = new JObject();
                List<DictionaryItem> settinglist = SettingCacheManager.GetCacheList<DictionaryItem>(Config.CACHE_KEY_PREFIX + ((int)GetSource.id_order).ToString(), "");
                List<DictionaryItem> settinglistvirtual = SettingCacheManager.GetCacheList<DictionaryItem>(Config.CACHE_KEY_PREFIX + ((int)GetSource.idcrm_order).ToString(), "");
                // A null or empty list is sent as JSON null rather than "[]"; a non-empty list is
                // serialized to a JSON string stored as a string value inside obj.
                obj[Config.MSG_BODY] = null == settinglist || settinglist.Count == 0 ? null : Newtonsoft.Json.JsonConvert.SerializeObject(settinglist);
                obj[Config.MSG_BODY_VIRTUAL] = null == settinglistvirtual || settinglistvirtual.Count == 0 ? null : Newtonsoft.Json.JsonConvert.SerializeObject(settinglistvirtual);
                if (!scrmForm.IsHandleCreated || scrmForm.IsDisposed)
                    return;
                // The settings are pushed to the page on scrmForm's UI thread.
                scrmForm.BeginInvoke(new Action(() =>
                {
                    scrmForm.sendJSSettingList(obj);
                }));
            }
            catch (Exception e)
            {
                LogHelper.Log("更新本地缓存" + e.ToString());
            }
        }

        /// <summary>
        /// 页面提示
        /// </summary>
        private void ShowUploadTip()
        {
            // Each tip method injects script made of JS_SHOW_TIP, the tip text and JS_TIP_END.
            scrmForm.Browser.ExecuteJavascript(Config.JS_SHOW_TIP + Config.Tip_Upload + Config.JS_TIP_END);
        }

        /// <summary>
        /// 页面提示
        /// </summary>
        private void ShowUploadOtherTip()
        {
            scrmForm.Browser.ExecuteJavascript(Config.JS_SHOW_TIP + Config.Tip_Upload_Other + Config.JS_TIP_END);
        }

        /// <summary>
        /// 页面提示
        /// </summary>
        private void ShowUploadTipAgain()
        {
            // Sends the same Tip_Upload text as ShowUploadTip.
            scrmForm.Browser.ExecuteJavascript(Config.JS_SHOW_TIP + Config.Tip_Upload + Config.JS_TIP_END);
        }

        /// <summary>
        /// 获取锁屏参数配置
        /// </summary>
        private void GetLockSetting()
        {
            try
            {
                // success stays false unless a non-empty result arrives with the lock flag set to
                // false.
                bool success = false;
                JObject obj = new JObject();
                //跟主界面通讯
                string result = scrmForm.GetSettings(new List<SettingParam>() { new SettingParam { key = "isLockScreen", ccbType = EnumLng.none.ToString() }, new SettingParam { key = "IsOpenLockPw", ccbType = EnumLng.none.ToString() } }, 1L);
                // string.Compare returns 0 only when the result equals EMPTY_RESULT; in that case
                // obj stays an empty JObject and is still sent.
                if (string.Compare(Config.EMPTY_RESULT, result) != 0)
                {
                    // A result that is not a JSON object makes obj null, and the next line then
                    // throws into the catch, so the page gets no reply.
                    obj = Newtonsoft.Json.JsonConvert.DeserializeObject(result) as JObject;
                    // The flag is inverted: {LOCK_RESULT_KEY: false} sets success true, true
                    // leaves it false; a missing key throws on the bool cast.
                    if (!(bool)obj[Config.LOCK_RESULT_KEY])
                        success = true;
                }
                if (!scrmForm.IsHandleCreated || scrmForm.IsDisposed)
                    return;
                scrmForm.BeginInvoke(new Action(() =>
                {
                    // The page receives the parsed settings together with the success flag.
                    scrmForm.sendJSUnLock(obj, success);
                }));
            }
            catch (Exception e)
            {
                LogHelper.Log("获取锁屏参数" + e.ToString());
            }
        }
        /// <summary>
        /// 异步获取锁屏参数配置
        /// </summary>
        /// <param name="obj">对象.</param>
        /// <param name="e">CfrV8HandlerExecuteEventArgs对象.</param>
        private void EmbPage(object obj, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // GetLockSetting runs on a thread-pool thread so the JavaScript callback returns at
            // once; it posts its own result back to the UI thread.
            new Action(GetLockSetting).BeginInvoke(null, null);

        }

        /// <summary>
        /// 拼接登录参数并打开页面
        /// </summary> 
        /// <param name="a">对象.</param>
        /// <param name="b">CfrV8HandlerExecuteEventArgs对象.</param>
        private void IsEmpty(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                string result = string.Empty;
                if (b.Arguments != null)
                {
                    if (b.Arguments.Length > 0)
                    {
                        // Only the first argument is used, URL-decoded; a null or empty argument
                        // list returns without opening anything.
                        result = HttpUtility.UrlDecode(b.Arguments[0].ToString());
                    }
                    else
                    {
                        return;
                    }

                }
                else
                {
                    return;
                }
                // The literal "getSetting" is replaced by Config.LOGIN_SETTING before the login
                // fields are appended.
                bool isEmptySetting = string.Compare(result, "getSetting") == 0;
                if (isEmptySetting)
                {
                    result = Config.LOGIN_SETTING;
                }
                // Fields are joined with "||&": an input "x" becomes "x||&login||&" + AccountID +
                // "||&username||&" + OperatorName + "||&", which is then URL-encoded onto
                // LoginUrl.
                result += "||&login||&" + Config.AccountID + "||&username||&" + Config.OperatorName + "||&";
                string url = Config.LoginUrl + HttpUtility.UrlEncode(result);
                // Any server type other than SERVER_RELEASE discards the built URL and uses
                // TestLoginUrl as is, without the appended parameters.
                if (string.Compare(Config.ServerType, Config.SERVER_RELEASE) != 0)
                {
                    url = Config.TestLoginUrl;
                }
                // This check matters chiefly for the TestLoginUrl case, since the release URL
                // always has the encoded parameters appended.
                if (!string.IsNullOrEmpty(url))
                {
                    frmSCRM.OpenUrl(url);
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("获取login" + e.ToString());
            }

        }
        /// <summary>
        /// 通知web端
        /// </summary>
        /// <param name="a">对象.</param>
        /// <param name="b">CfrV8HandlerExecuteEventArgs对象.</param>
        private void MqClick(object a, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs b)
        {
            // Forwards the click to the SCRM form's singleton with the value 1, ignoring the
            // JavaScript arguments.
            frmSCRM.Instance.MqNotifyWeb(1);
        }

    }
}
