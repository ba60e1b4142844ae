using System;
using ExifLib;

namespace Organizer
{
    /// <summary>
    /// The EXIF facts of one photo that the import records. DateImageTaken is null when the photo
    /// has no date, so its text is then "".
    /// </summary>
    public class ExifMetaInfo
    {
        public DateTime? DateImageTaken { get; private set; }

        public ExifMetaInfo(Uri imageUri)
        {
            using (ExifReader reader = new ExifReader(imageUri.LocalPath))
            {
                DateTime taken;
                if (reader.GetTagValue<DateTime>(ExifTags.DateTimeOriginal, out taken))
                    DateImageTaken = taken;
            }
        }
    }
}
