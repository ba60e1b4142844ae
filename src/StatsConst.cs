using System;
using System.Collections.Generic;

namespace Organizer
{
    /// <summary>
    /// Shared state of the program: settings, the signed-in user, paging, and the calls to the
    /// account server. The WPF element holders are in StatsConst.Wpf.cs.
    /// </summary>
    public static partial class StatsConst
    {
        public static bool showExceptionMessage = false;
        public static int items_per_page = 20;
        public static bool isApplyRestriction = true;

        public static string Organizer_UserEmail = "", userCurrentPlan = "free", user_id_pbmTUser = "";
        public static int freeUserQuota, currentPageIndex, total_page, totalPhotosInFolder, countUC_date, countUC_place, countUC_custom;
        public static bool moveDuplicates = true, handleWODateFiles = true, folderFormat = true, folderNumberFormatM,
                           dateChildrenAdded, placeChildrenAdded, createdCustomAndPanelClose, ImageAddCustomClicked, IsUploadRunning, ShouldEnable;
        public static string Directory_ForMovingFiles = "", DirectorySelected = "",
                             UserSelectedDestinationFolder_path = "", UserSelectedDestinationFolder_name = "";
        public static string Flickr_User_ID_upload = "", Flickr_User_Name_upload = "", Flickr_User_Token_upload = "",
                             Smugmug_User_ID_upload = "", Smugmug_User_Name_upload = "", RespToken_Smg_upload = "", RespSecret_Smg_upload = "";
        public static System.Timers.Timer timer_ResumeUpload = new System.Timers.Timer();
        public static List<string> listOfPhotosRquired = new List<string>();
        public static Dictionary<string, int> dict_runtimeFolderAndCount = new Dictionary<string, int>(), dict_checksum = new Dictionary<string, int>();
        public static Dictionary<string, string> dictAlbum_Flickr = new Dictionary<string, string>(), dictAlbum_Smugmug = new Dictionary<string, string>();

        // SKELETON (to be completed by the StatsConst work): settings read from App.config.
        public static string Organizer_MasterFolder = "";
        public static string flickr_ApiKey = "", flickr_SharedSecret = "", Smugmug_CONSUMER_KEY = "", Smugmug_CONSUMER_SECRET = "",
                             token_log_organizer = "", tag_limitReached = "";
        public static string AccountServerUrl = "", SmugmugApiUrl = "", SmugmugUploadUrl = "", UpdateServerUrl = "", UpgradePageUrl = "", ResetPasswordPageUrl = "";

        public static string GetMonthName(int month) { throw new NotImplementedException(); }
        public static void addColumnNameIfNotExist(string tableName, string columnType, string columnName) { throw new NotImplementedException(); }
        public static bool addFolderAccountDetailsIntoDB(string addedType, string name, string path, string accountType, string userId, string accessToken, string authToken, string authTokenSecret) { throw new NotImplementedException(); }
        public static int CurrentPhotoOrganizedCountInMainDB() { throw new NotImplementedException(); }
        public static string httpResponseFun(string action, string id, string tableName, string dataJson, string returnJson) { throw new NotImplementedException(); }
        public static void verifyUserAndFix(string email, string app, string os, string plan, string password) { throw new NotImplementedException(); }
        public static string getUserPaidOrFree(string email) { throw new NotImplementedException(); }
        public static int getFreeUserQuotaForOrganize() { throw new NotImplementedException(); }
        public static string NurturePush(string email, string tag) { throw new NotImplementedException(); }
        public static void postToLogentries(string token, string message) { throw new NotImplementedException(); }
        public static void getFlickrSmugmugOrganizerCount() { throw new NotImplementedException(); }
        public static bool registerUser(string email, string password, out string message) { throw new NotImplementedException(); }
        public static bool loginUser(string email, string password, out string message) { throw new NotImplementedException(); }
    }
}
