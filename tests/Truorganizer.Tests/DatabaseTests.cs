/*
 * Tests run the program's SQLite helper, and the browse lists built from it, against a new
 * database file for each test. They check the date and place groupings, the tables and city rows a
 * new file holds, the helper's return values and errors, and a nearest-city lookup. The
 * constructor points the helper's static database path at the file before any query. Dispose
 * releases pooled connections and then deletes the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Organizer;
using Xunit;

namespace Organizer.Tests
{
    /// <summary>
    /// The database path is static state shared by the tests in this collection, so xUnit runs them
    /// one at a time instead of in parallel.
    /// </summary>
    [Collection("Database")]
    public class DatabaseTests : IDisposable
    {
        private readonly string dbFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        public DatabaseTests() { pbmSqliteHelper.databasePath = dbFile; }

        public void Dispose()
        {
            // Pooled connections can keep the file open, which would make Delete fail; a file that
            // stays locked is left behind rather than failing the test.
            SQLiteConnection.ClearAllPools();
            try { File.Delete(dbFile); } catch (IOException) { }
        }

        private static void addPhoto(string file, string date, string city)
        {
            pbmSqliteHelper.insertDeleteUpdateQuery("INSERT INTO LatLongDetails (FileName, Img_Date, City) VALUES (@f, @d, @c)",
                new SQLiteParameter("@f", file), new SQLiteParameter("@d", date), new SQLiteParameter("@c", city));
        }

        [Fact]
        public void BrowseByDateAndPlace()
        {
            // d.jpg has no city, so it is expected among the years but not among the places.
            addPhoto("a.jpg", "2019-03-10", "Paris");
            addPhoto("b.jpg", "2019-07-02", "Paris");
            addPhoto("c.jpg", "2020-03-15", "London");
            addPhoto("d.jpg", "2021-01-05", "");

            var years = WorldArea.GetAll("Date View", "PHOTOS");
            Assert.Equal(new[] { "2019", "2020", "2021" }, years.Select(y => y.Name));
            // Months are expected in date order within 2019, named as shown: "Mar" short, "July"
            // in full.
            Assert.Equal(new[] { "Mar 2019", "July 2019" }, years[0].Countries.Select(m => m.Name));
            Assert.Equal("07", years[0].Countries[1].Selected_Month);

            var cities = WorldArea.GetAll("PLACE VIEW", "PHOTOS");
            // Places are expected sorted by name, which puts Paris at index 1; the empty city of
            // d.jpg gives no entry.
            Assert.Equal(new[] { "London", "Paris" }, cities.Select(c => c.Name));
            Assert.Equal(new[] { "Mar 2019", "July 2019" }, cities[1].Countries.Select(m => m.Name));
            Assert.All(cities[1].Countries, m => Assert.Equal("Paris", m.City_Name));

            // This range takes in a.jpg, b.jpg and c.jpg and leaves out d.jpg, which is from 2021.
            var range = WorldArea.GetAll("", "", new DateTime(2019, 1, 1), new DateTime(2020, 12, 31), "", "");
            Assert.Equal(new[] { "2019", "2020" }, range.Select(y => y.Name));
            // Paris has no photo in 2020, so this range with Paris gives an empty list.
            Assert.Empty(WorldArea.GetAll("", "", new DateTime(2020, 1, 1), new DateTime(2020, 12, 31), "Paris", "Trip"));
            // A range of March to May lists only the months it covers, by year and by city.
            Assert.Equal(new[] { "Mar 2019" }, WorldArea.GetAll("", "", new DateTime(2019, 3, 1), new DateTime(2019, 5, 31), "", "")[0].Countries.Select(m => m.Name));
            Assert.Equal(new[] { "Mar 2019" }, WorldArea.GetAll("", "", new DateTime(2019, 3, 1), new DateTime(2019, 5, 31), "Paris", "Trip")[0].Countries.Select(m => m.Name));
            Assert.Equal(new[] { "Mar 2019", "July 2019" }, WorldArea.GetAll("", "", "Paris", "Trip")[0].Countries.Select(m => m.Name));
        }

        [Fact]
        public void FreshDatabaseHoldsEveryTableAndTheCities()
        {
            // Nothing here creates a table; the test expects the helper's first query on the new
            // file to find them all.
            DataTable tables = pbmSqliteHelper.readerQuery("select name from sqlite_master where type='table'");
            string[] names = tables.Rows.Cast<DataRow>().Select(r => r["name"].ToString()).ToArray();
            foreach (string t in new[] { "userInfo", "LatLongDetails", "addressDatabase", "pbmHttpUrl", "connectedAccountToUpload", "uploadStatus",
                "foldersToUpload", "FolderAccountDetails", "destinationFolder", "customFolders", "OrganizedFolders" })
                Assert.Contains(t, names);
            // The city table is expected to come filled, and nearestCity below depends on its
            // rows.
            Assert.True(Convert.ToInt64(pbmSqliteHelper.scalarQuery("select count(*) from addressDatabase")) > 2000);
        }

        [Fact]
        public void HelperRules()
        {
            // MainWindow's startup DDL and settings row, verbatim.
            string createSettings = "CREATE TABLE 'settings' ('id' INTEGER PRIMARY KEY  NOT NULL , 'loginEmail' VARCHAR, 'moveDuplicates' BOOL DEFAULT (1), 'handleWODateFiles' BOOL DEFAULT (1), 'folderFormat' BOOL DEFAULT (1))";
            pbmSqliteHelper.insertDeleteUpdateQuery(createSettings);
            // The helper is expected to return the count of affected rows: 1 for one inserted row.
            Assert.Equal(1, pbmSqliteHelper.insertDeleteUpdateQuery("INSERT INTO settings (loginEmail, moveDuplicates,handleWODateFiles,folderFormat) VALUES ('a@b.c','1','1','0')"));
            Assert.ThrowsAny<SQLiteException>(() => pbmSqliteHelper.insertDeleteUpdateQuery(createSettings));

            DataTable settings = pbmSqliteHelper.readerQuery("select * from settings where loginEmail='a@b.c'");
            // The BOOL column holding '1' is expected to read back as a boolean, whose text is
            // "True"; ToUpper makes the check indifferent to case.
            Assert.Equal("TRUE", settings.Rows[0]["moveDuplicates"].ToString().ToUpper());
            // The lookup by FOLDERFORMAT also expects column names to match in any case; '0' reads
            // back as False.
            Assert.Equal("False", settings.Rows[0]["FOLDERFORMAT"].ToString());

            Assert.Null(pbmSqliteHelper.scalarQuery("select loginEmail from settings where loginEmail='x@y.z'"));
            Assert.ThrowsAny<SQLiteException>(() => pbmSqliteHelper.readerQuery("select * from noSuchTable"));
            Assert.ThrowsAny<SQLiteException>(() => pbmSqliteHelper.scalarQuery("selec 1"));

            // Quotes in the name travel as parameter values, so they need no escaping and come
            // back unchanged.
            pbmSqliteHelper.insertDeleteUpdateQuery("INSERT INTO destinationFolder (folderName, folderPath, appUserEmail) VALUES (@n, @p, @e)",
                new SQLiteParameter("@n", "O'Brien's \"pics\""), new SQLiteParameter("@p", "C:\\x"), new SQLiteParameter("@e", "a@b.c"));
            Assert.Equal("O'Brien's \"pics\"", pbmSqliteHelper.scalarQuery("select folderName from destinationFolder where folderName=@n",
                new SQLiteParameter("@n", "O'Brien's \"pics\"")));
        }

        /// <summary>
        /// uc_OnlineAccount's nearest-city lookup: its two queries and its loop, with GeoCoordinate's
        /// haversine (radius 6376500 m) written out because net10 has no System.Device.
        /// </summary>
        private static string nearestCity(string lat, string lon)
        {
            DataTable tb = pbmSqliteHelper.readerQuery("select City,Lat,Lon,total from addressDatabase where Lat is not null ORDER BY ABS(Lat - " + lat + ")");
            List<double> listLat = new List<double>(), listLon = new List<double>();
            double num_Lat = Convert.ToDouble(lat), num_Lon = Convert.ToDouble(lon);
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                listLat.Add(Convert.ToDouble(tb.Rows[i]["Lat"]));
                listLon.Add(Convert.ToDouble(tb.Rows[i]["Lon"]));
                // Latitude and longitude are each chosen separately, as the nearest seen so far.
                // Because rows arrive in latitude order, nLat stays at the first row's latitude
                // unless a later row lies exactly as far.
                double nLat = listLat.Aggregate((x, y) => Math.Abs(x - num_Lat) < Math.Abs(y - num_Lat) ? x : y) * Math.PI / 180;
                double nLon = listLon.Aggregate((x, y) => Math.Abs(x - num_Lon) < Math.Abs(y - num_Lon) ? x : y) * Math.PI / 180;
                double pLat = num_Lat * Math.PI / 180, pLon = num_Lon * Math.PI / 180;
                double h = Math.Pow(Math.Sin((nLat - pLat) / 2), 2) + Math.Cos(pLat) * Math.Cos(nLat) * Math.Pow(Math.Sin((nLon - pLon) / 2), 2);
                // Haversine on a radius of 6376.5 km, rounded to whole kilometres. For example, a
                // point 0.45° of latitude away at the same longitude is 6376.5 × 0.45 × π/180 ≈
                // 50.08 km; that rounds to 50 and does not pass.
                if (Convert.ToInt32(6376.5 * 2 * Math.Atan2(Math.Sqrt(h), Math.Sqrt(1 - h))) < 50)
                {
                    // The city returned is that of row i, found again by its exact Lat and Lon
                    // text; it is not necessarily the row that supplied nLon.
                    DataTable dt_gps = pbmSqliteHelper.readerQuery("select City,Country,Lat,Lon from addressDatabase where Lat is not null and Lat ='" + tb.Rows[i]["Lat"].ToString() + "' and Lon='" + tb.Rows[i]["Lon"].ToString() + "'");
                    return dt_gps.Rows[0]["City"] + ", " + dt_gps.Rows[0]["Country"];
                }
            }
            return null;
        }

        [Fact]
        public void PhotoNearACityFindsItWithin50Km()
        {
            // Each of the first two points is expected within 50 km of the named city; the third
            // is expected to find none.
            Assert.Equal("Paris, France", nearestCity("48.80", "2.25"));
            Assert.Equal("Seattle, United States", nearestCity("47.55", "-122.2"));
            Assert.Null(nearestCity("0.5", "-30.0"));
        }
    }
}
