using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using BribeVex.Helpers;
using StandIn;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xunit;
using Application = Xamarin.Forms.Application;

namespace BribeVex.Tests
{
    public class DeviceTests : Launched
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so this launch runs again before
        /// every test.
        /// </summary>
        public DeviceTests() => Launch();

        private Android.Views.Window Window => Phone.TopActivity.Window;

        [Fact]
        public void HideAndShowStatusBarSetAndClearFullscreen()
        {
            var bar = Get<IStatusBar>();
            // Run blocks until the action has run on the main thread, so the flag can be read at
            // once on the test thread.
            Phone.Run(bar.HideStatusBar);
            Assert.True(Window.Attributes.Flags.HasFlag(WindowManagerFlags.Fullscreen));
            Phone.Run(bar.ShowStatusBar);
            Assert.False(Window.Attributes.Flags.HasFlag(WindowManagerFlags.Fullscreen));
        }

        [Fact]
        public void StatusBarTextTurnsDarkAndWhiteOnAnOpaqueBar()
        {
            // LightStatusBar is cast to the visibility type so that it can serve as a mask on
            // SystemUiVisibility.
            var light = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
            // TranslucentStatus is set first so that the exact-equality check below proves the
            // call clears it: afterwards only DrawsSystemBarBackgrounds may remain.
            Window.AddFlags(WindowManagerFlags.TranslucentStatus);
            Phone.Run(() => Get<IStatusBar>().ChangeStatusBarTextColor(false));
            Assert.Equal(light, Window.DecorView.SystemUiVisibility & light);
            Assert.Equal(WindowManagerFlags.DrawsSystemBarBackgrounds, Window.Attributes.Flags);

            Phone.Run(() => Get<IStatusBar>().ChangeStatusBarTextColor(true));

            // After the call with true, the masked light bit must be zero, which is
            // StatusBarVisibility.Visible.
            Assert.Equal(StatusBarVisibility.Visible, Window.DecorView.SystemUiVisibility & light);
        }

        [Theory]
        [InlineData(false, WindowManagerFlags.TranslucentStatus)]
        [InlineData(true, WindowManagerFlags.DrawsSystemBarBackgrounds)]
        public void StatusBarBackgroundIsTranslucentOrColouredAndTheNavigationBarBlack(bool useThemeColor, WindowManagerFlags flags)
        {
            Phone.Run(() => Get<IStatusBar>().ChangeStatusBarBackgroundColor(useThemeColor));

            // Equality on the whole flag set means the chosen flag is the only one set: with false
            // the bar is TranslucentStatus alone, and with true it is DrawsSystemBarBackgrounds
            // alone.
            Assert.Equal(flags, Window.Attributes.Flags);
            Assert.Equal(Android.Graphics.Color.Black.ToArgb(), Window.NavigationBarColor.ToArgb());
        }

        [Fact]
        public void VersionAndBuildComeFromTheInstalledManifest()
        {
            var version = Get<IAppVersionAndBuild>();
            Assert.Equal("1.0", version.GetVersionNumber());
            Assert.Equal("1", version.GetBuildNumber());
        }

        [Fact]
        public void ARecordingReplacesAnOlderFileAndStops()
        {
            var recorder = Get<IAudioRecord>();
            // An older file with the same name is placed in the temp folder first, and the zero
            // length asserted below shows that recording replaced it rather than appending.
            var path = Path.Combine(Path.GetTempPath(), "memo.m4a");
            File.WriteAllText(path, "older take");
            recorder.Init();

            Assert.Equal(path, recorder.StartRecording("memo.m4a"));
            Assert.Equal(path, Phone.RecordingFile);
            Assert.Equal(0, new FileInfo(path).Length);
            Assert.Equal(path, recorder.StopRecording());
            Assert.Null(Phone.RecordingFile);
            // A second stop, with no recording running, gives null.
            Assert.Null(recorder.StopRecording());
        }

        [Fact]
        public void RecordingWithoutInitOrStoppingWithoutARecordingGivesNull()
        {
            // NewInstance gives fresh recorders, so the first has never had Init and the second
            // has Init but no recording running.
            Assert.Null(DependencyService.Get<IAudioRecord>(DependencyFetchTarget.NewInstance).StartRecording("memo.m4a"));
            var recorder = DependencyService.Get<IAudioRecord>(DependencyFetchTarget.NewInstance);
            recorder.Init();
            Assert.Null(recorder.StopRecording());
            Assert.Null(recorder.StartRecording("memo.m4a"));
        }

        [Fact]
        public void AnAssetIsPreparedAndPlayedAndReleasedAtItsEnd()
        {
            // Two bytes are written straight into the installed assets folder so that the service
            // has an asset to open.
            File.WriteAllBytes(Path.Combine(Phone.AssetsFolder, "ding.mp3"), new byte[] { 1, 2 });

            Phone.Run(() => Get<IAudioService>().PlayAudioFile("ding.mp3"));

            Assert.Equal(Path.Combine(Phone.AssetsFolder, "ding.mp3"), Phone.Playing);
            // No asset file may still be open once playback has started, and after EndPlayback no
            // media player may still be held.
            Assert.Equal(0, Phone.AssetFilesOpen);
            Phone.EndPlayback();
            Assert.Equal(0, Phone.MediaPlayersHeld);
        }

