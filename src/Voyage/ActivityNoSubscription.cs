/*
 * Three screens of the subscription and sign-up flow. ActivityNoSubscription's button runs
 * SubscriptionProcessor.SyncSubscription off the UI thread, then reads the stored subscription and
 * opens the splash screen if it counts as valid. ActivitySignUp sends first name, last name and
 * email to SubscriptionProcessor.SignUp and either opens ActivitySignUpSuccess or shows a failure
 * message in place. ActivitySignUpSuccess's button opens RegisterActivity, and none of the three
 * adds options menu items.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using System.Web;
using com.welvelor;
using Android.Support.V7.Widget;
using com.welvelor.Processor;
using com.welvelor.data;
using Android.Support.V7.App;
using Reachability.Net;

namespace Voyage
{
    [Activity(Label = "Voyage Vault", Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ActivityNoSubscription : AppCompatActivity
    {
        private Button buttonSignUpLogin = null;

       
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_nosubscription);
            Title = "PELRAVEL Travel";

            buttonSignUpLogin = FindViewById<Button>(Resource.Id.buttonSignUpLogin);
            buttonSignUpLogin.Click += SignUpLogin_OnClick;
        }
        

        /// <summary>
        /// Returning true without inflating anything leaves the options menu with no entries.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        protected async void SignUpLogin_OnClick(object sender, EventArgs eventArgs)
        {
            
            // The sync runs on a thread pool thread; after the await, execution resumes on the UI
            // thread's synchronization context.
            await Task.Run(() =>
            {
                return SubscriptionProcessor.SyncSubscription();
            });
            // Reads the locally stored subscription through OrmSubscription instead of using the
            // sync's return value, which is discarded.
            Subscription subscription1 = OrmSubscription.Get();
            // The subscription counts as valid when ServiceImmigration is set and ValidTo is
            // either empty or not earlier than today in UTC. In that case the splash screen starts;
            // otherwise the screen stays as it is.
            if (subscription1 != null && subscription1.ServiceImmigration && (!subscription1.ValidTo.HasValue || subscription1.ValidTo.Value >= DateTime.UtcNow.Date))
            {
                // For example, with ValidTo set to today's UTC date the comparison with
                // DateTime.UtcNow.Date holds and this line runs; Application.Context is used as
                // the Intent's context.
                StartActivity(new Intent(Android.App.Application.Context, typeof(SplashActivity)));
            }
        }
    }

    [Activity(Label = "Voyage Vault", Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ActivitySignUp : AppCompatActivity
    {
        private Com.WelveLor.DataHolder dataHolder = null;
        private ProgressDialog progressBarDialog;
        RelativeLayout layout;
        InputMethodManager imm;

        EditText editTextFirstName;
        EditText editTextLastName;
        EditText editTextEmailAddress;
        TextView textViewSignUpFailed;
        Button buttonSignUp;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            dataHolder = Com.WelveLor.DataHolder.getInstance();
            SetContentView(Resource.Layout.activity_signup);
            Title = "PELRAVEL Travel";

            imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            layout = FindViewById<RelativeLayout>(Resource.Id.RelativeLayout1);
            // Touching the background layout hides the soft keyboard.
            layout.Touch += DismissKeyboardEvent;

            buttonSignUp = FindViewById<Button>(Resource.Id.buttonSignUp);
            buttonSignUp.Click += SignUpLogin_OnClick;

            editTextFirstName = FindViewById<EditText>(Resource.Id.editTextFirstName);
            editTextLastName = FindViewById<EditText>(Resource.Id.editTextLastName);
            editTextEmailAddress = FindViewById<EditText>(Resource.Id.editTextEmailAddress);
            textViewSignUpFailed = FindViewById<TextView>(Resource.Id.textViewSignUpFailed);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        /// <summary>
        /// SignUp is called synchronously on the UI thread, so the screen does not respond until it
        /// returns; its result string decides the outcome.
        /// </summary>
        protected void SignUpLogin_OnClick(object sender, EventArgs eventArgs)
        {
            string result = com.welvelor.Processor.SubscriptionProcessor.SignUp(editTextFirstName.Text, editTextLastName.Text, editTextEmailAddress.Text);

            // An exact string match: Success opens the success screen, Exists shows the duplicate
            // email message, and any other value, including null, shows the generic failure.
            if (result == "Success")
            {
                StartActivity(new Intent(Android.App.Application.Context, typeof(ActivitySignUpSuccess)));
            }
            else
            {
                if(result == "Exists")
                {
                    textViewSignUpFailed.Text = "A user with that email address already exists. Please try a different email address.";
                    textViewSignUpFailed.Visibility = Android.Views.ViewStates.Visible;
                }
                else
                {
                    textViewSignUpFailed.Text = "Sign up failed. Please try again.";
                    textViewSignUpFailed.Visibility = Android.Views.ViewStates.Visible;
                }
            }
        }

        private void DismissKeyboardEvent(object sender, EventArgs e)
        {
            DismissKeyboard();
        }

        private void DismissKeyboard()
        {
            // HideSoftInputFromWindow needs the window token of the focused view; with no focused
            // view nothing is done.
            var view = CurrentFocus;
            if (view != null)
                imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }
    }

    [Activity(Label = "Voyage Vault", Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ActivitySignUpSuccess : AppCompatActivity
    {
        private Button buttonSignUpLogin = null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_signup_success);
            Title = "PELRAVEL Travel";

            buttonSignUpLogin = FindViewById<Button>(Resource.Id.buttonSignUpLogin);
            buttonSignUpLogin.Click += SignUpLogin_OnClick;


        }
        
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        /// <summary>
        /// Opens the registration screen; no Finish call is made, so this screen stays in the back
        /// stack.
        /// </summary>
        protected void SignUpLogin_OnClick(object sender, EventArgs eventArgs)
        {
            StartActivity(new Intent(Android.App.Application.Context, typeof(RegisterActivity)));
        }
    }

}
