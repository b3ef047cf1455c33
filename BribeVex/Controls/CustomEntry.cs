/*
 * Adds two bindable flags to Entry, HasBorder defaulting to true and IsNumeric defaulting to
 * false; the class only stores them, so bindings, styles and XAML can set them.
 */
using Xamarin.Forms;

namespace BribeVex
{
    /// <summary>
    /// Entry that can hide its border and ask for a numeric keypad.
    /// </summary>
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty HasBorderProperty =
            BindableProperty.Create(nameof(HasBorder), typeof(bool), typeof(CustomEntry), true);

        public static readonly BindableProperty IsNumericProperty =
            BindableProperty.Create(nameof(IsNumeric), typeof(bool), typeof(CustomEntry), false);

        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }

        public bool IsNumeric
        {
            get { return (bool)GetValue(IsNumericProperty); }
            set { SetValue(IsNumericProperty, value); }
        }
    }
}
