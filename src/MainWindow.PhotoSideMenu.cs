using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.IO;
using System.Globalization;
using Microsoft.Win32;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ExifLib;
using System.ComponentModel;
using Awesomium.Core;
using Newtonsoft.Json;
using System.Device;
using System.Device.Location;
using FlickrNet;

namespace Organizer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// This is a function to write the customly saved folder information into db, so that subsequently can load while loading the window
        /// </summary>
        /// <param name="folder_viewName"></param>
        /// <param name="cityNames"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="photoCount"></param>
        public void insertCustomFoldesIntoDb(string folder_viewName, StringCollection cityNames, DateTime startDate, DateTime endDate, int photoCount)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // A null cityNames throws here, and the catch below swallows it, so no row is
                // inserted.
                int count_row = cityNames.Count;
                if (count_row > 0)
                {
                    for (int i = 0; i < count_row; i++)
                    {
                        sb.Append(cityNames[i]).Append(",");
                    }
                    // Drops the trailing comma left by the loop, so "Paris,Rome," becomes
                    // "Paris,Rome". This is skipped when the list is empty, because removing at
                    // index -1 would throw.
                    sb.Remove(sb.Length - 1, 1);
                }
                string safeViewName = (folder_viewName ?? "").Replace("'", "''");
                string safeCityNames = sb.ToString().Replace("'", "''");
                // Single quotes were doubled above because values are spliced into the SQL text.
                // City names are joined with commas and no escaping, so a city name that contains
                // a comma cannot be told apart when read back. Dates are stored as yyyy-MM-dd
                // text; for example 5 March 2021 becomes '2021-03-05'.
                string query = "INSERT INTO customFolders (folder_viewName, cityNames,startDate,endDate,photoCount) VALUES ('" + safeViewName + "','" + safeCityNames + "','" + startDate.ToString("yyyy-MM-dd") + "','" + endDate.ToString("yyyy-MM-dd") + "','" + photoCount + "')";
                int result = pbmSqliteHelper.insertDeleteUpdateQuery(query);
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// This BG worker will load initial load items in conjunction with load_AllPhotosControls(), which is called from UI thread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgw_loadAllphotosHomeAtStart_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {                
                /// get years and months from db(OrganizedFolders table) - null years and null months together
                photosHome_getYearsAndMonths();

                /// get city without null (i.e city is not null) from db(OrganizedFolders table)
                photosHome_getCityFolders();

                /// This is some housekeeping
                this.Dispatcher.Invoke((Action)(() =>
                {
                    /// Cleaning the scrollviewer content, without removing page control
                    wrapPanel_ByCustom.Children.Clear();
                }));

                /// getting the custom folders added by the user and adding them in scrollviwer content
                photosHome_getCustomFolders();

                /// get and show the count in organized text
                getAndShowTotalCount();

                /// get years/months from OrganizedFolders table , creating date label, filling them in variable table for latter insertion into db - for seperated classification 
                photosHome_getYearsAndMonths_InsertSeperate();

                /// get distinct cities from OrganizedFolders table , filling them in variable table for latter insertion into db for seperated classification
                InsertCity();

                /// get and show all the labels among distinct years in SideMenu
                OpenDateView_SideMenuFromFolders();

                /// get and show all the labels among distinct cities in SideMenu
                OpenPlaceView_SideMenuFromFolders();

                /// get and show all the labels of custom folders in SideMenu
                OpenCustom_SideMenu();
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }
                


        /// <summary>
        /// This is completion of load initial items
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgw_loadAllphotosHomeAtStart_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }


        /// <summary>
        /// This BG worker will load the photos on view to show to the user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgw_AllPhotosClick_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                /// Clean up and home page visibility
                this.Dispatcher.Invoke((Action)(() =>
                {                    
                    /// Cooliapsed all the child grids
                    AllGridCoolapsed();

                    /// make the non active the first menu icon
                    TopMenuIcon_Non_Active();

                    /// show the first view
                    grid_AllPhotosHome.Visibility = Visibility.Visible;

                    /// hide the display view
                    grid_DisplayPhotos.Visibility = Visibility.Collapsed;

                    /// show paging controls on home view
                    grid_TopMenu.Visibility = Visibility.Visible;

                    // These flags record which side menu sections are currently inserted into
                    // stkpnl_AllPhotoControls, and the insert positions in
                    // load_AllPhotosControls_afterClick_DatePlace depend on them. They are reset
                    // here together with the counters before the home view is reloaded.
                    StatsConst.placeChildrenAdded = false;
                    StatsConst.dateChildrenAdded = false;
                    StatsConst.countUC_date = 0;
                    StatsConst.countUC_place = 0;
                    StatsConst.countUC_custom = 0;
                }));

                /// load all the photos with seperation label , date wise and place wise and with paging
                load_AllPhotosControls();                
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }


        /// <summary>
        /// Please don't delete this - This might be useful in futurte for updating the count towards previos count
        /// </summary>
        /// <param name="count"></param>
        public void getAndShowTotalCount_TEMP(int count)
        {
            try
            {
                this.Dispatcher.Invoke((Action)(() =>
                    {
                        /// gives the count -  (totalPhotoSelected - duplicateCount)
                        lbl_ShowTotalPhotosCount.Content = count.ToString("#,0", CultureInfo.InvariantCulture);

                        /// gives the count -  (totalPhotoSelected - duplicateCount) + previously inserted count
                        lbl_PhotosCount.Content = "(" + count.ToString("#,0", CultureInfo.InvariantCulture) + ")";                      
                        
                    }));
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// This function will get the organized count from db (in multiple times organized, all the organization count will be increased)
        /// Then will set into the textblock in organizer page
        /// </summary>
        public void getAndShowTotalCount()
        {
            try
            {
                
                    // The database read happens on the worker thread. Only the label update is
                    // marshalled to the UI thread.
                    int dbValue = getTotalPhotoCount();
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        // The "#,0" format groups thousands with the invariant culture. For
                        // example 7 shows as "7" and 12345 shows as "12,345".
                        lbl_totalOrganizedToShowInApp.Content = "Total photos organized so far: " + dbValue.ToString("#,0", CultureInfo.InvariantCulture);
                    }));
                

               
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }

                /// <summary>
        /// This will give the totalphotocount which has been organized 
        /// </summary>
        /// <returns></returns>
        public int getTotalPhotoCount()
        {
            DataTable dt = new DataTable();
            try
            {
                // The email is matched as text inside the query, so single quotes are doubled to
                // keep the statement well formed. A null email is matched as the empty string.
                string query = "select count from orgCountTable where loginEmail='" + (StatsConst.Organizer_UserEmail ?? "").Replace("'", "''") + "'";
                object getCount = pbmSqliteHelper.scalarQuery(query);
                int resCount = 0;
                // A null result means no row exists for this login, and the count then stays 0.
                if(getCount != null)
                {
                resCount = Convert.ToInt32(getCount);
                }

                return resCount;
            }
            catch (Exception)
            {
                // dt is never filled, so any failure returns 0.
                return dt.Rows.Count;
            }

        }

        /// <summary>
        /// This is completion of loading the photo controls
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgw_AllPhotosClick_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }


        /// <summary>
        /// When Right hand side hamberg icon is clicked, this method will be triggered, starting a bg worker thread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_PhotoMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                /// True if the BackgroundWorker is running an asynchronous operation; otherwise false.
                if (!bgw_AllPhotosClick.IsBusy)
                    bgw_AllPhotosClick.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }

              
        /// <summary>
        /// This method is for making the controls uniform in their height and width inside the grid inside the wrap panel
        /// </summary>
        /// <param name="control"></param>
        public void ShowControl_customMenu(Control control)
        {
            try
            {
                control.VerticalAlignment = VerticalAlignment.Stretch;
                control.HorizontalAlignment = HorizontalAlignment.Stretch;
                // NaN restores automatic sizing, so together with Stretch the control fills its
                // grid cell instead of keeping a fixed size.
                control.Width = Double.NaN;
                control.Height = Double.NaN;
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }


        /// <summary>
        /// This method is for making the controls uniform in their height and width inside the grid inside the wrap panel
        /// </summary>
        /// <param name="control"></param>
        public void ShowControl_photoMenu(Control control)
        {
            try
            {
                control.VerticalAlignment = VerticalAlignment.Stretch;
                control.HorizontalAlignment = HorizontalAlignment.Stretch;
                control.Width = double.NaN;
                control.Height = double.NaN;
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }                
        
        /// <summary>
        /// This will be called from usercontrol "ucDateHeading" while clicking Show button on sidemenu to show/hide photos date/place wise
        /// </summary>
        /// <param name="index"></param>
        /// <param name="menuChoosen"></param>
        /// <param name="openOrClose"></param>
        public void OpenOrClose_SideMenu(int index, string menuChoosen, string openOrClose)
        {
            try
            {        
                // The two values travel as one comma-joined string and are split again in the
                // DoWork handler. menuChoosen must not contain a comma, or the split picks the
                // wrong parts. The index parameter is not used.
                string userParam = menuChoosen + "," + openOrClose;

                // A new worker is created on each call, so overlapping clicks run concurrently,
                // and each one changes the shared side menu panels on the UI thread.
                bgw_SideMenuDatePlaceCustom = new BackgroundWorker();
                bgw_SideMenuDatePlaceCustom.DoWork += new DoWorkEventHandler(bgw_SideMenuDatePlaceCustom_DoWork);
                bgw_SideMenuDatePlaceCustom.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_SideMenuDatePlaceCustom_RunWorkerCompleted);
                bgw_SideMenuDatePlaceCustom.RunWorkerAsync(userParam);
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }
        
        /// <summary>
        /// This will be called from usercontrol "ucDateHeading" while clicking prev and next cliking button on sidemenu to show photos date/place/custom wise
        /// </summary>
        /// <param name="menuChoosen"></param>
        /// <param name="openOrClose"></param>
        public void OpenOrClose_SideMenu(string menuChoosen, string openOrClose)
        {
            try
            {

                string userParam = menuChoosen + "," + openOrClose;
                bgw_SideMenuDatePlaceCustom = new BackgroundWorker();
                bgw_SideMenuDatePlaceCustom.DoWork += new DoWorkEventHandler(bgw_SideMenuDatePlaceCustom_DoWork);
                bgw_SideMenuDatePlaceCustom.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_SideMenuDatePlaceCustom_RunWorkerCompleted);
                bgw_SideMenuDatePlaceCustom.RunWorkerAsync(userParam);

            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }

        private void bgw_SideMenuDatePlaceCustom_DoWork(object sender, DoWorkEventArgs e)
        {
            // The argument has the form "<view>,<OPEN|CLOSE>". Index [1] throws if no comma is
            // present.
            string menuChoosen = e.Argument.ToString().Split(',')[0];
            string openOrClose = e.Argument.ToString().Split(',')[1];
            // Closing empties the custom panel, so it is rebuilt before it opens again.
            if (menuChoosen.ToUpper() == "BY CUSTOM" && openOrClose.ToUpper() == "OPEN") OpenCustom_SideMenu();
            load_AllPhotosControls_afterClick_DatePlace(menuChoosen, openOrClose);
        }

        private void bgw_SideMenuDatePlaceCustom_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
           
        }




        /// <summary>
        /// This will show the year/month values which have been collected from db - null year/month are not showing and they are shown under Place - with no exif as well 
        /// </summary>
        public void OpenDateView_SideMenuFromFolders()
        {
            try
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    /// remove the existing controls which have been added prevoiusly - control = grid_childHeadingInHomePage or Grid in home page - it has been used both for paging control - so better to remove from static class
                    if (StatsConst.dynamicWrapPanel_dateView.Children.Count > 0)
                    {
                        StatsConst.stkpnl_AllPhotoControls.Children.Remove(StatsConst.dynamicWrapPanel_dateView);
                    }
                }));

                /// creating new wrap panel for date view -> to show the heading with month and year - when user wants to browse by month and year
                this.Dispatcher.Invoke((Action)(() =>
                {
                    // A new panel is created each time instead of clearing the old one, so a panel
                    // still parented elsewhere is never reused.
                    StatsConst.dynamicWrapPanel_dateView = new System.Windows.Controls.WrapPanel();
                    StatsConst.dynamicWrapPanel_dateView.Orientation = Orientation.Vertical;
                }));

                DataTable tb_DisYear = new DataTable();
                // Only rows that have a year are listed here. Rows with a null year are listed
                // under place by OpenPlaceView_SideMenuFromFolders.
                string query_distinctYear = "select folderName,year,month from OrganizedFolders where year is not null";
                tb_DisYear = pbmSqliteHelper.readerQuery(query_distinctYear);

                /// beautification of arrow icons
                if (tb_DisYear.Rows.Count > 0)
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        StatsConst.temp_arrowIcon_date.Source = new BitmapImage(new Uri("pack://application:,,,/Images/down-arrow.png", UriKind.Absolute));
                    }));
                }

                // tb_DisYear and i are read inside a synchronous Invoke, so i still holds the
                // current iteration's value when the lambda runs.
                for (int i = 0; i < tb_DisYear.Rows.Count; i++)
                {
                    try
                    {
                        this.Dispatcher.Invoke((Action)(() =>
                            {
                                // A failure on one row is caught per iteration, so the remaining
                                // rows are still added.
                                ucDatePlaceCustomChild uc_Year = new ucDatePlaceCustomChild(tb_DisYear.Rows[i]["month"].ToString(), tb_DisYear.Rows[i]["year"].ToString(), this, "By Date");
                                StatsConst.dynamicWrapPanel_dateView.Children.Add(uc_Year);
                            }));

                    }
                    catch (Exception ex)
                    {
                        if (StatsConst.showExceptionMessage) 
                            MessageBox.Show(ex.ToString());
                    }
                }
            }

            catch (Exception)
            {

            }
        }

        /// <summary>
        /// This will show the distinct cities from db in Side menu
        /// </summary>
        public void OpenPlaceView_SideMenuFromFolders()
        {
            try
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    /// remove the existing controls which have been added prevoiusly - control = grid_childHeadingInHomePage or Grid in home page - it has been used both for paging control - so better to remove from static class
                    if (StatsConst.dynamicWrapPanel_placeView.Children.Count > 0)
                    {
                        StatsConst.stkpnl_AllPhotoControls.Children.Remove(StatsConst.dynamicWrapPanel_placeView);
                    }
                }));

                /// creating new wrap panel for place view -> to show the heading with place - when user wants to browse by place
                this.Dispatcher.Invoke((Action)(() =>
                {
                    StatsConst.dynamicWrapPanel_placeView = new System.Windows.Controls.WrapPanel();
                    StatsConst.dynamicWrapPanel_placeView.Orientation = Orientation.Vertical;
                }));


                DataTable tb_DistinctCity = new DataTable();
                // Place entries are the folders that have no year, which is the complement of the
                // date query.
                string query_distinctCity = "select folderName from OrganizedFolders where year is null";
                tb_DistinctCity = pbmSqliteHelper.readerQuery(query_distinctCity);

                /// beautification of arrow icons
                if (tb_DistinctCity.Rows.Count > 0)
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        StatsConst.temp_arrowIcon_place.Source = new BitmapImage(new Uri("pack://application:,,,/Images/down-arrow.png", UriKind.Absolute));
                    }));
                }


                for (int j = 0; j < tb_DistinctCity.Rows.Count; j++)
                {
                    try
                    {
                        // city is copied to a local before Invoke, so the lambda does not read the
                        // DataTable row on the UI thread.
                        string city = tb_DistinctCity.Rows[j]["folderName"].ToString();
                        Console.WriteLine(city);
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            ucDatePlaceCustomChild uc_Place = new ucDatePlaceCustomChild(city,this, "By Place");
                            StatsConst.dynamicWrapPanel_placeView.Children.Add(uc_Place);
                        }));
                    }
                    catch (Exception ex)
                    {
                        if (StatsConst.showExceptionMessage) 
                            MessageBox.Show(ex.ToString());
                    }
                }
            }
            catch (Exception)
            {

            }
        } 

        /// <summary>
        /// This will show the year/month values which have been collected from uc variables
        /// </summary>
        public void OpenDateView_SideMenu()
        {
            try
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    /// remove the existing controls which have been added prevoiusly - control = grid_childHeadingInHomePage or Grid in home page - it has been used both for paging control - so better to remove from static class
                    if (StatsConst.dynamicWrapPanel_dateView.Children.Count > 0)
                    {
                        StatsConst.stkpnl_AllPhotoControls.Children.Remove(StatsConst.dynamicWrapPanel_dateView);
                    }
                }));

                /// creating new wrap panel for date view -> to show the heading with month and year - when user wants to browse by month and year
                this.Dispatcher.Invoke((Action)(() =>
                {
                    StatsConst.dynamicWrapPanel_dateView = new System.Windows.Controls.WrapPanel();
                    StatsConst.dynamicWrapPanel_dateView.Orientation = Orientation.Vertical;
                }));

                DataTable tb_DisYear = new DataTable();
                tb_DisYear = getDistinct_Year();

                /// beautification of arrow icons
                if (tb_DisYear.Rows.Count > 0)
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        StatsConst.temp_arrowIcon_date.Source = new BitmapImage(new Uri("pack://application:,,,/Images/down-arrow.png", UriKind.Absolute));
                    }));
                }

                    for (int i = 0; i < tb_DisYear.Rows.Count; i++)
                    {
                        try
                        {
                            DataTable tb_DisMonth = new DataTable();
                            // The months are fetched per distinct year, giving one child per year
                            // and month pair.
                            tb_DisMonth = getMonthsByYear(Convert.ToInt32(tb_DisYear.Rows[i]["year"]));

                            for (int j = 0; j < tb_DisMonth.Rows.Count; j++)
                            {
                                try
                                {
                                    // The month number is converted to a name before the child is
                                    // built, so the child receives the name rather than the number
                                    // used by OpenDateView_SideMenuFromFolders.
                                    string monthName = StatsConst.GetMonthName(Convert.ToInt32(tb_DisMonth.Rows[j]["month"]));
                                    string monthYear = monthName + " " + tb_DisYear.Rows[i]["year"].ToString();
                                    Console.WriteLine(monthYear);
                                    this.Dispatcher.Invoke((Action)(() =>
                                    {
                                        ucDatePlaceCustomChild uc_Year = new ucDatePlaceCustomChild(monthName, tb_DisYear.Rows[i]["year"].ToString(), this, "By Date");
                                        StatsConst.dynamicWrapPanel_dateView.Children.Add(uc_Year);
                                    }));
                                }
                                catch (Exception ex)
                                {
                                    if (StatsConst.showExceptionMessage) 
                                        MessageBox.Show(ex.ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            if (StatsConst.showExceptionMessage) 
                                MessageBox.Show(ex.ToString());
                        }
                    }

                // A separate "Without Date" entry is added only when such files exist, after all
                // the dated entries.
                int count_filesWithoutDate = GetWithOutDateFiles();
                if (count_filesWithoutDate > 0)
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        ucDatePlaceCustomChild uc_Year = new ucDatePlaceCustomChild("Without Date", "without", this, "By Date");
                        StatsConst.dynamicWrapPanel_dateView.Children.Add(uc_Year);
                    }));

                }
            }
            catch (Exception)
            {

            }
        }

        public void OpenPlaceView_SideMenu()
        {
            try
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    /// remove the existing controls which have been added prevoiusly - control = grid_childHeadingInHomePage or Grid in home page - it has been used both for paging control - so better to remove from static class
                    if (StatsConst.dynamicWrapPanel_placeView.Children.Count > 0)
                    {
                        StatsConst.stkpnl_AllPhotoControls.Children.Remove(StatsConst.dynamicWrapPanel_placeView);
                    }
                }));

                /// creating new wrap panel for place view -> to show the heading with place - when user wants to browse by place
                this.Dispatcher.Invoke((Action)(() =>
                {
                    StatsConst.dynamicWrapPanel_placeView = new System.Windows.Controls.WrapPanel();
                    StatsConst.dynamicWrapPanel_placeView.Orientation = Orientation.Vertical;
                }));


                DataTable tb_DistinctCity = new DataTable();
                tb_DistinctCity = getDistinct_City();

                /// beautification of arrow icons
                if (tb_DistinctCity.Rows.Count > 0)
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        StatsConst.temp_arrowIcon_place.Source = new BitmapImage(new Uri("pack://application:,,,/Images/down-arrow.png", UriKind.Absolute));
                    }));
                }

                
                    for (int j = 0; j < tb_DistinctCity.Rows.Count; j++)
                    {
                        try
                        {
                            string city = tb_DistinctCity.Rows[j]["city"].ToString();
                            Console.WriteLine(city);
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                ucDatePlaceCustomChild uc_Place = new ucDatePlaceCustomChild(city, this, "By Place");
                                StatsConst.dynamicWrapPanel_placeView.Children.Add(uc_Place);
                            }));
                        }
                        catch (Exception ex)
                        {
                            if (StatsConst.showExceptionMessage) 
                                MessageBox.Show(ex.ToString());
                        }
                    }

                // The "noexif" entry is appended last and only when files with no latitude or
                // longitude exist.
                int count_latLon_Files = GetFilesLatLonNull();
                if (count_latLon_Files > 0)
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        ucDatePlaceCustomChild uc_Place = new ucDatePlaceCustomChild("noexif", this, "By Place");
                        StatsConst.dynamicWrapPanel_placeView.Children.Add(uc_Place);
                    }));
                }
                
            }
            catch (Exception)
            {

            }
        }


        public void OpenCustom_SideMenu()
        {
            try
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    if (StatsConst.dynamicWrapPanel_customView.Children.Count > 0)
                    {
                        StatsConst.stkpnl_AllPhotoControls.Children.Remove(StatsConst.dynamicWrapPanel_customView);
                    }
                }));

                this.Dispatcher.Invoke((Action)(() =>
                {
                    StatsConst.dynamicWrapPanel_customView = new System.Windows.Controls.WrapPanel();
                    StatsConst.dynamicWrapPanel_customView.Orientation = Orientation.Vertical;
                }));

                DataTable dt_cst = new DataTable();
                string query_cst = "Select folder_viewName,cityNames,startDate,endDate,photoCount from customFolders";
                dt_cst = pbmSqliteHelper.readerQuery(query_cst);

                /// load the folders names under custom folder to show to the user
                if (dt_cst.Rows.Count > 0)
                {
                    for (int i = 0; i < dt_cst.Rows.Count; i++)
                    {

                        try
                        {
                            /// load into text specific user group's photos count
                            string[] files = Directory.GetFiles(StatsConst.Organizer_MasterFolder + @"Custom folders\" + dt_cst.Rows[i]["folder_viewName"].ToString(), "*", SearchOption.AllDirectories);
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                // i is read inside a synchronous Invoke, so it still holds the
                                // current iteration's value.
                                ucDatePlaceCustomChild uc_cst = new ucDatePlaceCustomChild(dt_cst.Rows[i]["folder_viewName"].ToString(), this, "By Custom", files.Length);
                                StatsConst.dynamicWrapPanel_customView.Children.Add(uc_cst);

                            }));
                        }
                        catch (Exception)
                        {
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
        }



        public void load_AllPhotosControls_afterClick_DatePlace(string view, string openOrClose)
        {
            try
            {
               
                    /// This is for removing the child first before adding the same child to reflact the change -  chenges like chkbox checked and unchecked options
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        /// making all the controls visibile to show the all photo controls as usual - it will be helpful to close the specific date picture while click on the show button so that other datewise pictures will be kept open
                        if (StatsConst.stkpnl_AllPhotoControls.Children.Count > 0)
                        {
                            // The stacking order in stkpnl_AllPhotoControls is fixed: date panel,
                            // then place panel, then custom panel. The Insert indexes assume
                            // header controls sit between them, so changing the stack panel layout
                            // means updating every index below.
                            if ((view.ToUpper() == "BY DATE"))
                            {
                                // The single & evaluates both sides without short-circuiting,
                                // which only matters if openOrClose is null.
                                if ((view.ToUpper() == "BY DATE") & (openOrClose.ToUpper() == "CLOSE"))
                                {
                                    StatsConst.stkpnl_AllPhotoControls.Children.Remove(StatsConst.dynamicWrapPanel_dateView);
                                    StatsConst.dateChildrenAdded = false;
                                }
                                else if ((view.ToUpper() == "BY DATE") & (openOrClose.ToUpper() == "OPEN"))
                                {
                                    // Index 1 places the date panel directly after the first
                                    // child. Insert throws if the panel already has a parent, so
                                    // OPEN must not be repeated without a CLOSE in between.
                                    StatsConst.stkpnl_AllPhotoControls.Children.Insert(1, StatsConst.dynamicWrapPanel_dateView);
                                    scroll_PhotosControls.Content = StatsConst.stkpnl_AllPhotoControls;
                                    StatsConst.dateChildrenAdded = true;
                                }
                            }
                            else if (view.ToUpper() == "BY PLACE")
                            {
                                if ((view.ToUpper() == "BY PLACE") & (openOrClose.ToUpper() == "OPEN"))
                                {
                                    if (StatsConst.dateChildrenAdded == true)
                                    {
                                        // The place panel shifts one position further down when
                                        // the date panel is present: index 3 instead of 2.
                                        StatsConst.stkpnl_AllPhotoControls.Children.Insert(3, StatsConst.dynamicWrapPanel_placeView);
                                        StatsConst.placeChildrenAdded = true;
                                    }
                                    else
                                    {
                                        StatsConst.stkpnl_AllPhotoControls.Children.Insert(2, StatsConst.dynamicWrapPanel_placeView);
                                        StatsConst.placeChildrenAdded = true;
                                    }
                                   
                                    scroll_PhotosControls.Content = StatsConst.stkpnl_AllPhotoControls;
                                }
                                else if ((view.ToUpper() == "BY PLACE") & (openOrClose.ToUpper() == "CLOSE"))
                                {
                                    StatsConst.stkpnl_AllPhotoControls.Children.Remove(StatsConst.dynamicWrapPanel_placeView);
                                    StatsConst.placeChildrenAdded = false;
                                    scroll_PhotosControls.Content = StatsConst.stkpnl_AllPhotoControls;
                                }
                            }
                            else if (view.ToUpper() == "BY CUSTOM")
                            {
                                if ((view.ToUpper() == "BY CUSTOM") & (openOrClose.ToUpper() == "OPEN"))
                                {
                                    if ((StatsConst.dateChildrenAdded == true) & (StatsConst.placeChildrenAdded == true))
                                    {
                                        try
                                        {
                                            // The index depends on how many of the date and place
                                            // panels are present, giving 5, 4, 4 or 3. The catch
                                            // hides an out-of-range index or a panel that is
                                            // already parented.
                                            StatsConst.stkpnl_AllPhotoControls.Children.Insert(5, StatsConst.dynamicWrapPanel_customView);
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                    else if ((StatsConst.dateChildrenAdded == true) & (StatsConst.placeChildrenAdded == false))
                                    {
                                        try
                                        {
                                            StatsConst.stkpnl_AllPhotoControls.Children.Insert(4, StatsConst.dynamicWrapPanel_customView);
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                    else if ((StatsConst.dateChildrenAdded == false) & (StatsConst.placeChildrenAdded == true))
                                    {
                                        try
                                        {
                                            StatsConst.stkpnl_AllPhotoControls.Children.Insert(4, StatsConst.dynamicWrapPanel_customView);
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                    else if ((StatsConst.dateChildrenAdded == false) & (StatsConst.placeChildrenAdded == false))
                                    {
                                        try
                                        {
                                            // When neither the date nor the place panel is open,
                                            // the custom panel is detached before it is
                                            // re-inserted at index 3, so no duplicate parent
                                            // exists.
                                            StatsConst.stkpnl_AllPhotoControls.Children.Remove(StatsConst.dynamicWrapPanel_customView);
                                            StatsConst.stkpnl_AllPhotoControls.Children.Insert(3, StatsConst.dynamicWrapPanel_customView);
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                    scroll_PhotosControls.Content = StatsConst.stkpnl_AllPhotoControls;
                                }
                                else if ((view.ToUpper() == "BY CUSTOM") & (openOrClose.ToUpper() == "CLOSE"))
                                {
                                    StatsConst.stkpnl_AllPhotoControls.Children.Remove(StatsConst.dynamicWrapPanel_customView);
                                    // Closing also clears the custom entries, so they must be
                                    // rebuilt before they can be shown again.
                                    StatsConst.dynamicWrapPanel_customView.Children.Clear();
                                    scroll_PhotosControls.Content = StatsConst.stkpnl_AllPhotoControls;
                                }
                            }
                        }
                    }));
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }

        #region Dedupe

        /// <summary>
        /// This is for making the controls uniform in their height and width inside the grid inside the wrap panel
        /// </summary>
        /// <param name="control"></param>
        public void ShowControl_dedupeMenu(Control control)
        {
            try
            {
                control.VerticalAlignment = VerticalAlignment.Stretch;
                control.HorizontalAlignment = HorizontalAlignment.Stretch;
                control.Width = double.NaN;
                control.Height = double.NaN;
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }
        
        
        /// <summary>
        /// This is loading the contorl for middle area in dedupe section
        /// </summary>
        private void load_DedupeControls()
        {
            try
            {
                StackPanel menuPanel = new StackPanel();
                menuPanel.Orientation = System.Windows.Controls.Orientation.Vertical;

                ///Loading the top menu control in the first stack panel
                for (int i = 0; i < 1; i++)
                {
                    try
                    {
                        uc_TopMenuPhotosAndDedupe uc_Topmenu;
                        switch (i)
                        {
                            case 0:
                                uc_Topmenu = new uc_TopMenuPhotosAndDedupe("DATE VIEW", "Duplicates", this);
                                menuPanel.Children.Add(uc_Topmenu);
                                break;
                            default:
                                break;
                        }

                    }
                    catch (Exception)
                    {

                    }
                }
                // The menu goes where the photos side menu goes, in its column.
                scroll_PhotosControls.Content = menuPanel;
                grid_DashboardAndPhotos.Visibility = grid_PhotosItems.Visibility = Visibility.Visible;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// This function opens the dedupe page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_DedupeMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The other grids are collapsed first, so only the dedupe display grid and the side
            // menu that load_DedupeControls fills are visible afterwards.
            AllGridCoolapsed();
            grid_DisplayPhotos.Visibility = Visibility.Visible;

            /// make the non active the first menu icon
            TopMenuIcon_Non_Active();

            /// load dedupe controls
            load_DedupeControls();
        }

        #endregion Dedupe

        #region Flickr

        /// <summary>
        /// This will load photos from database after user filters the photos and wants to see the photos based upon the his filtration.
        /// </summary>
        /// <param name="listToDisplay"></param>
        /// <param name="folderName"></param>
        /// <param name="countToShow"></param>
        public void displayPhotosBySelection(List<string> listToDisplay, string folderName, int countToShow)
        {
            try
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    // The previous items and page numbers are cleared and the page index reset to
                    // 0 before a new set is loaded, so no pages from the earlier folder remain.
                    // When listToDisplay is empty, the view is left cleared but not switched.
                    clrItems();
                    pageCollection.Clear();
                    StatsConst.currentPageIndex = 0;
                    if (listToDisplay.Count > 0)
                    {
                        ///show the grid for new view
                        grid_AllPhotosHome.Visibility = System.Windows.Visibility.Collapsed;
                        grid_DisplayPhotos.Visibility = System.Windows.Visibility.Visible;
                        showPagingContents();
                        StatsConst.totalPhotosInFolder = listToDisplay.Count;

                        for (int p = 0; p < listToDisplay.Count; p++)
                        {
                            // Entries are appended to list, which clrItems is expected to have
                            // emptied.
                            list.Add(new PhotoViewModel(listToDisplay[p]));
                        }

                        // This is ceiling division for the page count. For example, 25 photos at
                        // 10 per page gives 2 full pages plus a remainder, so 3 pages.
                        // items_per_page must be non-zero.
                        StatsConst.total_page = list.Count / StatsConst.items_per_page;
                        if (list.Count % StatsConst.items_per_page != 0)
                        {
                            StatsConst.total_page = StatsConst.total_page + 1;
                        }

                        for (int i = 1; i <= StatsConst.total_page; i++)
                        {
                            pageCollection.Add(i);

                        }

                        /// Initilization of Text - showing file name of same name

                        lbl_ShowFolderName.Content = folderName;
                        lbl_ShowFolderPhotoCount.Content = "(" + countToShow.ToString() + ")";

                        loadPhotosIntoLocalList_FirstPage();
                    }

                }));
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// This loads and shows the first page of the displayed photos
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_FirstPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    // The check is against page 1. After displayPhotosBySelection the index is 0,
                    // so this branch still reloads.
                    if (StatsConst.currentPageIndex == 1)
                    {
                        MessageBox.Show("You are on First page.");
                    }
                    else
                    {
                        list_local.Clear();
                        StatsConst.currentPageIndex = 1;
                        // Page 1 covers the indices 0 to items_per_page - 1, capped at list.Count.
                        // For example, with 10 per page and 4 items it covers 0 to 3.
                        for (int i = (StatsConst.currentPageIndex - 1) * StatsConst.items_per_page; i < StatsConst.items_per_page * StatsConst.currentPageIndex && i < list.Count; i++)
                        {
                            list_local.Add(list[i]);
                        }
                        txb_showingPage.Text = "Page  " + StatsConst.currentPageIndex + " of " + StatsConst.total_page;
                        // Rebinding DataContext to list_local shows only the current page.
                        this.DataContext = list_local;
                    }
                }));
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// This loads and shows the previous page of the displayed photos
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_PrevPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The decrement happens only when the index is above 1, so it never goes below 1
                // here.
                if (StatsConst.currentPageIndex == 1)
                {
                    System.Windows.MessageBox.Show("You are on First page.", "Organizer", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                else if (StatsConst.currentPageIndex > 1)
                {
                    StatsConst.currentPageIndex--;
                    // The label shows a 1-based range for the new page. For example, page 2 with
                    // 10 per page reads "11 to 20 of N".
                    txb_showingPage.Text = ((StatsConst.currentPageIndex * StatsConst.items_per_page) - (StatsConst.items_per_page - 1)).ToString() + " to " + (StatsConst.currentPageIndex * StatsConst.items_per_page) + " of " + list.Count.ToString();
                    this.loadPhotosIntoLocalList_Prevpage();
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }
         
        /// <summary>
        /// This function will execute the physical photos loading after filtration, loading of photos based of the on the items per page loaded
        /// </summary>
        public void loadPhotosIntoLocalList_Prevpage()
        {
            try
            {
                this.Dispatcher.Invoke((Action)(() =>
                    {
                        list_local.Clear();
                        if (StatsConst.currentPageIndex == 0)
                        {
                            // Index 0 is handled separately because the general branch below would
                            // count down from index 0.
                            for (int i = StatsConst.currentPageIndex * StatsConst.items_per_page; i < StatsConst.items_per_page; i++)
                            {
                                list_local.Add(list[i]);
                            }
                            this.DataContext = list_local;
                        }
                        else
                        {
                            // Page number index covers (index-1)*items_per_page up to
                            // index*items_per_page - 1. For example, index 2 with 10 per page
                            // reads items 10 to 19.
                            for (int i = (StatsConst.currentPageIndex - 1) * StatsConst.items_per_page; i < StatsConst.items_per_page * StatsConst.currentPageIndex; i++)
                            {
                                list_local.Add(list[i]);
                            }
                            this.DataContext = list_local;
                        }
                    }));
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }

                /// <summary>
        /// This is for clicking of the next button after doing the filtration of the photo items to be displayed - same kind of like the organized pages' photos
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_NextPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The page is loaded before the index is advanced, so
                // loadPhotosIntoLocalList_Nextpage sees the old index.
                if (StatsConst.currentPageIndex == StatsConst.total_page)
                {
                    System.Windows.MessageBox.Show("You are on Last page.", "Organizer", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                else if (StatsConst.currentPageIndex == StatsConst.total_page - 1)
                {
                    this.loadPhotosIntoLocalList_Nextpage();
                    // This is the final page, so the upper bound is list.Count rather than a full
                    // page. For example, 25 items at 10 per page reads "21 to 25 of 25".
                    txb_showingPage.Text = ((StatsConst.currentPageIndex) * StatsConst.items_per_page + 1) + " to " + list.Count.ToString() + " of " + list.Count.ToString();
                    StatsConst.currentPageIndex++;
                }
                else if (StatsConst.currentPageIndex < StatsConst.total_page - 1)
                {
                    this.loadPhotosIntoLocalList_Nextpage();
                    txb_showingPage.Text = ((StatsConst.currentPageIndex) * StatsConst.items_per_page + 1) + " to " + ((StatsConst.currentPageIndex + 1) * StatsConst.items_per_page) + " of " + list.Count.ToString();
                    StatsConst.currentPageIndex++;
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) 
                    MessageBox.Show(ex.ToString());
            }
        }

        #endregion Flickr
    }
}
