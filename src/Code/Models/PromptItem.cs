/*
 * Plain data holder pairing a prompt string with a url, hash, name and checkpname, all unset until
 * assigned.
 */
namespace WCClient.Code.Models
{
    public class PromptItem
    {
        public string prompt { get; set; }
        public string url { get; set; }

        public string hash { get; set; }

        public string name { get; set; }

        public string checkpname { get; set; }
    }
}
