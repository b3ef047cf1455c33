// Stand-in for the Xamarin.Forms Android platform (Xamarin.Forms.Platform.Android): Forms.Init with the platform
// services, the activity that loads the application, and the resource, image and colour helpers that the app calls.
// Xamarin.Forms Core itself is the real package.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using StandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(SystemResourcesProvider))]
[assembly: ExportRenderer(typeof(Page), typeof(PageRenderer))]
[assembly: ExportRenderer(typeof(Entry), typeof(EntryRenderer))]
[assembly: ExportRenderer(typeof(Editor), typeof(EditorRenderer))]
[assembly: ExportRenderer(typeof(Label), typeof(LabelRenderer))]
[assembly: ExportRenderer(typeof(ScrollView), typeof(ScrollViewRenderer))]
[assembly: ExportRenderer(typeof(NavigationPage), typeof(Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer))]
[assembly: ExportRenderer(typeof(TabbedPage), typeof(Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer))]

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        [Obsolete("Use the renderer's own Context")]
        public static Context Context { get; private set; }

        /// <summary>Sets up Forms for the activity: platform services, renderers, dependencies and drawables.</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            ResourceManager.DrawableClass = activity.GetType().Assembly.GetTypes().FirstOrDefault(t => t.Name == "Drawable");
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    internal class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => global::Android.OS.Looper.MyLooper() != global::Android.OS.Looper.MainLooper;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light; the Forms Android platform reads the device's night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Phone.Current.Post(action);

        public Ticker CreateTicker() => new PhoneTicker();

        /// <summary>The platform's own assembly comes first, so that the app's renderers replace its defaults.</summary>
        public Assembly[] GetAssemblies() =>
            AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == typeof(AndroidPlatformServices).Assembly ? 0 : 1).ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        public void OpenUriAction(Uri uri) =>
            Forms.Context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())).AddFlags(ActivityFlags.NewTask));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Phone.Current.Post(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => ((global::Android.App.Activity)Forms.Context).Finish();

        /// <summary>
        /// Constraints are ignored and the native view's current size is returned; Forms Android
        /// asks the renderer's GetDesiredSize with them.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            Platform.GetRenderer(view) is IVisualElementRenderer renderer
                ? new SizeRequest(new Size(renderer.View.Width, renderer.View.Height))
                : new SizeRequest();

        /// <summary>The app's private folder on the phone.</summary>
        private class AppStorage : IIsolatedStorageFile
        {
            private static string Full(string path) => Path.Combine(Phone.Current.StorageRoot, "data", Phone.Current.PackageName, "files", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        private class PhoneTicker : Ticker
        {
            private Timer _timer;

            /// <summary>
            /// Ticks every 16 ms on a timer; Forms Android drives its ticker from a ValueAnimator
            /// tied to the display frames.
            /// </summary>
            protected override void EnableTimer() =>
                _timer = new Timer(_ => Phone.Current.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => _timer?.Dispose();
        }
    }

    /// <summary>Application-wide resources that the platform gives to Forms: none here.</summary>
    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>An activity that hosts a Forms application.</summary>
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        private Xamarin.Forms.Application _application;

        /// <summary>Shows the application's main page through its renderer.</summary>
        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            _application = application;
            SetContentView(Platform.CreateRendererWithContext(application.MainPage, this).View);
        }

        /// <summary>The main page handles back first, a navigation page by popping; else the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (_application?.MainPage?.SendBackButtonPressed() == true)
                return;
            base.OnBackPressed();
        }
    }

    public static class ResourceManager
    {
        public static Type DrawableClass { get; set; }

        /// <summary>The drawable named like the file, without its extension.</summary>
        public static global::Android.Graphics.Drawables.Drawable GetDrawable(Context context, string name)
        {
            var field = DrawableClass?.GetField(Path.GetFileNameWithoutExtension(name));
            if (field == null)
                throw new global::Android.Content.Res.Resources.NotFoundException(name);
            return new global::Android.Graphics.Drawables.Drawable((int)field.GetValue(null));
        }
    }

    public sealed class ImageLoaderSourceHandler
    {
        /// <summary>A bitmap of the source's bytes: downloaded, read from the file, or the stream's.</summary>
        public async Task<global::Android.Graphics.Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            Stream stream;
            if (imagesource is UriImageSource uriSource)
                stream = await Device.PlatformServices.GetStreamAsync(uriSource.Uri, cancelationToken);
            else if (imagesource is FileImageSource fileSource)
                stream = File.OpenRead(fileSource.File);
            else
                stream = await ((IStreamImageSource)imagesource).GetStreamAsync(cancelationToken);
            using (stream)
            using (var bytes = new MemoryStream())
            {
                await stream.CopyToAsync(bytes);
                // Any bytes become a bitmap here; Android's BitmapFactory decoding gives null for
                // data that is not an image.
                return new global::Android.Graphics.Bitmap(bytes.ToArray());
            }
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            global::Android.Graphics.Color.Argb((int)(color.A * 255), (int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255));
    }
}
