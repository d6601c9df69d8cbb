// Stand-in for the supplier server, which can't be had here: starts UnionServer with its settings
// from the command line and takes its commands from the console.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnionServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int n = 0; n + 1 < args.Length; n += 2)
            {
                options[args[n].TrimStart('-')] = args[n + 1];
            }
            Func<string, string, string> option = (name, fallback) => options.ContainsKey(name) ? options[name] : fallback;
            var server = new Server(
                int.Parse(option("socket-port", "9000")),
                int.Parse(option("http-port", "9001")),
                option("user", "supplier"),
                option("password", "123456"),
                option("version", "4.0.0.0"),
                int.Parse(option("upgrade-type", "0")),
                option("download-url", ""));
            server.Start();
            Console.WriteLine("socket 127.0.0.1:{0}, http http://127.0.0.1:{1}/", server.SocketPort, server.HttpPort);
            Console.WriteLine("commands: consult <goodsName> <num> | supply <goodsName> <num> | logout <code>");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine(server.Command(line));
            }
            // Without a console the server keeps serving until it is stopped.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
