using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Com.WelveLor;
using com.welvelor.data;
using com.welvelor.Processor;

namespace Voyage
{
    /// <summary>
    /// The launcher. A device without stored credentials, or not yet initialized, goes to
    /// registration; otherwise the data is preloaded and the subscription synced and checked.
    /// </summary>
    [Activity(MainLauncher = true, NoHistory = true, Theme = "@style/MyTheme.Splash", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        protected override async void OnResume()
        {
            base.OnResume();
            DataHolder dataHolder = DataHolder.getInstance();
            Type next = typeof(RegisterActivity);
            if (dataHolder.Preferences.GetString("Username", null) != null && dataHolder.Preferences.GetString("Password", null) != null && dataHolder.Preferences.GetBoolean("Initialized", false))
            {
                // Preloading and the sync block on the network, so they run off the UI thread.
                next = await Task.Run(() => Startup());
            }
            StartActivity(new Intent(Application.Context, next));
        }

        /// <summary>
        /// The rule of ActivityNoSubscription: ServiceImmigration set, and ValidTo empty or not
        /// earlier than today in UTC, leads home; anything else to the no-subscription screen.
        /// </summary>
        private Type Startup()
        {
            PreLoader.PreLoad();
            SubscriptionProcessor.SyncSubscription();
            Subscription subscription = OrmSubscription.Get();
            if (subscription != null && subscription.ServiceImmigration && (!subscription.ValidTo.HasValue || subscription.ValidTo.Value >= DateTime.UtcNow.Date))
            {
                return typeof(MainActivity);
            }
            return typeof(ActivityNoSubscription);
        }
    }
}
