/*
 * Launcher activity that shows the splash theme while it immediately starts MainActivity.
 * NoHistory drops it from the back stack, so pressing back in MainActivity does not return here.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using Java.Lang;

namespace ValnoTro.Droid
{
    [Activity(Theme = "@style/MainTheme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(new Intent(Android.App.Application.Context, typeof(MainActivity)));
        }
    }
}
