// Starts the stand-in for the marketing service (see MarketingService.cs).
using System;
using Microsoft.Extensions.Hosting;

namespace Telrevia.Stubs.MarketingService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = MarketingService.Build(args);
            app.Start();
            Console.WriteLine("Marketing service stand-in listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }
    }
}
