/*
 * Holds one snapshot of values for state synchronization between client and server. The integer
 * properties hold counts of untreated or unread items and other status values, and the string
 * properties hold further per-topic values. The class has no logic of its own.
 */
namespace WCClient.Code.Models
{
    /// <summary>
    /// 选项状态同步项，客户端向服务端申请选项状态提醒的项目；
    /// </summary>
    public class StateSynchItem
    {
        /// <summary>
        /// 未处理聊天数量
        /// </summary>
        public int untreatedlm { set; get; }

        /// <summary>
        /// 未处理留言数量
        /// </summary>
        public int untreatedwo { set; get; }

        /// <summary>
        /// 未处理应答留言数量
        /// </summary>
        public int untreatedawo { set; get; }

        /// <summary>
        /// 未读通知数量
        /// </summary>
        public int unreadnotifi { set; get; }

        /// <summary>
        /// 失效的服务用户姓名
        /// </summary>
        public int unsafename { set; get; }

        /// <summary>
        /// 失效的服务用户密码
        /// </summary>
        public int unsafepwd { set; get; }

        /// <summary>
        /// 请修改您的密码
        /// </summary>
        public int changepwd { set; get; }
        /// <summary>
        /// These string properties stay null until assigned, because neither an initializer nor the
        /// constructor sets them.
        /// </summary>
        public string Worker { set; get; }
        public string Visitor { set; get; }
        public string ACD { set; get; }
        public string LM { set; get; }
        public string Oper { set; get; }
        public string Update { set; get; }
        public string Group { set; get; }
        public string Task { set; get; }
        public string Wappush { set; get; }

        /// <summary>
        /// Leaves every integer at zero and every string at null.
        /// </summary>
        public StateSynchItem()
        {
        }
    }
}
