// The namespaces every test file uses.
global using System;
global using Android.StandIn;
global using Com.WelveLor;
global using com.welvelor.data;
global using com.welvelor.voyage;
global using Xunit;

using System.IO;
using System.Reflection;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Voyage.Tests
{
    /// <summary>
    /// Gives each test a fresh device data folder (preferences and databases), a fresh DataHolder and a fresh
    /// device stand-in.
    /// </summary>
    public abstract class AppTestBase : IDisposable
    {
        protected AppTestBase()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "voyage-test-" + Guid.NewGuid().ToString("N"));
            Android.App.Application.DataFolder = DataFolder;
            Xamarin.Essentials.Connectivity.Offline = false;
            typeof(DataHolder).GetField("holder", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new DataHolder());
            Driver.Reset();
        }

        protected string DataFolder { get; }

        protected static DataHolder Holder => DataHolder.getInstance();

        /// <summary>
        /// Runs the queued work until the screen shows the text (work on pool threads ends at its own pace).
        /// </summary>
        protected static string SettleUntil(string text)
        {
            for (int i = 0; i < 50 && !Driver.Screen().Contains(text); i++)
            {
                Driver.Settle();
            }
            return Driver.Screen();
        }

        public virtual void Dispose()
        {
            try
            {
                Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
