/*
 * Shows and toggles one boolean preference, stored under the key "Privacy Enabled" in the
 * preferences object reached through the DataHolder singleton. OnCreate reads the stored value,
 * where a missing key counts as false. It then binds the button and the two text views and renders
 * the current state. Each click flips the cached field, commits it back under the same key and
 * renders again. DisplayPrivacy writes to the views, so it can only run after OnCreate has found
 * them.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

using Android.Support.V7.App;

using Android.Content.PM;

using Android.Views;

using Newtonsoft.Json;

using com.welvelor.voyage;

using com.welvelor.data;
using com.welvelor;

using Com.WelveLor;
using Com.Welvelor.UI;
using com.welvelor.UI.Trip;

using System;

namespace Voyage{
    #region Activity: Settings 
    /// <summary>
    /// Activity that the traveller can use to configure application settings (such as privacy)
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivitySettings : AppCompatActivity{
        #region Variable Declaration
        /// <summary>
        /// Cached copy of the stored preference. DisplayPrivacy reads this field rather than the
        /// store, so every change must also be written back, as Privacy_OnClick does.
        /// </summary>
        private bool privacyEnabled;

        private ImageButton buttonPrivacy;

        private TextView TextViewSettingsPrivacySummary;
        private TextView TextViewSettingsPrivacyDescription;

        private DataHolder dataHolder;
        #endregion

        /// <summary>
        /// Processes a request to display this activity
        /// </summary>
        /// <param name="savedInstanceState">A parameter used when an activity is recreated during its lifecycle</param>
        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            this.Title = "PELRAVEL Travel - Settings";
            this.SetContentView(Resource.Layout.activity_settings);

            dataHolder = DataHolder.getInstance();

            // The key must match the one written in Privacy_OnClick. When nothing has been stored
            // yet, the default of false means privacy starts disabled.
            privacyEnabled = dataHolder.Preferences.GetBoolean("Privacy Enabled", false);

            buttonPrivacy = FindViewById<ImageButton>(Resource.Id.buttonPrivacy);
            buttonPrivacy.Click += Privacy_OnClick;

            TextViewSettingsPrivacySummary = FindViewById<TextView>(Resource.Id.TextViewSettingsPrivacySummary);
            TextViewSettingsPrivacyDescription = FindViewById<TextView>(Resource.Id.TextViewSettingsPrivacyDescription);

            // Called last because it sets the text and image of views that are only available
            // after the FindViewById calls above.
            DisplayPrivacy();
        }      
            
        /// <summary>
        /// Processes a request to display the current preference for privacy
        /// </summary>
        protected void DisplayPrivacy() {
            // Each branch sets all three views, so the screen never mixes the texts of one state
            // with the image of the other.
            if (privacyEnabled == true) {
                TextViewSettingsPrivacySummary.Text = "Privacy Enabled";
                TextViewSettingsPrivacyDescription.Text = "Your location IS NOT tracked. Click the button to disable privacy mode.";
                buttonPrivacy.SetImageResource(Resource.Drawable.open_eye);
            } else {
                TextViewSettingsPrivacySummary.Text = "Privacy Disabled";
                TextViewSettingsPrivacyDescription.Text = "Your location IS tracked. Click the button to enable privacy mode.";
                buttonPrivacy.SetImageResource(Resource.Drawable.cl_eye);
            }
        }

        /// <summary>
        /// Processes a request to change the current preference for privacy
        /// </summary>
        protected async void Privacy_OnClick(object sender, EventArgs eventArgs) {
            if(privacyEnabled == true) {
                privacyEnabled = false;
            } else {
                privacyEnabled = true;
            }

            // Commit stores the flipped value synchronously before the screen is redrawn, so the
            // shown state matches what the next OnCreate will read.
            var privacyEditor = dataHolder.Preferences.Edit();
            privacyEditor.PutBoolean("Privacy Enabled", privacyEnabled);
            privacyEditor.Commit();
            DisplayPrivacy();
        }
    } 
        #endregion
}
