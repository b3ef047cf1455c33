/*
 * Checks the app's custom Android renderers one at a time. Most tests build a renderer for a
 * single Forms element on the top activity through Render, then read the native view it wraps
 * through ChildOf. Changes to the Forms element are made inside Phone.Run, and the native
 * properties are checked again to show that the renderer follows property changes. The toolbar
 * tests compare the default launch with API level 34. One test disposes a renderer from a worker
 * thread and expects the teardown to happen on the main thread.
 */
using System.Threading;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using BribeVex.Droid;
using Google.Android.Material.Tabs;
using SuaveControls.FloatingActionButton.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Drawable = ZalroVel.Droid.Resource.Drawable;
using Fab = Google.Android.Material.FloatingActionButton.FloatingActionButton;

namespace BribeVex.Tests
{
    public class RendererTests : Launched
    {
        /// <summary>
        /// Launch runs first so that Phone.TopActivity exists to serve as the renderer's context.
        /// Creation goes through Phone.Run, as every other UI step in these tests does.
        /// </summary>
        private IVisualElementRenderer Render(VisualElement element)
        {
            Launch();
            return Phone.Run(() => Platform.CreateRendererWithContext(element, Phone.TopActivity));
        }

        /// <summary>
        /// The renderer's view must be a ViewGroup whose first child is the native control;
        /// otherwise one of the two casts throws.
        /// </summary>
        private static T ChildOf<T>(IVisualElementRenderer renderer) where T : Android.Views.View => (T)((ViewGroup)renderer.View).GetChildAt(0);

        /// <summary>
        /// The two cases cross the flags: no border with numeric input, and a border with text
        /// input. The field keeps a background only when HasBorder is true.
        /// </summary>
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void CustomEntryDropsItsBorderAndAsksForDigits(bool hasBorder, bool isNumeric)
        {
            var renderer = Render(new CustomEntry { HasBorder = hasBorder, IsNumeric = isNumeric });

            var field = ChildOf<EditText>(Assert.IsType<CustomEntryRenderer>(renderer));
            Assert.Equal(hasBorder, field.Background != null);
            // A numeric entry combines the number class with the password variation flag; any
            // other entry gets the plain text class.
            Assert.Equal(isNumeric ? InputTypes.ClassNumber | InputTypes.NumberVariationPassword : InputTypes.ClassText, field.InputType);
        }

        /// <summary>
        /// The editor without a border has a top padding of 15, and the bordered one has 0.
        /// </summary>
        [Theory]
        [InlineData(false, 15)]
        [InlineData(true, 0)]
        public void PlaceHolderEditorShowsItsHintAndDropsItsBorder(bool hasBorder, int paddingTop)
        {
            var renderer = Render(new PlaceHolderEditor { Placeholder = "Your answer", HasBorder = hasBorder });

            var field = ChildOf<EditText>(Assert.IsType<PlaceHolderEditorRenderer>(renderer));
            Assert.Equal("Your answer", field.Hint);
            Assert.Equal(hasBorder, field.Background != null);
            Assert.Equal(paddingTop, field.PaddingTop);
        }

        [Fact]
        public void AShownPlaceHolderEditorIsSelectableAndFocusShowsTheKeyboardShortlyAfter()
        {
            Launch();
            var editor = new PlaceHolderEditor();
            var page = new ContentPage { Content = editor };
            Phone.Run(() => Application.Current.MainPage.Navigation.PushAsync(page));
            // The pushed page is drawn by the keyboard fix renderer, and the editor inside it
            // yields a selectable EditText.
            Assert.IsType<AndroidKeyboardFixPageRenderer>(Platform.GetRenderer(page));
            var field = ChildOf<EditText>(Platform.GetRenderer(editor));
            Assert.True(field.TextIsSelectable);

            Phone.Run(() => field.RequestFocus());
            // The keyboard is not shown at once after focus. WaitFor then polls up to 200 times at
            // 10 ms, which is about two seconds, and the last assert fails if it never appears.
            Assert.False(Phone.KeyboardShown);
            WaitFor(() => Phone.KeyboardShown);
            Assert.True(Phone.KeyboardShown);
        }

