// Stands in for the app's server when started alone: `dotnet run --project stubs/Backend -- 5080`.
using Microsoft.Extensions.Hosting;
using System;

namespace IxvoNix.Backend
{
    public static class Program
    {
        public const int DefaultPort = 5080;

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
            var app = BackendServer.Start(port);
            Console.WriteLine($"IxvoNix backend on http://127.0.0.1:{port} (Ctrl+C stops it)");
            app.WaitForShutdownAsync().GetAwaiter().GetResult();
        }
    }
}
