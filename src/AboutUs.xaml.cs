using System.Configuration;
using System.Windows;

namespace Organizer
{
    /// <summary>
    /// The tray's About Us dialog: the program and its version (App.config installVersion and
    /// buildVersion, the numbers the update check compares).
    /// </summary>
    public partial class AboutUs : Window
    {
        public AboutUs()
        {
            InitializeComponent();
            lbl_Version.Content = "Version " + ConfigurationManager.AppSettings["installVersion"] + " (build " + ConfigurationManager.AppSettings["buildVersion"] + ")";
        }
    }
}
