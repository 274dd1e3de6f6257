// Stand-in for the WeChat web platform (QR login, contact list, message sync, send) that the personal WeChat link
// in src/Code/WeiXin calls. Run alone: prints the base address to point WeiXin's HttpService hosts at.
using System;

namespace WeiXinStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (WeiXinServer server = new WeiXinServer())
            {
                server.Start();
                Console.WriteLine(server.BaseUrl);
                Console.ReadLine();
            }
        }
    }
}
