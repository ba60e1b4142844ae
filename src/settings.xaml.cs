using System.Windows.Controls;
using System.Windows;
using Organizer.Properties;

namespace Organizer
{
    /// <summary>
    /// Interaction logic for settings.xaml
    /// </summary>
    public partial class settings : Window
    {
        public settings()
        {
            // Builds the window from settings.xaml, which holds only an empty stk_Duplicate panel.
            InitializeComponent();
        }
    }
}
