/*
 * Builds one clickable header row for a photo menu ("By Custom", "By Date" or "By Place") and
 * turns clicks on it into requests that open or close the matching side panel in MainWindow. The
 * constructor picks the icons and tooltip by name and stores the arrow image in a StatsConst
 * field. The row click flips that arrow between up and down to decide "open" or "close" and passes
 * the result to mainFrm.OpenOrClose_SideMenu. The add-custom icon opens a modal dialog and then
 * sets the shared StatsConst.ImageAddCustomClicked flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Data.SQLite;
using System.Device.Location;
using System.Windows.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ExifLib;
using FlickrNet;
using System.Windows.Controls.Primitives;

namespace Organizer
{
    /// <summary>
    /// Interaction logic for uc_TopMenuPhotosAndDedupe.xaml
    /// </summary>
    public partial class uc_TopMenuPhotosAndDedupe : UserControl
    {
        /// <summary>
        /// Window that receives the OpenOrClose_SideMenu calls; the parameterless constructor
        /// leaves it unset.
        /// </summary>
        private MainWindow mainFrm;
        /// <summary>
        /// Menu label passed to the constructor; it selects both the icon set and the side-panel
        /// branch on click.
        /// </summary>
        string menuChoosen = "";
        string MenuType = "";
        public uc_TopMenuPhotosAndDedupe()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The name and menu_type checks convert to upper case first, so "by date" and "BY DATE"
        /// behave the same. A name outside the three cases leaves the arrow hidden and sets no icon
        /// or tooltip.
        /// </summary>
        public uc_TopMenuPhotosAndDedupe(string name, string menu_type, MainWindow mainLoc)
        {
            InitializeComponent();
            try
            {
                mainFrm = mainLoc;
                lbl_Name.Content = name;
                menuChoosen = name;
                MenuType = menu_type;
                // Hidden by default, so only the date and place rows show the arrow, and only once
                // their branches run.
                img_UpDownArrow.Visibility = System.Windows.Visibility.Hidden;
                if (name.ToUpper() == "BY CUSTOM")
                {
                    img_AddCustom.Visibility = System.Windows.Visibility.Visible;
                    img_UpDownArrow.Visibility = System.Windows.Visibility.Hidden;
                    // The click handler reads the arrow's image, so the hidden arrow needs one too.
                    img_UpDownArrow.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/up-arrow.png"));
                    lbl_Name.ToolTip = "Click to view your custom folders and photos.";
                    img_typeIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/custom-icon.png"));
                    // Storing the arrow in a static field lets other code reach this row's arrow
                    // without a reference to the control.
                    StatsConst.temp_arrowIcon_custom = img_UpDownArrow;
                }

                else if (name.ToUpper() == "BY DATE")
                {
                    img_AddCustom.Visibility = System.Windows.Visibility.Hidden;
                    img_UpDownArrow.Visibility = System.Windows.Visibility.Visible;
                    img_UpDownArrow.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/up-arrow.png"));
                    img_typeIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/calender-icon.png"));
                    lbl_Name.ToolTip = "Click to view your photos organized by date.";
                    StatsConst.temp_arrowIcon_date = img_UpDownArrow;
                }
                else if (name.ToUpper() == "BY PLACE")
                {
                    img_AddCustom.Visibility = System.Windows.Visibility.Hidden;
                    img_UpDownArrow.Visibility = System.Windows.Visibility.Visible;
                    img_UpDownArrow.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/up-arrow.png"));
                    lbl_Name.ToolTip = "Click to view your photos organized by place.";
                    img_typeIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/place-icon.png"));
                    StatsConst.temp_arrowIcon_place = img_UpDownArrow;
                }

            }
            catch (Exception err)
            {
                if (StatsConst.showExceptionMessage)
                    System.Windows.MessageBox.Show(err.ToString());
            }

        }
        /// <summary>
        /// Picks the panel id from the menu type and name: custom is 3, date is 1 and place is 2.
        /// For example, a "By Date" row showing the up arrow switches to the down arrow and calls
        /// OpenOrClose_SideMenu(1, "By Date", "open").
        /// </summary>
        private void LayOutRoot_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            try
            {
                // The add-custom handler sets this flag once its dialog closes. If the same press
                // then reaches this row handler, the flag is cleared here and the press does not
                // toggle the panel.
                if (StatsConst.ImageAddCustomClicked)
                {
                    StatsConst.ImageAddCustomClicked = false;
                    return;
                }
                string openCloseValue = "";
                var dateViewInEmptyCount = StatsConst.dynamicWrapPanel_dateView.Children.Count;
                var placeViewInEmptyCount = StatsConst.dynamicWrapPanel_placeView.Children.Count;
                img_UpDownArrow.Visibility = System.Windows.Visibility.Visible;
                // The current state is read back from the image URI. A source matching neither
                // arrow leaves openCloseValue empty, and that empty value is still passed on.
                if (img_UpDownArrow.Source.ToString() == "pack://application:,,,/Images/up-arrow.png")
                {
                    img_UpDownArrow.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/down-arrow.png"));
                    openCloseValue = "open";
                }
                else if (img_UpDownArrow.Source.ToString() == "pack://application:,,,/Images/down-arrow.png")
                {
                    img_UpDownArrow.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/up-arrow.png"));
                    openCloseValue = "close";
                }
                // For custom, the arrow toggle is ignored. The panel's current contents decide
                // instead: if it has children it is closed, and if it is empty it is opened.
                if ((MenuType.ToUpper() == "ALL PHOTOS") && menuChoosen.ToUpper() == "BY CUSTOM")
                { 
                    img_AddCustom.Visibility = System.Windows.Visibility.Visible;
                    img_UpDownArrow.Visibility = System.Windows.Visibility.Hidden;
                    if (StatsConst.dynamicWrapPanel_customView.Children.Count > 0)
                    {
                        openCloseValue = "close";
                        StatsConst.createdCustomAndPanelClose = false;
                    }
                    else
                    {
                        openCloseValue = "open";
                    }
                    mainFrm.OpenOrClose_SideMenu(3, menuChoosen, openCloseValue);
                }
                else if ((MenuType.ToUpper() == "ALL PHOTOS") && menuChoosen.ToUpper() == "BY DATE")
                {
                    mainFrm.OpenOrClose_SideMenu(1, menuChoosen, openCloseValue);
                }
                else if ((MenuType.ToUpper() == "ALL PHOTOS") && menuChoosen.ToUpper() == "BY PLACE")
                { 
                    mainFrm.OpenOrClose_SideMenu(2, menuChoosen, openCloseValue);
                }
                else if (MenuType.ToUpper() == "DUPLICATES")
                {
                }
            }
            catch (Exception err)
            {
                if (StatsConst.showExceptionMessage)
                    System.Windows.MessageBox.Show(err.ToString());
            }

        }

        /// <summary>
        /// The StatsConst flag is false while the modal dialog is open and is set true only after
        /// ShowDialog returns.
        /// </summary>
        private void img_AddCustom_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                StatsConst.ImageAddCustomClicked = false;
                custom customWindow = new custom(menuChoosen, MenuType, mainFrm);
                customWindow.ShowDialog();
                StatsConst.ImageAddCustomClicked = true;
            }
            catch (Exception err)
            {
                if (StatsConst.showExceptionMessage)
                    System.Windows.MessageBox.Show(err.ToString());
            }

        }

    }
}
