using Net.HtmlUI;
using WCClient.Code.JSObjects;

namespace WCClient.Forms
{
    /// <summary>
    /// 公众号素材选择窗口：启动（构造函数）
    /// </summary>
    public partial class frmMPMaterial : WinFormium
    {
        public frmMPMaterial()
        {
            InitializeComponent();
            this.LoadHandler.OnLoadEnd += OnLoadEnd;
            // 页面取素材列表、详情并回传所选素材
            this.GlobalObject.AddObject("jsMPMaterialObject", new JsMPMaterialObject(this));
        }
    }
}
