// Stand-in for the cloud API server: starts it on this machine (default http://127.0.0.1:5080/,
// the client's default address) until Enter is pressed.
using System;
using System.Threading;

namespace CloudServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            using (var server = new CloudApiServer(prefix))
            {
                server.Start();
                Console.WriteLine("Cloud API stand-in listening on " + prefix + " (Enter stops it)");
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
