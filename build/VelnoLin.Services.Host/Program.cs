using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace VelnoLin.Services.Host
{
    /// <summary>
    /// The server's service process: serves the REST app services, the data services and the WCF services to the clients
    /// until it is stopped (Ctrl+C).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Relative paths of the settings (the SQLite file, the media share) are read from the program's folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            using (var server = new ServerProgram())
            {
                Console.WriteLine("Serving the app services at " + string.Join(", ", server.Hosting.Prefixes.Take(3)));
                Console.WriteLine("Serving the data services at " + server.Hosting.Prefixes[3]);
                Console.WriteLine("Serving the WCF services at " + string.Join(", ", server.Hosting.ServiceAddresses.Distinct()));
                Console.WriteLine("Press Ctrl+C to stop.");

                var stopped = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stopped.Set();
                };
                stopped.Wait();
            }

            return 0;
        }
    }
}
