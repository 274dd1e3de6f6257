using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 抖音关键词回复报表
    /// </summary>
    public static class DouYinKeyWordReportHelper
    {
        /// <summary>
        /// 按页面参数取所有关键词回复，写成 Excel 报表(临时目录)，返回文件路径；平台无应答或出错时返回 null
        /// </summary>
        public static string GenerateKeyWord(JArray arr, List<MiniParamItem> parmlist)
        {
            DataTable dt = ToDataTable(Config.Do().DouyinKeyAllWordReply(ToParams(parmlist)));
            if (dt == null)
            {
                return null;
            }
            string file = Path.Combine(Path.GetTempPath(), "douyin_keyword_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".xls");
            return NPOIHelper.DataTableToExcel(dt, file, true) ? file : null;
        }

        /// <summary>
        /// 页面参数转为请求参数(名称 -> 值)
        /// </summary>
        public static Dictionary<string, string> ToParams(List<MiniParamItem> parmlist)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (MiniParamItem item in parmlist)
            {
                dic[item.paramname] = item.paramvalue;
            }
            return dic;
        }

        /// <summary>
        /// 平台应答的 data 列表转为表格；无应答或没有列表时为 null
        /// </summary>
        public static DataTable ToDataTable(string ret)
        {
            if (string.IsNullOrEmpty(ret))
            {
                return null;
            }
            JObject retobj = JsonConvert.DeserializeObject<JObject>(ret);
            if (retobj == null || !(retobj["data"] is JArray))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<DataTable>(retobj["data"].ToString());
        }
    }
}
