/*
 * Handlers that page script calls through the embedded Chromium browser to ask the server whether
 * clue, clue-follow, contact and star actions are allowed, and to export or create records. Each
 * handler reads its first argument as a filter or JSON string. It then queues an async call on a
 * new ApiHelper through Action.BeginInvoke, so the script call returns before the server answers.
 * Check handlers report back by calling a named page function with either an errorMsg object or
 * null, while export and create handlers show an error dialog instead. The two clue exports check
 * permission and ask for a file path on the calling thread before any work is queued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Data;
using WCClient.Code.Helper;
using WCClient.Code.Models;
using WCClient.Code.ORM;

namespace WCClient.Code.JSObjects
{
    public partial class JsSCrmObject : JSObject
    {
        // 检查是否可以创建线索
        private void CheckUploadClue(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Without an argument nothing is queued, so the page's OnCheckUploadClue function is
            // never called for this request.
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                string filter = (string)e.Arguments[0];

                Action invoke = async () =>
                {
                    ExecuteResult r = await new ApiHelper().UploadClueCheck(filter);
                    // Error code 2 is the only result whose message is passed to the page; every
                    // other code reports null.
                    if (r.error == 2)
                    {
                        var d = new { errorMsg = r.msg };
                        this.staticExecuteJsFunction("OnCheckUploadClue", d);
                    }
                    else
                    {
                        this.staticExecuteJsFunction("OnCheckUploadClue", null);
                    }
                };
                // BeginInvoke runs the lambda away from the browser callback, so the handler
                // returns to script at once and the answer arrives later through
                // staticExecuteJsFunction.
                invoke.BeginInvoke(null, null);
            }
        }

        //  检查是否可以上传线索跟进 - 支持批量
        private JToken GroupClueFollowBySeqno(string filter)
        {
            // A null or empty filter skips parsing and ends in a null return rather than an empty
            // array.
            bool repeat = !string.IsNullOrEmpty(filter);

            List<DisplayItem> dis_list = new List<DisplayItem>();
            if (repeat)
            {
                List<ClueFollowItem> list = JsonConvert.DeserializeObject<List<ClueFollowItem>>(filter);

                // Groups entries by seqno: for items with seqno A, B, A the result holds two
                // DisplayItems, index A with two entries and index B with one.
                List<string> keys = list.Select(c => c.seqno).Distinct().ToList();
                foreach (string key in keys)
                {
                    string seqno = key;

                    DisplayItem di = new DisplayItem
                    {
                        index = seqno
                    };
                    // Each group keeps the original ClueFollowItem objects, found by rescanning
                    // the whole list for every key.
                    di.val = list.Where(g => g.seqno == seqno).Select(g => g).ToList();
                    dis_list.Add(di);
                }
            }
            // An empty grouping becomes null, so callers must handle null and not only an empty
            // token.
            return ((dis_list.Count > 0) ? JToken.FromObject(dis_list) : null);
        }

        // 检查是否能上传线索跟进
        private void CheckUploadClueFollow(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Same guard and error-code rule as CheckUploadClue, but the answer goes to
            // OnCheckUploadClueFollow.
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                string filter = (string)e.Arguments[0];
                Action invoke = async () =>
                {
                    ExecuteResult r = await new ApiHelper().UploadClueFollowCheck(filter);
                    if (r.error == 2)
                    {
                        var d = new { errorMsg = r.msg };
                        this.staticExecuteJsFunction("OnCheckUploadClueFollow", d);
                    }
                    else
                    {
                        this.staticExecuteJsFunction("OnCheckUploadClueFollow", null);
                    }
                };
                invoke.BeginInvoke(null, null);
            }
        }

        // 检查是否可以创建外部联系人
        private void CheckCreateConact(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Same pattern again, answering through OnCreateConactCheck.
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                string filter = (string)e.Arguments[0];

                Action invoke = async () =>
                {
                    ExecuteResult r = await new ApiHelper().CreateConactCheck(filter);
                    if (r.error == 2)
                    {
                        var d = new { errorMsg = r.msg };
                        this.staticExecuteJsFunction("OnCreateConactCheck", d);
                    }
                    else
                    {
                        this.staticExecuteJsFunction("OnCreateConactCheck", null);
                    }
                };
                invoke.BeginInvoke(null, null);
            }
        }

        // 检查是否可以标星
        private void CheckStarFollow(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            string filter = (string)e.Arguments[0];

            Action invoke = async () =>
            {
                ExecuteResult r = await new ApiHelper().StarFollowCheck(filter);
                if (r.error == 2)
                {
                    var d = new { errorMsg = r.msg };
                    // This check answers through OnSendConactCheck, so the page must listen on
                    // that name for the star result.
                    this.staticExecuteJsFunction("OnSendConactCheck", d);
                }
                else
                {
                    this.staticExecuteJsFunction("OnSendConactCheck", null);
                }
            };
            invoke.BeginInvoke(null, null);
        }

        private void StartBackgroundTask(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Queues the parameterless method so the script call returns at once; nothing is sent
            // back to the page.
            Action invoke = Ku4mhoMWbIA;
            invoke.BeginInvoke(null, null);
        }

        // 计算页数
        private int GetPageCount(int total, int pageSize)
        {
            int count = 0;
            int result;
            // Either count being zero yields 0, which also keeps the division below from running
            // with a zero divisor.
            if (total == 0 || pageSize == 0)
            {
                result = count;
            }
            else
            {
                // Ceiling division: total 25 with pageSize 10 gives 2 full pages plus remainder 5,
                // so 3; total 20 gives exactly 2.
                count = total / pageSize;
                int remainder = total % pageSize;
                if (remainder == 0)
                {
                    result = count;
                }
                else
                {
                    result = count + 1;
                }
            }
            return result;
        }


        // 导出线索
        private void ExportClue(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            string filename = "";

            // Permission k7 is tested before the arguments, so a user without it sees the tip even
            // when no filter was passed.
            bool donot = (!Config.Permission.Contains(EnumOperatorPermission.k7));
            if (donot)
            {
                // The tip text is run as script in the browser, so Lang.NoPermissionTip must hold
                // runnable JavaScript.
                scrmForm.Browser.ExecuteJavascript("" + Lang.NoPermissionTip + "");
                return;
            }

            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }

            // The dialog is modal and shown before any background work, so cancelling leaves
            // nothing queued and no exporting tip shown.
            SaveFileDialog d = new SaveFileDialog();
            d.Filter = "xls files (*.xls)|*.xls";
            // A generated key is offered as the default file name, which the user may change.
            d.FileName = CommonUtils.generatorRandomKey();

            if (d.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // The chosen path is kept in a local that the lambda captures, since the lambda runs
            // after this method has returned.
            filename = d.FileName;
            scrmForm.Browser.ExecuteJavascript("" + Lang.ExportingTip + "");

            string filter = (string)e.Arguments[0];

            Action invoke = async () =>
            {
                ExecuteResult r = await new ApiHelper().ExportClue(filter, filename);
                if (r.error == 2)
                {
                    Utils.showErrorMsg(r.msg);
                }
                else
                {
                    // The log call runs only when the export did not return error 2, and its own
                    // result is not checked.
                    await new ApiHelper().ExportClueLog(1, null, 2);
                }
            };
            invoke.BeginInvoke(null, null);
        }

        // 导出线索
        private void ExportClueExcel(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            string filename = "";

            // Same steps as ExportClue, down to the same ApiHelper.ExportClue call and log entry.
            bool donot = (!Config.Permission.Contains(EnumOperatorPermission.k7));
            if (donot)
            {
                scrmForm.Browser.ExecuteJavascript("" + Lang.NoPermissionTip + "");
                return;
            }

            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }

            SaveFileDialog d = new SaveFileDialog();
            d.Filter = "xls files (*.xls)|*.xls";
            d.FileName = CommonUtils.generatorRandomKey();

            if (d.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            filename = d.FileName;
            scrmForm.Browser.ExecuteJavascript("" + Lang.ExportingTip + "");

            string filter = (string)e.Arguments[0];

            Action invoke = async () =>
            {
                ExecuteResult r = await new ApiHelper().ExportClue(filter, filename);
                if (r.error == 2)
                {
                    Utils.showErrorMsg(r.msg);
                }
                else
                {
                    await new ApiHelper().ExportClueLog(1, null, 2);
                }
            };
            invoke.BeginInvoke(null, null);
        }

        // 导出线索跟进
        private void ExportClueFollow(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // These exports take no file path from the user and write no log; only error 2 reaches
            // the user, as a dialog.
            string filter = (string)e.Arguments[0];

            Action invoke = async () =>
            {
                ExecuteResult r = await new ApiHelper().ExportClueFollow(filter);
                if (r.error == 2)
                {
                    Utils.showErrorMsg(r.msg);
                }
            };
            invoke.BeginInvoke(null, null);
        }

        // 导出联系人
        private void ExportConact(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            string filter = (string)e.Arguments[0];

            Action invoke = async () =>
            {
                ExecuteResult r = await new ApiHelper().ExportConact(filter);
                if (r.error == 2)
                {
                    Utils.showErrorMsg(r.msg);
                }
            };
            invoke.BeginInvoke(null, null);
        }

        // 客户导出
        private void ExportAccount(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            string filter = (string)e.Arguments[0];
            Action invoke = async () =>
            {
                // Same flow as ExportConact, using the account export call.
                ExecuteResult r = await new ApiHelper().ExportAccount(filter);
                if (r.error == 2)
                {
                    Utils.showErrorMsg(r.msg);
                }
            };
            invoke.BeginInvoke(null, null);
        }
        // 导出全部外部联系人
        private void ExportAllConact(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            string filter = (string)e.Arguments[0];
            Action invoke = async () =>
            {
                ExecuteResult r = await new ApiHelper().ExportAllConact(filter);
                if (r.error == 2)
                {
                    Utils.showErrorMsg(r.msg);
                }
            };
            invoke.BeginInvoke(null, null);
        }
        // 创建线索
        private void CreateClue(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // Parsing happens on the calling thread, so malformed JSON is caught and
                    // logged below before any work is queued.
                    JObject json = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    Action invoke = async () =>
                    {
                        ExecuteResult r = await new ApiHelper().createLead(json);
                        if (r.error == 2)
                        {
                            Utils.showErrorMsg(r.msg);
                        }

                    };
                    invoke.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // The catch covers parsing and queuing only; exceptions raised inside the async
                // lambda happen later, elsewhere, and are not handled here.
                LogHelper.WriteLog("WUKONG-CRM-CreateClue" + ex.ToString());
            }
        }


    }
}
