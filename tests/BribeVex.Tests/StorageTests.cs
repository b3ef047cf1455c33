/*
 * Covers the database and file-saving services after launch. The SQLite test writes a row through
 * one connection, closes it and finds the row through a second connection, so both must open the
 * same file under the personal folder. The save tests write into the Evrotro folder under the
 * storage root, with and without emulated external storage. Image saves fetch over HTTP from a
 * local listener on a free port, and a successful save must produce one media scan broadcast.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using BribeVex.UserData;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace BribeVex.Tests
{
    public class StorageTests : Launched
    {
        /// <summary>
        /// Table type with an auto-increment key. Text gets a fresh GUID so that the lookup finds
        /// this run's row even if the file already holds others.
        /// </summary>
        public class Note
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public string Text { get; set; }
        }

        public StorageTests() => Launch();

        private string Evrotro => Path.Combine(Phone.StorageRoot, "Evrotro");

        [Fact]
        public async Task RowsWrittenThroughOneConnectionAreReadThroughANewOne()
        {
            var db = Get<ISQLiteDB>();
            var text = Guid.NewGuid().ToString();
            var first = db.GetConnection();
            await first.CreateTableAsync<Note>();
            await first.InsertAsync(new Note { Text = text });
            // The first connection is closed before the second one opens, so the read cannot rely
            // on the first connection's state.
            await first.CloseAsync();

            var second = db.GetConnection();
            var note = await second.Table<Note>().FirstAsync(n => n.Text == text);
            // The row is removed again, which leaves the table as it was.
            await second.DeleteAsync(note);
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "BribeVexDB.db3"), second.DatabasePath);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SaveReplacesTheFileInEvrotroUnderExternalStorage(bool emulated)
        {
            Phone.ExternalStorageEmulated = emulated;
            var save = Get<ISaveFile>();
            // The first save writes three bytes and the second writes one. The file then holds
            // only {4}, so a save replaces the file and does not append to it or rename it.
            save.Save(new MemoryStream(new byte[] { 1, 2, 3 }), "report.pdf");

            var path = save.Save(new MemoryStream(new byte[] { 4 }), "report.pdf");

            Assert.Equal(Path.Combine(Evrotro, "report.pdf"), path);
            Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(path));
        }

        [Fact]
        public void AWebImageIsSavedAndScanned()
        {
            var bytes = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 7 };
            using var server = new HttpListener();
            var url = $"http://127.0.0.1:{FreePort()}/";
            server.Prefixes.Add(url);
            server.Start();
            // The listener answers only the first request with the bytes and then closes the
            // response.
            server.GetContextAsync().ContinueWith(t =>
            {
                t.Result.Response.OutputStream.Write(bytes);
                t.Result.Response.Close();
            });

            Phone.Run(() => Get<ISaveFile>().SaveImageToGallery(ImageSource.FromUri(new Uri(url + "logo.png"))));

            var saved = Assert.Single(Directory.GetFiles(Evrotro));
            // The saved name is image_ followed by digits and .png, whatever the name in the
            // source URL.
            Assert.Matches(@"image_\d+\.png$", saved);
            Assert.Equal(bytes, File.ReadAllBytes(saved));
            var scan = Assert.Single(Phone.Broadcasts);
            Assert.Equal("android.intent.action.MEDIA_SCANNER_SCAN_FILE", scan.Action);
            Assert.Equal("file://" + saved, scan.Data.ToString());
        }

        [Fact]
        public void AnImageThatIsNoWebImageSavesNothing()
        {
            // A file source is not fetched: no Evrotro folder is created and no broadcast is sent.
            Phone.Run(() => Get<ISaveFile>().SaveImageToGallery(ImageSource.FromFile("logo.png")));

            Assert.False(Directory.Exists(Evrotro));
            Assert.Empty(Phone.Broadcasts);
        }

        [Fact]
        public void AFailedDownloadIsReportedAndNotThrown()
        {
            // Console.Out is swapped to capture the error report. The finally block restores it
            // even if Run throws.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Nothing listens on the fresh port, so the download fails. The test expects no
                // exception, a message that names SaveFileImplementation, and no folder.
                Phone.Run(() => Get<ISaveFile>().SaveImageToGallery(ImageSource.FromUri(new Uri($"http://127.0.0.1:{FreePort()}/logo.png"))));
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("SaveFileImplementation", output.ToString());
            Assert.False(Directory.Exists(Evrotro));
        }

        /// <summary>
        /// Binding to port 0 lets the system pick an unused port. The listener is stopped again so
        /// that the port is free for the test to use.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
