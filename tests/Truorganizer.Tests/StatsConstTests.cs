/*
 * Runs StatsConst's account, plan, quota and local-database helpers against a StandInServer.Server
 * on a free loopback port, with pbmSqliteHelper aimed at a per-test database. The constructor
 * seeds the server's account.json with only a free quota, so a user exists only after a test calls
 * registerUser. Tests that query server rows then call verifyUserAndFix, because the user id it
 * sets in StatsConst is what those queries send. Organizer_UserEmail stamps the rows that the
 * local-database helpers write and count.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Organizer.Tests
{
    /// <summary>StatsConst against the stand-in server started in-process, with a temporary database
    /// (in the "Database" collection, as every test that points pbmSqliteHelper.databasePath).</summary>
    [Collection("Database")]
    public class StatsConstTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly StandInServer.Server server;

        public StatsConstTests()
        {
            Directory.CreateDirectory(dir);
            // getFreeUserQuotaForOrganize reports this free_quota value, as the assertion of 7
            // below shows.
            File.WriteAllText(Path.Combine(dir, "account.json"), "{\"free_quota\": 7}");
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new StandInServer.Server(port, dir);
            StatsConst.AccountServerUrl = "http://localhost:" + port + "/account/";
            pbmSqliteHelper.databasePath = Path.Combine(dir, "test.db");
            StatsConst.Organizer_UserEmail = "ann@example.com";
        }

        /// <summary>
        /// The server is disposed before the pools are cleared and the folder deleted, so that its
        /// data file is not held open.
        /// </summary>
        public void Dispose()
        {
            server.Dispose();
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void RegisterThenLogIn_WrongPasswordOtherSpellingAndSecondRegistrationRefused()
        {
            string message;
            Assert.True(StatsConst.registerUser("ann@example.com", "secret", out message));
            Assert.True(StatsConst.loginUser("ann@example.com", "secret", out message));

            // A wrong password returns false and fills the out message with the reason.
            Assert.False(StatsConst.loginUser("ann@example.com", "wrong", out message));
            Assert.Contains("Wrong email or password", message);
            // the program keeps its counts per spelling, so another spelling is another account
            Assert.False(StatsConst.loginUser("ANN@EXAMPLE.COM", "secret", out message));
            // A second registration of the same email is refused whatever password is given.
            Assert.False(StatsConst.registerUser("ann@example.com", "other", out message));
            Assert.Contains("already registered", message);
        }

        [Fact]
        public void VerifyUserAndFix_SetsServerUserIdOnlyForTheRightPassword()
        {
            StatsConst.registerUser("ann@example.com", "secret", out _);
            StatsConst.verifyUserAndFix("ann@example.com", "Truorganizer", "Windows", "Free", "secret");
            // A successful verification stores a 32-character lowercase hex server user id.
            Assert.Matches("^[0-9a-f]{32}$", StatsConst.user_id_pbmTUser);

            StatsConst.verifyUserAndFix("ann@example.com", "Truorganizer", "Windows", "Free", "wrong");
            // A wrong password clears the id to "" instead of keeping the earlier one.
            Assert.Equal("", StatsConst.user_id_pbmTUser);
        }

        [Fact]
        public void PlanIsFreeUntilATestSetsPaid_QuotaComesFromTheServer()
        {
            StatsConst.registerUser("ann@example.com", "secret", out _);
            // The plan comes back upper-cased, as "FREE" or "PAID".
            Assert.Equal("FREE", StatsConst.getUserPaidOrFree("ann@example.com"));
            server.SetPlan("ann@example.com", "paid");
            Assert.Equal("PAID", StatsConst.getUserPaidOrFree("ann@example.com"));
            Assert.Equal(7, StatsConst.getFreeUserQuotaForOrganize());

            // neither SetPlan nor an edited data file makes a user paid for the next server
            server.Dispose();
            string file = Path.Combine(dir, "account.json");
            JObject data = JObject.Parse(File.ReadAllText(file));
            // After registration the server has written a users object to the file. This edit
            // marks the user paid in the file only.
            data["users"]["ann@example.com"]["plan"] = "paid";
            File.WriteAllText(file, data.ToString());
            // The port is taken back from AccountServerUrl, so a new server in the same folder
            // answers StatsConst unchanged, and it still reports FREE.
            using (new StandInServer.Server(new Uri(StatsConst.AccountServerUrl).Port, dir))
                Assert.Equal("FREE", StatsConst.getUserPaidOrFree("ann@example.com"));
        }

        [Fact]
        public void OrganizerCount_ReachesTheServerRowTheQuotaCheckReads()
        {
            StatsConst.registerUser("ann@example.com", "secret", out _);
            StatsConst.verifyUserAndFix("ann@example.com", "Truorganizer", "Windows", "Free", "secret");
            // Of these four rows, two are organized for the signed-in email. One is not organized
            // and one belongs to another email, so the expected count is 2.
            pbmSqliteHelper.insertDeleteUpdateQuery("INSERT INTO LatLongDetails (FileName, appUserEmail, Organized) VALUES ('a.jpg', 'ann@example.com', 1), ('b.jpg', 'ann@example.com', 1), ('c.jpg', 'ann@example.com', 0), ('d.jpg', 'bob@example.com', 1)");

            // read back as MainWindow.checkIfFreeQuotaExceeds does
            Func<int> serverCount = () =>
            {
                string data = JsonConvert.SerializeObject(new { user_id = StatsConst.user_id_pbmTUser }, Formatting.Indented);
                // The request asks uploader_account_details for organizer_pic_count_windows,
                // filtered by the server user id in the JSON data.
                string response = StatsConst.httpResponseFun("select", "0", "uploader_account_details", data, "{\"organizer_pic_count_windows\": \"\"}");
                // This strips the success envelope and its closing brace. For example,
                // {"status":"success","data":[{...}]} leaves [{...}], which deserializes into a
                // DataTable.
                string result = response.Replace("{\"status\":\"success\",\"data\":", string.Empty);
                DataTable dt = JsonConvert.DeserializeObject<DataTable>(result.Remove(result.Length - 1, 1));
                return Convert.ToInt32(dt.Rows[0]["organizer_pic_count_windows"].ToString());
            };
            StatsConst.getFlickrSmugmugOrganizerCount();
            Assert.Equal(2, serverCount());

            // a lower count, as after the local database is deleted, leaves the server's
            pbmSqliteHelper.insertDeleteUpdateQuery("DELETE FROM LatLongDetails");
            // With every local row deleted the call sends zero, and the server count stays at 2.
            StatsConst.getFlickrSmugmugOrganizerCount();
            Assert.Equal(2, serverCount());
        }

        [Fact]
        public void ServerUnreachable_PlanFreeQuotaPositiveLoginRefused()
        {
            // With the server stopped before any call, each method must fall back: a FREE plan, a
            // positive quota, and a refused login with a non-empty message.
            server.Dispose();
            string message;
            Assert.Equal("FREE", StatsConst.getUserPaidOrFree("ann@example.com"));
            Assert.True(StatsConst.getFreeUserQuotaForOrganize() > 0);
            Assert.False(StatsConst.loginUser("ann@example.com", "secret", out message));
            Assert.NotEqual("", message);
        }

        [Fact]
        public void AddColumnNameIfNotExist_AddsTheColumnOnce()
        {
            // The table is created here with only id and loginEmail, so the column can be added
            // later.
            pbmSqliteHelper.insertDeleteUpdateQuery("CREATE TABLE 'settings' ('id' INTEGER PRIMARY KEY  NOT NULL , 'loginEmail' VARCHAR)");
            // The arguments are the table, the column definition and the column name. The second
            // identical call must leave the table unchanged.
            StatsConst.addColumnNameIfNotExist("settings", "BOOL DEFAULT 0", "folderNumberFormat");
            StatsConst.addColumnNameIfNotExist("settings", "BOOL DEFAULT 0", "folderNumberFormat");

            DataTable columns = pbmSqliteHelper.readerQuery("PRAGMA table_info(settings)");
            Assert.Single(columns.Select("name = 'folderNumberFormat'"));
        }

        [Fact]
        public void AddFolderAccountDetailsIntoDB_RefusesTheSameFolderTwice()
        {
            Assert.True(StatsConst.addFolderAccountDetailsIntoDB("folder", "Pics", "/home/ann/Pics", "", "", "", "", ""));
            // Identical folder details are refused a second time. The count below, filtered by the
            // constructor's email, shows that only one row was stored.
            Assert.False(StatsConst.addFolderAccountDetailsIntoDB("folder", "Pics", "/home/ann/Pics", "", "", "", "", ""));
            Assert.Equal(1L, pbmSqliteHelper.scalarQuery("select count(*) from FolderAccountDetails where appUserEmail='ann@example.com'"));
        }
    }
}
