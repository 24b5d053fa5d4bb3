using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Support.V7.App;
using AlertDialog = Android.Support.V7.App.AlertDialog;

using Com.WelveLor;
using com.welvelor.voyage;
using Xamarin.Essentials;

namespace Voyage
{
    /// <summary>
    /// Setup step for the travel insurance provider and policy number, uploaded before the user
    /// goes on to the main screen.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ActivityWizardInsurance : AppCompatActivity
    {
        EditText editTextInsuranceProvider;
        EditText editTextInsurancePolicy;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel - Insurance";
            SetContentView(Resource.Layout.android_wizard_insurance);

            editTextInsuranceProvider = FindViewById<EditText>(Resource.Id.editTextInsuranceProvider);
            editTextInsurancePolicy = FindViewById<EditText>(Resource.Id.editTextInsurancePolicy);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.wizard_toolbar_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // If saving fails, the user stays on this screen.
                case Resource.Id.nav_action:
                    if (SaveInsurance())
                    {
                        StartActivity(new Intent(Application.Context, typeof(MainActivity)));
                        Finish();
                    }
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Shows a dialog and returns false when there is no internet access or the upload throws.
        /// </summary>
        protected bool SaveInsurance()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    builder.SetTitle("No Internet");
                    builder.SetMessage("You need an Internet connection to save the insurance. Make sure you have an internet connection and try again");
                    builder.SetPositiveButton("OK", (senderAlert, args) => { });
                    builder.Show();
                    return false;
                }
                SettingsProcessor.SyncInsurance(editTextInsuranceProvider.Text, editTextInsurancePolicy.Text);
                return true;
            }
            catch (Exception)
            {
                builder.SetTitle("Save failed");
                builder.SetMessage("The insurance could not be saved. Please try again.");
                builder.SetPositiveButton("OK", (senderAlert, args) => { });
                builder.Show();
                return false;
            }
        }
    }
}
