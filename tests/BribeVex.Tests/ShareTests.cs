/*
 * Exercises the share service that the dependency service returns after launch. Every outgoing
 * intent is read from Phone.Intents together with the context that started it. Each share is
 * expected as one chooser intent with a matching title that wraps a send intent, and Chooser
 * unwraps that pair. Image shares copy the source file under Download in storage and pass it as a
 * file provider content URI. The saved-file share and OpenUrl start from the application context
 * in a new task.
 */
using System.IO;
using System.Linq;
using Android.Content;
using BribeVex.Droid;
using Xamarin.Forms;
using Xunit;

namespace BribeVex.Tests
{
    public class ShareTests : Launched
    {
        private readonly IShare _share;
        private readonly string _image;

        /// <summary>
        /// Launching first makes Get return the app's registered implementation and gives the
        /// shares a current activity. The three-byte file serves as content to compare after
        /// copying.
        /// </summary>
        public ShareTests()
        {
            Launch();
            _share = Get<IShare>();
            _image = Path.Combine(Phone.StorageRoot, "logo.png");
            File.WriteAllBytes(_image, new byte[] { 0x89, 1, 2 });
        }

        private (Intent Send, Context From) Chooser(string title)
        {
            // Assert.Single fails if no intent or more than one intent was started.
            var (chooser, from) = Assert.Single(Phone.Intents);
            Assert.Equal(Intent.ActionChooser, chooser.Action);
            Assert.Equal(title, chooser.GetStringExtra(Intent.ExtraTitle));
            var send = (Intent)chooser.GetParcelableExtra(Intent.ExtraIntent);
            Assert.Equal(Intent.ActionSend, send.Action);
            return (send, from);
        }

        [Fact]
        public void AMessageIsSharedAsTextFromTheCurrentActivity()
        {
            Phone.Run(() => _share.ShareAsync("Share", "Look"));

            var (send, from) = Chooser("Share");
            Assert.Equal("Look", send.GetStringExtra(Intent.ExtraText));
            Assert.Equal("text/plain", send.Type);
            Assert.IsType<MainActivity>(from);
        }

        [Fact]
        public void AnImageIsWrittenUnderDownloadAndSharedAsAContentUri()
        {
            // An empty message adds no text extra at all, and the send type becomes image/png.
            Phone.Run(() => _share.ShareAsync("Share", ImageSource.FromFile(_image), ""));

            var (send, _) = Chooser("Share");
            Assert.Null(send.GetStringExtra(Intent.ExtraText));
            Assert.Equal("image/png", send.Type);
            // Exactly one file must appear under Download. Its name is not fixed, so it is matched
            // by content and by the URI that ends with that name.
            var written = Assert.Single(Directory.GetFiles(Path.Combine(Phone.StorageRoot, "Download")));
            Assert.Equal(File.ReadAllBytes(_image), File.ReadAllBytes(written));
            Assert.Equal("content://com.bribevex.droid.fileprovider/external_files/Download/" + Path.GetFileName(written),
                send.GetParcelableExtra(Intent.ExtraStream).ToString());
        }

        /// <summary>
        /// The message and the link are joined with one space. With an empty message the text is
        /// the link alone, with no leading space.
        /// </summary>
        [Theory]
        [InlineData("Look", "https://bribevex.example/c/42", "Look https://bribevex.example/c/42")]
        [InlineData("", "https://bribevex.example/c/42", "https://bribevex.example/c/42")]
        public void TheLinkFollowsTheMessage(string message, string url, string text)
        {
            Phone.Run(() => _share.ShareAsync("Share", url, null, message));

            Assert.Equal(text, Chooser("Share").Send.GetStringExtra(Intent.ExtraText));
        }

        [Fact]
        public void ShareSetsTheSubjectAndSharesTheImageAsAContentUri()
        {
            // Share is reached through the concrete type. It keeps the name logo.png under
            // Download, sets the subject and grants read permission on the URI.
            Phone.Run(() => ((ShareImplementation)_share).Share("Share", "Course", "Look", ImageSource.FromFile(_image)));

            var (send, _) = Chooser("Share");
            Assert.Equal("Course", send.GetStringExtra(Intent.ExtraSubject));
            Assert.Equal("Look", send.GetStringExtra(Intent.ExtraText));
            Assert.Equal("content://com.bribevex.droid.fileprovider/external_files/Download/logo.png", send.GetParcelableExtra(Intent.ExtraStream).ToString());
            Assert.True(send.Flags.HasFlag(ActivityFlags.GrantReadUriPermission));
            Assert.Equal(File.ReadAllBytes(_image), File.ReadAllBytes(Path.Combine(Phone.StorageRoot, "Download", "logo.png")));
        }

        [Fact]
        public void ASavedFileIsSharedFromTheApplicationContextWithItsMimeType()
        {
            // Save puts report.pdf in the Evrotro folder. Show shares that path, so the URI points
            // at external_files/Evrotro/report.pdf and the type comes out as application/pdf.
            var path = Get<BribeVex.UserData.ISaveFile>().Save(new MemoryStream(new byte[] { 1 }), "report.pdf");

            Phone.Run(() => _share.Show("Send", "Report", path, "report.pdf"));

            var (send, from) = Chooser("Send");
            Assert.Same(Android.App.Application.Context, from);
            // The chooser starts from the application context and not from an activity, and the
            // outer chooser intent carries NewTask.
            Assert.True(Phone.Intents[0].Intent.Flags.HasFlag(ActivityFlags.NewTask));
            Assert.Equal("content://com.bribevex.droid.fileprovider/external_files/Evrotro/report.pdf", send.GetParcelableExtra(Intent.ExtraStream).ToString());
            Assert.True(send.Flags.HasFlag(ActivityFlags.GrantReadUriPermission));
            Assert.Equal("Report", send.GetStringExtra(Intent.ExtraSubject));
            Assert.Equal("application/pdf", send.Type);
        }

        [Fact]
        public void OpenUrlViewsTheLinkInANewTask()
        {
            // OpenUrl is called directly, not through Phone.Run. The view intent's data must be
            // the link itself.
            _share.OpenUrl("https://bribevex.example/c/42");

            var (view, from) = Assert.Single(Phone.Intents);
            Assert.Equal(Intent.ActionView, view.Action);
            Assert.Equal("https://bribevex.example/c/42", view.Data.ToString());
            Assert.True(view.Flags.HasFlag(ActivityFlags.NewTask));
            Assert.Same(Android.App.Application.Context, from);
        }
    }
}
