/*
 * Android side of the app. The Dependency attributes let shared Xamarin.Forms code get these
 * service classes from DependencyService by interface. The ExportRenderer attributes make Forms
 * build the listed renderers both for the app's own controls and for the stock NavigationPage,
 * ScrollView and ContentPage types. The services record and play audio, read device and window
 * metrics, switch keyboard behaviour and show a text-entry dialog. Several services and renderers
 * reach the foreground activity through CrossCurrentActivity or Xamarin.Essentials, so they expect
 * an activity to be running when they are called.
 */
[assembly: Xamarin.Forms.Dependency(typeof(BribeVex.Droid.AudioRecordImplementation))]
[assembly: Xamarin.Forms.Dependency(typeof(BribeVex.Droid.AudioServiceImplementation))]
[assembly: Xamarin.Forms.Dependency(typeof(BribeVex.Droid.DeviceImplementation))]
[assembly: Xamarin.Forms.Dependency(typeof(BribeVex.Droid.EntryPopupLoaderImplementation))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(BribeVex.CustomEntry), typeof(BribeVex.Droid.CustomEntryRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(BribeVex.PlaceHolderEditor), typeof(BribeVex.Droid.PlaceHolderEditorRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(BribeVex.RichContentLabel), typeof(BribeVex.Droid.RichContentLabelRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(BribeVex.BaseTabbedPage), typeof(BribeVex.Droid.BaseTabbedPageRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.NavigationPage), typeof(BribeVex.Droid.SafeNavigationPageRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ScrollView), typeof(BribeVex.Droid.BarlessScrollViewRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ContentPage), typeof(BribeVex.Droid.AndroidKeyboardFixPageRenderer))]

namespace BribeVex.Droid
{
    using Android.Media;
    using Android.Content;
    using Android.OS;
    using Android.Provider;

    using Xamarin.Forms;

    using Debug = System.Diagnostics.Debug;
    using System;
    using System.Threading.Tasks;
    using System.IO;
    using Plugin.CurrentActivity;

    /// <summary>
    /// Records microphone audio to an AAC file in the temp folder. Calls must go Init, then
    /// StartRecording, then StopRecording. StopRecording releases and clears the recorder, so Init
    /// is needed again before the next recording.
    /// </summary>
    public class AudioRecordImplementation : IAudioRecord
    {
        /// <summary>
        /// Null before Init and after StopRecording; StopRecording returns null while it is null.
        /// </summary>
        protected MediaRecorder recorder;
        /// <summary>
        /// Path of the current recording, shared by both calls. It is set to null when starting or
        /// stopping fails, and that null is what callers get back.
        /// </summary>
        protected string _path;
        public void Init()
        {
            recorder = new MediaRecorder();
        }

        public string StartRecording(string fileName)
        {
            try
            {
                // fileName is joined to the temp directory, e.g. "note.m4a" becomes
                // <temp>/note.m4a. Reusing a name deletes the previous recording at that path.
                _path = Path.Combine(Path.GetTempPath(), fileName);
                if (File.Exists(_path))
                {
                    File.Delete(_path);
                }
                // MediaRecorder needs this order: audio source before output format, format before
                // encoder and output file, and all of them before Prepare and Start; other orders
                // make the setters throw. The bit rate is in bits per second and the sampling rate
                // in Hz.
                recorder.SetAudioSource(AudioSource.Mic);
                recorder.SetAudioEncodingBitRate(20000);
                recorder.SetAudioSamplingRate(16000);
                recorder.SetOutputFormat(OutputFormat.Mpeg4);
                recorder.SetAudioEncoder(AudioEncoder.Aac);
                recorder.SetOutputFile(_path);
                recorder.Prepare();
                recorder.Start();
            }
            catch (Exception ex)
            {
                // Any exception from the file or recorder calls is reported only as a null return.
                _path = null;
            }
            return _path;
        }

        /// <summary>
        /// Finishes the recording and returns its path. It returns null if Init was never called,
        /// if the recorder was already stopped, or if Stop threw, which Stop does, for example,
        /// when called too soon after Start for any data to be written.
        /// </summary>
        public string StopRecording()
        {
            if (recorder == null)
            {
                return null;
            }
            try
            {
                recorder.Stop();
            }
            catch (Exception)
            {
                _path = null;
            }
            finally
            {
                // The order is Stop, then Reset, then Release, whether or not Stop failed. A
                // released recorder cannot be reused, so the field is cleared.
                recorder.Reset();
                recorder.Release();
                recorder = null;
            }

            return _path;
        }
    }
}

namespace BribeVex.Droid
{
    using Android.Media;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Plays a sound from the app's assets. Each call makes a new MediaPlayer and overwrites the
    /// field, so earlier players keep playing to their end on their own.
    /// </summary>
    public class AudioServiceImplementation : IAudioService
    {
        private MediaPlayer _mediaPlayer;

        public async Task PlayAudioFile(string fileName)
        {
            _mediaPlayer = new MediaPlayer();
            // OpenFd opens an asset packed in the APK. The descriptor points into the package
            // file, which is why the offset and length are passed on below rather than the
            // descriptor alone.
            var afd = global::Android.App.Application.Context.Assets.OpenFd(fileName);
            _mediaPlayer.Prepared += (s, e) =>
            {
                _mediaPlayer.Start();
            };
            // Each player is released once it has played to the end.
            _mediaPlayer.Completion += (s, e) => ((MediaPlayer)s).Release();
            await _mediaPlayer.SetDataSourceAsync(afd.FileDescriptor, afd.StartOffset, afd.Length);
            // The player keeps its own copy of the descriptor, so it is closed here.
            afd.Close();
            // Prepare is synchronous and must follow the data source; it blocks the calling thread
            // until the file is ready.
            _mediaPlayer.Prepare();
        }
    }
}

namespace BribeVex.Droid
{
    using Android.Content;
    using Android.Views;
    using Android.OS;
    using Android.App;
    using System;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

    /// <summary>
    /// Thin wrappers over Android settings, window and input APIs for shared code; each works on
    /// the current activity or application at the time of the call.
    /// </summary>
    public class DeviceImplementation : global::IDevice
    {
        public string GetIdentifier()
        {
            // Returns Settings.Secure.ANDROID_ID, read through the content resolver of the current
            // activity, so CrossCurrentActivity must hold one.
            return Android.Provider.Settings.Secure.GetString(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        }

        public bool IsAndroidAPILevel33OrHigher()
        {
            // SdkInt is the device's API level. For example, a device on API 34 gives true here
            // and false for the 35 check below.
            return (int)Android.OS.Build.VERSION.SdkInt >= 33;
        }

        public bool IsAndroidAPILevel35OrHigher()
        {
            return (int)Android.OS.Build.VERSION.SdkInt >= 35;
        }

        public void FixKeyboard()
        {
            // Resize shrinks the window when the soft keyboard opens, so bottom content moves
            // above it. UnFixKeyboard switches back to Pan, where the window slides up only far
            // enough to show the focused view. The setting is app-wide and stays until the other
            // method is called.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>()
                                .UseWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
        }

        public void UnFixKeyboard()
        {
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>()
                                .UseWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);
        }

        public void HideKeyboard()
        {
            var activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            // Returns quietly when no activity is in the foreground.
            if (activity == null)
                return;

            // hide keyboard
            var inputManager = activity.GetSystemService(Android.Content.Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
            // ImplicitOnly hides the keyboard only if it was not shown explicitly. CurrentFocus
            // may be null, and then a null token is passed.
            if (inputManager != null && activity != null)
                inputManager.HideSoftInputFromWindow(activity.CurrentFocus?.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.ImplicitOnly);
        }

        /// <summary>
        /// Returns the height in pixels of the on-screen navigation bar. It tries sources from most
        /// to least exact and stops at the first one that answers.
        /// </summary>
        public int GetBottomNavBarHeight()
        {

            var activity = Xamarin.Essentials.Platform.CurrentActivity;

            if (activity?.Window?.DecorView != null)
            {
                // On API 30+ the navigation-bar insets are final once available, so a 0 here is
                // returned without trying the fallbacks. Only a missing RootWindowInsets, e.g.
                // before the view is attached, lets control fall through.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 30)
                {
                    var windowInsets = activity.Window.DecorView.RootWindowInsets;
                    if (windowInsets != null)
                    {
                        var insets = windowInsets.GetInsets(Android.Views.WindowInsets.Type.NavigationBars());
                        if (insets.Bottom > 0) return insets.Bottom;
                        return 0;
                    }
                }

                // On API 23–29, stable insets count the bar even while it is temporarily hidden; a
                // 0 continues to the display comparison.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                {
                    var windowInsets = activity.Window.DecorView.RootWindowInsets;
                    if (windowInsets != null)
                    {
                        var stable = windowInsets.StableInsetBottom;
                        if (stable > 0) return stable;
                    }
                }
            }

            // Fallback: real display size minus usable display size
            try
            {
                // This fallback still works when DecorView was missing, as long as an activity
                // exists.
                var display = activity?.WindowManager?.DefaultDisplay;
                if (display != null)
                {
                    var usable = new Android.Util.DisplayMetrics();
                    display.GetMetrics(usable);
                    var real = new Android.Util.DisplayMetrics();
                    display.GetRealMetrics(real);

                    // Taking the larger difference covers landscape, where the bar sits at the
                    // side. Example: real 1080x2400 and usable 1080x2274 give diffH 126 and diffW
                    // 0, so the result is 126. Exceptions from the display calls are swallowed so
                    // the last fallback still runs.
                    var diffH = real.HeightPixels - usable.HeightPixels;
                    var diffW = real.WidthPixels - usable.WidthPixels;
                    var diff = Math.Max(diffH, diffW);
                    if (diff > 0) return diff;
                }
            }
            catch { }

            // Last resort: resource value
            var ctx = activity ?? Android.App.Application.Context;
            // The navigation_bar_height dimen is reported even if no bar is drawn, so it is used
            // only on devices without hardware keys. GetIdentifier returns 0 when the resource
            // doesn't exist.
            if (!HasHardwareKeys(ctx))
            {
                var id = ctx.Resources.GetIdentifier("navigation_bar_height", "dimen", "android");
                if (id > 0) return ctx.Resources.GetDimensionPixelSize(id);
            }
            return 0;
        }

        /// <summary>
        /// True if the device reports a permanent menu key or a hardware Back key. Either one makes
        /// GetBottomNavBarHeight skip the resource value and return 0.
        /// </summary>
        private static bool HasHardwareKeys(Android.Content.Context ctx)
        {
            bool menu = Android.Views.ViewConfiguration.Get(ctx).HasPermanentMenuKey;
            bool keys = Android.Views.KeyCharacterMap.DeviceHasKey(Android.Views.Keycode.Back);
            return menu || keys; // om kan finns hårdvarunycklar kan navbaren vara dold, width 0
        }
    }
}

namespace BribeVex.Droid
{
    using Android.Content;
    using Xamarin.Forms;
    using Plugin.CurrentActivity;

    /// <summary>
    /// Shows an Android alert dialog with one text field prefilled from popup.Text and reports the
    /// result back through popup.OnPopupClosed.
    /// </summary>
    public class EntryPopupLoaderImplementation : IEntryPopupLoader
    {
        public void ShowPopup(EntryPopup popup)
        {
            var alert = new Android.App.AlertDialog.Builder(CrossCurrentActivity.Current.Activity);
            // The dialog and the field are built on the current activity, because an AlertDialog
            // needs an activity context.
            var edit = new Android.Widget.EditText(CrossCurrentActivity.Current.Activity);
            edit.Text = popup.Text;
            alert.SetView(edit);
            alert.SetTitle(popup.Title);
            // Each button reports the pressed button by its caption, plus the field's text at that
            // moment, so two equal captions can't be told apart. No cancel listener is set, so
            // closing the dialog another way calls neither handler.
            alert.SetPositiveButton(popup.PositiveButtonText, (senderAlert, args) =>
            {
                popup.OnPopupClosed(new EntryPopupClosedArgs()
                {
                    Button = popup.PositiveButtonText,
                    Text = edit.Text
                });
            });
            alert.SetNegativeButton(popup.NegativeButtonText, (senderAlert, args) =>
            {
                popup.OnPopupClosed(new EntryPopupClosedArgs()
                {
                    Button = popup.NegativeButtonText,
                    Text = edit.Text
                });
            });
            alert.Show();
        }
    }
}

namespace BribeVex.Droid
{
    using System;
    using Android.Content;
    using Android.Views;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    /// <summary>
    /// Registered for ContentPage at the top; it adds no behaviour of its own and only passes the
    /// context to PageRenderer.
    /// </summary>
    internal class AndroidKeyboardFixPageRenderer : PageRenderer
    {
        public AndroidKeyboardFixPageRenderer(Context context) : base(context)
        {
        }
    }
}

namespace BribeVex.Droid
{
    using Android.Views;
    using Java.Lang;
    using System;
    using static Android.Provider.CallLog;

    /// <summary>
    /// Adapts a .NET Action to Android's back-gesture callback interface. Deriving from
    /// Java.Lang.Object is what lets a managed class implement the Java interface. A null action
    /// makes OnBackInvoked do nothing.
    /// </summary>
    public class BackInvokedCallback : Java.Lang.Object, Android.Window.IOnBackInvokedCallback
    {
        readonly Action _onBackInvoked;

        public BackInvokedCallback(Action onBackInvoked)
        {
            _onBackInvoked = onBackInvoked;
        }

        public void OnBackInvoked()
        {
            _onBackInvoked?.Invoke();

        }
    }
}

namespace BribeVex.Droid
{
    using System;
    using System.ComponentModel;
    using Android.Content;
    using Android.Runtime;
    using Xamarin.Forms.Platform.Android;

    /// <summary>
    /// Hides the scroll bars of the native scroll view's first child each time any property of the
    /// Forms ScrollView changes, which also covers content that is set after creation.
    /// </summary>
    public class BarlessScrollViewRenderer : ScrollViewRenderer
    {
        /// <summary>
        /// Set first thing in Dispose, so property-change events that still arrive afterwards are
        /// ignored.
        /// </summary>
        private bool _isDisposed;

        public BarlessScrollViewRenderer(Context cont) : base(cont)
        {
        }

        public BarlessScrollViewRenderer(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            // Moving the handler from the old element to the new one keeps a single subscription
            // when the renderer is reused.
            if (e.OldElement != null)
                e.OldElement.PropertyChanged -= OnElementPropertyChanged;

            if (e.NewElement != null)
            {
                e.NewElement.PropertyChanged += OnElementPropertyChanged;
            }
        }

        protected override void Dispose(bool disposing)
        {
            _isDisposed = true;
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
            }

            base.Dispose(disposing);
        }

        protected void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_isDisposed || Element == null)
                return;

            // ChildCount is 0 until the native content is added, so the check keeps GetChildAt
            // from being called on an empty view.
            if (ChildCount > 0)
            {
                GetChildAt(0).HorizontalScrollBarEnabled = false;
                GetChildAt(0).VerticalScrollBarEnabled = false;
            }
        }
    }
}

