/*
 * Backs up folders of JPEGs through flickrUploaderHelper, with the Flickr service folder and a
 * SQLite database placed in a per-test temporary folder. The constructor gets a frob, builds the
 * auth URL and exchanges the frob for a token, then puts the token, user id and app email into
 * static StatsConst fields that the helper's calls share. Tests then compare the photosets the
 * service reports with the uploadStatus rows. StatsConst and pbmSqliteHelper are static, so the
 * class sits in the "Database" collection and xUnit does not run it alongside other classes that
 * repoint them.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FlickrNet;
using Xunit;

namespace Organizer.Tests
{
    [Collection("Database")]
    public class FlickrBackupTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own GUID-named
        /// folder, database and service folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public FlickrBackupTests()
        {
            Directory.CreateDirectory(dir);
            pbmSqliteHelper.databasePath = Path.Combine(dir, "test.db");
            Flickr.ServiceFolder = Path.Combine(dir, "flickr");
            Flickr flickr = new Flickr();
            string frob = flickr.AuthGetFrob();
            // The URL is built but never opened, so the token exchange that follows is expected to
            // succeed without a browser step.
            flickr.AuthCalcUrl(frob, AuthLevel.Write);
            Auth auth = flickr.AuthGetToken(frob);
            StatsConst.Flickr_User_Token_upload = auth.Token;
            StatsConst.Flickr_User_ID_upload = auth.User.UserId;
            StatsConst.Organizer_UserEmail = "me@example.com";
        }

        public void Dispose()
        {
            // ClearAllPools releases pooled connections that would keep test.db open. An
            // IOException from the delete is swallowed so that a locked leftover does not fail the
            // test.
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void BackUpAFolderToFlickr()
        {
            string folder = Path.Combine(dir, "Holiday");
            Directory.CreateDirectory(folder);
            File.Copy("Data/nodate.jpg", Path.Combine(folder, "a.jpg"));
            File.Copy("Data/dated.jpg", Path.Combine(folder, "b.jpg"));
            Assert.True(flickrUploaderHelper.validateFlickr());

            // As uc_FoldersToUpload does: load the albums, then create the album only when it is not there.
            flickrUploaderHelper.loadFlickrAlbum();
            // The create-album flag is computed per file, so only the first upload asks for the
            // album. The single photoset holding two photos checks that the helper records
            // "Holiday" in dictAlbum_Flickr once the album exists.
            string[] ids = Directory.GetFiles(folder).Select(f =>
                flickrUploaderHelper.uploadFLICKRPhoto("Holiday", f, !StatsConst.dictAlbum_Flickr.ContainsKey("Holiday"))).ToArray();

            // An empty string is the helper's failure result, as the missing-file call below
            // returns.
            Assert.DoesNotContain("", ids);
            Photoset album = Assert.Single(new Flickr { AuthToken = StatsConst.Flickr_User_Token_upload }.PhotosetsGetList());
            Assert.Equal("Holiday", album.Title);
            Assert.Equal(2, album.NumberOfPhotos);
            DataTable rows = pbmSqliteHelper.readerQuery("select * from uploadStatus where uploaded=1 and userId=@u and uploadedInFolder='Holiday' and photosetId=@s and appUserEmail='me@example.com' order by filePath",
                new SQLiteParameter("@u", StatsConst.Flickr_User_ID_upload), new SQLiteParameter("@s", album.PhotosetId));
            // The query's order by and OrderBy sort both sides by path, so each row lines up with
            // one copied file.
            Assert.Equal(Directory.GetFiles(folder).OrderBy(f => f), rows.Rows.Cast<DataRow>().Select(r => r["filePath"].ToString()));
            // The ids are compared as sorted sets because upload order is not tied to id order.
            Assert.Equal(ids.OrderBy(i => i), rows.Rows.Cast<DataRow>().Select(r => r["photoId"].ToString()).OrderBy(i => i));

            // A reload finds the album; a file that is not there is not uploaded.
            StatsConst.dictAlbum_Flickr.Clear();
            // Clearing and reloading shows that loadFlickrAlbum rebuilds the title-to-photoset-id
            // map from the service alone.
            flickrUploaderHelper.loadFlickrAlbum();
            Assert.Equal(album.PhotosetId, StatsConst.dictAlbum_Flickr["Holiday"]);
            Assert.Equal("", flickrUploaderHelper.uploadFLICKRPhoto("Holiday", Path.Combine(folder, "gone.jpg"), false));
        }

        [Fact]
        public async Task TwoPanelSetsAtOnceUploadEachPhotoOnce()
        {
            string folder = Path.Combine(dir, "Holiday");
            Directory.CreateDirectory(folder);
            // Twenty copies of one image, so the files differ only by path.
            for (int i = 0; i < 20; i++)
                File.Copy("Data/dated.jpg", Path.Combine(folder, i + ".jpg"));

            // Two panel sets' workers on the same folder at once, each handing every photo to the helper (their check-then-upload at its worst).
            Action panel = () =>
            {
                flickrUploaderHelper.loadFlickrAlbum();
                foreach (string f in Directory.GetFiles(folder))
                    flickrUploaderHelper.uploadFLICKRPhoto("Holiday", f, !StatsConst.dictAlbum_Flickr.ContainsKey("Holiday"));
            };
            // Both tasks walk the same twenty files, and each file is expected to be stored once
            // in total. That means 20 images and 20 rows, not 40.
            await Task.WhenAll(Task.Run(panel), Task.Run(panel));

            Assert.Equal(20, Directory.GetFiles(Flickr.ServiceFolder, "*.jpg", SearchOption.AllDirectories).Length);
            // SQLite's count(*) comes back as a long, hence 20L.
            Assert.Equal(20L, pbmSqliteHelper.scalarQuery("select count(*) from uploadStatus"));
        }

        [Fact]
        public void UnknownTokenIsNotValid()
        {
            // This replaces the token issued in the constructor, so both validation and an upload
            // that asks to create an album must fail.
            StatsConst.Flickr_User_Token_upload = "not-issued";
            Assert.False(flickrUploaderHelper.validateFlickr());
            Assert.Equal("", flickrUploaderHelper.uploadFLICKRPhoto("Holiday", "Data/dated.jpg", true));
        }
    }
}
