using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Organizer
{
    /// <summary>
    /// Shows one photo at full size, scaled down only to fit the screen.
    /// </summary>
    public partial class PhotoViewer : Window
    {
        public PhotoViewer(string filePath, MainWindow mainFrm)
        {
            InitializeComponent();
            Owner = mainFrm;
            Title = "Tru - " + System.IO.Path.GetFileName(filePath);
            BitmapImage photo = new BitmapImage();
            photo.BeginInit();
            // OnLoad reads the whole file now, so the file is not kept open while it is shown.
            photo.CacheOption = BitmapCacheOption.OnLoad;
            photo.UriSource = new Uri(filePath);
            photo.EndInit();
            img_Photo.Source = photo;
        }
    }
}