namespace BribeVex.Droid
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Android.Content;
    using Android.Views;
    using Google.Android.Material.Tabs;
    using Plugin.Badge.Droid;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    using AndroidX.ViewPager.Widget;

    using AView = Android.Views.View;

    /// <summary>
    /// Tabbed page renderer with badge support that also lets BaseTabbedPage swap tab icons at run
    /// time, make the tab strip scrollable and hide it.
    /// </summary>
    public class BaseTabbedPageRenderer : BadgedTabbedPageRenderer
    {
        /// <summary>
        /// TabsLayout and PagerLayout are found among the renderer's direct children in
        /// OnElementChanged. TabsLayout may also be filled in later from OnElementPropertyChanged.
        /// </summary>
        TabLayout TabsLayout { get; set; }
        ViewPager PagerLayout { get; set; }
        BaseTabbedPage CurrentTabbedPage { get; set; }
        public BaseTabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);

            // The UpdateIcons handler moves with the element, so a replaced page no longer drives
            // this renderer's tabs.
            if (e.OldElement != null)
            {
                ((BaseTabbedPage)e.OldElement).UpdateIcons -= Handle_UpdateIcons;
            }

            if (Element != null)
            {
                ((BaseTabbedPage)Element).UpdateIcons += Handle_UpdateIcons;
            }

            // When the page is being removed, CurrentTabbedPage falls back to the old element, so
            // OnLayout still reads its HideTabs.
            if (e.NewElement != null)
            {
                CurrentTabbedPage = (BaseTabbedPage)e.NewElement;
            }
            else
            {
                CurrentTabbedPage = (BaseTabbedPage)e.OldElement;
            }


            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);

                if (child is TabLayout)
                {
                    TabsLayout = (TabLayout)child;
                }
                else if (child is ViewPager)
                {
                    PagerLayout = (ViewPager)child;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                ((BaseTabbedPage)Element).UpdateIcons -= Handle_UpdateIcons;
            }

            base.Dispose(disposing);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // If no TabLayout was found among the children yet, the child at index 1 of ViewGroup
            // is taken once the Renderer property is set; this relies on that child order.
            if (TabsLayout == null && e.PropertyName == "Renderer")
            {
                TabsLayout = (TabLayout)ViewGroup.GetChildAt(1);
            }
        }

        /// <summary>
        /// Sets each tab's icon from the child page at the same index. Pages with an empty Icon
        /// keep their current icon.
        /// </summary>
        private void Handle_UpdateIcons(object sender, System.EventArgs e)
        {
            var tabLayout = this.TabsLayout;

            if (tabLayout == null)
            {
                return;
            }

            for (int i = 0; i < Element.Children.Count; i++)
            {
                var tabIcon = Element.Children[i].Icon;
                if (!string.IsNullOrEmpty(tabIcon))
                {
                    var tabToUpdate = tabLayout.GetTabAt(i);
                    SetCurrentTabIcon(tabToUpdate, tabIcon);
                }
            }
        }

        public override void OnViewAdded(AView child)
        {
            base.OnViewAdded(child);

            var tabLayout = child as TabLayout;

            // Scrollable mode lets many tabs keep their width and scroll sideways instead of being
            // squeezed to fit.
            if (tabLayout != null && Element != null && Element is BaseTabbedPage &&
                (Element as BaseTabbedPage).IsScrollableTabs)
            {
                tabLayout.TabMode = TabLayout.ModeScrollable;
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // HideTabs is applied before the base layout, so the hidden strip takes no space in
            // this pass.
            if (CurrentTabbedPage != null)
            {
                if (CurrentTabbedPage.HideTabs)
                {
                    TabsLayout.Visibility = ViewStates.Gone;
                }
            }
            base.OnLayout(changed, l, t, r, b);
        }

        void SetCurrentTabIcon(TabLayout.Tab tab, string icon)
        {
            tab.SetIcon(IdFromTitle(icon, ResourceManager.DrawableClass));
        }

        /// <summary>
        /// Turns an icon file name into a drawable resource id. For example, "tab_home.png" becomes
        /// "tab_home", which is looked up as the field or property tab_home on the drawable class.
        /// </summary>
        private int IdFromTitle(string title, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(title);
            return GetId(type, name);
        }

        private int GetId(Type type, string memberName)
        {
            // Reads a static member by name through reflection, fields first and then properties;
            // the object passed to GetValue is ignored for static members. A missing member or a
            // non-int value gives 0.
            object val = type.GetFields().FirstOrDefault(p => p.Name == memberName)?.GetValue(type);

            if (val == null)
            {
                val = type.GetProperties().FirstOrDefault(p => p.Name == memberName)?.GetValue(type);
            }

            if (val is int)
                return (int)val;

            return 0;
        }

    }
}

