using System;
using System.Net;
using Android.App;
using Android.Content;
using BribeVex.Helpers;
using BribeVex.UserData;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Java.IO;
using Environment = Android.OS.Environment;
using System.Threading.Tasks;
using System.IO;
using Android.OS;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(BribeVex.Droid.SaveFileImplementation))]

namespace BribeVex.Droid
{
    /// <summary>
    /// Writes a memory stream to a file and saves downloaded images to external storage, then tells
    /// the gallery about them.
    /// </summary>
    class SaveFileImplementation : Activity, ISaveFile
    {
        public string Save(MemoryStream stream, string fileNameToSave)
        {
            // The folder lies under external storage whether or not that storage is emulated.
            String root = Android.OS.Environment.ExternalStorageDirectory.ToString();

            Java.IO.File myDir = new Java.IO.File(root + "/" + "Evrotro");
            // Mkdir returns false and changes nothing when the folder already exists, so repeated
            // saves reuse it.
            myDir.Mkdir();
            Java.IO.File file = new Java.IO.File(myDir, fileNameToSave);
            var finalPath = file.Path;

            // A file with the same name is deleted first, so a save always replaces the earlier
            // content.
            if (file.Exists())
            {
                file.Delete();
            }
            FileOutputStream fileOutput = new FileOutputStream(file);
            try
            {
                fileOutput.Write(stream.ToArray());
                fileOutput.Flush();
            }
            finally
            {
                // Closed even when the write fails, so the file is never left open.
                fileOutput.Close();
            }
            // The absolute path is returned so the caller can open or share the saved file.
            return finalPath;
        }

        public async Task SaveImageToGallery(ImageSource image)
        {
            // Only URI images can be downloaded; any other image source returns without doing
            // anything.
            if (!(image is UriImageSource)) return;
            var uriSource = image as UriImageSource;
            using var webClient = new WebClient();
            var uri = uriSource.Uri;
            string localPath = "";
            // The handler runs only after the download finishes. An empty or null result saves
            // nothing.
            webClient.DownloadDataCompleted += (s, e) =>
            {
                try
                {
                    byte[] bytes = e.Result;
                    if (bytes != null)
                        if (bytes.Length > 0)
                        {
                            //to get the app's folder on external storage
                            string storedPath =
                                System.IO.Path.Combine(
                                    Android.OS.Environment
                                        .ExternalStorageDirectory.AbsolutePath,
                                    "Evrotro"); 


                            // create the folder.
                            if (!System.IO.Directory.Exists(storedPath))
                            {
                                System.IO.Directory.CreateDirectory(storedPath);
                            }

                            // save the image.
                            var fileName = "image_" + DateTime.Now.Ticks.ToString() + ".png";
                            // The name is built from the current tick count, so each saved image
                            // gets a new file.
                            System.IO.File.WriteAllBytes(
                                System.IO.Path.Combine(storedPath,
                                    fileName), bytes);
                            localPath = "file://" + storedPath + "/" + fileName;

                            // tell the media scanner about the new file so that it is
                            // immediately available to the user.
                            Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
                            Android.Net.Uri contentUri =
                                Android.Net.Uri.Parse(localPath);
                            mediaScanIntent.SetData(contentUri);
                            CrossCurrentActivity.Current.Activity.SendBroadcast(mediaScanIntent);
                        }
                }
                catch (Java.Lang.Exception ex)
                {
                    // Errors are passed to the app's handler so a failed save does not crash the
                    // event thread.
                    GlobalFunctions.RegisterUnhandledException(this, ex);
                }
                catch (Exception ex)
                {
                    GlobalFunctions.RegisterUnhandledException(this, ex);
                }
            };

            // Download internet image to memory. A failed download has already been reported by the
            // handler above, so it is not thrown again.
            try
            {
                await webClient.DownloadDataTaskAsync(uri);
            }
            catch (WebException)
            {
            }
        }
    }
}
