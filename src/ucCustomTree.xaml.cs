/*
 * Shows a tree of photo groupings built by WorldArea.GetAll and, when a node is selected, fills
 * StatsConst.listOfPhotosRquired with the file names of photos from that node's month and year,
 * optionally narrowed to its city. Each constructor stores its arguments in fields and picks the
 * GetAll overload that matches them, so the tree's contents depend on which constructor was used.
 * A selection reads the node as a Country and branches on its Source text. The lookup methods only
 * fill the shared list without calling the main window, and every error is swallowed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Data;
namespace Organizer
{
    public partial class ucCustomTree : UserControl
    {
        string selection = "";
        string MenuType = "";
        /// <summary>
        /// dt_start and dt_end stay at DateTime's default, year 1, unless the date-range
        /// constructor supplies them.
        /// </summary>
        DateTime dt_start = new DateTime();
        DateTime dt_end = new DateTime();
        string CityChoosen = "";
        MainWindow mainWindowFrm;
        string selectedCustomView = "";
        public ucCustomTree()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Builds the tree from the option and menu type alone.
        /// </summary>
        public ucCustomTree(string option, string menuType, MainWindow locMainFrm)
        {
            InitializeComponent();
            mainWindowFrm = locMainFrm;
            MenuType = menuType;
            selection = option;
            tvMain.ItemsSource = WorldArea.GetAll(selection, MenuType);
        }


        /// <summary>
        /// Builds the tree limited to a date range, a city and a custom view name.
        /// </summary>
        public ucCustomTree(string option, string menuType, DateTime startDate, DateTime endDate
            , string selectedCity, MainWindow locMainFrm, string customeViewName)
        {
            InitializeComponent();
            mainWindowFrm = locMainFrm;
            MenuType = menuType;
            selection = option;
            dt_start = startDate;
            dt_end = endDate;
            CityChoosen = selectedCity;
            selectedCustomView = customeViewName;
            tvMain.ItemsSource = WorldArea.GetAll(selection, MenuType, dt_start, dt_end, CityChoosen, selectedCustomView);
        }

        /// <summary>
        /// Builds the tree limited to a city and a custom view name, without dates.
        /// </summary>
        public ucCustomTree(string option, string menuType, string selectedCity, MainWindow locMainFrm, string customeViewName)
        {
            InitializeComponent();
            mainWindowFrm = locMainFrm;
            MenuType = menuType;
            selection = option;
            CityChoosen = selectedCity;
            selectedCustomView = customeViewName;
            tvMain.ItemsSource = WorldArea.GetAll(selection, MenuType, CityChoosen, customeViewName);
        }

        private void tvMain_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Any failure, such as an empty selection or an item that isn't a Country, falls into
            // the empty catch and leaves the list as it was.
            try
            {
                TreeView tv_locMain = sender as TreeView;

                // Upper-casing makes the match case-insensitive, so "Date View" and "date view"
                // both select this branch.
                if (((Country)tv_locMain.SelectedItem).Source.ToUpper() == "DATE VIEW")
                {
                    string selectedMonth = ((Country)tv_locMain.SelectedItem).Selected_Month;
                    // Selected_Year must convert to an integer, or the exception ends the handler.
                    int selectedYear = Convert.ToInt32(((Country)tv_locMain.SelectedItem).Selected_Year);

                    GetPhotos_ByDate(selectedMonth, selectedYear);
                }
                else if (((Country)tv_locMain.SelectedItem).Source.ToUpper() == "PLACE VIEW")
                {
                    string city = ((Country)tv_locMain.SelectedItem).City_Name;
                    string selectedMonth = ((Country)tv_locMain.SelectedItem).Selected_Month;
                    int selectedYear = Convert.ToInt32(((Country)tv_locMain.SelectedItem).Selected_Year);

                    GetPhotos_ByPlace(city, selectedMonth, selectedYear);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Replaces the shared list with files from the given month and year, skipping rows where
        /// folderOrAccountRemoved isn't 0.
        /// </summary>
        private void GetPhotos_ByDate(string selectedMonth, int selectedYear)
        {
            try
            {

                StatsConst.listOfPhotosRquired.Clear();
                DataTable dtReader = new DataTable();
                // strftime('%m') yields a two-digit month, so March must arrive as "03" to match;
                // a null month becomes an empty string and matches nothing.
                string strQ = "Select FileName from LatLongDetails where strftime('%m',Img_Date) ='" + (selectedMonth ?? "").Replace("'", "''") + "' and strftime('%Y', Img_Date) = '" + selectedYear + "' and folderOrAccountRemoved=0 order by Img_Date";
                dtReader = pbmSqliteHelper.readerQuery(strQ);
                for (int i = 0; i < dtReader.Rows.Count; i++)
                {
                    try
                    {
                        // A row that fails to convert is skipped and the loop continues.
                        StatsConst.listOfPhotosRquired.Add(dtReader.Rows[i]["FileName"].ToString());
                    }
                    catch (Exception ex)
                    {
                        continue;
                    }

                }

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Same as the date lookup but also requires an exact City match; a null city is treated as
        /// an empty string.
        /// </summary>
        private void GetPhotos_ByPlace(string city, string selectedMonth, int selectedYear)
        {
            try
            {

                StatsConst.listOfPhotosRquired.Clear();
                DataTable dtReader = new DataTable();
                // Quotes in the city and month are doubled, and the year is inserted as digits,
                // for example '2021'.
                string strQ = "Select FileName from LatLongDetails where  City='" + (city ?? "").Replace("'", "''") + "' and " +
                     " strftime('%m',Img_Date) ='" + (selectedMonth ?? "").Replace("'", "''") + "' and strftime('%Y', Img_Date) = '" + selectedYear + "' and folderOrAccountRemoved=0 order by Img_Date";
                dtReader = pbmSqliteHelper.readerQuery(strQ);
                for (int i = 0; i < dtReader.Rows.Count; i++)
                {
                    try
                    {
                        StatsConst.listOfPhotosRquired.Add(dtReader.Rows[i]["FileName"].ToString());
                    }
                    catch (Exception ex)
                    {
                        continue;
                    }

                }

            }
            catch (Exception ex)
            {

            }
        }
    }
}