namespace BribeVex.Droid
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using Android.Animation;
    using Android.Content;
    using Android.Content.Res;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Java.Lang;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using Android.Text;
    using Android.Views.InputMethods;

    using AColor = Android.Graphics.Color;

    /// <summary>
    /// Removes the Android background of a CustomEntry when HasBorder is false, and switches it to
    /// a masked numeric keypad when IsNumeric is true.
    /// </summary>
    internal class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement == null)
            {
                var view = e.NewElement as CustomEntry;

                // Clearing Background removes the EditText's default underline drawable.
                if (!view.HasBorder)
                    Control.Background = null;

                // ClassNumber combined with NumberVariationPassword shows the numeric keypad and
                // masks the typed digits.
                if (view.IsNumeric)
                    Control.InputType =  Android.Text.InputTypes.NumberVariationPassword| Android.Text.InputTypes.ClassNumber;
            }

            else if (e.NewElement != null)
            {
                var view = e.NewElement as CustomEntry;

                if (!view.HasBorder)
                    Control.Background = null;

                if (view.IsNumeric)
                    Control.InputType = Android.Text.InputTypes.NumberVariationPassword | Android.Text.InputTypes.ClassNumber;
            }
        }
    }
}

namespace BribeVex.Droid
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using Android.Animation;
    using Android.Content;
    using Android.Content.Res;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using Android.Text;
    using Xamarin.Essentials;
    using Android.Views.InputMethods;

    /// <summary>
    /// Editor renderer that shows the placeholder as the Android hint, drops the border on request,
    /// makes the text selectable and forces the soft keyboard open whenever the field gains focus.
    /// </summary>
    internal class PlaceHolderEditorRenderer : EditorRenderer
    {
        /// <summary>
        /// Flag to initialize
        /// </summary>
        private bool _initialized;

        public PlaceHolderEditorRenderer(Context context) : base(context)
        {
            
        }

        /// <summary>
        /// Set selectable text when attached to window
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            // Runs on every attach, so selectability is set again if the view is detached and
            // reattached.
            base.OnAttachedToWindow();
            Control.SetTextIsSelectable(true);
        }

        private PlaceHolderEditor _editor;

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            // _initialized keeps the focus handler from being added a second time when the
            // renderer is given a new element.
            if (Control != null && !_initialized)
            {
                Control.FocusChange += (sender, evt) =>
                {
                    if (evt.HasFocus)
                    {
                        // The 100 ms wait runs on a pool thread so the UI thread isn't blocked.
                        // The keyboard request itself is posted back to the main thread, because
                        // Android views may only be touched there. Forced keeps the keyboard up
                        // until it is explicitly hidden.
                        ThreadPool.QueueUserWorkItem((s) =>
                        {
                            Thread.Sleep(100);

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                ((InputMethodManager)Android.App.Application.Context.GetSystemService(Context.InputMethodService)).ShowSoftInput(Control, ShowFlags.Forced);
                            });
                        });
                    }
                };

                _initialized = true;
            }

            if (e.OldElement == null)
            {
                var view = e.NewElement as PlaceHolderEditor;

                // _editor keeps the first PlaceHolderEditor this renderer sees; later elements
                // don't replace it, and the Editor property returns it.
                if (_editor == null)
                {
                    _editor = view;
                }

                if (!view.HasBorder)
                    Control.Background = null;
            }

            if (e.NewElement != null)
            {
                var view = e.NewElement as PlaceHolderEditor;

                if (_editor == null)
                {
                    _editor = view;
                }
                // Hint holds the Placeholder text. With no border, the padding is set to 15 at the
                // top and 0 elsewhere, in raw pixels rather than dp.
                Control.Hint = view.Placeholder;

                if (!view.HasBorder)
                    Control.SetPadding(0, 15, 0, 0);
            }
        }

        public PlaceHolderEditor Editor
        {
            get { return _editor; }
        }
    }
}

