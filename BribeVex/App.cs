using Xamarin.Forms;

namespace BribeVex
{
    public class App : Application
    {
        /// <summary>
        /// Sizes in pixels that the platform measures and the pages read.
        /// </summary>
        public static class AppConstants
        {
            public static int StatusBarHeight { get; set; }
            public static int NavigationBarHeight { get; set; }
        }

        public App()
        {
            MainPage = new BaseNavigationPage(new BaseTabbedPage { Title = "BribeVex" });
        }
    }
}
