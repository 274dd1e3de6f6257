/*
 * Handlers that page JavaScript calls through the Chromium V8 bridge, each taking a JSON string as
 * its first argument. Each handler parses that argument into a JObject, pulls out the fields its
 * loader needs and starts the loader with Action.BeginInvoke, so the script call returns without
 * waiting for the work. Calls with no arguments or a JSON null do nothing, and parse or conversion
 * errors are written to the log instead of reaching the page. SaveImage is the one handler that
 * asks the user for a target file before it queues its work.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsInterTurntableObject : JSObject
    {

        /// <summary>
        /// 切片初始化
        /// </summary>
        private void InitSlice(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // With zero arguments there is nothing to do. Only the first argument is read, and
                // any extra ones are ignored.
                if (e.Arguments!=null && e.Arguments.Length>0) {
                    // JSON text of null gives a null JObject, which the next check handles. Text
                    // that is not a JSON object throws, and the catch below logs it.
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    // A missing key gives a null string instead of an exception, so LoadSlices may
                    // receive null ids.
                    string tid = (string)data["tid"];
                    string openid = (string)data["openid"];

                    // BeginInvoke runs LoadSlices on a pool thread. Exceptions thrown there are
                    // not seen by this catch, and no EndInvoke collects the result.
                    new Action(() => LoadSlices(openid, tid)).BeginInvoke(null, null);
                }
                return;
            }
            catch (Exception ex)
            {
                // The exception is only logged, so it does not propagate back into the V8
                // callback.
                LogHelper.WriteLog("发生异常" + ex.ToString());
            }
        }

        /// <summary>
        /// 获取随机编号
        /// </summary>
        private void GetRandomNumber(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    string tid = (string)data["tid"];

                    // tid is read before the work is queued, so the queued loader uses the value
                    // from this call.
                    new Action(() => LoadRandomNumber(tid)).BeginInvoke(null, null);
                }

                return;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("发生异常" + ex.ToString());
            }
        }

        /// <summary>
        /// 中奖列表
        /// </summary>
        private void GetWinningList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    string tid = (string)data["tid"];
                    // A missing key gives a null token, and Convert.ToInt32 turns that into 0, so
                    // an absent num or page becomes 0. A non-numeric value such as "abc" throws
                    // and is logged.
                    int num = Convert.ToInt32(data["num"]);
                    int page = Convert.ToInt32(data["page"]);
                    // These string fields stay null when absent and are passed to LoadWinningList
                    // as they are.
                    string sort = (string)data["sort"];
                    string ttpid = (string)data["ttpid"];
                    string prizecode = (string)data["prizecode"];
                    string state = (string)data["state"];

                    new Action(() => LoadWinningList(tid, num, page, sort, ttpid, prizecode, state)).BeginInvoke(null, null);
                }

                return;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("发生异常" + ex.ToString());
            }
        }

        /// <summary>
        /// 我的奖品
        /// </summary>
        private void GetMyPrizes(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length>0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    // The time bounds are passed on as raw strings. No date parsing or range check
                    // happens here.
                    string begintime = (string)data["begintime"];
                    string endtime = (string)data["endtime"];
                    string tid = (string)data["tid"];

                    new Action(() => LoadMyPrizes(begintime, endtime, tid)).BeginInvoke(null, null);
                }

                return;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("发生异常" + ex.ToString());
            }
        }

        /// <summary>
        /// 保存图片
        /// </summary>
        private void SaveImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    string url = (string)data["url"];
                    // Width and height are converted the same way as in GetWinningList, so a
                    // missing value becomes 0.
                    int width = Convert.ToInt32(data["width"]);
                    int height = Convert.ToInt32(data["height"]);
                    // A null or empty url stops here, before any dialog is shown, so the user is
                    // not asked for a file that would never be written.
                    if (string.IsNullOrEmpty(url))
                    {
                        return;
                    }
                    // Surrounding whitespace is removed before the url is captured for the
                    // download.
                    url = url.Trim();

                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Filter = "";
                    dialog.InitialDirectory = Application.StartupPath;
                    // Cancelling or closing the dialog ends the call with no download queued.
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    // The chosen filter index and path are copied into locals, and the queued
                    // DownloadImage call works from these copies.
                    int index = dialog.FilterIndex;
                    string savefile = dialog.FileName;

                    new Action(() => DownloadImage(url, width, height, index, savefile)).BeginInvoke(null, null);
                }

                return;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("发生异常" + ex.ToString());
            }
        }

        /// <summary>
        /// 获取推送信息
        /// </summary>
        private void GetPushInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    // The whole parsed object is handed over, so LoadPushInfo decides which fields
                    // it reads.
                    new Action(() => LoadPushInfo(data)).BeginInvoke(null, null);
                }

                return;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("发生异常" + ex.ToString());
            }
        }

        /// <summary>
        /// 获取回调参数
        /// </summary>
        private void GetCallbackParams(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    // As in GetPushInfo, the full object goes to the loader without any field
                    // being picked out here.
                    new Action(() => LoadCallbackParams(data)).BeginInvoke(null, null);
                }

                return;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("发生异常" + ex.ToString());
            }
        }

        /// <summary>
        /// 接收推送信息
        /// </summary>
        private void ReceivePushInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    // HandlePushInfo receives the parsed object on a pool thread, so this handler
                    // returns before the push data is processed.
                    new Action(() => HandlePushInfo(data)).BeginInvoke(null, null);
                }

                return;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("发生异常" + ex.ToString());
            }
        }

        /// <summary>
        /// 最近中奖
        /// </summary>
        private void GetRecentWinners(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    // LoadRecentWinners gets the full object, and any paging or filter fields are
                    // read there, not here.
                    new Action(() => LoadRecentWinners(data)).BeginInvoke(null, null);
                }

                return;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("发生异常" + ex.ToString());
            }

        }

    }
}