namespace BribeVex.Droid
{
    using Android.Text;
    using Xamarin.Forms.Platform.Android;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

    /// <summary>
    /// Renders a RichContentLabel's Text as HTML, both on creation and whenever Text changes; other
    /// labels are left to the base renderer.
    /// </summary>
    internal class RichContentLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            var label = Element as RichContentLabel;
            if (label == null)
                return;

            // ModeCompact separates block elements such as paragraphs with single line breaks, and
            // null text becomes an empty string. The Spannable buffer keeps the styling spans from
            // the HTML.
            var text = Html.FromHtml(label.Text ?? string.Empty, FromHtmlOptions.ModeCompact);
            Control.SetText(text, Android.Widget.TextView.BufferType.Spannable);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var label = Element as RichContentLabel;
            if (label == null)
            {
                return;
            }

            if (e.PropertyName == Label.TextProperty.PropertyName)
            {
                Control?.SetText(Html.FromHtml(label.Text ?? string.Empty, FromHtmlOptions.ModeCompact), Android.Widget.TextView.BufferType.Spannable);
            }

        }
    }
}

namespace BribeVex.Droid
{
    using Android.Content;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android.AppCompat;
    using System;
    using AView = Android.Views.View;
    using Android.OS;
    using Debug = System.Diagnostics.Debug;
    using Android.Util;
    using Java.Lang;
    using Xamarin.Forms.Internals;
    using Device = Xamarin.Forms.Device;

