/*
 * Holds one parameter record: id, name, value, extra text, op and seq.
 */
namespace WCClient.Code.Models
{
    public class MiniParamItem
    {
        public MiniParamItem()
        {
            seq = 0;
            // op starts empty rather than null, while paramname, paramvalue and paramother stay
            // null until set.
            op = string.Empty;
        }

        public long id { get; set; }
        public string paramname { get; set; }
        public string paramvalue { get; set; }
        public string paramother { get; set; }
        public string op { get; set; }
        public int seq { get; set; }
    }
}
