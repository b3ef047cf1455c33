// Stand-in for Android.Content, Android.Content.PM and Android.Content.Res of Xamarin.Android: contexts, intents,
// the package manager, resources and assets, answered from the stand-in phone and the app it installed.
using System;
using System.IO;
using Android.OS;
using StandIn;

namespace Android.Content
{
    /// <summary>The app's view of the phone. Whatever starts or broadcasts here, the phone sees.</summary>
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        public virtual void StartActivity(Intent intent) => Phone.Current.StartActivity(this, intent);

        /// <summary>
        /// Only records the intent on the phone, unlike Android, where matching broadcast receivers
        /// get it.
        /// </summary>
        public virtual void SendBroadcast(Intent intent) => Phone.Current.Broadcasts.Add(intent);

        /// <summary>
        /// Answers only the input method service and gives null for every other name, unlike
        /// Android, which returns a manager for each system service it knows.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == InputMethodService ? Phone.Current.InputMethodManager : null;

        public Context ApplicationContext => Android.App.Application.Context;

        public string PackageName => Phone.Current.PackageName;

        public PM.PackageManager PackageManager { get; } = new PM.PackageManager();

        public Res.Resources Resources { get; } = new Res.Resources();

        public Res.AssetManager Assets { get; } = new Res.AssetManager();

        public ContentResolver ContentResolver { get; } = new ContentResolver();
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearWhenTaskReset = 0x80000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
    }

    /// <summary>What to start or broadcast: an action or an activity type, data, type, flags and extras.</summary>
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; }

        public Type Component { get; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Bundle Extras { get; private set; }

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public Intent PutExtras(Bundle extras)
        {
            foreach (var key in extras.KeySet())
                Put(key, extras.Get(key));
            return this;
        }

        public string GetStringExtra(string name) => Extras?.Get(name) as string;

        public object GetParcelableExtra(string name) => Extras?.Get(name);

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        private Intent Put(string name, object value)
        {
            Extras ??= new Bundle();
            Extras.Values[name] = value;
            return this;
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }

        public string VersionName { get; internal set; }

        public int VersionCode { get; internal set; }
    }

    /// <summary>Knows the one app installed on the phone, from its manifest.</summary>
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// Knows only the installed app's own package, so any other name throws
        /// NameNotFoundException, even where Android would find another installed package.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var phone = Phone.Current;
            if (packageName != phone.PackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = phone.VersionName, VersionCode = phone.VersionCode };
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content.Res
{
    using Android.Util;

    public class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(Android.Graphics.Color color)
        {
            DefaultColor = color;
        }

        public Android.Graphics.Color DefaultColor { get; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color);
    }

    /// <summary>The framework's dimensions and the phone's display metrics.</summary>
    public class Resources : Java.Lang.Object
    {
        private const int StatusBarHeightId = 0x01050000;
        private const int NavigationBarHeightId = 0x01050001;

        public DisplayMetrics DisplayMetrics => Phone.Current.UsableMetrics();

        /// <summary>
        /// Resolves only the two android dimen names and gives 0 for everything else, unlike
        /// Android, which looks up any resource that exists.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (defType != "dimen" || defPackage != "android")
                return 0;
            return name == "status_bar_height" ? StatusBarHeightId : name == "navigation_bar_height" ? NavigationBarHeightId : 0;
        }

        public int GetDimensionPixelSize(int id)
        {
            switch (id)
            {
                case StatusBarHeightId: return Phone.Current.StatusBarHeight;
                case NavigationBarHeightId: return Phone.Current.NavigationBarHeight;
                default: throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            }
        }

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string name) : base(name) { }
        }
    }

    /// <summary>The installed app's Assets folder.</summary>
    public class AssetManager : Java.Lang.Object
    {
        public AssetFileDescriptor OpenFd(string fileName)
        {
            var path = Path.Combine(Phone.Current.AssetsFolder, fileName);
            // Throws System.IO.FileNotFoundException, unlike Xamarin.Android, where a missing
            // asset surfaces as Java.IO.FileNotFoundException.
            if (!File.Exists(path))
                throw new FileNotFoundException(fileName);
            return new AssetFileDescriptor(path);
        }
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(string path)
        {
            FileDescriptor = new Java.IO.FileDescriptor(path);
            Length = new FileInfo(path).Length;
            Phone.Current.AssetFilesOpen++;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        /// <summary>
        /// Always 0 because the descriptor opens the asset file itself, unlike Android, where it
        /// points into the app package at the asset's offset.
        /// </summary>
        public long StartOffset => 0;

        public long Length { get; }

        public void Close() => Phone.Current.AssetFilesOpen--;
    }
}