    /// <summary>
    /// NavigationPage renderer that disposes only once and only on the main thread, logging the
    /// fragment errors that disposal can raise instead of throwing them. On API 35+ it grows the
    /// toolbar so it clears the status bar.
    /// </summary>
    public class SafeNavigationPageRenderer : NavigationPageRenderer
    {

        /// <summary>
        /// True once the toolbar adjustment has run or been skipped for the current element;
        /// OnElementChanged clears it.
        /// </summary>
        private bool _applied;
        private bool _isDisposed;
        public SafeNavigationPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            _applied = false; // reset när elementet byts
        }

        protected override void Dispose(bool disposing)
        {
            // _isDisposed is set before disposal is dispatched. A second call therefore returns at
            // once, and a pending layout pass stops adjusting the toolbar.
            if (_isDisposed) return;

            _isDisposed = true; 

            // Comparing the calling thread's looper with the main looper tells whether this is the
            // UI thread. On any other thread the work is posted, so base.Dispose runs later.
            if (Android.OS.Looper.MyLooper() == Android.OS.Looper.MainLooper)
            {
                // Vi är redan på main thread, kör direkt
                TryDispose(disposing);
            }
            else
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => TryDispose(disposing));
            }
        }

        private void TryDispose(bool disposing)
        {
            try
            {
                // Only these two Java exceptions are logged and dropped; any other exception still
                // propagates.
                base.Dispose(disposing);
            }
            catch (Java.Lang.IllegalArgumentException ex)
            {
                Android.Util.Log.Warn("SafeNavigationPageRenderer",
                    $"Suppressed fragment exception during disposal: {ex.Message}");
            }
            catch (Java.Lang.IllegalStateException ex2)
            {
                Android.Util.Log.Warn("SafeNavigationPageRenderer",
                    $"Suppressed fragment state exception during disposal: {ex2.Message}");
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // Kör bara EN gång och först när komponenten är klar
            ApplyToolbarTopInsetIfNeeded();
        }

        /// <summary>
        /// Runs after each layout pass but does the work once per element. The toolbar gets the 56
        /// dp bar height plus the status bar height, and its top padding grows by the status bar
        /// height plus 8 px. Example at density 2.75 with a 66 px status bar: 56 dp is 154 px, so
        /// the toolbar becomes 220 px tall and its top padding rises by 74 px.
        /// </summary>
        private void ApplyToolbarTopInsetIfNeeded()
        {
            if (_isDisposed || _applied) return;

            var xfPage = Element as BaseNavigationPage;
            if (xfPage == null) return;

            // Bara API 35+
            if ((int)Android.OS.Build.VERSION.SdkInt < 35) return;

            var toolbar = FindToolbar(this);
            if (toolbar == null) return;

            // A zero status bar height marks the work done, so later layouts don't retry it.
            int statusBar = GetStatusBarHeight();
            if (statusBar <= 0)
            {
                _applied = true;
                return;
            }

            var lpg = toolbar.LayoutParameters;
            if (lpg != null)
            {
                int navBarHeightPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 56, Resources.DisplayMetrics);
                // The page is told the bar height without the status bar part, and ApplySizes is
                // called before the native toolbar is resized.
                xfPage.NavigationBarHeight = navBarHeightPx;
                xfPage.ApplySizes();

                lpg.Height = navBarHeightPx + statusBar;
                toolbar.LayoutParameters = lpg;
            }

            // Extra luft under status bar 8px
            int l = toolbar.PaddingLeft;
            int tp = toolbar.PaddingTop + statusBar + 8;
            int rp = toolbar.PaddingRight;
            int bp = toolbar.PaddingBottom;
            toolbar.SetPadding(l, tp, rp, bp);

            toolbar.SetClipToPadding(false);
            // With clip-to-padding off, children can draw into the padded area. RequestLayout
            // schedules a new pass, which returns early because _applied is set below.
            toolbar.RequestLayout();

            _applied = true; // nu nerladdat och klart
        }

        /// <summary>
        /// Depth-first search that returns the first AndroidX Toolbar in child order, starting with
        /// view itself. A null view, or one with no toolbar inside, gives null.
        /// </summary>
        private static AndroidX.AppCompat.Widget.Toolbar FindToolbar(AView? view)
        {
            var tb = view as AndroidX.AppCompat.Widget.Toolbar;
            if (tb != null) return tb;

            var vg = view as Android.Views.ViewGroup;
            if (vg != null)
            {
                for (int i = 0; i < vg.ChildCount; i++)
                {
                    var found = FindToolbar(vg.GetChildAt(i));
                    if (found != null) return found;
                }
            }
            return null;
        }

        /// <summary>
        /// A positive app-wide StatusBarHeight wins. Otherwise the system status_bar_height dimen
        /// is read, and the result is 0 if it can't be found.
        /// </summary>
        private int GetStatusBarHeight()
        {
            if (App.AppConstants.StatusBarHeight > 0)
                return App.AppConstants.StatusBarHeight;

            var id = Resources.GetIdentifier("status_bar_height", "dimen", "android");
            return id > 0 ? Resources.GetDimensionPixelSize(id) : 0;
        }
    }
}
