using Xamarin.Forms;

namespace BribeVex
{
    /// <summary>
    /// Navigation page whose bar height the platform measures; ApplySizes records it for the app.
    /// </summary>
    public class BaseNavigationPage : NavigationPage
    {
        public static readonly BindableProperty NavigationBarHeightProperty =
            BindableProperty.Create(nameof(NavigationBarHeight), typeof(int), typeof(BaseNavigationPage), 0);

        public BaseNavigationPage(Page root) : base(root)
        {
        }

        public int NavigationBarHeight
        {
            get { return (int)GetValue(NavigationBarHeightProperty); }
            set { SetValue(NavigationBarHeightProperty, value); }
        }

        public void ApplySizes()
        {
            App.AppConstants.NavigationBarHeight = NavigationBarHeight;
        }
    }
}
