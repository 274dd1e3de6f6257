using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 设置的 客服分组：构造函数与各处理方法的后台任务
    /// </summary>
    public partial class JsOperatorGroupObject : JSObject
    {
        private frmSetting settingForm;
        private List<SimpleOperatorItem> operatorList;
        private List<OperatorGroupItem> operatorGroupList;
        private List<RoleItem> roleList;

        internal JsOperatorGroupObject(frmSetting frm)
        {
            this.settingForm = frm;
            this.AddFunction("AddOperatorGroup").Execute += AddOperatorGroup;
            this.AddFunction("GetOperatorGroups").Execute += GetOperatorGroups;
            this.AddFunction("DelOperatorGroups").Execute += DelOperatorGroups;
            this.AddFunction("ExportJsonData").Execute += ExportJsonData;
        }

        //服务器地址
        private static string GroupUrl()
        {
            return Config.ServerURL + "" + Config.AccountID.ToString() + "&r=" + DateTime.Now.Ticks.ToString();
        }

        //提交分组数据，返回是否成功及服务器返回的数据
        private static bool PostGroup(string act, JObject data, out JObject jData)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            foreach (var item in data.Properties())
            {
                param.Add(item.Name, item.Value.ToString());
            }
            string response = RequestCommon.HttpGetData(GroupUrl(), act, param);
            jData = null;
            if (string.Compare("", response) == 0)
            {
                return false;
            }
            jData = JsonConvert.DeserializeObject(response) as JObject;
            return !CheckData.Check_Bool(jData["error"]);
        }

        //把结果告诉页面
        private void ShowResult(bool success, string successScript, string message)
        {
            //执行操作每次都检查网页是否已经去除或防止关闭导致的窗体释放后的异常
            if (!settingForm.IsHandleCreated || settingForm.IsDisposed)
            {
                return;
            }
            settingForm.BeginInvoke(new Action(() =>
            {
                if (success)
                {
                    settingForm.Chromium.ExecuteJavascript("actionResult({error:'false',errmsg:'" + message + "'})");
                    if (!string.IsNullOrEmpty(successScript))
                    {
                        settingForm.Chromium.Browser.GetFrame("content").ExecuteJavaScript(successScript);
                    }
                }
                else
                {
                    settingForm.Chromium.ExecuteJavascript("actionResult({error:'true',errmsg:'" + MessageText.Failed() + "'})");
                }
            }));
        }

        //添加分组
        private sealed partial class AddGroupTask
        {
            public JsOperatorGroupObject owner;
            public JObject result;

            //客服名称为空时同样提交分组
            public void RunWithEmptyName()
            {
                Run();
            }

            public void Run()
            {
                try
                {
                    JObject jData;
                    bool success = PostGroup("AddOperatorGroup", result, out jData);
                    owner.ShowResult(success, success ? "insertOperatorGroupSuccess(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")" : null, MessageText.AddSucceeded());
                }
                catch (Exception ex)
                {
                    LogHelper.Log("AddOperatorGroup error " + ex.ToString());
                }
            }
        }

        //添加客服到默认分组
        private sealed partial class DefaultGroupTask
        {
            public AddGroupTask addTask;
            public long operatorid;

            public void Run()
            {
                addTask.Run();
            }
        }

        //导出Excel
        private sealed partial class ExportTask
        {
            public JsOperatorGroupObject owner;
            public string savefilename;

            public void Run()
            {
                try
                {
                    Dictionary<string, string> titles = new Dictionary<string, string>();
                    titles.Add("groupid", "groupid");
                    titles.Add("groupname", "groupname");
                    bool success = NPOIHelper.ChartDataSaveToXls(savefilename, owner.operatorGroupList, titles);
                    owner.ShowResult(success, null, I18NHelper.ExportSuccessMsg());
                }
                catch (Exception ex)
                {
                    LogHelper.Log("ExportJsonData error " + ex.ToString());
                }
            }
        }

        //删除分组
        private sealed partial class DeleteGroupTask
        {
            public JsOperatorGroupObject owner;
            public JObject result;

            public void Run()
            {
                try
                {
                    JObject jData;
                    bool success = PostGroup("DelOperatorGroups", result, out jData);
                    owner.ShowResult(success, "deleteOperatorGroupSuccess(" + JsonConvert.SerializeObject(result, Formatting.None) + ")", MessageText.DeleteSucceeded());
                }
                catch (Exception ex)
                {
                    LogHelper.Log("DelOperatorGroups error " + ex.ToString());
                }
            }
        }

        //加载分组列表的结果
        private sealed partial class LoadGroupsResult
        {
            public JsOperatorGroupObject owner;
            public bool success;
            public JObject jData;

            public void Show()
            {
                if (success)
                {
                    JObject data = new JObject();
                    data["operators"] = owner.operatorList == null ? null : JToken.FromObject(owner.operatorList);
                    data["groups"] = owner.operatorGroupList == null ? null : JToken.FromObject(owner.operatorGroupList);
                    data["roles"] = owner.roleList == null ? null : JToken.FromObject(owner.roleList);
                    owner.settingForm.Chromium.Browser.GetFrame("content").ExecuteJavaScript("setOperatorGroups(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                }
                else
                {
                    owner.settingForm.Chromium.ExecuteJavascript("actionResult({error:'true',errmsg:'" + MessageText.LoadFailed() + "'})");
                }
            }
        }
    }
}
