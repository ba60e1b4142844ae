/*
 * Holds the program's shared static state and its calls to the account server. Settings are read
 * once from App.config, with built-in fallbacks, when the class initializes. The signed-in email,
 * the server user id and the plan live here, and the local queries that filter by appUserEmail use
 * Organizer_UserEmail. Every server call goes through postToAccountServer, which posts JSON and
 * returns the raw answer. Most wrappers parse the status field and turn failures into defaults
 * (empty id, "FREE", 500, "", false) instead of throwing. postToLogentries, httpResponseFun and
 * getFlickrSmugmugOrganizerCount let errors propagate.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Organizer
{
    /// <summary>
    /// Shared state of the program: settings, the signed-in user, paging, and the calls to the
    /// account server. The WPF element holders are in StatsConst.Wpf.cs.
    /// </summary>
    public static partial class StatsConst
    {
        /// <summary>
        /// When true, the catch blocks in the sign-in code show the full exception in a message
        /// box; false keeps them silent.
        /// </summary>
        public static bool showExceptionMessage = false;
        public static int items_per_page = 20;
        public static bool isApplyRestriction = true;

        /// <summary>
        /// Organizer_UserEmail is "" when signed out and is reset on logout. user_id_pbmTUser is
        /// the server's id for the user, set by verifyUserAndFix and used as the row id when the
        /// server table is updated.
        /// </summary>
        public static string Organizer_UserEmail = "", userCurrentPlan = "free", user_id_pbmTUser = "";
        public static int freeUserQuota, currentPageIndex, total_page, totalPhotosInFolder, countUC_date, countUC_place, countUC_custom;
        public static bool moveDuplicates = true, handleWODateFiles = true, folderFormat = true, folderNumberFormatM,
                           dateChildrenAdded, placeChildrenAdded, createdCustomAndPanelClose, ImageAddCustomClicked, IsUploadRunning, ShouldEnable;
        public static string Directory_ForMovingFiles = "", DirectorySelected = "",
                             UserSelectedDestinationFolder_path = "", UserSelectedDestinationFolder_name = "";
        /// <summary>
        /// The second line's token and secret sign the upload requests, and Smugmug_User_ID_upload
        /// keys the local upload records.
        /// </summary>
        public static string Flickr_User_ID_upload = "", Flickr_User_Name_upload = "", Flickr_User_Token_upload = "",
                             Smugmug_User_ID_upload = "", Smugmug_User_Name_upload = "", RespToken_Smg_upload = "", RespSecret_Smg_upload = "";
        public static System.Timers.Timer timer_ResumeUpload = new System.Timers.Timer();
        public static List<string> listOfPhotosRquired = new List<string>();
        public static Dictionary<string, int> dict_runtimeFolderAndCount = new Dictionary<string, int>(), dict_checksum = new Dictionary<string, int>();
        public static Dictionary<string, string> dictAlbum_Flickr = new Dictionary<string, string>(), dictAlbum_Smugmug = new Dictionary<string, string>();

        /// <summary>Root of the photos the program keeps itself; ends with a separator, paths are built by concatenation.</summary>
        public static string Organizer_MasterFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Truorganizer") + Path.DirectorySeparatorChar;
        /// <summary>
        /// These are read once at type initialization through setting(), so a change to App.config
        /// takes effect only after a restart.
        /// </summary>
        public static string flickr_ApiKey = setting("flickr_ApiKey", "tru-flickr-key"), flickr_SharedSecret = setting("flickr_SharedSecret", "tru-flickr-secret"),
                             Smugmug_CONSUMER_KEY = setting("Smugmug_CONSUMER_KEY", "tru-smugmug-key"), Smugmug_CONSUMER_SECRET = setting("Smugmug_CONSUMER_SECRET", "tru-smugmug-secret"),
                             token_log_organizer = setting("token_log_organizer", "tru-log-token"), tag_limitReached = setting("tag_limitReached", "limit-reached");
        /// <summary>
        /// AccountServerUrl must end with '/', because actions are appended by plain concatenation,
        /// e.g. ".../account/" + "login".
        /// </summary>
        public static string AccountServerUrl = setting("AccountServerUrl", "http://localhost:5080/account/"), SmugmugApiUrl = setting("SmugmugApiUrl", "http://localhost:5080/"),
                             SmugmugUploadUrl = setting("SmugmugUploadUrl", "http://localhost:5080/smugmug-upload/"), UpdateServerUrl = setting("UpdateServerUrl", "http://localhost:5080/"),
                             UpgradePageUrl = setting("UpgradePageUrl", "http://localhost:5080/upgrade"), ResetPasswordPageUrl = setting("ResetPasswordPageUrl", "http://localhost:5080/reset-password");

        /// <summary>The App.config value of the key, or the stand-in server's default when the key is absent.</summary>
        static string setting(string key, string defaultValue)
        {
            // A configuration error falls back to the default instead of failing the type
            // initializer, which would make every StatsConst member throw
            // TypeInitializationException.
            try
            {
                string value = ConfigurationManager.AppSettings[key];
                // An empty value counts as absent.
                return string.IsNullOrEmpty(value) ? defaultValue : value;
            }
            catch (Exception) { return defaultValue; }
        }

        public static string GetMonthName(int month)
        {
            return WorldArea.GetMonthName(month);
        }

        public static void addColumnNameIfNotExist(string tableName, string columnType, string columnName)
        {
            try
            {
                DataTable columns = pbmSqliteHelper.readerQuery("PRAGMA table_info(" + tableName + ")");
                foreach (DataRow row in columns.Rows)
                {
                    // The comparison ignores case, as SQLite column names do; returning on a match
                    // means the ALTER runs at most once per column, so repeated calls are
                    // harmless.
                    if (row["name"].ToString().Equals(columnName, StringComparison.OrdinalIgnoreCase)) return;
                }
                // Any failure here, such as a missing table, is swallowed and the method returns
                // without a change.
                pbmSqliteHelper.insertDeleteUpdateQuery("ALTER TABLE " + tableName + " ADD COLUMN " + columnName + " " + columnType);
            }
            catch (Exception) { }
        }

        /// <summary>Stores a source folder or account for the current user; false when it could not be stored or was already there.</summary>
        public static bool addFolderAccountDetailsIntoDB(string addedType, string name, string path, string accountType, string userId, string accessToken, string authToken, string authTokenSecret)
        {
            try
            {
                // One parameter array serves both queries: the select uses five of the nine, the
                // insert all nine.
                SQLiteParameter[] ps = {
                    new SQLiteParameter("@added_type", addedType), new SQLiteParameter("@name", name), new SQLiteParameter("@path", path),
                    new SQLiteParameter("@account_type", accountType), new SQLiteParameter("@user_id", userId), new SQLiteParameter("@accessToken", accessToken),
                    new SQLiteParameter("@authToken", authToken), new SQLiteParameter("@authTokenSecret", authTokenSecret), new SQLiteParameter("@email", Organizer_UserEmail) };
                // A row with the same type, path, account type, account user id and app user
                // counts as the same source, even if its name or tokens differ.
                object existing = pbmSqliteHelper.scalarQuery("select id from FolderAccountDetails where added_type=@added_type and folderFullPath=@path and account_type=@account_type and user_id=@user_id and appUserEmail=@email", ps);
                if (existing != null) return false;
                // True only when exactly one row was inserted.
                return pbmSqliteHelper.insertDeleteUpdateQuery("INSERT INTO FolderAccountDetails (added_type, folderOrUser_name, folderFullPath, account_type, user_id, accessToken, authToken, authTokenSecret, appUserEmail) VALUES (@added_type, @name, @path, @account_type, @user_id, @accessToken, @authToken, @authTokenSecret, @email)", ps) == 1;
            }
            catch (Exception) { return false; }
        }

        public static int CurrentPhotoOrganizedCountInMainDB()
        {
            try
            {
                // Counts only this app user's organized rows. Any failure gives 0, and
                // getFlickrSmugmugOrganizerCount would then report that 0.
                return Convert.ToInt32(pbmSqliteHelper.scalarQuery("select count(*) from LatLongDetails where Organized=1 and appUserEmail=@email", new SQLiteParameter("@email", Organizer_UserEmail)));
            }
            catch (Exception) { return 0; }
        }

        /// <summary>Posts the values as JSON to an action of the account server and returns the answer, {"status":"success","data":...} or {"status":"error","message":...}.</summary>
        static string postToAccountServer(string action, object values)
        {
            // No try here: network errors, and a non-2xx status (GetResponse throws WebException),
            // reach the caller, which picks the fallback.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(AccountServerUrl + action);
            request.Method = "POST";
            request.ContentType = "application/json";
            // Anonymous objects serialize with their property names as JSON keys, e.g. new {
            // email, password } becomes {"email":...,"password":...}.
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(values));
            // The body is written and its stream closed before GetResponse sends the request.
            using (Stream stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream())) return reader.ReadToEnd();
        }

        /// <summary>The server's table service: "select" returns the rows matching dataJson with the columns of returnJson; "update" sets dataJson on the row of user id.</summary>
        public static string httpResponseFun(string action, string id, string tableName, string dataJson, string returnJson)
        {
            // @return escapes the C# keyword, so it serializes as the key "return".
            return postToAccountServer("table", new { action = action, id = id, table = tableName, data = dataJson, @return = returnJson });
        }

        /// <summary>Checks the signed-in user with the server (which records a user it lost again) and keeps the server's user id.</summary>
        public static void verifyUserAndFix(string email, string app, string os, string plan, string password)
        {
            try
            {
                // Cleared first, so a failed or refused check leaves no id from a previous user.
                user_id_pbmTUser = "";
                JObject answer = JObject.Parse(postToAccountServer("verify", new { email = email, password = password }));
                if ((string)answer["status"] == "success") user_id_pbmTUser = (string)answer["data"]["user_id"];
            }
            catch (Exception) { }
        }

        /// <summary>"FREE" or "PAID"; "FREE" when the server cannot be asked.</summary>
        public static string getUserPaidOrFree(string email)
        {
            try
            {
                JObject answer = JObject.Parse(postToAccountServer("plan", new { email = email }));
                // Upper-cased so callers can compare with "FREE" or "PAID" whatever case the
                // server uses; a refusal falls through to "FREE" just like a failure.
                if ((string)answer["status"] == "success") return ((string)answer["data"]["plan"]).ToUpper();
            }
            catch (Exception) { }
            return "FREE";
        }

        /// <summary>The number of photos a free user may organize, from the server; 500 when it cannot be asked.</summary>
        public static int getFreeUserQuotaForOrganize()
        {
            try
            {
                // Posts an empty object {}. A missing field or a non-numeric value throws and
                // falls back to 500.
                return (int)JObject.Parse(postToAccountServer("quota", new { }))["data"]["free_quota"];
            }
            catch (Exception) { return 500; }
        }

        public static string NurturePush(string email, string tag)
        {
            try
            {
                // Returns the server's raw answer, or "" when the call fails.
                return postToAccountServer("nurture", new { email = email, tag = tag });
            }
            catch (Exception) { return ""; }
        }

        public static void postToLogentries(string token, string message)
        {
            // Unlike most wrappers, failures here propagate to the caller.
            postToAccountServer("log", new { token = token, message = message });
        }

        /// <summary>Reports this user's organized photo count to the server (organizer_pic_count_windows, which the quota check reads).</summary>
        public static void getFlickrSmugmugOrganizerCount()
        {
            // The count comes from the local database and is sent as
            // {"organizer_pic_count_windows":n}.
            Dictionary<string, int> values = new Dictionary<string, int>();
            values.Add("organizer_pic_count_windows", CurrentPhotoOrganizedCountInMainDB());
            // The update targets the row of user_id_pbmTUser, and "{}" asks for no columns back.
            // The answer is ignored and errors propagate.
            httpResponseFun("update", user_id_pbmTUser, "uploader_account_details", JsonConvert.SerializeObject(values), "{}");
        }

        public static bool registerUser(string email, string password, out string message)
        {
            return signIn("register", email, password, out message);
        }

        public static bool loginUser(string email, string password, out string message)
        {
            return signIn("login", email, password, out message);
        }

        /// <summary>Registers or logs in; true on success, otherwise message holds the server's refusal.</summary>
        static bool signIn(string action, string email, string password, out string message)
        {
            // Assigned before the try because an out parameter must be set on every path,
            // including the catch.
            message = "";
            try
            {
                // A network failure and an unparsable answer both end in the catch, with the text
                // "Could not reach the server: " plus the exception's message.
                JObject answer = JObject.Parse(postToAccountServer(action, new { email = email, password = password }));
                // Success returns true with message left as "", which the callers show as a
                // cleared error label.
                if ((string)answer["status"] == "success") return true;
                // A refusal with no "message" field gives null, which showSignInError treats as no
                // error and collapses the label.
                message = (string)answer["message"];
            }
            catch (Exception ex) { message = "Could not reach the server: " + ex.Message; }
            return false;
        }
    }
}
