// Stands in for the WebViewer service's host process: serves WebViewerServer on 127.0.0.1 until Ctrl-C.
using System;
using System.Threading;

namespace Brisalia.Stubs.WebViewerServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: WebViewerServer.exe PORT API-KEY");
                return 2;
            }

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using (var server = new WebViewerServer(port, args[1]))
            {
                server.Start();
                Console.WriteLine("WebViewer stand-in listening on " + server.BaseUri + " (Ctrl-C stops it)");
                stop.WaitOne();
            }
            return 0;
        }
    }
}
