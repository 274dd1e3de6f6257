using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;


namespace WCClient.Forms.PublicForm
{
    public partial class frmLogShow : FrmBase
    {
        #region 构造函数
    
        public frmLogShow()
        {
            InitializeComponent();
        }
        #endregion
    }
}
