// Stand-in for Android.Views, Android.Views.InputMethods and Android.Window of Xamarin.Android: a view tree that
// holds what the app puts in it, windows, insets and the display, answered from the stand-in phone.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using StandIn;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public enum StatusBarVisibility
    {
        Visible = 0,
    }

    [Flags]
    public enum SystemUiFlags
    {
        LightStatusBar = 0x2000,
    }

    public class View : Java.Lang.Object
    {
        private int _left, _top, _right, _bottom;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Resources Resources => Context.Resources;

        public ViewGroup Parent { get; internal set; }

        public ViewStates Visibility { get; set; }

        public Drawable Background { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public bool HorizontalScrollBarEnabled { get; set; } = true;

        public bool VerticalScrollBarEnabled { get; set; } = true;

        /// <summary>With SystemUiFlags.LightStatusBar the status bar's text and icons are dark, else white.</summary>
        public StatusBarVisibility SystemUiVisibility { get; set; }

        public bool IsAttachedToWindow { get; private set; }

        public bool IsFocused { get; private set; }

        public bool IsLayoutRequested { get; private set; }

        public int Width => _right - _left;

        public int Height => _bottom - _top;

        public IBinder WindowToken => IsAttachedToWindow ? Phone.Current.WindowToken : null;

        public WindowInsets RootWindowInsets => IsAttachedToWindow ? new WindowInsets() : null;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public event EventHandler Click;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        /// <summary>
        /// Always true; Android's RequestFocus returns false for a view that is hidden or not
        /// focusable.
        /// </summary>
        public bool RequestFocus()
        {
            Phone.Current.Focus(this);
            return true;
        }

        internal void SetFocused(bool focused)
        {
            IsFocused = focused;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public void RequestLayout() => IsLayoutRequested = true;

        public void BringToFront() => Parent?.MoveToFront(this);

        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != _left || t != _top || r != _right || b != _bottom;
            _left = l;
            _top = t;
            _right = r;
            _bottom = b;
            IsLayoutRequested = false;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        internal virtual void DispatchAttachedToWindow()
        {
            IsAttachedToWindow = true;
            OnAttachedToWindow();
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public bool ClipToPadding { get; private set; } = true;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        /// <summary>
        /// No parent check here; Android's AddView throws IllegalStateException when the child
        /// already has a parent.
        /// </summary>
        public void AddView(View child)
        {
            _children.Add(child);
            child.Parent = this;
            OnViewAdded(child);
            if (IsAttachedToWindow)
                child.DispatchAttachedToWindow();
        }

        /// <summary>
        /// The child keeps IsAttachedToWindow here, whereas Android detaches a removed child from
        /// the window.
        /// </summary>
        public void RemoveView(View child)
        {
            if (_children.Remove(child))
                child.Parent = null;
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children.ToArray())
                RemoveView(child);
        }

        public virtual void OnViewAdded(View child)
        {
        }

        public void SetClipToPadding(bool clipToPadding) => ClipToPadding = clipToPadding;

        internal void MoveToFront(View child)
        {
            if (_children.Remove(child))
                _children.Add(child);
        }

        /// <summary>Each child fills this group.</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // In Android ViewGroup.OnLayout is abstract; here every child is stretched over the
            // group regardless of its layout parameters.
            foreach (var child in _children.ToArray())
                child.Layout(0, 0, r - l, b - t);
        }

        internal override void DispatchAttachedToWindow()
        {
            base.DispatchAttachedToWindow();
            foreach (var child in _children.ToArray())
                child.DispatchAttachedToWindow();
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
        TranslucentStatus = 0x4000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; set; }
    }

    /// <summary>An activity's window: flags, bar colours and the decor view that holds its content.</summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            DecorView = new ViewGroup(context);
        }

        public ViewGroup DecorView { get; }

        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public Android.Graphics.Color NavigationBarColor { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;

        public void SetNavigationBarColor(Android.Graphics.Color color) => NavigationBarColor = color;
    }

    /// <summary>The system bars' insets of the phone's window.</summary>
    public class WindowInsets : Java.Lang.Object
    {
        private static int Bottom => Phone.Current.NavigationBar == NavigationBarPosition.Bottom ? Phone.Current.NavigationBarHeight : 0;

        public int StableInsetBottom => Bottom;

        /// <summary>
        /// Top is always 0 here, even for the status bar type, which in Android reports the status
        /// bar's height.
        /// </summary>
        public Android.Graphics.Insets GetInsets(int typeMask) =>
            Android.Graphics.Insets.Of(0, 0, 0, (typeMask & Type.NavigationBars()) != 0 ? Bottom : 0);

        public static class Type
        {
            public static int NavigationBars() => 2;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        /// <summary>The size that apps may use: the screen less a shown navigation bar.</summary>
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics) => Fill(outMetrics, Phone.Current.UsableMetrics());

        public void GetRealMetrics(Android.Util.DisplayMetrics outMetrics) => Fill(outMetrics, Phone.Current.RealMetrics());

        /// <summary>
        /// Only density and the two pixel sizes are copied; Android's GetMetrics also fills
        /// DensityDpi, Xdpi, Ydpi and ScaledDensity.
        /// </summary>
        private static void Fill(Android.Util.DisplayMetrics outMetrics, Android.Util.DisplayMetrics metrics)
        {
            outMetrics.Density = metrics.Density;
            outMetrics.WidthPixels = metrics.WidthPixels;
            outMetrics.HeightPixels = metrics.HeightPixels;
        }
    }

    public class ViewConfiguration : Java.Lang.Object
    {
        public static ViewConfiguration Get(Context context) => new ViewConfiguration();

        public bool HasPermanentMenuKey => Phone.Current.HasHardwareKeys;
    }

    public enum Keycode
    {
        Back = 4,
    }

    public static class KeyCharacterMap
    {
        public static bool DeviceHasKey(Keycode keyCode) => Phone.Current.HasHardwareKeys;
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    public enum HideSoftInputFlags
    {
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    /// <summary>The phone's keyboard: shown for a view, hidden for a window token.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the view and flags and always shows the keyboard; Android returns false when the
        /// view is not the focused editor.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            Phone.Current.KeyboardShown = true;
            return true;
        }

        /// <summary>
        /// Flags are ignored; in Android ImplicitOnly leaves a keyboard that was shown explicitly
        /// on screen.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            if (windowToken == null || !Phone.Current.KeyboardShown)
                return false;
            Phone.Current.KeyboardShown = false;
            return true;
        }
    }
}

namespace Android.Window
{
    using System.Linq;

    public interface IOnBackInvokedCallback
    {
        void OnBackInvoked();
    }

    /// <summary>Holds an activity's back callbacks; the phone calls the one of highest priority, the latest first.</summary>
    public class OnBackInvokedDispatcher : Java.Lang.Object
    {
        public const int PriorityDefault = 0;

        private readonly List<(int Priority, IOnBackInvokedCallback Callback)> _callbacks = new List<(int, IOnBackInvokedCallback)>();

        /// <summary>
        /// Adding a callback twice keeps two entries here; Android re-registers it with the new
        /// priority.
        /// </summary>
        public void RegisterOnBackInvokedCallback(int priority, IOnBackInvokedCallback callback) => _callbacks.Add((priority, callback));

        internal IOnBackInvokedCallback Top =>
            _callbacks.Select((c, i) => (c, i)).OrderByDescending(x => x.c.Priority).ThenByDescending(x => x.i).Select(x => x.c.Callback).FirstOrDefault();
    }
}
