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
        private frmSetting FtdmnGC7bV6;
        private List<SimpleOperatorItem> uLvmnwDkS1K;
        private List<OperatorGroupItem> WPVmnBJcstp;
        private List<RoleItem> gfEmnfo0pLF;

        internal JsOperatorGroupObject(frmSetting frm)
        {
            this.FtdmnGC7bV6 = frm;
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
            if (!FtdmnGC7bV6.IsHandleCreated || FtdmnGC7bV6.IsDisposed)
            {
                return;
            }
            FtdmnGC7bV6.BeginInvoke(new Action(() =>
            {
                if (success)
                {
                    FtdmnGC7bV6.Chromium.ExecuteJavascript("actionResult({error:'false',errmsg:'" + message + "'})");
                    if (!string.IsNullOrEmpty(successScript))
                    {
                        FtdmnGC7bV6.Chromium.Browser.GetFrame("content").ExecuteJavaScript(successScript);
                    }
                }
                else
                {
                    FtdmnGC7bV6.Chromium.ExecuteJavascript("actionResult({error:'true',errmsg:'" + MessageText.Failed() + "'})");
                }
            }));
        }

        //添加分组
        private sealed partial class big
        {
            public JsOperatorGroupObject gmh;
            public JObject result;

            //客服名称为空时同样提交分组
            public void gmi()
            {
                gmj();
            }

            public void gmj()
            {
                try
                {
                    JObject jData;
                    bool success = PostGroup("AddOperatorGroup", result, out jData);
                    gmh.ShowResult(success, success ? "insertOperatorGroupSuccess(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")" : null, MessageText.AddSucceeded());
                }
                catch (Exception ex)
                {
                    LogHelper.Log("AddOperatorGroup error " + ex.ToString());
                }
            }
        }

        //添加客服到默认分组
        private sealed partial class bih
        {
            public big gml;
            public long operatorid;

            public void gmm()
            {
                gml.gmj();
            }
        }

        //导出Excel
        private sealed partial class bil
        {
            public JsOperatorGroupObject gmt;
            public string savefilename;

            public void gmu()
            {
                try
                {
                    Dictionary<string, string> titles = new Dictionary<string, string>();
                    titles.Add("groupid", "groupid");
                    titles.Add("groupname", "groupname");
                    bool success = NPOIHelper.ChartDataSaveToXls(savefilename, gmt.WPVmnBJcstp, titles);
                    gmt.ShowResult(success, null, I18NHelper.ExportSuccessMsg());
                }
                catch (Exception ex)
                {
                    LogHelper.Log("ExportJsonData error " + ex.ToString());
                }
            }
        }

        //删除分组
        private sealed partial class bin
        {
            public JsOperatorGroupObject gmx;
            public JObject result;

            public void gmy()
            {
                try
                {
                    JObject jData;
                    bool success = PostGroup("DelOperatorGroups", result, out jData);
                    gmx.ShowResult(success, "deleteOperatorGroupSuccess(" + JsonConvert.SerializeObject(result, Formatting.None) + ")", MessageText.DeleteSucceeded());
                }
                catch (Exception ex)
                {
                    LogHelper.Log("DelOperatorGroups error " + ex.ToString());
                }
            }
        }

        //加载分组列表的结果
        private sealed partial class bip
        {
            public JsOperatorGroupObject gnb;
            public bool success;
            public JObject jData;

            public void gnc()
            {
                if (success)
                {
                    JObject data = new JObject();
                    data["operators"] = gnb.uLvmnwDkS1K == null ? null : JToken.FromObject(gnb.uLvmnwDkS1K);
                    data["groups"] = gnb.WPVmnBJcstp == null ? null : JToken.FromObject(gnb.WPVmnBJcstp);
                    data["roles"] = gnb.gfEmnfo0pLF == null ? null : JToken.FromObject(gnb.gfEmnfo0pLF);
                    gnb.FtdmnGC7bV6.Chromium.Browser.GetFrame("content").ExecuteJavaScript("setOperatorGroups(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                }
                else
                {
                    gnb.FtdmnGC7bV6.Chromium.ExecuteJavascript("actionResult({error:'true',errmsg:'" + MessageText.LoadFailed() + "'})");
                }
            }
        }
    }
}
