// Start of the stand-in for the ppdf and EIP servers: PpdfServer.exe PORT USER:PASSWORD[:ACCOUNTID]...
using System;
using System.Linq;
using System.Threading;

namespace Brisalia.Stubs.PpdfServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: PpdfServer.exe PORT USER:PASSWORD[:ACCOUNTID]...");
                return 2;
            }
            var users = args.Skip(1).ToList();
            using (var server = new PpdfServer(port, users))
            {
                server.Start();
                Console.WriteLine("ppdf/EIP stand-in listening on " + server.BaseUri);
                foreach (var user in users)
                {
                    var name = user.Split(':')[0];
                    Console.WriteLine("  user " + name + ", account " + server.AccountOf(name));
                }
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
