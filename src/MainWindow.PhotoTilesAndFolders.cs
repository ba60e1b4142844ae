/*
 * Pages an in-memory photo list into a bound collection, builds the tile panels that group photos
 * by date, by place and by custom folder from SQLite tables, and handles choosing a source folder,
 * a destination folder and an upload account. Database reads go through pbmSqliteHelper on the
 * calling thread, while every change to controls is marshalled with Dispatcher.Invoke, which
 * blocks until the UI thread has run it. Paging state lives in StatsConst:
 * btn_addPhotoFolder_Click sets total_page and resets currentPageIndex, and the page loaders then
 * slice list by items_per_page. The tile builders that take lock(this) cannot clear and refill
 * their panels at the same time as one another. Per-user queries filter on
 * StatsConst.Organizer_UserEmail with single quotes doubled, and most failures are swallowed or
 * shown only when StatsConst.showExceptionMessage is set.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Data;
using System.Data.SQLite;
using ExifLib;
using System.Device.Location;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using FlickrNet;
namespace Organizer
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Rebuilds list_local with the slice of list for StatsConst.currentPageIndex, treating
        /// that index as zero-based, and rebinds it as the window's DataContext.
        /// </summary>
        public void loadPhotosIntoLocalList_Nextpage()
        {
            try
            {
                // The whole rebuild runs on the UI thread, because list_local is bound to the view
                // and must be changed on the thread that owns it.
                Dispatcher.Invoke(new Action(() =>
                {
                    list_local.Clear();
                    // On the last page only the leftover items are taken. For example, with 25
                    // items, 10 per page and total_page 3, index 2 gives k = 25 - 20 = 5, so items
                    // 20 to 24 are added.
                    if (StatsConst.currentPageIndex == (StatsConst.total_page - 1))
                    {
                        int k = list.Count - (StatsConst.currentPageIndex * StatsConst.items_per_page);

                        for (int j = (StatsConst.currentPageIndex) * StatsConst.items_per_page; (j) < (((StatsConst.currentPageIndex) * StatsConst.items_per_page) + k); j++)
                        {
                            list_local.Add(list[j]);
                        }
                        // DataContext is set only after the collection is filled, so the view
                        // binds to the finished page.
                        this.DataContext = list_local;
                    }
                    else
                    {
                        // Every other page takes a full items_per_page block. For example, index 1
                        // with 10 per page adds items 10 to 19, and any index past the end of list
                        // throws, which the outer catch handles.
                        for (int j = (StatsConst.currentPageIndex) * StatsConst.items_per_page; (j) < (StatsConst.items_per_page * ((StatsConst.currentPageIndex) + 1)); j++)
                        {
                            list_local.Add(list[j]);
                        }
                        this.DataContext = list_local;
                    }
                }));
            }
            catch (Exception Ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(Ex.ToString());
            }
        }
        /// <summary>
        /// Jumps to the final page by setting currentPageIndex to total_page and filling list_local
        /// from one of three cases chosen by comparing t, the start offset for that index, with
        /// list.Count.
        /// </summary>
        private void btn_LastPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {

                    // The index already equal to total_page means the last page is showing, so the
                    // method reports this and leaves list_local as it is.
                    if (StatsConst.currentPageIndex == StatsConst.total_page)
                    {
                        MessageBox.Show("You are on Last page.", "Organizer", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    list_local.Clear();
                    StatsConst.currentPageIndex = StatsConst.total_page;
                    // With 25 items and 10 per page, total_page is 3, so t is 30 here, which
                    // selects the t > list.Count case below.
                    int t = (StatsConst.currentPageIndex) * StatsConst.items_per_page;
                    // This case is reached only when total_page is smaller than list.Count /
                    // items_per_page. For example, total_page 2 with 25 items gives t = 20 and k =
                    // 5, so items 20 to 24 are shown.
                    if (t < list.Count)
                    {
                        list_local.Clear();
                        int k = list.Count - (StatsConst.currentPageIndex) * StatsConst.items_per_page;
                        for (int j = (StatsConst.currentPageIndex) * StatsConst.items_per_page; (j) < ((StatsConst.currentPageIndex) * StatsConst.items_per_page + k); j++)
                        {
                            list_local.Add(list[j]);
                        }
                        // The label shows currentPageIndex as stored, so after this jump it reads
                        // "Page 3 of 3" when total_page is 3.
                        txb_showingPage.Text = "Page  " + (StatsConst.currentPageIndex) + " of " + StatsConst.total_page.ToString();
                        this.DataContext = list_local;
                    }
                    else if (t > list.Count)
                    {
                        list_local.Clear();
                        // This case steps back one page to find the start. With 25 items, 10 per
                        // page and index 3, j = 25 - 20 = 5, so k runs from 20 to 24.
                        int j = list.Count - (StatsConst.currentPageIndex - 1) * StatsConst.items_per_page;
                        for (int k = (StatsConst.currentPageIndex - 1) * StatsConst.items_per_page; (k) < ((StatsConst.currentPageIndex - 1) * StatsConst.items_per_page + j); k++)
                        {
                            list_local.Add(list[k]);
                        }
                        txb_showingPage.Text = "Page  " + (StatsConst.currentPageIndex) + " of " + StatsConst.total_page.ToString();
                        this.DataContext = list_local;
                    }
                    else if (t == list.Count)
                    {
                        list_local.Clear();
                        // When t equals the count exactly, for example 30 items with index 3, the
                        // previous block is a full page: j = 30 - 20 = 10, so items 20 to 29 are
                        // shown.
                        int j = list.Count - (StatsConst.currentPageIndex - 1) * StatsConst.items_per_page;
                        for (int k = (StatsConst.currentPageIndex - 1) * StatsConst.items_per_page; (k) < ((StatsConst.currentPageIndex - 1) * StatsConst.items_per_page + j); k++)
                        {
                            list_local.Add(list[k]);
                        }
                        txb_showingPage.Text = "Page  " + (StatsConst.currentPageIndex) + " of " + StatsConst.total_page.ToString();
                        this.DataContext = list_local;
                    }
                }));
            }
            catch (Exception Ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(Ex.ToString());
            }
        }

        /// <summary>
        /// Opens the clicked photo in a modal PhotoViewer, after queuing a usage log entry.
        /// </summary>
        private void img_Selected_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The log entry is written only when the worker is idle, so a click made while an
                // earlier entry is still being written is not logged.
                if (!bgw_putIntoLogEntries.IsBusy)
                    bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " photo open clicked " + DateTime.Now);

                // The click source must be an Image whose DataContext is a PhotoViewModel; any
                // other source makes the cast throw, and the catch below handles it.
                System.Windows.Controls.Image clickedImage = (System.Windows.Controls.Image)e.OriginalSource;
                PhotoViewModel photoViewmodelOBJ = ((PhotoViewModel)clickedImage.DataContext);
                string fileName = photoViewmodelOBJ.MediaUrl;

                // ShowDialog blocks this handler until the viewer closes, and the viewer gets this
                // window so it can call back into it.
                var PhotoViewerOBJ = new PhotoViewer(fileName, this);
                PhotoViewerOBJ.ShowDialog();

            }
            catch (Exception Ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(Ex.ToString());
            }
        }
        /// <summary>
        /// Opens the account dialog modally, and any exception is discarded without a message.
        /// </summary>
        private void img_ChooseAccount_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                AddNewAct objAddNewAct = new AddNewAct(this);
                objAddNewAct.ShowDialog();
            }
            catch (Exception ex)
            {
            }
        }
        #region large files logic
        /// <summary>
        /// Clears the custom-folder panel, reads every row of customFolders, collects the
        /// comma-separated city names into a local collection, converts each row's dates, and sets
        /// the header visibility from the row count.
        /// </summary>
        public void getAndShowCustomFolders(System.Collections.Specialized.StringCollection cityNames, DateTime startDate, DateTime endDate)
        {
            DataTable dt_cst = new DataTable();
            System.Collections.Specialized.StringCollection customCityNames = new System.Collections.Specialized.StringCollection();
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    // The panel is cleared and countUC_custom reset before the rows are read, so a
                    // failed query leaves the panel empty.
                    wrapPanel_ByCustom.Children.Clear();

                    StatsConst.countUC_custom = 0;
                    string selQuery = "Select folder_viewName,cityNames,startDate,endDate,photoCount from customFolders";
                    dt_cst = pbmSqliteHelper.readerQuery(selQuery);

                    for (int i = 0; i < dt_cst.Rows.Count; i++)
                    {
                        try
                        {
                            // Only values holding a comma are split. A single-city value adds
                            // nothing to customCityNames, and "A,B" adds "A" and "B" without
                            // trimming spaces.
                            if (dt_cst.Rows[i]["cityNames"].ToString().Contains(','))
                            {
                                //citynames contains multiple
                                int cnt = dt_cst.Rows[i]["cityNames"].ToString().Split(',').Length;
                                for (int jj = 0; jj < cnt; jj++)
                                {
                                    try
                                    {
                                        string current = dt_cst.Rows[i]["cityNames"].ToString().Split(',')[jj];

                                        customCityNames.Add(current);
                                    }
                                    catch (Exception ex)
                                    {
                                        if (StatsConst.showExceptionMessage)
                                            MessageBox.Show(ex.ToString());
                                    }
                                }
                            }
                            // The dates are converted after the city names are added, so a row
                            // with a date that cannot be parsed still contributes its cities
                            // before the empty catch skips the rest of the row.
                            DateTime _startDate = Convert.ToDateTime(dt_cst.Rows[i]["startDate"]);
                            DateTime _endDate = Convert.ToDateTime(dt_cst.Rows[i]["endDate"]);
                        }
                        catch (Exception Ex)
                        {
                        }
                    }

                    // This compares the row count's text with "0", so the header is collapsed
                    // exactly when customFolders has no rows.
                    if (dt_cst.Rows.Count.ToString() == "0")
                    {
                        lbl_ByCustomHeader.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        lbl_ByCustomHeader.Visibility = System.Windows.Visibility.Visible;
                    }

                }));

            }
            catch (Exception Ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(Ex.ToString());
            }
        }
        /// <summary>
        /// Rebuilds the custom-folder panel with one tile per customFolders row, each tile carrying
        /// the number of files found under that folder on disk.
        /// </summary>
        public void photosHome_getCustomFolders()
        {
            DataTable dt_cst = new DataTable();
            try
            {
                // The lock keeps this rebuild from overlapping the other tile builders that also
                // lock this window. The query and the panel work both run inside the UI-thread
                // delegate.
                lock (this)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        wrapPanel_ByCustom.Children.Clear();

                        string selQuery = "Select folder_viewName,cityNames,startDate,endDate,photoCount from customFolders";
                        dt_cst = pbmSqliteHelper.readerQuery(selQuery);

                        if (dt_cst.Rows.Count > 0)
                        {
                            for (int i = 0; i < dt_cst.Rows.Count; i++)
                            {
                                try
                                {
                                    // Files are counted recursively under the master folder's
                                    // "Custom folders" subfolder named by folder_viewName. If that
                                    // directory is missing, GetFiles throws and the empty catch
                                    // skips the tile for that row only.
                                    string[] customFolderFiles = Directory.GetFiles(StatsConst.Organizer_MasterFolder + "Custom folders\\" + dt_cst.Rows[i]["folder_viewName"].ToString(), "*", SearchOption.AllDirectories);
                                    ucAllPhotosHome ucAllPhotosHomeOBJ;
                                        // The "By Custom" mode text and the file count decide what
                                        // the tile shows. The margin leaves a 3-pixel gap to the
                                        // left and below.
                                        ucAllPhotosHomeOBJ = new ucAllPhotosHome(dt_cst.Rows[i]["folder_viewName"].ToString(), this, "By Custom",customFolderFiles.Length);
                                        ucAllPhotosHomeOBJ.Margin = new Thickness(3, 0, 0, 3);

                                        wrapPanel_ByCustom.Children.Add(ucAllPhotosHomeOBJ);

                                }
                                catch (Exception Ex)
                                {
                                }
                            }
                        }


                        // The header follows the database row count, not the number of tiles
                        // added, so it stays visible even when every folder's directory was
                        // missing.
                        if (dt_cst.Rows.Count.ToString() == "0")
                        {
                            lbl_ByCustomHeader.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            lbl_ByCustomHeader.Visibility = System.Windows.Visibility.Visible;
                        }

                    }));
                }
            }
            catch (Exception Ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(Ex.ToString());
            }
        }
        #endregion
        #region Show By Date
        /// <summary>
        /// Rebuilds the by-date panel with one tile per OrganizedFolders row that has a year,
        /// reading the table on the calling thread and adding each tile through the UI dispatcher.
        /// </summary>
        public void photosHome_getYearsAndMonths()
        {
            try
            {
                lock (this)
                {
                    StatsConst.countUC_date = 0;
                    DataTable tb_DisYear = new DataTable();
                    // A non-null year marks a date folder. Place folders are the rows with a null
                    // year, which photosHome_getCityFolders reads.
                    string selQueryMonth = "select folderName,year,month from OrganizedFolders where year is not null";
                    tb_DisYear = pbmSqliteHelper.readerQuery(selQueryMonth);

                    // The panel is cleared in its own dispatcher call before the loop, so tiles
                    // from an earlier run are removed even if the loop adds nothing.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        wrapPanel_ByDate.Children.Clear();
                    }));

                    for (int i = 0; i < tb_DisYear.Rows.Count; i++)
                    {
                        try
                        {
                            // The lambda captures the loop variable i. This is correct only
                            // because Invoke runs the delegate before returning, so i still holds
                            // this row's index when it is read.
                            Dispatcher.Invoke(new Action(() =>
                            {

                                ucAllPhotosHome ucAllPhotosHomeOBJ = new ucAllPhotosHome(tb_DisYear.Rows[i]["month"].ToString(), tb_DisYear.Rows[i]["year"].ToString(), this, "By Date");
                                ucAllPhotosHomeOBJ.Margin = new Thickness(3, 0, 0, 3);

                                wrapPanel_ByDate.Children.Add(ucAllPhotosHomeOBJ);
                            }));

                        }
                        catch (Exception Ex)
                        {
                        }
                    }

                    // The header is collapsed exactly when the query returned no rows.
                    if (tb_DisYear.Rows.Count.ToString() == "0")
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            lbl_ByDateHeader.Visibility = System.Windows.Visibility.Collapsed;
                        }));
                    }
                    else
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            lbl_ByDateHeader.Visibility = System.Windows.Visibility.Visible;
                        }));

                    }
                }
            }
            catch (Exception Ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(Ex.ToString());
            }
        }

        /// <summary>
        /// Fills OrganizedFolders with one date folder per distinct year and month found in
        /// LatLongDetails for the current user, using getDistinct_Year and then getMonthsByYear for
        /// each year.
        /// </summary>
        public void photosHome_getYearsAndMonths_InsertSeperate()
        {
            try
            {
                StatsConst.countUC_date = 0;
                DataTable dt_years = new DataTable();
                // Each row holds a four-character year from strftime('%Y'), and Convert.ToInt32
                // turns it into the int that getMonthsByYear expects.
                dt_years = getDistinct_Year();
                for (int i = 0; i < dt_years.Rows.Count; i++)
                {
                    try
                    {
                        DataTable dt_month = new DataTable();
                        // A failure while reading one year skips only that year's months, and the
                        // outer loop goes on with the next year.
                        dt_month = getMonthsByYear(Convert.ToInt32(dt_years.Rows[i]["year"]));
                        for (int j = 0; j < dt_month.Rows.Count; j++)
                        {
                            try
                            {
                                // strftime('%m') yields two-digit text such as "03", which
                                // Convert.ToInt32 turns into 3 before it is mapped to a month
                                // name.
                                string monthName = StatsConst.GetMonthName(Convert.ToInt32(dt_month.Rows[j]["month"]));

                                // The console line puts the month first, while the name passed
                                // below puts the year first, for example "<year> <monthName>".
                                string getfolderName = monthName + " " + dt_years.Rows[i]["year"].ToString();
                                System.Console.WriteLine(getfolderName);

                                // The arguments are the year text, the month name, the user email,
                                // and the combined year-then-month folder name. A failure here
                                // skips only this month.
                                keepOrganizedFoldersInDB(dt_years.Rows[i]["year"].ToString(), monthName, StatsConst.Organizer_UserEmail, (dt_years.Rows[i]["year"].ToString() + " " + monthName));
                            }
                            catch (Exception Ex)
                            {
                            }
                        }



                    }
                    catch (Exception Ex)
                    {
                    }
                }
            }
            catch (Exception Ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(Ex.ToString());
            }
        }


        #endregion
        #region Show By City
        /// <summary>
        /// Rebuilds the by-place panel from OrganizedFolders rows that have no year, adding one "By
        /// Place" tile per folder name.
        /// </summary>
        public void photosHome_getCityFolders()
        {
            try
            {
                lock (this)
                {
                    // Both the place and custom counters are reset here, before any tile is built.
                    StatsConst.countUC_place = 0;
                    StatsConst.countUC_custom = 0;
                    DataTable dt = new DataTable();

                    // Rows with a null year are places, and rows with a year are the date folders
                    // read in photosHome_getYearsAndMonths.
                    string selQuery = "select folderName from OrganizedFolders where year is null";
                    dt = pbmSqliteHelper.readerQuery(selQuery);

                    Dispatcher.Invoke(new Action(() =>
                    {
                        wrapPanel_ByPlace.Children.Clear();
                    }));

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        try
                        {
                            // The city is copied into a local before the dispatcher call, so the
                            // lambda captures this row's value rather than the loop index.
                            string city = dt.Rows[i]["folderName"].ToString();
                            Console.WriteLine(city);
                            // Each tile is created on the UI thread, because WPF controls belong
                            // to the thread that created them and the panel owns its children.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                ucAllPhotosHome ucAllPhotosHomeOBJ = new ucAllPhotosHome(city, this, "By Place");
                                ucAllPhotosHomeOBJ.Margin = new Thickness(3, 0, 0, 3);
                                wrapPanel_ByPlace.Children.Add(ucAllPhotosHomeOBJ);
                            }));
                        }
                        catch (Exception Ex)
                        {
                            if (StatsConst.showExceptionMessage)
                                MessageBox.Show(Ex.ToString());
                        }
                    }

                    // The header is collapsed exactly when no place rows were found.
                    if (dt.Rows.Count.ToString() == "0")
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            lbl_ByPlaceHeader.Visibility = System.Windows.Visibility.Collapsed;
                        }));

                    }
                    else
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            lbl_ByPlaceHeader.Visibility = System.Windows.Visibility.Visible;
                        }));

                    }
                }
            }
            catch (Exception Ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(Ex.ToString());
            }
        }
        /// <summary>
        /// Builds the by-place panel from the distinct non-empty cities in LatLongDetails. It then
        /// adds an "unresolved" tile when located photos have no city, and a "noexif" tile when
        /// photos have no latitude.
        /// </summary>
        public void photosHome_getCity()
        {
            try
            {
                lock (this)
                {
                    StatsConst.countUC_place = 0;
                    StatsConst.countUC_custom = 0;
                    DataTable dt = new DataTable();

                    // getDistinct_City returns an empty table on failure, so the loop adds nothing
                    // and the header is collapsed.
                    dt = getDistinct_City();

                    Dispatcher.Invoke(new Action(() =>
                    {
                        wrapPanel_ByPlace.Children.Clear();
                    }));

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        try
                        {
                            // The column is read as "city" because getDistinct_City aliases City
                            // to that name.
                            string city = dt.Rows[i]["city"].ToString();
                            Console.WriteLine(city);

                            Dispatcher.Invoke(new Action(() =>
                            {
                                ucAllPhotosHome ucAllPhotosHomeOBJ = new ucAllPhotosHome(city, this, "By Place");
                                ucAllPhotosHomeOBJ.Margin = new Thickness(3, 0, 0, 3);
                                wrapPanel_ByPlace.Children.Add(ucAllPhotosHomeOBJ);
                            }));
                        }
                        catch (Exception Ex)
                        {
                            if (StatsConst.showExceptionMessage)
                                MessageBox.Show(Ex.ToString());
                        }
                    }

                    // This visibility is only provisional: each special tile added below sets the
                    // header visible again, even when no city rows exist.
                    if (dt.Rows.Count.ToString() == "0")
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            lbl_ByPlaceHeader.Visibility = System.Windows.Visibility.Collapsed;
                        }));

                    }
                    else
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            lbl_ByPlaceHeader.Visibility = System.Windows.Visibility.Visible;
                        }));

                    }

                    // A count above zero means some rows have a latitude but an empty City. A
                    // failed count returns 0, so no tile is added.
                    int resp = GetCityNullFiles();
                    if (resp > 0)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            lbl_ByPlaceHeader.Visibility = System.Windows.Visibility.Visible;

                            // The literal "unresolved" is passed as the city name, and the tile is
                            // appended after the sorted city tiles.
                            ucAllPhotosHome ucAllPhotosHomeOBJ = new ucAllPhotosHome("unresolved", this, "By Place");
                            ucAllPhotosHomeOBJ.Margin = new Thickness(3, 0, 0, 3);

                            wrapPanel_ByPlace.Children.Add(ucAllPhotosHomeOBJ);
                        }));
                    }

                    // Rows whose Lat is the empty string, rather than NULL, are counted here, and
                    // they get the "noexif" tile.
                    int resp_1 = GetFilesLatLonNull();
                    if (resp_1 > 0)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            lbl_ByPlaceHeader.Visibility = System.Windows.Visibility.Visible;

                            ucAllPhotosHome ucAllPhotosHomeOBJ = new ucAllPhotosHome("noexif", this, "By Place");
                            ucAllPhotosHomeOBJ.Margin = new Thickness(3, 0, 0, 3);

                            wrapPanel_ByPlace.Children.Add(ucAllPhotosHomeOBJ);
                        }));
                    }
                }
            }
            catch (Exception Ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(Ex.ToString());
            }
        }
        #endregion
        /// <summary>
        /// Counts the current user's LatLongDetails rows whose Img_Date is the empty string. A NULL
        /// date does not match.
        /// </summary>
        public int GetWithOutDateFiles()
        {
            DataTable dt = new DataTable();
            try
            {

                // Doubling single quotes keeps an email that contains an apostrophe inside the SQL
                // string literal.
                string selQuery = "select FileName from LatLongDetails where Img_Date='' and appUserEmail='" + StatsConst.Organizer_UserEmail.Replace("'", "''") + "'";
                dt = pbmSqliteHelper.readerQuery(selQuery);

                return dt.Rows.Count;
            }
            catch (Exception Ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(Ex.ToString());

                // dt is still the empty table created before the try unless readerQuery returned,
                // so a failed query yields 0.
                return dt.Rows.Count;
            }
        }
        /// <summary>
        /// Counts located photos with no resolved city, meaning Lat is not NULL and City is empty.
        /// It returns 0 without a message on failure.
        /// </summary>
        public int GetCityNullFiles()
        {
            DataTable dt = new DataTable();
            try
            {

                string selQuery = "Select FileName from LatLongDetails where Lat is not null and City='' and appUserEmail='" + StatsConst.Organizer_UserEmail.Replace("'", "''") + "'";
                dt = pbmSqliteHelper.readerQuery(selQuery);

                return dt.Rows.Count;
            }
            catch (Exception Ex)
            {
                return dt.Rows.Count;
            }
        }
        /// <summary>
        /// Counts photos whose Lat is the empty string for the current user. It returns 0 on
        /// failure, and photosHome_getCity uses this count to decide whether to show the "noexif"
        /// tile.
        /// </summary>
        public int GetFilesLatLonNull()
        {
            DataTable dt = new DataTable();
            try
            {
                string selQuery = "Select FileName from LatLongDetails where Lat='' and appUserEmail='" + StatsConst.Organizer_UserEmail.Replace("'", "''") + "'";
                dt = pbmSqliteHelper.readerQuery(selQuery);

                return dt.Rows.Count;
            }
            catch (Exception Ex)
            {
                return dt.Rows.Count;
            }
        }
        /// <summary>
        /// Returns the current user's distinct non-empty cities sorted by name, in a column aliased
        /// "city". It returns an empty table on failure.
        /// </summary>
        public DataTable getDistinct_City()
        {
            DataTable dt = new DataTable();
            try
            {
                string selQuery = "Select DISTINCT City as city FROM LatLongDetails where city!='' and appUserEmail='" + StatsConst.Organizer_UserEmail.Replace("'", "''") + "' order by City";
                dt = pbmSqliteHelper.readerQuery(selQuery);

                return dt;
            }
            catch (Exception Ex)
            {
                return dt;
            }
        }
        /// <summary>
        /// Returns one row per distinct year in Img_Date for the current user, as strftime text in
        /// a column named "year". It returns an empty table on failure.
        /// </summary>
        public DataTable getDistinct_Year()
        {
            DataTable dt = new DataTable();
            try
            {
                // Only NULL dates are excluded. An empty or unparsable Img_Date makes strftime
                // return NULL, so such rows can produce a NULL year.
                string selQuery = "Select DISTINCT strftime('%Y',Img_Date) as year FROM LatLongDetails where  Img_Date is not null and appUserEmail='" + StatsConst.Organizer_UserEmail.Replace("'", "''") + "' order by Img_Date";
                dt = pbmSqliteHelper.readerQuery(selQuery);

                return dt;
            }
            catch (Exception Ex)
            {
                return dt;
            }
        }
        /// <summary>
        /// Returns the distinct two-digit month texts for the given year and the current user, in a
        /// column named "month".
        /// </summary>
        public DataTable getMonthsByYear(int year)
        {
            DataTable dt = new DataTable();
            try
            {

                // The year is compared as text with strftime's four-digit output, so the int is
                // concatenated without padding. This matches for any year from 1000 to 9999.
                string selQuery = "SELECT DISTINCT strftime('%m',Img_Date) as month FROM LatLongDetails where strftime('%Y', Img_Date) ='" + year + "' and appUserEmail='" + StatsConst.Organizer_UserEmail.Replace("'", "''") + "' order by Img_Date";
                dt = pbmSqliteHelper.readerQuery(selQuery);

                return dt;
            }
            catch (Exception Ex)
            {
                return dt;
            }
        }
        /// <summary>
        /// Opens the account dialog modally for this window, and any exception is discarded without
        /// a message.
        /// </summary>
        private void btn_ChooseAccount_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AddNewAct objAddNewAct = new AddNewAct(this);
                objAddNewAct.ShowDialog();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Lets the user choose a source folder, records it in the accounts table, and resets the
        /// paging state so that total_page matches the current list.
        /// </summary>
        private void btn_addPhotoFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog fbdialog = new System.Windows.Forms.FolderBrowserDialog();
                if (fbdialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The chosen path is stored in StatsConst before anything else, because the
                    // watcher, the database record and DirectorySelected below all take it from
                    // there.
                    StatsConst.Directory_ForMovingFiles = fbdialog.SelectedPath;

                    DirectoryInfo d = new DirectoryInfo(StatsConst.Directory_ForMovingFiles);

                    // The file watcher is created for the chosen path before the database insert
                    // is attempted.
                    CreateFileWatcher(fbdialog.SelectedPath);

                    // A false result covers both a failed insert and an already-added folder.
                    // Either way the method stops before the paging reset below.
                    if (StatsConst.addFolderAccountDetailsIntoDB("folder", d.Name, StatsConst.Directory_ForMovingFiles, "", "", "", "", ""))
                    {

                    }
                    else
                    {
                        MessageBox.Show("Problem adding this folder to Tru / This folder already added.", "Tru", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // The old items are cleared and the page index returns to 0, so the next page
                    // load starts from the first slice.
                    clrItems();

                    pageCollection.Clear();
                    list_local.Clear();
                    StatsConst.currentPageIndex = 0;

                    StatsConst.DirectorySelected = StatsConst.Directory_ForMovingFiles;

                    string[] s = Directory.GetFiles(StatsConst.Directory_ForMovingFiles, "*", System.IO.SearchOption.AllDirectories);
                    // total_page is the ceiling of list.Count / items_per_page. For example, 25
                    // items at 10 per page gives 2, the remainder 5 raises it to 3, and
                    // pageCollection becomes 1, 2, 3. An empty list gives 0 pages.
                    StatsConst.total_page = list.Count / StatsConst.items_per_page;
                    if (list.Count % StatsConst.items_per_page != 0)
                    {
                        StatsConst.total_page++;
                    }

                    for (int i = 1; i <= StatsConst.total_page; i++)
                    {
                        pageCollection.Add(i);
                    }
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Collapses the main grids and the photo grid and resets the top menu icons. Any exception
        /// is discarded.
        /// </summary>
        private void img_SaveToLocal_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                AllGridCoolapsed();
                grid_DisplayPhotos.Visibility = System.Windows.Visibility.Collapsed;
                TopMenuIcon_Non_Active();
            }
            catch (Exception Ex)
            {

            }
        }

        private void btn_SelectFolderToSave_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog fbdialog = new System.Windows.Forms.FolderBrowserDialog();
                if (fbdialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {

                }
            }
            catch (Exception Ex)
            {

            }
        }

        private void btn_startSaleToLocal_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {

                Dispatcher.Invoke(new Action(() =>
                {

                }));


            }
            catch (Exception Ex)
            {

            }
        }

        /// <summary>
        /// Renames the current user's LatLongDetails rows from fileName_Pre to fileName_Post after
        /// a file move, returning what insertDeleteUpdateQuery returns, or 0 if it throws.
        /// </summary>
        private int updateFileNameAfterMove(string fileName_Pre, string fileName_Post)
        {
            int resp = 0;
            try
            {

                // Quotes are doubled in both names and the email so that paths containing
                // apostrophes stay inside their literals.
                string query = "update LatLongDetails set FileName ='" + fileName_Post.Replace("'", "''") + "' where FileName='" + fileName_Pre.Replace("'", "''") + "' and appUserEmail='" + StatsConst.Organizer_UserEmail.Replace("'", "''") + "'";
                resp = pbmSqliteHelper.insertDeleteUpdateQuery(query);

                return resp;
            }
            catch (Exception ex)
            {
                return resp;
            }
        }

        /// <summary>
        /// Tries to open the file for writing while allowing others to read. Any IOException,
        /// including FileNotFoundException for a missing file, reports it as locked, and other
        /// exceptions propagate to the caller.
        /// </summary>
        private bool IsFileLocked(string filename)
        {

            FileInfo file = new FileInfo(filename);

            try
            {
                //If we can open file for writing then it's not locked
                using (File.Open(filename, FileMode.Open, FileAccess.Write, FileShare.Read))
                {
                }
            }
            catch (IOException)
            {
                //If we get an IOException, file is locked because
                //it is already open for reading and writing
                return true;
            }
            finally
            {
            }

            //file is not locked
            return false;
        }
        /// <summary>
        /// Reports a file as in use when it cannot be opened for reading with no sharing, which
        /// fails if any other handle is open.
        /// </summary>
        public bool CheckIfFileIsBeingUsed(string fileName)
        {
            try
            {
                using (System.IO.File.Open(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
                {
                }
            }
            catch (Exception ex)
            {
                // Every exception type lands here, so a missing file or denied access is also
                // reported as in use.
                return true;// "File is being used";
            }
            return false;// "File is not being used";

        }
        private void bgw_SaveToLocalMachine_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        /// <summary>
        /// Opens the account dialog only after a destination folder has been chosen, so that the
        /// account is always set up with a destination present.
        /// </summary>
        private void btn_ChooseAccount_Source_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty path is treated as no destination folder, which is the state the
                // destination folder handlers check.
                if (StatsConst.UserSelectedDestinationFolder_path == "")
                {
                    MessageBox.Show("Please select Destination folder", "", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                AddNewAct objAddNewAct = new AddNewAct(this);
                objAddNewAct.ShowDialog();
            }
            catch (Exception Ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(Ex.ToString());
            }
        }
        /// <summary>
        /// Lets the user pick a destination folder when none is set, shows and stores it, saves it
        /// to the database, and refreshes the count of photos organized there.
        /// </summary>
        private void btn_ChooseDestinationFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The non-short-circuit & evaluates both checks. The pick is refused only when
                // both the path and the name are already non-empty.
                if (StatsConst.UserSelectedDestinationFolder_path != "" & StatsConst.UserSelectedDestinationFolder_name != "")
                {
                    MessageBox.Show("Destination folder is already added.To change folder remove previous one.", "", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                System.Windows.Forms.FolderBrowserDialog fbdialog = new System.Windows.Forms.FolderBrowserDialog();
                if (fbdialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    DirectoryInfo d = new DirectoryInfo(fbdialog.SelectedPath);

                    lbl_DestinationFolderName.Content = d.Name;
                    lbl_DestinationFolderFullPath.Content = d.FullName;
                    // The StatsConst values must be set before the next call, because
                    // GetAllPhotosCountOfDestinationFolder filters its query by
                    // UserSelectedDestinationFolder_path.
                    StatsConst.UserSelectedDestinationFolder_path = d.FullName;
                    StatsConst.UserSelectedDestinationFolder_name = d.Name;

                    GetAllPhotosCountOfDestinationFolder();
                    // This inserts a new destinationFolder row rather than updating an existing
                    // one, and GetSetDestinationFolderIfExist later reads only the first row
                    // returned.
                    updateDestinationFolderInDB(StatsConst.UserSelectedDestinationFolder_name, StatsConst.UserSelectedDestinationFolder_path);

                    img_DestinationFolder.Visibility = System.Windows.Visibility.Visible;
                    lbl_DestinationFolderName.Visibility = System.Windows.Visibility.Visible;
                    lbl_statusDestination.Visibility = System.Windows.Visibility.Visible;
                    img_removeDestinationFolder.Visibility = System.Windows.Visibility.Visible;
                    lbl_DestinationFolderFullPath.Visibility = System.Windows.Visibility.Visible;

                }
            }
            catch (Exception Ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(Ex.ToString());
            }
        }
        /// <summary>
        /// Inserts a destinationFolder row for the current user, with quotes doubled in every
        /// value. A failure is silently ignored.
        /// </summary>
        public void updateDestinationFolderInDB(string folderName, string folderPath)
        {
            try
            {
                string query = "INSERT INTO destinationFolder (folderName,folderPath,appUserEmail) VALUES ('" + (folderName.Replace("'", "''")) + "','" + (folderPath.Replace("'", "''")) + "','" + StatsConst.Organizer_UserEmail.Replace("'", "''") + "')";
                int updresp = pbmSqliteHelper.insertDeleteUpdateQuery(query);
            }
            catch (Exception Ex)
            {
            }
        }

        /// <summary>
        /// Restores the saved destination folder for the current user into StatsConst and the
        /// labels, or collapses the destination controls when none is stored.
        /// </summary>
        public void GetSetDestinationFolderIfExist()
        {
            try
            {
                // The query runs inside the UI-thread delegate, so the database read and the label
                // updates happen together on that thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    DataTable dt = new DataTable();
                    string sel_query = "select folderName,folderPath from destinationFolder where appUserEmail='" + StatsConst.Organizer_UserEmail.Replace("'", "''") + "'";
                    dt = pbmSqliteHelper.readerQuery(sel_query);

                    // Only the first returned row is used when several destination rows exist for
                    // the user.
                    if (dt.Rows.Count > 0)
                    {
                        StatsConst.UserSelectedDestinationFolder_path = dt.Rows[0]["folderPath"].ToString();
                        StatsConst.UserSelectedDestinationFolder_name = dt.Rows[0]["folderName"].ToString();
                        // In a WPF Label an underscore marks an access key, so each one is doubled
                        // to display literally. This also changes the name held in StatsConst.
                        if (StatsConst.UserSelectedDestinationFolder_name.Contains("_"))
                        {
                            StatsConst.UserSelectedDestinationFolder_name = StatsConst.UserSelectedDestinationFolder_name.Replace("_", "__");
                        }
                        lbl_DestinationFolderName.Content = StatsConst.UserSelectedDestinationFolder_name;
                        lbl_DestinationFolderFullPath.Content = StatsConst.UserSelectedDestinationFolder_path;
                        // Called from the UI thread here, the Invoke inside
                        // GetAllPhotosCountOfDestinationFolder runs its delegate straight away.
                        GetAllPhotosCountOfDestinationFolder();

                        img_DestinationFolder.Visibility = System.Windows.Visibility.Visible;
                        lbl_DestinationFolderName.Visibility = System.Windows.Visibility.Visible;
                        lbl_statusDestination.Visibility = System.Windows.Visibility.Visible;
                        img_removeDestinationFolder.Visibility = System.Windows.Visibility.Visible;
                        lbl_DestinationFolderFullPath.Visibility = System.Windows.Visibility.Visible;

                        // This code already runs on the UI thread, so this nested Invoke sets the
                        // tooltip at once.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            lbl_DestinationFolderName.ToolTip = StatsConst.UserSelectedDestinationFolder_path;
                        }));
                    }
                    else
                    {
                        // With no saved folder, every destination control is collapsed, and
                        // StatsConst keeps whatever values it had before.
                        img_DestinationFolder.Visibility = System.Windows.Visibility.Collapsed;
                        lbl_DestinationFolderName.Visibility = System.Windows.Visibility.Collapsed;
                        lbl_statusDestination.Visibility = System.Windows.Visibility.Collapsed;
                        img_removeDestinationFolder.Visibility = System.Windows.Visibility.Collapsed;
                        lbl_DestinationFolderFullPath.Visibility = System.Windows.Visibility.Collapsed;
                    }

                }));
            }
            catch (Exception Ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(Ex.ToString());
            }
        }
        /// <summary>
        /// Counts the current user's photos marked Organized=1 whose DestinationFolder equals the
        /// selected path, and shows that number in the status label.
        /// </summary>
        public void GetAllPhotosCountOfDestinationFolder()
        {
            try
            {
                DataTable dt = new DataTable();
                // The path must match the stored DestinationFolder text exactly, including case
                // and any trailing separator, for a row to be counted.
                string sel_query = "select FileName from LatLongDetails where Organized=1 and DestinationFolder='" + StatsConst.UserSelectedDestinationFolder_path.Replace("'", "''") + "' and appUserEmail='" + StatsConst.Organizer_UserEmail.Replace("'", "''") + "'";
                dt = pbmSqliteHelper.readerQuery(sel_query);
                // Only the label update is marshalled, so the query itself runs on whichever
                // thread called this method.
                Dispatcher.Invoke(new Action(() =>
                {
                    lbl_statusDestination.Content = dt.Rows.Count + " photos organized here";
                }));
            }
            catch (Exception Ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(Ex.ToString());
            }
        }

        /// <summary>
        /// Starts the upload worker only when it is idle. A call made while it is running is
        /// dropped, not queued.
        /// </summary>
        public void StartFuncForUploadThings()
        {
            try
            {
                if (!bgw_ActivityForUploadThings.IsBusy)
                    bgw_ActivityForUploadThings.RunWorkerAsync();
            }
            catch (Exception Ex)
            {
            }
        }

        /// <summary>
        /// Shows the signed-in account name on the upload panel for a Flickr or SmugMug account,
        /// compared case-insensitively, and then starts the upload worker.
        /// </summary>
        public void displayAccountInfoOnMain(string userName, string type)
        {
            try
            {
                // Any other type string matches neither branch, so the method shows nothing and
                // does not start the worker.
                if (type.ToUpper() == "FLICKR")
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        lbl_FlickrName_upload.Visibility = System.Windows.Visibility.Visible;
                        lbl_FlickrName_upload.Content = userName;
                    }));
                    StartFuncForUploadThings();
                }
                else if (type.ToUpper() == "SMUGMUG")
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        lbl_SmugmugName_upload.Visibility = System.Windows.Visibility.Visible;
                        lbl_SmugmugName_upload.Content = userName;
                    }));
                    StartFuncForUploadThings();
                }
            }
            catch (Exception Ex)
            {
            }
        }

        /// <summary>
        /// Ticks the Flickr checkbox on the UI thread. Errors are ignored.
        /// </summary>
        public void DoCheckBox_Flickr()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    // Setting IsChecked to true raises Checked, not Unchecked. The Unchecked handler
                    // is attached once, in InitializeComponent.
                    checkBox_FLICKR.IsChecked = true;
                }));
            }
            catch (Exception Ex)
            {
            }
        }
        /// <summary>
        /// Ticks the SmugMug checkbox on the UI thread, which raises its Checked event. Errors are
        /// ignored.
        /// </summary>
        public void DoCheckBox_Smugmug()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    checkBox_SMUGMUG.IsChecked = true;
                }));

            }
            catch (Exception Ex)
            {
            }
        }

    }
}
