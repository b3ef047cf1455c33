using System;
using Xamarin.Forms;

namespace BribeVex
{
    /// <summary>
    /// Tabbed page whose tab strip can scroll or be hidden; UpdateIcons asks the renderer to set
    /// each tab's icon again.
    /// </summary>
    public class BaseTabbedPage : TabbedPage
    {
        public static readonly BindableProperty IsScrollableTabsProperty =
            BindableProperty.Create(nameof(IsScrollableTabs), typeof(bool), typeof(BaseTabbedPage), false);

        public static readonly BindableProperty HideTabsProperty =
            BindableProperty.Create(nameof(HideTabs), typeof(bool), typeof(BaseTabbedPage), false);

        public bool IsScrollableTabs
        {
            get { return (bool)GetValue(IsScrollableTabsProperty); }
            set { SetValue(IsScrollableTabsProperty, value); }
        }

        public bool HideTabs
        {
            get { return (bool)GetValue(HideTabsProperty); }
            set { SetValue(HideTabsProperty, value); }
        }

        public event EventHandler UpdateIcons;

        /// <summary>
        /// The selected tab's icon changes with the current page, so the icons are updated then.
        /// </summary>
        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            UpdateIcons?.Invoke(this, EventArgs.Empty);
        }
    }
}
