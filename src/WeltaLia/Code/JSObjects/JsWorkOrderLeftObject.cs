/*
 * Exposes handlers that JavaScript pages in the embedded Chromium browser call with their
 * arguments in e.Arguments, usually as a single JSON object. Each handler checks its input,
 * returns early when the input is missing or invalid, and then starts a delegate with BeginInvoke
 * so the callback returns without waiting for it. Exceptions from parsing or argument access are
 * caught and written with LogHelper. DaoChuDate also runs a file dialog and a message box on the
 * browser control's thread. GetTiem turns a date code into a whole-day range, and
 * GetStatisticsTypesReplace prefixes each comma-separated item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Chromium.WebBrowser;
using Chromium.Remote;
using WeltaLia.Code.Common;
using Chromium;
using Newtonsoft.Json;
using Chromium.Remote.Event;
using System.Windows.Forms;
namespace WeltaLia.Code.JSObjects
{
    /// <summary>
    /// 工单流转统计
    /// </summary>
    public partial class JsWorkOrderLeftObject : JSObject
    {
        /// <summary>
        /// 获取工单四级明细
        /// </summary>
        private void GetOrderDetailRight(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                long id = 0;
                // The first argument is read as an integer without a length check, so a call with
                // no arguments throws here and the catch below logs it.
                id = e.Arguments[0].IntValue;
                // Zero or negative ids end the call before any background work starts.
                if (id <= 0)
                {
                    return;
                }
                // BeginInvoke runs the delegate on a thread-pool thread, so this handler returns
                // to the V8 caller right away.
                new Action(() =>
                {
                }).BeginInvoke(null, null);
            }
            catch (Exception exp)
            {
                LogHelper.Log("GetOrderDetailRight方法参数错误：" + exp.ToString());
            }
        }

        /// <summary>
        /// 选择文件
        /// </summary>
        private void DaoChuDate(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject data = null;
            string successCallBack = ""; System.IO.FileInfo file;
            OpenFileDialog save;
            string filename;
            bool outsize;
            try
            {
                // Invalid JSON throws here and is handled by the catch at the end of the method.
                data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data["successCallBack"] == null)
                {
                    return;
                }
                successCallBack = CheckData.Check_String(data["successCallBack"]);
                // A missing or empty callback name stops the call before any dialog opens.
                bool caniop = string.IsNullOrEmpty(successCallBack);
                if (caniop)
                {
                    return;
                }
                save = new OpenFileDialog();
                // The dialog runs through BrowserControl.Invoke on the control's thread, owned by
                // the form that holds the browser; res is true for any result other than OK, so
                // cancelling ends the call.
                bool res = (bool)this.BrowserControl.Invoke(new Func<bool>(() => save.ShowDialog(this.BrowserControl.FindForm()) != DialogResult.OK));
                if (res)
                {
                    return;
                }
                filename = save.FileName;
                file = new System.IO.FileInfo(filename);
                // FileInfo.Length is in bytes, so Config.Pic_Size_Max is compared as a byte count;
                // a file exactly at the limit is accepted.
                outsize = file.Length > Config.Config.Pic_Size_Max;
                if (outsize)
                {
                    // The message box is also marshalled through Invoke and parented to the
                    // browser's form, and its text includes the size limit.
                    this.BrowserControl.Invoke(new Action(() => MessageBox.Show(this.BrowserControl.FindForm(), string.Concat("", Config.Config.Pic_Size_Max, ""))));
                    return;
                }
                new Action(() =>
                {
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetCommonUseList方法参数错误：" + ex.ToString());
            }
        }

        private void GetOrderStatistics(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject data = null;
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;
                data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                // An empty JSON object is treated like a missing argument.
                if (data == null || data.Count == 0) return;
                new Action(() =>
                {
                }).BeginInvoke(null, null);
            }
            catch (Exception exp)
            {
                LogHelper.Log("GetOrderStatistics方法参数错误：" + exp.ToString());
            }
        }

        /// <summary>
        /// 获取工单类型统计
        /// </summary>
        private void GetOrderCardStatisticsList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject data = null;
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;
                data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data.Count == 0) return;
                string act = CheckData.Check_String(data["act"]);
                int orderkind = CheckData.Check_Int(data["orderkind"]);
                // act is required, and orderkind is read before this check but is not used by it.
                if (string.IsNullOrEmpty(act)) return;
                new Action(() =>
                {
                }).BeginInvoke(null, null);
            }
            catch (Exception exp)
            {
                LogHelper.Log("GetOrderDetailUpData方法参数错误：" + exp.ToString());
            }
        }
        /// <summary>
        /// 日期判断
        /// </summary>
        private void GetTiem(JObject item, ref DateTime startTime, ref DateTime endTime)
        {
            // Date codes: 0 means a custom range, 2 the last 7 days, 3 the last 30 days; any other
            // value, including 1, keeps the default of today.
            int day = CheckData.Check_Int(item["date"]);

            DateTime cuurent = DateTime.Now;

            // Today from 00:00:00 to 23:59:59 is the default, and the fallback when a custom range
            // is invalid.
            startTime = new DateTime(cuurent.Year, cuurent.Month, cuurent.Day, 0, 0, 0);
            endTime = new DateTime(cuurent.Year, cuurent.Month, cuurent.Day, 23, 59, 59);
            if (day == 0)//自选时间
            {
                startTime = CheckData.Check_DateTime(item["starttime"]);
                endTime = CheckData.Check_DateTime(item["endtime"]);
                // MinValue is treated as a missing date, and a range whose end is before its start
                // also falls back to today.
                if (startTime == DateTime.MinValue || endTime == DateTime.MinValue || endTime < startTime)
                {
                    startTime = new DateTime(cuurent.Year, cuurent.Month, cuurent.Day, 0, 0, 0);
                    endTime = new DateTime(cuurent.Year, cuurent.Month, cuurent.Day, 23, 59, 59);
                    return;
                }
                // A valid custom range is widened to whole days, so only the date parts of the
                // given times count.
                startTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, 0, 0, 0);
                endTime = new DateTime(endTime.Year, endTime.Month, endTime.Day, 23, 59, 59);
                return;
            }
            if (day == 2)//最近7天
            {
                // On the 10th of a month, code 2 gives the 3rd at 00:00:00 through the 10th at
                // 23:59:59, which covers eight calendar days including today.
                startTime = startTime.AddDays(-7);
                return;
            }
            if (day == 3)//最近30天
            {
                startTime = startTime.AddDays(-30);
            }
        }
        private string GetStatisticsTypesReplace(string str, string replaceFormat)
        {
            string strjoin = string.Empty;

            string[] strs = null;

            List<string> listStr;
            bool result; int i;
            string[] array;
            string txtstrt;
            bool can;
            // A null or empty input returns an empty string.
            result = string.IsNullOrEmpty(str);
            if (result)
            {
                return strjoin;
            }
            // RemoveEmptyEntries drops blanks, so the input "a,,b" yields two items.
            strs = str.Split(new char[]
                    {
                        ','
                    }, StringSplitOptions.RemoveEmptyEntries);
            // Input made only of commas, such as ",,", splits to nothing and returns an empty
            // string.
            can = strs.Length == 0;
            if (can)
            {
                return strjoin;
            }
            listStr = new List<string>();
            array = strs;
            for (i = 0; i < array.Length; i++)
            {
                txtstrt = array[i];
                // With replaceFormat "x.", the items a and b become "x.a" and "x.b", and the
                // method returns "x.a,x.b".
                listStr.Add(string.Concat(replaceFormat, "", txtstrt));
            }
            strjoin = string.Join(",", listStr);
            return string.Concat("", strjoin, "");
        }

        private void GetOrderDetailUpData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject data = null;
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;
                data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data.Count == 0) return;
                // orderkind is read from the JSON object before the background delegate starts.
                int orderkind = CheckData.Check_Int(data["orderkind"]);
                new Action(() =>
                {
                }).BeginInvoke(null, null);
            }
            catch (Exception exp)
            {
                LogHelper.Log("GetOrderDetailUpData方法参数错误：" + exp.ToString());
            }
        }

        /// <summary>
        /// 获取照片
        /// </summary>
        private void ShowImage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null || data.Count == 0) return;
                // pageindex is read from the JSON object before the background delegate starts.
                int pageindex = CheckData.Check_Int(data["pageindex"]);
                new Action(() =>
                {
                }).BeginInvoke(null, null);
            }
            catch (Exception exp)
            {
                LogHelper.Log("ShowImage方法参数错误：" + exp.ToString());
            }
        }
    }
}
