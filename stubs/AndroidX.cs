// Stand-in for AndroidX (AppCompat, Core, ViewPager) and Google's Material components of Xamarin.Android: only the
// members that the app calls. FileProvider maps files to content URIs from the installed manifest.
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using StandIn;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : Android.Views.ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager : Android.Views.ViewGroup
    {
        public ViewPager(Context context) : base(context)
        {
        }
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>Gives content URIs for files under the paths that the manifest's provider names.</summary>
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var phone = Phone.Current;
            var android = XNamespace.Get("http://schemas.android.com/apk/res/android");
            var provider = phone.Manifest.Descendants("provider").FirstOrDefault(p => (string)p.Attribute(android + "authorities") == authority)
                ?? throw new Java.Lang.IllegalArgumentException("Couldn't find meta-data for provider with authority " + authority);
            var resource = (string)provider.Element("meta-data").Attribute(android + "resource");
            var paths = XDocument.Load(phone.ResourcePath(resource));
            var fullPath = file.AbsolutePath;
            // Only external-path roots are matched; Android's FileProvider also reads files-path,
            // cache-path and the other root tags, which here end in the exception below.
            foreach (var entry in paths.Root.Elements("external-path"))
            {
                var root = System.IO.Path.GetFullPath(System.IO.Path.Combine(phone.StorageRoot, (string)entry.Attribute("path")));
                if (fullPath.StartsWith(root.TrimEnd('/') + "/"))
                    return Android.Net.Uri.Parse($"content://{authority}/{(string)entry.Attribute("name")}/{fullPath.Substring(root.TrimEnd('/').Length + 1)}");
            }
            throw new Java.Lang.IllegalArgumentException("Failed to find configured root that contains " + fullPath);
        }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : global::Android.Widget.ImageButton
    {
        public FloatingActionButton(Context context) : base(context)
        {
        }

        public ColorStateList BackgroundTintList { get; set; }
    }
}

namespace Google.Android.Material.Tabs
{
    using System.Collections.Generic;

    /// <summary>A strip of tabs.</summary>
    public class TabLayout : global::Android.Views.ViewGroup
    {
        public const int ModeScrollable = 0;
        public const int ModeFixed = 1;

        private readonly List<Tab> _tabs = new List<Tab>();

        public TabLayout(Context context) : base(context)
        {
        }

        public int TabMode { get; set; } = ModeFixed;

        public Tab NewTab() => new Tab();

        public void AddTab(Tab tab) => _tabs.Add(tab);

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        public class Tab : Java.Lang.Object
        {
            public string Text { get; private set; }

            public Drawable Icon { get; private set; }

            public Tab SetText(string text)
            {
                Text = text;
                return this;
            }

            public Tab SetIcon(int resId)
            {
                Icon = new Drawable(resId);
                return this;
            }
        }
    }
}
