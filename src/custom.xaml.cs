using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Windows;

namespace Organizer
{
    /// <summary>
    /// Creates a custom view: a name, cities chosen from the organized photos and a date range.
    /// The matching organized photos are copied into Organizer_MasterFolder + "Custom folders\name",
    /// the folder the custom tiles count and open.
    /// </summary>
    public partial class custom : Window
    {
        private MainWindow mainFrm;

        public custom(string menuChoosen, string menuType, MainWindow mainLoc)
        {
            InitializeComponent();
            mainFrm = mainLoc;
            Owner = mainLoc;
            try
            {
                foreach (DataRow row in mainFrm.getDistinct_City().Rows)
                    lst_Cities.Items.Add(row["city"].ToString());
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        private void btn_Create_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string name = txt_Name.Text.Trim();
                if (name == "" || (lst_Cities.SelectedItems.Count == 0 && dp_StartDate.SelectedDate == null))
                {
                    MessageBox.Show("Please enter a name and choose cities or a start date.", "Tru", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                if (pbmSqliteHelper.scalarQuery("select folder_viewName from customFolders where folder_viewName=@name", new SQLiteParameter("@name", name)) != null)
                {
                    MessageBox.Show("A custom view with this name already exists.", "Tru", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                string query = "select FileName from LatLongDetails where Organized=1 and appUserEmail=@email";
                List<SQLiteParameter> ps = new List<SQLiteParameter> { new SQLiteParameter("@email", StatsConst.Organizer_UserEmail) };
                StringCollection cities = new StringCollection();
                string[] cityParams = new string[lst_Cities.SelectedItems.Count];
                for (int i = 0; i < cityParams.Length; i++)
                {
                    cities.Add(lst_Cities.SelectedItems[i].ToString());
                    cityParams[i] = "@city" + i;
                    ps.Add(new SQLiteParameter(cityParams[i], cities[i]));
                }
                if (cityParams.Length > 0)
                    query += " and City in (" + string.Join(",", cityParams) + ")";

                // No start date means no date range: stored as 0001-01-01, as the custom tiles read it.
                DateTime startDate = new DateTime(), endDate = new DateTime();
                if (dp_StartDate.SelectedDate != null)
                {
                    startDate = dp_StartDate.SelectedDate.Value;
                    endDate = dp_EndDate.SelectedDate ?? DateTime.Today;
                    query += " and date(Img_Date) between @start and @end";
                    ps.Add(new SQLiteParameter("@start", startDate.ToString("yyyy-MM-dd")));
                    ps.Add(new SQLiteParameter("@end", endDate.ToString("yyyy-MM-dd")));
                }

                string folder = StatsConst.Organizer_MasterFolder + @"Custom folders\" + name;
                Directory.CreateDirectory(folder);
                int photoCount = 0;
                foreach (DataRow row in pbmSqliteHelper.readerQuery(query, ps.ToArray()).Rows)
                {
                    string file = row["FileName"].ToString();
                    if (!File.Exists(file))
                        continue;
                    // Photos from different folders can share a file name; the copy then gets a number.
                    string target = Path.Combine(folder, Path.GetFileName(file));
                    for (int n = 1; File.Exists(target); n++)
                        target = Path.Combine(folder, Path.GetFileNameWithoutExtension(file) + " (" + n + ")" + Path.GetExtension(file));
                    File.Copy(file, target);
                    photoCount++;
                }

                mainFrm.insertCustomFoldesIntoDb(name, cities, startDate, endDate, photoCount);
                // The refresh runs off the UI thread, as the loaders run it: these methods take a
                // lock and then wait for the UI thread, which a worker holding that lock may be doing.
                System.Threading.ThreadPool.QueueUserWorkItem(o => mainFrm.photosHome_getCustomFolders());
                mainFrm.OpenOrClose_SideMenu("By Custom", "open");
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not create this custom view: " + ex.Message, "Tru", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
