/*
 * Shows one linked Flickr or SmugMug account as a user control. The account constructors start a
 * background worker that mirrors the account's photos into a folder under the master folder and
 * indexes them. The worker first lists every photo URL from the service into the pbmHttpUrl table
 * through insertHttpUrlInDb, which skips any URL whose composite key is already stored. Each newly
 * listed URL triggers DownloadAndOrganize, which downloads missing files and records each file's
 * date and EXIF GPS position in LatLongDetails. The downloaded and organized flags on pbmHttpUrl
 * track progress between runs, and lblCheck shows the counts through the dispatcher. Removing the
 * account deletes its account row and its LatLongDetails rows, then refreshes the main window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Data.SQLite;
using System.ComponentModel;
using System.Web;
using System.Diagnostics;
using System.Net.Sockets;
using System.Security;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Globalization;
using System.Linq;
using FlickrNet;
using ExifLib;
using System.Device.Location;
using OAuth;
using System.Security.Cryptography;
using System.Xml;


namespace Organizer
{
    /// <summary>
    /// Interaction logic for uc_OnlineAccount.xaml
    /// </summary>
    public partial class uc_OnlineAccount : UserControl
    {
        /// <summary>
        /// Runs the Flickr sequence off the UI thread: URL listing, download, folder scan and count
        /// display. It is created and started by the account constructors.
        /// </summary>
        BackgroundWorker bgw_loadHttpUrl_Flickr;
        /// <summary>
        /// Runs the SmugMug URL listing and organizing off the UI thread. It is started when the
        /// account type is SMUGMUG.
        /// </summary>
        BackgroundWorker bgw_loadHttpUrl_Smugmug;
        /// <summary>
        /// Created and wired only by the constructor that receives a FlickrNet client.
        /// </summary>
        BackgroundWorker bgw_Download;
        /// <summary>
        /// Wired in each account constructor to refresh the main window's counts and folder lists
        /// on a worker thread.
        /// </summary>
        BackgroundWorker bgw_updatePhotosFolder;

        /// <summary>
        /// Main window whose refresh methods are called after photos are recorded and after the
        /// account is removed. It stays null with the parameterless constructor.
        /// </summary>
        MainWindow mainFrm;

        /// <summary>
        /// Flickr API client. The key, secret and user token are set on it before the Flickr worker
        /// starts. It stays null in the constructor that takes only SmugMug tokens.
        /// </summary>
        private FlickrNet.Flickr FlickrParam_Loc;
        /// <summary>
        /// Flickr account identity. flickrUser_actID names the account's subfolder under the master
        /// folder, keys its pbmHttpUrl and LatLongDetails rows, and is part of every Flickr dedupe
        /// key.
        /// </summary>
        private string flickrUser_actName = "";
        private string flickrUser_actID = "";
        private string flickrUser_token = "";
        private string flickrUser_actType = "";
        /// <summary>
        /// SmugMug identity and OAuth access token pair. The token and secret sign every SmugMug
        /// request in getSmugmugResponse, and Smugmug_userID plays the same role as
        /// flickrUser_actID.
        /// </summary>
        private string Smugmug_userName = "";
        private string Smugmug_user_act_type = "";
        private string Smugmug_userID = "";
        private string Smugmug_user_auth_Token = "";
        private string Smugmug_user_auth_Token_secret = "";

        /// <summary>
        /// Account type as passed in, compared upper-cased. The remove handler uses it to choose
        /// which set of fields identifies the account to delete.
        /// </summary>
        private string mixAccount_type = "";
        private string masterFolder_Loc = "";

        /// <summary>
        /// Album whose photos insertHttpUrlInDb refuses to list. The comparison ignores case and is
        /// made after the album name has been stripped of file-name characters.
        /// </summary>
        public string dedeupeIgnoreThisAlbumName = "PicBackMan DUPLICATES";


        /// <summary>
        /// Builds the visual tree only. No workers or account fields are set, and mainFrm stays
        /// null.
        /// </summary>
        public uc_OnlineAccount()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the main window and master folder, but creates no workers and starts no loading.
        /// </summary>
        public uc_OnlineAccount(MainWindow mainLoc)
        {
            InitializeComponent();
            this.mainFrm = mainLoc;
            masterFolder_Loc = StatsConst.Organizer_MasterFolder;
        }
        /// <summary>
        /// Flickr constructor that reuses the caller's FlickrNet client. All four workers get their
        /// handlers before either loader is started. Only the Flickr fields are filled here, so a
        /// SMUGMUG type starts the SmugMug worker with empty SmugMug identity and tokens.
        /// </summary>
        public uc_OnlineAccount(string account_Name, string account_id, string account_Type, MainWindow mainLoc, string user_Token, FlickrNet.Flickr Flickr_Param)
        {
            InitializeComponent();
            try
            {
                bgw_loadHttpUrl_Flickr = new BackgroundWorker();
                bgw_loadHttpUrl_Flickr.DoWork += bgw_loadHttpUrl_Flickr_DoWork;
                bgw_loadHttpUrl_Flickr.RunWorkerCompleted += bgw_loadHttpUrl_Flickr_RunWorkerCompleted;

                bgw_loadHttpUrl_Smugmug = new BackgroundWorker();
                bgw_loadHttpUrl_Smugmug.DoWork += bgw_loadHttpUrl_Smugmug_DoWork;
                bgw_loadHttpUrl_Smugmug.RunWorkerCompleted += bgw_loadHttpUrl_Smugmug_RunWorkerCompleted;


                bgw_Download = new BackgroundWorker();
                bgw_Download.DoWork += bgw_Download_DoWork;
                bgw_Download.RunWorkerCompleted += bgw_Download_RunWorkerCompleted;

                bgw_updatePhotosFolder = new BackgroundWorker();
                bgw_updatePhotosFolder.DoWork += bgw_updatePhotosFolder_DoWork;
                bgw_updatePhotosFolder.RunWorkerCompleted += bgw_updatePhotosFolder_RunWorkerCompleted;

                this.mainFrm = mainLoc;
                masterFolder_Loc = StatsConst.Organizer_MasterFolder;
                // The fresh client is replaced on the next line by Flickr_Param, so the key,
                // secret and token set below are written onto the caller's object.
                FlickrParam_Loc = new FlickrNet.Flickr();
                FlickrParam_Loc = Flickr_Param;
                flickrUser_actName = account_Name;
                flickrUser_actID = account_id;
                flickrUser_actType = account_Type;
                flickrUser_token = user_Token;

                mixAccount_type = account_Type;


                // API key and secret come from StatsConst; the token authorizes the calls made for
                // this user.
                FlickrParam_Loc.ApiKey = StatsConst.flickr_ApiKey;
                FlickrParam_Loc.ApiSecret = StatsConst.flickr_SharedSecret;
                FlickrParam_Loc.AuthToken = flickrUser_token;

                lbl_AccountName.Content = account_Name;
                // Upper-casing makes the type match case-insensitive. A null account_Type throws
                // here and is caught below, leaving the control without loading.
                if (account_Type.ToUpper() == "FLICKR")
                {
                    img_AccountIcon.Source = new BitmapImage(new Uri("/Images/logoFlicker.png", UriKind.Relative));
                    // Starts the Flickr sequence. The constructor returns at once, and the worker
                    // reports through lblCheck.
                    bgw_loadHttpUrl_Flickr.RunWorkerAsync();

                }
                else if (account_Type.ToUpper() == "SMUGMUG")
                {
                    img_AccountIcon.Source = new BitmapImage(new Uri("/Images/smugmug_icon.png", UriKind.Relative));
                    bgw_loadHttpUrl_Smugmug.RunWorkerAsync();
                }
            }

            catch(Exception ex){ if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }

        }
        /// <summary>
        /// Constructor for either service. The branch chosen by the upper-cased account_Type fills
        /// only that service's fields, builds a new Flickr client when needed and starts the
        /// matching worker. Any other type only shows the name. bgw_Download is not created here.
        /// </summary>
        public uc_OnlineAccount(string account_Name, string account_id, string account_Type, MainWindow mainLoc, string flickr_accessToken, string smg_authToken, string smg_authToken_secret)
        {
            InitializeComponent();
            try
            {
                bgw_loadHttpUrl_Flickr = new BackgroundWorker();
                bgw_loadHttpUrl_Flickr.DoWork += bgw_loadHttpUrl_Flickr_DoWork;
                bgw_loadHttpUrl_Flickr.RunWorkerCompleted += bgw_loadHttpUrl_Flickr_RunWorkerCompleted;


                bgw_loadHttpUrl_Smugmug = new BackgroundWorker();
                bgw_loadHttpUrl_Smugmug.DoWork += bgw_loadHttpUrl_Smugmug_DoWork;
                bgw_loadHttpUrl_Smugmug.RunWorkerCompleted += bgw_loadHttpUrl_Smugmug_RunWorkerCompleted;

                bgw_updatePhotosFolder = new BackgroundWorker();
                bgw_updatePhotosFolder.DoWork += bgw_updatePhotosFolder_DoWork;
                bgw_updatePhotosFolder.RunWorkerCompleted += bgw_updatePhotosFolder_RunWorkerCompleted;

                masterFolder_Loc = StatsConst.Organizer_MasterFolder;
                this.mainFrm = mainLoc;


                lbl_AccountName.Content = account_Name;
                // The Flickr branch gets its own client, so nothing outside this control holds it.
                if (account_Type.ToUpper() == "FLICKR")
                {
                    mixAccount_type = account_Type;
                    flickrUser_actName = account_Name;
                    flickrUser_actID = account_id;
                    flickrUser_actType = account_Type;
                    flickrUser_token = flickr_accessToken;

                    FlickrParam_Loc = new FlickrNet.Flickr();

                    FlickrParam_Loc.ApiKey = StatsConst.flickr_ApiKey;
                    FlickrParam_Loc.ApiSecret = StatsConst.flickr_SharedSecret;
                    FlickrParam_Loc.AuthToken = flickrUser_token;
                    img_AccountIcon.Source = new BitmapImage(new Uri("/Images/logoFlicker.png", UriKind.Relative));
                    bgw_loadHttpUrl_Flickr.RunWorkerAsync();
                }
                else if (account_Type.ToUpper() == "SMUGMUG")
                {
                    // All five SmugMug fields must be set before the worker starts, because
                    // getSmugmugResponse signs with them.
                    mixAccount_type = account_Type;
                    Smugmug_userID = account_id;
                    Smugmug_userName = account_Name;
                    Smugmug_user_act_type = account_Type;
                    Smugmug_user_auth_Token = smg_authToken;
                    Smugmug_user_auth_Token_secret = smg_authToken_secret;
                    img_AccountIcon.Source = new BitmapImage(new Uri("/Images/smugmug_icon.png", UriKind.Relative));
                    bgw_loadHttpUrl_Smugmug.RunWorkerAsync();
                }
            }

            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }
        }

        /// <summary>
        /// SmugMug-token constructor. The SmugMug fields are filled whatever the type, while
        /// FlickrParam_Loc and the Flickr fields stay empty, so a FLICKR type starts the Flickr
        /// worker with no client.
        /// </summary>
        public uc_OnlineAccount(string account_Name, string account_id, string account_Type, MainWindow mainLoc, string SmgAuth_Token, string SmgAuth_token_secret)
        {
            InitializeComponent();
            try
            {
                bgw_loadHttpUrl_Flickr = new BackgroundWorker();
                bgw_loadHttpUrl_Flickr.DoWork += bgw_loadHttpUrl_Flickr_DoWork;
                bgw_loadHttpUrl_Flickr.RunWorkerCompleted += bgw_loadHttpUrl_Flickr_RunWorkerCompleted;


                bgw_loadHttpUrl_Smugmug = new BackgroundWorker();
                bgw_loadHttpUrl_Smugmug.DoWork += bgw_loadHttpUrl_Smugmug_DoWork;
                bgw_loadHttpUrl_Smugmug.RunWorkerCompleted += bgw_loadHttpUrl_Smugmug_RunWorkerCompleted;

                bgw_updatePhotosFolder = new BackgroundWorker();
                bgw_updatePhotosFolder.DoWork += bgw_updatePhotosFolder_DoWork;
                bgw_updatePhotosFolder.RunWorkerCompleted += bgw_updatePhotosFolder_RunWorkerCompleted;

                this.mainFrm = mainLoc;
                masterFolder_Loc = StatsConst.Organizer_MasterFolder;

                Smugmug_userID = account_id;
                Smugmug_userName = account_Name;
                Smugmug_user_act_type = account_Type;
                Smugmug_user_auth_Token = SmgAuth_Token;
                Smugmug_user_auth_Token_secret = SmgAuth_token_secret;

                mixAccount_type = account_Type;
                lbl_AccountName.Content = account_Name;
                if (account_Type.ToUpper() == "FLICKR")
                {
                    img_AccountIcon.Source = new BitmapImage(new Uri("/Images/logoFlicker.png", UriKind.Relative));
                    bgw_loadHttpUrl_Flickr.RunWorkerAsync();

                }
                else if (account_Type.ToUpper() == "SMUGMUG")
                {
                    img_AccountIcon.Source = new BitmapImage(new Uri("/Images/smugmug_icon.png", UriKind.Relative));
                    bgw_loadHttpUrl_Smugmug.RunWorkerAsync();
                }
            }

            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }

        }

        /// <summary>
        /// Prepares a value for a single-quoted SQL literal. Null becomes an empty string and each
        /// single quote is doubled, so O'Neil becomes O''Neil.
        /// </summary>
        private static string sqlText(string value)
        {
            if (value == null) return "";
            return value.Replace("'", "''");
        }

        #region FLICKR
        /// <summary>
        /// Flickr worker body, and the order of steps matters. URLs are listed and downloaded as
        /// they are found. Next, rows still flagged not downloaded are fetched. Then the whole
        /// account folder is scanned, so files on disk without a LatLongDetails row get recorded.
        /// Finally the organized/total ratio is shown.
        /// </summary>
        private void bgw_loadHttpUrl_Flickr_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Disables the remove button while the worker runs. It is re-enabled only at the
                // end of the try block.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    img_RemoveOnlineAccount.IsEnabled = false;

                }));
                loadFlickrPhotoHttpUrls();

                DownloadAndSaveToComputer("FLICKR", flickrUser_actID);
                // The same folder that DownloadAndOrganize and DownloadAndSaveToComputer write to.
                // It is passed both as the scan root and as the recorded root.
                string baseFolder_Loc = masterFolder_Loc + "Flickr\\" + flickrUser_actID;
                GetLatLongDateTimeAndInsertIntoDb(baseFolder_Loc, baseFolder_Loc, flickrUser_actID);



                DataTable allUrls = new DataTable();
                // The total counts every listed URL of the account, while the second query counts
                // only rows with both flags set. With 120 rows of which 100 are organized, the
                // label reads "100 / 120 photos organized".
                string allUrlsQuery = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(flickrUser_actID) + "'";
                allUrls = pbmSqliteHelper.readerQuery(allUrlsQuery);
                DataTable tb_url_down = new DataTable();
                string organizedUrlsQuery = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(flickrUser_actID) + "' and downloaded=1 and organized=1";
                tb_url_down = pbmSqliteHelper.readerQuery(organizedUrlsQuery);

                this.Dispatcher.Invoke(new Action(() =>
                {
                    lblCheck.Content = tb_url_down.Rows.Count.ToString() + " / " + allUrls.Rows.Count.ToString() + " photos organized";
                }));

                this.Dispatcher.Invoke(new Action(() =>
                {
                    img_RemoveOnlineAccount.IsEnabled = true;

                }));
            }

            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }


        }

        private void bgw_loadHttpUrl_Flickr_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }


        /// <summary>
        /// Lists the account's photo sets page by page and inserts each photo URL into pbmHttpUrl.
        /// Rows already in the table are counted and downloaded first. Every newly inserted URL
        /// triggers another DownloadAndOrganize pass over all of the account's rows, so downloading
        /// runs between listing steps.
        /// </summary>
        private void loadFlickrPhotoHttpUrls()
        {

            try
            {
                int counter = 0;
                int albumCount = 0;

                Queue<string> list_UrlToDownload = new Queue<string>();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lblCheck.Content = "Initializing...";
                }));



                DataTable allUrls = new DataTable();
                string allUrlsQuery = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(flickrUser_actID) + "'";
                allUrls = pbmSqliteHelper.readerQuery(allUrlsQuery);
                // Counts earlier rows with one label update each, so the counter starts at the
                // number already stored and new finds continue from there.
                for (int i = 0; i < allUrls.Rows.Count; i++)
                {
                    try
                    {
                        counter++;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            lblCheck.Content = "Prevoius photos " + counter.ToString() + " , finding more...";
                        }));

                    }

                    catch (Exception wx) { }

                }



                // Fetches files for URLs listed in earlier runs before asking Flickr for more.
                DownloadAndOrganize("FLICKR", flickrUser_actID);


                // Turns off the FlickrNet instance cache, so each run sees the current set list.
                FlickrParam_Loc.InstanceCacheDisabled = true;
                PhotosetCollection albums = FlickrParam_Loc.PhotosetsGetList();
                foreach (var album in albums)
                {
                    try
                    {
                        // Number of sets in the account, used in the progress text. It is assigned
                        // inside the loop, so it is set only when at least one set exists.
                        albumCount = albums.Count;
                        // Pages of 500 covering photos and videos. With 1,203 photos and 10
                        // videos, ceil(1213 / 500) = 3, so page runs from 1 to 3. A set with no
                        // items gives 0 pages and is skipped.
                        int pageCount = Convert.ToInt32(Math.Ceiling(((double)album.NumberOfVideos + (double)album.NumberOfPhotos) / 500));

                        for (var page = 1; page <= pageCount; page++)
                        {
                            var photos = FlickrParam_Loc.PhotosetsGetPhotos(album.PhotosetId, page, 500);


                            foreach (var photo in photos)
                            {
                                string photo_url = "";
                                string photo_date = "";
                                // Videos are skipped, so only photos are listed.
                                if (photo.Media == "video")
                                {
                                    continue;
                                }
                                else
                                {

                                    // Picks the largest size FlickrNet returns: original, then
                                    // large, then medium. If all three are null, photo_url stays
                                    // empty and the photo is not inserted.
                                    if (photo.OriginalUrl != null)
                                    {
                                        photo_url = photo.OriginalUrl;
                                    }
                                    else if (photo.LargeUrl != null)
                                    {
                                        photo_url = photo.LargeUrl;
                                    }
                                    else if (photo.MediumUrl != null)
                                    {
                                        photo_url = photo.MediumUrl;
                                    }


                                    // Builds a file-style title on the photo object from the last
                                    // dot segment of the URL. An empty title with id 42 and a
                                    // ".jpg" URL gives "42.jpg", and "Beach.day" gives
                                    // "Beach_day.jpg". The title argument passed to
                                    // insertHttpUrlInDb below is photo_date, which stays empty, so
                                    // the stored title follows that method's own rules.
                                    if (photo.Title == "")
                                    {
                                        photo.Title = photo.Title + photo.PhotoId + "." + photo_url.Split('.')[photo_url.Split('.').Length - 1];
                                    }

                                    else
                                    {
                                        photo.Title = photo.Title.Replace('.', '_');

                                        photo.Title = photo.Title + "." + photo_url.Split('.')[photo_url.Split('.').Length - 1];
                                    }
                                }

                                if (photo_url != "")
                                {
                                    // Returns 1 only for a newly inserted row. Already listed
                                    // URLs, the ignored album, unsupported extensions and failed
                                    // inserts all give 0 and skip the download pass. DateTaken
                                    // becomes the stored photo date.
                                    int statusOfUrlAdd = insertHttpUrlInDb(photo_url, photo.PhotoId, album.PhotosetId, album.Title, photo_date, Convert.ToDateTime(photo.DateTaken), "FLICKR");

                                    if (statusOfUrlAdd == 1)
                                    {
                                        counter++;
                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                            lblCheck.Content = counter.ToString() + " photos found in " + albumCount + " albums";

                                        }));

                                        // Re-reads every URL row of the account and downloads
                                        // whatever file is still missing, so a new photo is
                                        // fetched as soon as it is listed.
                                        DownloadAndOrganize("FLICKR", flickrUser_actID, albumCount);
                                    }

                                    else
                                    {

                                    }
                                }

                            }
                        }
                    }

                    catch (Exception w) { }

                }
            }
            catch (Exception e) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(e.ToString()); }



        }

        /// <summary>
        /// Downloads and records the files for all pbmHttpUrl rows of one account; albumCount
        /// appears only in the progress text. The lock on this control lets only one pass of either
        /// overload run at a time. A row moves to downloaded=1 after a successful download and to
        /// organized=1 once GetLatLongDateTimeAndInsertFileIntoDb returns 1. A file already on disk
        /// is neither fetched nor re-flagged.
        /// </summary>
        private void DownloadAndOrganize(string actType, string ActUserId, int albumCount)
        {
            try
            {
                lock (this)
                {



                    int counter = 0;
                    string baseFolderPath = "";
                    string urlQuery = "";
                    // For any type other than FLICKR or SMUGMUG the path stays empty. Creating
                    // that directory then throws for each row, and the per-row catch absorbs it.
                    if (actType.ToUpper() == "FLICKR")
                    {
                        baseFolderPath = masterFolder_Loc + "Flickr\\" + ActUserId;
                    }

                    else if (actType.ToUpper() == "SMUGMUG")
                    {
                        baseFolderPath = masterFolder_Loc + "Smugmug\\" + ActUserId;
                    }
                    DataTable urlRows = new DataTable();

                    // Selects every row of the account whatever its flags, so each pass revisits
                    // rows that are already done. The File.Exists check below keeps those rows
                    // from being fetched again.
                    urlQuery = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(ActUserId) + "'";
                    urlRows = pbmSqliteHelper.readerQuery(urlQuery);


                    for (int i = 0; i < urlRows.Rows.Count; i++)
                    {
                        try
                        {
                            // Both branches below do the same work; the second one first creates
                            // the account folder.
                            if (System.IO.Directory.Exists(baseFolderPath))
                            {

                                string fileName = System.IO.Path.GetFileName(new Uri(urlRows.Rows[i]["url"].ToString()).LocalPath);
                                if (fileName != "")
                                {

                                    string fileTobeDownloaded = System.IO.Path.Combine(baseFolderPath, fileName);

                                    // Existence on disk is the test for "already downloaded". Two
                                    // URLs with the same last segment therefore share one file,
                                    // and only the first is fetched.
                                    if (!File.Exists(fileTobeDownloaded))
                                    {
                                        // Blocks until the file is saved. On failure both flags
                                        // stay 0, and the row is tried again on the next pass.
                                        if (TryDownloadImage(urlRows.Rows[i]["url"].ToString(), fileTobeDownloaded))
                                        {
                                            // Flags every row with this exact URL, since the URL
                                            // is the only condition.
                                            string str_query_1 = "update pbmHttpUrl set downloaded='1' where url='" + sqlText(urlRows.Rows[i]["url"].ToString()) + "'";
                                            int status = pbmSqliteHelper.insertDeleteUpdateQuery(str_query_1);

                                            // Records the date and GPS position of the new file
                                            // under its full path. A return of 0 leaves organized
                                            // at 0.
                                            int statusOf_OrganizDb = GetLatLongDateTimeAndInsertFileIntoDb(fileTobeDownloaded, fileTobeDownloaded, ActUserId);
                                            if (statusOf_OrganizDb == 1)
                                            {


                                                string str_query_1_org = "update pbmHttpUrl set organized='1' where url='" + sqlText(urlRows.Rows[i]["url"].ToString()) + "'";
                                                int status_org = pbmSqliteHelper.insertDeleteUpdateQuery(str_query_1_org);
                                                // The organized count in the label is refreshed only
                                                // when the update helper returns 1.
                                                if (status_org == 1)
                                                {
                                                    DataTable tb_url_down = new DataTable();
                                                    string str_dwn_org = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(ActUserId) + "' and downloaded=1 and organized=1";
                                                    tb_url_down = pbmSqliteHelper.readerQuery(str_dwn_org);
                                                    counter++;
                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                    }));

                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        lblCheck.Content = tb_url_down.Rows.Count.ToString() + " photos organized from " + albumCount + " albums";
                                                    }));

                                                }

                                                else
                                                {
                                                    DataTable tb_url_down_1 = new DataTable();
                                                    string str_dwn_org_1 = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(ActUserId) + "' and downloaded=1";
                                                    tb_url_down_1 = pbmSqliteHelper.readerQuery(str_dwn_org_1);

                                                    counter++;
                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                    }));

                                                }
                                            }


                                        }

                                    }

                                    else
                                    {
                                        // The file is already on disk, so there is no download and
                                        // no flag change, only a refresh of the organized count.
                                        DataTable tb_url_down = new DataTable();
                                        string str_dwn_org = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(ActUserId) + "' and downloaded=1 and organized=1";
                                        tb_url_down = pbmSqliteHelper.readerQuery(str_dwn_org);
                                        counter++;
                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                        }));

                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                            lblCheck.Content = tb_url_down.Rows.Count.ToString() + " photos organized from " + albumCount + " albums";
                                        }));
                                    }

                                }




                            }

                            else
                            {

                                // CreateDirectory also creates missing parent folders, so the
                                // master folder itself need not exist yet.
                                System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(baseFolderPath);

                                // From here on, the steps match the branch above now that the
                                // folder exists.
                                string fileName = System.IO.Path.GetFileName(new Uri(urlRows.Rows[i]["url"].ToString()).LocalPath);
                                if (fileName != "")
                                {

                                    string fileTobeDownloaded = System.IO.Path.Combine(baseFolderPath, fileName);

                                    if (!File.Exists(fileTobeDownloaded))
                                    {
                                        if (TryDownloadImage(urlRows.Rows[i]["url"].ToString(), fileTobeDownloaded))
                                        {
                                            string str_query_1 = "update pbmHttpUrl set downloaded='1' where url='" + sqlText(urlRows.Rows[i]["url"].ToString()) + "'";
                                            int status = pbmSqliteHelper.insertDeleteUpdateQuery(str_query_1);

                                            int statusOf_OrganizDb = GetLatLongDateTimeAndInsertFileIntoDb(fileTobeDownloaded, fileTobeDownloaded, ActUserId);
                                            if (statusOf_OrganizDb == 1)
                                            {


                                                string str_query_1_org = "update pbmHttpUrl set organized='1' where url='" + sqlText(urlRows.Rows[i]["url"].ToString()) + "'";
                                                int status_org = pbmSqliteHelper.insertDeleteUpdateQuery(str_query_1_org);
                                                if (status_org == 1)
                                                {
                                                    DataTable tb_url_down = new DataTable();
                                                    string str_dwn_org = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(ActUserId) + "' and downloaded=1 and organized=1";
                                                    tb_url_down = pbmSqliteHelper.readerQuery(str_dwn_org);
                                                    counter++;
                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                    }));

                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        lblCheck.Content = tb_url_down.Rows.Count.ToString() + " photos organized from " + albumCount + " albums";
                                                    }));
                                                }

                                                else
                                                {
                                                    DataTable tb_url_down_1 = new DataTable();
                                                    string str_dwn_org_1 = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(ActUserId) + "' and downloaded=1";
                                                    tb_url_down_1 = pbmSqliteHelper.readerQuery(str_dwn_org_1);

                                                    counter++;
                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                    }));

                                                }
                                            }


                                        }

                                    }

                                    else
                                    {
                                        DataTable tb_url_down = new DataTable();
                                        string str_dwn_org = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(ActUserId) + "' and downloaded=1 and organized=1";
                                        tb_url_down = pbmSqliteHelper.readerQuery(str_dwn_org);
                                        counter++;
                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                        }));

                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                            lblCheck.Content = tb_url_down.Rows.Count.ToString() + " photos organized from " + albumCount + " albums";
                                        }));
                                    }

                                }

                            }
                        }

                        catch (Exception w) { }
                    }
                }
            }
            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }
        }

        /// <summary>
        /// Same pass as the three-argument overload, but its progress text leaves out the album
        /// count. It runs before listing starts, for both the Flickr and the SmugMug worker.
        /// </summary>
        private void DownloadAndOrganize(string actType, string ActUserId)
        {
            try
            {
                // Shares the control-wide lock with the other overload, so a pass started while
                // another is running waits for it to finish.
                lock (this)
                {



                    int counter = 0;
                    string baseFolderPath = "";
                    string urlQuery = "";
                    if (actType.ToUpper() == "FLICKR")
                    {
                        baseFolderPath = masterFolder_Loc + "Flickr\\" + ActUserId;
                    }

                    else if (actType.ToUpper() == "SMUGMUG")
                    {
                        baseFolderPath = masterFolder_Loc + "Smugmug\\" + ActUserId;
                    }
                    DataTable urlRows = new DataTable();

                    // Every row of the account, whatever its flags.
                    urlQuery = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(ActUserId) + "'";
                    urlRows = pbmSqliteHelper.readerQuery(urlQuery);


                    for (int i = 0; i < urlRows.Rows.Count; i++)
                    {
                        try
                        {
                            if (System.IO.Directory.Exists(baseFolderPath))
                            {

                                // Takes the last path segment of the URL, without the query. An
                                // empty name is skipped.
                                string fileName = System.IO.Path.GetFileName(new Uri(urlRows.Rows[i]["url"].ToString()).LocalPath);
                                if (fileName != "")
                                {

                                    string fileTobeDownloaded = System.IO.Path.Combine(baseFolderPath, fileName);

                                    if (!File.Exists(fileTobeDownloaded))
                                    {


                                        // Success moves the row to downloaded=1, and organizing
                                        // may then move it to organized=1. Failure leaves both
                                        // flags for the next pass.
                                        if (TryDownloadImage(urlRows.Rows[i]["url"].ToString(), fileTobeDownloaded))
                                        {
                                            string str_query_1 = "update pbmHttpUrl set downloaded='1' where url='" + sqlText(urlRows.Rows[i]["url"].ToString()) + "'";
                                            int status = pbmSqliteHelper.insertDeleteUpdateQuery(str_query_1);

                                            int statusOf_OrganizDb = GetLatLongDateTimeAndInsertFileIntoDb(fileTobeDownloaded, fileTobeDownloaded, ActUserId);
                                            if (statusOf_OrganizDb == 1)
                                            {


                                                string str_query_1_org = "update pbmHttpUrl set organized='1' where url='" + sqlText(urlRows.Rows[i]["url"].ToString()) + "'";
                                                int status_org = pbmSqliteHelper.insertDeleteUpdateQuery(str_query_1_org);
                                                if (status_org == 1)
                                                {
                                                    DataTable tb_url_down = new DataTable();
                                                    string str_dwn_org = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(ActUserId) + "' and downloaded=1 and organized=1";
                                                    tb_url_down = pbmSqliteHelper.readerQuery(str_dwn_org);
                                                    counter++;
                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                    }));

                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        lblCheck.Content = tb_url_down.Rows.Count.ToString() + " photos organized";
                                                    }));

                                                }

                                                else
                                                {
                                                    DataTable tb_url_down_1 = new DataTable();
                                                    string str_dwn_org_1 = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(ActUserId) + "' and downloaded=1";
                                                    tb_url_down_1 = pbmSqliteHelper.readerQuery(str_dwn_org_1);

                                                    counter++;
                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                    }));

                                                }
                                            }


                                        }

                                    }

                                    else
                                    {
                                        // A file that is already present is counted but not
                                        // re-flagged.
                                        DataTable tb_url_down = new DataTable();
                                        string str_dwn_org = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(ActUserId) + "' and downloaded=1 and organized=1";
                                        tb_url_down = pbmSqliteHelper.readerQuery(str_dwn_org);
                                        counter++;
                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                        }));

                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                            lblCheck.Content = tb_url_down.Rows.Count.ToString() + " photos organized so";
                                        }));
                                    }

                                }




                            }

                            else
                            {

                                // Creates the account folder on first use; the same steps as the
                                // branch above follow.
                                System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(baseFolderPath);

                                string fileName = System.IO.Path.GetFileName(new Uri(urlRows.Rows[i]["url"].ToString()).LocalPath);
                                if (fileName != "")
                                {

                                    string fileTobeDownloaded = System.IO.Path.Combine(baseFolderPath, fileName);

                                    if (!File.Exists(fileTobeDownloaded))
                                    {


                                        if (TryDownloadImage(urlRows.Rows[i]["url"].ToString(), fileTobeDownloaded))
                                        {
                                            string str_query_1 = "update pbmHttpUrl set downloaded='1' where url='" + sqlText(urlRows.Rows[i]["url"].ToString()) + "'";
                                            int status = pbmSqliteHelper.insertDeleteUpdateQuery(str_query_1);

                                            int statusOf_OrganizDb = GetLatLongDateTimeAndInsertFileIntoDb(fileTobeDownloaded, fileTobeDownloaded, ActUserId);
                                            if (statusOf_OrganizDb == 1)
                                            {


                                                string str_query_1_org = "update pbmHttpUrl set organized='1' where url='" + sqlText(urlRows.Rows[i]["url"].ToString()) + "'";
                                                int status_org = pbmSqliteHelper.insertDeleteUpdateQuery(str_query_1_org);
                                                if (status_org == 1)
                                                {
                                                    DataTable tb_url_down = new DataTable();
                                                    string str_dwn_org = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(ActUserId) + "' and downloaded=1 and organized=1";
                                                    tb_url_down = pbmSqliteHelper.readerQuery(str_dwn_org);
                                                    counter++;
                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                    }));

                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        lblCheck.Content = tb_url_down.Rows.Count.ToString() + " photos organized";
                                                    }));
                                                }

                                                else
                                                {
                                                    DataTable tb_url_down_1 = new DataTable();
                                                    string str_dwn_org_1 = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(ActUserId) + "' and downloaded=1";
                                                    tb_url_down_1 = pbmSqliteHelper.readerQuery(str_dwn_org_1);

                                                    counter++;
                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                    }));

                                                }
                                            }


                                        }

                                    }

                                    else
                                    {
                                        DataTable tb_url_down = new DataTable();
                                        string str_dwn_org = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(ActUserId) + "' and downloaded=1 and organized=1";
                                        tb_url_down = pbmSqliteHelper.readerQuery(str_dwn_org);
                                        counter++;
                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                        }));

                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                            lblCheck.Content = tb_url_down.Rows.Count.ToString() + " photos organized";
                                        }));
                                    }

                                }

                            }
                        }

                        catch (Exception w) { }
                    }
                }
            }
            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }
        }
        /// <summary>
        /// Records one downloaded file. Returns 1 when the file is recorded or was recorded
        /// before, and 0 when an exception is caught, in which case callers leave the organized
        /// flag at 0.
        /// </summary>
        public int GetLatLongDateTimeAndInsertFileIntoDb(string filePath, string addedFolderPath, string sourceAct_id)
        {
            try
            {


                int counter = 0;
                int length = 0;

                // A file already recorded for this account under its full path returns 1 at once,
                // so it also counts as organized.
                if (CheckFileExistOrNot(filePath, sourceAct_id) == false)
                {
                    // Null when any of the four GPS tags is missing. An exception while reading
                    // EXIF goes to the outer catch, which returns 0.
                    double[] latLong = GetLatLongFromImage(filePath);
                    Uri file_Path_uri = new Uri(filePath);
                    ExifMetaInfo mi = new ExifMetaInfo(file_Path_uri);

                    // Passed on as text. insertLatLongDateIntoDB parses it, and uses the file's
                    // creation date only when this string is empty.
                    string dateTime_str = mi.DateImageTaken.ToString();




                    if (latLong != null)
                    {
                        List<int> ids = new List<int>();
                        List<int> idsTotal = new List<int>();
                        List<double> listLat = new List<double>();
                        List<double> listLon = new List<double>();

                        // The invariant culture gives a dot as decimal separator, so the value can
                        // be spliced into SQL and parsed back with the same culture below.
                        string lat = latLong[0].ToString(CultureInfo.InvariantCulture);
                        string lon = latLong[1].ToString(CultureInfo.InvariantCulture);
                        DataTable nearbyCities = new DataTable();
                        object objCnt = null;

                        DataTable dt_gps = new DataTable();
                        // Orders cities by absolute latitude difference only, so the first rows
                        // are the nearest in latitude, not in distance.
                        string str_gps = "select City,Lat,Lon,total from addressDatabase where Lat is not null ORDER BY ABS(Lat - " + lat + ")";
                        nearbyCities = pbmSqliteHelper.readerQuery(str_gps);
                        for (int i = 0; i < nearbyCities.Rows.Count; i++)
                        {
                            try
                            {


                                // Any exception while handling a city row returns 0 from the whole
                                // method. The photo is then left unrecorded and its URL stays
                                // unorganized, whereas the folder scan skips such rows and goes
                                // on.
                                double tb_Lat = Convert.ToDouble(nearbyCities.Rows[i]["Lat"]);
                                double tb_Lon = Convert.ToDouble(nearbyCities.Rows[i]["Lon"]);

                                listLat.Add(tb_Lat);
                                listLon.Add(tb_Lon);

                                double num_Lat = Convert.ToDouble(lat, CultureInfo.InvariantCulture);
                                double num_Lon = Convert.ToDouble(lon, CultureInfo.InvariantCulture);
                                // The nearest latitude and the nearest longitude among the rows
                                // read so far are chosen separately, so the compared point can mix
                                // two cities. With the photo at (10.0, 20.0) and rows (10.1, 25.0)
                                // then (10.2, 20.1), the second step compares against (10.1,
                                // 20.1).
                                var nearestCoordLat = listLat.Aggregate((x, y) => Math.Abs(x - num_Lat) < Math.Abs(y - num_Lat) ? x : y);
                                var nearestCoordLon = listLon.Aggregate((x, y) => Math.Abs(x - num_Lon) < Math.Abs(y - num_Lon) ? x : y);

                                var photoPosition = new GeoCoordinate(num_Lat, num_Lon);
                                var nearestPosition = new GeoCoordinate(nearestCoordLat, nearestCoordLon);

                                double meters1 = photoPosition.GetDistanceTo(nearestPosition);
                                double distanceInKm1 = meters1 / 1000;
                                // Convert.ToInt32 rounds to the nearest whole kilometre, with
                                // halves going to the even number. So 49.4 km passes the test
                                // below and 49.6 km does not.
                                int distanceInKm2 = Convert.ToInt32(distanceInKm1);

                                if (distanceInKm2 < 50)
                                {
                                    // Looks up the matching city row. The loop stops at the first
                                    // row within range.
                                    string str_gps1 = "select City,Country,Lat,Lon from addressDatabase where Lat is not null and Lat ='" + nearbyCities.Rows[i]["Lat"].ToString() + "' and Lon='" + nearbyCities.Rows[i]["Lon"].ToString() + "'";
                                    dt_gps = pbmSqliteHelper.readerQuery(str_gps1);
                                    break;


                                }
                            }
                            catch (Exception e) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(e.ToString()); return 0; }
                        }

                        // As in the folder scan, the photo is recorded after the city search,
                        // whether or not a city was found.
                        string fileName = System.IO.Path.GetFileName(filePath);

                        string fileTobeDownloaded = System.IO.Path.Combine(filePath, fileName);
                        // The file's full path is stored both as FileName and as its source path.
                        insertLatLongDateIntoDB(filePath, lat, lon, dateTime_str, filePath, sourceAct_id);

                        // Refreshes the main window after every single recorded file.
                        mainFrm.getAndShowTotalCount();
                        mainFrm.photosHome_getYearsAndMonths();
                        mainFrm.photosHome_getCityFolders();
                        return 1;
                    }
                    else
                    {
                        string fileName_1 = System.IO.Path.GetFileName(filePath);

                        string fileTobeDownloaded_1 = System.IO.Path.Combine(filePath, fileName_1);
                        // No GPS position, so latitude and longitude are stored as empty strings.
                        insertLatLongDateIntoDB(filePath, "", "", dateTime_str, filePath, sourceAct_id);

                        mainFrm.getAndShowTotalCount();
                        mainFrm.photosHome_getYearsAndMonths();
                        mainFrm.photosHome_getCityFolders();
                        return 1;
                    }
                }

                else
                {
                    return 1;
                }
                return 1;


            }
            catch (Exception e) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(e.ToString()); return 0; }
        }
        #endregion
        #region UPDATE PHOTOS FROM FOLDER

        /// <summary>
        /// Refreshes the main window's total, year/month, city and custom folder lists on the
        /// worker thread.
        /// </summary>
        private void bgw_updatePhotosFolder_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                mainFrm.getAndShowTotalCount();
                mainFrm.photosHome_getYearsAndMonths();
                mainFrm.photosHome_getCityFolders();
                mainFrm.photosHome_getCustomFolders();
            }

            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }



        }
        private void bgw_updatePhotosFolder_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        #endregion
        #region Download
        private void bgw_Download_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
            }
            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }
        }

        private void bgw_Download_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        /// <summary>
        /// Downloads each queued URL in turn into a fixed folder, naming each file after the text
        /// that follows the last "/": ".../a/b/p.jpg" gives "p.jpg". A failure is reported when
        /// messages are enabled, and the loop moves on to the next URL.
        /// </summary>
        private void DownloadFile(Queue<string> urlToDownload)
        {
            var webClient = new WebClient();

            // The handler is attached once, before any download, and it discards any error it
            // receives.
            webClient.DownloadFileCompleted += new
            AsyncCompletedEventHandler(client_DownloadFileCompleted);

            Console.WriteLine("Starting download.... ");

            try
            {
                // The loop stops when the queue is empty; i only numbers the console lines.
                for (int i = 0; urlToDownload.Count > 0; i++)
                {
                    Console.WriteLine("url download count : >> " + i.ToString());
                    try
                    {
                        if (urlToDownload.Any())
                        {
                            string CurrentURLDownload = urlToDownload.Dequeue(); //get the first url to download
                            Uri myUri = new Uri(CurrentURLDownload);
                            string fileName = CurrentURLDownload.Substring(CurrentURLDownload.LastIndexOf("/") + 1, ((CurrentURLDownload.Length - CurrentURLDownload.LastIndexOf("/")) - 1));

                            webClient.DownloadFile(myUri, "D:\\TestDown\\" + fileName);
                        }
                    }

                    catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }

                }
            }

            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }
        }

        /// <summary>
        /// This blocks until the file is saved. Returns true only when
        /// DownloadFile completed, and false on any exception.
        /// </summary>
        public bool TryDownloadImage(string photo_url, string pathToDownload)
        {
            // Each call uses its own WebClient.
            try
            {
                WebClient clientImage = new WebClient();
                clientImage.DownloadFile(new Uri(photo_url), pathToDownload);
                return true;
            }
            catch (OutOfMemoryException oom)
            {
                // An OutOfMemoryException is shown with the free-space message whatever
                // showExceptionMessage says. Other failures are shown only when that flag is set.
                MessageBox.Show("You have not enough free space to continue this process. Please free some space and try again.", "Organizer", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return false;
            }

            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString());
                return false;
            }

        }

        private void client_DownloadFileCompleted(object sender,
               System.ComponentModel.AsyncCompletedEventArgs e)
        {
            try
            {
                // A download error is rethrown into the local catch, which discards it, so the
                // handler has no visible effect.
                if (e.Error != null)
                {
                    throw e.Error;
                }


                if (e.Cancelled == true)
                {
                }
            }
            catch (Exception ex) { }
        }
        #endregion
        /// <summary>
        /// Adds one photo URL to pbmHttpUrl unless a row with the same key exists. The key joins
        /// account id, photo id, folder id, cleaned album name and type with "_", e.g.
        /// "u1_42_7_Trip_FLICKR", so the same photo in two albums gives two rows. Returns the
        /// insert helper's result, or 0 for the ignored album, an existing key, an unsupported
        /// extension or any exception.
        /// </summary>
        private int insertHttpUrlInDb(string url, string photoId, string folderId, string albumName, string photoVideoTitle, DateTime photoVideoDate, string account_type)
        {
            string qr = "";
            int rowsAffected = 0;
            try
            {
                string original_url = url;
                // The query string is cut off for naming and the extension checks only. The
                // original URL, query included, is what gets stored.
                url = url.Split('?')[0];

                // Removes the characters Windows does not allow in file names, so "A/B: C" becomes
                // "AB C".
                albumName = albumName.Replace("\\", "");
                albumName = albumName.Replace("/", "");
                albumName = albumName.Replace(":", "");
                albumName = albumName.Replace("*", "");
                albumName = albumName.Replace("?", "");
                albumName = albumName.Replace("\"", "");
                albumName = albumName.Replace("<", "");
                albumName = albumName.Replace(">", "");
                albumName = albumName.Replace("|", "");

                // Photos in the dedupe album are never listed.
                if (albumName.ToUpper() == dedeupeIgnoreThisAlbumName.ToUpper())
                {
                    return 0;
                }
                string uniqueKey = "";
                string photoVideoTitle_1 = photoVideoTitle;
                // photoVideoTitle_1 holds the last URL path segment when the title is empty; the
                // checks below use photoVideoTitle itself.
                if (photoVideoTitle == "")
                {
                    photoVideoTitle_1 = url.Split('/')[url.Split('/').Length - 1];
                }
                if (account_type.ToUpper() == "FLICKR")
                {
                    uniqueKey = flickrUser_actID + "_" + photoId + "_" + folderId + "_" + albumName + "_" + account_type;
                }

                else if (account_type.ToUpper() == "SMUGMUG")
                {
                    uniqueKey = Smugmug_userID + "_" + photoId + "_" + folderId + "_" + albumName + "_" + account_type;
                }

                // When a row with this key exists, the method returns rowsAffected, which is still
                // 0.
                qr = "SELECT pbmHttpUrlId from pbmHttpUrl where checksumSimple = '" + uniqueKey.Replace("'", "''") + "'";

                object data = pbmSqliteHelper.scalarQuery(qr);

                if (data == null)
                {
                    string checksum = "";
                    // A title without a dot gets the URL's extension. "IMG_5" with ".../x.jpg"
                    // becomes "IMG_5.jpg", and an empty title becomes ".jpg".
                    if (photoVideoTitle.Contains(".") == false)
                    {
                        photoVideoTitle = photoVideoTitle + "." + url.Split('.')[url.Split('.').Length - 1];
                    }

                    // The date is stored as sortable text in year-month-day hour:minute:second
                    // order.
                    string dt = string.Format("{0:yyyy-MM-dd HH:mm:ss}", photoVideoDate);
                    string[] urlNamePart_split = url.Split('.');
                    string urlNamePart = urlNamePart_split[urlNamePart_split.Count() - 1];
                    urlNamePart = "." + urlNamePart;

                    // A title with exactly one dot is judged by its own extension, so "a.JPG"
                    // passes. A title with more dots, such as "a.b.jpg", is judged by the URL's
                    // extension instead. Anything that is neither a photo nor a video returns 0
                    // without inserting.
                    if (photoVideoTitle.Split('.').Count() == 2)
                    {
                        if (isExtensionPhoto("." + photoVideoTitle.Split('.')[1]) == false && isExtensionVideo("." + photoVideoTitle.Split('.')[1]) == false)
                            return 0;
                    }

                    else
                    {
                        if (isExtensionPhoto(urlNamePart) == false && isExtensionVideo(urlNamePart) == false)
                            return 0;
                    }
                    // checksum is inserted empty, while checksumSimple holds the dedupe key.
                    if (albumName == "") Console.WriteLine("Blank album name");
                    if (account_type.ToUpper() == "FLICKR")
                    {
                        // Flickr rows use flickrUser_actID as owner, and SmugMug rows use
                        // Smugmug_userID. The downloaded and organized flags are not set here.
                        qr = "INSERT INTO pbmHttpUrl (sourceActUserId, url, accountType, photoId, checksum, albumName, photoVideoTitle, photoVideoDate, folderId, checksumSimple) VALUES ('" + sqlText(flickrUser_actID) + "','" + sqlText(original_url) + "','" + sqlText(account_type) + "','" + sqlText(photoId) + "','" + checksum + "','" + albumName.Replace("'", "''") + "','" + photoVideoTitle.Replace("'", "''") + "','" + dt + "','" + folderId.Replace("'", "''") + "','" + uniqueKey.Replace("'", "''") + "')";
                    }
                    else if (account_type.ToUpper() == "SMUGMUG")
                    {
                        qr = "INSERT INTO pbmHttpUrl (sourceActUserId, url, accountType, photoId, checksum, albumName, photoVideoTitle, photoVideoDate, folderId, checksumSimple) VALUES ('" + sqlText(Smugmug_userID) + "','" + sqlText(original_url) + "','" + sqlText(account_type) + "','" + sqlText(photoId) + "','" + checksum + "','" + albumName.Replace("'", "''") + "','" + photoVideoTitle.Replace("'", "''") + "','" + dt + "','" + folderId.Replace("'", "''") + "','" + uniqueKey.Replace("'", "''") + "')";
                    }

                    // The helper's return value is passed back, and callers treat 1 as a new row.
                    rowsAffected = pbmSqliteHelper.insertDeleteUpdateQuery(qr);
                }
                else
                {
                }
                return rowsAffected;

            }
            catch (Exception ex) { return 0; }
        }

        /// <summary>
        /// Case-insensitive match of an extension, dot included, against six photo types. Null
        /// input throws inside and returns false.
        /// </summary>
        public bool isExtensionPhoto(string ext)
        {
            try
            {
                if (ext.ToUpper().Equals(".JPG") || ext.ToUpper().Equals(".PNG") || ext.ToUpper().Equals(".GIF") || ext.ToUpper().Equals(".JPEG") || ext.ToUpper().Equals(".BMP") || ext.ToUpper().Equals(".TIFF")) return true;
                return false;
            }

            catch (Exception ex) { return false; }
        }
        /// <summary>
        /// Same rule, for thirteen video extensions.
        /// </summary>
        public bool isExtensionVideo(string ext)
        {
            try
            {
                if (ext.ToUpper().Equals(".3GP") || ext.ToUpper().Equals(".MPG") || ext.ToUpper().Equals(".MKV") || ext.ToUpper().Equals(".MPEG") || ext.ToUpper().Equals(".MP4") || ext.ToUpper().Equals(".AVI") || ext.ToUpper().Equals(".MOV") || ext.ToUpper().Equals(".WMV") || ext.ToUpper().Equals(".FLV") || ext.ToUpper().Equals(".MTS") || ext.ToUpper().Equals(".M2TS") || ext.ToUpper().Equals(".M2T") || ext.ToUpper().Equals(".M4V")) return true;
                return false;
            }

            catch (Exception ex) { return false; }
        }

        #region Flickr & Smugmug Download
        /// <summary>
        /// Fetches files for this account's rows still marked downloaded=0 into the account folder.
        /// The label shows "Downloading photos : n / total", where total is all pending rows,
        /// including any whose file already exists and is skipped.
        /// </summary>
        private void DownloadAndSaveToComputer(string actType, string ActUserId)
        {
            try
            {

                int counter = 0;
                string baseFolderPath = "";
                if (actType.ToUpper() == "FLICKR")
                {
                    baseFolderPath = masterFolder_Loc + "Flickr\\" + ActUserId;
                }

                else if (actType.ToUpper() == "SMUGMUG")
                {
                    baseFolderPath = masterFolder_Loc + "Smugmug\\" + ActUserId;
                }
                DataTable urlRows = new DataTable();

                // Unlike DownloadAndOrganize, this also filters by accountType and by the
                // downloaded flag, and it does not record files in LatLongDetails. The folder scan
                // that follows in the Flickr worker does that.
                string urlQuery = "Select url from pbmHttpUrl where accountType='" + sqlText(actType) + "' and sourceActUserId='" + sqlText(ActUserId) + "' and downloaded=0";
                urlRows = pbmSqliteHelper.readerQuery(urlQuery);
                for (int i = 0; i < urlRows.Rows.Count; i++)
                {
                    try
                    {
                        if (System.IO.Directory.Exists(baseFolderPath))
                        {

                            Uri myUri = new Uri(urlRows.Rows[i]["url"].ToString());

                            string fileName = System.IO.Path.GetFileName(myUri.LocalPath);
                            if (fileName != "")
                            {

                                string fileTobeDownloaded = System.IO.Path.Combine(baseFolderPath, fileName);

                                // A file already present is skipped, and its row keeps
                                // downloaded=0.
                                if (!File.Exists(fileTobeDownloaded))
                                {
                                    counter++;
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        lblCheck.Content = "Downloading photos : " + counter.ToString() + " / " + urlRows.Rows.Count.ToString();

                                    }));

                                    // DownloadImage returns nothing, so the flag update on the
                                    // next line runs once it returns, whatever happened.
                                    DownloadImage(urlRows.Rows[i]["url"].ToString(), fileTobeDownloaded);

                                    updateDownloadedPhotoCol(actType, ActUserId, urlRows.Rows[i]["url"].ToString());
                                }

                            }




                        }

                        else
                        {

                            // Creates the folder on first use, then repeats the steps above.
                            System.IO.DirectoryInfo di = System.IO.Directory.CreateDirectory(baseFolderPath);

                            Uri myUri = new Uri(urlRows.Rows[i]["url"].ToString());

                            string fileName = System.IO.Path.GetFileName(myUri.LocalPath);
                            if (fileName != "")
                            {

                                string fileTobeDownloaded = System.IO.Path.Combine(baseFolderPath, fileName);

                                if (!File.Exists(fileTobeDownloaded))
                                {
                                    counter++;
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        lblCheck.Content = "Downloading photos : " + counter.ToString() + " / " + urlRows.Rows.Count.ToString();

                                    }));

                                    DownloadImage(urlRows.Rows[i]["url"].ToString(), fileTobeDownloaded);
                                    updateDownloadedPhotoCol(actType, ActUserId, urlRows.Rows[i]["url"].ToString());
                                }

                            }

                        }
                    }

                    catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }
                }
            }



            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }
        }
        /// <summary>
        /// Sets downloaded=1 on rows matching type, account and URL. The update goes through
        /// scalarQuery, and its result is not read.
        /// </summary>
        public void updateDownloadedPhotoCol(string actType, string ActUserId, string url)
        {
            try
            {
                string qr = "update pbmHttpUrl set downloaded=1 where accountType='" + sqlText(actType) + "' and sourceActUserId='" + sqlText(ActUserId) + "' and url='" + sqlText(url) + "'";
                object data = pbmSqliteHelper.scalarQuery(qr);

            }

            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }
        }
        /// <summary>
        /// This blocks until the file is saved. Errors are caught here and are
        /// not reported to the caller.
        /// </summary>
        public void DownloadImage(string photo_url, string pathToDownload)
        {
            // Each call uses its own WebClient.
            try
            {
                WebClient clientImage = new WebClient();
                clientImage.DownloadFile(new Uri(photo_url), pathToDownload);
            }

            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }
        }
        #endregion
        /// <summary>
        /// SmugMug worker body: it lists and organizes, then shows organized over total. It does
        /// not run DownloadAndSaveToComputer or the folder scan, which the Flickr worker does.
        /// </summary>
        private void bgw_loadHttpUrl_Smugmug_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The remove button stays disabled until the counts below are shown.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    img_RemoveOnlineAccount.IsEnabled = false;

                }));
                // Does all listing and downloading. It returns after the last album, or as soon as
                // the token check fails.
                loadSmugmugPhotoHttpUrls();





                DataTable allUrls = new DataTable();
                // The same ratio as in the Flickr worker, counted for Smugmug_userID.
                string allUrlsQuery = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(Smugmug_userID) + "'";
                allUrls = pbmSqliteHelper.readerQuery(allUrlsQuery);
                DataTable tb_url_down = new DataTable();
                string organizedUrlsQuery = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(Smugmug_userID) + "' and downloaded=1 and organized=1"; ;
                tb_url_down = pbmSqliteHelper.readerQuery(organizedUrlsQuery);

                this.Dispatcher.Invoke(new Action(() =>
                {
                    lblCheck.Content = tb_url_down.Rows.Count.ToString() + " / " + allUrls.Rows.Count.ToString() + " photos organized so far";
                }));

                this.Dispatcher.Invoke(new Action(() =>
                {
                    img_RemoveOnlineAccount.IsEnabled = true;

                }));
            }

            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }

        }

        private void bgw_loadHttpUrl_Smugmug_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        /// <summary>
        /// Lists every image of every SmugMug album through API version 1.3.0 and inserts its
        /// original URL. Existing rows are counted and downloaded first, and the token is checked
        /// before any listing. Each new row triggers a full DownloadAndOrganize pass.
        /// </summary>
        private void loadSmugmugPhotoHttpUrls()
        {

            try
            {

                int counter = 0;
                int albumCount = 0;

                this.Dispatcher.Invoke(new Action(() =>
                {
                    lblCheck.Content = "Initializing...";
                }));


                DataTable allUrls = new DataTable();
                string allUrlsQuery = "select url from pbmHttpUrl where sourceActUserId='" + sqlText(Smugmug_userID) + "'";
                allUrls = pbmSqliteHelper.readerQuery(allUrlsQuery);
                for (int i = 0; i < allUrls.Rows.Count; i++)
                {
                    try
                    {
                        counter++;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            lblCheck.Content = "Prevoius photos " + counter.ToString() + " , finding more...";
                        }));

                    }

                    catch (Exception wx) { }

                }



                DownloadAndOrganize("SMUGMUG", Smugmug_userID);

                // SmugmugUploadHelper checks the token and secret. A false result shows the
                // expired-token message on the UI thread, and nothing is listed.
                if (validateSmugmugNew(Smugmug_user_auth_Token, Smugmug_user_auth_Token_secret))
                {
                    // getSmugmugResponse returns an empty string on failure. Parsing that throws,
                    // and the outer catch swallows it without a message.
                    JObject dataObj = JObject.Parse(getSmugmugResponse(StatsConst.SmugmugApiUrl + "services/api/json/1.3.0/?method=smugmug.albums.get"));

                    if (dataObj["Albums"] != null)
                    {
                        foreach (JToken c in dataObj["Albums"])
                        {
                            try
                            {
                                // Counts the albums reached so far, so the progress text grows as
                                // albums are walked.
                                albumCount++;
                                // Each album needs its id and Key, and each image below needs one
                                // more request for its details.
                                JObject DataObj_photos = JObject.Parse(getSmugmugResponse(StatsConst.SmugmugApiUrl + "services/api/json/1.3.0/?method=smugmug.images.get&AlbumID=" + c["id"] + "&AlbumKey=" + c["Key"]));

                                foreach (JToken d in DataObj_photos["Album"]["Images"])
                                {
                                    try
                                    {
                                        // One request per image; a failure here skips only this
                                        // image.
                                        JObject DataObj_photos_urlCollect = JObject.Parse(getSmugmugResponse(StatsConst.SmugmugApiUrl + "services/api/json/1.3.0/?method=smugmug.images.getInfo&ImageID=" + d["id"] + "&ImageKey=" + d["Key"]));
                                        string photo_url = "";
                                        // Images without an OriginalURL are not listed.
                                        if (DataObj_photos_urlCollect["Image"]["OriginalURL"] != null)
                                        {
                                            photo_url = DataObj_photos_urlCollect["Image"]["OriginalURL"].ToString();
                                            // Stores the image id, the album id as folder, the
                                            // album title, the file name as title and the parsed
                                            // date. Convert.ToDateTime uses the current culture.
                                            int statusOfUrlAdd = insertHttpUrlInDb(photo_url, DataObj_photos_urlCollect["Image"]["id"].ToString(), c["id"].ToString(), c["Title"].ToString(), DataObj_photos_urlCollect["Image"]["FileName"].ToString(), Convert.ToDateTime(DataObj_photos_urlCollect["Image"]["Date"].ToString()), "SMUGMUG");
                                            if (statusOfUrlAdd == 1)
                                            {
                                                counter++;
                                                this.Dispatcher.Invoke(new Action(() =>
                                                {
                                                }));
                                                 DownloadAndOrganize("SMUGMUG", Smugmug_userID, albumCount);
                                            }

                                        }
                                    }

                                    catch (Exception wdd) { }
                                }
                            }

                            catch (Exception w) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(w.ToString()); }
                        }
                    }
                    
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // The message names the account so the user knows which token to renew.
                        MessageBox.Show(" <" + Smugmug_userName + ">  Token invalid/expired.", "Organizer", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    }));
                }

            }
            catch (Exception ex) { }



        }

        /// <summary>
        /// Delegates to SmugmugUploadHelper with the given token pair.
        /// </summary>
        public bool validateSmugmugNew(string token, string secret)
        {
            return SmugmugUploadHelper.validateSmugmugNew(token, secret);
        }

        /// <summary>
        /// Sends one OAuth 1.0 signed GET and returns the body, or an empty string on any failure.
        /// The HMAC-SHA1 signature covers the URL and its query, using the consumer key and secret
        /// and the user's token pair. A fresh timestamp and nonce are made for each call.
        /// </summary>
        private string getSmugmugResponse(string StrUri)
        {
            string contents = "";
            try
            {
                Uri uri = new Uri(StrUri);


                OAuthBase oAuth = new OAuthBase();
                string OauthBase_normalizedUrl = "";
                string OauthBase_normalizedRequestParameters = "";
                string timestampOauth = oAuth.GenerateTimeStamp();
                string nonceOauth = oAuth.GenerateNonce();
                // Adds oauth_version to the signed parameters.
                oAuth.includeVersion = true;
                string OauthBase_signature = oAuth.GenerateSignature(uri, StatsConst.Smugmug_CONSUMER_KEY, StatsConst.Smugmug_CONSUMER_SECRET, Smugmug_user_auth_Token, Smugmug_user_auth_Token_secret, "GET", timestampOauth, nonceOauth, OAuthBase.SignatureTypes.HMACSHA1, out OauthBase_normalizedUrl, out OauthBase_normalizedRequestParameters);




                // The request URL is the normalized URL plus the normalized signed parameters plus
                // the URL-encoded signature, so the parameters sent are exactly those that were
                // signed.
                string signedUrl = OauthBase_normalizedUrl + "?" + OauthBase_normalizedRequestParameters + "&oauth_signature=" + oAuth.UrlEncode(OauthBase_signature);
                Uri signedUri = new Uri(signedUrl);


                var request = (HttpWebRequest)WebRequest.Create(signedUri);
                // HttpWebRequest throws on an error status, so such a reply also ends in the
                // empty-string return.
                var response = (HttpWebResponse)request.GetResponse();

                var reader = new StreamReader(response.GetResponseStream());

                contents = reader.ReadToEnd();
                reader.Close();
                return contents;

            }

            catch (Exception exc) { return contents; }
        }

        /// <summary>
        /// Signs a smugmug.auth.checkAccessToken call the same way as getSmugmugResponse, writes
        /// the reply to the console and parses it. The parsed object is not returned, and any
        /// exception is rethrown to the caller.
        /// </summary>
        private void validateSmugmug()
        {
            try
            {

                OAuthBase oAuth = new OAuthBase();

                string SmugmugChkTokenUrl = StatsConst.SmugmugApiUrl + "services/api/json/1.3.0/?method=smugmug.auth.checkAccessToken";
                Uri uri = new Uri(SmugmugChkTokenUrl);

                string timestamp = oAuth.GenerateTimeStamp();
                string nonce = oAuth.GenerateNonce();
                oAuth.includeVersion = true;
                string normalizedUrl;
                string normalizedRequestParameters;
                string signature = oAuth.GenerateSignature(uri, StatsConst.Smugmug_CONSUMER_KEY,
                    StatsConst.Smugmug_CONSUMER_SECRET, Smugmug_user_auth_Token, Smugmug_user_auth_Token_secret, "GET", timestamp, nonce, OAuthBase.SignatureTypes.HMACSHA1, out normalizedUrl, out normalizedRequestParameters);



                string SmugmugChkTokenURL_new = normalizedUrl + "?" + normalizedRequestParameters + "&oauth_signature=" + oAuth.UrlEncode(signature);
                Uri uri1 = new Uri(SmugmugChkTokenURL_new);
                var hwr = (HttpWebRequest)WebRequest.Create(uri1);
                var hwresp = (HttpWebResponse)hwr.GetResponse();

                var reader = new StreamReader(hwresp.GetResponseStream());

                string contents = reader.ReadToEnd();
                Console.WriteLine(contents);
                reader.Close();


                JObject dataObj = JObject.Parse(contents);
            }

            catch (Exception ex)
            {
                throw ex;
            }



        }


        /// <summary>
        /// Removes the account after a Yes answer, then refreshes the main window's lists. A No
        /// answer returns before the refresh. A type that is neither FLICKR nor SMUGMUG skips the
        /// delete but still refreshes.
        /// </summary>
        private void img_RemoveOnlineAccount_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (mixAccount_type.ToUpper() == "FLICKR")
                {
                    MessageBoxResult answer = MessageBox.Show("Do you want to remove <FLICKR> account", "Organizer", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                    if (answer == MessageBoxResult.Yes)
                    {
                        string folderOrUser_name = flickrUser_actName;
                        string user_id = flickrUser_actID;
                        string account_type = flickrUser_actType;
                        // The account row must match type, id and name.
                        string query = "Delete from FolderAccountDetails where account_type='" + sqlText(account_type) + "' and user_id='" + sqlText(user_id) + "' and folderOrUser_name='" + sqlText(folderOrUser_name) + "'";
                        int status = pbmSqliteHelper.insertDeleteUpdateQuery(query);
                        // For Flickr, the photo rows are removed only when the helper returns 1
                        // for the delete.
                        if (status == 1)
                            removeFilesOfSelectedFolder(user_id);


                    }

                    else return;
                }

                else if (mixAccount_type.ToUpper() == "SMUGMUG")
                {
                    MessageBoxResult answer = MessageBox.Show("Do you want to remove <SMUGMUG> account", "Organizer", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                    if (answer == MessageBoxResult.Yes)
                    {
                        string folderOrUser_name = Smugmug_userName;
                        string user_id = Smugmug_userID;
                        string account_type = Smugmug_user_act_type;
                        string query = "Delete from FolderAccountDetails where account_type='" + sqlText(account_type) + "' and user_id='" + sqlText(user_id) + "' and folderOrUser_name='" + sqlText(folderOrUser_name) + "'";
                        // For SmugMug, the delete goes through scalarQuery, and the photo rows are
                        // removed whatever it returns.
                        object data = pbmSqliteHelper.scalarQuery(query);
                        removeFilesOfSelectedFolder(user_id);
                    }

                    else return;
                }

                mainFrm.GetAddedFoldersAndAccounts("");
                mainFrm.getAndShowTotalCount();
                mainFrm.photosHome_getYearsAndMonths();
                mainFrm.photosHome_getCityFolders();
                mainFrm.photosHome_getCustomFolders();
            }

            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }

        }

        /// <summary>
        /// Deletes the account's LatLongDetails rows. Files on disk and pbmHttpUrl rows are left in
        /// place.
        /// </summary>
        private void removeFilesOfSelectedFolder(string account_id)
        {
            try
            {
                String strSQL_del = "Delete from LatLongDetails where sourceAccount_id ='" + sqlText(account_id) + "'";
                object data_det = pbmSqliteHelper.scalarQuery(strSQL_del);
            }

            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }
        }

        /// <summary>
        /// True when a LatLongDetails row with this exact path and account exists. An exception
        /// returns false, which lets callers go on to insert.
        /// </summary>
        public bool CheckFileExistOrNot(string fileName, string act_id)
        {
            try
            {
                string strsql1 = "select FileName from LatLongDetails where FileName='" + sqlText(fileName) + "' and sourceAccount_id ='" + sqlText(act_id) + "'";
                object exisData = pbmSqliteHelper.scalarQuery(strsql1);

                if (exisData == null)
                {
                    return false;
                }

                else
                {
                    return true;
                }
            }

            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Scans every file under baseFolderPath, subfolders included, and records each one not yet
        /// in LatLongDetails for the account. Unlike the single-file method, a failing city row is
        /// skipped and the scan goes on, and a file whose processing throws is skipped whole. A
        /// missing base folder makes GetFiles throw, and the method returns without a message.
        /// </summary>
        public void GetLatLongDateTimeAndInsertIntoDb(string baseFolderPath, string addedFolderPath, string sourceAct_id)
        {
            try
            {


                int counter = 0;
                string[] allFiles = Directory.GetFiles(baseFolderPath, "*", SearchOption.AllDirectories);
                int reccFound = 0;

                Debug.WriteLine("inside GetLatLongDateTimeAndInsertIntoDb.." + baseFolderPath);

                foreach (string file in allFiles)
                {
                    // reccFound counts every file seen, whether it is recorded or not.
                    reccFound = reccFound + 1;
                    try
                    {
                        if (CheckFileExistOrNot(file, sourceAct_id) == false)
                        {





                            // Any exception while reading the GPS position or the date skips this
                            // file through the per-file catch.
                            double[] latLong = GetLatLongFromImage(file);
                            Uri file_Path_uri = new Uri(file);
                            ExifMetaInfo mi = new ExifMetaInfo(file_Path_uri);

                            string dateTime_str = mi.DateImageTaken.ToString();




                            if (latLong != null)
                            {
                                List<int> ids = new List<int>();
                                List<int> idsTotal = new List<int>();
                                List<double> listLat = new List<double>();
                                List<double> listLon = new List<double>();

                                string lat = latLong[0].ToString(CultureInfo.InvariantCulture);
                                string lon = latLong[1].ToString(CultureInfo.InvariantCulture);
                                DataTable nearbyCities = new DataTable();
                                object objCnt = null;

                                DataTable dt_gps = new DataTable();
                                // The same nearest-city search as in the single-file method, with
                                // the same latitude-only ordering and 50 km test.
                                string str_gps = "select City,Lat,Lon,total from addressDatabase where Lat is not null ORDER BY ABS(Lat - " + lat + ")";
                                nearbyCities = pbmSqliteHelper.readerQuery(str_gps);
                                for (int i = 0; i < nearbyCities.Rows.Count; i++)
                                {
                                    try
                                    {


                                        double tb_Lat = Convert.ToDouble(nearbyCities.Rows[i]["Lat"]);
                                        double tb_Lon = Convert.ToDouble(nearbyCities.Rows[i]["Lon"]);

                                        listLat.Add(tb_Lat);
                                        listLon.Add(tb_Lon);

                                        double num_Lat = Convert.ToDouble(lat, CultureInfo.InvariantCulture);
                                        double num_Lon = Convert.ToDouble(lon, CultureInfo.InvariantCulture);
                                        var nearestCoordLat = listLat.Aggregate((x, y) => Math.Abs(x - num_Lat) < Math.Abs(y - num_Lat) ? x : y);
                                        var nearestCoordLon = listLon.Aggregate((x, y) => Math.Abs(x - num_Lon) < Math.Abs(y - num_Lon) ? x : y);

                                        var photoPosition = new GeoCoordinate(num_Lat, num_Lon);
                                        var nearestPosition = new GeoCoordinate(nearestCoordLat, nearestCoordLon);

                                        double meters1 = photoPosition.GetDistanceTo(nearestPosition);
                                        double distanceInKm1 = meters1 / 1000;
                                        int distanceInKm2 = Convert.ToInt32(distanceInKm1);

                                        if (distanceInKm2 < 50)
                                        {
                                            string str_gps1 = "select City,Country,Lat,Lon from addressDatabase where Lat is not null and Lat ='" + nearbyCities.Rows[i]["Lat"].ToString() + "' and Lon='" + nearbyCities.Rows[i]["Lon"].ToString() + "'";
                                            dt_gps = pbmSqliteHelper.readerQuery(str_gps1);
                                            break;


                                        }
                                    }

                                    catch (Exception w) { }
                                }

                                counter++;
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    lblCheck.Content = "Organizing photo " + counter;

                                }));
                                string fileName = System.IO.Path.GetFileName(file);

                                // The recorded path joins the base folder with the bare file name.
                                // So base\sub\a.jpg is stored with source path base\a.jpg, while
                                // FileName keeps the full path.
                                string recordedPath = System.IO.Path.Combine(baseFolderPath, fileName);
                                insertLatLongDateIntoDB(file, lat, lon, dateTime_str, recordedPath, sourceAct_id);
                            }
                            else
                            {
                                counter++;
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    lblCheck.Content = "Organizing photo " + counter;

                                }));
                                string fileName = System.IO.Path.GetFileName(file);

                                string recordedPath = System.IO.Path.Combine(baseFolderPath, fileName);
                                insertLatLongDateIntoDB(file, "", "", dateTime_str, recordedPath, sourceAct_id);
                            }
                        }
                    }

                    catch (Exception ex) { }
                }

                if (reccFound > 0)
                {
                }

            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Fills City, State and Country for LatLongDetails rows, with one geocoding request per
        /// distinct latitude. The longitude sent is the single value scalarQuery returns for that
        /// latitude, and the update writes to every row with that latitude.
        /// </summary>
        public void GetDistinctLattitudeAddressInsert()
        {
            string strsql1;
            DataTable distinctLats = new DataTable();
            string city = "";
            string state = "";
            string country = "";
            try
            {


                strsql1 = "SELECT distinct((Lat))  FROM LatLongDetails";
                distinctLats = pbmSqliteHelper.readerQuery(strsql1);
                Debug.WriteLine("dtLat.Rows.Count :" + distinctLats.Rows.Count);


                if (distinctLats.Rows.Count > 0)
                {


                    for (int i = 0; i < distinctLats.Rows.Count; i++)
                    {
                        try
                        {
                            // Each latitude starts with no address parts of its own.
                            city = state = country = "";


                            string lonQuery = "select Lon from LatLongDetails where Lat ='" + sqlText(distinctLats.Rows[i]["Lat"].ToString()) + "'";
                            object data = pbmSqliteHelper.scalarQuery(lonQuery);

                            // getAddress takes longitude first. Its result joins district, region
                            // and country in response order, as in "X County,Y,Z". "Y,Z" fills
                            // city and state only. An empty result still splits into one part, so
                            // Address and City are written empty.
                            string res = getAddress(data.ToString(), distinctLats.Rows[i]["Lat"].ToString());
                            if (res.Split(',').Length > 2)
                            {
                                city = res.Split(',')[0];
                                state = res.Split(',')[1];
                                country = res.Split(',')[2];
                                string updateQuery = "update LatLongDetails set Address ='" + sqlText(res) + "', City='" + sqlText(city) + "', State='" + sqlText(state) + "', Country='" + sqlText(country) + "' where Lat= '" + sqlText(distinctLats.Rows[i]["Lat"].ToString()) + "'";
                                int data1 = pbmSqliteHelper.insertDeleteUpdateQuery(updateQuery);



                            }

                            else if (res.Split(',').Length > 1)
                            {
                                city = res.Split(',')[0];
                                state = res.Split(',')[1];
                                string updateQuery = "update LatLongDetails set Address ='" + sqlText(res) + "', City='" + sqlText(city) + "', State='" + sqlText(state) + "', Country='" + sqlText(country) + "' where Lat= '" + sqlText(distinctLats.Rows[i]["Lat"].ToString()) + "'";
                                int data1 = pbmSqliteHelper.insertDeleteUpdateQuery(updateQuery);

                            }
                            else if (res.Split(',').Length == 1)
                            {
                                city = res.Split(',')[0];
                                string updateQuery = "update LatLongDetails set Address ='" + sqlText(res) + "', City='" + sqlText(city) + "', State='" + sqlText(state) + "', Country='" + sqlText(country) + "' where Lat= '" + sqlText(distinctLats.Rows[i]["Lat"].ToString()) + "'";
                                int data1 = pbmSqliteHelper.insertDeleteUpdateQuery(updateQuery);

                            }

                        }

                        catch (Exception ex) { }
                    }
                }

            }


            catch (Exception ex) { }
        }

        /// <summary>
        /// Reverse-geocodes a coordinate through the geocoding XML service. It returns the long
        /// names of the second-level area, first-level area and country, comma-joined in response
        /// order, e.g. "X County,Y,Z". Collection stops at the first country component.
        /// ZERO_RESULTS, a failed request or a malformed component returns whatever was collected,
        /// possibly "".
        /// </summary>
        public string getAddress(string lon, string lat)
        {
            StringBuilder str = new StringBuilder();
            XmlDocument xdoc = new XmlDocument();
            try
            {

                XmlReaderSettings xmlSettings = new XmlReaderSettings();
                // DTD processing is prohibited, so a response carrying a DTD fails to load, and
                // the catch returns "".
                xmlSettings.DtdProcessing = DtdProcessing.Prohibit;
                using (XmlReader xmlReader = XmlReader.Create("https://maps.googleapis.com/maps/api/geocode/xml?key=YOUR_GOOGLE_API_KEY&latlng=" + lat + "," + lon + "&sensor=false", xmlSettings))
                {
                    xdoc.Load(xmlReader);
                }
                // If the status node is missing, InnerText throws and the catch returns the empty
                // result.
                XmlNode status = xdoc.SelectSingleNode("//GeocodeResponse/status");
                if (status.InnerText == "ZERO_RESULTS")
                {
                    return str.ToString();
                }

                else
                {
                    XmlNode formatted_address = xdoc.SelectSingleNode("//GeocodeResponse/result/formatted_address");
                    string long_name = "";
                    string short_name = "";
                    string type = "";
                    bool isExists = false;
                    XmlNodeList nodeList = xdoc.SelectNodes("//GeocodeResponse/result/address_component");

                    foreach (XmlNode node in nodeList)
                    {
                        try
                        {


                            // node["type"] gives only the first type element, so a component whose
                            // first type is, say, locality falls to the default case even if a
                            // later type would match.
                            long_name = node["long_name"].InnerText;
                            short_name = node["short_name"].InnerText;
                            type = node["type"].InnerText;

                            isExists = true;//to confirm whether the type matches.
                            switch (type)
                            {

                                case "administrative_area_level_2":
                                    str.Append(long_name).Append(",");
                                    break;
                                case "administrative_area_level_1":
                                    str.Append(long_name).Append(",");
                                    break;
                                case "country":
                                    str.Append(long_name);
                                    // Returning here ends collection at the first country, so
                                    // later results in the response are never read.
                                    return str.ToString();

                                default:
                                    isExists = false;//none of the types matched with switch cases.
                                    break;
                            }

                            if (isExists)
                            {
                            }
                        }

                        catch (Exception ww) { return str.ToString(); }
                    }


                }
                return str.ToString();
            }

            catch (Exception d)
            {

                Debug.WriteLine("Res : " + d.ToString());

                return str.ToString();
            }
        }
        /// <summary>
        /// Reads the EXIF GPS tags of an image and returns {latitude, longitude} in signed decimal
        /// degrees. It returns null when any of the four GPS tags is missing. An exception from
        /// opening or reading the file goes to the caller.
        /// </summary>
        public double[] GetLatLongFromImage(string imagePath)
        {
            ExifReader reader = new ExifReader(imagePath);
            double[] latitudes;
            double[] longitudes;
            string latRef;
            string longRef;
            if (reader.GetTagValue<double[]>(ExifTags.GPSLatitude, out latitudes) &&
                reader.GetTagValue<double[]>(ExifTags.GPSLongitude, out longitudes) &&
                reader.GetTagValue<string>(ExifTags.GPSLatitudeRef, out latRef) &&
                reader.GetTagValue<string>(ExifTags.GPSLongitudeRef, out longRef))
            {
                // Each tag holds degrees, minutes and seconds as three doubles.
                double latitude = ConvertDegreeAngleToDouble(latitudes[0], latitudes[1], latitudes[2], latRef);
                double longitude = ConvertDegreeAngleToDouble(longitudes[0], longitudes[1], longitudes[2], longRef);
                reader.Dispose();
                return new double[] { latitude, longitude };
            }

            else
            {
                reader.Dispose();
                return null;
            }

        }
        /// <summary>
        /// Converts to decimal degrees and negates the result for the southern or western
        /// hemisphere. 40, 26, 46 with "W" gives -(40 + 26/60 + 46/3600) = -40.4461. The reference
        /// is compared case-sensitively, so "s" or "w" stay positive.
        /// </summary>
        public double ConvertDegreeAngleToDouble(double degrees, double minutes, double seconds, string latLongRef)
        {
            double ret;
            ret = ConvertDegreeAngleToDouble(degrees, minutes, seconds);

            if (latLongRef == "S" || latLongRef == "W")
            {
                ret *= -1;
            }


            return ret;
        }
        /// <summary>
        /// Example: 12, 30, 0 gives 12 + 0.5 + 0 = 12.5.
        /// </summary>
        public double ConvertDegreeAngleToDouble(double degrees, double minutes, double seconds)
        {
            return degrees + (minutes / 60) + (seconds / 3600);
        }

        /// <summary>
        /// Inserts one LatLongDetails row. A non-empty ImgDate is parsed with the current culture
        /// and stored as yyyy-MM-dd, and an empty one is replaced by the file's creation time. Any
        /// failure, including an unparsable date, is caught and no row is added, with no signal to
        /// the caller.
        /// </summary>
        void insertLatLongDateIntoDB(string fileName, string lat, string lon, string ImgDate, string sourceFolderFullPath, string sourceAct_id)
        {
            string str = "";
            try
            {
                if (ImgDate != "")
                {

                    str = "INSERT INTO LatLongDetails (FileName, Lat,Lon,Img_Date,sourceFolderFullPath,sourceAccount_id) VALUES ('" + sqlText(fileName) + "','" + sqlText(lat) + "','" + sqlText(lon) + "','" + Convert.ToDateTime(ImgDate).ToString("yyyy-MM-dd") + "','" + sqlText(sourceFolderFullPath) + "','" + sqlText(sourceAct_id) + "')";
                    int res = pbmSqliteHelper.insertDeleteUpdateQuery(str);


                }
                else
                {
                    FileInfo fileInfo = new FileInfo(fileName);
                    DateTime creationTime = fileInfo.CreationTime;
                    str = "INSERT INTO LatLongDetails (FileName, Lat,Lon,Img_Date,sourceFolderFullPath,sourceAccount_id) VALUES ('" + sqlText(fileName) + "','" + sqlText(lat) + "','" + sqlText(lon) + "','" + creationTime.ToString("yyyy-MM-dd") + "','" + sqlText(sourceFolderFullPath) + "','" + sqlText(sourceAct_id) + "')";
                    int res = pbmSqliteHelper.insertDeleteUpdateQuery(str);
                }


            }

            catch (Exception ex) { }
        }

        /// <summary>
        /// Returns true when opening the file for read and write, with read/write sharing, throws
        /// an IOException. FileNotFoundException is an IOException, so a missing file also reports
        /// true. Other exceptions, such as access denied, go to the caller.
        /// </summary>
        bool IsFileLocked(string filename)
        {
            FileInfo file = new FileInfo(filename);
            FileStream stream = null;


            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite,
                                   FileShare.ReadWrite);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }


            return false;
        }
    }
}
