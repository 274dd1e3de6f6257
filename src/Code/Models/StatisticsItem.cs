/*
 * Holds one row of statistics as a plain property bag with public get and set on every member and
 * no logic, so nothing checks or relates the values.
 */
namespace WCClient.Code.Models
{
    public class StatisticsItem
    {
        public string time { get; set; }
        public string searchkey { get; set; }

        public string source { get; set; }

        public int visitorcount { get; set; }
        
        public int visitcount { get; set; }

        public int pagecount { get; set; }

        /// <summary>
        /// The only fractional field, stored as given rather than computed here from the counts.
        /// </summary>
        public double avgpagecount { get; set; }

        public int chatcount { get; set; }

        public int validchat { get; set; }

        /// <summary>
        /// Rates are kept as strings, not numbers, so callers must parse them before doing
        /// arithmetic or comparisons.
        /// </summary>
        public string chatrate { get; set; }

        public string validrate { get; set; }

        public int msgcount { get; set; }

        public int scorecount { get; set; }

        public string scorerate { get; set; }

        public int scoregood { get; set; }

        public int scoregeneral { get; set; }
        
        public int scorebad { get; set; }

        public int invalidcount { get; set; }

        public int generalcount { get; set; }

        public int goodcount { get; set; }

        public int bestcount { get; set; }

        public int jumpcount { get; set; }

        public string jumprate { get; set; }

        public int vcount { get; set; }

        public int ocount { get; set; }

        public int ipcount { get; set; }

        public int customcount { get; set; }

        public string customrate { get; set; }

    }
}
