/*
 * Launches the app with a course id extra and follows the whole start path: the splash activity
 * comes first and hands the extra on to the main activity on top. The Forms main page is a
 * navigation page holding a tabbed page, and each is drawn by the app's own renderer.
 */
using System.Linq;
using BribeVex.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace BribeVex.Tests
{
    public class LaunchTests : Launched
    {
        [Fact]
        public void SplashStartsMainActivityWithTheExtrasAndTheMainPageIsShownByTheAppsRenderers()
        {
            Launch("courseId=42");

            Assert.IsType<SplashActivity>(Phone.Activities[0]);
            var main = Assert.IsType<MainActivity>(Phone.TopActivity);
            Assert.Equal("42", main.Intent.GetStringExtra("courseId"));
            var navigation = Assert.IsType<BaseNavigationPage>(Application.Current.MainPage);
            // The navigation renderer is the decor view's first child, so the page tree hangs
            // straight under the window.
            var navigationRenderer = Assert.IsType<SafeNavigationPageRenderer>(main.Window.DecorView.GetChildAt(0));
            Assert.Same(navigation, navigationRenderer.Element);
            var tabbed = Assert.IsType<BaseTabbedPage>(navigation.CurrentPage);
            Assert.IsType<BaseTabbedPageRenderer>(Platform.GetRenderer(tabbed));
        }
    }
}
