using Android.App;
using Android.Content;
using Android.OS;
using Com.WelveLor;

namespace Voyage
{
    /// <summary>
    /// Entry of the setup wizard: opens the first enabled step, or the main screen when none is.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ActivityWizard : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var settings = DataHolder.getInstance().Settings;
            if (settings.WizardHomeCountryEnabled)
            {
                StartActivity(new Intent(Application.Context, typeof(ActivityWizardHomeCountry)));
            }
            else if (settings.WizardInsuranceEnabled)
            {
                StartActivity(new Intent(Application.Context, typeof(ActivityWizardInsurance)));
            }
            else
            {
                StartActivity(new Intent(Application.Context, typeof(MainActivity)));
            }
            Finish();
        }
    }
}
