/*
 * Dialog for choosing a photo service to connect: each button creates a webBrowser window tied to
 * the main window, starts that service's authentication on it, shows it and closes this dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Organizer
{
    /// <summary>
    /// Interaction logic for AddNewAct.xaml
    /// </summary>
    public partial class AddNewAct : Window
    {
        /// <summary>
        /// Kept only to pass on to each webBrowser window this dialog opens.
        /// </summary>
        private MainWindow mainFrm;
        public AddNewAct(MainWindow locFrm)
        {
            InitializeComponent();
            mainFrm = locFrm;
        }
        private void btn_AddFlickr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                webBrowser secondFrm = new webBrowser(mainFrm);
                secondFrm.FlickrAuthentication();
                secondFrm.Show();
                // Runs last, so if starting authentication throws, this dialog stays open and the
                // error appears only when StatsConst.showExceptionMessage is set.
                this.Close();
                
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
            
        }
        private void btn_AddSmugmug_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                webBrowser secondFrm = new webBrowser(mainFrm);
                secondFrm.AuthenticateSmugmug();
                secondFrm.Show();
                this.Close();

            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }
        
    }
}
