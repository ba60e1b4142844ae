/*
 * A clickable tile in the organizer's date, place and custom-folder views that shows a name and a
 * photo count and, when clicked, loads its photos into the main window. Each constructor sets up
 * one kind of tile. The date and place constructors count in a BackgroundWorker and post the
 * labels through the dispatcher, while the custom ones count at once or take a count they are
 * given. A click moves the highlight held in the shared StatsConst.wrap_loc and starts
 * bgw_getPhotosOnSelection, which locks the shared StatsConst.listOfPhotosRquired and sends the
 * work to one loader based on selectedView and the stored month, city or folder. Each loader
 * clears that list, fills it from the LatLongDetails table or from the custom folder on disk, and
 * passes it with a caption and a count to mainFrm.displayPhotosBySelection only when it is not
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;

namespace Organizer
{
    /// <summary>
    /// Interaction logic for ucDatePlaceCustomChild.xaml
    /// </summary>
    public partial class ucDatePlaceCustomChild : UserControl
    {
        /// <summary>
        /// bgw_getCountByDate and bgw_getCountByPlace are each created only by their own
        /// constructor, so the other one stays null, while every constructor creates
        /// bgw_getPhotosOnSelection because the click handler starts it.
        /// </summary>
        BackgroundWorker bgw_getCountByDate, bgw_getCountByPlace, bgw_getPhotosOnSelection;

        /// <summary>
        /// Main window that receives each loaded list through displayPhotosBySelection.
        /// </summary>
        MainWindow mainFrm;

        /// <summary>
        /// Text shown in lbl_MonthYearName and used in the tooltip, for example "2021 Jan", a city
        /// name or a folder name.
        /// </summary>
        string nm = "";
        /// <summary>
        /// Only the fields of the chosen constructor are set and the rest keep their empty
        /// defaults; selectedView decides which of them the click loader reads.
        /// </summary>
        string given_month = "";
        string given_year = "";
        string given_city = "";
        string given_customFolder = "";
        /// <summary>
        /// Filter values kept by the custom constructors that take cities, dates and a search text.
        /// </summary>
        StringCollection givenCityCollection;
        DateTime givenStartDate = new DateTime();
        DateTime givenEndDate = new DateTime();
        string givenSearch = "";
        /// <summary>
        /// View name compared case-insensitively with "BY DATE", "BY PLACE" and "BY CUSTOM"; any
        /// other value makes a click load nothing.
        /// </summary>
        string selectedView = "";

        /// <summary>
        /// Builds a tile for one month of one year, or for the "Without Date" group when monthName
        /// is that text in any case, and starts counting its photos off the UI thread.
        /// </summary>
        public ucDatePlaceCustomChild(string monthName, string yearName, MainWindow mainLoc, string viewType)
        {
            InitializeComponent();
            try
            {
                // Each tile stores its own panel in the shared wrap_global as it is built, so the
                // value ends up as the panel of the last tile created.
                StatsConst.wrap_global = panel_monthYear;
                // The count runs in a worker so that building many tiles does not wait on one
                // database query per tile; the labels fill in when DoWork posts them.
                bgw_getCountByDate = new BackgroundWorker();
                bgw_getCountByDate.DoWork += new DoWorkEventHandler(bgw_getCountByDate_DoWork);
                bgw_getCountByDate.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getCountByDate_RunWorkerCompleted);

                bgw_getPhotosOnSelection = new BackgroundWorker();
                bgw_getPhotosOnSelection.DoWork += new DoWorkEventHandler(bgw_getPhotosOnSelection_DoWork);
                bgw_getPhotosOnSelection.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getPhotosOnSelection_RunWorkerCompleted);

                mainFrm = mainLoc;
                // For example monthName "Jan" with yearName "2021" gives "2021 Jan", while
                // "Without Date" stays as given because that group has no year.
                nm = monthName.ToUpper() == "WITHOUT DATE" ? monthName : yearName + " " + monthName;
                given_month = monthName;
                given_year = yearName;
                selectedView = viewType;

                // Started last so that given_month, given_year and nm are set before DoWork reads
                // them on the worker thread.
                bgw_getCountByDate.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                // Errors are swallowed unless the global showExceptionMessage switch is on, and
                // the tile then keeps its empty labels.
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Runs on the worker thread: it queries the count, then sets the labels through
        /// Dispatcher.Invoke because WPF controls may only be touched on the thread that owns them.
        /// </summary>
        private void bgw_getCountByDate_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The "WITHOUT DATE" tile counts rows with an empty Img_Date; any other month name
                // is turned into a two-digit month and matched together with its year.
                int photoCount = given_month.ToUpper() == "WITHOUT DATE" ? getPhotosCount_byWODate() : getPhotosCount_byDate(given_month, given_year);

                this.Dispatcher.Invoke(new Action(() =>
                {
                    lbl_MonthYearName.Content = nm;
                    // For example 37 matching rows show "(37)" and the tooltip "Contains 37 photos
                    // of 2021 Jan".
                    lbl_photosCount.Content = "(" + photoCount.ToString() + ")";
                    lbl_MonthYearName.ToolTip = "Contains " + photoCount + " photos of " + nm;
                }));
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Nothing is left to do on completion, because DoWork has already posted the labels.
        /// </summary>
        private void bgw_getCountByDate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Builds a tile for one city, or for the "UNRESOLVED" and "NOEXIF" groups, and counts its
        /// photos in bgw_getCountByPlace.
        /// </summary>
        public ucDatePlaceCustomChild(string cityName, MainWindow mainLoc, string viewType)
        {
            InitializeComponent();
            try
            {
                StatsConst.wrap_global = panel_monthYear;
                bgw_getCountByPlace = new BackgroundWorker();
                bgw_getCountByPlace.DoWork += new DoWorkEventHandler(bgw_getCountByPlace_DoWork);
                bgw_getCountByPlace.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getCountByPlace_RunWorkerCompleted);
                bgw_getPhotosOnSelection = new BackgroundWorker();
                bgw_getPhotosOnSelection.DoWork += new DoWorkEventHandler(bgw_getPhotosOnSelection_DoWork);
                bgw_getPhotosOnSelection.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getPhotosOnSelection_RunWorkerCompleted);

                selectedView = viewType;
                mainFrm = mainLoc;
                nm = cityName;
                given_city = cityName;

                // Started after given_city and nm are set, since DoWork reads both.
                bgw_getCountByPlace.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Counts the tile's photos on the worker thread and posts the result to the labels through
        /// the dispatcher.
        /// </summary>
        private void bgw_getCountByPlace_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The UNRESOLVED tile counts the rows with an empty City, the ones its click lists.
                int photoCntByPlace = given_city.ToUpper() == "UNRESOLVED" ? GetCityNullFiles() : getPhotosCount_byPlace(given_city);
                // These labels are written for every city, including "NOEXIF". For that tile the
                // first count comes from a City match on its own name, and the block below then
                // replaces it.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lbl_MonthYearName.Content = nm;
                    lbl_photosCount.Content = "(" + photoCntByPlace.ToString() + ")";
                    lbl_MonthYearName.ToolTip = "Contains " + photoCntByPlace.ToString() + " photos of " + nm;
                }));

                // The "NOEXIF" tile then overwrites name, count and tooltip with the number of
                // rows whose Lat is empty, so its label reads "No EXIF data" whatever case the
                // city name had.
                if (given_city.ToUpper() == "NOEXIF")
                {
                    int Count_No_Exif = GetFilesLatLonNull();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        lbl_MonthYearName.Content = "No EXIF data";
                        lbl_photosCount.Content = "(" + Count_No_Exif.ToString() + ")";
                        lbl_MonthYearName.ToolTip = "Contains " + Count_No_Exif.ToString() + " photos of No EXIF data";
                    }));
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        private void bgw_getCountByPlace_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Counts organized rows that have a Lat value but an empty City, the same filter that
        /// GetCityNullFiles_toShow lists on a click. dt starts as an empty table, so if the query
        /// throws, the catch returns 0.
        /// </summary>
        public int GetCityNullFiles()
        {
            DataTable dt = new DataTable();
            try
            {
                string str = "Select FileName from LatLongDetails where Lat is not null and City='' and Organized=1";
                dt = pbmSqliteHelper.readerQuery(str);
                return dt.Rows.Count;
            }
            catch (Exception ex)
            {
                return dt.Rows.Count;
            }
        }

        /// <summary>
        /// Counts organized rows whose Lat is an empty string, matching what
        /// GetFilesLatLonNull_toShow lists; a failed query returns 0 from the empty starting table.
        /// </summary>
        public int GetFilesLatLonNull()
        {
            DataTable dt = new DataTable();
            try
            {
                string str = "Select FileName from LatLongDetails where Lat='' and Organized=1";
                dt = pbmSqliteHelper.readerQuery(str);
                return dt.Rows.Count;
            }
            catch (Exception ex)
            {
                return dt.Rows.Count;
            }
        }

        /// <summary>
        /// Builds a custom tile that, in the "BY CUSTOM" view, counts photos by cities and a date
        /// range right away on the calling thread.
        /// </summary>
        public ucDatePlaceCustomChild(string folderName, MainWindow mainLoc, string viewType, StringCollection city, DateTime startDate, DateTime endDate, string search)
        {
            InitializeComponent();
            try
            {
                bgw_getPhotosOnSelection = new BackgroundWorker();
                bgw_getPhotosOnSelection.DoWork += new DoWorkEventHandler(bgw_getPhotosOnSelection_DoWork);
                bgw_getPhotosOnSelection.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getPhotosOnSelection_RunWorkerCompleted);

                StatsConst.wrap_global = panel_monthYear;
                int countOfCustomPhoto = 0;
                selectedView = viewType;
                given_customFolder = folderName;
                mainFrm = mainLoc;
                nm = folderName;
                // The name is shown at once; no worker is started here, so the count below is set
                // before the constructor returns.
                lbl_MonthYearName.Content = nm;
                lbl_MonthYearName.ToolTip = nm;

                givenStartDate = startDate;
                givenEndDate = endDate;
                givenCityCollection = new StringCollection();
                givenCityCollection = city;
                givenSearch = search;

                // Any other viewType leaves the count label unset and the tooltip count at 0.
                if (viewType.ToUpper() == "BY CUSTOM")
                {
                    // Dispatcher.Invoke blocks until the delegate has run, so countOfCustomPhoto
                    // is set before the tooltip line below reads it.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        countOfCustomPhoto = getPhotoCountOfCustoms(city, startDate, endDate);
                        lbl_photosCount.Content = "(" + countOfCustomPhoto.ToString() + ")";
                    }));
                }
                // Overwrites the plain-name tooltip set above; with a count of 12 and folder
                // "Trips" it reads "Contains 12 photos of Trips".
                lbl_MonthYearName.ToolTip = "Contains " + countOfCustomPhoto.ToString() + " photos of " + nm;
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Builds a custom tile whose count is supplied by the caller, so no query runs here.
        /// </summary>
        public ucDatePlaceCustomChild(string folderName, MainWindow mainLoc, string viewType, int FilesCount)
        {
            InitializeComponent();
            try
            {
                bgw_getPhotosOnSelection = new BackgroundWorker();
                bgw_getPhotosOnSelection.DoWork += new DoWorkEventHandler(bgw_getPhotosOnSelection_DoWork);
                bgw_getPhotosOnSelection.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getPhotosOnSelection_RunWorkerCompleted);

                StatsConst.wrap_global = panel_monthYear;
                int countOfCustomPhoto = 0;
                selectedView = viewType;
                given_customFolder = folderName;
                mainFrm = mainLoc;
                nm = folderName;
                lbl_MonthYearName.Content = nm;
                lbl_MonthYearName.ToolTip = nm;

                if (viewType.ToUpper() == "BY CUSTOM")
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        countOfCustomPhoto = FilesCount;
                        lbl_photosCount.Content = "(" + countOfCustomPhoto.ToString() + ")";
                    }));
                }
                lbl_MonthYearName.ToolTip = "Contains " + countOfCustomPhoto.ToString() + " photos of " + nm;
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Builds a custom tile counted by date range alone, with no city filter.
        /// </summary>
        public ucDatePlaceCustomChild(string folderName, MainWindow mainLoc, string viewType, DateTime startDate, DateTime endDate, string search)
        {
            InitializeComponent();
            try
            {
                bgw_getPhotosOnSelection = new BackgroundWorker();
                bgw_getPhotosOnSelection.DoWork += new DoWorkEventHandler(bgw_getPhotosOnSelection_DoWork);
                bgw_getPhotosOnSelection.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getPhotosOnSelection_RunWorkerCompleted);

                StatsConst.wrap_global = panel_monthYear;
                int countOfCustomPhoto = 0;
                selectedView = viewType;
                given_customFolder = folderName;
                mainFrm = mainLoc;
                nm = folderName;
                lbl_MonthYearName.Content = nm;
                lbl_MonthYearName.ToolTip = nm;

                givenStartDate = startDate;
                givenEndDate = endDate;
                givenSearch = search;

                if (viewType.ToUpper() == "BY CUSTOM")
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Counts organized rows whose Img_Date falls in the inclusive range from
                        // startDate to endDate.
                        countOfCustomPhoto = getPhotoCountOfCustoms_WO_city(startDate, endDate);
                        lbl_photosCount.Content = "(" + countOfCustomPhoto.ToString() + ")";
                    }));
                }
                lbl_MonthYearName.ToolTip = "Contains " + countOfCustomPhoto.ToString() + " photos of " + nm;
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Counts organized rows with an empty Img_Date, the same rows that GetPhotos_ByWODate
        /// lists. When the switch is on it shows the error before returning 0.
        /// </summary>
        public int getPhotosCount_byWODate()
        {
            DataTable dt = new DataTable();
            try
            {
                string str = "select FileName from LatLongDetails where Img_Date='' and Organized=1";
                dt = pbmSqliteHelper.readerQuery(str);
                return dt.Rows.Count;
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
                return dt.Rows.Count;
            }
        }

        /// <summary>
        /// Runs on the worker thread after a click and calls at most one loader, chosen by
        /// selectedView and the stored month, city or folder.
        /// </summary>
        private void bgw_getPhotosOnSelection_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Every tile fills the one shared list and shows it, so the tiles' loads run one
                // at a time.
                lock (StatsConst.listOfPhotosRquired)
                {
                    if (selectedView.ToUpper() == "BY DATE") // by date
                    {
                        if (given_month.ToUpper() == "WITHOUT DATE")
                        {
                            GetPhotos_ByWODate();
                        }
                        else
                        {
                            // Convert.ToInt32 throws on a year that is not a number, and the outer
                            // catch then ends the load with nothing shown.
                            GetPhotos_ByDate(given_month, Convert.ToInt32(given_year));
                        }
                    }
                    else if (selectedView.ToUpper() == "BY PLACE")
                    {
                        // UNRESOLVED and NOEXIF are tested before the plain city query, so a city
                        // named either of these in any case is never looked up by City.
                        if (given_city.ToUpper() == "UNRESOLVED")
                        {
                            GetCityNullFiles_toShow();
                        }
                        else if (given_city.ToUpper() == "NOEXIF")
                        {
                            GetFilesLatLonNull_toShow();
                        }
                        else
                        {
                            GetPhotos_ByPlace(given_city);
                        }
                    }
                    else if (selectedView.ToUpper() == "BY CUSTOM") // by customs
                    {
                        // A custom tile's click lists the files on disk under its folder instead
                        // of querying the table.
                        getPhotosOfCustomsSelectedFolders(given_customFolder);
                    }
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Refills the shared list with organized rows that have a Lat value but an empty City and
        /// shows them under the caption "Unresolved". The list is cleared before the try, so a
        /// failing query still leaves it empty and nothing is shown.
        /// </summary>
        public void GetCityNullFiles_toShow()
        {
            DataTable dt = new DataTable();
            StatsConst.listOfPhotosRquired.Clear();

            try
            {
                string str = "Select FileName from LatLongDetails where Lat is not null and City='' and Organized=1";
                dt = pbmSqliteHelper.readerQuery(str);

                // A row whose FileName cannot be read is skipped, so the list can end up shorter
                // than dt.Rows.Count, which is still passed as the file count.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        StatsConst.listOfPhotosRquired.Add(dt.Rows[i]["FileName"].ToString());
                    }
                    catch (Exception ex)
                    {
                    }
                }

                // An empty result leaves the main window's current display as it was.
                if (StatsConst.listOfPhotosRquired.Count > 0)
                {
                    string i_Selection = "Unresolved";
                    int i_FileCount = dt.Rows.Count;
                    mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired, i_Selection, i_FileCount);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same pattern as GetCityNullFiles_toShow, for rows whose Lat is an empty string, shown
        /// under "No EXIF data".
        /// </summary>
        public void GetFilesLatLonNull_toShow()
        {
            DataTable dt = new DataTable();
            StatsConst.listOfPhotosRquired.Clear();

            try
            {
                string str = "Select FileName from LatLongDetails where Lat='' and Organized=1";
                dt = pbmSqliteHelper.readerQuery(str);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        StatsConst.listOfPhotosRquired.Add(dt.Rows[i]["FileName"].ToString());
                    }
                    catch (Exception ex)
                    {
                    }
                }

                if (StatsConst.listOfPhotosRquired.Count > 0)
                {
                    string i_Selection = "No EXIF data";
                    int i_FileCount = dt.Rows.Count;
                    mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired, i_Selection, i_FileCount);

                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Lists every file of any extension under the named folder inside the master folder's
        /// "Custom folders" directory, subfolders included, and shows them with the folder name as
        /// caption. The path is joined by plain concatenation, so Organizer_MasterFolder must end
        /// with a separator.
        /// </summary>
        public void getPhotosOfCustomsSelectedFolders(string selectedCustomFolderName)
        {
            try
            {
                StatsConst.listOfPhotosRquired.Clear();

                // For example master folder "C:\Org\" and folder "Trips" are searched as
                // "C:\Org\Custom folders\Trips". If the folder does not exist, GetFiles throws,
                // and the silent catch leaves the list cleared with nothing shown.
                string[] dirFiles = Directory.GetFiles(StatsConst.Organizer_MasterFolder + "Custom folders\\" + selectedCustomFolderName, "*", SearchOption.AllDirectories);
                foreach (string file in dirFiles)
                {
                    try
                    {
                        StatsConst.listOfPhotosRquired.Add(file);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                if (StatsConst.listOfPhotosRquired.Count > 0)
                {
                    string i_Selection = selectedCustomFolderName;
                    // The count passed is the number of paths found on disk.
                    int i_FileCount = dirFiles.Length;
                    mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired, i_Selection, i_FileCount);
                }
            }
            catch (Exception ex)
            {
            }
        }


        private void bgw_getPhotosOnSelection_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Lists organized rows with an empty Img_Date under the caption "Without Date", matching
        /// the count from getPhotosCount_byWODate.
        /// </summary>
        private void GetPhotos_ByWODate()
        {
            try
            {
                StatsConst.listOfPhotosRquired.Clear();
                DataTable dt = new DataTable();
                string str = "select FileName from LatLongDetails where Img_Date='' and Organized=1";
                dt = pbmSqliteHelper.readerQuery(str);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        StatsConst.listOfPhotosRquired.Add(dt.Rows[i]["FileName"].ToString());
                    }
                    catch (Exception ex)
                    {
                    }
                }
                if (StatsConst.listOfPhotosRquired.Count > 0)
                {
                    string i_Selection = "Without Date";
                    int i_FileCount = dt.Rows.Count;
                    mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired, i_Selection, i_FileCount);
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Handles a press on the tile: moves the highlight from the previously selected panel to
        /// this one, then starts loading its photos.
        /// </summary>
        private void panel_monthYear_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // The previous selection held in the shared wrap_loc gets back the lighter
                    // gray 233 before wrap_loc is pointed at this panel, which gets the darker
                    // 228. The order matters because after the swap wrap_loc no longer refers to
                    // the old panel.
                    StatsConst.wrap_loc.Background = new SolidColorBrush(Color.FromArgb(255, 233, 233, 233)); //233
                    StatsConst.wrap_loc = sender as WrapPanel;
                    panel_monthYear.Background = new SolidColorBrush(Color.FromArgb(255, 228, 228, 228));//228
                }));

                // A click while this tile's own load is still running is ignored rather than
                // queued; other tiles have their own workers and wait on the list lock instead.
                if (!bgw_getPhotosOnSelection.IsBusy)
                    bgw_getPhotosOnSelection.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Counts organized rows whose Img_Date lies between the two dates inclusive, both written
        /// as yyyy-MM-dd inside SQLite date(). For example 2021-03-01 to 2021-03-31 covers March
        /// 2021. A failed query returns 0.
        /// </summary>
        public int getPhotoCountOfCustoms_WO_city(DateTime startDate, DateTime endDate)
        {
            int countOfPhotos = 0;
            try
            {
                DataTable dt = new DataTable();
                string str = "Select FileName from LatLongDetails  where Img_Date is not null and  Img_Date between date('" + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') and Organized=1 order by Img_Date";
                dt = pbmSqliteHelper.readerQuery(str);
                countOfPhotos = dt.Rows.Count;
                return countOfPhotos;
            }
            catch (Exception ex)
            {
                return countOfPhotos;
            }
        }

        /// <summary>
        /// Counts rows for a set of cities and an optional date range. With no cities it counts
        /// organized rows in the date range alone. With cities it builds an OR list of City matches
        /// and adds the date range only when startDate is not the default DateTime. A null
        /// collection throws on Count, and the inner catch returns 0.
        /// </summary>
        public int getPhotoCountOfCustoms(StringCollection city, DateTime startDate, DateTime endDate)
        {
            int countOfPhotos = 0;
            try
            {
                try
                {
                    if (city.Count == 0)
                    {
                        DataTable dt = new DataTable();
                        string str = "Select FileName from LatLongDetails  where Img_Date is not null and  Img_Date between date('" + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') and Organized=1 order by Img_Date";
                        dt = pbmSqliteHelper.readerQuery(str);
                        countOfPhotos = dt.Rows.Count;
                        return countOfPhotos;
                    }
                    else
                    {
                        string str = "Select FileName from LatLongDetails where (City='";
                        StringBuilder citiesCustomFolder = new StringBuilder();
                        int citiesCount = city.Count;
                        if (citiesCount > 0)
                        {
                            for (int x = 0; x < citiesCount; x++)
                            {
                                // Each value has its quotes doubled by sqlText; two cities Paris
                                // and Rome give "(City='Paris' or City='Rome' or City='" before
                                // the trailing part is trimmed.
                                str = str + sqlText(city[x]) + "' or City='";
                            }
                            // Removing 9 characters strips the trailing "or City='" but keeps "'
                            // ", which closes the last literal, and the parenthesis groups the
                            // cities before any appended "and". For example, one city Paris gives
                            // "(City='Paris' or City='", which becomes "(City='Paris' ) ".
                            str = str.Remove(str.Length - 9, 9) + ") ";
                        }

                        // new DateTime() is 0001-01-01, so a start date of year 1, month 1, day 1
                        // means no date was chosen and the date filter is skipped.
                        int year = startDate.Year;
                        int month = startDate.Month;
                        int day = startDate.Day;

                        DataTable dt = new DataTable();

                        if (!(year == 1 && month == 1 && day == 1))
                        {
                            // In the city branch the rows are filtered by City and, here, by the
                            // inclusive date range.
                            str = str + "and Img_Date is not null and Img_Date between date('" + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') order by Img_Date";

                            dt = pbmSqliteHelper.readerQuery(str);
                            countOfPhotos = dt.Rows.Count;
                            return countOfPhotos;
                        }

                        // Reached when no start date was chosen, so the count covers every row of
                        // the listed cities.
                        dt = pbmSqliteHelper.readerQuery(str);
                        countOfPhotos = dt.Rows.Count;
                        return countOfPhotos;
                    }
                }
                catch (Exception ex)
                {
                    if (StatsConst.showExceptionMessage)
                        MessageBox.Show(ex.ToString());
                    return countOfPhotos;
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
                return countOfPhotos;
            }
        }

        /// <summary>
        /// Loads, rather than counts, the rows that getPhotoCountOfCustoms counts, with the same
        /// city and date rules, and shows them under the customFolder caption.
        /// </summary>
        public void getPhotoOfCustoms(StringCollection city, DateTime startDate, DateTime endDate, string customFolder)
        {
            try
            {
                StatsConst.listOfPhotosRquired.Clear();
                DataTable dt = new DataTable();
                try
                {
                    // As in the count method, an empty city collection falls back to the date
                    // range with Organized=1.
                    if (city.Count == 0)
                    {
                        string str = "Select FileName from LatLongDetails  where Img_Date is not null and  Img_Date between date('" + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') and Organized=1 order by Img_Date";
                        dt = pbmSqliteHelper.readerQuery(str);

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            try
                            {
                                StatsConst.listOfPhotosRquired.Add(dt.Rows[i]["FileName"].ToString());
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                    else
                    {
                        string str = "Select FileName from LatLongDetails where (City='";
                        StringBuilder citiesCustomFolder = new StringBuilder();
                        int citiesCount = city.Count;
                        if (citiesCount > 0)
                        {
                            for (int x = 0; x < citiesCount; x++)
                            {
                                str = str + sqlText(city[x]) + "' or City='";
                            }
                            str = str.Remove(str.Length - 9, 9) + ") ";
                        }

                        int year = startDate.Year;
                        int month = startDate.Month;
                        int day = startDate.Day;
                        // A default DateTime start date skips the date filter, so every row of the
                        // listed cities is listed.
                        if (!(year == 1 && month == 1 && day == 1))
                        {
                            str = str + "and Img_Date is not null and Img_Date between date('" + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') order by Img_Date";
                            dt = pbmSqliteHelper.readerQuery(str);
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                try
                                {
                                    StatsConst.listOfPhotosRquired.Add(dt.Rows[i]["FileName"].ToString());
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                        else
                        {
                            dt = pbmSqliteHelper.readerQuery(str);

                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                try
                                {
                                    StatsConst.listOfPhotosRquired.Add(dt.Rows[i]["FileName"].ToString());
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The display step below still runs after these errors, and it shows nothing
                    // when the list stayed empty.
                    if (StatsConst.showExceptionMessage)
                        MessageBox.Show(ex.ToString());
                }

                if (StatsConst.listOfPhotosRquired.Count > 0)
                {
                    string i_Selection = customFolder;
                    // The count is taken from dt, the table read by whichever branch ran.
                    int i_FileCount = dt.Rows.Count;
                    mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired, i_Selection, i_FileCount);
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Loads organized rows in the inclusive date range with no city filter and shows them
        /// under the given caption.
        /// </summary>
        public void getPhotoOfCustoms_WO_City(DateTime startDate, DateTime endDate, string cusTomeFolder)
        {
            try
            {
                StatsConst.listOfPhotosRquired.Clear();
                DataTable dt = new DataTable();
                string str = "Select FileName from LatLongDetails  where Img_Date is not null and  Img_Date between date('" + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') and Organized=1 order by Img_Date";
                dt = pbmSqliteHelper.readerQuery(str);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        StatsConst.listOfPhotosRquired.Add(dt.Rows[i]["FileName"].ToString());
                    }
                    catch (Exception ex)
                    {
                    }
                }
                if (StatsConst.listOfPhotosRquired.Count > 0)
                {
                    string i_Selection = cusTomeFolder;
                    int i_FileCount = dt.Rows.Count;
                    mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired, i_Selection, i_FileCount);
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Lists organized rows of one month and year that are not flagged folderOrAccountRemoved,
        /// ordered by date. strftime extracts month and year from Img_Date as text, so "Jan" and
        /// 2021 match rows giving "01" and "2021". The caption puts the month first, for example
        /// "Jan 2021".
        /// </summary>
        private void GetPhotos_ByDate(string selectedMonth, int selectedYear)
        {
            try
            {
                StatsConst.listOfPhotosRquired.Clear();
                // An unrecognized month name yields "", which no two-digit month equals, so
                // nothing is found and nothing is shown.
                string month_2digit = GetMonthInTwoDigit(selectedMonth);
                DataTable dt = new DataTable();

                string str = "Select FileName from LatLongDetails where strftime('%m',Img_Date) ='" + month_2digit + "' and strftime('%Y', Img_Date) = '" + selectedYear + "' and folderOrAccountRemoved=0 and Organized=1 order by Img_Date";
                dt = pbmSqliteHelper.readerQuery(str);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        StatsConst.listOfPhotosRquired.Add(dt.Rows[i]["FileName"].ToString());
                    }
                    catch (Exception ex)
                    {
                    }
                }
                if (StatsConst.listOfPhotosRquired.Count > 0)
                {
                    string i_Selection = selectedMonth + " " + selectedYear;
                    int i_FileCount = dt.Rows.Count;
                    mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired, i_Selection, i_FileCount);
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Lists organized, not-removed rows of one city ordered by date, with the city name as
        /// caption; sqlText doubles any quote in the name.
        /// </summary>
        private void GetPhotos_ByPlace(string city)
        {
            try
            {
                StatsConst.listOfPhotosRquired.Clear();
                DataTable dt = new DataTable();
                string str = "Select FileName from LatLongDetails where  City='" + sqlText(city) + "' and folderOrAccountRemoved=0 and Organized=1 order by Img_Date";
                dt = pbmSqliteHelper.readerQuery(str);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        StatsConst.listOfPhotosRquired.Add(dt.Rows[i]["FileName"].ToString());
                    }
                    catch (Exception ex)
                    {
                    }
                }
                if (StatsConst.listOfPhotosRquired.Count > 0)
                {
                    string i_Selection = city;
                    int i_FileCount = dt.Rows.Count;
                    mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired, city, i_FileCount);
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Counts the same rows that GetPhotos_ByDate lists, with the year text also passed through
        /// sqlText. A failed query returns 0 from the empty starting table.
        /// </summary>
        public int getPhotosCount_byDate(string monthName, string year)
        {
            DataTable dt = new DataTable();
            try
            {
                string month_2digit = GetMonthInTwoDigit(monthName);

                string str = "SELECT FileName from LatLongDetails where  strftime('%m',Img_Date) ='" + month_2digit + "' and strftime('%Y', Img_Date) ='" + sqlText(year) + "' and folderOrAccountRemoved=0 and Organized=1 order by Img_Date";
                dt = pbmSqliteHelper.readerQuery(str);
                return dt.Rows.Count;
            }
            catch (Exception ex)
            {
                return dt.Rows.Count;
            }
        }

        /// <summary>
        /// Counts organized, not-removed rows of one city without ordering, since only the row
        /// count is used.
        /// </summary>
        public int getPhotosCount_byPlace(string cityName)
        {
            DataTable dt = new DataTable();
            try
            {
                string str = "SELECT FileName from LatLongDetails where City='" + sqlText(cityName) + "' and folderOrAccountRemoved=0 and Organized=1";
                dt = pbmSqliteHelper.readerQuery(str);
                return dt.Rows.Count;
            }
            catch (Exception ex)
            {
                return dt.Rows.Count;
            }
        }

        /// <summary>
        /// Fits a value inside a single-quoted SQL literal by doubling each quote, so O'Brien
        /// becomes O''Brien; null becomes an empty string.
        /// </summary>
        private static string sqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Maps month names to two-digit months, ignoring case. Only the listed spellings match:
        /// JUNE, JULY and SEPT are spelled out while the rest use three letters, so "Jun" or "Sep"
        /// return "". A null name throws in ToUpper, and the catch returns "".
        /// </summary>
        public string GetMonthInTwoDigit(string month)
        {
            string tmpMonth = "";
            try
            {
                if (month.ToUpper() == "JAN")
                {
                    tmpMonth = "01";
                }
                else if (month.ToUpper() == "FEB")
                {
                    tmpMonth = "02";
                }
                else if (month.ToUpper() == "MAR")
                {
                    tmpMonth = "03";
                }
                else if (month.ToUpper() == "APR")
                {
                    tmpMonth = "04";
                }
                else if (month.ToUpper() == "MAY")
                {
                    tmpMonth = "05";
                }
                else if (month.ToUpper() == "JUNE")
                {
                    tmpMonth = "06";
                }
                else if (month.ToUpper() == "JULY")
                {
                    tmpMonth = "07";
                }
                else if (month.ToUpper() == "AUG")
                {
                    tmpMonth = "08";
                }
                else if (month.ToUpper() == "SEPT")
                {
                    tmpMonth = "09";
                }
                else if (month.ToUpper() == "OCT")
                {
                    tmpMonth = "10";
                }
                else if (month.ToUpper() == "NOV")
                {
                    tmpMonth = "11";
                }
                else if (month.ToUpper() == "DEC")
                {
                    tmpMonth = "12";
                }
                return tmpMonth;
            }
            catch (Exception ex)
            {
                return tmpMonth;
            }
        }
    }
}
