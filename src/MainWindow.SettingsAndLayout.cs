/*
 * Keeps the organizer's settings page and builds the main window's whole control tree in code.
 * Checking any settings radio button makes the save image visible. Clicking that image copies each
 * radio group's choice into StatsConst static flags and into 0/1 ints, writes those through
 * insertSettingsBySave keyed by the user's email, then calls loadSettings for that email.
 * InitializeComponent runs once per window, creates every page grid, attaches handlers defined
 * elsewhere in the class, and stacks the pages in one cell of the root grid. OneCellPerChild then
 * gives each child of a page its own row or column so the children stay apart.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Organizer
{
    public partial class MainWindow : Window
    {
        #region SETTINGS

        /*
         * handle duplicate files
         * 1 => move duplicates to folders
         * 0 => don't move duplicate files
         */


        
        private void btn_saveSettings_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // Everything, the log request included, sits inside the try, so any exception ends in
            // the catch's reload and message.
            try
            {
                // RunWorkerAsync throws when the worker is already running, so the IsBusy check
                // drops this log entry instead of failing the save. A click while an earlier entry
                // is still running leaves no log line.
                if (!bgw_putIntoLogEntries.IsBusy)
                    bgw_putIntoLogEntries.RunWorkerAsync(StatsConst.Organizer_UserEmail + " Settings save clicked  " + DateTime.Now);
                // These ints mirror the StatsConst flags as 1 for true and 0 for false, the form
                // insertSettingsBySave takes.
                int duplicateFileMove = 0;
                int duplicateFileNotMove = 0;

                int dateFileToOrganize = 0;

                int dateFormat = 0;

                int numberFormat = 0;

                // IsChecked is a nullable bool, so only true picks the first branch; an unchecked
                // or indeterminate button counts as false.
                if (rdo_duplicate_move.IsChecked == true)
                {
                    StatsConst.moveDuplicates = true;
                    duplicateFileMove = 1;

                }
                else
                {
                    StatsConst.moveDuplicates = false;
                    duplicateFileMove = 0;
                }


                if (rdo_handleWODate_move.IsChecked == true)
                {
                    StatsConst.handleWODateFiles = true;
                    dateFileToOrganize = 1;
                }
                else
                {
                    StatsConst.handleWODateFiles = false;
                    dateFileToOrganize = 0;
                }


                // With three buttons in one group, the two flags encode the choice.
                // rdo_defaultFormat gives dateFormat 1 and numberFormat 0, rdo_formatInNumbers
                // gives 0 and 1, and rdo_defaultFormatNot gives 0 and 0. If none is checked, the
                // result is the same as for rdo_defaultFormatNot.
                if (rdo_defaultFormat.IsChecked == true)
                {
                    StatsConst.folderFormat = true;
                    dateFormat = 1;
                }
                else
                {
                    StatsConst.folderFormat = false;
                    dateFormat = 0;
                }

                // This button shares the "FolderFormat" group with the two folder format buttons,
                // so the three are one choice.
                if (rdo_formatInNumbers.IsChecked == true)
                {
                    StatsConst.folderNumberFormatM = true;
                    numberFormat = 1;
                }
                else
                {
                    StatsConst.folderNumberFormatM = false;
                    numberFormat = 0;
                }

                // The StatsConst fields above already hold the new values before this write. If
                // the write throws, the catch reloads the stored settings and tells the user.
                insertSettingsBySave(StatsConst.Organizer_UserEmail, duplicateFileMove, duplicateFileNotMove, dateFileToOrganize, dateFormat, numberFormat);
                // Reached only when the write returned; the settings are read back for the same
                // email before the user is told they were saved.
                loadSettings(StatsConst.Organizer_UserEmail);
                MessageBox.Show("Settings saved.");

                // Runs last, only after the write, the reload and the message have all succeeded.
                closeHelpWindow();
            }
            catch (Exception ex)
            {
                // This reload also runs when the earlier reload or the message box was what threw.
                // If loadSettings throws again here, the exception leaves the handler.
                loadSettings(StatsConst.Organizer_UserEmail);
                MessageBox.Show("Settings could not be saved: " + ex.Message);
            }
        }

        /// <summary>
        /// Checked fires only when a button becomes checked, so any new choice in a group shows the
        /// save image; nothing in these handlers hides it again. Invoke called on the dispatcher's
        /// own thread runs the action at once.
        /// </summary>
        private void rdo_duplicate_move_Checked(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                btn_saveSettings.Visibility = Visibility.Visible;
            }));
        }

        private void rdo_duplicate_movenot_Checked(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                btn_saveSettings.Visibility = Visibility.Visible;
            }));
        }

        private void rdo_handleWODate_move_Checked(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                btn_saveSettings.Visibility = Visibility.Visible;
            }));
        }

        private void rdo_handleWODate_movenot_Checked(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                btn_saveSettings.Visibility = Visibility.Visible;
            }));
        }

        private void rdo_defaultFormat_Checked(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                btn_saveSettings.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Also attached to rdo_formatInNumbers, so picking the numeric format shows the save image
        /// through this handler.
        /// </summary>
        private void rdo_defaultFormatNot_Checked(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                btn_saveSettings.Visibility = Visibility.Visible;
            }));
        }

        #endregion

        #region LAYOUT

        /// <summary>
        /// Set on the first InitializeComponent call, so later calls return without building a
        /// second tree or attaching handlers twice.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// Sits in the root grid's left column of the lower row, while the other page grids share
        /// the right cell and overlap.
        /// </summary>
        internal Grid grid_DashboardAndPhotos;
        internal Label lbl_Dashboard;
        internal Label lbl_Photos;
        internal Label lbl_PhotosCount;
        internal Label lbl_Backup;
        internal System.Windows.Shapes.Rectangle separator_Photos;
        internal System.Windows.Shapes.Rectangle separator_Backup;
        internal Grid grid_PhotosItems;
        internal ScrollViewer scroll_PhotosControls;
        internal Grid grid_DisplayPhotos;
        internal Label lbl_ShowFolderName;
        internal Label lbl_ShowFolderPhotoCount;
        internal ScrollViewer scrlViewerPhoto;
        /// <summary>
        /// Its ItemsSource is bound with no path, so it shows the window's DataContext. Each item
        /// renders as a 120 by 120 image from its Thumbnail property, and a click on one goes to
        /// img_Selected_MouseLeftButtonDown.
        /// </summary>
        internal ItemsControl UploadList;
        internal Button btn_PrevPage;
        internal TextBox txb_showingPage;
        internal Button btn_NextPage;
        internal Grid grid_AllPhotosHome;
        internal Label lbl_ShowTotalPhotosCount;
        internal StackPanel parentPanle_ByDate;
        internal Label lbl_ByDateHeader;
        internal ScrollViewer scrlViewerAllPhotosHome_ByDate;
        internal WrapPanel wrapPanel_ByDate;
        internal StackPanel parentPanle_ByPlace;
        internal Label lbl_ByPlaceHeader;
        internal ScrollViewer scrlViewerAllPhotosHome_ByPlace;
        internal WrapPanel wrapPanel_ByPlace;
        internal StackPanel parentPanle_ByCustom;
        internal Label lbl_ByCustomHeader;
        internal ScrollViewer scrlViewerAllPhotosHome_ByCustom;
        internal WrapPanel wrapPanel_ByCustom;
        internal Grid grid_MyAccount;
        internal TextBlock txb_DateJoined;
        internal TextBlock txb_EmailAddress;
        internal TextBlock txb_AccountType;
        internal TextBlock txb_totalOrganizedPhotos;
        internal TextBlock txb_Destinations;
        internal TextBlock txb_AccountsOrganized;
        internal TextBlock txb_SourcesOrganized;
        /// <summary>
        /// Clicking it runs img_CloseHelp_MouseLeftButtonDown, the same handler as img_CloseHelp.
        /// </summary>
        internal Image img_CloseMyAccunt;
        internal Grid grid_SplashScreen;
        internal Grid grid_BackUp;
        internal CheckBox checkBox_FLICKR;
        internal CheckBox checkBox_SMUGMUG;
        internal Label lbl_FlickrName_upload;
        internal Label lbl_SmugmugName_upload;
        internal TextBlock txt_backupstatusText;
        internal GroupBox group_statusHeader;
        internal ScrollViewer scrl_foldersToUpload;
        internal Label lbl_TotalBackedUp;
        internal Grid grid_MAINlogin;
        internal Label lbl_Login;
        internal Label lbl_Register;
        internal TextBox txb_loginEmail;
        internal PasswordBox txb_loginPwd;
        internal Image img_Login;
        internal TextBlock linkLbl_forgotPwd;
        internal Hyperlink hyperlink_forgotPwd;
        internal Label lbl_SigningIn;
        internal TextBox txb_registerEmail;
        internal PasswordBox txb_registerPwd;
        internal PasswordBox txb_registerConfPwd;
        internal Image img_Register;
        internal Label lbl_SigningUp;
        internal Label lbl_ShowErrorMsg;
        internal Grid grid_Help;
        internal Image img_CloseHelp;
        internal Grid grid_DashboardItems;
        internal Grid grid_ConnectSource;
        internal Image btn_ChooseFolderMain_Source;
        internal Image btn_ChooseAccountMain_Source;
        internal ScrollViewer scroll_AddedFolderAndAccountCollection;
        internal Image btn_ChooseDestinationFolder;
        internal Image img_DestinationFolder;
        internal Label lbl_DestinationFolderName;
        internal Label lbl_statusDestination;
        internal Image img_removeDestinationFolder;
        internal Label lbl_DestinationFolderFullPath;
        /// <summary>
        /// Holds a Go Premium link that uses HyperLink_GoPremium_Click, the same handler as
        /// HyperLink_GoPremium.
        /// </summary>
        internal Grid grid_showQuotaExpireInfo;
        internal TextBlock lbl_exhaustedText;
        internal Hyperlink HyperLink_GoPremium_grid;
        /// <summary>
        /// Created with no Source, unlike the other image buttons, so it draws nothing unless a
        /// Source is set after construction.
        /// </summary>
        internal Image btn_StartOrganize;
        internal TextBlock lblFileStatus;
        internal Label lbl_totalOrganizedToShowInApp;
        internal TextBlock linkLbl_GoPremium;
        internal Hyperlink HyperLink_GoPremium;
        internal Grid grid_TopMenu;
        internal Image img_MainLogo;
        internal Label lbl_UserName;
        internal TextBlock linkLbl_MyAccount;
        internal Hyperlink HyperLink_MyAccount;
        internal TextBlock linkLbl_Settings;
        internal Hyperlink HyperLink_Settings;
        internal TextBlock linkLbl_HelpCenter;
        internal Hyperlink HyperLink_HelpCenter;
        internal TextBlock linkLbl_Logout;
        internal Hyperlink HyperLink_Logout;
        internal Grid grid_Settings;
        internal Grid grid_SettingsMain;
        /// <summary>
        /// An Image used as a button. The radio buttons' Checked handlers make it visible, and its
        /// click runs the save.
        /// </summary>
        internal Image btn_saveSettings;
        internal RadioButton rdo_duplicate_move;
        internal RadioButton rdo_duplicate_movenot;
        internal RadioButton rdo_handleWODate_move;
        internal RadioButton rdo_handleWODate_movenot;
        /// <summary>
        /// Its checked state becomes StatsConst.folderFormat and dateFormat on save.
        /// </summary>
        internal RadioButton rdo_defaultFormat;
        internal RadioButton rdo_defaultFormatNot;
        internal RadioButton rdo_formatInNumbers;

        /// <summary>
        /// The whole tree is built in code. The root Grid has the top menu in a strip at the top,
        /// the tab labels and photo side menu at the left, and every page grid in the one cell
        /// that is left, where they overlap; visibility decides which page shows. Each control
        /// must be created before its event handler is attached.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;

            this.Closing += new CancelEventHandler(Window_Closing);
            this.Loaded += new RoutedEventHandler(Window_Loaded);

            Grid root = new Grid();
            this.Content = root;

            // dashboard and photos
            grid_DashboardAndPhotos = new Grid();
            root.Children.Add(grid_DashboardAndPhotos);

            lbl_Dashboard = new Label { Content = "Dashboard" };
            lbl_Dashboard.MouseLeftButtonDown += new MouseButtonEventHandler(lbl_Dashboard_MouseLeftButtonDown);
            grid_DashboardAndPhotos.Children.Add(lbl_Dashboard);

            lbl_Photos = new Label { Content = "Photos" };
            lbl_Photos.MouseLeftButtonDown += new MouseButtonEventHandler(lbl_Photos_MouseLeftButtonDown);
            grid_DashboardAndPhotos.Children.Add(lbl_Photos);

            lbl_PhotosCount = new Label();
            grid_DashboardAndPhotos.Children.Add(lbl_PhotosCount);

            lbl_Backup = new Label { Content = "Backup" };
            lbl_Backup.MouseLeftButtonDown += new MouseButtonEventHandler(lbl_Backup_MouseLeftButtonDown);
            grid_DashboardAndPhotos.Children.Add(lbl_Backup);

            separator_Photos = new System.Windows.Shapes.Rectangle();
            grid_DashboardAndPhotos.Children.Add(separator_Photos);

            separator_Backup = new System.Windows.Shapes.Rectangle();
            grid_DashboardAndPhotos.Children.Add(separator_Backup);

            grid_PhotosItems = new Grid();
            grid_DashboardAndPhotos.Children.Add(grid_PhotosItems);

            scroll_PhotosControls = new ScrollViewer();
            grid_PhotosItems.Children.Add(scroll_PhotosControls);

            // folder photos
            grid_DisplayPhotos = new Grid();
            root.Children.Add(grid_DisplayPhotos);

            lbl_ShowFolderName = new Label();
            grid_DisplayPhotos.Children.Add(lbl_ShowFolderName);

            lbl_ShowFolderPhotoCount = new Label();
            grid_DisplayPhotos.Children.Add(lbl_ShowFolderPhotoCount);

            scrlViewerPhoto = new ScrollViewer();
            grid_DisplayPhotos.Children.Add(scrlViewerPhoto);

            UploadList = new ItemsControl();
            UploadList.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding());
            FrameworkElementFactory selectedImage = new FrameworkElementFactory(typeof(Image));
            selectedImage.SetValue(FrameworkElement.WidthProperty, 120.0);
            selectedImage.SetValue(FrameworkElement.HeightProperty, 120.0);
            selectedImage.SetBinding(Image.SourceProperty, new System.Windows.Data.Binding("Thumbnail"));
            selectedImage.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(img_Selected_MouseLeftButtonDown));
            UploadList.ItemTemplate = new DataTemplate { VisualTree = selectedImage };
            UploadList.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            scrlViewerPhoto.Content = UploadList;

            btn_PrevPage = new Button { Content = "Previous" };
            btn_PrevPage.Click += new RoutedEventHandler(btn_PrevPage_Click);
            grid_DisplayPhotos.Children.Add(btn_PrevPage);

            txb_showingPage = new TextBox();
            grid_DisplayPhotos.Children.Add(txb_showingPage);

            btn_NextPage = new Button { Content = "Next" };
            btn_NextPage.Click += new RoutedEventHandler(btn_NextPage_Click);
            grid_DisplayPhotos.Children.Add(btn_NextPage);

            // all photos home
            grid_AllPhotosHome = new Grid();
            root.Children.Add(grid_AllPhotosHome);

            lbl_ShowTotalPhotosCount = new Label();
            grid_AllPhotosHome.Children.Add(lbl_ShowTotalPhotosCount);

            parentPanle_ByDate = new StackPanel();
            grid_AllPhotosHome.Children.Add(parentPanle_ByDate);
            lbl_ByDateHeader = new Label();
            parentPanle_ByDate.Children.Add(lbl_ByDateHeader);
            scrlViewerAllPhotosHome_ByDate = new ScrollViewer();
            parentPanle_ByDate.Children.Add(scrlViewerAllPhotosHome_ByDate);
            wrapPanel_ByDate = new WrapPanel();
            scrlViewerAllPhotosHome_ByDate.Content = wrapPanel_ByDate;

            parentPanle_ByPlace = new StackPanel();
            grid_AllPhotosHome.Children.Add(parentPanle_ByPlace);
            lbl_ByPlaceHeader = new Label();
            parentPanle_ByPlace.Children.Add(lbl_ByPlaceHeader);
            scrlViewerAllPhotosHome_ByPlace = new ScrollViewer();
            parentPanle_ByPlace.Children.Add(scrlViewerAllPhotosHome_ByPlace);
            wrapPanel_ByPlace = new WrapPanel();
            scrlViewerAllPhotosHome_ByPlace.Content = wrapPanel_ByPlace;

            parentPanle_ByCustom = new StackPanel();
            grid_AllPhotosHome.Children.Add(parentPanle_ByCustom);
            lbl_ByCustomHeader = new Label();
            parentPanle_ByCustom.Children.Add(lbl_ByCustomHeader);
            scrlViewerAllPhotosHome_ByCustom = new ScrollViewer();
            parentPanle_ByCustom.Children.Add(scrlViewerAllPhotosHome_ByCustom);
            wrapPanel_ByCustom = new WrapPanel();
            scrlViewerAllPhotosHome_ByCustom.Content = wrapPanel_ByCustom;

            // my account
            grid_MyAccount = new Grid();
            root.Children.Add(grid_MyAccount);

            txb_DateJoined = new TextBlock();
            grid_MyAccount.Children.Add(txb_DateJoined);
            txb_EmailAddress = new TextBlock();
            grid_MyAccount.Children.Add(txb_EmailAddress);
            txb_AccountType = new TextBlock();
            grid_MyAccount.Children.Add(txb_AccountType);
            txb_totalOrganizedPhotos = new TextBlock();
            grid_MyAccount.Children.Add(txb_totalOrganizedPhotos);
            txb_Destinations = new TextBlock();
            grid_MyAccount.Children.Add(txb_Destinations);
            txb_AccountsOrganized = new TextBlock();
            grid_MyAccount.Children.Add(txb_AccountsOrganized);
            txb_SourcesOrganized = new TextBlock();
            grid_MyAccount.Children.Add(txb_SourcesOrganized);

            img_CloseMyAccunt = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Truorganizer;component/Images/close-icon.png")), Width = 16, Height = 16 };
            img_CloseMyAccunt.MouseLeftButtonDown += new MouseButtonEventHandler(img_CloseHelp_MouseLeftButtonDown);
            grid_MyAccount.Children.Add(img_CloseMyAccunt);

            // splash screen
            grid_SplashScreen = new Grid();
            root.Children.Add(grid_SplashScreen);

            // backup
            grid_BackUp = new Grid();
            root.Children.Add(grid_BackUp);

            checkBox_FLICKR = new CheckBox { Content = "Back up to Flickr" };
            checkBox_FLICKR.Checked += new RoutedEventHandler(checkBox_FLICKR_Checked);
            checkBox_FLICKR.Unchecked += new RoutedEventHandler(checkBox_FLICKR_Unchecked);
            grid_BackUp.Children.Add(checkBox_FLICKR);

            checkBox_SMUGMUG = new CheckBox { Content = "Back up to SmugMug" };
            checkBox_SMUGMUG.Checked += new RoutedEventHandler(checkBox_SMUGMUG_Checked);
            checkBox_SMUGMUG.Unchecked += new RoutedEventHandler(checkBox_SMUGMUG_Unchecked);
            grid_BackUp.Children.Add(checkBox_SMUGMUG);

            lbl_FlickrName_upload = new Label();
            grid_BackUp.Children.Add(lbl_FlickrName_upload);
            lbl_SmugmugName_upload = new Label();
            grid_BackUp.Children.Add(lbl_SmugmugName_upload);
            txt_backupstatusText = new TextBlock();
            grid_BackUp.Children.Add(txt_backupstatusText);

            group_statusHeader = new GroupBox();
            grid_BackUp.Children.Add(group_statusHeader);
            scrl_foldersToUpload = new ScrollViewer();
            group_statusHeader.Content = scrl_foldersToUpload;

            lbl_TotalBackedUp = new Label();
            grid_BackUp.Children.Add(lbl_TotalBackedUp);

            // login and register
            grid_MAINlogin = new Grid();
            root.Children.Add(grid_MAINlogin);

            lbl_Login = new Label { Content = "Login" };
            grid_MAINlogin.Children.Add(lbl_Login);
            lbl_Register = new Label { Content = "Register" };
            grid_MAINlogin.Children.Add(lbl_Register);

            txb_loginEmail = new TextBox();
            txb_loginEmail.KeyDown += new KeyEventHandler(txb_loginEmail_KeyDown);
            grid_MAINlogin.Children.Add(txb_loginEmail);

            txb_loginPwd = new PasswordBox();
            txb_loginPwd.KeyDown += new KeyEventHandler(txb_loginPwd_KeyDown);
            grid_MAINlogin.Children.Add(txb_loginPwd);

            img_Login = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Truorganizer;component/Images/login-button.png")), Width = 32, Height = 32 };
            img_Login.MouseLeftButtonDown += new MouseButtonEventHandler(img_Login_MouseLeftButtonDown);
            grid_MAINlogin.Children.Add(img_Login);

            linkLbl_forgotPwd = new TextBlock();
            hyperlink_forgotPwd = new Hyperlink(new Run("Forgot password?"));
            hyperlink_forgotPwd.Click += new RoutedEventHandler(hyperlink_forgotPwd_Click);
            linkLbl_forgotPwd.Inlines.Add(hyperlink_forgotPwd);
            grid_MAINlogin.Children.Add(linkLbl_forgotPwd);

            lbl_SigningIn = new Label();
            grid_MAINlogin.Children.Add(lbl_SigningIn);

            txb_registerEmail = new TextBox();
            txb_registerEmail.KeyDown += new KeyEventHandler(txb_registerEmail_KeyDown);
            grid_MAINlogin.Children.Add(txb_registerEmail);

            txb_registerPwd = new PasswordBox();
            txb_registerPwd.KeyDown += new KeyEventHandler(txb_registerPwd_KeyDown);
            grid_MAINlogin.Children.Add(txb_registerPwd);

            txb_registerConfPwd = new PasswordBox();
            txb_registerConfPwd.KeyDown += new KeyEventHandler(txb_registerConfPwd_KeyDown);
            grid_MAINlogin.Children.Add(txb_registerConfPwd);

            img_Register = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Truorganizer;component/Images/register-button.png")), Width = 32, Height = 32 };
            img_Register.MouseLeftButtonDown += new MouseButtonEventHandler(img_Register_MouseLeftButtonDown);
            grid_MAINlogin.Children.Add(img_Register);

            lbl_SigningUp = new Label();
            grid_MAINlogin.Children.Add(lbl_SigningUp);
            lbl_ShowErrorMsg = new Label();
            grid_MAINlogin.Children.Add(lbl_ShowErrorMsg);

            // help
            grid_Help = new Grid();
            root.Children.Add(grid_Help);

            img_CloseHelp = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Truorganizer;component/Images/close-icon.png")), Width = 16, Height = 16 };
            img_CloseHelp.MouseLeftButtonDown += new MouseButtonEventHandler(img_CloseHelp_MouseLeftButtonDown);
            grid_Help.Children.Add(img_CloseHelp);

            // dashboard items
            grid_DashboardItems = new Grid();
            root.Children.Add(grid_DashboardItems);

            grid_ConnectSource = new Grid();
            grid_DashboardItems.Children.Add(grid_ConnectSource);

            btn_ChooseFolderMain_Source = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Truorganizer;component/Images/add-folder-button.png")), Width = 32, Height = 32 };
            btn_ChooseFolderMain_Source.MouseLeftButtonDown += new MouseButtonEventHandler(btn_ChooseFolderMain_Source_MouseLeftButtonDown);
            grid_ConnectSource.Children.Add(btn_ChooseFolderMain_Source);

            btn_ChooseAccountMain_Source = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Truorganizer;component/Images/add-account-button.png")), Width = 32, Height = 32 };
            btn_ChooseAccountMain_Source.MouseLeftButtonDown += new MouseButtonEventHandler(btn_ChooseAccountMain_Source_MouseLeftButtonDown);
            grid_ConnectSource.Children.Add(btn_ChooseAccountMain_Source);

            scroll_AddedFolderAndAccountCollection = new ScrollViewer();
            grid_ConnectSource.Children.Add(scroll_AddedFolderAndAccountCollection);

            btn_ChooseDestinationFolder = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Truorganizer;component/Images/choose-destination-button.png")), Width = 32, Height = 32 };
            btn_ChooseDestinationFolder.MouseLeftButtonDown += new MouseButtonEventHandler(btn_ChooseDestinationFolder_MouseLeftButtonDown);
            grid_DashboardItems.Children.Add(btn_ChooseDestinationFolder);

            img_DestinationFolder = new Image();
            grid_DashboardItems.Children.Add(img_DestinationFolder);

            lbl_DestinationFolderName = new Label();
            lbl_DestinationFolderName.MouseLeftButtonDown += new MouseButtonEventHandler(lbl_DestinationFolderName_MouseLeftButtonDown);
            grid_DashboardItems.Children.Add(lbl_DestinationFolderName);

            lbl_statusDestination = new Label();
            grid_DashboardItems.Children.Add(lbl_statusDestination);

            img_removeDestinationFolder = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Truorganizer;component/Images/remove-icon.png")), Width = 16, Height = 16 };
            img_removeDestinationFolder.MouseLeftButtonDown += new MouseButtonEventHandler(img_removeDestinationFolder_MouseLeftButtonDown);
            grid_DashboardItems.Children.Add(img_removeDestinationFolder);

            lbl_DestinationFolderFullPath = new Label();
            grid_DashboardItems.Children.Add(lbl_DestinationFolderFullPath);

            grid_showQuotaExpireInfo = new Grid();
            grid_showQuotaExpireInfo.MouseLeftButtonDown += new MouseButtonEventHandler(grid_showQuotaExpireInfo_MouseLeftButtonDown);
            grid_DashboardItems.Children.Add(grid_showQuotaExpireInfo);

            lbl_exhaustedText = new TextBlock();
            HyperLink_GoPremium_grid = new Hyperlink(new Run("Go Premium"));
            HyperLink_GoPremium_grid.Click += new RoutedEventHandler(HyperLink_GoPremium_Click);
            lbl_exhaustedText.Inlines.Add(HyperLink_GoPremium_grid);
            grid_showQuotaExpireInfo.Children.Add(lbl_exhaustedText);

            btn_StartOrganize = new Image { Width = 48, Height = 48 };
            btn_StartOrganize.MouseLeftButtonDown += new MouseButtonEventHandler(btn_StartOrganize_MouseLeftButtonDown);
            grid_DashboardItems.Children.Add(btn_StartOrganize);

            lblFileStatus = new TextBlock();
            grid_DashboardItems.Children.Add(lblFileStatus);

            lbl_totalOrganizedToShowInApp = new Label();
            grid_DashboardItems.Children.Add(lbl_totalOrganizedToShowInApp);

            linkLbl_GoPremium = new TextBlock();
            HyperLink_GoPremium = new Hyperlink(new Run("Go Premium"));
            HyperLink_GoPremium.Click += new RoutedEventHandler(HyperLink_GoPremium_Click);
            linkLbl_GoPremium.Inlines.Add(HyperLink_GoPremium);
            grid_DashboardItems.Children.Add(linkLbl_GoPremium);

            // top menu
            grid_TopMenu = new Grid();
            root.Children.Add(grid_TopMenu);

            img_MainLogo = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Truorganizer;component/Images/logo.png")), Width = 32, Height = 32 };
            img_MainLogo.MouseLeftButtonDown += new MouseButtonEventHandler(img_MainLogo_MouseLeftButtonDown);
            grid_TopMenu.Children.Add(img_MainLogo);

            lbl_UserName = new Label();
            grid_TopMenu.Children.Add(lbl_UserName);

            linkLbl_MyAccount = new TextBlock();
            HyperLink_MyAccount = new Hyperlink(new Run("My Account"));
            HyperLink_MyAccount.Click += new RoutedEventHandler(HyperLink_MyAccount_Click);
            linkLbl_MyAccount.Inlines.Add(HyperLink_MyAccount);
            grid_TopMenu.Children.Add(linkLbl_MyAccount);

            linkLbl_Settings = new TextBlock();
            HyperLink_Settings = new Hyperlink(new Run("Settings"));
            HyperLink_Settings.Click += new RoutedEventHandler(HyperLink_Settings_Click);
            linkLbl_Settings.Inlines.Add(HyperLink_Settings);
            grid_TopMenu.Children.Add(linkLbl_Settings);

            linkLbl_HelpCenter = new TextBlock();
            HyperLink_HelpCenter = new Hyperlink(new Run("Help Center"));
            HyperLink_HelpCenter.Click += new RoutedEventHandler(HyperLink_HelpCenter_Click);
            linkLbl_HelpCenter.Inlines.Add(HyperLink_HelpCenter);
            grid_TopMenu.Children.Add(linkLbl_HelpCenter);

            linkLbl_Logout = new TextBlock();
            HyperLink_Logout = new Hyperlink(new Run("Logout"));
            HyperLink_Logout.Click += new RoutedEventHandler(HyperLink_Logout_Click);
            linkLbl_Logout.Inlines.Add(HyperLink_Logout);
            grid_TopMenu.Children.Add(linkLbl_Logout);

            // settings
            grid_Settings = new Grid();
            root.Children.Add(grid_Settings);

            grid_SettingsMain = new Grid();
            grid_Settings.Children.Add(grid_SettingsMain);

            btn_saveSettings = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/Truorganizer;component/Images/save-button.png")), Width = 32, Height = 32 };
            btn_saveSettings.MouseLeftButtonDown += new MouseButtonEventHandler(btn_saveSettings_MouseLeftButtonDown);
            grid_SettingsMain.Children.Add(btn_saveSettings);

            rdo_duplicate_move = new RadioButton { GroupName = "DuplicateFiles", Content = "Move duplicates to a Duplicates folder" };
            rdo_duplicate_move.Checked += new RoutedEventHandler(rdo_duplicate_move_Checked);
            grid_SettingsMain.Children.Add(rdo_duplicate_move);

            rdo_duplicate_movenot = new RadioButton { GroupName = "DuplicateFiles", Content = "Leave duplicates where they are" };
            rdo_duplicate_movenot.Checked += new RoutedEventHandler(rdo_duplicate_movenot_Checked);
            grid_SettingsMain.Children.Add(rdo_duplicate_movenot);

            rdo_handleWODate_move = new RadioButton { GroupName = "UndatedFiles", Content = "Move photos without a date to a Without Date folder" };
            rdo_handleWODate_move.Checked += new RoutedEventHandler(rdo_handleWODate_move_Checked);
            grid_SettingsMain.Children.Add(rdo_handleWODate_move);

            rdo_handleWODate_movenot = new RadioButton { GroupName = "UndatedFiles", Content = "Leave photos without a date where they are" };
            rdo_handleWODate_movenot.Checked += new RoutedEventHandler(rdo_handleWODate_movenot_Checked);
            grid_SettingsMain.Children.Add(rdo_handleWODate_movenot);

            rdo_defaultFormat = new RadioButton { GroupName = "FolderFormat", Content = "Year folders, then month folders (2024\\Mar 2024)" };
            rdo_defaultFormat.Checked += new RoutedEventHandler(rdo_defaultFormat_Checked);
            grid_SettingsMain.Children.Add(rdo_defaultFormat);

            rdo_defaultFormatNot = new RadioButton { GroupName = "FolderFormat", Content = "Month folders (Mar 2024)" };
            rdo_defaultFormatNot.Checked += new RoutedEventHandler(rdo_defaultFormatNot_Checked);
            grid_SettingsMain.Children.Add(rdo_defaultFormatNot);

            rdo_formatInNumbers = new RadioButton { GroupName = "FolderFormat", Content = "Month folders in numbers (03 2024)" };
            rdo_formatInNumbers.Checked += new RoutedEventHandler(rdo_defaultFormatNot_Checked);
            grid_SettingsMain.Children.Add(rdo_formatInNumbers);

            // layout
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition());
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            root.ColumnDefinitions.Add(new ColumnDefinition());
            foreach (UIElement page in root.Children)
            {
                Grid.SetRow(page, 1);
                Grid.SetColumn(page, 1);
            }
            Grid.SetRow(grid_TopMenu, 0);
            Grid.SetColumn(grid_TopMenu, 0);
            Grid.SetColumnSpan(grid_TopMenu, 2);
            Grid.SetColumn(grid_DashboardAndPhotos, 0);

            OneCellPerChild(grid_TopMenu, true, null);
            OneCellPerChild(grid_DashboardAndPhotos, false, grid_PhotosItems);
            OneCellPerChild(grid_DisplayPhotos, false, scrlViewerPhoto);
            OneCellPerChild(grid_AllPhotosHome, false, null);
            OneCellPerChild(grid_MyAccount, false, null);
            OneCellPerChild(grid_BackUp, false, group_statusHeader);
            OneCellPerChild(grid_MAINlogin, false, null);
            OneCellPerChild(grid_DashboardItems, false, grid_ConnectSource);
            OneCellPerChild(grid_ConnectSource, false, scroll_AddedFolderAndAccountCollection);
            OneCellPerChild(grid_SettingsMain, false, null);
        }

        /// <summary>
        /// Gives each child of the grid its own Auto row, or its own Auto column when sideBySide,
        /// in the order they were added, so none covers another. The child that scrolls gets the
        /// rest of the space.
        /// </summary>
        private static void OneCellPerChild(Grid grid, bool sideBySide, UIElement scrolling)
        {
            // Definitions are appended, so index i lines up with its new row or column only
            // because every grid passed in starts with none. For grid_DisplayPhotos, six children
            // get rows 0 to 5, and scrlViewerPhoto, the third, gets row 2 at one star while the
            // rest are Auto.
            for (int i = 0; i < grid.Children.Count; i++)
            {
                // The match is by reference. With null, or an element that is not a child, every
                // row or column is Auto and nothing takes the spare space.
                GridLength size = grid.Children[i] == scrolling ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
                if (sideBySide)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = size });
                    Grid.SetColumn(grid.Children[i], i);
                }
                else
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = size });
                    Grid.SetRow(grid.Children[i], i);
                }
            }
        }

        #endregion

        /// <summary>
        /// Values keep their declared order, so their underlying numbers are 0, 1 and 2.
        /// </summary>
        public enum Platform
        {
            Windows, Linux, Mac
        }
    }
}
