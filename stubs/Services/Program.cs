// Stand-in for the outside web services that the site calls (PAN status, the sandbox token, the
// utility API, SMS gateway, WhatsApp, ViciDial's agent API, gift cards ...): one web service on
// 127.0.0.1 (--port, 18090 by default), one path prefix per service, each in its own file. Every
// answer is computed from the request; what must be remembered is kept in memory. Each request is
// written to standard output (run.sh sends it to .run/services.log).
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace ServicesStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string port = "18090";
            for (int i = 0; i + 1 < args.Length; i += 2)
                if (args[i] == "--port") port = args[i + 1];
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = new string[0] });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            var app = builder.Build();
            app.Use(async (context, next) =>
            {
                context.Request.EnableBuffering();
                string body = await ReadBody(context.Request);
                Log(context.Request.Method + " " + context.Request.Path + context.Request.QueryString + (body.Length > 0 ? " " + body : ""));
                await next();
            });
            Sandbox.Map(app);
            Utility.Map(app);
            Sms.Map(app);
            WhatsApp.Map(app);
            ViciDial.Map(app);
            GiftCards.Map(app);
            GstPortal.Map(app);
            Einvoice.Map(app);
            AiExtraction.Map(app);
            TdsReturns.Map(app);
            Mail.Map(app);
            Files.Map(app);
            AiTestData.Map(app);
            Travel.Map(app);
            UtilityChecks.Map(app);
            Flights.Map(app);
            UtilityBills.Map(app);
            Wascript.Map(app);
            MotorInsurance.Map(app);
            Fino.Map(app);
            TravelBilling.Map(app);
            ForexZip.Map(app);
            IpApi.Map(app);
            app.Run();
        }

        public static async Task<string> ReadBody(HttpRequest request)
        {
            request.Body.Position = 0;
            string body = await new StreamReader(request.Body, Encoding.UTF8, false, 1024, true).ReadToEndAsync();
            request.Body.Position = 0;
            return body;
        }

        public static void Log(string line)
        {
            lock (Console.Out) Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + line);
        }
    }
}