        [Fact]
        public void RichContentLabelShowsHtmlAsTextAlsoAfterAChange()
        {
            // Tags are dropped and entities decoded, so "<b>Grades</b> &amp; <i>courses</i>" shows
            // as "Grades & courses".
            var label = new RichContentLabel { Text = "<b>Grades</b> &amp; <i>courses</i>" };
            var renderer = Render(label);
            var text = ChildOf<TextView>(Assert.IsType<RichContentLabelRenderer>(renderer));
            Assert.Equal("Grades & courses", text.Text);

            // Changing Text after rendering must update the native view as well: "&lt;3" has to
            // come out as "<3".
            Phone.Run(() => label.Text = "<i>Done</i> &lt;3");

            Assert.Equal("Done <3", text.Text);
        }

        [Fact]
        public void FloatingActionButtonIsTintedShowsItsIconRaisesClickedAndFollowsChanges()
        {
            // The image name maps to the drawable resource with the same name, here ic_add_white
            // from "ic_add_white.png".
            var button = new SuaveControls.Views.FloatingActionButton { ButtonColor = Color.Red, Image = "ic_add_white.png" };
            var clicked = false;
            button.Clicked += (s, e) => clicked = true;
            var fab = ChildOf<Fab>(Assert.IsType<FloatingActionButtonRenderer>(Render(button)));
            // Both colours are compared as ARGB integers, so equal colours match even when they
            // come from different objects.
            Assert.Equal(Color.Red.ToAndroid().ToArgb(), fab.BackgroundTintList.DefaultColor.ToArgb());
            Assert.Equal(Drawable.ic_add_white, fab.Drawable.ResourceId);

            Phone.Run(() => fab.PerformClick());
            Assert.True(clicked);

            // Both changes happen in one Run. Afterwards the tint must be blue and the icon
            // courses_active, which shows that the renderer follows each property.
            Phone.Run(() =>
            {
                button.ButtonColor = Color.Blue;
                button.Image = "courses_active.png";
            });
            Assert.Equal(Color.Blue.ToAndroid().ToArgb(), fab.BackgroundTintList.DefaultColor.ToArgb());
            Assert.Equal(Drawable.courses_active, fab.Drawable.ResourceId);
        }

        [Fact]
        public void FloatingActionButtonWithAnUnknownImageKeepsTheDefaultIcon()
        {
            // "missing.png" has no matching drawable, so the button is left with no drawable
            // instead of failing.
            var fab = ChildOf<Fab>(Render(new SuaveControls.Views.FloatingActionButton { Image = "missing.png" }));

            Assert.Null(fab.Drawable);
        }

        [Fact]
        public void BaseTabbedPageScrollsItsTabsAndSetsTheirIconsWhenTheCurrentPageChanges()
        {
            var courses = new ContentPage { Title = "Courses", IconImageSource = "courses_active.png" };
            var page = new BaseTabbedPage { IsScrollableTabs = true, Children = { new ContentPage { Title = "Home" }, courses } };
            var renderer = Assert.IsType<BaseTabbedPageRenderer>(Render(page));
            // The tab strip is the renderer's second child, at index 1.
            var tabs = (TabLayout)renderer.GetChildAt(1);
            Assert.Equal(TabLayout.ModeScrollable, tabs.TabMode);
            // The courses tab shows no icon yet, although its page has an IconImageSource. It gets
            // courses_active only once it becomes current, and the Home tab stays without one.
            Assert.Null(tabs.GetTabAt(1).Icon);

            Phone.Run(() => page.CurrentPage = courses);

            Assert.Equal(Drawable.courses_active, tabs.GetTabAt(1).Icon.ResourceId);
            Assert.Null(tabs.GetTabAt(0).Icon);
        }

