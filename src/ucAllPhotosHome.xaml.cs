/*
 * Shows one group of photos from the SQLite table LatLongDetails as a clickable tile with its
 * photo count, and loads that group's file list when the tile is clicked. A group is a month of a
 * year, a city, one of two special place buckets, or a custom folder. Each constructor sets up one
 * of these groupings. The date and place constructors count on a BackgroundWorker and send label
 * changes through the Dispatcher; the custom constructors count inline on the calling thread.
 * Counts are stored under the tile's name in the static StatsConst.dict_runtimeFolderAndCount, and
 * a later tile with the same name paints its count dark blue if it grew and gray otherwise. On
 * mouse down, the view string chosen in the constructor routes to a loader that clears the shared
 * StatsConst.listOfPhotosRquired, fills it, and passes it to MainWindow.displayPhotosBySelection
 * with a title and a count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Data.SQLite;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace Organizer
{
    /// <summary>
    /// Interaction logic for ucAllPhotosHome.xaml
    /// </summary>
    public partial class ucAllPhotosHome : UserControl
    {
        /// <summary>
        /// The window that receives the OpenOrClose_SideMenu and displayPhotosBySelection calls
        /// when the tile is clicked; every constructor assigns it inside its try block.
        /// </summary>
        MainWindow mainFrm;
        BackgroundWorker bgw_getPhotosOnSelection;
        StringCollection givenCityCollection;
        BackgroundWorker bgw_getCountByDate;
        BackgroundWorker bgw_getCountByPlace;
        /// <summary>
        /// The tile caption and the key into StatsConst.dict_runtimeFolderAndCount. In the date
        /// view it is the year then the month, e.g. "2019 Jan"; otherwise it is the city or folder
        /// name as given, so tiles from different views with the same text share one dictionary
        /// entry.
        /// </summary>
        string nm = "";
        /// <summary>
        /// Month name as passed in; GetMonthInTwoDigit turns it into "01" to "12", and the value
        /// "Without Date" in any case routes the click to the dateless list.
        /// </summary>
        string given_month = "";
        /// <summary>
        /// Year kept as text for the count query and parsed with Convert.ToInt32 on click.
        /// </summary>
        string given_year = "";
        /// <summary>
        /// City for the place view. The values UNRESOLVED and NOEXIF, compared in upper case,
        /// select the empty-city and empty-latitude buckets instead of a City match.
        /// </summary>
        string given_city = "";
        /// <summary>
        /// Compared in upper case against "BY DATE", "BY PLACE" and "BY CUSTOM". With any other
        /// value the click does nothing, and the custom constructors set only the caption.
        /// </summary>
        string selectedView = "";
        /// <summary>
        /// Folder name under "Custom folders" in the master folder; the click lists the files in
        /// that folder on disk, while the count on the tile comes from the database.
        /// </summary>
        string given_customFolder = "";
        /// <summary>
        /// Stored by the custom constructors. The default new DateTime() is 1 January of year 1,
        /// which is the date getPhotoCountOfCustoms and getPhotoOfCustoms read as "no date filter"
        /// when cities are given.
        /// </summary>
        DateTime givenStartDate = new DateTime();
        DateTime givenEndDate = new DateTime();
        string givenSearch = "";
        /// <summary>
        /// Date constructor: stores the month, the year and the caption, then starts the count
        /// worker; the caption, count and background appear only when the worker's DoWork reaches
        /// the dispatcher.
        /// </summary>
        public ucAllPhotosHome(string monthName, string yearName, MainWindow mainLoc,string viewType)
        {
            InitializeComponent();
            bgw_getCountByDate = new BackgroundWorker();
            bgw_getCountByDate.DoWork += new DoWorkEventHandler(bgw_getCountByDate_DoWork);
            bgw_getCountByDate.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getCountByDate_RunWorkerCompleted);

            bgw_getPhotosOnSelection = new BackgroundWorker();
            bgw_getPhotosOnSelection.DoWork += new DoWorkEventHandler(bgw_getPhotosOnSelection_DoWork);
            bgw_getPhotosOnSelection.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getPhotosOnSelection_RunWorkerCompleted);
            try
            {
                mainFrm = mainLoc;
                selectedView = viewType;
                nm = yearName + " " + monthName;
                given_month = monthName;
                given_year = yearName;
                // Every field DoWork reads is assigned above this call, because the worker runs on
                // a thread-pool thread and would otherwise read the empty defaults.
                bgw_getCountByDate.RunWorkerAsync();

            }
            catch (Exception e)
            {
                // Here and throughout, an exception shows as a message box only when
                // StatsConst.showExceptionMessage is set; otherwise it is dropped and the tile
                // keeps whatever labels it already had.
                if (StatsConst.showExceptionMessage) MessageBox.Show(e.ToString());
            }
        }
        /// <summary>
        /// Runs on the worker thread. It counts the month's rows, then marshals the caption, count,
        /// tooltip and gray background to the UI thread with Dispatcher.Invoke, which blocks until
        /// the UI has run the delegate.
        /// </summary>
        private void bgw_getCountByDate_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A month name that GetMonthInTwoDigit does not recognise gives 0 here, because
                // the query then compares strftime('%m') with an empty string, which no row
                // matches.
                int photoCountByDate = getPhotosCount_byDate(given_month, given_year);
                this.Dispatcher.Invoke((Action)(() =>
                {
                    lbl_MonthYearName.Content = nm;
                    lbl_photosCount.Content = "(" + photoCountByDate.ToString() + ")";
                    lbl_MonthYearName.ToolTip = "Contains " + photoCountByDate.ToString() + " photos of " + nm;
                    GridLayout.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(232, 232, 232));
                }));
                
                //To show that count is increased during the runtime
                if (!StatsConst.dict_runtimeFolderAndCount.ContainsKey(nm))
                {
                    // On the first sighting of this name the count is only recorded; the label
                    // keeps its default colour because there is nothing to compare with.
                    StatsConst.dict_runtimeFolderAndCount.Add(nm, photoCountByDate);
                }
                else
                {
                    //means the key nm is already present so update with new count and check through
                    // whether or not decreased or increased.
                    //Here by increased, it means count of the photo may be expected actual or loaded now.
                    //decresed means only loaded photo will be displayed.
                    int oldCountOfphotos = StatsConst.dict_runtimeFolderAndCount[nm];
                    // Worked example: a tile first built with 10 stores 10. A new tile with the
                    // same name and 12 turns dark blue and stores 12; another with 12, or with 9,
                    // turns gray. Equal counts fall into the gray branch.
                    if (photoCountByDate > oldCountOfphotos)
                    {
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            lbl_photosCount.Foreground = Brushes.DarkBlue;
                        }));
                    }
                    else
                    {
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            lbl_photosCount.Foreground = Brushes.Gray;
                        }));
                    }
                    // Overwriting after the comparison makes the next tile compare against this
                    // count rather than against the first count ever seen.
                    StatsConst.dict_runtimeFolderAndCount[nm] = photoCountByDate;
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Place constructor: keeps the city as both the dictionary key and the query filter, then
        /// starts the place count worker. bgw_getCountByDate is never created here, so only the
        /// place worker runs for this tile.
        /// </summary>
        public ucAllPhotosHome(string cityName, MainWindow mainLoc,string viewType)
        {
            InitializeComponent();
            bgw_getCountByPlace = new BackgroundWorker();
            bgw_getCountByPlace.DoWork += new DoWorkEventHandler(bgw_getCountByPlace_DoWork);
            bgw_getCountByPlace.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getCountByPlace_RunWorkerCompleted);

            bgw_getPhotosOnSelection = new BackgroundWorker();
            bgw_getPhotosOnSelection.DoWork += new DoWorkEventHandler(bgw_getPhotosOnSelection_DoWork);
            bgw_getPhotosOnSelection.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getPhotosOnSelection_RunWorkerCompleted);
            try
            {
                selectedView = viewType;
                mainFrm = mainLoc;
                nm = cityName;
                given_city = cityName;
                // Same ordering as the date constructor: every field the worker reads is set
                // before the worker starts.
                bgw_getCountByPlace.RunWorkerAsync();
                
            }
            catch (Exception e)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(e.ToString());
            }
        }
        /// <summary>
        /// Runs on the worker thread. countNow starts at 0 and takes the place count only in the
        /// "BY PLACE" view; the NOEXIF bucket then replaces it with the empty-latitude count. In
        /// any other view an ordinary city records 0 in the dictionary.
        /// </summary>
        private void bgw_getCountByPlace_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The UNRESOLVED tile counts the rows with an empty City, the ones its click lists.
                int photoCountByPlace = given_city.ToUpper() == "UNRESOLVED" ? GetCityNullFiles() : getPhotosCount_byPlace(given_city);
                int countNow = 0;
                // The view check gates only the labels and countNow; the count query above runs
                // for every view.
                if (selectedView.ToUpper() == "BY PLACE")
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        lbl_MonthYearName.Content = nm;
                        lbl_photosCount.Content = "(" + photoCountByPlace.ToString() + ")";
                        GridLayout.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(232, 232, 232));
                    }));
                    countNow = photoCountByPlace;
                }
                // For NOEXIF the By Place block has already written the City='NOEXIF' count and
                // the gray background. This block overwrites the caption and the count but keeps
                // nm, so the dictionary key stays the city text as given.
                if (given_city.ToUpper() == "NOEXIF")
                {
                    //means unresolved folder and we need the count of files present in database where there is no or
                    //corrupted exif
                    countNow = GetFilesLatLonNull();
                    // countNow is read inside the delegate; Invoke runs the delegate before
                    // returning, so the value is the one just assigned.
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        lbl_MonthYearName.Content = "No EXIF data";
                        lbl_photosCount.Content = "(" + countNow.ToString() + ")";
                    }));

                }

                //To show that count is increased during the runtime
                if (!StatsConst.dict_runtimeFolderAndCount.ContainsKey(nm))
                {
                    // Records countNow, so a NOEXIF tile stores its empty-latitude count and not
                    // the City='NOEXIF' count shown first.
                    StatsConst.dict_runtimeFolderAndCount.Add(nm, countNow);
                }
                else
                {
                    //means the key nm is already present so update with new count and check through
                    // whether or not decreased or increased.
                    //Here by increased, it means count of the photo may be expected actual or loaded now.
                    //decresed means only loaded photo will be displayed.
                    int oldCountOfphotos = StatsConst.dict_runtimeFolderAndCount[nm];
                    if (countNow > oldCountOfphotos)
                    {
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            lbl_photosCount.Foreground = Brushes.DarkBlue;
                        }));
                    }
                    else
                    {
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            lbl_photosCount.Foreground = Brushes.Gray;
                        }));
                    }
                    StatsConst.dict_runtimeFolderAndCount[nm] = countNow;
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        #region GetCityNull files and LatLon null files
        /// <summary>
        /// Counts photos that have a location but no place name: Lat is not null, City is the empty
        /// string, and Organized=1. A NULL City does not equal '' in SQL, so such rows are not
        /// counted. On error the catch returns the row count of the fresh empty table, which is 0.
        /// </summary>
        public int GetCityNullFiles()
        {
            DataTable dt = new DataTable();
            try
            {
                // This text must stay identical to the query in GetCityNullFiles_toShow so that
                // the tile's count matches the list opened by a click.
                string nullCityQuery = "Select FileName from LatLongDetails where Lat is not null and City='' and Organized=1";
                dt = pbmSqliteHelper.readerQuery(nullCityQuery);
                return dt.Rows.Count;
            }
            catch (Exception ex)
            {
                return dt.Rows.Count;
            }
            
        }

        /// <summary>
        /// Counts organized rows whose Lat is the empty string. Rows with Lat NULL match neither
        /// this query nor GetCityNullFiles. The error fallback is 0, as above.
        /// </summary>
        public int GetFilesLatLonNull()
        {
            DataTable dt = new DataTable();
            try
            {
                // Kept identical to the query in GetFilesLatLonNull_toShow so that the count and
                // the click list agree.
                string emptyLatQuery = "Select FileName from LatLongDetails where Lat='' and Organized=1";
                dt = pbmSqliteHelper.readerQuery(emptyLatQuery);
                return dt.Rows.Count;
            }
            catch (Exception ex)
            {
                return dt.Rows.Count;
            }
        }

        #endregion

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal: O'Hare
        /// becomes O''Hare. A null input returns null, which string concatenation turns into an
        /// empty value between the quotes.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Custom constructor for a list of cities and a date range. In the "BY CUSTOM" view it
        /// counts matching rows on the calling thread with getPhotoCountOfCustoms and records that
        /// count under the folder name, like the worker tiles do. The dates and the search text are
        /// also kept in fields.
        /// </summary>
        public ucAllPhotosHome(string folderName,MainWindow mainLoc,string viewType,StringCollection cityNames,DateTime startDate,DateTime endDate,string search)
        {
            InitializeComponent();
            try
            {
                bgw_getPhotosOnSelection = new BackgroundWorker();
                bgw_getPhotosOnSelection.DoWork += new DoWorkEventHandler(bgw_getPhotosOnSelection_DoWork);
                bgw_getPhotosOnSelection.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getPhotosOnSelection_RunWorkerCompleted);
                selectedView = viewType;
                int countOfCustomPhoto = 0;
                mainFrm = mainLoc;
                nm = folderName;
                given_customFolder = folderName;
                givenStartDate = startDate;
                givenEndDate = endDate;
                givenSearch = search;
                // Set directly rather than through the Dispatcher, so this constructor has to run
                // on the control's UI thread, where WPF allows access to the label.
                lbl_MonthYearName.Content = nm;
                givenCityCollection = new StringCollection();
                givenCityCollection = cityNames;
               
                                int photoCountofOneFolder = 0;
                // In any other view the constructor stops after the caption, leaving the count
                // label, tooltip, background and dictionary untouched.
                if (viewType.ToUpper() == "BY CUSTOM")
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        // The query runs inside the delegate on the UI thread. Dispatcher.Invoke
                        // is synchronous, so countOfCustomPhoto already holds the result when the
                        // next statement copies it.
                        countOfCustomPhoto = getPhotoCountOfCustoms(cityNames, startDate, endDate);
                        lbl_photosCount.Content = "(" + countOfCustomPhoto.ToString() + ")";
                        }));
                    
                    photoCountofOneFolder = countOfCustomPhoto;
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        lbl_MonthYearName.ToolTip = "Click to view photos.";
                    }));
                    GridLayout.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(232, 232, 232));
                    //To show that count is increased during the runtime
                    if (!StatsConst.dict_runtimeFolderAndCount.ContainsKey(nm))
                    {
                        StatsConst.dict_runtimeFolderAndCount.Add(nm, photoCountofOneFolder);
                    }
                    else
                    {
                        //means the key nm is already present so update with new count and check through
                        // whether or not decreased or increased.
                        //Here by increased, it means count of the photo may be expected actual or loaded now.
                        //decresed means only loaded photo will be displayed.
                        int lastupdatedCount = StatsConst.dict_runtimeFolderAndCount[nm];
                        if (photoCountofOneFolder > lastupdatedCount)
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                lbl_photosCount.Foreground = Brushes.DarkBlue;
                            }));
                        }
                        else
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                lbl_photosCount.Foreground = Brushes.Gray;
                            }));
                        }
                        StatsConst.dict_runtimeFolderAndCount[nm] = photoCountofOneFolder;
                    }
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Custom constructor that reads a stored count instead of counting rows: in the "BY
        /// CUSTOM" view it takes photoCount from the customFolders row whose folder_viewName equals
        /// the quote-escaped folder name.
        /// </summary>
        public ucAllPhotosHome(string folderName, MainWindow mainLoc, string viewType, int countOfFiles)
        {
            InitializeComponent();
            try
            {
                bgw_getPhotosOnSelection = new BackgroundWorker();
                bgw_getPhotosOnSelection.DoWork += new DoWorkEventHandler(bgw_getPhotosOnSelection_DoWork);
                bgw_getPhotosOnSelection.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getPhotosOnSelection_RunWorkerCompleted);
                selectedView = viewType;
                int countOfCustomPhoto = 0;
                mainFrm = mainLoc;
                nm = folderName;
                given_customFolder = folderName;
                lbl_MonthYearName.Content = nm;
                int photoCountofOneFolder = 0;
                if (viewType.ToUpper() == "BY CUSTOM")
                {
                    //means folder without city and date in it
                    string countQuery = "Select photoCount from customFolders where folder_viewName='" + EscapeSqlValue(given_customFolder) + "'";
                    // The single value is shown as text first and then converted with
                    // Convert.ToInt32 for the colour comparison. A value that cannot be converted
                    // throws after the label is set, and the catch skips the colour and dictionary
                    // steps.
                    object countObj = pbmSqliteHelper.scalarQuery(countQuery);
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        lbl_photosCount.Content = "(" + countObj.ToString() + ")";
                    }));
                    
                    photoCountofOneFolder = Convert.ToInt32(countObj);
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        lbl_MonthYearName.ToolTip = "Click to view photos.";
                    }));
                    GridLayout.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(232, 232, 232));
                    //To show that count is increased during the runtime
                    if (!StatsConst.dict_runtimeFolderAndCount.ContainsKey(nm))
                    {
                        StatsConst.dict_runtimeFolderAndCount.Add(nm, photoCountofOneFolder);
                    }
                    else
                    {
                        //means the key nm is already present so update with new count and check through
                        // whether or not decreased or increased.
                        //Here by increased, it means count of the photo may be expected actual or loaded now.
                        //decresed means only loaded photo will be displayed.
                        int lastupdatedCount = StatsConst.dict_runtimeFolderAndCount[nm];
                        if (photoCountofOneFolder > lastupdatedCount)
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                lbl_photosCount.Foreground = Brushes.DarkBlue;
                            }));
                        }
                        else
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                lbl_photosCount.Foreground = Brushes.Gray;
                            }));
                        }
                        StatsConst.dict_runtimeFolderAndCount[nm] = photoCountofOneFolder;
                    }
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Custom constructor for a date range only: it counts organized, dated rows between the
        /// two dates with getPhotoCountOfCustoms_WO_city, inside a synchronous Dispatcher call,
        /// then records the count as the other tiles do.
        /// </summary>
        public ucAllPhotosHome(string folderName, MainWindow mainLoc, string viewType, DateTime startDate, DateTime endDate, string search)
        {
            InitializeComponent();
            try
            {
                bgw_getPhotosOnSelection = new BackgroundWorker();
                bgw_getPhotosOnSelection.DoWork += new DoWorkEventHandler(bgw_getPhotosOnSelection_DoWork);
                bgw_getPhotosOnSelection.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_getPhotosOnSelection_RunWorkerCompleted);
                selectedView = viewType;
                int countOfCustomPhoto = 0;
                mainFrm = mainLoc;
                nm = folderName;
                given_customFolder = folderName;
                givenStartDate = startDate;
                givenEndDate = endDate;
                givenSearch = search;
                lbl_MonthYearName.Content = nm;
               
                int photoCountofOneFolder = 0;
                if (viewType.ToUpper() == "BY CUSTOM")
                {                    
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            // Both date bounds are inclusive, because SQL BETWEEN includes its
                            // ends.
                            countOfCustomPhoto = getPhotoCountOfCustoms_WO_city(startDate, endDate);
                            lbl_photosCount.Content = "(" + countOfCustomPhoto.ToString() + ")";
                        }));
                    photoCountofOneFolder = countOfCustomPhoto;
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        lbl_MonthYearName.ToolTip = "Click to view photos.";
                    }));

                    GridLayout.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(232, 232, 232));
                    //To show that count is increased during the runtime
                    if (!StatsConst.dict_runtimeFolderAndCount.ContainsKey(nm))
                    {
                        StatsConst.dict_runtimeFolderAndCount.Add(nm, photoCountofOneFolder);
                    }
                    else
                    {
                        //means the key nm is already present so update with new count and check through
                        // whether or not decreased or increased.
                        //Here by increased, it means count of the photo may be expected actual or loaded now.
                        //decresed means only loaded photo will be displayed.
                        int lastupdatedCount = StatsConst.dict_runtimeFolderAndCount[nm];
                        if (photoCountofOneFolder > lastupdatedCount)
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                lbl_photosCount.Foreground = Brushes.DarkBlue;
                            }));
                        }
                        else
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                lbl_photosCount.Foreground = Brushes.Gray;
                            }));
                        }
                        StatsConst.dict_runtimeFolderAndCount[nm] =photoCountofOneFolder;
                    }
                }
            }
            catch (Exception ex)
            {
               if(StatsConst.showExceptionMessage)  MessageBox.Show(ex.ToString());
            }
        }

        private void bgw_getPhotosOnSelection_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
              
            }
            catch(Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        private void bgw_getPhotosOnSelection_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }
        
        /// <summary>
        /// Click loader for the UNRESOLVED tile. It runs the same query as GetCityNullFiles, so the
        /// rows listed are the ones counted on the tile, and it shows them under the title
        /// "Unresolved".
        /// </summary>
        public void GetCityNullFiles_toShow()
        {
              DataTable dt=new DataTable();
            // The shared list is cleared before the query, so a failing or empty query leaves it
            // empty instead of holding the previous selection, and nothing is displayed.
            StatsConst.listOfPhotosRquired.Clear(); 
            try
            {
                string nullCityQuery = "Select FileName from LatLongDetails where Lat is not null and City='' and Organized=1";
                dt = pbmSqliteHelper.readerQuery(nullCityQuery);
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    try
                    {
                        // DBNull.ToString returns "", so a NULL FileName adds an empty entry
                        // instead of throwing. The empty catch skips only the rows whose lookup
                        // fails.
                        StatsConst.listOfPhotosRquired.Add(dt.Rows[j]["FileName"].ToString());
                    }
                    catch (Exception ex)
                    {

                    }
                }

                if (StatsConst.listOfPhotosRquired.Count > 0)
                {
                      string nm="Unresolved";
                      int count=dt.Rows.Count;
                        // The count passed is the table's row count, which equals the list length
                        // unless an Add was skipped.
                        mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired,nm,count);
                }
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Click loader for the NOEXIF tile: the empty-Lat rows that GetFilesLatLonNull counts,
        /// titled "No EXIF data". Errors here are dropped without a message box, unlike the date
        /// and place loaders.
        /// </summary>
        public void GetFilesLatLonNull_toShow()
        {
            DataTable dt = new DataTable();
            StatsConst.listOfPhotosRquired.Clear();
            try
            {
                string emptyLatQuery = "Select FileName from LatLongDetails where Lat='' and Organized=1";
                dt = pbmSqliteHelper.readerQuery(emptyLatQuery);
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    try
                    {
                        StatsConst.listOfPhotosRquired.Add(dt.Rows[j]["FileName"].ToString());
                    }
                    catch (Exception ex)
                    {

                    }
                }

                if (StatsConst.listOfPhotosRquired.Count > 0)
                {
                    string nm = "No EXIF data";
                    int count = dt.Rows.Count;
                    mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired, nm, count);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Click handler: it first opens the main window's side menu for the tile's view, then
        /// picks a loader from the view and from the special month or city values. Each loader
        /// replaces StatsConst.listOfPhotosRquired and calls displayPhotosBySelection only when the
        /// list is not empty.
        /// </summary>
        private void panel_monthYear_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The view string is compared in upper case, so "By Date" and "BY DATE" both route
                // here; the side-menu call always receives the fixed mixed-case label.
                if (selectedView.ToUpper() == "BY DATE")
                {
                    mainFrm.OpenOrClose_SideMenu("By Date", "open");
                    if (given_month.ToUpper() == "WITHOUT DATE")
                    {
                        GetPhotos_ByWODate();
                    }
                    else
                    {
                        // A non-numeric year makes Convert.ToInt32 throw a FormatException, which
                        // the catch below handles after the side menu is already open.
                        GetPhotos_ByDate(given_month, Convert.ToInt32(given_year));
                    }

                }
                else if (selectedView.ToUpper() == "BY PLACE")
                {
                    mainFrm.OpenOrClose_SideMenu("By Place", "open");
                    // The bucket checks come before the plain city lookup; without them these
                    // tiles would query City='Unresolved' or City='NOEXIF' instead of their
                    // buckets.
                    if (given_city.ToUpper() == "UNRESOLVED")
                    {
                       GetCityNullFiles_toShow();
                    }
                    else if(given_city.ToUpper()=="NOEXIF")
                    {
                        GetFilesLatLonNull_toShow();
                    }
                    else
                    {
                        GetPhotos_ByPlace(given_city);
                    }
                }
                else if (selectedView.ToUpper() == "BY CUSTOM")
                {
                    // The custom view lists the folder on disk whichever custom constructor built
                    // the tile; the stored dates, cities and search text are not read here.
                    mainFrm.OpenOrClose_SideMenu("By Custom", "open");
                    getPhotosOfCustomsSelectedFolders(given_customFolder);
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        #region For Customs
        /// <summary>
        /// Lists every file of any extension in the named folder under "Custom folders" and in all
        /// its subfolders, as paths built from the searched directory, not the FileName values the
        /// database loaders use. A missing folder throws inside the try and is dropped, so nothing
        /// is displayed.
        /// </summary>
        public void getPhotosOfCustomsSelectedFolders(string selectedCustomFolderName)
        {
            try
            {
                StatsConst.listOfPhotosRquired.Clear();
                // The master folder text is joined to "Custom folders\" with no separator added,
                // so StatsConst.Organizer_MasterFolder has to end with a backslash for the path to
                // land inside it.
                string[] filesInDir = Directory.GetFiles(StatsConst.Organizer_MasterFolder + @"Custom folders\"+selectedCustomFolderName, "*", SearchOption.AllDirectories);
                foreach (string filePath in filesInDir)
                {
                    try
                    {
                        StatsConst.listOfPhotosRquired.Add(filePath);
                    }
                    catch (Exception ex)
                    {

                    }
                }
                if (StatsConst.listOfPhotosRquired.Count > 0)
                {
                    string nm = selectedCustomFolderName;
                    int count = filesInDir.Length;
                    mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired, nm, count);
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Counts organized rows with a non-null Img_Date between the two dates, both ends
        /// included; it returns 0 when the query throws.
        /// </summary>
        public int getPhotoCountOfCustoms_WO_city(DateTime startDate, DateTime endDate)
        {
            int countValue = 0;
            try
            {
                {
                    DataTable dt = new DataTable();
                    // For 1 March 2020 to 31 March 2020 the filter reads Img_Date between
                    // date('2020-03-01') and date('2020-03-31'), and the rows are ordered by
                    // Img_Date.
                    string query = "Select FileName from LatLongDetails  where Img_Date is not null and  Img_Date between date('" + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') and Organized=1 order by Img_Date";
                    dt = pbmSqliteHelper.readerQuery(query);
                    if (dt.Rows.Count > 0)
                    {
                        countValue = dt.Rows.Count;
                        return countValue;
                    }
                    else
                    {
                        countValue = dt.Rows.Count;
                        return countValue;

                    }
                }
            }
            catch (Exception ex)
            {
                return countValue;
            }
        }

        /// <summary>
        /// Counts the rows for a custom filter. With no cities only the date range applies, with no
        /// Organized condition. With cities, an OR list of City matches applies, plus the date
        /// range unless startDate falls on 1 January of year 1, in which case the cities alone
        /// decide. A null collection throws on Count, and the outer catch returns 0.
        /// </summary>
        public int getPhotoCountOfCustoms(StringCollection city, DateTime startDate, DateTime endDate)
        {
            int countValue = 0;
            try
            {
                if (city.Count == 0 )
                {
                    DataTable dt = new DataTable();
                    // This branch applies the date range even when startDate is the default year-1
                    // date, which then admits every dated row up to endDate.
                    string query = "Select FileName from LatLongDetails  where Img_Date is not null and  Img_Date between date('" + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') order by Img_Date";
                    dt = pbmSqliteHelper.readerQuery(query);
                    if (dt.Rows.Count > 0)
                    {
                        countValue = dt.Rows.Count;
                        return countValue;
                    }
                    else
                    {
                        countValue = dt.Rows.Count;
                        return countValue;

                    }
                }
                else
                {
                    try
                    {
                        // Opens the grouped City list. For one city "Pune" the finished text after
                        // the trim below is "...where (City='Pune' ) ".
                        string query = "Select FileName from LatLongDetails where (City='";

                        StringBuilder str = new StringBuilder();

                        int count = city.Count;

                        if (count > 0)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                // Each city is quote-escaped and followed by the separator, so
                                // {"Pune","Goa"} gives "(City='Pune' or City='Goa' or City='"
                                // before the trim.
                                query = query + EscapeSqlValue(city[i]) + "' or City='";
                            }
                            // Each city adds the 11-character text "' or City='"; cutting the last
                            // 9 leaves "' ", which closes the last value and keeps a space, and the
                            // parenthesis groups the cities. For {"Pune","Goa"} the text ends
                            // "(City='Pune' or City='Goa' ) ", so the date clause appended with
                            // "and" applies to every city.
                            query = query.Remove(query.Length - 9, 9) + ") ";
                        }
                        int selectStartYear = startDate.Year;
                        int selectStartMonth = startDate.Month;
                        int selectStartDay = startDate.Day;
                        // Only the date part is tested, so a startDate of 1 January, year 1, at
                        // any time of day still skips the date clause.
                        if (!((selectStartYear == 1) && (selectStartMonth == 1) && (selectStartDay == 1)))
                        {
                            // The appended text starts with "and" right after ") ", which
                            // completes the WHERE clause. Only startDate switches the filter on;
                            // endDate is used as given.
                            query = query + "and Img_Date is not null and Img_Date between date('" + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') order by Img_Date";

                            DataTable dt = new DataTable();

                            dt = pbmSqliteHelper.readerQuery(query);
                            if (dt.Rows.Count > 0)
                            {
                                countValue = dt.Rows.Count;
                                return countValue;
                            }
                            else
                            {
                                countValue = dt.Rows.Count;
                                return countValue;
                            }
                        }
                        else
                        {
                            DataTable dt = new DataTable();

                            // Cities only, with no date and no Organized condition.
                            dt = pbmSqliteHelper.readerQuery(query);
                            if (dt.Rows.Count > 0)
                            {
                                countValue = dt.Rows.Count;
                                return countValue;
                            }
                            else
                            {
                                countValue = dt.Rows.Count;
                                return countValue;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors from building or running the city query are shown here and give
                        // 0; the outer catch handles earlier failures such as a null collection.
                        if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
                        return countValue;
                    }
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
                return countValue;
            }
        }
        #endregion
        #region GetPhotoCounts with Date and city
        /// <summary>
        /// Counts organized rows whose Img_Date is the empty string; rows with Img_Date NULL are
        /// not included. The filter is the same as the list built by GetPhotos_ByWODate.
        /// </summary>
        public int getPhotosCount_byWODate()
        {
            DataTable dt = new DataTable();
            try
            {
                {

                    string query = "select FileName from LatLongDetails where Img_Date='' and Organized=1";

                    dt = pbmSqliteHelper.readerQuery(query);

                    return dt.Rows.Count;
                }

            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
                return dt.Rows.Count;
            }
        }

        /// <summary>
        /// Counts one month of one year. strftime('%m') and strftime('%Y') take the two-digit month
        /// and the four-digit year from Img_Date, and rows also need folderOrAccountRemoved=0 and
        /// Organized=1. For "Mar" and "2018" the filter reads strftime('%m',Img_Date)='03' and
        /// strftime('%Y',Img_Date)='2018', so a year passed as "18" matches nothing.
        /// </summary>
        public int getPhotosCount_byDate(string monthName, string year)
        {
            DataTable dt = new DataTable();
            try
            {

                string monthNameInTwoDigit = GetMonthInTwoDigit(monthName);
                {
                    // monthNameInTwoDigit comes from a fixed table and needs no escaping; the year
                    // is escaped because it reaches the query as passed in.
                    string query = "SELECT FileName from LatLongDetails where  strftime('%m',Img_Date) ='" + monthNameInTwoDigit
                        + "' and strftime('%Y', Img_Date) ='" + EscapeSqlValue(year) + "' and folderOrAccountRemoved=0 and Organized=1 order by Img_Date";

                    dt = pbmSqliteHelper.readerQuery(query);

                    return dt.Rows.Count;
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
                return dt.Rows.Count;
            }
        }

        /// <summary>
        /// Counts organized rows whose City equals the quote-escaped name. It pairs with the list
        /// from GetPhotos_ByPlace, which adds only an ordering.
        /// </summary>
        public int getPhotosCount_byPlace(string cityName)
        {
            DataTable dt = new DataTable();
            try
            {
                 string query = "SELECT FileName from LatLongDetails where City='" + EscapeSqlValue(cityName) + "' and Organized=1";

                    dt = pbmSqliteHelper.readerQuery(query);

                    return dt.Rows.Count;
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
                return dt.Rows.Count;
            }
        }

        private void bgw_getCountByDate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        private void bgw_getCountByPlace_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

         }

        /// <summary>
        /// Maps a month abbreviation in any case to its two-digit number, e.g. "sept" gives "09".
        /// The spellings are fixed: JUNE, JULY and SEPT have four letters and the rest three, so
        /// "Jun" or "Sep" returns "". A null month throws on ToUpper, and the catch returns "".
        /// </summary>
        public string GetMonthInTwoDigit(string month)
        {
            string monthNameInTwoDigit = "";
            try
            {
                if (month.ToUpper() == "JAN")
                {
                    monthNameInTwoDigit = "01";
                }
                else if (month.ToUpper() == "FEB")
                {
                    monthNameInTwoDigit = "02";
                }
                else if (month.ToUpper() == "MAR")
                {
                    monthNameInTwoDigit = "03";
                }
                else if (month.ToUpper() == "APR")
                {
                    monthNameInTwoDigit = "04";
                }
                else if (month.ToUpper() == "MAY")
                {
                    monthNameInTwoDigit = "05";
                }
                else if (month.ToUpper() == "JUNE")
                {
                    monthNameInTwoDigit = "06";
                }
                else if (month.ToUpper() == "JULY")
                {
                    monthNameInTwoDigit = "07";
                }
                else if (month.ToUpper() == "AUG")
                {
                    monthNameInTwoDigit = "08";
                }
                else if (month.ToUpper() == "SEPT")
                {
                    monthNameInTwoDigit = "09";
                }
                else if (month.ToUpper() == "OCT")
                {
                    monthNameInTwoDigit = "10";
                }
                else if (month.ToUpper() == "NOV")
                {
                    monthNameInTwoDigit = "11";
                }
                else if (month.ToUpper() == "DEC")
                {
                    monthNameInTwoDigit = "12";
                }

                // A name that matches no branch falls through all of them and returns the initial
                // empty string, which makes the date queries match no row.
                return monthNameInTwoDigit;
            }
            catch (Exception ex)
            {
                return monthNameInTwoDigit;
            }
        }

        /// <summary>
        /// Click-time list for a filter of cities and dates. It builds the same WHERE text as
        /// getPhotoCountOfCustoms, so the list and the count agree. Query failures are reported by
        /// the inner catch; the list, if not empty, is then shown under customFolderName with dt's
        /// row count.
        /// </summary>
        public void getPhotoOfCustoms(StringCollection city, DateTime startDate, DateTime endDate, string customFolderName)
        {
            try
            {
                StatsConst.listOfPhotosRquired.Clear();
                DataTable dt = new DataTable();
                try
                {
                    // With no cities only the date range applies, without Organized=1, matching
                    // the zero-city branch of the count method.
                    if (city.Count == 0)
                    {
                        string query = "Select FileName from LatLongDetails  where Img_Date is not null and  Img_Date between date('" + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') order by Img_Date";

                        dt = pbmSqliteHelper.readerQuery(query);
                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            try
                            {
                                StatsConst.listOfPhotosRquired.Add(dt.Rows[j]["FileName"].ToString());
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }
                    else
                    {
                        string query = "Select FileName from LatLongDetails where (City='";

                        StringBuilder str = new StringBuilder();

                        int count = city.Count;

                        if (count > 0)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                query = query + EscapeSqlValue(city[i]) + "' or City='";
                            }
                            // Same trim as in getPhotoCountOfCustoms: the last 9 characters of "'
                            // or City='" go, leaving "' " to close the last city, and the
                            // parenthesis groups the cities before the date clause.
                            query = query.Remove(query.Length - 9, 9) + ") ";
                        }
                        int selectStartYear = startDate.Year;
                        int selectStartMonth = startDate.Month;
                        int selectStartDay =  startDate.Day;
                        // Same default-date rule as the count method: a start of 1 January, year
                        // 1, drops the date clause, and the cities alone filter.
                        if (!((selectStartYear == 1) && (selectStartMonth == 1) && (selectStartDay == 1)))
                        {                           
                            query = query + "and Img_Date is not null and Img_Date between date('" + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') order by Img_Date";

                            dt = pbmSqliteHelper.readerQuery(query);
                            for (int j = 0; j < dt.Rows.Count; j++)
                            {
                                try
                                {
                                    StatsConst.listOfPhotosRquired.Add(dt.Rows[j]["FileName"].ToString());
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                        }
                        else
                        {
                            dt = pbmSqliteHelper.readerQuery(query);
                            for (int j = 0; j < dt.Rows.Count; j++)
                            {
                                try
                                {
                                    StatsConst.listOfPhotosRquired.Add(dt.Rows[j]["FileName"].ToString());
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
                    if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
                }

                if (StatsConst.listOfPhotosRquired.Count > 0)
                {
                    mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired, customFolderName, dt.Rows.Count);
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Click-time list matching getPhotoCountOfCustoms_WO_city: the same organized, dated rows
        /// between the two dates, ordered by Img_Date and shown under the given folder name.
        /// </summary>
        public void getPhotoOfCustoms_WO_City(DateTime startDate, DateTime endDate, string customeFolderName)
        {
            try
            {
                StatsConst.listOfPhotosRquired.Clear();
                DataTable dt = new DataTable();
                string query = "Select FileName from LatLongDetails  where Img_Date is not null and  Img_Date between date('" + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') and Organized=1 order by Img_Date";

                dt = pbmSqliteHelper.readerQuery(query);
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    try
                    {
                        StatsConst.listOfPhotosRquired.Add(dt.Rows[j]["FileName"].ToString());
                    }
                    catch (Exception ex)
                    {

                    }
                }
                if (StatsConst.listOfPhotosRquired.Count > 0)
                {
                    mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired, customeFolderName, dt.Rows.Count);
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Click loader for a month tile. It uses the same filters as getPhotosCount_byDate, so the
        /// rows listed are the ones counted, but the year arrives as an int parsed from the tile's
        /// text.
        /// </summary>
        private void GetPhotos_ByDate(string selectedMonth, int selectedYear)
        {
            try
            {
                StatsConst.listOfPhotosRquired.Clear();
                string monthNameInTwoDigit = GetMonthInTwoDigit(selectedMonth);

                {
                    DataTable dt = new DataTable();
                    // Like the tile count, this list requires folderOrAccountRemoved=0.
                    string query = "Select FileName from LatLongDetails where strftime('%m',Img_Date) ='" + monthNameInTwoDigit
                        + "' and strftime('%Y', Img_Date) = '" + selectedYear + "' and folderOrAccountRemoved=0 and Organized=1 order by Img_Date";

                    dt = pbmSqliteHelper.readerQuery(query);
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        try
                        {
                            StatsConst.listOfPhotosRquired.Add(dt.Rows[j]["FileName"].ToString());
                        }
                        catch (Exception ex)
                        {

                        }
                    }

                    if (StatsConst.listOfPhotosRquired.Count > 0)
                    {
                        // The title is the month then the year, e.g. "Jan 2019", the reverse of
                        // the tile's caption "2019 Jan".
                        string nm = selectedMonth + " " + selectedYear;
                        int count=dt.Rows.Count;
                        mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired, nm, count);
                    }
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Click loader for the "Without Date" tile: organized rows whose Img_Date is the empty
        /// string, as counted by getPhotosCount_byWODate, titled "Without Date".
        /// </summary>
        private void GetPhotos_ByWODate()
        {
            try
            {
                StatsConst.listOfPhotosRquired.Clear();

                {
                    DataTable dt = new DataTable();
                    string query = "select FileName from LatLongDetails where Img_Date='' and Organized=1";

                    dt = pbmSqliteHelper.readerQuery(query);
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        try
                        {
                            StatsConst.listOfPhotosRquired.Add(dt.Rows[j]["FileName"].ToString());
                        }
                        catch (Exception ex)
                        {

                        }
                    }

                    if (StatsConst.listOfPhotosRquired.Count > 0)
                    {
                        string nm = "Without Date";
                        int count = dt.Rows.Count;
                        mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired,nm,count);
                    }
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Click loader for a city tile: the rows counted by getPhotosCount_byPlace, with the city
        /// name as the title.
        /// </summary>
        private void GetPhotos_ByPlace(string city)
        {
            try
            {
                StatsConst.listOfPhotosRquired.Clear();

                {
                    DataTable dt = new DataTable();
                    // The ordering by Img_Date sets the order of the displayed list; the matching
                    // count query has no ordering because only the row count is used.
                    string query = "Select FileName from LatLongDetails where  City='" + EscapeSqlValue(city) + "' and Organized=1 order by Img_Date";

                    dt = pbmSqliteHelper.readerQuery(query);
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        try
                        {
                            StatsConst.listOfPhotosRquired.Add(dt.Rows[j]["FileName"].ToString());
                        }
                        catch (Exception ex)
                        {

                        }
                    }

                    if (StatsConst.listOfPhotosRquired.Count > 0)
                   {
                   string nm = city;
                   int count = dt.Rows.Count;
                        mainFrm.displayPhotosBySelection(StatsConst.listOfPhotosRquired,nm,count);
                    }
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
