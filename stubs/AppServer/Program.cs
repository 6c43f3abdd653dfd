// Stand-in for the application server behind IKBiCargoWCF: it serves the contract over net.tcp on
// 127.0.0.1 with a plain service, so that KBiCargo's calls can run here.
using System;
using System.Threading;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            NetTcpHost host = new NetTcpHost(int.Parse(args[0]));
            host.Start();
            Console.WriteLine("AppServer listening on 127.0.0.1:" + host.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
