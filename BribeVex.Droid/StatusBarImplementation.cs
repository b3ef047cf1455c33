/*
 * Lets shared code, through the dependency service, hide or show the Android status bar and switch
 * its text and background modes. Every method acts on the window of whichever activity is current
 * at call time, fetched through CrossCurrentActivity, so calls need a live activity. The text and
 * background methods both toggle TranslucentStatus against DrawsSystemBarBackgrounds, so a later
 * call can undo an earlier one's flags.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using BribeVex.Helpers;
using Java.IO;
using Java.Lang;
using Environment = Android.OS.Environment;

[assembly: Xamarin.Forms.Dependency(typeof(BribeVex.Droid.StatusBarImplementation))]

namespace BribeVex.Droid
{
    public class StatusBarImplementation : IStatusBar
    {
        public StatusBarImplementation()
        {
        }

        private WindowManagerFlags _originalFlags;

        public void HideStatusBar()
        {
            var window = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window;
            // The Fullscreen flag hides the status bar, and ShowStatusBar clears the same flag.
            window.AddFlags(WindowManagerFlags.Fullscreen);
        }

        public void ShowStatusBar()
        {
            var window = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window;
            window.ClearFlags(WindowManagerFlags.Fullscreen);
        }

        public void ChangeStatusBarTextColor(bool toWhite)
        {
            var window = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window;
            // A translucent status bar ignores the light-bar flag, so it is cleared and the window
            // made to draw the bar background first. The flag gives dark text; without it the text
            // is white.
            window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            if (toWhite)
            {
                // Clearing only the light-bar bit leaves the decor view's other visibility flags
                // as they were.
                window.DecorView.SystemUiVisibility &= ~(StatusBarVisibility)SystemUiFlags.LightStatusBar;
            }
            else
            {
                window.DecorView.SystemUiVisibility |= (StatusBarVisibility)SystemUiFlags.LightStatusBar;
            }
        }

        public void ChangeStatusBarBackgroundColor(bool useThemeColor)
        {
            var window = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window;
            // A translucent bar lets content draw behind it; otherwise the window paints the bar
            // with the theme's status bar colour.
            if (!useThemeColor)
            {
                window.ClearFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                window.AddFlags(WindowManagerFlags.TranslucentStatus);
            }
            else
            {
                window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            }

            // The navigation bar is set to black on both branches.
            window.SetNavigationBarColor(Android.Graphics.Color.Black);
        }
    }
}
