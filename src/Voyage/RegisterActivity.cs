using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.WelveLor;
using System.Threading.Tasks;
using com.welvelor.data;
using com.welvelor.voyage;
using Android.Views.InputMethods;
using Android.Support.V4.App;
using com.welvelor.Processor;
using com.welvelor;

namespace Voyage
{
    [Activity(NoHistory = true, Theme = "@style/MyTheme.Splash", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]

    public class RegisterActivity : Activity
    {
        private DataHolder dataHolder;
        private Android.Widget.Button buttonRegister;
        private EditText editTextUsername;
        private EditText editTextPassword;
        private TextView textViewRegistrationFailed;
        private RelativeLayout layout;
        private Button buttonSignUp;
        private TextView textViewSignUp;
        private static int REQUEST_PERMISSION;
        private InputMethodManager imm;
        private ProgressDialog progressBarDialog;
        string existingUsername;
        bool? initialized;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Register);
            dataHolder = DataHolder.getInstance();

            buttonRegister = FindViewById<Button>(Resource.Id.buttonRegister);
            buttonRegister.Click += Register_OnClick;

            editTextUsername = FindViewById<EditText>(Resource.Id.editTextUsername);
            editTextPassword = FindViewById<EditText>(Resource.Id.editTextPassword);

            textViewRegistrationFailed = FindViewById<TextView>(Resource.Id.textViewRegistrationFailed);

            existingUsername = dataHolder.Preferences.GetString("Username", null);
            if (existingUsername != null)
            {
                editTextUsername.Text = existingUsername;
            }
            // Read back so that a device already initialized skips the setup wizard.
            initialized = dataHolder.Preferences.GetBoolean("Initialized", false);

            imm = (InputMethodManager)GetSystemService(InputMethodService);

            layout = FindViewById<RelativeLayout>(Resource.Id.rootLayout);
            layout.Touch += new EventHandler<View.TouchEventArgs>(DismissKeyboardEvent);

            //user sign up option
            textViewSignUp = FindViewById<TextView>(Resource.Id.textSignUp);
            buttonSignUp = FindViewById<Button>(Resource.Id.buttonSignUp);
            buttonSignUp.Click += SignUp_OnClick;
            buttonSignUp.Visibility = ViewStates.Gone;
            textViewSignUp.Visibility = ViewStates.Gone;

            //start Permission request
            RequestPermission();
        }


        private void DismissKeyboardEvent(object sender, EventArgs e)
        {
            DismissKeyboard();
        }

        private void DismissKeyboard()
        {
            View vw = CurrentFocus;
            if (vw != null)
            {
                var imm = (InputMethodManager)GetSystemService(InputMethodService);
                imm.HideSoftInputFromWindow(vw.WindowToken, 0);
            }
        }

        protected async void Register_OnClick(object sender, EventArgs eventArgs)
        {
            string userName = editTextUsername.Text.ToLower();
            string password = editTextPassword.Text;
            string server = "prod-api.example";
            string DeviceID = null;
            string token;

            // Notify User of Data Syncrhonization-------------------------------------------
            try
            {
                progressBarDialog = new ProgressDialog(this);
                progressBarDialog.SetMessage("Registering your device on the service...");
                progressBarDialog.SetCancelable(false);
                RunOnUiThread(() => { progressBarDialog.Show(); });

                Android.Telephony.TelephonyManager telMan = (Android.Telephony.TelephonyManager)GetSystemService(Android.Content.Context.TelephonyService);
                DeviceID = telMan.DeviceId;
                token = PreLoader.Authenticate(userName, password, server);

                await Task.Run(() => TrackingProcessor.Register(userName, password, DeviceID, server));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                progressBarDialog.Hide();

                Toast.MakeText(this, "Registration failed. Please try again or contact support.", ToastLength.Long).Show();
                return;
            }

            // Token is null if authentication fails---------------------------------------------
            if (token == null)
            {
                progressBarDialog.Hide();
                textViewRegistrationFailed.Visibility = ViewStates.Visible;
                return;
            }

            // Store the registration details--------------------------------------------
            var editor = dataHolder.Preferences.Edit();
            editor.PutString("Username", userName);
            editor.PutString("Password", password);
            editor.PutString("Server", server);            
            editor.PutString("Server", server);
            editor.PutString("DeviceID", DeviceID);
            editor.PutBoolean("IsSOS", false);
            editor.PutBoolean("TrackingEnabled", true);
            editor.Commit();

            // Download initial data
            PreLoader.PreLoad();
            if (userName == existingUsername)
            {
                await Task.Run(() => CompleteDataSyncrhonization(false));
            }
            else
            {
                await Task.Run(() => CompleteDataSyncrhonization(true));
            }
        }

