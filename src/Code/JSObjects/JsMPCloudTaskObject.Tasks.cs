using System;
using System.Collections.Generic;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 云任务：添加、列表、删除，以及构造函数绑定而在任何版本中都没有实现的处理
    /// </summary>
    public partial class JsMPCloudTaskObject : JSObject
    {
        /// <summary>
        /// 主调界面
        /// </summary>
        private frmCloudTask frmcloudtask;

        /// <summary>
        /// 添加任务：参数为任务JSON，后台提交服务端后以 MpCloudTask_AddTaskFinish(结果) 回传页面
        /// </summary>
        private void addTask(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    TaskRequestContext context = new TaskRequestContext();
                    context.owner = this;
                    context.act = "add_task";
                    context.callback = "MpCloudTask_AddTaskFinish";
                    context.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (context.data == null)
                    {
                        return;
                    }
                    new Action(context.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Msg.Err(nameof(addTask) + ex.ToString());
            }
        }

        /// <summary>
        /// 任务列表：参数为 {appid, openid, apptype, kind}，后台取得后以 MpCloudTask_GetTaskListFinish(列表) 回传页面
        /// </summary>
        private void getTaskList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length != 0)
                {
                    GetTaskListContext context = new GetTaskListContext();
                    context.owner = this;
                    context.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (context.data == null)
                    {
                        return;
                    }
                    new Action(context.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Msg.Err(nameof(getTaskList) + ex.ToString());
            }
        }

        /// <summary>
        /// 向服务端提交任务请求(添加、删除)，把返回的JSON交给页面的回调
        /// </summary>
        private class TaskRequestContext
        {
            public JObject data;
            public JsMPCloudTaskObject owner;
            public string act;
            public string callback;

            internal void Run()
            {
                try
                {
                    string ret = SynchCommonData.WeChat_Token_HttpRequest(act, data);
                    // 没有Token或返回为空时页面不回调
                    if (string.IsNullOrEmpty(ret))
                    {
                        return;
                    }
                    JObject result = JsonConvert.DeserializeObject(ret) as JObject;
                    if (result == null || !owner.frmcloudtask.IsHandleCreated || owner.frmcloudtask.IsDisposed)
                    {
                        return;
                    }
                    owner.frmcloudtask.BeginInvoke(new Action(() =>
                    {
                        owner.frmcloudtask.Chromium.ExecuteJavascript(callback + "(" + result.ToString(Formatting.None) + ")");
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JsMPCloudTaskObject." + act + ":" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// 从中控服务取得云任务列表(SynchCommonData.GetCloudTask)
        /// </summary>
        private sealed class GetTaskListContext
        {
            public JObject data;
            public JsMPCloudTaskObject owner;

            internal void Run()
            {
                try
                {
                    TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                    if (token == null)
                    {
                        return;
                    }
                    bool success = false;
                    List<DummyCloudTaskItem> list = SynchCommonData.GetCloudTask(token.token, CheckData.Check_String(data["appid"]), CheckData.Check_String(data["openid"]), CheckData.Check_Int(data["apptype"]), CheckData.Check_Int(data["kind"]), ref success);
                    if (!success || !owner.frmcloudtask.IsHandleCreated || owner.frmcloudtask.IsDisposed)
                    {
                        return;
                    }
                    owner.frmcloudtask.BeginInvoke(new Action(() =>
                    {
                        owner.frmcloudtask.Chromium.ExecuteJavascript("MpCloudTask_GetTaskListFinish(" + JsonConvert.SerializeObject(list, Formatting.None) + ")");
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JsMPCloudTaskObject.getTaskList:" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// 删除任务(delTask)：参数为 {id}，回调 MpCloudTask_DelTaskFinish(结果)
        /// </summary>
        private sealed class DelTaskContext : TaskRequestContext
        {
            public DelTaskContext()
            {
                act = "del_task";
                callback = "MpCloudTask_DelTaskFinish";
            }
        }

        #region 构造函数绑定、任何版本中都没有实现的处理(空)

        private void encode(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void getUserMsg(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void getTaskCounts(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void getMPInfo(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void getMPFormat(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void getDBCount(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void getDBFields(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void getMembers(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void getMPList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        private void reload(object sender, CfrV8HandlerExecuteEventArgs e)
        {
        }

        // 以下为已有处理(发送、保存、编辑、预览、图文、任务信息)在后台运行的内容，任何版本中都没有实现

        private sealed class SendTaskContext
        {
            public JObject data;
            public JsMPCloudTaskObject owner;

            internal void Run()
            {
            }
        }

        private sealed class SaveTaskContext
        {
            public JObject data;
            public JsMPCloudTaskObject owner;

            internal void Run()
            {
            }
        }

        private sealed class EditTaskContext
        {
            public frmMassLabel frm;
            public JsMPCloudTaskObject owner;

            internal void Run()
            {
            }
        }

        private sealed class EditMPTemplateContext
        {
            public JObject data;
            public frmMPTemplate frmmp;
            public JsMPCloudTaskObject owner;

            internal void Run()
            {
            }
        }

        private sealed class PreviewContext
        {
            public JObject data;
            public JsMPCloudTaskObject owner;

            internal void Run()
            {
            }
        }

        private sealed class GetMassImageTextContext
        {
            public JObject data;
            public JsMPCloudTaskObject owner;

            internal void Run()
            {
            }
        }

        private sealed class GetTaskInfoContext
        {
            public JObject data;
            public JsMPCloudTaskObject owner;

            internal void Run()
            {
            }
        }

        #endregion
    }
}
