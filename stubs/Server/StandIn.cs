// Stand-in for the travel service prod-api.example: starting it, in the test process or as a program.
namespace TravelService
{
    /// <summary>
    /// Hosts the stand-in. Tests call Start in their own process; `dotnet Server.dll` runs Program.Main.
    /// </summary>
    public static class StandIn
    {
        /// <summary>
        /// Starts a fresh stand-in, seeded anew, on url (for https the certificate comes from SSL_CERT_FILE) and
        /// returns once it listens. With port 0 the bound port is in the returned app's Urls.
        /// </summary>
        public static WebApplication Start(string url)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            if (url.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
            {
                var certificate = Store.Certificate();
                builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(h => h.ServerCertificate = certificate));
            }
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            Store store = new Store();
            builder.Services.AddSingleton(store);
            WebApplication app = builder.Build();
            Routes.Map(app, store);
            app.Lifetime.ApplicationStopped.Register(() =>
            {
                lock (Store.Live)
                {
                    Store.Live.Remove(store);
                }
            });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        /// <summary>
        /// The store of a started stand-in, to look at what it kept (Store.Kept).
        /// </summary>
        public static Store StoreOf(WebApplication app) => app.Services.GetRequiredService<Store>();

        /// <summary>
        /// For tests only (no call reaches it): makes every running stand-in answer the traveller's subscription
        /// as paid, every service enabled until validTo (a year from today when null), or as unpaid again.
        /// </summary>
        public static void SetSubscription(string travellerGuid, bool paid, DateTime? validTo = null)
        {
            lock (Store.Live)
            {
                foreach (Store s in Store.Live)
                {
                    lock (s)
                    {
                        s.Subscriptions[travellerGuid] = Store.Plan(travellerGuid, paid, validTo);
                    }
                }
            }
        }
    }

    /// <summary>
    /// `dotnet Server.dll [--urls URL]`: serves on https://127.0.0.1:443 unless told otherwise.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = "https://127.0.0.1:443";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("--urls="))
                {
                    url = args[i].Substring(7);
                }
                else if (args[i] == "--urls" && i + 1 < args.Length)
                {
                    url = args[++i];
                }
            }
            WebApplication app = StandIn.Start(url);
            Console.WriteLine("Travel service stand-in listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }
    }
}
