using Android.App;
using Android.OS;
using Plugin.CurrentActivity;
using Xamarin.Forms.Platform.Android;

namespace BribeVex.Droid
{
    /// <summary>
    /// Hosts the Forms app. SplashActivity starts it with the launch extras.
    /// </summary>
    [Activity(Label = "BribeVex", Theme = "@style/MainTheme")]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());

            // From API 33 the system hands back gestures to a registered callback instead of
            // OnBackPressed, so the callback does the same back handling.
            if ((int)Build.VERSION.SdkInt >= 33)
            {
                OnBackInvokedDispatcher.RegisterOnBackInvokedCallback(Android.Window.OnBackInvokedDispatcher.PriorityDefault, new BackInvokedCallback(OnBackPressed));
            }
        }
    }
}
