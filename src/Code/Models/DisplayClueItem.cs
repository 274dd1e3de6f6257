/*
 * Holds eight public string properties for one displayed entry, with no logic or validation.
 */
namespace WCClient.Code.Models
{
    public class DisplayClueItem
    {
        public string name { get; set; }

        public string phone { get; set; }

        public string state { get; set; }

        public string owner { get; set; }

        public string channel { get; set; }

        public string link { get; set; }

        /// <summary>
        /// The creation time is kept as text, not parsed into a date.
        /// </summary>
        public string createtime { get; set; }

        public string address { get; set; }
    }
}
