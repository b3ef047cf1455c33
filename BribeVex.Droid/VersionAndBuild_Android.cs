/*
 * Reports the installed package's version name and version code to shared code, reading the
 * package info once when the dependency service constructs it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using BribeVex.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(BribeVex.Droid.VersionAndBuild_Android))]

namespace BribeVex.Droid
{
    public class VersionAndBuild_Android : IAppVersionAndBuild
    {
        private PackageInfo _appInfo;

        public VersionAndBuild_Android()
        {
            var context = global::Android.App.Application.Context;
            _appInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
        }

        public string GetVersionNumber()
        {
            return _appInfo.VersionName;
        }

        public string GetBuildNumber()
        {
            // The integer version code is returned as a decimal string.
            return _appInfo.VersionCode.ToString();
        }
    }
}
