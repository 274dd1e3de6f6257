// Stand-in for the WeChat web platform (QR login, contact list, message sync, send) that the personal WeChat link
// in src/Code/WeiXin calls. Run alone: mono WeiXinServer.exe [--port N] (0 = any free port) prints the base address to
// point WeiXin's HttpService hosts at (the WeiXinHost setting) and writes each request it answers; Ctrl-C stops it.
using System;
using System.Threading;

namespace WeiXinStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            if (args.Length == 2 && args[0] == "--port")
            {
                port = int.Parse(args[1]);
            }
            else if (args.Length != 0)
            {
                Console.Error.WriteLine("usage: WeiXinServer.exe [--port N]");
                return 2;
            }
            using (WeiXinServer server = new WeiXinServer { Log = Console.Out })
            {
                server.Start(port);
                Console.WriteLine(server.BaseUrl);
                Console.Out.Flush();
                ManualResetEvent stopped = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) =>
                {
                    e.Cancel = true;
                    stopped.Set();
                };
                stopped.WaitOne();
            }
            return 0;
        }
    }
}
