using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Web;

using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ThoughtWorks.QRCode.Codec;

using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Forms
{
  /// <summary>
  /// 主窗体: 访客列表
  /// </summary>
  public partial class frmMain : Formium
  {

    /// <summary>
    /// 拒绝访客聊天
    /// </summary>
    /// <param name="visitorid">访客编号</param>
    public void RefuseChat(string visitorid)
    {
      // The catch below only covers the lookup and status check; anything thrown inside the
      // BeginInvoke delegate stays on the worker thread and is not logged here.
      try
      {
        var session = SessionCacheManager.GetCacheModel<SessionItem>(Config.SessionFormat(visitorid), string.Empty);

        if (session == null)
        {
          MsgHelper.AppendLog(this.GetScriptClient(), $"访客 {visitorid} 不存在！");
          return;
        }

        // Refusal applies only to a visitor still waiting for assignment. For any other status
        // this returns without logging, and the session is left unchanged.
        if ((EnumAcceptStatus)session.acceptStatus != EnumAcceptStatus.当前外线呼入等待分配)
        {
          return;
        }

        new Action(() =>
        {
          // The new status is saved before the visitor is notified, so a later lookup already sees
          // the refusal.
          session.AcceptStatus = EnumAcceptStatus.拒绝访问;
          SessionCacheManager.Save(session);

          // 通知客户
          MsgHelper.SendMessageToClient(session, $"访客 {visitorid} 通知拒绝聊天！");
        }).BeginInvoke(null, null);
      }
      catch (Exception ex)
      {
        LoopHandler.ThreadError($"【拒绝访客聊天】错误 {ex.ToString()}");
      }
    }

    /// <summary>
    /// 邀请访客聊天
    /// </summary>
    /// <param name="visitorid">访客编号</param>
    public void InviteChat(string visitorid)
    {
      try
      {
        var session = SessionCacheManager.GetCacheModel<SessionItem>(Config.SessionFormat(visitorid), string.Empty);

        if (session == null)
        {
          MsgHelper.AppendLog(this.GetScriptClient(), $"访客 {visitorid} 不存在！");
          return;
        }

        new Action(() =>
        {
          // Unlike RefuseChat, this status check runs on the worker thread, so the rejection is
          // only logged and the caller gets no sign of it.
          if ((EnumAcceptStatus)session.acceptStatus != EnumAcceptStatus.当前外线呼入等待分配)
          {
            MsgHelper.AppendLog(this.GetScriptClient(), $"【邀请访客聊天】访客状态不是呼入等待状态！");
            return;
          }

          session.AcceptStatus = EnumAcceptStatus.会话过程中;
          SessionCacheManager.Save(session);

          // 通知客户
          MsgHelper.SendMessageToClient(session, $"访客 {visitorid} 通知开始聊天！");
          // 通知客户开始消息服务
          MsgHelper.SendMessageToClient(session, $"{session.machineID}|started");
        }).BeginInvoke(null, null);
      }
      catch (Exception ex)
      {
        LoopHandler.ThreadError($"【邀请访客聊天】错误 {ex.ToString()}");
      }
    }

    /// <summary>
    /// 直接聊天
    /// </summary>
    /// <param name="visitorid">访客编号</param>
    public void DirectChat(string visitorid)
    {
      try
      {
        var session = SessionCacheManager.GetCacheModel<SessionItem>(Config.SessionFormat(visitorid), string.Empty);

        if (session == null)
        {
          MsgHelper.AppendLog(this.GetScriptClient(), $"访客 {visitorid} 不存在！");
          return;
        }

        // There is no status check here, so any existing session is moved to in session, whatever
        // its current status.
        new Action(() =>
        {
          session.AcceptStatus = EnumAcceptStatus.会话过程中;
          SessionCacheManager.Save(session);

          // 通知客户
          MsgHelper.SendMessageToClient(session, $"访客 {visitorid} 通知开始聊天！");
          // 通知客户开始消息服务
          MsgHelper.SendMessageToClient(session, $"{session.machineID}|started");
        }).BeginInvoke(null, null);
      }
      catch (Exception ex)
      {
        LoopHandler.ThreadError($"【直接聊天】错误 {ex.ToString()}");
      }
    }

    /// <summary>
    /// 开始访客聊天
    /// </summary>
    /// <param name="session">请求会话</param>
    private void BeginChat(SessionItem session)
    {
      Action scriptInvoke = () => 
      {
        try
        {
          this.GetScriptClient().Chat.start(session.visitorID);
        }
        catch (Exception ex)
        {
          MsgHelper.AppendLog(this.GetScriptClient(), $"进线开始，与访客建立聊天异常 {ex.ToString()}");
        }
      };
      // The script call runs on a worker thread, and its failures are only written to the script
      // log.
      scriptInvoke.BeginInvoke(null, null);
    }

    /// <summary>
    /// 保存客属性
    /// </summary>
    /// <param name="data">客属性数据</param>
    public void SaveCustomInfo(JObject data)
    {
      try
      {
        // 检查
        if (data == null)
        {
          return;
        }

        // A missing key gives null here. Tag fields are read only when "tagcont" is present;
        // otherwise tagid stays 0 and tagact stays empty.
        var visitorid = (string)data["visitorid"];
        var column = (string)data["column"];
        var value = (string)data["value"];
        var tagact = string.Empty;
        long tagid = 0L;

        if (data["tagcont"] != null)
        {
          tagact = (string)data["tagcont"];
          tagid = Convert.ToInt64(data["tag"]);
        }

        new Action(() => 
        {
          // 保存消息到列表
          using (var dbHelper = new DbAccessHelper(Config.DbFile))
          {
            var tagname = dbHelper.GetTagName(tagid);

            if (tagact == null)
            {
              tagact = string.Empty;
            }
            // This strips one pair of surrounding quotes, e.g. "\"VIP\"" becomes "VIP".
            if (tagact.TrimStart().StartsWith("\"") && tagact.TrimEnd().EndsWith("\""))
            {
              tagact = tagact.Substring(1, tagact.Length - 2);
            }

            tagact = dbHelper.GetTagValue(tagid, tagact);

            var session = SessionCacheManager.GetCacheModel<SessionItem>(Config.SessionFormat(visitorid), "");
            if (session == null)
            {
              MsgHelper.AppendLog(this.GetScriptClient(), $"访客 {visitorid} 不存在！");
              return;
            }
            session.lastTagID = tagid;

            SessionCacheManager.Save(session);

            // 保存属性标记
            dbHelper.InsertVisitAction(new VisitAction_Item()
            {
              VisitID = session.VisitID,
              ActKind = EnumActKind.插入属性,
              ActClass = EnumActClass.坐席工号,
              Actor = session.contactsID,
              ActTime = DateTime.Now,
              Column = column,
              Value = value,
              Sets = $"{tagid}|{tagname}|{tagact}"
            });
          }
        }).BeginInvoke(null, null);
      }
      catch (Exception ex)
      {
        LoopHandler.ThreadError($"【接收客户属性保存】异常 {ex.ToString()}");
      }
    }
    /// <summary>
    /// 保存微信客户属性
    /// </summary>
    /// <param name="data">客属性数据</param>
    public void SaveWeChatCustomInfo(JObject data)
    {
      try
      {
        // 检查
        if (data == null)
        {
          return;
        }

        var visitorid = data["visitorid"].ToString();

        // visitorid is expected as "context|user". The user part is vs[1], so the value must
        // contain a '|'.
        var vs = visitorid.Split(new char[]{'|'});
        var vs1 = vs[0];
        var vs2 = vs[1];

        var chatContext = ChatContext.GetContext(vs1);

        // If the chat context or WeChat user is unknown, this returns silently and nothing is
        // saved.
        if (chatContext == null)
        {
          return;
        }

        var wxuser = chatContext.GetUser(vs2) as WXUser;

        if (wxuser == null)
        {
          return;
        }

        var column = (string)data["column"];
        var value = (string)data["value"];
        var tagact = string.Empty;
        long tagid = 0L;

        if (data["tagcont"] != null)
        {
          tagact = (string)data["tagcont"];
          tagid = Convert.ToInt64(data["tag"]);
        }

        new Action(() =>
        {
          // 保存消息到列表
          using (var dbHelper = new DbAccessHelper(Config.DbFile))
          {
            // tagact 含有 /r /n 需要去掉
            tagact = tagact.TrimEnd('\r', '\n');


            if (tagact.TrimStart().StartsWith("\"") && tagact.TrimEnd().EndsWith("\""))
            {
              tagact = tagact.Substring(1, tagact.Length - 2);
            }

            tagact = dbHelper.GetTagValue(tagid, tagact);

            // The action value is stored as "column|tagact".
            wxuser.SaveAction(EnumActKind.插入属性, $"{column}|{tagact}", EnumActClass.坐席工号, this.Session.SerialNumber);
          }
        }).BeginInvoke(null, null);
      }
      catch (Exception ex)
      {
        LoopHandler.ThreadError($"【接收客户属性保存】异常 {ex.ToString()}");
      }
    }
    #region 文件上传下载

    /// <summary>
    /// 通用文件处理
    /// </summary>
    /// <param name="url">下载的 url</param>
    /// <param name="name">下载回来的文件名称</param>
    /// <param name="accessway">访问的方式</param>
    public void Download(string url, string name, int accessway)
    {
      try
      {
        // Anything that is not an http(s) URL is treated as a server file id and built into a
        // download URL, with the file name URL-encoded.
        if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
            !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
          // 认定为文件标识符
          url = string.Concat(new object[] {
            Config.ServerURL,
            "/file/download?id=",
            url,
            "&name=",
            HttpUtility.UrlEncode(name),
            "&accountid=",
            Config.AccountID,
            "&sid=",
            Config.SID,
            "&operatorid=",
            Config.OperatorID
          });
        }

        Uri target;
        // Only absolute http or https URLs reach Process.Start, which hands them to the shell's
        // default handler.
        if (!Uri.TryCreate(url, UriKind.Absolute, out target) ||
            (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
        {
          LoopHandler.ThreadError($"【文件下载】无效地址 {url}");
          return;
        }

        // 下载函数
        Process.Start(target.AbsoluteUri);
      }
      catch (Exception ex)
      {
        LoopHandler.ThreadError($"【文件下载】异常 {ex.ToString()}");
      }
    }

    /// <summary>
    /// 向客户端发送图片
    /// </summary>
    public void SendImage(string visitorid)
    {
      var session = SessionCacheManager.GetCacheModel<SessionItem>(Config.SessionFormat(visitorid), "");

      if (session == null)
      {
        MsgHelper.AppendLog(this.GetScriptClient(), $"访客 {visitorid} 不存在！");
        return;
      }

      // For these status combinations this returns without any message.
      if (session.acceptStatus == 0 && (session.sessionStatus == 0 || session.sessionStatus == 1))
      {
        return;
      }

      var cfile = new OpenFileDialog();
      cfile.Filter = "图片文件|*.jpg;*.jpeg;*.png;*.gif;*.bmp";
      cfile.Multiselect = true;

      if (cfile.ShowDialog() != DialogResult.OK || cfile.FileNames.Length == 0)
      {
        return;
      }

      var uploads = cfile.FileNames;

      // At most 5 images are allowed; a larger selection rejects the whole batch.
      if (uploads.Length > 5)
      {
        MessageBox.Show(this, "发送图片: 一次最多发送 5 张图片！");
        return;
      }

      // Every size is checked before anything is sent, so one oversized file cancels the whole
      // batch.
      foreach (var path in uploads)
      {
        if (new FileInfo(path).Length > Config.Send_Pic_Size_Max)
        {
          MessageBox.Show(this, "发送图片: 图片文件过大！");
          return;
        }
      }

      new Action(() =>
      {
        foreach (var path in uploads)
        {
          // Each image has its own try, so one failure does not stop the rest. The action is
          // logged before the visitor is notified.
          try
          {
            // add action log
            using (var dbHelper = new DbAccessHelper(Config.DbFile))
            {
              dbHelper.InsertVisitAction(new VisitAction_Item()
              {
                VisitID = session.VisitID,
                ActKind = EnumActKind.图片发送,
                ActClass = EnumActClass.坐席工号,
                Actor = session.contactsID,
                ActTime = DateTime.Now,
                Value = path
              });
            }

            this.notifyVisitorDoc(visitorid, path);
          }
          catch (Exception ex)
          {
            LoopHandler.ThreadError($"保存(发送)图片异常 {ex.ToString()}");
          }
        }
      }).BeginInvoke(null, null);
    }
    #endregion
  }
}
