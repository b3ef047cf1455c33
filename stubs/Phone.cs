// Stand-in for the phone itself: it installs the app head from its manifest and Assets, launches its MainLauncher
// activity on its own main thread, performs back gestures, and shows what the app did. Tests and the example use
// it; the app never does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace StandIn
{
    public enum NavigationBarPosition
    {
        Bottom,
        Side,
        None,
    }

    public class Phone : IDisposable
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _mainThread;
        private string _appFolder;
        private int _pending;

        public Phone()
        {
            StorageRoot = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(StorageRoot, Android.OS.Environment.DirectoryDownloads));
            AndroidId = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
            Current = this;
            _mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _mainThread.Start();
        }

        /// <summary>The phone that the app runs on: the one made last.</summary>
        public static Phone Current { get; private set; }

        public int ApiLevel { get; set; } = 35;

        public float Density { get; set; } = 2.75f;

        public int ScreenWidth { get; set; } = 1080;

        public int ScreenHeight { get; set; } = 2400;

        public int StatusBarHeight { get; set; } = 66;

        public int NavigationBarHeight { get; set; } = 126;

        public NavigationBarPosition NavigationBar { get; set; } = NavigationBarPosition.Bottom;

        public bool HasHardwareKeys { get; set; }

        public bool ExternalStorageEmulated { get; set; } = true;

        public string StorageRoot { get; }

        public string AndroidId { get; set; }

        public XDocument Manifest { get; private set; }

        public string PackageName { get; private set; }

        public string VersionName { get; private set; }

        public int VersionCode { get; private set; }

        public string AssetsFolder { get; private set; }

        public List<Activity> Activities { get; } = new List<Activity>();

        /// <summary>Intents started that are no activity of the app, with the context that started them.</summary>
        public List<(Intent Intent, Context From)> Intents { get; } = new List<(Intent, Context)>();

        public List<Intent> Broadcasts { get; } = new List<Intent>();

        public List<AlertDialog> Dialogs { get; } = new List<AlertDialog>();

        public bool KeyboardShown { get; internal set; }

        public View FocusedView { get; private set; }

        /// <summary>The file that the media player plays.</summary>
        public string Playing { get; internal set; }

        /// <summary>Media players made and not yet released.</summary>
        public int MediaPlayersHeld { get; internal set; }

        /// <summary>Asset files opened and not yet closed.</summary>
        public int AssetFilesOpen { get; internal set; }

        /// <summary>The file that the microphone records into.</summary>
        public string RecordingFile { get; internal set; }

        public Activity TopActivity => Activities.LastOrDefault(a => !a.IsFinishing);

        private Assembly App { get; set; }

        internal List<Android.Media.MediaPlayer> PlayersPlaying { get; } = new List<Android.Media.MediaPlayer>();

        internal InputMethodManager InputMethodManager { get; } = new InputMethodManager();

        internal IBinder WindowToken { get; } = new Android.OS.Binder();

        /// <summary>Installs the app: its assembly, and its folder with Properties/AndroidManifest.xml, Resources and Assets.</summary>
        public void Install(Assembly app, string folder)
        {
            App = app;
            _appFolder = folder;
            Manifest = XDocument.Load(Path.Combine(folder, "Properties", "AndroidManifest.xml"));
            PackageName = (string)Manifest.Root.Attribute("package");
            VersionName = (string)Manifest.Root.Attribute(AndroidNs + "versionName");
            VersionCode = (int)Manifest.Root.Attribute(AndroidNs + "versionCode");
            AssetsFolder = Path.Combine(StorageRoot, "data", PackageName, "assets");
            Directory.CreateDirectory(AssetsFolder);
            var assets = Path.Combine(folder, "Assets");
            if (Directory.Exists(assets))
                foreach (var file in Directory.GetFiles(assets))
                    File.Copy(file, Path.Combine(AssetsFolder, Path.GetFileName(file)));
            Android.App.Application.Context ??= new Android.App.Application();
        }

        /// <summary>Starts the app's MainLauncher activity with extras given as key=value, and waits until it is idle.</summary>
        public void Launch(params string[] extras)
        {
            var launcher = App.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var intent = new Intent(Android.App.Application.Context, launcher);
            foreach (var extra in extras)
            {
                var equals = extra.IndexOf('=');
                intent.PutExtra(extra.Substring(0, equals), extra.Substring(equals + 1));
            }
            Post(() => LaunchActivity(intent));
            Idle();
        }

        /// <summary>A back gesture: from API 33 the top activity's back callback, else its OnBackPressed.</summary>
        public void Back()
        {
            Run(() =>
            {
                var activity = TopActivity;
                // From API 33 a registered back callback always wins here. Android routes back
                // gestures to such callbacks only when the app opts in with
                // android:enableOnBackInvokedCallback in its manifest, and otherwise calls
                // OnBackPressed.
                var callback = ApiLevel >= 33 ? activity.OnBackInvokedDispatcher.Top : null;
                if (callback != null)
                    callback.OnBackInvoked();
                else
                    activity.OnBackPressed();
            });
            Idle();
        }

        /// <summary>The media that plays comes to its end.</summary>
        public void EndPlayback() => Run(() =>
        {
            foreach (var player in PlayersPlaying.ToArray())
                player.Complete();
        });

        public void Post(Action action)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(action);
        }

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public void Run(Action action) => Run<object>(() =>
        {
            action();
            return null;
        });

        public T Run<T>(Func<T> func)
        {
            if (Thread.CurrentThread == _mainThread)
                return func();
            var result = new TaskCompletionSource<T>();
            Post(() =>
            {
                try
                {
                    result.SetResult(func());
                }
                catch (Exception ex)
                {
                    result.SetException(ex);
                }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        /// <summary>Starts the task on the main thread, waits until it ends and the phone is idle.</summary>
        public void Run(Func<Task> func)
        {
            Run<Task>(func).GetAwaiter().GetResult();
            Idle();
        }

        /// <summary>Waits until the main thread has nothing left to do.</summary>
        public void Idle()
        {
            while (Volatile.Read(ref _pending) > 0 && Thread.CurrentThread != _mainThread)
                Thread.Sleep(1);
        }

        public void Dispose()
        {
            _queue.CompleteAdding();
            _mainThread.Join();
            Directory.Delete(StorageRoot, true);
        }

        internal void StartActivity(Context from, Intent intent)
        {
            if (intent.Component != null && typeof(Activity).IsAssignableFrom(intent.Component))
                Post(() => LaunchActivity(intent));
            else
            {
                // The file-URI check here keys on the phone's API level, while Android applies it
                // by the app's target SDK. An intent for no activity of the app is only recorded,
                // where Android would start a matching app or throw ActivityNotFoundException.
                if (ApiLevel >= 24)
                    RefuseFileUris(intent);
                Intents.Add((intent, from));
            }
        }

        /// <summary>As Android does from API 24: a file:// URI in the data or stream of an intent, or of the intent that
        /// a chooser holds, may not leave the app.</summary>
        private static void RefuseFileUris(Intent intent)
        {
            foreach (var uri in new[] { intent.Data, intent.GetParcelableExtra(Intent.ExtraStream) })
                if (uri?.ToString().StartsWith("file://") == true)
                    throw new FileUriExposedException(uri + " exposed beyond app through Intent");
            if (intent.GetParcelableExtra(Intent.ExtraIntent) is Intent target)
                RefuseFileUris(target);
        }

        internal void Focus(View view)
        {
            if (FocusedView == view)
                return;
            FocusedView?.SetFocused(false);
            FocusedView = view;
            view.SetFocused(true);
        }

        internal string ResourcePath(string reference)
        {
            var parts = reference.TrimStart('@').Split('/');
            return Path.Combine(_appFolder, "Resources", parts[0], parts[1] + ".xml");
        }

        internal DisplayMetrics RealMetrics() =>
            new DisplayMetrics { Density = Density, WidthPixels = ScreenWidth, HeightPixels = ScreenHeight };

        internal DisplayMetrics UsableMetrics()
        {
            var metrics = RealMetrics();
            if (NavigationBar == NavigationBarPosition.Bottom)
                metrics.HeightPixels -= NavigationBarHeight;
            if (NavigationBar == NavigationBarPosition.Side)
                metrics.WidthPixels -= NavigationBarHeight;
            return metrics;
        }

        private void LaunchActivity(Intent intent)
        {
            // The previous activity is neither paused nor stopped here, unlike Android, which
            // pauses it before the new one resumes. A NoHistory one is only finished.
            var previous = TopActivity;
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            Activities.Add(activity);
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            if (previous?.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                previous.Finish();
            var decor = activity.Window.DecorView;
            decor.DispatchAttachedToWindow();
            var usable = UsableMetrics();
            decor.Layout(0, 0, usable.WidthPixels, usable.HeightPixels);
        }

        private void Loop()
        {
            Looper.PrepareMainLooper();
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    // An exception thrown on the main thread is only written to the console and
                    // the loop goes on, unlike Android, where it ends the app's process.
                    action();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("E/AndroidRuntime: FATAL EXCEPTION: main " + ex);
                }
                Interlocked.Decrement(ref _pending);
            }
        }

        private class MainThreadContext : SynchronizationContext
        {
            private readonly Phone _phone;

            public MainThreadContext(Phone phone)
            {
                _phone = phone;
            }

            public override void Post(SendOrPostCallback d, object state) => _phone.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _phone.Run(() => d(state));
        }
    }
}
