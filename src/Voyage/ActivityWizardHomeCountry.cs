/*
 * Wizard step that lets the user choose a home country and, when one is chosen, uploads it before
 * moving on. Tapping or focusing the field starts ActivityCountry for a result, whose code and
 * name are kept and whose name is shown. The toolbar's nav action calls SaveHomeCountry. If that
 * succeeds, or if nothing was chosen, the wizard opens the insurance step or the main screen
 * depending on a setting.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Runtime;
using Android.Views;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using AlertDialog = Android.Support.V7.App.AlertDialog;

using Com.WelveLor;
using com.welvelor;
using com.welvelor.data;
using com.welvelor.voyage;
using Xamarin.Essentials;

namespace Voyage
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ActivityWizardHomeCountry : AppCompatActivity
    {
        // Global variables
        DataHolder dataHolder;

        // Country code for API
        string countryCode;
        string countryName;

        TextView TextViewHomeCountry;

        // Methods
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel - Home Countries";
            dataHolder = DataHolder.getInstance();
            this.SetContentView(Resource.Layout.android_wizard_home_country);

            TextViewHomeCountry = this.FindViewById<TextView>(Resource.Id.editTextHomeCountry);
            TextViewHomeCountry.Click += TextViewHomeCountry_OnClick;
            TextViewHomeCountry.FocusChange += TextViewHomeCountry_Focus;
        }
            
        private void TextViewHomeCountry_OnClick(object sender, EventArgs eventArgs)
        {
            Intent intent = new Intent(Application.Context, typeof(ActivityCountry));
            StartActivityForResult(intent, 0);
        }
        /// <summary>
        /// Losing focus also raises FocusChange; the HasFocus check means only a gain of focus
        /// opens the country list.
        /// </summary>
        private void TextViewHomeCountry_Focus(object sender, EventArgs eventArgs)
        {
            if (TextViewHomeCountry.HasFocus)
            {
                TextViewHomeCountry_OnClick(sender, eventArgs);
            }
        }

        /// <summary>
        /// Inflates the wizard toolbar menu, whose nav_action item drives OnOptionsItemSelected.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.wizard_toolbar_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Intent intent = new Intent();
            bool success = true;
            switch (item.ItemId)
            {
                case Resource.Id.nav_action:
                    // With no country picked the save is skipped and success stays true, so the
                    // wizard still advances.
                    if (countryName != null)
                    {
                        success = SaveHomeCountry();
                    }
                    // A failed save keeps the user on this step; SaveHomeCountry has already shown
                    // a dialog explaining why.
                    if (success)
                    {
                        if(dataHolder.Settings.WizardInsuranceEnabled)
                        {
                            StartActivity(new Intent(Application.Context, typeof(ActivityWizardInsurance)));
                            Finish();
                        }
                        else
                        {
                            StartActivity(new Intent(Application.Context, typeof(MainActivity)));
                            Finish();
                        }
                    }
                    break;
            }
            // Every item, handled or not, is also passed to the base implementation.
            return base.OnOptionsItemSelected(item);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                // Any OK result is taken as a country pick, since this screen starts only one
                // activity for a result; a cancelled pick keeps the earlier choice.
                countryCode = data.GetStringExtra("CountryCode");
                countryName = data.GetStringExtra("CountryName");
                TextViewHomeCountry.Text = countryName;
            }
        }

        protected bool SaveHomeCountry()
        {
            bool save = true;
            AlertDialog.Builder builder = null;
            string server = dataHolder.Preferences.GetString("Server", null);

            try
            {
                // Check the Internet abilitity
                NetworkAccess access = Connectivity.NetworkAccess;
                // Uses Xamarin.Essentials connectivity. Anything short of full Internet access,
                // such as none or local-only, stops the save with a dialog and returns false
                // before any upload.
                if (access != NetworkAccess.Internet)
                {
                    builder = new AlertDialog.Builder(this);
                    builder.SetTitle("No Internet");
                    builder.SetMessage("You need an Internet connection to save the home country. Make sure you have an internet connection and try again");
                    builder.SetPositiveButton("OK", (senderAlert, args) =>
                    {
                        // User pressed OK
                    });
                    builder.Show();
                    save = false;
                    return save;
                }

                // Upload
                Country homeCountry = OrmCountry.Get(countryName);
                // The country is looked up by its display name, the CountryName the picker
                // returned, and that record is what gets uploaded.
                SettingsProcessor.SyncUploadHomeCountry(homeCountry);
                save = true;
            }
            catch (Exception)
            {
                // Any exception from the lookup or the upload is reported as a failed save and
                // returns false.
                builder = new AlertDialog.Builder(this);
                builder.SetTitle("Save failed");
                builder.SetMessage("The home country could not be saved. Please try again.");
                builder.SetPositiveButton("OK", (senderAlert, args) =>
                {
                    // User pressed OK
                });
                builder.Show();
                save = false;
            }

            return save;
        }
    }
}
