/*
 * Builds one JSON report object for the time range given by two date strings and hands it to
 * ReportGeted on a task queued through ThreadManage. The type argument picks one of four layouts:
 * 0 gives GetRobotMessage results, 1 gives conversation and reception statistics shaped by the
 * ConverMode and ValidMethod settings, 2 gives GetStatisticsMessage rows, and any other value
 * gives GetStatisticsMessage2 rows. Each branch turns raw rows into display strings and chart
 * arrays before copying them into the report. The queued task checks the Chromium control again
 * before delivery, because the report is built before that task runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Data.History;
using WCClient.Code.Models;
using WCClient.Properties;

namespace WCClient.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        /// <summary>
        /// Nothing is returned; the result reaches the page only through ReportGeted. Both time
        /// strings are parsed with DateTime.Parse each time they are used, so a string it cannot
        /// parse throws before anything is queued.
        /// </summary>
        public void GetReport(int type, string begintime, string endtime)
        {
            // Keys are added only by the branch that runs, and most only when rows exist. An empty
            // result still sends an empty object rather than nothing.
            JObject report = new JObject();
            if (type ==0)
            {
                // The label passed to the query depends on the Language setting. Only an exact
                // "zh-CN" picks the Chinese label; every other value picks the English one.
                var robotCount =
                    new HMessageData().GetRobotMessage(
                        DateTime.Parse(begintime), DateTime.Parse(endtime), Settings.Default.Language ==
                                                                             "zh-CN"
                            ? "机器人服务"
                            : "MCA Service");
                // This list stays empty and is used only when robotCount is null. The page then
                // gets empty arrays under both keys instead of missing keys.
                List<TotalItem> list=new List<TotalItem>(); 
                if (robotCount != null)
                {
                    report["statisticsrobot"] = JToken.FromObject(robotCount.Item1);
                    report["statisticsrobottotal"] = JToken.FromObject(robotCount.Item2);
                }
                else
                {
                    report["statisticsrobot"] = JToken.FromObject(list);
                    report["statisticsrobottotal"] = JToken.FromObject(list);
                }

                // signleShow is set to 0 here and to 1 in the "sss" conversation layout; the other
                // branches leave it unset.
                report["signleShow"] = 0;
                
            }
            else if (type == 1)
            {
                StatisticsData sdata=new StatisticsData();
                // "sss" reports each row's share of the column totals; any other ConverMode
                // reports each row's own valid rate and buckets of avgspan.
                if (Settings.Default.ConverMode == "sss")
                {
                    var data = sdata.GetStatisticsConversation(type,
                       DateTime.Parse(begintime), DateTime.Parse(endtime));
                    if (data.Count > 0)
                    {
                        // Column totals used as denominators by the two ValidMethod cases below.
                        var validtotal = 0;
                        var chatcount = 0;
                        for (var i = 0; i < data.Count; i++)
                        {
                            validtotal += data[i].validchat;
                            chatcount += data[i].vcount;
                        }
                        switch (Settings.Default.ValidMethod)
                        {
                            case "chat":
                                for (var i = 0; i < data.Count; i++)
                                {
                                    // Each row's share of the summed valid chats. For example,
                                    // validchat 3 with a total of 12 gives "25.00%". A ValidMethod
                                    // other than "chat" or "message" leaves validchatrate as it
                                    // came.
                                    data[i].validchatrate =
                                        (data[i].validchat*100.0/validtotal).ToString("0.00") + "%";
                                }
                                break;
                            // Each row's share of the summed vcount, e.g. vcount 5 of a total of
                            // 20 gives "25.00%".
                            case "message":
                                for (var i = 0; i < data.Count; i++)
                                {
                                    data[i].validchatrate =
                                        (data[i].vcount*100.0/chatcount).ToString("0.00") + "%";
                                }
                                break;
                        }
                        report["signleShow"] = 1;
                        // Only the first row's invalidcount is reported here.
                        report["ConversationInvalid"] = data[0].invalidcount;

                        report["Conversation"] = JToken.FromObject(data);
                        // The total query gets the literal 1, not type.
                        report["Conversationtotal"] =
                            JToken.FromObject(
                                sdata.GetStatisticsConversationTotal(1,
                                    DateTime.Parse(begintime), DateTime.Parse(endtime)));

                        // The pie uses the first row's vcount and invalidcount, padded with two
                        // zeros. It must be built before the loop below zeroes those fields.
                        var ChartpieData1 = new int[4] {data[0].vcount, data[0].invalidcount, 0, 0};
                        report["ChartpieData1"] = JToken.FromObject(ChartpieData1);

                        var barData=new double[2][];
                        barData[0] = new double[data.Count];
                        barData[1] = new double[data.Count];
                        
                        // JToken.FromObject has already serialized data into
                        // report["Conversation"], so the changes below reach only the bar arrays
                        // and not that earlier copy.
                        for (var i = 0; i < data.Count; i++)
                        {
                            // Rounds up, then divides by 60, e.g. 90.2 becomes 91 and then about
                            // 1.5167.
                            data[i].avgspan = Math.Ceiling(data[i].avgspan)/(60.0);
                            data[i].vcount = 0;
                            data[i].validchat = 0;
                            data[i].invalidcount = 0;
                            var avgspan = data[i].avgspan;
                            barData[0][i] = avgspan;
                            // The second series holds -1 for every row.
                            barData[1][i] = -1;
                        }
                        report["ChartbarData"] = JToken.FromObject(barData);

                        report["ConversationTop3"] =
                            JToken.FromObject(
                                sdata.GetStatisticsVConverItems(DateTime.Parse(begintime), DateTime.Parse(endtime)));
                        report["ConversationTotal3"] =
                            JToken.FromObject(
                                sdata.GetStatisticsVConverTotal(2, DateTime.Parse(begintime),
                                    DateTime.Parse(endtime)));
                        
                        // Reception rows are filtered by the ReceptionID and ReceptionType
                        // settings. This layout keeps their time text whole.
                        var data1 =
                            sdata.GetStatisticsReceptions(Settings.Default.ReceptionID, Settings.Default.ReceptionType,
                                DateTime.Parse(begintime), DateTime.Parse(endtime));

                        // The three reception keys are written only when at least one row comes
                        // back.
                        if (data1.Count > 0)
                        {
                            report["Reception"] = JToken.FromObject(data1);
                            report["ReceptionItem"] =
                                JToken.FromObject(
                                    sdata.GetStatisticsReceptionItem(Settings.Default.ReceptionID,
                                        Settings.Default.ReceptionType, DateTime.Parse(begintime),
                                        DateTime.Parse(endtime)));
                            report["ReceptionListOption"] =
                                JToken.FromObject(sdata.GetAllReceptionsItems(type, DateTime.Parse(begintime),
                                    DateTime.Parse(endtime)));
                        }
                    }                    
                }
                else
                {
                    var data =
                    sdata.GetStatisticsConversation(type,
                       DateTime.Parse(begintime), DateTime.Parse(endtime));
                    if (data.Count > 0)
                    {
                        double tvalid = 0;
                        var valid1 = 0;
                        // With a ValidMethod other than "chat" or "message", no rate is set and
                        // valid1 stays 0, so the pie shows 0 and data.Count.
                        switch (Settings.Default.ValidMethod)
                        {
                            case "chat":
                                for (int i = 0; i < data.Count; i++)
                                {
                                    // The + 0.00 forces floating-point division. For example, 3
                                    // valid and 1 invalid gives "75.00%(3)". A row with both
                                    // counts zero gives NaN, which fails the < 50 test and is not
                                    // counted.
                                    tvalid = ((data[i].validchat) / (data[i].validchat + data[i].invalidcount + 0.00)) * 100;
                                    data[i].validchatrate = tvalid.ToString("0.00") + "%" + "(" + (data[i].validchat) + ")";
                                    if(tvalid<50)
                                        valid1 += 1;
                                }
                                break;
                            case "message":
                                for (int i = 0; i < data.Count; i++)
                                {
                                    // The rate is the part of sumcount not in vcount. For example,
                                    // vcount 2 of sumcount 8 gives "75.00%(6)".
                                    tvalid = ((1 - ((data[i].vcount + 0.00) / data[i].sumcount)) * 100);
                                    data[i].validchatrate = tvalid.ToString("0.00") + "%" + "(" + (data[i].sumcount - data[i].vcount) + ")";
                                    if (tvalid < 50)
                                        valid1 += 1;
                                }
                                break;
                        }
                        report["Conversation"] = JToken.FromObject(data);
                        report["Conversationtotal"] =
                            JToken.FromObject(
                                sdata.GetStatisticsConversationTotal(1,
                                    DateTime.Parse(begintime), DateTime.Parse(endtime)));

                        // The first slice counts rows whose rate fell under 50; the second counts
                        // the rest.
                        var ChartpieData1 = new int[4] {valid1, data.Count - valid1, 0, 0};
                        report["ChartpieData1"] = JToken.FromObject(ChartpieData1);

                        var barData=new double[2][];
                        barData[0] = new double[5];
                        // Each bucket is a cumulative count minus the earlier buckets. For
                        // example, avgspan values 3, 10, 20 and 70 give 1, 1, 1, 0, 1.
                        barData[0][0] = data.Where(c => c.avgspan <= 5).ToList().Count;
                        barData[0][1] = data.Where(c => c.avgspan <= 15).ToList().Count - barData[0][0];
                        barData[0][2] = data.Where(c => c.avgspan <= 30).ToList().Count - barData[0][0] - barData[0][1];
                        barData[0][3] = data.Where(c => c.avgspan <= 60).ToList().Count - barData[0][0] - barData[0][1] - barData[0][2];
                        barData[0][4] = data.Where(c => c.avgspan > 60).ToList().Count;

                        barData[1] = new double[5];
                        // The second series is fixed and does not depend on the data.
                        barData[1][0] = 5;barData[1][1] = 10;barData[1][2] = 15;barData[1][3] = 30;barData[1][4] = 60;

                        report["ChartbarData"] = JToken.FromObject(barData);

                        report["ConversationTop3"] =
                            JToken.FromObject(
                                sdata.GetStatisticsVConverItems(DateTime.Parse(begintime), DateTime.Parse(endtime)));
                        report["ConversationTotal3"] =
                            JToken.FromObject(
                                sdata.GetStatisticsVConverTotal(2, DateTime.Parse(begintime),
                                    DateTime.Parse(endtime)));
                        
                        var data1 =
                            sdata.GetStatisticsReceptions(Settings.Default.ReceptionID, Settings.Default.ReceptionType,
                                DateTime.Parse(begintime), DateTime.Parse(endtime));

                        if (data1.Count > 0)
                        {
                            for (var i = 0; i < data1.Count; i++)
                            {
                                // Drops the first 11 characters of each time string. A string
                                // shorter than 11 characters makes Substring throw
                                // ArgumentOutOfRangeException.
                                data1[i].time = data1[i].time.Substring(11);
                            }
            
                            report["Reception"] = JToken.FromObject(data1);
                            report["ReceptionItem"] =
                                JToken.FromObject(
                                    sdata.GetStatisticsReceptionItem(Settings.Default.ReceptionID,
                                        Settings.Default.ReceptionType, DateTime.Parse(begintime),
                                        DateTime.Parse(endtime)));
                            report["ReceptionListOption"] =
                                JToken.FromObject(sdata.GetAllReceptionsItems(type, DateTime.Parse(begintime),
                                    DateTime.Parse(endtime)));
                        }
                    }
                }
            }
            else if (type == 2)
            {
                var data = new StatisticsData().GetStatisticsMessage(DateTime.Parse(begintime),
                        DateTime.Parse(endtime));
                if (data.Count > 0)
                {
                    foreach (var task in data)
                    {
                        // Casting to int drops any fraction. For example, 125 becomes "2m5s" and
                        // 120 becomes "2m".
                        var sessiontime = (int) CheckData.Check_Double(task.avgsessiontime);
                        task.avgsessiontime = sessiontime%60 == 0
                            ? sessiontime/60 + "m"
                            : (sessiontime/60 + "m" + sessiontime%60 + "s");
                        // Seconds are padded to two digits, so 65 becomes "1:05" and 600 becomes
                        // "10:00".
                        var avgfirst = CheckData.Check_Double(task.avgfirsttime);
                        var min1 = ((int) avgfirst/60);
                        string sec1 = ((int) avgfirst%60).ToString();
                        switch (sec1.Length)
                        {
                            case 1:
                                sec1 = '0' + sec1;
                                break;
                        }
                        task.avgfirsttime = min1 + ":" + sec1;
                    }
                    // FindAll returns a new list holding the same row objects. Changing newData[0]
                    // therefore also changes that row inside data.
                    var newData = data.FindAll(t => t.validchat > 0);
                    if (newData.Count > 0)
                    {
                        var ChartbarData = new double[3][];
                        ChartbarData[0] = new double[newData.Count];
                        ChartbarData[1] = new double[newData.Count];
                        ChartbarData[2] = new double[newData.Count];
                        for (var i = 0; i < newData.Count; i++)
                        {
                            ChartbarData[0][i] = newData[i].chatcount;
                            ChartbarData[1][i] = newData[i].validchat;
                            // The third series is maxfirstresponsetime divided by 60 and passed
                            // through Math.Ceiling. The bar arrays are filled before newData[0] is
                            // rescaled below.
                            ChartbarData[2][i] = (int) Math.Ceiling(newData[i].maxfirstresponsetime/60);
                        }
                        // The "- -" placeholder is shown as "-".
                        newData[0].dialogpleased=newData[0].dialogpleased == "- -" ? "-" : newData[0].dialogpleased;
                        // This rescales the first row with validchat above zero. Because that
                        // object is shared with data, the scaled value also appears in the Message
                        // copy written at the end.
                        newData[0].maxfirstresponsetime = (int) Math.Ceiling(newData[0].maxfirstresponsetime / 60);

                        report["ChartbarData"] = JToken.FromObject(ChartbarData);
                        // This copy of data is replaced by the one written after the branch. That
                        // later copy also includes the dialogpleased change made to data[0] just
                        // below.
                        report["Message"] = JToken.FromObject(data);
                        report["Messagetop"] = JToken.FromObject(newData);
                         data[0].dialogpleased=data[0].dialogpleased == "- -" ? "-" : data[0].dialogpleased;
                    }
                    else
                    {
                        // With no row having validchat above zero, no chart or Messagetop keys are
                        // written; only the first row's placeholder is normalized.
                        data[0].dialogpleased=data[0].dialogpleased == "- -" ? "-" : data[0].dialogpleased;               
                    }
                    // Written for both outcomes above, so Message always reflects every change
                    // made to the rows in this branch.
                    report["Message"] = JToken.FromObject(data);
                }
            }
            else
            {
                // Same shaping as type 2 but over GetStatisticsMessage2. Here data[0], rather than
                // newData[0], gets the placeholder change before the Messagetop copy is made.
                var data = new StatisticsData().GetStatisticsMessage2(DateTime.Parse(begintime),
                        DateTime.Parse(endtime));
                if (data.Count > 0)
                {
                    foreach (var task in data)
                    {
                        var sessiontime = (int)CheckData.Check_Double(task.avgsessiontime);
                        task.avgsessiontime = sessiontime % 60 == 0
                            ? sessiontime / 60 + "m"
                            : (sessiontime / 60 + "m" + sessiontime % 60 + "s");
                        var avgfirst = CheckData.Check_Double(task.avgfirsttime);
                        var min1 = ((int)avgfirst / 60);
                        string sec1 = ((int)avgfirst % 60).ToString();
                        switch (sec1.Length)
                        {
                            case 1:
                                sec1 = '0' + sec1;
                                break;
                        }
                        task.avgfirsttime = min1 + ":" + sec1;
                    }
                  // As in type 2, newData shares its row objects with data, so the rescale below
                  // also shows up in Message.
                  var newData = data.FindAll(t => t.validchat > 0);
                    if (newData.Count > 0)
                    {
                        var ChartbarData = new double[3][];
                        ChartbarData[0] = new double[newData.Count];
                        ChartbarData[1] = new double[newData.Count];
                        ChartbarData[2] = new double[newData.Count];
                        for (var i = 0; i < newData.Count; i++)
                        {
                            ChartbarData[0][i] = newData[i].chatcount;
                            ChartbarData[1][i] = newData[i].validchat;
                            ChartbarData[2][i] = (int)Math.Ceiling(newData[i].maxfirstresponsetime / 60);
                        }
                        data[0].dialogpleased = data[0].dialogpleased == "- -" ? "-" : data[0].dialogpleased;
                        newData[0].maxfirstresponsetime = (int)Math.Ceiling(newData[0].maxfirstresponsetime / 60);

                        report["ChartbarData"] = JToken.FromObject(ChartbarData);
                        report["Message"] = JToken.FromObject(data);
                        report["Messagetop"] = JToken.FromObject(newData);
                        data[0].dialogpleased = data[0].dialogpleased == "- -" ? "-" : data[0].dialogpleased;
                    }
                    else
                    {
                        data[0].dialogpleased = data[0].dialogpleased == "- -" ? "-" : data[0].dialogpleased;
                    }
                    // Replaces any earlier Message copy with one that carries all changes made to
                    // the rows above.
                    report["Message"] = JToken.FromObject(data);
                }
            }
         



            // The control is read into a local, so the queued task checks the same instance that
            // was current when the report was built.
            var GUI = Chromium;
            // Delivery runs later on a task added to ThreadManage.Instance. If the control has no
            // handle or has been disposed by then, the report is dropped without being delivered.
            ThreadManage.Instance.AddThreadTask(() =>
            {
                if (!GUI.IsHandleCreated)
                    return;

                if (GUI.IsDisposed)
                    return;

                ReportGeted(report);
            });
        }
        public class StatisticMessageItem
        {
            public int vcount{ get; set; }
            public int ocount{ get; set; }
            public int msgcount{ get; set; }
        }
    }
}
