/*
 * Plain data record holding an id, integer kind, state and mmode values, and string fields for
 * operators, keywords, operatornames and filters; it has no logic.
 */
namespace WCClient.Code.Models
{
    public class ChatDisItem
    {
        public long id { get; set; }
        public int kind { get; set; }
        public string operators { get; set; }
        public string keywords { get; set; }
        public int state { get; set; }
        public string operatornames { get; set; }
        public string filters { get; set; }
        public int mmode { get; set; }
        public ChatDisItem()
        {
        }
    }
}
