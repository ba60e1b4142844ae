/*
 * Shows one saved custom folder as a clickable tile and, when clicked, loads that folder's stored
 * filter and hands the matching photo file names to the main window. The constructor keeps the
 * folder name, which is the lookup key in the customFolders table, and the MainWindow that
 * receives the results. A click highlights this tile, records it in StatsConst so the next click
 * can reset it, then reads cityNames and the date range and picks a date-only or a place-and-date
 * query against LatLongDetails. Both query paths refill StatsConst.listOfPhotosRquired and pass
 * it, the folder name and its count to displayPhotosBySelection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Data;
namespace Organizer
{
    public partial class ucCustomFolders : UserControl
    {
        /// <summary>
        /// Used both as the customFolders lookup key and as the title passed to the main window.
        /// </summary>
        string givenFolderName = "";
        /// <summary>
        /// Only set by the three-argument constructor; the parameterless one leaves it null.
        /// </summary>
        MainWindow mainFrm;

        public ucCustomFolders()
        {
            InitializeComponent();
        }
        public ucCustomFolders(string folder_name, MainWindow mainLoc, string photoCount)
        {
            InitializeComponent();
            mainFrm = mainLoc;
            lbl_Name.Content = folder_name;
            // The count is shown as given, so "12" is displayed as "12 photos".
            lbl_photoCount.Content = photoCount + " photos";
            givenFolderName = folder_name;
        }



        private void LayOutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Resets the previously clicked tile to the RGB 240,240,240 background before this
                // one becomes the remembered tile, so only the latest click stays highlighted.
                StatsConst.gridOLD_uc_AddCustom.Background = new SolidColorBrush(Color.FromRgb(240, 240, 240));
                Grid clickedGrid = sender as Grid;
                StatsConst.gridOLD_uc_AddCustom = clickedGrid;
                SolidColorBrush _br = clickedGrid.Background as SolidColorBrush;
                LayOutRoot.Background = Brushes.LightGray;

                DataTable dt = new DataTable();
                string folder_viewName = givenFolderName;
                // Single quotes are doubled so a name such as Kid's Party stays inside the SQL
                // string literal as 'Kid''s Party'.
                string strQuery = "Select folder_viewName,cityNames,startDate,endDate from customFolders where folder_viewName='" + folder_viewName.Replace("'", "''") + "'";
                dt = pbmSqliteHelper.readerQuery(strQuery);
                // If there is no matching row, nothing is queried or displayed.
                if (dt.Rows.Count > 0)
                {
                    string cityNames = dt.Rows[0]["cityNames"].ToString();

                    DateTime startDate = Convert.ToDateTime(dt.Rows[0]["startDate"]);
                    DateTime endDate = Convert.ToDateTime(dt.Rows[0]["endDate"]);
                    // An empty cityNames value means the folder filters by dates alone; otherwise
                    // the place query applies both the cities and the dates.
                    if (cityNames == "")
                    {
                        GetPhotos_ByDate(startDate, endDate);

                    }
                    else
                    {
                        GetPhotos_ByPlace(cityNames, startDate, endDate);
                    }
                }
            }
            catch (Exception ex)
            { 
                // Errors are shown only when StatsConst.showExceptionMessage is set; otherwise
                // they are dropped.
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
          
        }

        /// <summary>
        /// Collects the file names of photos whose Img_Date lies in the inclusive range, ordered by
        /// date, and sends them to the main window.
        /// </summary>
        private void GetPhotos_ByDate(DateTime startDate, DateTime endDate)
        {
            try
            {
                List<string> photoFiles = StatsConst.listOfPhotosRquired;
                // The list is emptied first so names from an earlier selection don't mix with this
                // one.
                photoFiles.Clear();
                DataTable dtReader = new DataTable();                
                // Dates are formatted as yyyy-MM-dd for SQLite's date(), so 5 March 2021 becomes
                // date('2021-03-05').
                string strQ = "Select FileName from LatLongDetails  where Img_Date is not null and  Img_Date between date('" + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') order by Img_Date";
                dtReader = pbmSqliteHelper.readerQuery(strQ);
                if (dtReader.Rows.Count > 0)
                {
                    for (int i = 0; i < dtReader.Rows.Count; i++)
                    {
                        try
                        {
                            photoFiles.Add(dtReader.Rows[i]["FileName"].ToString());
                        }
                        catch (Exception ex)
                        {
                            // A row that fails to convert is skipped and the rest are still
                            // collected.
                            continue;
                        }

                    } 
                    // Reached only when the query returned at least one row, so an empty result
                    // leaves the main window unchanged.
                    mainFrm.displayPhotosBySelection(photoFiles, givenFolderName, photoFiles.Count);
                }
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }

        }
        /// <summary>
        /// Builds a query for one or more comma-separated cities, adds the date range unless
        /// startDate is the default date, and sends any matches to the main window.
        /// </summary>
        private void GetPhotos_ByPlace(string city, DateTime startDate, DateTime endDate)
        {
            try
            {
                List<string> photoFiles = StatsConst.listOfPhotosRquired;
                photoFiles.Clear();
                DataTable dtReader = new DataTable();               
                // These parts are only used to detect DateTime's default value, 1 January of year
                // 1.
                int year = startDate.Year; int m = startDate.Month; int d = startDate.Day;
                string strQ = "Select FileName from LatLongDetails where (City='";
                if (city.Contains(','))
                {//multi selection
                    int len = city.Split(',').Length;
                    for (int i = 0; i < len; i++)
                    {
                        // Each city is appended followed by a trailing "' or City='" for the next
                        // one.
                        strQ = strQ + city.Split(',')[i].Replace("'", "''") + "' or City='";
                    }
                    // Cutting the last 9 characters drops the unneeded "or City='" but keeps its
                    // leading "' ", so "A,B" becomes (City='A' or City='B' ) after the closing
                    // parenthesis is added.
                    strQ = strQ.Remove((strQ.Length - 9), 9);
                    strQ = strQ + ")";
                }
                else
                {
                    //single selection
                    if (city != "")
                    {
                        strQ = strQ + city.Replace("'", "''") + "')";
                    }
                     
                }

                // A start date of 1 January year 1 means no date range was stored, so only the
                // city clause is used.
                if (!(year == 1 && m == 1 && d == 1))
                {
                    strQ = strQ + " and Img_Date is not null and  Img_Date between date('" + startDate.ToString("yyyy-MM-dd") + "') and date('" + endDate.ToString("yyyy-MM-dd") + "') order by Img_Date";
                    dtReader = pbmSqliteHelper.readerQuery(strQ);
                    for (int i = 0; i < dtReader.Rows.Count; i++)
                    {
                        try
                        {
                            photoFiles.Add(dtReader.Rows[i]["FileName"].ToString());
                        }
                        catch (Exception ex)
                        {
                            continue;
                        }

                    }
                }
                else
                {
                    // Without the date clause the results are also left unordered.
                    dtReader = pbmSqliteHelper.readerQuery(strQ);
                    for (int i = 0; i < dtReader.Rows.Count; i++)
                    {
                        try
                        {
                            photoFiles.Add(dtReader.Rows[i]["FileName"].ToString());
                        }
                        catch (Exception ex)
                        {
                            continue;
                        }

                    }
            }
                // Unlike the date-only path, this checks the collected count, so a query whose
                // rows all failed to convert shows nothing.
                if (photoFiles.Count > 0)
                    mainFrm.displayPhotosBySelection(photoFiles, givenFolderName, photoFiles.Count);
             }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }
    }
}
