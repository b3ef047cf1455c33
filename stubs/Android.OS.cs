// Stand-in for Android.OS, Android.Runtime, Android.Util, Android.Provider, Android.Net and Android.Animation of
// Xamarin.Android: only the members that the app calls, answered from the stand-in phone.
using System;
using System.Collections.Generic;
using StandIn;

namespace Android.OS
{
    /// <summary>Key-value extras of an intent or saved state.</summary>
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => Values.Keys;

        public object Get(string key) => Values.TryGetValue(key, out var value) ? value : null;
    }

    public class PersistableBundle : Bundle
    {
    }

    /// <summary>From API 24, a file:// URI in an intent that leaves the app.</summary>
    public class FileUriExposedException : Java.Lang.RuntimeException
    {
        public FileUriExposedException(string message) : base(message) { }
    }

    public enum BuildVersionCodes
    {
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Phone.Current.ApiLevel;
        }
    }

    /// <summary>External storage: folders under the phone's storage root.</summary>
    public static class Environment
    {
        public static readonly string DirectoryDownloads = "Download";

        public static bool IsExternalStorageEmulated => Phone.Current.ExternalStorageEmulated;

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Phone.Current.StorageRoot);

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(ExternalStorageDirectory, type);
    }

    /// <summary>The message loop of a thread; the phone's main thread has the main looper.</summary>
    public class Looper : Java.Lang.Object
    {
        [ThreadStatic]
        private static Looper _current;

        public static Looper MainLooper { get; private set; }

        public static Looper MyLooper() => _current;

        internal static void PrepareMainLooper()
        {
            _current = new Looper();
            MainLooper = _current;
        }
    }

    /// <summary>A window token.</summary>
    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
    }

    /// <summary>Resource ids are fixed at build time here, so there is nothing to update.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Warn(string tag, string msg) => Write("W", tag, msg);

        private static int Write(string level, string tag, string msg)
        {
            var line = $"{level}/{tag}: {msg}";
            Console.WriteLine(line);
            return line.Length;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) =>
            unit == ComplexUnitType.Dip ? value * metrics.Density : value;
    }
}

namespace Android.Provider
{
    using Android.Content;

    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(ContentResolver resolver, string name) =>
                name == AndroidId ? Phone.Current.AndroidId : null;
        }
    }

    /// <summary>Only named by a using of the app.</summary>
    public static class CallLog
    {
    }
}

namespace Android.Net
{
    /// <summary>A URI as Android parses it.</summary>
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string text) => new Uri(text);

        public override string ToString() => _text;
    }
}

namespace Android.OS
{
    public interface IParcelable
    {
    }
}

namespace Android.Animation
{
    /// <summary>Only named by a using of the app.</summary>
    public abstract class Animator : Java.Lang.Object
    {
    }
}
