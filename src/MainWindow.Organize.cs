/*
 * Runs the dashboard's sources, destination and organizer. The organize button's image is the run
 * state: the organize image means idle and the pause image means a run is going or starting.
 * startUploader checks the destination, the sources and the quota, then starts
 * bgw_moveFilesInOrganizer with a uc_OnlineAccount that reads extensions and GPS. The worker walks
 * every FolderAccountDetails source and hashes each photo with MD5. Using
 * StatsConst.dict_checksum, it moves or copies unseen content into dated folders and records it in
 * dupliCheck, LatLongDetails, OrganizedFolders and foldersToUpload. The completed handler resets
 * the button, refreshes counts and starts the upload. bgw_checkModifiedDirectory starts a run when
 * a source folder holds a path with no dupliCheck row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Data.SQLite;
using System.Device.Location;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Organizer
{
    /// <summary>
    /// Dashboard: sources, destination and the organizer that moves the photos into dated folders.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// The button's Source text is compared with these two strings to tell whether a run is
        /// going.
        /// </summary>
        const string organizeButtonUri = "pack://application:,,,/Truorganizer;component/Images/organize-button.png";
        const string pauseButtonUri = "pack://application:,,,/Truorganizer;component/Images/pause-button.png";

        /// <summary>Source folders that already have their file watchers.</summary>
        HashSet<string> watchedFolders = new HashSet<string>();

        #region Sources

        /// <summary>
        /// Adding the folder to watchedFolders here stops a later
        /// GetAddedFoldersAndAccounts("folder") from creating a watcher for it; the "" argument
        /// only refreshes the list.
        /// </summary>
        private void btn_ChooseFolderMain_Source_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            btn_addPhotoFolder_Click(sender, e);
            watchedFolders.Add(StatsConst.Directory_ForMovingFiles);
            GetAddedFoldersAndAccounts("");
        }

        /// <summary>
        /// Lists the user's source folders and accounts on the dashboard; each account row starts its
        /// own download and import. With "folder" the folders also get their file watchers.
        /// </summary>
        public void GetAddedFoldersAndAccounts(string type)
        {
            try
            {
                // The query runs on the caller's thread, and only the controls are built through
                // Dispatcher.Invoke, so this can be called from a worker as well as from the UI
                // thread.
                DataTable dt = pbmSqliteHelper.readerQuery("select * from FolderAccountDetails where appUserEmail=@email", new SQLiteParameter("@email", StatsConst.Organizer_UserEmail));
                this.Dispatcher.Invoke(new Action(() =>
                {
                    StackPanel stk = new StackPanel();
                    foreach (DataRow row in dt.Rows)
                    {
                        // Any added_type other than "folder" is shown as an account control
                        // carrying its stored tokens.
                        if (row["added_type"].ToString() == "folder")
                            stk.Children.Add(new Label { Content = row["folderOrUser_name"].ToString(), ToolTip = row["folderFullPath"].ToString() });
                        else
                            stk.Children.Add(new uc_OnlineAccount(row["folderOrUser_name"].ToString(), row["user_id"].ToString(), row["account_type"].ToString(), this,
                                row["accessToken"].ToString(), row["authToken"].ToString(), row["authTokenSecret"].ToString()));
                    }
                    // A new StackPanel replaces the whole list each time, so calling again does
                    // not stack up duplicate rows.
                    scroll_AddedFolderAndAccountCollection.Content = stk;
                }));

                if (type == "folder")
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        try
                        {
                            // HashSet.Add returns false for a path already present, so each folder
                            // gets one watcher however often this runs; a failure for one folder
                            // is swallowed so the rest still get theirs.
                            if (row["added_type"].ToString() == "folder" && watchedFolders.Add(row["folderFullPath"].ToString()))
                                CreateFileWatcher(row["folderFullPath"].ToString());
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        #endregion

        #region Destination

        private void btn_ChooseDestinationFolder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            btn_ChooseDestinationFolder_Click(sender, e);
        }

        private void lbl_DestinationFolderName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // An empty or removed destination fails Directory.Exists, so Explorer is not
                // opened on it.
                if (Directory.Exists(StatsConst.UserSelectedDestinationFolder_path))
                    Process.Start("explorer.exe", StatsConst.UserSelectedDestinationFolder_path);
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        private void img_removeDestinationFolder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (MessageBox.Show("Do you want to remove the destination folder?", "Tru", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;
                pbmSqliteHelper.insertDeleteUpdateQuery("DELETE FROM destinationFolder WHERE appUserEmail=@email", new SQLiteParameter("@email", StatsConst.Organizer_UserEmail));
                StatsConst.UserSelectedDestinationFolder_path = "";
                StatsConst.UserSelectedDestinationFolder_name = "";
                // With no row left this hides the destination controls.
                GetSetDestinationFolderIfExist();
                // The log worker takes one message at a time; while it is busy, this entry is
                // dropped rather than queued.
                if (!bgw_putIntoLogEntries.IsBusy) bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " Destination folder removed " + DateTime.Now);
                // The chooser opens right away so a new destination can be picked.
                btn_ChooseDestinationFolder_Click(sender, e);
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        #endregion

        #region Organize

        private void btn_StartOrganize_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The organize image means idle, so this click starts a run; any other image means
                // pause was shown, so the click cancels.
                if (btn_StartOrganize.Source.ToString() == organizeButtonUri)
                {
                    if (!bgw_putIntoLogEntries.IsBusy) bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " Organize clicked " + DateTime.Now);
                    btn_StartOrganize.Source = new BitmapImage(new Uri(pauseButtonUri));
                    // true lets startUploader explain a missing destination or source in a message
                    // box.
                    startUploader(true);
                }
                else
                {
                    btn_StartOrganize.Source = new BitmapImage(new Uri(organizeButtonUri));
                    // CancelAsync only requests a stop: the worker stops before its next file, and
                    // the completed handler then resets the rest of the UI.
                    if (bgw_moveFilesInOrganizer.IsBusy) bgw_moveFilesInOrganizer.CancelAsync();
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Starts a run of the organizer (then the backup) once a destination and a source are set
        /// and the free quota is not spent; otherwise the button goes back to organize, saying why
        /// only to a click (not to the 30-minute timer or the folder watcher).
        /// </summary>
        public void startUploader(bool fromButton = false)
        {
            try
            {
                string message = "";
                // The checks run in order, so with neither a destination nor a source the user
                // hears only about the destination.
                if (!isDestinationFolderAssociated())
                    message = "Please select Destination folder";
                else if (!isFolderAssociated() && pbmSqliteHelper.scalarQuery("select user_id from FolderAccountDetails where added_type='account' and appUserEmail=@email", new SQLiteParameter("@email", StatsConst.Organizer_UserEmail)) == null)
                    message = "Please add a photo folder or an account";

                // Thanks to ||, performQuotaFunc("organize") runs only when nothing is missing,
                // and a true result ends the start just as a missing setting does.
                if (message != "" || performQuotaFunc("organize"))
                {
                    btn_StartOrganize.Source = new BitmapImage(new Uri(organizeButtonUri));
                    if (message != "" && fromButton) MessageBox.Show(message, "Tru", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                // A run already in progress is not started twice; the caller's pause image stays.
                if (bgw_moveFilesInOrganizer.IsBusy) return;

                disableDestinationRemove();
                showFileStatusLblAndProgress();
                loadCheckSumDict();
                // BackgroundWorker throws InvalidOperationException on CancelAsync unless
                // cancellation is enabled, and the pause click relies on it.
                bgw_moveFilesInOrganizer.WorkerSupportsCancellation = true;
                // The account control created here (on the UI thread, without workers) lends the
                // worker its photo-extension and GPS readers.
                bgw_moveFilesInOrganizer.RunWorkerAsync(new uc_OnlineAccount(this));
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Moves every photo of the source folders (and copies those downloaded from the accounts)
        /// into the destination: duplicates aside, dated photos into their month folder, undated
        /// ones into "Without Date", each with its LatLongDetails row. A free user stops at the quota.
        /// </summary>
        private void bgw_moveFilesInOrganizer_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                BackgroundWorker worker = (BackgroundWorker)sender;
                uc_OnlineAccount photoReader = (uc_OnlineAccount)e.Argument;
                string email = StatsConst.Organizer_UserEmail;
                string destination = StatsConst.UserSelectedDestinationFolder_path;
                // Read once, then raised for each file organized, so the quota check counts this
                // run's files without querying the database each time.
                int organizedCount = StatsConst.CurrentPhotoOrganizedCountInMainDB();
                // Once set, the source loop skips every later source too, so a cancel or a spent
                // quota ends the whole run, not one source.
                bool stopped = false;

                DataTable dtSources = pbmSqliteHelper.readerQuery("select * from FolderAccountDetails where appUserEmail=@email", new SQLiteParameter("@email", email));
                foreach (DataRow source in dtSources.Rows)
                {
                    // Downloaded account photos are copied, so the account's next refresh finds them in place.
                    bool isAccount = source["added_type"].ToString() != "folder";
                    // For example, a Flickr account with user_id 123 reads from
                    // Organizer_MasterFolder + "Flickr\123"; any account type other than FLICKR
                    // maps to the Smugmug folder.
                    string sourcePath = isAccount
                        ? StatsConst.Organizer_MasterFolder + (source["account_type"].ToString().ToUpper() == "FLICKR" ? "Flickr\\" : "Smugmug\\") + source["user_id"].ToString()
                        : source["folderFullPath"].ToString();
                    // A source whose folder does not exist is skipped without notice.
                    if (stopped || !Directory.Exists(sourcePath)) continue;

                    foreach (string file in Traverse(sourcePath))
                    {
                        // The check comes before each file, so a cancel takes effect between
                        // files; e.Cancel tells RunWorkerCompleted the run was cancelled.
                        if (worker.CancellationPending) { e.Cancel = true; stopped = true; break; }
                        // Example: with freeUserQuota 500 and 499 organized, one more file goes
                        // through and the check at the next file stops the run. Other plans, or
                        // isApplyRestriction false, have no limit.
                        if (StatsConst.userCurrentPlan.ToUpper() == "FREE" && StatsConst.isApplyRestriction && organizedCount >= StatsConst.freeUserQuota) { stopped = true; break; }
                        try
                        {
                            // Files already inside the destination are skipped, so a destination
                            // inside a source is not organized again. Non-photo extensions and
                            // locked files are left where they are.
                            if (isUnderDestination(file) || !photoReader.isExtensionPhoto(Path.GetExtension(file)) || IsFileLocked(file)) continue;
                            updateTextOfFileStatus(source["folderOrUser_name"].ToString(), file);

                            // The MD5 of the whole content, as 32 hex digits once BitConverter's
                            // dashes are removed; the same content in two places gives the same
                            // key.
                            string checksum;
                            using (MD5 md5 = MD5.Create())
                            using (FileStream fs = File.OpenRead(file))
                                checksum = BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "");
                            int isMoved;
                            // A value of 1 means this content was already moved. Folder duplicates
                            // go to Duplicates when moveDuplicates is on, while account duplicates
                            // stay put; neither gets new rows.
                            if (StatsConst.dict_checksum.TryGetValue(checksum, out isMoved) && isMoved == 1)
                            {
                                if (StatsConst.moveDuplicates && !isAccount) moveWithoutOverwrite(file, Path.Combine(destination, "Duplicates"), false);
                                continue;
                            }
                            // A value of 0 means seen but not moved, for example an undated file
                            // while handleWODateFiles is off. The dupliCheck row is therefore
                            // written only the first time a checksum is met.
                            if (!StatsConst.dict_checksum.ContainsKey(checksum))
                            {
                                pbmSqliteHelper.insertDeleteUpdateQuery("insert into dupliCheck (loginEmail, filePath, destinationPath, checksum, isMoved) values (@email, @file, @destination, @checksum, 0)",
                                    new SQLiteParameter("@email", email), new SQLiteParameter("@file", file), new SQLiteParameter("@destination", destination), new SQLiteParameter("@checksum", checksum));
                                StatsConst.dict_checksum[checksum] = 0;
                            }

                            // The date and GPS are read as uc_OnlineAccount's import reads them.
                            double[] latLon = photoReader.GetLatLongFromImage(file);
                            // Nullable<DateTime>.ToString() gives "" when there is no value, which
                            // is what the test below relies on.
                            string dateTime_str = new ExifMetaInfo(new Uri(file)).DateImageTaken.ToString();
                            string targetFolder, imgDate = "";
                            DateTime taken = DateTime.MinValue;
                            // Undated photos go to "Without Date" only when handleWODateFiles is
                            // set; otherwise the file stays in place with its dupliCheck row at 0.
                            if (dateTime_str != "")
                            {
                                // The text is parsed back under the same current culture that
                                // formatted it.
                                taken = Convert.ToDateTime(dateTime_str);
                                imgDate = taken.ToString("yyyy-MM-dd");
                                // Example: taken 2015-03-07 gives "03 2015" with
                                // folderNumberFormatM, otherwise GetMonthName(3) + " 2015".
                                string monthFolder = (StatsConst.folderNumberFormatM ? taken.Month.ToString("00") : StatsConst.GetMonthName(taken.Month)) + " " + taken.Year;
                                // folderFormat nests the month folder under a year folder
                                // (destination\2015\03 2015) instead of destination\03 2015.
                                targetFolder = StatsConst.folderFormat ? Path.Combine(destination, taken.Year.ToString(), monthFolder) : Path.Combine(destination, monthFolder);
                            }
                            else if (StatsConst.handleWODateFiles)
                                targetFolder = Path.Combine(destination, "Without Date");
                            else
                                continue;

                            // The nearest city of addressDatabase within 50 km.
                            string lat = "", lon = "", city = "", country = "";
                            if (latLon != null)
                            {
                                // InvariantCulture keeps a dot as the decimal mark in the stored
                                // text whatever the user's locale.
                                lat = latLon[0].ToString(CultureInfo.InvariantCulture);
                                lon = latLon[1].ToString(CultureInfo.InvariantCulture);
                                GeoCoordinate photoPlace = new GeoCoordinate(latLon[0], latLon[1]);
                                // Starting at 50 means only a city strictly closer than 50 km is
                                // taken; with none, city and country stay "".
                                double nearestKm = 50;
                                // Only cities within one degree of latitude (about 111 km) are
                                // fetched to cut the rows; longitude is not filtered, so the
                                // distance test decides.
                                DataTable dtCities = pbmSqliteHelper.readerQuery("select City,Country,Lat,Lon from addressDatabase where Lat is not null and ABS(Lat - @lat) < 1", new SQLiteParameter("@lat", latLon[0]));
                                foreach (DataRow c in dtCities.Rows)
                                {
                                    // GetDistanceTo returns metres, hence the /1000: 12,345 m
                                    // becomes 12.345 km.
                                    double km = photoPlace.GetDistanceTo(new GeoCoordinate(Convert.ToDouble(c["Lat"]), Convert.ToDouble(c["Lon"]))) / 1000;
                                    if (km < nearestKm) { nearestKm = km; city = c["City"].ToString(); country = c["Country"].ToString(); }
                                }
                            }

                            // The file moves before any rows are written; account photos are
                            // copied, so their download folder keeps them.
                            string newPath = moveWithoutOverwrite(file, targetFolder, isAccount);

                            // An account photo keeps the row its import wrote; others get a new one.
                            SQLiteParameter[] ps = { new SQLiteParameter("@file", file), new SQLiteParameter("@lat", lat), new SQLiteParameter("@lon", lon), new SQLiteParameter("@date", imgDate),
                                new SQLiteParameter("@city", city), new SQLiteParameter("@country", country), new SQLiteParameter("@source", sourcePath),
                                new SQLiteParameter("@account", isAccount ? source["user_id"].ToString() : ""), new SQLiteParameter("@email", email), new SQLiteParameter("@destination", destination) };
                            // When the update changes no row, the same parameters insert one. The
                            // update leaves sourceAccount_id unset, so an account photo keeps the
                            // value its import wrote.
                            if (pbmSqliteHelper.insertDeleteUpdateQuery("update LatLongDetails set Lat=@lat, Lon=@lon, Img_Date=@date, City=@city, State='', Country=@country, sourceFolderFullPath=@source, " +
                                "appUserEmail=@email, Organized=1, DestinationFolder=@destination, folderOrAccountRemoved=0 where FileName=@file", ps) == 0)
                                pbmSqliteHelper.insertDeleteUpdateQuery("insert into LatLongDetails (FileName, Lat, Lon, Img_Date, City, State, Country, sourceFolderFullPath, sourceAccount_id, appUserEmail, Organized, DestinationFolder, folderOrAccountRemoved) " +
                                    "values (@file, @lat, @lon, @date, @city, '', @country, @source, @account, @email, 1, @destination, 0)", ps);
                            // The rows above are keyed by the old path, so this runs only after
                            // them.
                            updateFileNameAfterMove(file, newPath);
                            updateChecksumContent(checksum, email, destination);
                            // Set to 1 at once, so a second copy of the same content later in this
                            // run is treated as a duplicate.
                            StatsConst.dict_checksum[checksum] = 1;
                            // This keeps the quota check at the top of the file loop up to date.
                            organizedCount++;

                            // The date and place folders of the photo pages.
                            if (imgDate != "") keepOrganizedFoldersInDB(taken.Year.ToString(), StatsConst.GetMonthName(taken.Month), email, taken.Year + " " + StatsConst.GetMonthName(taken.Month));
                            // Place folders pass empty year and month, which
                            // keepOrganizedFoldersInDB stores as NULL.
                            if (city != "") keepOrganizedFoldersInDB("", "", email, city);

                            // The not-exists guard adds each target folder once, so a thousand
                            // photos of one month give one foldersToUpload row.
                            pbmSqliteHelper.insertDeleteUpdateQuery("insert into foldersToUpload (folderName, folderFullPath) select @name, @path where not exists (select 1 from foldersToUpload where folderFullPath=@path)",
                                new SQLiteParameter("@name", Path.GetFileName(targetFolder)), new SQLiteParameter("@path", targetFolder));
                        }
                        catch (Exception ex)
                        {
                            // A failing file is reported when enabled, and the loop goes on with
                            // the next.
                            if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
                        }
                    }
                }

                // The server learns the organized count, and the banner shows when the quota is spent.
                StatsConst.getFlickrSmugmugOrganizerCount();
                // Run again with the final count; its result is not used here.
                performQuotaFunc("organize");
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        private void bgw_moveFilesInOrganizer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                hideFileStatusLblAndProgress();
                enableDestinationRemove();
                // The button returns to organize whether the run finished, was cancelled or
                // stopped at the quota.
                btn_StartOrganize.Source = new BitmapImage(new Uri(organizeButtonUri));

                // The count is read again from the database rather than taken from the worker.
                int countOrgFiles = StatsConst.CurrentPhotoOrganizedCountInMainDB();
                pbmSqliteHelper.insertDeleteUpdateQuery("update orgCountTable set count=@count where loginEmail=@email", new SQLiteParameter("@count", countOrgFiles), new SQLiteParameter("@email", StatsConst.Organizer_UserEmail));
                getAndShowTotalCount();
                GetAllPhotosCountOfDestinationFolder();

                // The Photos page, when it shows, is loaded again as its tab loads it, headers and
                // side panels together; otherwise the tab loads the new photos when it opens.
                if (grid_AllPhotosHome.Visibility == Visibility.Visible) img_PhotoMenu_MouseLeftButtonDown(this, null);
                // Every organizer run, whether it ended normally or was stopped, is followed by
                // this upload step.
                StartFuncForUploadThings();
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>Moves (or copies) the file into the folder under a free name and returns its new path.</summary>
        private string moveWithoutOverwrite(string file, string folder, bool copy)
        {
            // CreateDirectory does nothing for an existing folder and creates nested Year\Month
            // folders in one call.
            Directory.CreateDirectory(folder);
            string target = Path.Combine(folder, Path.GetFileName(file));
            // Example: when photo.jpg exists, the loop tries photo (1).jpg, then photo (2).jpg,
            // until a name is free.
            for (int i = 1; File.Exists(target); i++)
                target = Path.Combine(folder, Path.GetFileNameWithoutExtension(file) + " (" + i + ")" + Path.GetExtension(file));
            if (copy) File.Copy(file, target); else File.Move(file, target);
            return target;
        }

        private bool isUnderDestination(string file)
        {
            // The separator is trimmed and added back, so D:\Photos does not match
            // D:\Photos2\a.jpg; case is ignored, as in Windows paths.
            return file.StartsWith(StatsConst.UserSelectedDestinationFolder_path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// One OrganizedFolders row per date ("2015 Mar") or place (a city, year and month NULL).
        /// </summary>
        public void keepOrganizedFoldersInDB(string year, string month, string loginEmail, string folderName)
        {
            try
            {
                // nullif stores an empty year or month as NULL, and the not-exists guard keeps one
                // row per folder name and user, however many photos share it.
                pbmSqliteHelper.insertDeleteUpdateQuery("insert into OrganizedFolders (folderName, year, month, appUserEmail) select @folderName, nullif(@year, ''), nullif(@month, ''), @email " +
                    "where not exists (select 1 from OrganizedFolders where folderName=@folderName and appUserEmail=@email)",
                    new SQLiteParameter("@folderName", folderName), new SQLiteParameter("@year", year), new SQLiteParameter("@month", month), new SQLiteParameter("@email", loginEmail));
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        #endregion

        #region New files in a source folder

        /// <summary>Finds files in the source folders that the organizer has not seen yet.</summary>
        private void bgw_checkModifiedDirectory_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Only folder sources are scanned; accounts are not checked here.
                DataTable dt = pbmSqliteHelper.readerQuery("select folderFullPath from FolderAccountDetails where added_type='folder' and appUserEmail=@email", new SQLiteParameter("@email", StatsConst.Organizer_UserEmail));
                foreach (DataRow row in dt.Rows)
                {
                    foreach (string file in Traverse(row["folderFullPath"].ToString()))
                    {
                        // A path with no dupliCheck row counts as new; the first one found ends
                        // the scan with "changed", so the scan never goes past it.
                        if (!isUnderDestination(file) && pbmSqliteHelper.scalarQuery("select id from dupliCheck where filePath=@file and loginEmail=@email",
                            new SQLiteParameter("@file", file), new SQLiteParameter("@email", StatsConst.Organizer_UserEmail)) == null)
                        {
                            e.Result = "changed";
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        private void bgw_checkModifiedDirectory_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Started from a watcher's thread, so the button is reached through the Dispatcher.
                if ("changed".Equals(e.Result))
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // A run starts only when idle; a running organizer keeps its pause image
                        // and is left alone.
                        if (btn_StartOrganize.Source.ToString() == organizeButtonUri)
                        {
                            btn_StartOrganize.Source = new BitmapImage(new Uri(pauseButtonUri));
                            // fromButton stays false, so missing settings reset the button without
                            // a message box.
                            startUploader();
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        #endregion
    }
}
