/*
 * Drives SmugmugUploadHelper against a StandInServer.Server on a free loopback port, with
 * StatsConst's API and upload URLs aimed at it and uploadStatus kept in a per-test SQLite file.
 * The constructor runs three OAuth steps and leaves the access token and secret in StatsConst.
 * Signed uses that pair for the API calls the tests make themselves, and SmugmugUpload is given no
 * token. Tests create an album, upload through the helper, then match the server's image list
 * against the recorded row.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Web;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Organizer.Tests
{
    /// <summary>The SmugMug backup against the stand-in server, signed in through the OAuth 1.0 token steps.</summary>
    [Collection("Database")]
    public class SmugmugBackupTests : IDisposable
    {
        /// <summary>
        /// A single static client serves every test instance, so each test does not open its own.
        /// </summary>
        static readonly HttpClient http = new HttpClient();
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly StandInServer.Server server;
        readonly string api;

        public SmugmugBackupTests()
        {
            Directory.CreateDirectory(dir);
            // Binding port 0 lets the OS choose a free port. The listener is stopped at once so
            // the server can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new StandInServer.Server(port, dir);
            // The trailing slash lets every endpoint path be appended directly, and uploads go to
            // a path beneath it.
            api = StatsConst.SmugmugApiUrl = "http://localhost:" + port + "/";
            StatsConst.SmugmugUploadUrl = api + "smugmug-upload/";
            pbmSqliteHelper.databasePath = Path.Combine(dir, "test.db");
            StatsConst.Organizer_UserEmail = "me@example.com";
            // This id is copied into uploadStatus.userId, so the row check expects "42".
            StatsConst.Smugmug_User_ID_upload = "42";

            // As the sign-in window does: request token, authorization (approved at once), access token.
            NameValueCollection request = HttpUtility.ParseQueryString(Get(SmugmugUploadHelper.signedUrl(api + "services/oauth/getRequestToken.mg", "", "", "GET")));
            Get(api + "services/oauth/authorize.mg?oauth_token=" + request["oauth_token"]);
            // The access-token step is signed with the request token and its secret, and it
            // returns the pair that all later signed calls use.
            NameValueCollection access = HttpUtility.ParseQueryString(Get(SmugmugUploadHelper.signedUrl(api + "services/oauth/getAccessToken.mg", request["oauth_token"], request["oauth_token_secret"], "GET")));
            StatsConst.RespToken_Smg_upload = access["oauth_token"];
            StatsConst.RespSecret_Smg_upload = access["oauth_token_secret"];
        }

        public void Dispose()
        {
            server.Dispose();
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Blocking on Result turns a failed request into an exception that fails the test.
        /// </summary>
        static string Get(string url) { return http.GetStringAsync(url).Result; }

        static string Signed(string url) { return SmugmugUploadHelper.signedUrl(url, StatsConst.RespToken_Smg_upload, StatsConst.RespSecret_Smg_upload, "GET"); }

        [Fact]
        public void BackUpAPhotoToSmugmug()
        {
            // As uc_FoldersToUpload does: create the album, then find its id among the albums.
            Get(Signed(api + "services/api/rest/1.3.0/?method=smugmug.albums.create&Public=False&Protected=True&Searchable=False&Title=Tom%27s%20trip"));
            // Single requires exactly one album, the one just created, and supplies the id and Key
            // used below.
            JToken album = JObject.Parse(Get(Signed(api + "services/api/json/1.3.0/?method=smugmug.albums.get")))["Albums"].Single();
            Assert.Equal("Tom's trip", (string)album["Title"]);
            string photo = Path.Combine(dir, "a.jpg");
            File.Copy("Data/dated.jpg", photo);

            // The helper takes the file path, album id and album title. The title is what lands in
            // uploadedInFolder.
            string imageId = SmugmugUploadHelper.SmugmugUpload(photo, (string)album["id"], "Tom's trip");

            Assert.NotEqual("", imageId);
            // images.get needs both AlbumID and AlbumKey, and Single requires that the upload
            // produced exactly one image.
            JToken image = JObject.Parse(Get(Signed(api + "services/api/json/1.3.0/?method=smugmug.images.get&AlbumID=" + album["id"] + "&AlbumKey=" + album["Key"])))["Album"]["Images"].Single();
            Assert.Equal(imageId, (string)image["id"]);
            DataRow row = Assert.Single(pbmSqliteHelper.readerQuery("select * from uploadStatus").Rows.Cast<DataRow>());
            // Values follow the column list in order. uploaded comes back from SQLite as a long,
            // hence 1L.
            Assert.Equal(new object[] { photo, "42", 1L, imageId, (string)album["id"], "Tom's trip", "me@example.com" },
                new[] { "filePath", "userId", "uploaded", "photoId", "photosetId", "uploadedInFolder", "appUserEmail" }.Select(c => row[c]));

            // The photo again, as a second panel would: not uploaded. An album that is not there: nothing is uploaded or recorded.
            Assert.Equal("", SmugmugUploadHelper.SmugmugUpload(photo, (string)album["id"], "Tom's trip"));
            File.Copy("Data/nodate.jpg", Path.Combine(dir, "b.jpg"));
            // Album "999" was never created, so the upload fails, and the following Single shows
            // that no row was added.
            Assert.Equal("", SmugmugUploadHelper.SmugmugUpload(Path.Combine(dir, "b.jpg"), "999", "Tom's trip"));
            Assert.Single(pbmSqliteHelper.readerQuery("select * from uploadStatus").Rows.Cast<DataRow>());
        }

        [Fact]
        public void ValidateSmugmugNew_RefusesAnUnknownTokenAndAWrongSecret()
        {
            Assert.True(SmugmugUploadHelper.validateSmugmugNew(StatsConst.RespToken_Smg_upload, StatsConst.RespSecret_Smg_upload));
            Assert.False(SmugmugUploadHelper.validateSmugmugNew("bad", "bad"));
            // The right token with the wrong secret fails, so validation depends on the secret and
            // not on the token alone.
            Assert.False(SmugmugUploadHelper.validateSmugmugNew(StatsConst.RespToken_Smg_upload, "wrong"));
        }
    }
}
