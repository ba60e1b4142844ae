using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Organizer
{
    /// <summary>
    /// Page switching, the photo pages and their paging, the top menu pages (settings, my account,
    /// help, premium) and closing to the tray.
    /// </summary>
    public partial class MainWindow
    {
        #region LAYOUT

        /// <summary>
        /// Collapses every page grid of the root, and the photo side menu inside the tab bar, so
        /// the caller can show the ones it wants.
        /// </summary>
        public void AllGridCoolapsed()
        {
            foreach (UIElement page in ((Grid)this.Content).Children)
            {
                page.Visibility = Visibility.Collapsed;
            }
            grid_PhotosItems.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hides the markers under the Photos and Backup tabs; the caller shows the one it opens.
        /// </summary>
        public void TopMenuIcon_Non_Active()
        {
            separator_Photos.Visibility = Visibility.Collapsed;
            separator_Backup.Visibility = Visibility.Collapsed;
        }

        private void lbl_Dashboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            closeHelpWindow();
        }

        private void img_MainLogo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            closeHelpWindow();
        }

        private void lbl_Photos_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            img_PhotoMenu_MouseLeftButtonDown(sender, e);
        }

        #endregion

        #region PHOTOS

        /// <summary>
        /// Runs on the bgw_AllPhotosClick worker: builds the side menu headers (By Date, By Place,
        /// By Custom, in the order the insert indexes of load_AllPhotosControls_afterClick_DatePlace
        /// expect), then runs the home tiles loader and the side menu loader one after the other,
        /// so they do not fill the shared side panels at the same time, and opens the filled panels.
        /// </summary>
        public void load_AllPhotosControls()
        {
            try
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    StatsConst.stkpnl_AllPhotoControls = new StackPanel();
                    StatsConst.stkpnl_AllPhotoControls.Children.Add(new uc_TopMenuPhotosAndDedupe("By Date", "All Photos", this));
                    StatsConst.stkpnl_AllPhotoControls.Children.Add(new uc_TopMenuPhotosAndDedupe("By Place", "All Photos", this));
                    StatsConst.stkpnl_AllPhotoControls.Children.Add(new uc_TopMenuPhotosAndDedupe("By Custom", "All Photos", this));
                    scroll_PhotosControls.Content = StatsConst.stkpnl_AllPhotoControls;

                    grid_DashboardAndPhotos.Visibility = Visibility.Visible;
                    grid_PhotosItems.Visibility = Visibility.Visible;
                    separator_Photos.Visibility = Visibility.Visible;
                }));

                bgw_loadAllphotosHomeAtStart_DoWork(bgw_loadAllphotosHomeAtStart, null);
                bgw_LoadSideMenuOnStartUp_DoWork(bgw_LoadSideMenuOnStartUp, null);

                this.Dispatcher.Invoke((Action)(() =>
                {
                    // The loaders turn a header's arrow down (open) when its panel has rows.
                    string openArrow = "pack://application:,,,/Images/down-arrow.png";
                    if (StatsConst.temp_arrowIcon_date.Source.ToString() == openArrow)
                        load_AllPhotosControls_afterClick_DatePlace("By Date", "open");
                    if (StatsConst.temp_arrowIcon_place.Source.ToString() == openArrow)
                        load_AllPhotosControls_afterClick_DatePlace("By Place", "open");
                    if (StatsConst.dynamicWrapPanel_customView.Children.Count > 0)
                        load_AllPhotosControls_afterClick_DatePlace("By Custom", "open");
                }));
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        public void clrItems()
        {
            list.Clear();
        }

        public void showPagingContents()
        {
            btn_PrevPage.Visibility = Visibility.Visible;
            txb_showingPage.Visibility = Visibility.Visible;
            btn_NextPage.Visibility = Visibility.Visible;
        }

        public void hidePagingContents()
        {
            btn_PrevPage.Visibility = Visibility.Collapsed;
            txb_showingPage.Visibility = Visibility.Collapsed;
            btn_NextPage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// displayPhotosBySelection has just set the page index to 0, so the first page handler
        /// loads page 1 and leaves the index at 1, where Next and Previous expect it.
        /// </summary>
        public void loadPhotosIntoLocalList_FirstPage()
        {
            btn_FirstPage_Click(this, null);
        }

        #endregion

        #region TOP MENU PAGES

        private void HyperLink_Settings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!bgw_putIntoLogEntries.IsBusy)
                    bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " Settings clicked " + DateTime.Now);
                TopMenuIcon_Non_Active();
                AllGridCoolapsed();
                grid_TopMenu.Visibility = Visibility.Visible;
                grid_Settings.Visibility = Visibility.Visible;
                loadSettings(StatsConst.Organizer_UserEmail);
                // Loading checks the radio buttons, which shows the save button; it stays hidden
                // until the user changes a choice.
                btn_saveSettings.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        private void HyperLink_MyAccount_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!bgw_putIntoLogEntries.IsBusy)
                    bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " My account clicked " + DateTime.Now);
                TopMenuIcon_Non_Active();
                AllGridCoolapsed();
                grid_TopMenu.Visibility = Visibility.Visible;
                grid_MyAccount.Visibility = Visibility.Visible;

                SQLiteParameter email = new SQLiteParameter("@email", StatsConst.Organizer_UserEmail);
                txb_EmailAddress.Text = StatsConst.Organizer_UserEmail;
                txb_AccountType.Text = StatsConst.userCurrentPlan;
                txb_totalOrganizedPhotos.Text = getTotalPhotoCount().ToString();
                txb_Destinations.Text = StatsConst.UserSelectedDestinationFolder_path;
                txb_SourcesOrganized.Text = pbmSqliteHelper.scalarQuery("select count(*) from FolderAccountDetails where added_type='folder' and appUserEmail=@email", email).ToString();
                txb_AccountsOrganized.Text = pbmSqliteHelper.scalarQuery("select count(*) from FolderAccountDetails where added_type='account' and appUserEmail=@email", email).ToString();
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        private void HyperLink_HelpCenter_Click(object sender, RoutedEventArgs e)
        {
            if (!bgw_putIntoLogEntries.IsBusy)
                bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " Help center clicked " + DateTime.Now);
            TopMenuIcon_Non_Active();
            AllGridCoolapsed();
            grid_TopMenu.Visibility = Visibility.Visible;
            grid_Help.Visibility = Visibility.Visible;
        }

        private void img_CloseHelp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            closeHelpWindow();
        }

        /// <summary>
        /// Back to the dashboard (closing help or my account, the Dashboard tab, the logo, the end
        /// of a settings save), then the quota is checked again with the source "close".
        /// </summary>
        private void closeHelpWindow()
        {
            //CLOSE HELP WINDOW
            bgw_closeHelp = new BackgroundWorker();
            bgw_closeHelp.DoWork += new DoWorkEventHandler(bgw_closeHelp_DoWork);
            bgw_closeHelp.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_closeHelp_RunWorkerCompleted);
            // On the UI thread Dispatcher.Invoke runs synchronously, so the dashboard is
            // visible before the close worker starts.
            this.Dispatcher.Invoke(new Action(() =>
            {
                AllGridCoolapsed();
                TopMenuIcon_Non_Active();
                AllGridCoolapsed();
                grid_TopMenu.Visibility = Visibility.Visible;
                grid_DashboardAndPhotos.Visibility = Visibility.Visible;
                grid_DashboardItems.Visibility = Visibility.Visible;
                separator_Photos.Visibility = Visibility.Hidden;
            }));

            if (!bgw_closeHelp.IsBusy)
                bgw_closeHelp.RunWorkerAsync("close");
            //close help window end.
        }

        private void bgw_closeHelp_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = performQuotaFunc(e.Argument.ToString());
        }

        private void bgw_closeHelp_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void HyperLink_GoPremium_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!bgw_putIntoLogEntries.IsBusy)
                    bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " Go premium clicked " + DateTime.Now);
                Process.Start(StatsConst.UpgradePageUrl);
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage)
                    MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Setting the quota text replaces the link in this grid, so a click on the grid opens the
        /// upgrade page too.
        /// </summary>
        private void grid_showQuotaExpireInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HyperLink_GoPremium_Click(sender, e);
        }

        #endregion

        #region TRAY

        /// <summary>
        /// The close box sends Tru to the tray: minimized and out of the taskbar, which is the
        /// state the tray's Open restores. Quit and the update end the program with
        /// Application.Shutdown, which closes the window whatever e.Cancel says.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            this.WindowState = WindowState.Minimized;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// The window really closes only when the program ends; the tray icon goes with it.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // notify is null when the constructor failed before creating it.
            if (notify != null)
                notify.Dispose();
            base.OnClosed(e);
        }

        #endregion
    }
}
