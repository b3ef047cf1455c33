using Xamarin.Forms;

namespace SuaveControls.Views
{
    /// <summary>
    /// Button shown as a Material floating action button, tinted with ButtonColor.
    /// </summary>
    public class FloatingActionButton : Button
    {
        public static readonly BindableProperty ButtonColorProperty =
            BindableProperty.Create(nameof(ButtonColor), typeof(Color), typeof(FloatingActionButton), Color.Accent);

        public Color ButtonColor
        {
            get { return (Color)GetValue(ButtonColorProperty); }
            set { SetValue(ButtonColorProperty, value); }
        }
    }
}
