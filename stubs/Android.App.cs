// Stand-in for Android.App of Xamarin.Android: activities, the application context and alert dialogs, whose
// life the stand-in phone drives.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using StandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }
    }

    /// <summary>The application-wide context of the installed app.</summary>
    public class Application : Context
    {
        public static Context Context { get; internal set; }
    }

    public class ActionBar : Java.Lang.Object
    {
        public bool IsShowing { get; private set; } = true;

        public void Hide() => IsShowing = false;
    }

    /// <summary>A screen. The phone creates it and calls OnCreate, OnStart and OnResume on its main thread.</summary>
    public class Activity : Context
    {
        public Activity()
        {
            Window = new Android.Views.Window(this);
        }

        public Intent Intent { get; internal set; }

        public Android.Views.Window Window { get; }

        public Android.Views.IWindowManager WindowManager { get; } = new Android.Views.WindowManagerImpl();

        /// <summary>
        /// Gives the phone's focused view whichever activity asks, unlike Android, where it is the
        /// focused view in this activity's own window.
        /// </summary>
        public Android.Views.View CurrentFocus => Phone.Current.FocusedView;

        public ActionBar ActionBar { get; } = new ActionBar();

        public Android.Window.OnBackInvokedDispatcher OnBackInvokedDispatcher { get; } = new Android.Window.OnBackInvokedDispatcher();

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState) => OnCreate(savedInstanceState);

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        /// <summary>Without other handling, back finishes the activity.</summary>
        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Only sets IsFinishing, unlike Android, where finishing goes on to pause, stop and
        /// destroy the activity; no lifecycle callback runs here.
        /// </summary>
        public void Finish() => IsFinishing = true;

        /// <summary>
        /// Replaces every child of the decor view with the given view, unlike Android, which places
        /// the content inside the decor view's content frame and keeps the window's own views
        /// around it.
        /// </summary>
        public void SetContentView(Android.Views.View view)
        {
            Window.DecorView.RemoveAllViews();
            Window.DecorView.AddView(view);
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformStart() => OnStart();

        internal void PerformResume() => OnResume();
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
    }

    /// <summary>A dialog that the phone shows; its buttons can be clicked.</summary>
    public class AlertDialog : Java.Lang.Object
    {
        private readonly Dictionary<int, Android.Widget.Button> _buttons = new Dictionary<int, Android.Widget.Button>();

        private AlertDialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string Title { get; private set; }

        public Android.Views.View View { get; private set; }

        public bool IsShowing { get; private set; }

        public Android.Widget.Button GetButton(int whichButton) =>
            _buttons.TryGetValue(whichButton, out var button) ? button : null;

        public void Show()
        {
            IsShowing = true;
            Phone.Current.Dialogs.Add(this);
        }

        public void Dismiss() => IsShowing = false;

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetView(Android.Views.View view)
            {
                _dialog.View = view;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) =>
                SetButton((int)DialogButtonType.Positive, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) =>
                SetButton((int)DialogButtonType.Negative, text, handler);

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }

            private Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                var button = new Android.Widget.Button(_dialog.Context) { Text = text };
                button.Click += (s, e) =>
                {
                    handler?.Invoke(_dialog, new DialogClickEventArgs(which));
                    _dialog.Dismiss();
                };
                _dialog._buttons[which] = button;
                return this;
            }
        }
    }
}
