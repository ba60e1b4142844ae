/*
 * Runs the main window's session start-up, free-plan quota checks, tray icon and menu, update
 * checks, periodic and file-system rescans, and a few duplicate-checksum helpers. Most queries
 * filter on StatsConst.Organizer_UserEmail, which ViewWorkingMainGrid sets before it runs its own
 * count update. Other shared state also lives in StatsConst static fields: plan, quota, upload
 * account identities and the checksum map. stuffsOnAppStartUp must create and wire the
 * BackgroundWorker fields before the timer, the file watchers or the update check start them. Code
 * on worker, timer or watcher threads reaches WPF controls only through Dispatcher.Invoke. SQL
 * text is built by string concatenation, with user values passed through escapeSqlText.
 */
using Awesomium.Core;
using Awesomium.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Forms = System.Windows.Forms;

namespace Organizer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Returns true only when the user is on the free plan, has reached or passed
        /// StatsConst.freeUserQuota, and StatsConst.isApplyRestriction is set; in that case it also
        /// shows the exhausted banner and logs the event. The plan comparison ignores case. With a
        /// quota of 100, a count of 100 takes the first branch, 150 takes the second (both do the
        /// same work), and 99 takes neither and returns false. A source of "close" in any case
        /// skips the background count refresh. If an exception occurs, the method returns whatever
        /// returnValue held at that moment, so it can be true if the failure came after the banner
        /// step began.
        /// </summary>
        public bool performQuotaFunc(string source)
        {
            bool returnValue = false;
            try
            {
                // A failed lookup yields 0, which counts as under quota whenever the quota is
                // positive.
                int intFetchedValue = checkIfFreeQuotaExceeds();
                if (StatsConst.userCurrentPlan.ToUpper() == "FREE" && intFetchedValue == StatsConst.freeUserQuota)
                {
                    if (StatsConst.isApplyRestriction == false)
                    {
                        // With restrictions off, the quota banner and the premium link stay hidden
                        // even when the quota is used up.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            grid_showQuotaExpireInfo.Visibility = System.Windows.Visibility.Collapsed;
                            linkLbl_GoPremium.Visibility = System.Windows.Visibility.Collapsed;
                        }));
                    }
                    else
                    {
                        returnValue = true;
                        // The log entry is skipped if the logging worker is still busy with an
                        // earlier entry; it is not queued.
                        if (bgw_putIntoLogEntries.IsBusy != true) bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " Quota over " + DateTime.Now);
                        Dispatcher.Invoke(new Action(() =>
                        {
                            lbl_exhaustedText.Text = "You have exhausted the free plan limit of " + StatsConst.freeUserQuota + " photos organize. Please upgrade to Premium for unlimited organize.";
                            grid_showQuotaExpireInfo.Visibility = System.Windows.Visibility.Visible;
                        }));
                    }
                    if (source.ToUpper() != "CLOSE")
                    {
                        if (bgw_updateCountInMain.IsBusy != true) bgw_updateCountInMain.RunWorkerAsync();
                    }
                }
                else if (StatsConst.userCurrentPlan.ToUpper() == "FREE" && intFetchedValue > StatsConst.freeUserQuota)
                {
                    if (StatsConst.isApplyRestriction == false)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            grid_showQuotaExpireInfo.Visibility = System.Windows.Visibility.Collapsed;
                            linkLbl_GoPremium.Visibility = System.Windows.Visibility.Collapsed;
                        }));
                    }
                    else
                    {
                        returnValue = true;
                        if (bgw_putIntoLogEntries.IsBusy != true) bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " Quota over " + DateTime.Now);
                        Dispatcher.Invoke(new Action(() =>
                        {
                            lbl_exhaustedText.Text = "You have exhausted the free plan limit of " + StatsConst.freeUserQuota + " photos organize. Please upgrade to Premium for unlimited organize.";
                            grid_showQuotaExpireInfo.Visibility = System.Windows.Visibility.Visible;
                        }));
                    }
                    if (source.ToUpper() != "CLOSE")
                    {
                        if (bgw_updateCountInMain.IsBusy != true) bgw_updateCountInMain.RunWorkerAsync();
                    }
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                return returnValue;
            }
        }
        /// <summary>
        /// Asks the remote service, through StatsConst.httpResponseFun, for the
        /// organizer_pic_count_windows column of the current user's account row and returns it as
        /// an int. Any failure, whether network, parsing or conversion, returns 0.
        /// </summary>
        public int checkIfFreeQuotaExceeds()
        {
            int picCountWindows = 0;
            try
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                Dictionary<string, string> returnValue = new Dictionary<string, string>();

                data.Add("user_id", StatsConst.user_id_pbmTUser);
                returnValue.Add("organizer_pic_count_windows", "");

                // The filter (user_id) and the requested column are each sent as an indented JSON
                // object; the column's empty value just names the field to return.
                var jsonData = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
                var return_value = JsonConvert.SerializeObject(returnValue, Newtonsoft.Json.Formatting.Indented);

                String response = StatsConst.httpResponseFun("select", "0", "uploader_account_details", jsonData, return_value);

                // Strips the success envelope by text rather than by parsing. For example,
                // {"status":"success","data":[{"organizer_pic_count_windows":"42"}]} loses its
                // prefix and then its final closing brace, leaving
                // [{"organizer_pic_count_windows":"42"}], which becomes a one-row DataTable with
                // 42. Any other status text leaves the prefix in place, and the deserialization
                // below throws.
                string result = response.Replace("{\"status\":\"success\",\"data\":", string.Empty);
                string finalresult = result.Remove(result.Length - 1, 1);

                DataTable dt = JsonConvert.DeserializeObject<DataTable>(finalresult);
                if (dt.Rows.Count > 0)
                {
                    picCountWindows = Convert.ToInt32(dt.Rows[0]["organizer_pic_count_windows"].ToString());
                }

                // The limit-reached tag is pushed only on an exact match, so a count that jumps
                // past the quota never triggers it. An exact match triggers it again on every
                // call.
                if (picCountWindows == StatsConst.freeUserQuota)
                {
                    var data_ = StatsConst.NurturePush(StatsConst.Organizer_UserEmail, StatsConst.tag_limitReached);
                }

                return picCountWindows;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
        /// <summary>
        /// Loads the linked upload accounts from the local connectedAccountToUpload table and
        /// restores them in the UI and in StatsConst. Flickr rows restore the user id, token and
        /// name. SmugMug rows restore only the id and name.
        /// </summary>
        public void checkAccountsForUpload()
        {
            DataTable tb_ = new DataTable();
            try
            {
                string query = "select * from connectedAccountToUpload";
                tb_ = pbmSqliteHelper.readerQuery(query);
                // When no accounts are linked, both name labels are hidden. When rows exist,
                // neither label is collapsed here.
                if (tb_.Rows.Count > 0)
                {
                    for (int i = 0; i < tb_.Rows.Count; i++)
                    {
                        // Each row has its own try block, so one malformed row does not stop later
                        // accounts from loading.
                        try
                        {
                            if (tb_.Rows[i]["account_type"].ToString().ToUpper() == "FLICKR")
                            {
                                // Dispatcher.Invoke is synchronous, so the lambda reads the loop
                                // variable i before the loop advances it.
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    checkBox_FLICKR.IsChecked = true;
                                    lbl_FlickrName_upload.Visibility = System.Windows.Visibility.Visible;
                                    lbl_FlickrName_upload.Content = tb_.Rows[i]["userName"].ToString();
                                    StatsConst.Flickr_User_ID_upload = tb_.Rows[i]["userId"].ToString();
                                    StatsConst.Flickr_User_Token_upload = tb_.Rows[i]["accessToken"].ToString();
                                    StatsConst.Flickr_User_Name_upload = tb_.Rows[i]["userName"].ToString();
                                }));
                            }
                            else if (tb_.Rows[i]["account_type"].ToString().ToUpper() == "SMUGMUG")
                            {
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    checkBox_SMUGMUG.IsChecked = true;
                                    lbl_SmugmugName_upload.Visibility = System.Windows.Visibility.Visible;
                                    lbl_SmugmugName_upload.Content = tb_.Rows[i]["userName"].ToString();
                                    StatsConst.Smugmug_User_ID_upload = tb_.Rows[i]["userId"].ToString();
                                    StatsConst.Smugmug_User_Name_upload = tb_.Rows[i]["userName"].ToString();
                                }));
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                else
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        lbl_FlickrName_upload.Visibility = System.Windows.Visibility.Collapsed;
                        lbl_SmugmugName_upload.Visibility = System.Windows.Visibility.Collapsed;
                    }));
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Doubles single quotes so that a value can sit inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. Null stays null, and string concatenation then inserts it as an
        /// empty string.
        /// </summary>
        private static string escapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Reads the current user's distinct, non-empty city names in alphabetical order from
        /// LatLongDetails and passes each one to keepOrganizedFoldersInDB, with empty strings for
        /// the first two arguments.
        /// </summary>
        public void InsertCity()
        {
            try
            {
                DataTable dtCities = new DataTable();
                string query = "Select DISTINCT City as city FROM LatLongDetails where city!= '' and appUserEmail='" + escapeSqlText(StatsConst.Organizer_UserEmail) + "' order by City";
                dtCities = pbmSqliteHelper.readerQuery(query);

                // A failure on one city is swallowed so that the remaining cities are still
                // processed.
                for (int i = 0; i < dtCities.Rows.Count; i++)
                {
                    try
                    {
                        keepOrganizedFoldersInDB("", "", StatsConst.Organizer_UserEmail, dtCities.Rows[i]["City"].ToString());
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Switches from the splash screen to the dashboard for the signed-in email, then stores
        /// the current organized-photo count in orgCountTable and refreshes the displayed total.
        /// The whole UI block runs through a synchronous Invoke, so StatsConst.Organizer_UserEmail
        /// is set before the update query below reads it.
        /// </summary>
        public void ViewWorkingMainGrid(string email)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // This inner Invoke targets the same dispatcher the outer block already runs
                    // on, so it executes inline.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        grid_SplashScreen.Visibility = System.Windows.Visibility.Collapsed;
                    }));

                    // Runs on the UI thread and creates the BackgroundWorker instances that later
                    // code in this class starts.
                    stuffsOnAppStartUp();

                    AllGridCoolapsed();
                    grid_TopMenu.Visibility = System.Windows.Visibility.Visible;
                    grid_DashboardAndPhotos.Visibility = System.Windows.Visibility.Visible;
                    grid_DashboardItems.Visibility = System.Windows.Visibility.Visible;
                    btn_StartOrganize.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(organizeButtonUri));

                    lbl_UserName.Content = "Welcome, " + email;
                    StatsConst.Organizer_UserEmail = email;
                    separator_Photos.Visibility = System.Windows.Visibility.Collapsed;
                    separator_Backup.Visibility = System.Windows.Visibility.Collapsed;
                }));

                int countOrgFiles = StatsConst.CurrentPhotoOrganizedCountInMainDB();

                // The count is written as a quoted text value for the row whose loginEmail matches
                // the current user; if no row matches, nothing changes.
                string query = "update orgCountTable set count='" + countOrgFiles + "' where loginEmail='" + escapeSqlText(StatsConst.Organizer_UserEmail) + "'";
                object ob = pbmSqliteHelper.scalarQuery(query);

                getAndShowTotalCount();
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) System.Windows.MessageBox.Show(ex.ToString());
            }
        }


        /// <summary>
        /// Returns true when the scalar query for a folder-type source in FolderAccountDetails
        /// gives a non-null value for the current user. Any query error gives false.
        /// </summary>
        public bool isFolderAssociated()
        {
            try
            {
                string query = "select folderOrUser_name from FolderAccountDetails where added_type='folder' and appUserEmail='" + escapeSqlText(StatsConst.Organizer_UserEmail) + "'";
                object ob = pbmSqliteHelper.scalarQuery(query);
                if (ob != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Same pattern as isFolderAssociated, applied to the current user's row in
        /// destinationFolder: a non-null scalar result gives true, and an error gives false.
        /// </summary>
        public bool isDestinationFolderAssociated()
        {
            try
            {
                string query = "select folderName from destinationFolder where appUserEmail='" + escapeSqlText(StatsConst.Organizer_UserEmail) + "'";
                object ob = pbmSqliteHelper.scalarQuery(query);
                if (ob != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Creates the seven start-up BackgroundWorkers and attaches their handlers, resets the
        /// per-view counters, prepares the top menu and paging, arms the 12-hour online check
        /// timer, and loads the folders, accounts and counts. It ends by starting the silent update
        /// check. Each call replaces the worker fields with new instances.
        /// </summary>
        private void stuffsOnAppStartUp()
        {
            try
            {
                bgw_AllPhotosClick = new System.ComponentModel.BackgroundWorker();
                bgw_AllPhotosClick.DoWork += new System.ComponentModel.DoWorkEventHandler(bgw_AllPhotosClick_DoWork);
                bgw_AllPhotosClick.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgw_AllPhotosClick_RunWorkerCompleted);

                bgw_checkModifiedDirectory = new System.ComponentModel.BackgroundWorker();
                bgw_checkModifiedDirectory.DoWork += new System.ComponentModel.DoWorkEventHandler(bgw_checkModifiedDirectory_DoWork);
                bgw_checkModifiedDirectory.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgw_checkModifiedDirectory_RunWorkerCompleted);

                bgw_checkModifiedOnlinePhotos = new System.ComponentModel.BackgroundWorker();
                bgw_checkModifiedOnlinePhotos.DoWork += new System.ComponentModel.DoWorkEventHandler(bgw_checkModifiedOnlinePhotos_DoWork);
                bgw_checkModifiedOnlinePhotos.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgw_checkModifiedOnlinePhotos_RunWorkerCompleted);

                bgw_loadAllphotosHomeAtStart = new System.ComponentModel.BackgroundWorker();
                bgw_loadAllphotosHomeAtStart.DoWork += new System.ComponentModel.DoWorkEventHandler(bgw_loadAllphotosHomeAtStart_DoWork);
                bgw_loadAllphotosHomeAtStart.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgw_loadAllphotosHomeAtStart_RunWorkerCompleted);

                bgw_LoadSideMenuOnStartUp = new System.ComponentModel.BackgroundWorker();
                bgw_LoadSideMenuOnStartUp.DoWork += new System.ComponentModel.DoWorkEventHandler(bgw_LoadSideMenuOnStartUp_DoWork);
                bgw_LoadSideMenuOnStartUp.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgw_LoadSideMenuOnStartUp_RunWorkerCompleted);

                bgw_moveFilesInOrganizer = new System.ComponentModel.BackgroundWorker();
                bgw_moveFilesInOrganizer.DoWork += new System.ComponentModel.DoWorkEventHandler(bgw_moveFilesInOrganizer_DoWork);
                bgw_moveFilesInOrganizer.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgw_moveFilesInOrganizer_RunWorkerCompleted);

                bgw_forCheckUpdate_auto = new System.ComponentModel.BackgroundWorker();
                bgw_forCheckUpdate_auto.DoWork += new System.ComponentModel.DoWorkEventHandler(bgw_forCheckUpdate_auto_DoWork);
                bgw_forCheckUpdate_auto.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgw_forCheckUpdate_auto_RunWorkerCompleted);


                // The date, place and custom view counters start from zero for each session.
                StatsConst.countUC_date = 0;
                StatsConst.countUC_place = 0;
                StatsConst.countUC_custom = 0;

                // The window's bindings resolve against the list field.
                this.DataContext = list;
                TopMenuIcon_Non_Active();
                hidePagingContents();

                #region set Online photos check and thread timer
                // AutoReset is false, so the timer fires once; OnElapsedTime re-arms it after each
                // tick.
                checkOnlineAccountsPhotos.Elapsed += new System.Timers.ElapsedEventHandler(OnElapsedTime);
                checkOnlineAccountsPhotos.Enabled = true;
                checkOnlineAccountsPhotos.AutoReset = false;
                checkOnlineAccountsPhotos.Interval = 43200000; // 43200000 = 12 hrs
                #endregion

                GetSetDestinationFolderIfExist();
                GetAddedFoldersAndAccounts("folder");
                // The backup accounts already connected are shown and their backup starts.
                StartFuncForUploadThings();
                GetAllPhotosCountOfDestinationFolder();

                // The automatic checker is started without an argument and never shows the "latest
                // version" message; only the tray menu path in CheckUpdate can show it.
                if (bgw_forCheckUpdate_auto.IsBusy != true) bgw_forCheckUpdate_auto.RunWorkerAsync();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Builds the date, place and custom side menus in that order on a worker thread. An error
        /// in one stops the ones after it.
        /// </summary>
        private void bgw_LoadSideMenuOnStartUp_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                OpenDateView_SideMenu();
                OpenPlaceView_SideMenu();
                OpenCustom_SideMenu();
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) System.Windows.MessageBox.Show(ex.ToString());
            }
        }
        private void bgw_LoadSideMenuOnStartUp_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        /// <summary>
        /// Hides every grid and shows only the login grid. It can be called from any thread because
        /// the work is marshalled to the dispatcher.
        /// </summary>
        public void ViewLoginGrid()
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    AllGridCoolapsed();
                    grid_MAINlogin.Visibility = System.Windows.Visibility.Visible;
                }));
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Enables the destination-folder remove icon. The change is marshalled so that worker
        /// threads can call it.
        /// </summary>
        public void enableDestinationRemove()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    img_removeDestinationFolder.IsEnabled = true;
                }));
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) System.Windows.MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Disables the destination-folder remove icon. Like enableDestinationRemove, it can be
        /// called from a worker thread.
        /// </summary>
        public void disableDestinationRemove()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    img_removeDestinationFolder.IsEnabled = false;
                }));
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) System.Windows.MessageBox.Show(ex.ToString());
            }
        }


        #region Notify Icon
        /// <summary>
        /// Creates the Windows Forms tray icon and its context menu. Double-clicking the icon and
        /// choosing the "Open" entry both restore a minimized window. The other entries run the
        /// manual update check, open the About dialog, or quit after confirmation.
        /// </summary>
        private void InitializeNotifyIcon()
        {
            notify = new Forms.NotifyIcon();
            notify.Icon = Properties.Resources.logo16x16;
            notify.Text = "Tru";
            notify.Visible = true;
            notify.MouseDoubleClick += new Forms.MouseEventHandler(Notify_MouseDoubleClick);
            System.Drawing.Image quitIcon = Properties.Resources.quite;
            System.Drawing.Image open_tru = Properties.Resources.logo16x161;
            System.Drawing.Image check_update = Properties.Resources.updates;
            System.Drawing.Image about_us = Properties.Resources.backupinfo;

            // Items.Add returns the new menu item, so each Click handler is attached to the item
            // it was just created for.
            trayMenu.Items.Add("Open Tru", open_tru).Click += new EventHandler(showMainWindow);
            trayMenu.Items.Add("Check Update", check_update).Click += new EventHandler(CheckUpdate);
            trayMenu.Items.Add("About Us", about_us).Click += new EventHandler(this.AboutUs);
            trayMenu.Items.Add("Quit", quitIcon).Click += new EventHandler(shutDownApplication);
            notify.ContextMenuStrip = trayMenu;
        }
        /// <summary>
        /// The manual update check. It runs bgw_forCheckUpdate without an argument, so the worker
        /// reports "latest version" when there is nothing newer. A click while the worker is still
        /// busy does nothing.
        /// </summary>
        private void CheckUpdate(object sender, EventArgs e)
        {
            try
            {
                if (bgw_putIntoLogEntries.IsBusy != true) bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " check update clicked " + DateTime.Now);

                if (bgw_forCheckUpdate.IsBusy != true) bgw_forCheckUpdate.RunWorkerAsync();
            }
            catch (Exception ex)
            {

            }

        }
        /// <summary>
        /// Logs the click, then opens the About dialog modally, so this handler returns only after
        /// the dialog closes.
        /// </summary>
        private void AboutUs(object sender, EventArgs e)
        {
            try
            {
                if (bgw_putIntoLogEntries.IsBusy != true) bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " About us clicked " + DateTime.Now);

                AboutUs aboutWindow = new AboutUs();
                aboutWindow.ShowDialog();
            }
            catch (Exception ex)
            {

            }

        }
        /// <summary>
        /// Fetches the latest version text from the update server and compares it with the
        /// installed version. If a newer one exists and the user accepts, it downloads the
        /// installer to the temp folder. It checks that the installer is signed by the same signer
        /// as this program, launches it and shuts the application down. Failures before the prompt
        /// are swallowed silently. Download, signature or launch failures show an apology message.
        /// </summary>
        private void bgw_forCheckUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                try
                {
                    var webRequest = (HttpWebRequest)WebRequest.Create(StatsConst.UpdateServerUrl + "setupfiles/update/windows/Organizer_new_version.txt");

                    var response = (HttpWebResponse)webRequest.GetResponse();
                    var sr = new StreamReader(response.GetResponseStream());
                    var newVersion = sr.ReadToEnd();

                    string new_dotVersion = newVersion;
                    // Versions are compared as integers after the dots are removed. The current
                    // version is installVersion without dots followed by buildVersion. For
                    // example, a server value of "1.2.35" gives 1235, while an install version of
                    // "1.2.3" with build "4" gives 1234, so an update is offered.
                    newVersion = newVersion.Replace(".", "");
                    sr.Close();

                    var currentVersion = ConfigurationManager.AppSettings["installVersion"].ToString();

                    currentVersion = currentVersion.Replace(".", "");

                    string buildVersion = ConfigurationManager.AppSettings["buildVersion"].ToString();
                    currentVersion = currentVersion + buildVersion;

                    if (Convert.ToInt32(newVersion) > Convert.ToInt32(currentVersion))
                    {
                        MessageBoxResult dialogResult = System.Windows.MessageBox.Show("A new version of Tru (" + new_dotVersion + ") is available. Do you want to proceed with the update? Tru will Exit and Restart in the process.", "Tru Update", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (dialogResult == MessageBoxResult.Yes)
                        {
                            try
                            {
                                WebClient client = new WebClient();
                                client.DownloadFile(StatsConst.UpdateServerUrl + "setupfiles/update/windows/downloadDll.exe", Path.GetTempPath() + "downloadDll.exe");
                                // A signature that fails verification, or a signer that differs,
                                // throws here. The installer is then never started, and control
                                // goes to the apology message below.
                                if (!isSignedByThisPublisher(Path.GetTempPath() + "downloadDll.exe")) throw new InvalidOperationException("The update is not signed by Tru's publisher.");
                                // The "runas" verb with UseShellExecute asks Windows to run the
                                // installer elevated; GetOSName reports "Windows Vista" for every
                                // 6.x version.
                                if (GetOSName() == "Windows Vista")
                                {
                                    ProcessStartInfo startInfo = new ProcessStartInfo();
                                    startInfo.UseShellExecute = true;
                                    startInfo.Verb = "runas";
                                    startInfo.FileName = Path.GetTempPath() + "downloadDll.exe";
                                    Process.Start(startInfo);
                                    // Close and Shutdown touch the UI, so they are marshalled from
                                    // this worker thread.
                                    Dispatcher.Invoke(new Action(() => { Close(); System.Windows.Application.Current.Shutdown(); }));
                                }
                                else
                                {
                                    Process.Start(Path.GetTempPath() + "downloadDll.exe");
                                    Dispatcher.Invoke(new Action(() => { Close(); System.Windows.Application.Current.Shutdown(); }));
                                }
                            }
                            catch (Exception ex)
                            {
                                System.Windows.MessageBox.Show("Sorry, Tru could not be updated. Please contact us at support@photo-updates.example for help.");
                            }

                        }
                    }
                    else
                    {

                        // Only the manual check, started without an argument, reports that the
                        // installed version is current.
                        if (e.Argument == null)
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                System.Windows.MessageBox.Show(this, "You are running latest version of Tru");
                            }));
                        }

                    }
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Same flow as bgw_forCheckUpdate_DoWork, started from stuffsOnAppStartUp. When no newer
        /// version exists, it stays silent.
        /// </summary>
        private void bgw_forCheckUpdate_auto_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                try
                {
                    var webRequest = (HttpWebRequest)WebRequest.Create(StatsConst.UpdateServerUrl + "setupfiles/update/windows/Organizer_new_version.txt");

                    var response = (HttpWebResponse)webRequest.GetResponse();
                    var sr = new StreamReader(response.GetResponseStream());
                    var newVersion = sr.ReadToEnd();

                    string new_dotVersion = newVersion;
                    newVersion = newVersion.Replace(".", "");
                    sr.Close();

                    var currentVersion = ConfigurationManager.AppSettings["installVersion"].ToString();

                    currentVersion = currentVersion.Replace(".", "");

                    string buildVersion = ConfigurationManager.AppSettings["buildVersion"].ToString();
                    currentVersion = currentVersion + buildVersion;

                    if (Convert.ToInt32(newVersion) > Convert.ToInt32(currentVersion))
                    {
                        MessageBoxResult dialogResult = System.Windows.MessageBox.Show("A new version of Tru (" + new_dotVersion + ") is available. Do you want to proceed with the update? Tru will Exit and Restart in the process.", "Tru Update", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (dialogResult == MessageBoxResult.Yes)
                        {
                            try
                            {
                                WebClient client = new WebClient();
                                client.DownloadFile(StatsConst.UpdateServerUrl + "setupfiles/update/windows/downloadDll.exe", Path.GetTempPath() + "downloadDll.exe");
                                if (!isSignedByThisPublisher(Path.GetTempPath() + "downloadDll.exe")) throw new InvalidOperationException("The update is not signed by Tru's publisher.");
                                if (GetOSName() == "Windows Vista")
                                {
                                    ProcessStartInfo startInfo = new ProcessStartInfo();
                                    startInfo.UseShellExecute = true;
                                    startInfo.Verb = "runas";
                                    startInfo.FileName = Path.GetTempPath() + "downloadDll.exe";
                                    Process.Start(startInfo);
                                    Dispatcher.Invoke(new Action(() => { Close(); System.Windows.Application.Current.Shutdown(); }));
                                }
                                else
                                {
                                    Process.Start(Path.GetTempPath() + "downloadDll.exe");
                                    Dispatcher.Invoke(new Action(() => { Close(); System.Windows.Application.Current.Shutdown(); }));
                                }
                            }
                            catch (Exception ex)
                            {
                                System.Windows.MessageBox.Show("Sorry, Tru could not be updated. Please contact us at support@photo-updates.example for help.");
                            }

                        }
                    }
                    else
                    {
                    }
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Maps Environment.OSVersion to a display name. The Win32Windows branch tells versions
        /// apart by minor number. The Win32NT branch uses the major number and, for 5, the minor
        /// number. Any Win32NT major version 6 gives "Windows Vista". Majors not listed, and other
        /// platforms, give "UNKNOWN".
        /// </summary>
        public String GetOSName()
        {
            OperatingSystem os = Environment.OSVersion;
            String osName = "UNKNOWN";
            switch (os.Platform)
            {
                case PlatformID.Win32Windows:
                    {
                        switch (os.Version.Minor)
                        {
                            case 0: osName = "Windows 95"; break;
                            case 10:
                                {
                                    if (os.Version.Revision.ToString() == "2222A")
                                        osName = "Windows 98 Second Edition";
                                    else
                                        osName = "Windows 98";
                                    break;
                                }
                            case 90: osName = "Windows Me"; break;
                        }
                        break;
                    }
                case PlatformID.Win32NT:
                    {
                        switch (os.Version.Major)
                        {
                            case 3: osName = "Windows NT 3.51"; break;
                            case 4: osName = "Windows NT 4.0"; break;
                            case 5:
                                {
                                    if (os.Version.Minor == 0)
                                        osName = "Windows 2000";
                                    else if (os.Version.Minor == 1)
                                        osName = "Windows XP";
                                    else if (os.Version.Minor == 2)
                                        osName = "Windows Server 2003";
                                    break;
                                }
                            case 6: osName = "Windows Vista"; break;
                        }
                        break;
                    }
            }
            return osName;
        }

        /// <summary>
        /// Declares the Win32 Authenticode check. MarshalAs LPStruct passes the action GUID by
        /// pointer, and a return of 0 means the file's signature was verified.
        /// </summary>
        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid action, ref WINTRUST_DATA data);

        /// <summary>
        /// Sequential layout with Unicode strings matches the native file-info struct; cbStruct
        /// must hold the struct's size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WINTRUST_FILE_INFO { public int cbStruct; public string pcwszFilePath; public IntPtr hFile; public IntPtr pgKnownSubject; }

        /// <summary>
        /// Fields follow the native order; those not set in isSignedByThisPublisher stay zero or
        /// null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WINTRUST_DATA
        {
            public int cbStruct; public IntPtr pPolicyCallbackData, pSIPClientData; public int dwUIChoice, fdwRevocationChecks, dwUnionChoice;
            public IntPtr pFile; public int dwStateAction; public IntPtr hWVTStateData, pwszURLReference; public int dwProvFlags, dwUIContext; public IntPtr pSignatureSettings;
        }

        /// <summary>
        /// True when the file's Authenticode signature is valid (WinVerifyTrust) and its signer is the
        /// one that signed this program, so a downloaded update runs only when it comes from Tru's publisher.
        /// </summary>
        private static bool isSignedByThisPublisher(string path)
        {
            // The file-info struct is copied into unmanaged memory because WINTRUST_DATA refers to
            // it through an IntPtr.
            WINTRUST_FILE_INFO file = new WINTRUST_FILE_INFO { cbStruct = Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)), pcwszFilePath = path };
            IntPtr pFile = Marshal.AllocHGlobal(file.cbStruct);
            int result;
            try
            {
                Marshal.StructureToPtr(file, pFile, false);
                // WTD_UI_NONE, WTD_CHOICE_FILE; WINTRUST_ACTION_GENERIC_VERIFY_V2.
                WINTRUST_DATA data = new WINTRUST_DATA { cbStruct = Marshal.SizeOf(typeof(WINTRUST_DATA)), dwUIChoice = 2, dwUnionChoice = 1, pFile = pFile };
                result = WinVerifyTrust(IntPtr.Zero, new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE"), ref data);
                // DestroyStructure frees the unmanaged copy of the path string made by
                // StructureToPtr, and the finally block frees the block itself.
                Marshal.DestroyStructure(pFile, typeof(WINTRUST_FILE_INFO));
            }
            finally { Marshal.FreeHGlobal(pFile); }
            // Both checks must pass: the trust result, and equality between the installer's
            // signing certificate and the one on the entry assembly. CreateFromSignedFile throws
            // for a file without a signature, so an unsigned running program or installer also
            // ends in the caller's failure message.
            return result == 0 && X509Certificate.CreateFromSignedFile(path).Equals(X509Certificate.CreateFromSignedFile(System.Reflection.Assembly.GetEntryAssembly().Location));
        }
        private void bgw_forCheckUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }
        private void bgw_forCheckUpdate_auto_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Asks for confirmation, then starts the logout and quit-log workers and shuts the
        /// application down right away. Answering No leaves everything as it was.
        /// </summary>
        protected void shutDownApplication(object sender, EventArgs e)
        {
            try
            {
                MessageBoxResult answer = System.Windows.MessageBox.Show("Quit Tru?", "Exit?", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (answer == MessageBoxResult.Yes)
                {
                    if (bgw_logout.IsBusy != true) bgw_logout.RunWorkerAsync();
                    if (bgw_putIntoLogEntries.IsBusy != true) bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " App quiting " + DateTime.Now);
                    System.Windows.Application.Current.Shutdown();
                }
                else
                return;
            }
            catch (Exception ex)
            {

            }                
        }

        /// <summary>
        /// Tray double-click handler; it forwards to the parameterless showMainWindow.
        /// </summary>
        void Notify_MouseDoubleClick(object sender, Forms.MouseEventArgs e)
        {
            showMainWindow();
        }
        /// <summary>
        /// Restores the window and its taskbar button only when it is minimized. A window that is
        /// already normal or maximized is left unchanged.
        /// </summary>
        private void showMainWindow()
        {
            try
            {
                if (this.WindowState == System.Windows.WindowState.Minimized)
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                    this.ShowInTaskbar = true;
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) System.Windows.MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Event-handler form used by the tray menu's open entry, with the same behavior as the
        /// parameterless overload.
        /// </summary>
        private void showMainWindow(object sender, EventArgs e)
        {
            try
            {
                if (this.WindowState == System.Windows.WindowState.Minimized)
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                    this.ShowInTaskbar = true;
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) System.Windows.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Returns true if a stream to a fixed web address can be opened. The stream and client are
        /// disposed at once without reading data, and any exception gives false.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                using (var stream = client.OpenRead("https://www.google.com"))
                    return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region OnlineAccount Photos Check Thread
        /// <summary>
        /// Runs on a worker thread when the online check timer fires. It stops the timer as well,
        /// then reloads the folder-type sources through GetAddedFoldersAndAccounts.
        /// </summary>
        private void bgw_checkModifiedOnlinePhotos_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                Console.WriteLine("checkOnlineAccountsPhotos timer into bgw_Do process...");
                checkOnlineAccountsPhotos.Stop();
                checkOnlineAccountsPhotos.Enabled = false;
                GetAddedFoldersAndAccounts("folder");
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) System.Windows.MessageBox.Show(ex.ToString());
            }
        }
        private void bgw_checkModifiedOnlinePhotos_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Timer tick on a thread-pool thread. It disarms the timer, starts the online check worker
        /// unless it is still running, and in finally always restores the 12-hour interval and
        /// restarts the timer. A tick that finds the worker busy therefore just waits for the next
        /// cycle.
        /// </summary>
        private void OnElapsedTime(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                checkOnlineAccountsPhotos.Stop();
                checkOnlineAccountsPhotos.Enabled = false;
                Console.WriteLine("checkOnlineAccountsPhotos timer entered at >> " + DateTime.Now);
                if (bgw_checkModifiedOnlinePhotos.IsBusy != true) bgw_checkModifiedOnlinePhotos.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) System.Windows.MessageBox.Show(ex.ToString());
            }
            finally
            {
                checkOnlineAccountsPhotos.Interval = 43200000; // 43200000 = 12 hrs
                checkOnlineAccountsPhotos.Enabled = true;
                checkOnlineAccountsPhotos.Start();
                Console.WriteLine("checkOnlineAccountsPhotos timer exiting and set interval to next 6 hrs at >> " + DateTime.Now);
            }
        }
        #endregion

        #region fileWatcherFunc
        /// <summary>
        /// Puts a FileSystemWatcher on the given folder and one on each of its subfolders that
        /// exist at call time. Each watcher reacts only to Created events. Directory.GetDirectories
        /// throws for a missing or unreadable root before any watcher exists. A subfolder whose
        /// watcher cannot be created is skipped.
        /// </summary>
        public void CreateFileWatcher(string path)
        {
            string[] allDirectories = System.IO.Directory.GetDirectories(path, "*", System.IO.SearchOption.AllDirectories); //for all dir path

            System.IO.FileSystemWatcher watcher_main = new System.IO.FileSystemWatcher();
            watcher_main.Path = path;
            // LastWrite and LastAccess are in the filter, but only Created is subscribed, so
            // changes to existing files raise nothing here.
            watcher_main.NotifyFilter = System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.DirectoryName | System.IO.NotifyFilters.LastWrite
            | System.IO.NotifyFilters.LastAccess;
            watcher_main.Created += new System.IO.FileSystemEventHandler(OnChanged);
            watcher_main.EnableRaisingEvents = true;

            // Watchers do not include subdirectories by default, so each folder needs its own.
            // Folders created after this call are not watched.
            for (int i = 0; i < allDirectories.Length; i++)
            {
                try
                {
                    System.IO.FileSystemWatcher watcher = new System.IO.FileSystemWatcher();
                    watcher.Path = allDirectories[i];
                    watcher.NotifyFilter = System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.DirectoryName | System.IO.NotifyFilters.LastWrite | System.IO.NotifyFilters.LastAccess;
                    watcher.Created += new System.IO.FileSystemEventHandler(OnChanged);
                    watcher.EnableRaisingEvents = true;
                }
                catch (Exception ex)
                {

                }
            }
        }
        /// <summary>
        /// Runs on a watcher thread for every created file or folder. A burst of creations starts
        /// at most one directory scan. Events that arrive while the scan is busy do not queue
        /// another run.
        /// </summary>
        private void OnChanged(object source, System.IO.FileSystemEventArgs e)
        {
            try
            {
                if (!bgw_checkModifiedDirectory.IsBusy) bgw_checkModifiedDirectory.RunWorkerAsync();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Shows the file status label. The change is marshalled so that the organizing workers can
        /// call it.
        /// </summary>
        public void showFileStatusLblAndProgress()
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lblFileStatus.Visibility = System.Windows.Visibility.Visible;
                }));
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Hides the file status label. The change is marshalled to the dispatcher like the show
        /// call.
        /// </summary>
        public void hideFileStatusLblAndProgress()
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lblFileStatus.Visibility = System.Windows.Visibility.Collapsed;
                }));
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Shows the label and sets it to "Organizing : " plus the full path. Only fullPath reaches
        /// the text.
        /// </summary>
        public void updateTextOfFileStatus(string sourceFolderName, string fullPath)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lblFileStatus.Visibility = System.Windows.Visibility.Visible;
                    lblFileStatus.Text = "Organizing : " + fullPath;
                }));
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        /// <summary>
        /// Marks the current user's dupliCheck row for this checksum and destination path as moved,
        /// setting isMoved to 1. All three values are quote-escaped, and no matching row means no
        /// change.
        /// </summary>
        public void updateChecksumContent(string checksum, string email, string destinationPath)
        {
            try
            {
                string query = "Update dupliCheck set isMoved=1 where loginEmail='" + escapeSqlText(email) + "' and destinationPath='" + escapeSqlText(destinationPath) + "' and checksum='" + escapeSqlText(checksum) + "'";
                pbmSqliteHelper.insertDeleteUpdateQuery(query);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Rebuilds StatsConst.dict_checksum as a map from checksum to isMoved for the current
        /// user. The shared field is replaced only after every row has been read.
        /// </summary>
        public void loadCheckSumDict()
        {
            try
            {
                Dictionary<string, int> checksumDict = new Dictionary<string, int>();
                DataTable dtChecksums = new DataTable();
                string query = "select * from dupliCheck where loginEmail='" + escapeSqlText(StatsConst.Organizer_UserEmail) + "'";
                dtChecksums = pbmSqliteHelper.readerQuery(query);

                for (int i = 0; i < dtChecksums.Rows.Count; i++)
                {
                    try
                    {
                        // If a checksum appears twice, Add throws and the later row is skipped, so
                        // the first row read wins. Rows whose isMoved cannot be converted are
                        // skipped the same way.
                        checksumDict.Add(dtChecksums.Rows[i]["checksum"].ToString(), Convert.ToInt32(dtChecksums.Rows[i]["isMoved"]));
                    }
                    catch (Exception ex)
                    {
                    }
                }
                // If the query itself fails, this line is never reached and the previous map stays
                // in place.
                StatsConst.dict_checksum = checksumDict;
            }
            catch (Exception ex)
            {
            }
        }
    }
}
