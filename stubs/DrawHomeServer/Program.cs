// Stand-in for the app's web server: starts it and prints each request's action until Ctrl+C or stdin closes.
using System;
using System.IO;
using System.Threading;

namespace DrawHomeServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : int.TryParse(Environment.GetEnvironmentVariable("DRAWHOME_PORT"), out int p) ? p : 5080;
            string data = Environment.GetEnvironmentVariable("DRAWHOME_SERVER_DATA");
            if (string.IsNullOrEmpty(data))
            {
                string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                data = Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, "DrawHomeServer");
            }
            Server server = new Server { Log = a => Console.WriteLine(a) };
            server.Start(port, data);
            Console.WriteLine("DrawHomeServer " + server.Url + " data " + data);
            ManualResetEventSlim done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
            done.Wait();
            server.Stop();
        }
    }
}
