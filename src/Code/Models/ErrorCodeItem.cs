/*
 * Plain data holder pairing a string code with tip and other text.
 */
namespace WCClient.Code.Models
{
    public class ErrorCodeItem
    {
        public string code { get; set; }
        public string tip { get; set; }
        public string other { get; set; }
    }
}
