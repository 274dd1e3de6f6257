// Stand-in for the web server WCClient talks to: the program that runs it.
// mono Server.exe [--port N] [--accounts FILE]   (port 18080 by default, 0 = any free port; accounts.txt beside the exe)
using System;
using System.Threading;

namespace ServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 18080;
            string accounts = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--accounts")
                    accounts = args[i + 1];
                else
                {
                    Console.Error.WriteLine("usage: Server.exe [--port N] [--accounts FILE]");
                    return 2;
                }
            }

            var server = new StandInServer { Log = Console.Out };
            server.Start(port, accounts);
            Console.WriteLine("server stand-in listening on http://127.0.0.1:" + server.Port + "/ accounts " + server.Accounts.File);
            Console.Out.Flush();

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            stopped.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
