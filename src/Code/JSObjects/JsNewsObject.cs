using System;
using System.Collections.Generic;
using System.Linq;
using Chromium.Remote.Event;
using WCClient.Forms;
using Chromium.WebBrowser;
using Net.HtmlUI;
using System.Windows.Forms;
using WCClient.Code.Common;
using Newtonsoft.Json;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public  class JsNewsObject : JSObject
    {
        private const string FailedResult = "error";

        private List<NotificationItem> lstNotify;
        private frmNews frmNew;

        internal JsNewsObject(frmNews frm)
        {
            lstNotify = null;
            this.frmNew = frm;

            this.AddFunction("notify_statistics").Execute += new CfrV8HandlerExecuteEventHandler(notify_statistics);
            this.AddFunction("get_page_notify").Execute += new CfrV8HandlerExecuteEventHandler(get_page_notify);
            this.AddFunction("read_notify").Execute += new CfrV8HandlerExecuteEventHandler(read_notify);
        }

        void read_notify(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (jobj != null && jobj.Count > 0)
                    {
                        string id = CheckData.Check_String(jobj["id"]);

                        new Action(() =>
                        {
                            try
                            {
                                Dictionary<string, string> param = new Dictionary<string, string>();
                                param.Add("id", id);
                                string url = Config.ServerURL + "message.aspx?sys=0&aid=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();

                                string json = RequestCommon.HttpGetData(url, "read", param);
                                bool success = false;

                                if (string.Compare(FailedResult, json) != 0)
                                {
                                    JObject j = JsonConvert.DeserializeObject(json) as JObject;
                                    if (!CheckData.Check_Bool(j["success"]))
                                    {
                                        success = true;
                                    }
                                }

                                if (!this.frmNew.IsHandleCreated || this.frmNew.IsDisposed)
                                {
                                    return;
                                }

                                this.frmNew.BeginInvoke(new Action(() =>
                                {
                                    if (!success)
                                    {
                                        this.frmNew.Chromium.ExecuteJavascript(string.Concat("message('", ErrorTips.RequestFailed(), "')"));
                                        return;
                                    }
                                    NotificationItem item = this.SetNotifyRead(id, 1);
                                    if (item != null)
                                    {
                                        AppGlobal.UnreadNotify(this.GetUnreadCount());
                                    }
                                }));
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("read_notify异常 " + ex.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("read_notify异常 " + ex.ToString());
            }
        }

        void get_page_notify(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (jobj != null && jobj.Count > 0)
                    {
                        string id = CheckData.Check_String(jobj["id"]);

                        new Action(() =>
                        {
                            try
                            {
                                Dictionary<string, string> param = new Dictionary<string, string>();
                                param.Add("id", id);
                                string url = Config.ServerURL + "message.aspx?sys=0&aid=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();

                                string json = RequestCommon.HttpGetData(url, "1", param);
                                bool success = false;

                                if (string.Compare(FailedResult, json) != 0)
                                {
                                    JObject j = JsonConvert.DeserializeObject(json) as JObject;
                                    if (!CheckData.Check_Bool(j["success"]))
                                    {
                                        success = true;
                                    }
                                }

                                if (!this.frmNew.IsHandleCreated || this.frmNew.IsDisposed)
                                {
                                    return;
                                }

                                this.frmNew.BeginInvoke(new Action(() =>
                                {
                                    if (!success)
                                    {
                                        this.frmNew.Chromium.ExecuteJavascript(string.Concat("message('", ErrorTips.RequestFailed(), "')"));
                                        return;
                                    }
                                    NotificationItem item = this.FindNotify(id);
                                    if (item != null && item.read == 0)
                                    {
                                        this.SetNotifyRead(id, 1);
                                        AppGlobal.UnreadNotify(this.GetUnreadCount());
                                    }
                                }));
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("get_page_notify异常 " + ex.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("get_page_notify异常 " + ex.ToString());
            }
        }

        void notify_statistics(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (jobj != null && jobj.Count > 0)
                    {
                        int read = CheckData.Check_Int(jobj["read"]);
                        int range = CheckData.Check_Int(jobj["type"]);
                        string txt = CheckData.Check_String(jobj["txt"]);

                        DateTime now = DateTime.Now;
                        DateTime begin = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                        DateTime end = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);

                        if (range == 0)
                        {
                            begin = CheckData.Check_DateTime(jobj["begin"]);
                            end = CheckData.Check_DateTime(jobj["end"]);

                            if (begin == DateTime.MinValue || end == DateTime.MinValue || end < begin)
                            {
                                begin = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                                end = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                            }
                            else
                            {
                                begin = new DateTime(begin.Year, begin.Month, begin.Day, 0, 0, 0);
                                end = new DateTime(end.Year, end.Month, end.Day, 23, 59, 59);

                                TimeSpan ts = end - begin;
                                if (ts.TotalDays > 90)
                                {
                                    this.frmNew.BeginInvoke(new Action(ShowRangeTooLong));
                                    return;
                                }
                            }
                        }
                        else if (range == 2)
                        {
                            begin = begin.AddDays(-7);
                        }
                        else if (range == 3)
                        {
                            begin = begin.AddDays(-30);
                        }

                        new Action(() =>
                        {
                            try
                            {
                                Dictionary<string, string> param = new Dictionary<string, string>();
                                param.Add("txt", txt);
                                param.Add("read", read.ToString());
                                param.Add("begin", begin.ToString("yyyy-MM-dd"));
                                param.Add("end", end.ToString("yyyy-MM-dd"));
                                string url = Config.ServerURL + "message.aspx?sys=0&aid=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();

                                string json = RequestCommon.HttpGetData(url, "2", param);
                                bool success = false;
                                this.lstNotify = null;

                                if (string.Compare(FailedResult, json) != 0)
                                {
                                    JObject j = JsonConvert.DeserializeObject(json) as JObject;
                                    if (!CheckData.Check_Bool(j["success"]))
                                    {
                                        success = true;
                                        this.lstNotify = JsonConvert.DeserializeObject<List<NotificationItem>>(j["msg"].ToString());
                                    }
                                }

                                if (!this.frmNew.IsHandleCreated || this.frmNew.IsDisposed)
                                {
                                    return;
                                }

                                this.frmNew.BeginInvoke(new Action(() =>
                                {
                                    if (!success)
                                    {
                                        this.frmNew.Chromium.ExecuteJavascript(string.Concat("message('", ErrorTips.RequestFailed(), "')"));
                                        return;
                                    }
                                    AppGlobal.UnreadNotify(this.GetUnreadCount());
                                    this.frmNew.Chromium.ExecuteJavascript(string.Concat("update_notify_count(", JsonConvert.SerializeObject(this.lstNotify, Formatting.None, Consts.DateTimeConverter), ")"));
                                }));
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Log("notify_statistics异常 " + ex.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("notify_statistics异常 " + ex.ToString());
            }
        }

        private void ShowRangeTooLong()
        {
            this.frmNew.Chromium.ExecuteJavascript(string.Concat("message('", QueryTips.DateRangeTooLong(), "')"));
        }

        private NotificationItem SetNotifyRead(string id, int read)
        {
            NotificationItem res = null;
            if (!string.IsNullOrEmpty(id) && this.lstNotify != null)
            {
                for (int i = 0; i < lstNotify.Count; i++)
                {
                    if (this.lstNotify[i].id == id)
                    {
                        this.lstNotify[i].read = read;
                        res = this.lstNotify[i];
                        break;
                    }
                }
            }
            return res;
        }

        private NotificationItem FindNotify(string id)
        {
            NotificationItem res = null;
            if (!string.IsNullOrEmpty(id) && this.lstNotify != null)
            {
                for (int i = 0; i < lstNotify.Count; i++)
                {
                    if (this.lstNotify[i].id == id)
                    {
                        return this.lstNotify[i];
                    }
                }
            }
            return res;
        }

        private int GetUnreadCount()
        {
            int count = 0;
            if (this.lstNotify != null)
            {
                foreach (NotificationItem item in this.lstNotify)
                {
                    if (item.read == 0)
                    {
                        count++;
                    }
                }
            }
            return count;

        }
    }
}
