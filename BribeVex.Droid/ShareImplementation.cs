/*
 * Shares text, links and images on Android through send intents shown in the system chooser, and
 * opens URLs in a viewing app; the assembly attribute registers the class with the Xamarin.Forms
 * DependencyService. Methods start activities either from the application context captured at
 * construction or from the current activity supplied by the CurrentActivity plugin. Files and
 * images go to the receiving app as content URIs from the FileProvider whose authority is the
 * package name plus ".fileprovider". Images are first loaded into a bitmap and written as PNG
 * files in the public Downloads folder.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using AndroidX.Core.Content;
using BribeVex;
using BribeVex.Droid;
using BribeVex.Helpers;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using MimeTypes;
using IShare = BribeVex.IShare;

[assembly: Xamarin.Forms.Dependency(typeof(BribeVex.Droid.ShareImplementation))]

namespace BribeVex.Droid
{
    /// <summary>
    ///     Share image implementation.
    /// </summary>
    public class ShareImplementation : Activity, IShare
    {
        /// <summary>
        /// Application context rather than an activity, so any activity started from it needs the
        /// NewTask flag.
        /// </summary>
        private readonly Context context;

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="T:BribeVex.Droid.ShareImplementation" /> class.
        /// </summary>
        public ShareImplementation()
        {
            context = Android.App.Application.Context;
        }

        /// <inheritdoc />
        public void OpenUrl(string url)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            // Started from the application context, so it needs NewTask like the chooser in Show.
            intent.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
        }

        /// <inheritdoc />
        public Task Show(string title, string message, string filePath, string fileName)
        {
            // A content URI from the app's FileProvider, since a file URI may not leave the app.
            var uri = FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", new Java.IO.File(filePath));
            // GetExtension keeps the leading dot, so "report.pdf" passes ".pdf" to the MIME
            // lookup.
            var mimeType = MimeTypeMap.GetMimeType(System.IO.Path.GetExtension(fileName));

            var sharingIntent = new Intent(Intent.ActionSend);
            sharingIntent.PutExtra(Intent.ExtraStream, uri);
            // Lets the app the user picks read the content URI without holding storage permission
            // itself.
            sharingIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
            // The text body is left empty; the message travels only as the subject.
            sharingIntent.PutExtra(Intent.ExtraText, string.Empty);
            sharingIntent.PutExtra(Intent.ExtraSubject, message ?? string.Empty);
            sharingIntent.SetType(mimeType);

            var chooser = Intent.CreateChooser(sharingIntent, title ?? string.Empty);
            chooser.SetFlags(ActivityFlags.ClearTop);
            chooser.SetFlags(ActivityFlags.NewTask);

            // The returned task is already complete, so callers resume as soon as the chooser is
            // launched, not when sharing finishes.
            context.StartActivity(chooser);
            return Task.FromResult(true);
        }

        /// <summary>
        /// All three ShareAsync overloads funnel into shareImageAsync; only this one passes a URL.
        /// </summary>
        public async Task ShareAsync(string shareTitle, string url, ImageSource image, string message)
        {
            await shareImageAsync(shareTitle, message, image, url);
        }

        public async Task ShareAsync(string shareTitle, ImageSource image, string message)
        {
            await shareImageAsync(shareTitle, message, image);
        }

        public async Task ShareAsync(string shareTitle, string message)
        {
            await shareImageAsync(shareTitle, message);
        }

        /// <summary>
        /// Builds a plain-text send intent and upgrades it to an image share when an image loads.
        /// For example, message "Look" with url "U" gives the text "Look U", url alone gives "U",
        /// and message alone gives "Look".
        /// </summary>
        private async Task shareImageAsync(string shareTitle,
            string message = null,
            ImageSource image = null,
            string url = null)
        {
            Intent intent = new Intent(Intent.ActionSend);

            // The link follows the message; with neither, no text extra is added at all.
            var text = string.IsNullOrEmpty(url) ? message : string.IsNullOrEmpty(message) ? url : message + " " + url;
            if (!string.IsNullOrEmpty(text))
            {
                intent.PutExtra(Intent.ExtraText, text);
            }

            intent.AddFlags(ActivityFlags.ClearWhenTaskReset);
            intent.SetType("text/plain");

            // The type switches to image/png only after the PNG is written, so a failure before
            // that leaves the intent as text/plain.
            if (image is not null)
            {
                try
                {
                    var imageLoader = new ImageLoaderSourceHandler();

                    // ConfigureAwait(true) resumes on the captured context before the file and
                    // intent are touched.
                    var bitmap = await imageLoader.LoadImageAsync(image, this).ConfigureAwait(true);

                    // The tick count in the name gives each share its own file in Downloads
                    // instead of overwriting an earlier one.
                    var sdCardPath = Android.OS.Environment.GetExternalStoragePublicDirectory(
                        Android.OS.Environment.DirectoryDownloads + Java.IO.File.Separator + $"edu{DateTime.Now.Ticks.ToString()}.png");
                    sdCardPath.SetReadable(true);
                    using (var stream = new FileStream(sdCardPath.AbsolutePath, FileMode.Create))
                    {
                        // PNG is lossless, so Android ignores the quality argument of 100.
                        bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                    }
                    intent.SetType("image/png");

                    intent.SetFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
                    intent.SetFlags(ActivityFlags.GrantReadUriPermission);

                    intent.PutExtra(Intent.ExtraStream, FileProvider.GetUriForFile(CrossCurrentActivity.Current.Activity.ApplicationContext, CrossCurrentActivity.Current.Activity.ApplicationContext.PackageName + ".fileprovider", 
                        sdCardPath));                    

                }
                catch (Exception ex)
                {
                    // The exception is reported and swallowed, so the chooser below still opens
                    // without the image attached.
                    GlobalFunctions.RegisterUnhandledException(this, ex);
                }
            }
            // Started from the current activity, so the chooser opens in the app's own task.
            CrossCurrentActivity.Current.Activity.StartActivity(Intent.CreateChooser(intent, shareTitle));
        }

        /// <inheritdoc />
        public async Task Share(string shareTitle, string subject, string message, ImageSource image)
        {
            // Unlike shareImageAsync, subject and message go into separate extras, and each is
            // added only when non-empty.
            Intent shareIntent = new Intent(Intent.ActionSend);

            if (!string.IsNullOrEmpty(subject))
            {
                shareIntent.PutExtra(Intent.ExtraSubject, subject);
            }

            if (!string.IsNullOrEmpty(message))
            {
                shareIntent.PutExtra(Intent.ExtraText, message);
            }

            if (image is not null)
            {
                try
                {
                    // The type is set before loading, so it stays image/png even if loading or
                    // writing fails.
                    shareIntent.SetType("image/png");

                    var imageLoader = new ImageLoaderSourceHandler();

                    var bitmap = await imageLoader.LoadImageAsync(image, this).ConfigureAwait(true);

                    // A fixed file name, so each call overwrites the logo.png written by the
                    // previous one.
                    var sdCardPath = Android.OS.Environment.GetExternalStoragePublicDirectory(
                        Android.OS.Environment.DirectoryDownloads + Java.IO.File.Separator + "logo.png");

                    using (var stream = new FileStream(sdCardPath.AbsolutePath, FileMode.Create))
                    {
                        bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                    }

                    shareIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    // The URI comes from the context captured at construction, with the same
                    // FileProvider authority as Show.
                    shareIntent.PutExtra(Intent.ExtraStream, FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", sdCardPath));
                }
                catch (Exception ex)
                {
                    GlobalFunctions.RegisterUnhandledException(this, ex);
                }
            }

            CrossCurrentActivity.Current.Activity.StartActivity(Intent.CreateChooser(shareIntent, shareTitle));            
        }
    }
}
