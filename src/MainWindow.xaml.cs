/*
 * Code-behind for the main WPF window. At construction it creates the SQLite tables it needs,
 * wires background workers, starts one that restores a login saved on this machine, and arms a
 * 30-minute timer that starts the uploader when it is idle. Database and network work runs on
 * BackgroundWorker threads and thread-pool timer callbacks, and UI changes made from those threads
 * go through Dispatcher.Invoke. StatsConst.Organizer_UserEmail is shared state: the login path
 * sets it, and the settings, count and backed-up-file queries filter by it, so it must be set
 * before they run. Per-user settings are created with defaults on first login, then copied into
 * radio buttons and StatsConst flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Forms;

namespace Organizer
{
    public partial class MainWindow : Window
    {
        #region Variable Declarations

        /// <summary>
        /// ObservableCollection raises change notifications, so controls bound to these collections
        /// refresh when items are added or removed.
        /// </summary>
        ObservableCollection<int> pageCollection = new ObservableCollection<int>();
        ObservableCollection<PhotoViewModel> list = new ObservableCollection<PhotoViewModel>();
        ObservableCollection<PhotoViewModel> list_local = new ObservableCollection<PhotoViewModel>();

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, so any
        /// handler that touches controls must go through the Dispatcher.
        /// </summary>
        System.Timers.Timer checkOnlineAccountsPhotos = new System.Timers.Timer();
        System.Timers.Timer intervalTimer_upload = new System.Timers.Timer();

        /// <summary>
        /// A WinForms menu type, because the tray icon (notify) is a WinForms NotifyIcon; WPF has
        /// no tray icon of its own.
        /// </summary>
        ContextMenuStrip trayMenu = new ContextMenuStrip();

        Object thisLock = new Object();

        #endregion

        #region Backgound Worker
        /// <summary>
        /// Each BackgroundWorker runs one job at a time; RunWorkerAsync throws
        /// InvalidOperationException while the worker is busy, which is why callers test IsBusy
        /// first.
        /// </summary>
        BackgroundWorker bgw_moveFilesInOrganizer, bgw_checkModifiedDirectory, bgw_checkModifiedOnlinePhotos, bgw_loadAllphotosHomeAtStart, bgw_putIntoLogEntries;
        BackgroundWorker bgw_register, bgw_login, bgw_logout, bgw_AllPhotosClick, bgw_OnAppStart, bgw_updateCountInMain;
        BackgroundWorker bgw_ActivityForUploadThings,bgw_LoadSideMenuOnStartUp, bgw_forCheckUpdate, bgw_forCheckUpdate_auto;
        System.Windows.Forms.NotifyIcon notify;
        BackgroundWorker bgw_SideMenuDatePlaceCustom, bgw_closeHelp, bgw_Upload;

        #endregion

        #region Constructor to Set default values at application start

        /// <summary>
        /// Win32 SendMessage imported from user32. Sent with WM_SETREDRAW, wParam false stops a
        /// window from redrawing and true lets it redraw again.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, Int32 wMsg, bool wParam, Int32 lParam);
        /// <summary>
        /// Standard Win32 message number for WM_SETREDRAW.
        /// </summary>
        private const int WM_SETREDRAW = 11; 

        public MainWindow()
        {
            InitializeComponent();

            try
            {
                #region Table uses

                #region Creating Organize Home Count Table

                // Each CREATE TABLE has its own try block, so an exception from one is swallowed
                // and the remaining tables and the rest of startup still run.
                try
                {
                    string sq = "CREATE TABLE 'orgCountTable' ('id' INTEGER PRIMARY KEY  NOT NULL , 'loginEmail' VARCHAR, 'count' INTEGER DEFAULT 0)";
                    int retInt = pbmSqliteHelper.insertDeleteUpdateQuery(sq);
                }
                catch (Exception) { }

                #endregion

                #region Creating Settings Table

                try
                {
                    string sq = "CREATE TABLE 'settings' ('id' INTEGER PRIMARY KEY  NOT NULL , 'loginEmail' VARCHAR, 'moveDuplicates' BOOL DEFAULT (1), 'handleWODateFiles' BOOL DEFAULT (1), 'folderFormat' BOOL DEFAULT (1))";
                    int retInt = pbmSqliteHelper.insertDeleteUpdateQuery(sq);
                }
                catch (Exception) { }

                try
                {
                    string sq = "CREATE TABLE 'dupliCheck' ('id' INTEGER PRIMARY KEY  NOT NULL , 'loginEmail' VARCHAR, 'filePath' VARCHAR, 'destinationPath' VARCHAR, 'checksum' VARCHAR, 'isMoved' BOOL DEFAULT (0))";
                    int retInt = pbmSqliteHelper.insertDeleteUpdateQuery(sq);
                }
                catch (Exception) { }

                // The settings table is created without folderNumberFormat, so this adds the
                // column. It must run before loadSettings and insertSettingsDefault, which read
                // and write it; here it does, because bgw_OnAppStart only starts further down.
                StatsConst.addColumnNameIfNotExist("settings", "BOOL DEFAULT 0", "folderNumberFormat");

                #endregion

                #endregion

                #region Background Worker Settings

                // Every worker is created and wired before bgw_OnAppStart starts, because the
                // login check it runs calls bgw_putIntoLogEntries; starting it earlier could hit a
                // null field.
                bgw_OnAppStart = new BackgroundWorker();
                bgw_OnAppStart.DoWork += new DoWorkEventHandler(bgw_OnAppStart_DoWork);
                bgw_OnAppStart.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_OnAppStart_RunWorkerCompleted);

                bgw_ActivityForUploadThings = new BackgroundWorker();
                bgw_ActivityForUploadThings.DoWork += new DoWorkEventHandler(bgw_ActivityForUploadThings_DoWork);
                bgw_ActivityForUploadThings.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_ActivityForUploadThings_RunWorkerCompleted);

                bgw_putIntoLogEntries = new BackgroundWorker();
                bgw_putIntoLogEntries.DoWork += new DoWorkEventHandler(bgw_putIntoLogEntries_DoWork);
                bgw_putIntoLogEntries.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_putIntoLogEntries_RunWorkerCompleted);

                bgw_updateCountInMain = new BackgroundWorker();
                bgw_updateCountInMain.DoWork += new DoWorkEventHandler(bgw_updateCountInMain_DoWork);
                bgw_updateCountInMain.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_updateCountInMain_RunWorkerCompleted);

                bgw_register = new BackgroundWorker();
                bgw_register.DoWork += new DoWorkEventHandler(bgw_register_DoWork);
                bgw_register.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_register_RunWorkerCompleted);

                bgw_login = new BackgroundWorker();
                bgw_login.DoWork += new DoWorkEventHandler(bgw_login_DoWork);
                bgw_login.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_login_RunWorkerCompleted);

                bgw_logout = new BackgroundWorker();
                bgw_logout.DoWork += new DoWorkEventHandler(bgw_logout_DoWork);
                bgw_logout.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_logout_RunWorkerCompleted);

                bgw_forCheckUpdate = new System.ComponentModel.BackgroundWorker();
                bgw_forCheckUpdate.DoWork += new System.ComponentModel.DoWorkEventHandler(bgw_forCheckUpdate_DoWork);
                bgw_forCheckUpdate.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgw_forCheckUpdate_RunWorkerCompleted);

                // Runs CheckLoginStateInCurrentMachine off the UI thread. Its Dispatcher.Invoke
                // calls queue on the UI thread, which is still inside this constructor, so the
                // login grid shown below appears before any state the worker restores.
                bgw_OnAppStart.RunWorkerAsync();

                #endregion

                AllGridCoolapsed();
                grid_MAINlogin.Visibility = Visibility.Visible;

                // Init Notify Icon in Tray
                InitializeNotifyIcon();

                //hide file status label
                hideFileStatusLblAndProgress();
                
                intervalTimer_upload.Elapsed += new ElapsedEventHandler(UploadTimeEvent);
                // 1,800,000 ms = 30 min × 60 s × 1000 ms.
                intervalTimer_upload.Interval = 1800000; //30MINS 
                intervalTimer_upload.Enabled = true;
                intervalTimer_upload.Start();

            }
            catch (Exception ex)
            {
                // Exceptions reach the user only when StatsConst.showExceptionMessage is set;
                // otherwise startup continues silently.
                if(StatsConst.showExceptionMessage)System.Windows.MessageBox.Show(ex.ToString());
            }
        }

        #region Iterating in Recursive Directory

        /// <summary>
        /// Lazy, iterative depth-first walk: nothing is read until the caller enumerates. A
        /// directory's files are yielded before its subdirectories are visited. Subdirectories come
        /// off the stack last-in-first-out, so for root R with file r1 and subfolders B then C, the
        /// order is r1, C's files, B's files. An exception from GetFiles or GetDirectories ends the
        /// enumeration and reaches the caller.
        /// </summary>
        private static IEnumerable<string> Traverse(string rootDirectory)
        {
            Stack<string> stack = new Stack<string>();
            stack.Push(rootDirectory);

            while (stack.Count > 0)
            {
                string dir = stack.Pop();
               
                foreach (string f in Directory.GetFiles(dir))
                {
                    yield return f;
                }
                 
                foreach (string d in Directory.GetDirectories(dir))
                {
                    stack.Push(d);
                }

            }
        }

        #endregion

        #region Quote text for sqlite

        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a single-quoted SQL literal,
            // e.g. O'Neil becomes O''Neil; null becomes an empty string.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        #endregion

        #endregion
        
        #region Upload After Every 30 Minutes
        
        /// <summary>
        /// Elapsed handler, run on a thread-pool thread every 30 minutes.
        /// </summary>
        public void UploadTimeEvent(object source, ElapsedEventArgs e)
        {
            try
            {
                // The timer is stopped for the duration of the handler so a second Elapsed can't
                // start while this one is still working.
                intervalTimer_upload.Enabled = false;
                intervalTimer_upload.Stop();

                // Invoke blocks until the UI thread has run the block, so startUploader has been
                // entered before the finally block rearms the timer.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // The button's image doubles as the organizer state: only when it shows the
                    // organize image (not running) does the timer start a run, and it swaps to the
                    // pause image first, so the next tick skips.
                    if (btn_StartOrganize.Source.ToString() == organizeButtonUri)
                    {
                        if (!bgw_putIntoLogEntries.IsBusy) { bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " Auto organize timer entered " + DateTime.Now); }
                        btn_StartOrganize.Source = new BitmapImage(new Uri(pauseButtonUri));
                        startUploader();
                    }
                }));

            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs whether or not the block above threw, so the 30-minute cycle always
                // resumes.
                intervalTimer_upload.Enabled = true; 
                intervalTimer_upload.Interval = 1800000;
                intervalTimer_upload.Start();
            }
        }
        
        #endregion

        #region Home Page - - - -> Upload Status To Smugmug/Flickr

        /// <summary>
        /// Runs on the worker thread; GetAddedFolders_exist_Upload marshals its own UI changes, so
        /// it can be called from here.
        /// </summary>
        private void bgw_ActivityForUploadThings_DoWork(object sender, DoWorkEventArgs e)
        {
            checkAccountsForUpload();
            GetAddedFolders_exist_Upload();
        }

        private void bgw_ActivityForUploadThings_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }
       
        #endregion
        
        #region Home Count From UserID folder
       
        /// <summary>
        /// Exceptions are swallowed, so a failed count leaves the displayed values unchanged.
        /// </summary>
        private void bgw_updateCountInMain_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                StatsConst.getFlickrSmugmugOrganizerCount();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Counts this user's rows that are marked uploaded and have both a non-empty photoId and
        /// photosetId. Every matching filePath is loaded and only the row count is used. The label
        /// is set through Dispatcher.Invoke, so this can be called from any thread.
        /// </summary>
        public void GetTotalBackedUpFiles()
        {
            #region Row Counting Total Backed Up photos

            DataTable TBL_BackedUpFiles = new DataTable();

            try
            {
                string sq_select = "select filePath from uploadStatus where uploaded='1' and photoId <>'' and photosetId<>'' " +
                    "and appUserEmail='"+EscapeSql(StatsConst.Organizer_UserEmail)+"'";

                TBL_BackedUpFiles = pbmSqliteHelper.readerQuery(sq_select);

                int totalFilesBackedUp = TBL_BackedUpFiles.Rows.Count;

                this.Dispatcher.Invoke(new Action(() =>
                {
                    // "#,0" with the invariant culture gives group separators and no decimals:
                    // 12345 becomes "12,345 photos backed up.", 0 becomes "0 photos backed up.".
                    lbl_TotalBackedUp.Content = totalFilesBackedUp.ToString("#,0", CultureInfo.InvariantCulture) + " photos backed up.";
                }));
            }
            catch (Exception ex){if(StatsConst.showExceptionMessage)System.Windows.MessageBox.Show(ex.ToString());}
            #endregion
        }
        
        #endregion

        #region Backup Page

        /// <summary>
        /// Runs on the UI thread as a click handler, so Dispatcher.Invoke here executes the block
        /// synchronously.
        /// </summary>
        private void lbl_Backup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            #region

            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    TopMenuIcon_Non_Active();
                    #region by default

                    // Every grid is collapsed first and only the backup page's grids are then
                    // shown, so no earlier page stays visible underneath.
                    AllGridCoolapsed();
                    grid_TopMenu.Visibility = Visibility.Visible;
                    grid_DashboardAndPhotos.Visibility = Visibility.Visible;
                    grid_BackUp.Visibility = Visibility.Visible;
                    // The separators mark the active tab: Backup shown, Photos hidden.
                    separator_Backup.Visibility = Visibility.Visible;
                    separator_Photos.Visibility = Visibility.Collapsed;
                    #endregion
                }));

            }
            catch (Exception) { }

            #endregion
        }
       
        #endregion

        #region Background worker 

        private void bgw_updateCountInMain_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        #region Get Added Folders To Upload From sqlite

        /// <summary>
        /// Rebuilds the list of folders queued for upload from the foldersToUpload table, one
        /// uc_FoldersToUpload control per row, and hides the status header when the table is empty.
        /// Safe to call repeatedly because the panel is cleared first.
        /// </summary>
        public void GetAddedFolders_exist_Upload()
        {
            #region

            try
            {
                DataTable dtFoldersToUpload = new DataTable();

                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Clearing before the query means a repeat call replaces the entries instead
                    // of appending duplicates.
                    StatsConst.stkpnl_UC_AddNEwFolder_ForUpload.Children.Clear();
                }));

                string sq_Retrieve = "select folderName,folderFullPath from foldersToUpload";
                
                dtFoldersToUpload = pbmSqliteHelper.readerQuery(sq_Retrieve);

                if (dtFoldersToUpload.Rows.Count > 0)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        txt_backupstatusText.Visibility = Visibility.Visible;
                        group_statusHeader.Visibility = Visibility.Visible;
                    }));
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Each row has its own try block, so a row that fails to build a control
                        // is skipped and the rest are still added.
                        for (int i = 0; i < dtFoldersToUpload.Rows.Count; i++)
                        {
                            try
                            {
                                StatsConst.stkpnl_UC_AddNEwFolder_ForUpload.Orientation = System.Windows.Controls.Orientation.Vertical;

                                uc_FoldersToUpload addFolder = new uc_FoldersToUpload(this,
                                    dtFoldersToUpload.Rows[i]["folderName"].ToString(),
                                    dtFoldersToUpload.Rows[i]["folderFullPath"].ToString());

                                addFolder.Margin = new Thickness(0, 0, 0, 5);

                                StatsConst.stkpnl_UC_AddNEwFolder_ForUpload.Children.Add(addFolder);
                                // Reassigns the same shared panel as the scroll viewer's content
                                // on each pass; the panel is the one StatsConst holds.
                                scrl_foldersToUpload.Content = StatsConst.stkpnl_UC_AddNEwFolder_ForUpload;
                            }
                            catch (Exception) { }

                        }
                    }));
                }
                else
                {
                    // No queued folders: the header and status text are hidden and the cleared
                    // panel stays empty.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        txt_backupstatusText.Visibility = Visibility.Collapsed;
                        group_statusHeader.Visibility = Visibility.Collapsed;
                    }));
                }
            }
            catch (Exception ex){if(StatsConst.showExceptionMessage)System.Windows.MessageBox.Show(ex.ToString());}

            #endregion
        }

        #endregion

        #region Background worker for log Entries

        private void bgw_putIntoLogEntries_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The argument is the message text passed to RunWorkerAsync; the "TRU > " prefix
                // is added before it is posted.
                string message = e.Argument.ToString();
                StatsConst.postToLogentries(StatsConst.token_log_organizer, "TRU > " + message);
            }
            catch (Exception) { }
        }

        private void bgw_putIntoLogEntries_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }
        
        #endregion

        #region if logged in

        /// <summary>
        /// Runs on a worker thread; CheckLoginStateInCurrentMachine routes its UI updates through
        /// the Dispatcher.
        /// </summary>
        private void bgw_OnAppStart_DoWork(object sender, DoWorkEventArgs e)
        {
            CheckLoginStateInCurrentMachine();
        }

        private void bgw_OnAppStart_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
       
        #endregion

        #region Load Settings

        /// <summary>
        /// Copies the first settings row for this login into the radio buttons and StatsConst
        /// flags. Each value is compared as text to "TRUE" ignoring case; anything else selects the
        /// "not" option. With no row, nothing changes.
        /// </summary>
        public void loadSettings(string login)
        {
            try
            {
                DataTable dt_settings = new DataTable();
                string sq_select = "select * from settings where loginEmail='" + EscapeSql(login) + "'";
                dt_settings = pbmSqliteHelper.readerQuery(sq_select);

                if (dt_settings.Rows.Count > 0)
                {
                    string dup = dt_settings.Rows[0]["moveDuplicates"].ToString();
                    string handle = dt_settings.Rows[0]["handleWODateFiles"].ToString();
                    string folder = dt_settings.Rows[0]["folderFormat"].ToString();
                    string fdrFormatNumber = dt_settings.Rows[0]["folderNumberFormat"].ToString();

                    if (dup.ToUpper() == "TRUE")
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            rdo_duplicate_move.IsChecked = true;
                            rdo_duplicate_movenot.IsChecked = false;

                            StatsConst.moveDuplicates = true;
                        }));
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            rdo_duplicate_move.IsChecked = false;
                            rdo_duplicate_movenot.IsChecked = true;

                            StatsConst.moveDuplicates = false;
                        }));
                    }

                    if (handle.ToUpper() == "TRUE")
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            rdo_handleWODate_move.IsChecked = true;
                            rdo_handleWODate_movenot.IsChecked = false;

                            StatsConst.handleWODateFiles = true;
                        }));
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            rdo_handleWODate_move.IsChecked = false;
                            rdo_handleWODate_movenot.IsChecked = true;

                            StatsConst.handleWODateFiles = false;
                        }));
                    }

                    // folderFormat TRUE also clears folderNumberFormatM, but the
                    // folderNumberFormat check below runs afterwards and can set it again.
                    if (folder.ToUpper() == "TRUE")
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            rdo_defaultFormat.IsChecked = true;
                            rdo_defaultFormatNot.IsChecked = false;

                            StatsConst.folderFormat = true;
                            StatsConst.folderNumberFormatM = false;
                        }));
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            rdo_defaultFormat.IsChecked = false;
                            rdo_defaultFormatNot.IsChecked = true;

                            StatsConst.folderFormat = false;
                        }));
                    }

                    // Applied last, so it overrides the folder-format radios. Trace: folderFormat
                    // TRUE and folderNumberFormat TRUE leave only rdo_formatInNumbers checked,
                    // with StatsConst.folderFormat and folderNumberFormatM both true.
                    if (fdrFormatNumber.ToUpper() == "TRUE")
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            rdo_defaultFormat.IsChecked = false;
                            rdo_defaultFormatNot.IsChecked = false;
                            rdo_formatInNumbers.IsChecked = true;

                            StatsConst.folderNumberFormatM = true;
                        }));
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            rdo_formatInNumbers.IsChecked = false;

                            StatsConst.folderNumberFormatM = false;
                        }));
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Creates the current user's settings row on first login, so loadSettings has a row to
        /// read. scalarQuery returning null means no row exists. An existing row is left untouched,
        /// so saved choices survive restarts.
        /// </summary>
        public void insertSettingsDefault()
        {
            try
            {
                string sq_select = "select loginEmail from settings where loginEmail='" + EscapeSql(StatsConst.Organizer_UserEmail) + "'";

                object o_Record = pbmSqliteHelper.scalarQuery(sq_select);

                if (o_Record == null)
                {
                    // Defaults: move duplicates, handle files without date and default folder
                    // format on (1); number folder format off (0).
                    string sq_insert = "INSERT INTO settings (loginEmail, moveDuplicates,handleWODateFiles,folderFormat,folderNumberFormat) VALUES ('" +
                        EscapeSql(StatsConst.Organizer_UserEmail) + "','" + 1 + "','" + 1 + "','" + 1 + "','" + 0 + "')";
                    pbmSqliteHelper.insertDeleteUpdateQuery(sq_insert);
                }
            }
            catch (Exception) { }
        }

        /// <summary>Errors go to the caller, which tells the user the settings were not saved.</summary>
        public void insertSettingsBySave(string login, int dupli, int unsupported, int handle, int folder, int formatInNumber)
        {
            // The row is looked up and updated by StatsConst.Organizer_UserEmail. Without an
            // existing row nothing is written, so insertSettingsDefault must have run for this
            // user first.
            string sq_select = "select loginEmail from settings where loginEmail='" + EscapeSql(StatsConst.Organizer_UserEmail) + "'";

            object o_Record = pbmSqliteHelper.scalarQuery(sq_select);

            if (o_Record != null)
            {
                // Values are written as quoted integers, e.g. dupli = 1 stores moveDuplicates =
                // '1'.
                string sq_update = "Update settings set moveDuplicates='" + dupli + "', handleWODateFiles='" + handle + "', " +
                    "folderFormat='" + folder + "', folderNumberFormat='" + formatInNumber + "' where loginEmail='" + EscapeSql(StatsConst.Organizer_UserEmail) + "'";

                pbmSqliteHelper.insertDeleteUpdateQuery(sq_update);
            }
        }

        #endregion

        #region if user logged in this device

        /// <summary>
        /// Restores a saved login on startup. Only the first userInfo row is used. With a row, it
        /// fills the login fields, sets the global user email, creates and loads settings, ensures
        /// a count row, logs the start, fixes up the user, sets the plan and title, then shows the
        /// main grid and runs the upload quota check. With no row, it shows the login grid.
        /// </summary>
        public void CheckLoginStateInCurrentMachine()
        {
            try
            {
                DataTable dtUserInfo = new DataTable();

                string query = "select loginEmail,password from userInfo";
                dtUserInfo = pbmSqliteHelper.readerQuery(query);

                if (dtUserInfo.Rows.Count > 0)
                {
                    // The stored password is passed through unprotectPassword before it fills the
                    // box and goes to verifyUserAndFix.
                    string password = unprotectPassword(dtUserInfo.Rows[0]["password"].ToString());
                    this.Dispatcher.Invoke(new Action(() =>{
                        txb_loginEmail.Text = dtUserInfo.Rows[0]["loginEmail"].ToString();
                        txb_loginPwd.Password = password;
                        lbl_SigningIn.Visibility = Visibility.Visible;
                    }));

                    #region setting Organizer email address here globally

                    // The quota is fetched before the expiry grid can show it; showExpireGrid
                    // builds its message from StatsConst.freeUserQuota.
                    StatsConst.freeUserQuota = StatsConst.getFreeUserQuotaForOrganize();

                    if (!StatsConst.isApplyRestriction)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            grid_showQuotaExpireInfo.Visibility = Visibility.Collapsed;
                            linkLbl_GoPremium.Visibility = Visibility.Collapsed;
                        }));
                    }

                    // Must be set before insertSettingsDefault, loadSettings and the orgCountTable
                    // query below, which all read or filter by it.
                    StatsConst.Organizer_UserEmail = dtUserInfo.Rows[0]["loginEmail"].ToString();

                    #region Inserting default settings

                    insertSettingsDefault();
                    loadSettings(StatsConst.Organizer_UserEmail);
                    #endregion

                    #region Getting Last Count for particular login

                    string sq_select = "select loginEmail from orgCountTable where loginEmail='" + EscapeSql(StatsConst.Organizer_UserEmail) + "'";
                    object o_Record_select = pbmSqliteHelper.scalarQuery(sq_select);

                    // Only the first login on this machine inserts a count row; its count column
                    // then starts at the table default of 0.
                    if (o_Record_select == null)
                    {
                        string sq_insert = "INSERT INTO orgCountTable (loginEmail) VALUES ('" + EscapeSql(StatsConst.Organizer_UserEmail) + "')";
                        int retInt = pbmSqliteHelper.insertDeleteUpdateQuery(sq_insert);
                    }

                    #endregion

                    if (!bgw_putIntoLogEntries.IsBusy) { bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " Starting App. " + DateTime.Now); }
                    StatsConst.verifyUserAndFix(dtUserInfo.Rows[0]["loginEmail"].ToString(), "Truorganizer", "Windows", "Free", password);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Plan and title start as free with a plain title; a reply other than free
                        // or paid leaves them that way.
                        StatsConst.userCurrentPlan = "free";
                        this.Title = "Tru";
                    }));

                    string s = StatsConst.getUserPaidOrFree(StatsConst.Organizer_UserEmail);

                    // Compared upper-cased, so "Paid" or "paid" both reach the premium branch.
                    if (s.ToUpper() == "FREE")
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            StatsConst.userCurrentPlan = "free";
                            this.Title = "Tru Free";
                            linkLbl_GoPremium.Visibility = Visibility.Visible;
                        }));
                    }
                    else if (s.ToUpper() == "PAID")
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            StatsConst.userCurrentPlan = "premium";
                            this.Title = "Tru Premium";
                            linkLbl_GoPremium.Visibility = Visibility.Collapsed;
                        }));
                    }

                    #endregion

                    // Shows the working UI only after plan, settings and title are in place.
                    ViewWorkingMainGrid(dtUserInfo.Rows[0]["loginEmail"].ToString());

                    performQuotaFunc("upload");
                }
                else
                {
                    ViewLoginGrid();
                }
            }
            catch (Exception ex) { if(StatsConst.showExceptionMessage) System.Windows.MessageBox.Show(ex.ToString()); }
        }

        /// <summary>
        /// With restrictions off, hides the quota grid and the upgrade link. Otherwise it logs the
        /// event and shows the quota message; e.g. with freeUserQuota 500, the text says the free
        /// limit of 500 photos is used up. UI work goes through Dispatcher.Invoke, so any thread
        /// may call it.
        /// </summary>
        public void showExpireGrid()
        {

                try
                {
                    if (!StatsConst.isApplyRestriction)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            grid_showQuotaExpireInfo.Visibility = Visibility.Collapsed;
                            linkLbl_GoPremium.Visibility = Visibility.Collapsed;
                        }));
                    }
                    else
                    {
                        if (!bgw_putIntoLogEntries.IsBusy) { bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " Quota over " + DateTime.Now); }
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            lbl_exhaustedText.Text = "You have exhausted the free plan limit of " + StatsConst.freeUserQuota + " photos organize. Please upgrade to Premium for unlimited organize.";

                            grid_showQuotaExpireInfo.Visibility = Visibility.Visible;
                        }));
                    }
                }
                catch (Exception) { }

        }

        #endregion

        #endregion


    }
}
