using Xamarin.Forms;

namespace BribeVex
{
    /// <summary>
    /// Editor whose Placeholder is shown as a hint and whose border can be hidden.
    /// </summary>
    public class PlaceHolderEditor : Editor
    {
        public static readonly BindableProperty HasBorderProperty =
            BindableProperty.Create(nameof(HasBorder), typeof(bool), typeof(PlaceHolderEditor), true);

        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }
    }
}
