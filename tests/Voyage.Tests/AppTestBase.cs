using System;
using System.IO;
using System.Reflection;
using Com.WelveLor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Voyage.Tests
{
    /// <summary>
    /// Gives each test a fresh device data folder (preferences and databases) and a fresh DataHolder.
    /// </summary>
    public abstract class AppTestBase : IDisposable
    {
        protected AppTestBase()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "voyage-test-" + Guid.NewGuid().ToString("N"));
            Android.App.Application.DataFolder = DataFolder;
            Xamarin.Essentials.Connectivity.Offline = false;
            typeof(DataHolder).GetField("holder", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new DataHolder());
        }

        protected string DataFolder { get; }

        protected static DataHolder Holder => DataHolder.getInstance();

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