        protected void SignUp_OnClick(object sender, EventArgs eventArgs)
        {
            // Open the Confirmation UI
            StartActivity(new Intent(Application.Context, typeof(ActivitySignUp)));
        }


        protected async void CompleteDataSyncrhonization(bool newUser)
        {
            DataHolder dataHolder = DataHolder.getInstance();
            ISharedPreferencesEditor editor = null;

            if (newUser)
            {
                try
                {
                    RunOnUiThread(() => { progressBarDialog.SetMessage("Loading initial data data. This will take a little while..."); });

                    SettingsProcessor.FetchSettingsAsync();
                    TravellerProcessor.FetchTravellerSettingsAsync();

                    PreLoader.RefreshCountryAsync(false);
                    GeographyProcessor.FetchCountryStateAsync();
                    TravelTypeProcessor.FetchTravelTypesAsync();
                    LocationProcessor.FetchLocationTypesAsync();
                    PreLoader.FetchAirlineAsync(false);

                    // Update the Subscription
                    SubscriptionProcessor.SyncSubscription();

                    //Perform this with generic exception -> Its here because download media is not complete yet.
                    try
                    {
                        AlertProcessor.FetchActiveAlertsAsync();
                    }

                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }

                    try
                    {
                        TripProcessor.FetchTripsAsync("Not Started");
                        TripProcessor.FetchTripsAsync("In Progress");
                    }

                    catch (Exception)
                    {
                        throw new Exception("Could not initialize trips");
                    }

                    RunOnUiThread(() => { progressBarDialog.Hide(); });
                    
                    editor = dataHolder.Preferences.Edit();
                    editor.PutBoolean("Initialized", true);
                    editor.Commit();

                    if (!(initialized.HasValue && initialized == true) && dataHolder.Settings.WizardEnabled)
                    {
                        StartActivity(new Intent(Application.Context, typeof(ActivityWizard)));
                        Finish();
                    }
                    
                    else
                    {
                        StartActivity(new Intent(Application.Context, typeof(MainActivity)));
                        Finish();
                    }
                }

                catch (Exception ex)
                {
                    editor = dataHolder.Preferences.Edit();
                    editor.PutBoolean("Initialized", false);
                    editor.Commit();

                    RunOnUiThread(() => {
                        Toast.MakeText(this, "Initialization failed. Please try again or contact support.", ToastLength.Long).Show();
                        progressBarDialog.Hide();
                    });
                    
                    Console.WriteLine(ex.Message);
                }

                RunOnUiThread(() => { progressBarDialog.Hide(); });
            }

            else
            {
                StartActivity(new Intent(Application.Context, typeof(MainActivity)));
                Finish();
            }
        }

        private void RequestPermission()
        {
            // Query Runtime Permissions for Android 6.0
            string[] permissions = { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessLocationExtraCommands, Android.Manifest.Permission.AccessNetworkState, Android.Manifest.Permission.BatteryStats, Android.Manifest.Permission.Camera, Android.Manifest.Permission.Internet, Android.Manifest.Permission.LocationHardware, Android.Manifest.Permission.ReadPhoneState, Android.Manifest.Permission.ReceiveBootCompleted, Android.Manifest.Permission.WriteExternalStorage};
            ActivityCompat.RequestPermissions(this, permissions, REQUEST_PERMISSION);
        }
        
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == REQUEST_PERMISSION)
            {
                return;
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