        [Fact]
        public void TheIdentifierIsTheAndroidId()
        {
            Assert.Equal(Phone.AndroidId, Phone.Run(() => Get<IDevice>().GetIdentifier()));
        }

        [Theory]
        [InlineData(32, false, false)]
        [InlineData(33, true, false)]
        [InlineData(34, true, false)]
        [InlineData(35, true, true)]
        public void ApiLevelChecksFollowThePhone(int apiLevel, bool is33, bool is35)
        {
            // The level is changed after launch, so the checks must read it when they are called.
            // For example, 34 gives true for 33 or higher and false for 35 or higher.
            Phone.ApiLevel = apiLevel;
            var device = Get<IDevice>();
            Assert.Equal(is33, device.IsAndroidAPILevel33OrHigher());
            Assert.Equal(is35, device.IsAndroidAPILevel35OrHigher());
        }

        [Fact]
        public void FixKeyboardResizesAndUnFixKeyboardPans()
        {
            var device = Get<IDevice>();
            var app = Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>();
            Phone.Run(device.FixKeyboard);
            Assert.Equal(WindowSoftInputModeAdjust.Resize, app.GetWindowSoftInputModeAdjust());
            Phone.Run(device.UnFixKeyboard);
            Assert.Equal(WindowSoftInputModeAdjust.Pan, app.GetWindowSoftInputModeAdjust());
        }

        [Fact]
        public void HideKeyboardHidesAShownKeyboard()
        {
            Phone.Run(() =>
            {
                // The first child of the decor view's first child is given focus and the soft
                // keyboard is shown for it, so that HideKeyboard has a shown keyboard to hide.
                var view = ((ViewGroup)Window.DecorView.GetChildAt(0)).GetChildAt(0);
                view.RequestFocus();
                ((InputMethodManager)view.Context.GetSystemService(Context.InputMethodService)).ShowSoftInput(view, ShowFlags.Implicit);
            });
            Assert.True(Phone.KeyboardShown);

            Phone.Run(Get<IDevice>().HideKeyboard);

            Assert.False(Phone.KeyboardShown);
        }

        [Theory]
        [InlineData(35, NavigationBarPosition.Bottom, false, 126)]
        [InlineData(35, NavigationBarPosition.Side, false, 0)]
        [InlineData(29, NavigationBarPosition.Bottom, false, 126)]
        [InlineData(29, NavigationBarPosition.Side, false, 126)]
        [InlineData(21, NavigationBarPosition.Bottom, false, 126)]
        [InlineData(21, NavigationBarPosition.None, false, 126)]
        [InlineData(21, NavigationBarPosition.None, true, 0)]
        public void BottomNavBarHeightComesFromEachSourceInTurn(int apiLevel, NavigationBarPosition position, bool hardwareKeys, int height)
        {
            // The rows pin each case: at API 35 a bottom bar gives its 126 pixels and a side bar
            // 0; at API 29 both give 126; at API 21 a bottom bar or no bar gives 126, while no bar
            // with hardware keys gives 0.
            Phone.ApiLevel = apiLevel;
            Phone.NavigationBar = position;
            Phone.HasHardwareKeys = hardwareKeys;

            Assert.Equal(height, Phone.Run(() => Get<IDevice>().GetBottomNavBarHeight()));
        }

        [Theory]
        [InlineData(DialogButtonType.Positive, "Save")]
        [InlineData(DialogButtonType.Negative, "Cancel")]
        public void TheEntryPopupReportsTheClickedButtonAndTheEditedText(DialogButtonType which, string button)
        {
            // Title, text and both button labels are set so that the dialog and the closed event
            // can be matched against them.
            var popup = new EntryPopup { Title = "Rename", Text = "draft", PositiveButtonText = "Save", NegativeButtonText = "Cancel" };
            EntryPopupClosedArgs closed = null;
            popup.PopupClosed += (s, e) => closed = e;
            Phone.Run(() => Get<IEntryPopupLoader>().ShowPopup(popup));

            var dialog = Assert.Single(Phone.Dialogs);
            Assert.Equal("Rename", dialog.Title);
            var field = Assert.IsType<EditText>(dialog.View);
            Assert.Equal("draft", field.Text);
            // The field is edited between the two Run calls, before the click, so the closed event
            // must carry the edited text and not the starting text.
            field.Text = "final";
            // GetButton takes an int, so the button type is cast to choose Positive or Negative.
            Phone.Run(() => dialog.GetButton((int)which).PerformClick());

            Assert.Equal(button, closed.Button);
            Assert.Equal("final", closed.Text);
        }

        [Fact]
        public void ABackGesturePopsThePushedPage()
        {
            var navigation = (NavigationPage)Application.Current.MainPage;
            // This Run overload waits for the push task to end and for the phone to go idle, so
            // the stack already holds two pages when it is counted.
            Phone.Run(() => navigation.PushAsync(new ContentPage()));
            Assert.Equal(2, navigation.Navigation.NavigationStack.Count);

            // Back sends the gesture at the phone's default API level of 35 and waits until idle,
            // so the pop has finished before the stack is counted.
            Phone.Back();

            Assert.Single(navigation.Navigation.NavigationStack);
        }
    }
}
