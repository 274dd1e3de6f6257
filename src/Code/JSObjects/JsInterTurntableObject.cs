/*
 * Exposes a turntable activity-list request to page script through a Chromium V8 object that this
 * form-bound class registers. When script calls TT_updateGridData with a JSON string, the handler
 * reads its paging, sorting and filter fields and hands them to GetTurntableActivityList on a
 * background thread, so the script call returns before the list is fetched.
 */
using System;
using System.Text;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.Remote;
using Chromium.Remote.Event;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using WCClient.Forms;


namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 转盘脚本
    /// </summary>

    public partial class JsInterTurntableObject : JSObject
    {
        /// <summary>
        /// Owning interactive form, kept for the lifetime of this script object.
        /// </summary>
        frmInteractive frm;
        /// <summary>
        /// Only TT_updateGridData is registered here, so page script can call no other TT_ name on
        /// this object.
        /// </summary>
        internal JsInterTurntableObject(frmInteractive frm)
        {
            this.frm = frm;

            // 注释掉的函数不绑定：TT_Function1..6、导出、六位码、奖品明细/类型、打印取删、抽奖、中奖人数的处理方法哪里都没有，
            // 其余六个调用的方法(TT_RunBody、Utility.InstantPrinter，窗体的 TT_updateGrid、BindIP、TT_odd_sales_promo_update、
            // TT_GetPrize_User)也哪里都没有，绑定即是编造；那六个处理方法见 JsInterTurntableObject.Unbound.cs(不编译)。活动列表见 TT_updateGridData
            // this.AddFunction("TT_Function1").Execute += TT_Function1;
            // this.AddFunction("TT_Function2").Execute += TT_Function2;
            // this.AddFunction("TT_Function3").Execute += TT_Function3;
            // this.AddFunction("TT_Function4").Execute += TT_Function4;
            // this.AddFunction("TT_Function5").Execute += TT_Function5;
            // this.AddFunction("TT_Function6").Execute += TT_Function6;
            // this.AddFunction("TT_exportExcel").Execute += TT_exportExcel;
            // this.AddFunction("TT_get6Charsecode").Execute += TT_get6Charsecode;
            // this.AddFunction("TT_GetPromo_Prize_Detail").Execute += TT_GetPromo_Prize_Detail;
            // this.AddFunction("TT_Run").Execute += TT_Run;
            // this.AddFunction("TT_GetPrizeType").Execute += TT_GetPrizeType;
            // this.AddFunction("TT_GetAndDel_Print").Execute += TT_GetAndDel_Print;
            // this.AddFunction("TT_odd_draw").Execute += TT_odd_draw;
            // this.AddFunction("TT_getPrize_User_Count").Execute += TT_getPrize_User_Count;
            // this.AddFunction("TT_GetPrize_User").Execute += TT_GetPrize_User;
            // this.AddFunction("TT_getIP").Execute += TT_getIP;
            // this.AddFunction("TT_odd_sales_promo_update").Execute += TT_odd_sales_promo_update;
            this.AddFunction("TT_updateGridData").Execute += TT_updateGridData;
            // this.AddFunction("TT_updateGrid").Execute += TT_updateGrid;
            // this.AddFunction("TT_printPrize").Execute += TT_printPrize;
        }


        /// <summary>
        /// Runs on the browser's V8 callback; any parse or cast failure ends in the catch below
        /// rather than reaching script.
        /// </summary>
        private void TT_updateGridData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call with no arguments is ignored silently.
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;


                // The first argument must be a JSON object string; a JSON array or scalar throws
                // and is logged.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());



               if (data == null) return;


               // A missing or non-numeric num or page throws on this cast and is logged, so no
               // request is made.
               int num = (int)(data[@"num"]);
               int page = (int)(data[@"page"]);
               string sort = (string)(data[@"sort"]);
               string username = (string)(data[@"username"]);
               string tid = (string)(data[@"tid"]);

               // Delegate BeginInvoke queues the fetch on the thread pool; note that username
               // comes before sort in the call.
               new Action(() =>
               {
                   // 窗体上没有 Updatepager：取这四个参数和 tid 的活动列表是 GetTurntableActivityList
                   GetTurntableActivityList(num, page, username, sort, tid);
               }).BeginInvoke(null, null);


                   

            }
            catch (Exception x)
            {
                // Errors are logged with the full exception text, and nothing is returned to
                // script.
                LogError("[TT_updateGridData] [JS->C#] \n" + x.ToString());
            }




        }

    }
}
