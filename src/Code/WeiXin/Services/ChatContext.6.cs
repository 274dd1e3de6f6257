using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Core.GlobalEventHandler;
using WCClient.Code.DBHelper;
using WCClient.Code.Model;
using WCClient.Code.Util.Encrypt;
using WCClient.Code.Util.Http;
using WCClient.Code.WeChat.Mode.SyncCheckOut;
using WCClient.Code.WeiXin.DBTables;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Resources;
using ChatTable = WCClient.Code.WeiXin.DBTables.ChatTable;
using XMLHelper = WCClient.Code.Common.XMLHelper;
using System.Web;

namespace WCClient.Code.WeiXin.Services {
  public partial class ChatContext

  {
  }

}
