// Test side of the stand-in for the travel service prod-api.example: one in-process server per test class.
using System.Linq;
using Microsoft.AspNetCore.Builder;
using TravelService;

namespace Voyage.Tests
{
    /// <summary>
    /// Starts a freshly seeded stand-in on a free port of 127.0.0.1 (https, certificate from SSL_CERT_FILE)
    /// and stops it when the class's tests are done. Server is the preference value that reaches it.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public ServerFixture() : this("https://127.0.0.1:0")
        {
        }

        protected ServerFixture(string url)
        {
            App = StandIn.Start(url);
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

    /// <summary>
    /// A test class with its own stand-in server and Anna, the seeded traveller who signs in.
    /// </summary>
    public abstract class ServerTestBase : AppTestBase, IClassFixture<ServerFixture>
    {
        protected const string Anna = "6f1c2a9e-4b7d-4c1a-9a35-2d8e51b7c001";
        protected readonly ServerFixture server;

        protected ServerTestBase(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// A device signed in as Anna at this class's server; initialized as RegisterActivity leaves it, or not.
        /// </summary>
        protected void Registered(bool initialized = true)
        {
            Holder.Preferences.Edit().PutString("Username", "anna.lind").PutString("Password", "Fjord-2024")
                .PutString("Server", server.Server).PutBoolean("Initialized", initialized).Commit();
        }
    }
}
