/*
 * Runs SQL on one local SQLite file for the whole program through three public calls that differ
 * only in their result: a filled DataTable, one scalar, or a changed-row count. Each call holds
 * dbLock while it opens a connection through open(), builds a parameterized command, runs it and
 * disposes both, so calls from different threads run one after another. The first open of a given
 * databasePath creates its folder and tables and, when addressDatabase is empty, loads it from a
 * CSV file next to the program. Assigning a new databasePath makes the next call prepare that file
 * too.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;

namespace Organizer
{
    /// <summary>
    /// Runs SQL on the program's SQLite file. Each call opens its own connection under one lock, so
    /// BackgroundWorkers and the UI thread can call at once. Errors are thrown to the caller.
    /// </summary>
    public static class pbmSqliteHelper
    {
        /// <summary>The SQLite file; tests point it at a temporary file.</summary>
        public static string databasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Truorganizer", "Truorganizer.db");

        /// <summary>
        /// Besides ordering the queries, this lock guards preparedPath, because open() is reached
        /// only from inside it.
        /// </summary>
        private static readonly object dbLock = new object();
        /// <summary>
        /// The path whose tables were last prepared; it starts null, so the first open of any path
        /// prepares it.
        /// </summary>
        private static string preparedPath = null;

        /// <summary>All rows, typed as the columns are declared; values go in as parameters, e.g. new SQLiteParameter("@email", email).</summary>
        public static DataTable readerQuery(string sql, params SQLiteParameter[] parameters)
        {
            lock (dbLock)
            {
                // The using blocks dispose the adapter, command and connection even when Fill
                // throws, and the exception still reaches the caller.
                using (SQLiteConnection con = open())
                using (SQLiteCommand cmd = command(sql, con, parameters))
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                {
                    DataTable dt = new DataTable();
                    // Fill reads the whole result into memory, so the table stays usable after the
                    // connection closes.
                    adapter.Fill(dt);
                    return dt;
                }
            }
        }

        /// <summary>The first value of the first row, or null when there is no row.</summary>
        public static object scalarQuery(string sql, params SQLiteParameter[] parameters)
        {
            lock (dbLock)
            {
                using (SQLiteConnection con = open())
                using (SQLiteCommand cmd = command(sql, con, parameters))
                {
                    // With no row this is null; a row whose first value is SQL NULL gives DBNull
                    // instead. Callers that test != null therefore ask only whether a row exists.
                    return cmd.ExecuteScalar();
                }
            }
        }

        /// <summary>The number of rows changed.</summary>
        public static int insertDeleteUpdateQuery(string sql, params SQLiteParameter[] parameters)
        {
            lock (dbLock)
            {
                using (SQLiteConnection con = open())
                using (SQLiteCommand cmd = command(sql, con, parameters))
                {
                    // ExecuteNonQuery counts the rows an INSERT, UPDATE or DELETE touched; with no
                    // params the array is empty and nothing is bound.
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        private static SQLiteCommand command(string sql, SQLiteConnection con, SQLiteParameter[] parameters)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, con);
            // Values are bound by name, such as @email, so they never become part of the SQL text.
            cmd.Parameters.AddRange(parameters);
            return cmd;
        }

        /// <summary>
        /// Opens the file; on the first open of a path it creates the tables that the program uses
        /// but does not create itself, and fills addressDatabase from the shipped city list.
        /// </summary>
        private static SQLiteConnection open()
        {
            string path = databasePath;
            // CreateDirectory does nothing when the folder already exists, and this step is
            // skipped once the path is prepared.
            if (preparedPath != path) { Directory.CreateDirectory(Path.GetDirectoryName(path)); }
            SQLiteConnection con = new SQLiteConnection("Data Source=" + path);
            con.Open();
            // preparedPath is set only after createTables succeeds; if it throws, the connection
            // is disposed and the next call tries preparation again.
            if (preparedPath != path)
            {
                try { createTables(con); }
                catch { con.Dispose(); throw; }
                preparedPath = path;
            }
            return con;
        }

        private static void createTables(SQLiteConnection con)
        {
            string[] tables = {
                "CREATE TABLE IF NOT EXISTS userInfo (id INTEGER PRIMARY KEY NOT NULL, loginEmail VARCHAR, password VARCHAR)",
                "CREATE TABLE IF NOT EXISTS LatLongDetails (id INTEGER PRIMARY KEY NOT NULL, FileName VARCHAR, Lat VARCHAR, Lon VARCHAR, Img_Date VARCHAR, sourceFolderFullPath VARCHAR, sourceAccount_id VARCHAR, Address VARCHAR, City VARCHAR, State VARCHAR, Country VARCHAR, appUserEmail VARCHAR, Organized INTEGER DEFAULT 0, DestinationFolder VARCHAR, folderOrAccountRemoved INTEGER DEFAULT 0)",
                "CREATE TABLE IF NOT EXISTS addressDatabase (id INTEGER PRIMARY KEY, City VARCHAR, Country VARCHAR, Lat REAL, Lon REAL, total INTEGER)",
                "CREATE TABLE IF NOT EXISTS pbmHttpUrl (pbmHttpUrlId INTEGER PRIMARY KEY NOT NULL, sourceActUserId VARCHAR, url VARCHAR, accountType VARCHAR, photoId VARCHAR, checksum VARCHAR, albumName VARCHAR, photoVideoTitle VARCHAR, photoVideoDate VARCHAR, folderId VARCHAR, checksumSimple VARCHAR, downloaded INTEGER DEFAULT 0, organized INTEGER DEFAULT 0)",
                "CREATE TABLE IF NOT EXISTS connectedAccountToUpload (id INTEGER PRIMARY KEY NOT NULL, account_type VARCHAR, userName VARCHAR, userId VARCHAR, accessToken VARCHAR, authToken VARCHAR, authTokenSecret VARCHAR)",
                "CREATE TABLE IF NOT EXISTS uploadStatus (id INTEGER PRIMARY KEY NOT NULL, filePath VARCHAR, userId VARCHAR, uploaded INTEGER DEFAULT 0, uploadedInFolder VARCHAR, photoId VARCHAR, photosetId VARCHAR, appUserEmail VARCHAR)",
                "CREATE TABLE IF NOT EXISTS foldersToUpload (id INTEGER PRIMARY KEY NOT NULL, folderName VARCHAR, folderFullPath VARCHAR)",
                "CREATE TABLE IF NOT EXISTS FolderAccountDetails (id INTEGER PRIMARY KEY NOT NULL, added_type VARCHAR, folderOrUser_name VARCHAR, folderFullPath VARCHAR, account_type VARCHAR, user_id VARCHAR, accessToken VARCHAR, authToken VARCHAR, authTokenSecret VARCHAR, appUserEmail VARCHAR)",
                "CREATE TABLE IF NOT EXISTS destinationFolder (id INTEGER PRIMARY KEY NOT NULL, folderName VARCHAR, folderPath VARCHAR, appUserEmail VARCHAR)",
                "CREATE TABLE IF NOT EXISTS customFolders (id INTEGER PRIMARY KEY NOT NULL, folder_viewName VARCHAR, cityNames VARCHAR, startDate VARCHAR, endDate VARCHAR, photoCount INTEGER DEFAULT 0)",
                "CREATE TABLE IF NOT EXISTS OrganizedFolders (id INTEGER PRIMARY KEY NOT NULL, folderName VARCHAR, year VARCHAR, month VARCHAR, appUserEmail VARCHAR)" };
            foreach (string table in tables)
            {
                // IF NOT EXISTS leaves existing tables and their rows as they are, so running
                // these again on an existing file changes nothing.
                using (SQLiteCommand cmd = new SQLiteCommand(table, con)) { cmd.ExecuteNonQuery(); }
            }

            using (SQLiteCommand count = new SQLiteCommand("select count(*) from addressDatabase", con))
            {
                // SQLite returns count(*) as a 64-bit integer; a non-zero count means the city
                // list is already loaded, so it is loaded once per file.
                if (Convert.ToInt64(count.ExecuteScalar()) > 0) { return; }
            }
            // City,Country,Lat,Lon,total after a header line; no field holds a comma.
            string[] lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "worldcities.csv"));
            // All rows go in under one transaction; if any parse throws, the transaction is
            // disposed without Commit, nothing is kept, the count stays 0 and the next preparation
            // loads again.
            using (SQLiteTransaction tr = con.BeginTransaction())
            using (SQLiteCommand insert = new SQLiteCommand("INSERT INTO addressDatabase (City, Country, Lat, Lon, total) VALUES (@City, @Country, @Lat, @Lon, @total)", con, tr))
            {
                // Starting at 1 skips the header line.
                for (int i = 1; i < lines.Length; i++)
                {
                    // For example, the line "Lyon,France,45.76,4.84,3" gives f[0]="Lyon",
                    // f[1]="France", then 45.76, 4.84 and 3 after parsing.
                    string[] f = lines[i].Split(',');
                    // One command is reused for every row, so the previous row's parameters are
                    // cleared first.
                    insert.Parameters.Clear();
                    insert.Parameters.AddWithValue("@City", f[0]);
                    insert.Parameters.AddWithValue("@Country", f[1]);
                    // InvariantCulture reads "45.76" with a period as the decimal mark under any
                    // Windows locale, including those that use a comma.
                    insert.Parameters.AddWithValue("@Lat", double.Parse(f[2], CultureInfo.InvariantCulture));
                    insert.Parameters.AddWithValue("@Lon", double.Parse(f[3], CultureInfo.InvariantCulture));
                    insert.Parameters.AddWithValue("@total", long.Parse(f[4], CultureInfo.InvariantCulture));
                    insert.ExecuteNonQuery();
                }
                tr.Commit();
            }
        }
    }
}
