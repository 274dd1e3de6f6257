using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using XMLHelper = WCClient.Code.Common.XMLHelper;
using System.Web;

namespace WCClient.Code.WeiXin.Services {
  public partial class ChatContext

  {
  }

}
