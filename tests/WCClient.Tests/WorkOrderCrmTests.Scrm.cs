using System.IO;
using Net.HtmlUI;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    public partial class WorkOrderCrmTests
    {
        // 导出线索：选好文件后取回自己的线索写成 Excel，页面提示导出成功；没有线索时提示无数据、不写文件
        [Theory]
        [InlineData(true, "showTipBox('ExportSuccessMsg')")]
        [InlineData(false, "showTipBox('NoDataWarningMsg')")]
        public void ScrmCluesExported(bool saved, string tip)
        {
            string file = Path.Combine(dir, "clues.xls");
            using (frmSCRM frm = OpenSCRM())
            {
                if (saved)
                {
                    JSRegistry.Call(frm, "jsSCrmObject.u_SCRMDataObjectSubmitFromJS", "{\"name\":\"clue1\",\"phone\":\"13800000000\",\"operatorid\":\"1\"}");
                    Assert.NotNull(WaitForScript(frm, "CallBackDataObjectSubmitFromJS("));
                }
                StartTests.AnswerSaveDialog(file);
                JSRegistry.Call(frm, "jsSCrmObject.ExportClues", "{\"state\":\"0\"}");
                Assert.True(WaitForScript(frm, tip) != null, string.Join("\n", JSRegistry.Scripts(frm)));
                Assert.Equal(saved, File.Exists(file));
            }
        }
    }
}
