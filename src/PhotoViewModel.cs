/*
 * Wraps one media file path as a bindable photo item whose thumbnail is decoded on first read of
 * Thumbnail and then cached. GetThumbnail prefers the thumbnail embedded in the file's first frame
 * and turns it upright using the EXIF orientation tag; without one, it decodes the file itself at
 * a small height. Dispose drops the cached image, so the next read decodes it again unless the
 * photo has been marked failed.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;

namespace Organizer
{
    public class PhotoViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public PhotoViewModel(string mediaUrl)
        {
            MediaUrl = mediaUrl;
        }

        public string MediaUrl { get; private set; }
        BitmapSource _thumbnail = null;
        /// <summary>
        /// Kept between loads: a later load whose metadata lacks the tag reuses the last value
        /// read.
        /// </summary>
        ExifOrientations orientation = ExifOrientations.Normal;
        public bool IsFailed
        {
            get;
            private set;
        }

        public BitmapSource Thumbnail
        {
            get
            {
                // Loads on first read only; a load that throws sets IsFailed and is not tried
                // again.
                if (_thumbnail == null && !IsFailed)
                    _thumbnail = GetThumbnail();
                return _thumbnail;
            }
        }

        public void Dispose()
        {
            _thumbnail = null;
        }

        private BitmapSource GetThumbnail()
        {


            BitmapSource image = null;

            BitmapMetadata bitmapMetadata = null;
            double rotation = 0;


            // Any exception marks the photo failed, so later reads do not load it again, and
            // returns the image assigned before it or null.
            try
            {
                var frm = BitmapFrame.Create(new Uri(MediaUrl), BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);

                // The decoded fallback leaves bitmapMetadata null, so no orientation correction is
                // applied to it.
                if (frm.Thumbnail == null)
                {
                    var bi = new BitmapImage();
                    // Setting only the decode height keeps the width in proportion, so the file is
                    // decoded at 90 pixels tall.
                    bi.DecodePixelHeight = 90;
                    bi.BeginInit();
                    bi.UriSource = new Uri(this.MediaUrl);
                    bi.CacheOption = BitmapCacheOption.None;
                    bi.CreateOptions = BitmapCreateOptions.DelayCreation;
                    bi.EndInit();
                    // Frozen so the image can be shared across threads and bound without copying.
                    if (bi.CanFreeze)
                        bi.Freeze();
                    image = bi;
                }
                else
                {

                    bitmapMetadata = frm.Metadata as BitmapMetadata;
                    image = frm.Thumbnail;
                }


                if (bitmapMetadata != null && image != null)
                {

                    // Tag 274 is the EXIF Orientation entry; text that does not parse as an
                    // ExifOrientations value throws and marks the photo failed.
                    if (bitmapMetadata.GetQuery("/app1/ifd/{ushort=274}") != null)
                    {
                        orientation = (ExifOrientations)Enum.Parse(typeof(ExifOrientations), bitmapMetadata.GetQuery("/app1/ifd/{ushort=274}").ToString());

                    }


                    // Rotate90 gives -90 and Rotate270 gives +90, while any other value leaves
                    // rotation at 0 and the image untouched.
                    switch (orientation)
                    {
                        case ExifOrientations.Rotate90:
                            rotation = -90;
                            break;
                        case ExifOrientations.Rotate180:
                            rotation = 180;
                            break;
                        case ExifOrientations.Rotate270:
                            rotation = 90;
                            break;
                    }

                    if (rotation != 0)
                    {
                        image = new TransformedBitmap(image.Clone(), new RotateTransform(rotation));
                        image.Freeze();
                    }
                }
            }
            catch (Exception)
            {
                IsFailed = true;
            }

            return image;
        }

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
