// Start of the stand-in for the ppdf and EIP servers: PpdfServer.exe PORT USER:PASSWORD[:ACCOUNTID]... or @FILE (one user a line).
using System;
using System.IO;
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
                Console.Error.WriteLine("usage: PpdfServer.exe PORT USER:PASSWORD[:ACCOUNTID]... | @USERSFILE");
                return 2;
            }
            var users = args.Skip(1).SelectMany(a => a.StartsWith("@")
                ? File.ReadAllLines(a.Substring(1)).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
                : new[] { a }).ToList();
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