        [Theory]
        [InlineData(true, ViewStates.Gone)]
        [InlineData(false, ViewStates.Visible)]
        public void BaseTabbedPageHidesItsTabStripAfterLayout(bool hideTabs, ViewStates visibility)
        {
            // HideTabs true leaves the strip Gone and false keeps it Visible. Both cases stay in
            // fixed mode because IsScrollableTabs is not set, and both are checked only after an
            // explicit layout at 1080 by 2274.
            var renderer = Assert.IsType<BaseTabbedPageRenderer>(Render(new BaseTabbedPage { HideTabs = hideTabs, Children = { new ContentPage() } }));

            Phone.Run(() => renderer.Layout(0, 0, 1080, 2274));

            Assert.Equal(TabLayout.ModeFixed, ((TabLayout)renderer.GetChildAt(1)).TabMode);
            Assert.Equal(visibility, renderer.GetChildAt(1).Visibility);
        }

        /// <summary>
        /// Without setting Phone.ApiLevel, the toolbar is 220 high with a top padding of 74. The
        /// page and App.AppConstants both report 154 as the navigation bar height.
        /// </summary>
        [Fact]
        public void OnApi35TheToolbarReachesUnderTheStatusBarOnce()
        {
            Launch();
            var page = (BaseNavigationPage)Application.Current.MainPage;
            var renderer = (SafeNavigationPageRenderer)Platform.GetRenderer(page);
            var toolbar = (Toolbar)renderer.GetChildAt(0);
            Assert.Equal(220, toolbar.LayoutParameters.Height);
            Assert.Equal(74, toolbar.PaddingTop);
            Assert.Equal(154, page.NavigationBarHeight);
            Assert.Equal(154, App.AppConstants.NavigationBarHeight);

            // A second layout pass leaves the height and the padding unchanged, so the extra space
            // is added once and not on every layout.
            Phone.Run(() => renderer.Layout(0, 0, 1080, 2000));

            Assert.Equal(220, toolbar.LayoutParameters.Height);
            Assert.Equal(74, toolbar.PaddingTop);
        }

        [Fact]
        public void BelowApi35TheToolbarIsLeftAlone()
        {
            // At API level 34 the toolbar keeps its height of 154 with no top padding, and the
            // page's NavigationBarHeight stays 0.
            Phone.ApiLevel = 34;
            Launch();
            var page = (BaseNavigationPage)Application.Current.MainPage;
            var toolbar = (Toolbar)((ViewGroup)Platform.GetRenderer(page).View).GetChildAt(0);

            Assert.Equal(154, toolbar.LayoutParameters.Height);
            Assert.Equal(0, toolbar.PaddingTop);
            Assert.Equal(0, page.NavigationBarHeight);
        }

        [Fact]
        public void ADisposeOffTheMainThreadIsCarriedOutOnIt()
        {
            Launch();
            var renderer = (SafeNavigationPageRenderer)Platform.GetRenderer(Application.Current.MainPage);
            Phone.Run(() =>
            {
                // The worker calls Dispose and finishes, yet the renderer still has its 2 children
                // while Run holds the main thread. Only after Phone.Idle runs the queued work does
                // the child count drop to 0.
                var worker = new Thread(renderer.Dispose);
                worker.Start();
                worker.Join();
                Assert.Equal(2, renderer.ChildCount);
            });
            Phone.Idle();

            Assert.Equal(0, renderer.ChildCount);
        }

        [Fact]
        public void ScrollViewContentHasNoScrollBarsAfterAPropertyChange()
        {
            var scroll = new ScrollView { Content = new Label() };
            var renderer = Assert.IsType<BarlessScrollViewRenderer>(Render(scroll));

            // Changing the orientation raises a property change. After it the content child must
            // have both scroll bars off.
            Phone.Run(() => scroll.Orientation = ScrollOrientation.Horizontal);

            var content = renderer.GetChildAt(0);
            Assert.False(content.HorizontalScrollBarEnabled);
            Assert.False(content.VerticalScrollBarEnabled);
        }
    }
}
