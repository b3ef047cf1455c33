/*
 * Launcher activity shown with the splash theme: once resumed it starts MainActivity, passing
 * along any extras from the launching intent, and NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidX.AppCompat.App;

namespace BribeVex.Droid
{
    [Activity(Theme = "@style/MyTheme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        static readonly string TAG = "X:" + typeof(SplashActivity).Name;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The splash theme has no action bar, so there may be none to hide.
            this.ActionBar?.Hide();
            Log.Debug(TAG, "SplashActivity.OnCreate");
        }

        // Launches the main activity
        protected override void OnResume()
        {
            base.OnResume();
            Intent startActivity = new Intent(Application.Context, typeof(MainActivity));
            // Forwarding the launching intent's extras lets MainActivity see the data the app was
            // started with.
            if (this.Intent.Extras != null)
            {
                startActivity.PutExtras(this.Intent.Extras);
            }
            StartActivity(startActivity);
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Back is ignored so the splash cannot be dismissed before MainActivity starts.
        /// </summary>
        public override void OnBackPressed() { }

        void SimulateStartup()
        {
        }
    }
}
