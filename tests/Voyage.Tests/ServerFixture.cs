// Test side of the stand-in for the travel service prod-api.example: one in-process server per test class.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using TravelService;

namespace Voyage.Tests
{
    /// <summary>
    /// Starts a freshly seeded stand-in on a free port of 127.0.0.1 (https, certificate from SSL_CERT_FILE)
    /// and stops it when the class's tests are done. Server is the preference value that reaches it.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public ServerFixture()
        {
            App = StandIn.Start("https://127.0.0.1:0");
            Server = "prod-api.example:" + new Uri(App.Urls.First()).Port;
        }

        public WebApplication App { get; }

        public string Server { get; }

        public void Dispose()
        {
            App.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)App).Dispose();
        }
    }
}
