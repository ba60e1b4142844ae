// Stands in for the ExifLib library (ExifReader / ExifTags), with only the members the program calls;
// the reading is done by MetadataExtractor. Unlike ExifLib, a file in a format it cannot read gives no
// tags instead of an exception, so the import still records such a photo (without GPS or date).
using System;
using System.Collections.Generic;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;

namespace ExifLib
{
    /// <summary>EXIF tag numbers; tags up to 0x1f are those of the GPS directory.</summary>
    public enum ExifTags
    {
        GPSLatitudeRef = 1,
        GPSLatitude = 2,
        GPSLongitudeRef = 3,
        GPSLongitude = 4,
        DateTimeOriginal = 0x9003
    }

    public class ExifReader : IDisposable
    {
        private IReadOnlyList<MetadataExtractor.Directory> directories;

        public ExifReader(string fileName)
        {
            try
            {
                directories = ImageMetadataReader.ReadMetadata(fileName);
            }
            catch (ImageProcessingException)
            {
                directories = new MetadataExtractor.Directory[0];
            }
        }

        /// <summary>
        /// Reads a tag as double[] (rationals, e.g. GPS degrees, minutes, seconds), string or DateTime;
        /// false when the photo has no such tag.
        /// </summary>
        public bool GetTagValue<T>(ExifTags tag, out T result)
        {
            result = default(T);
            int id = (int)tag;
            MetadataExtractor.Directory dir = directories.OfType<ExifDirectoryBase>()
                .FirstOrDefault(d => (d is GpsDirectory) == (id <= 0x1f) && d.ContainsTag(id));
            if (dir == null)
                return false;
            object value = null;
            DateTime date;
            if (typeof(T) == typeof(double[]))
                value = (dir.GetObject(id) as Rational[])?.Select(r => r.ToDouble()).ToArray();
            else if (typeof(T) == typeof(string))
                value = dir.GetString(id);
            else if (typeof(T) == typeof(DateTime) && dir.TryGetDateTime(id, out date))
                value = date;
            if (value == null)
                return false;
            result = (T)value;
            return true;
        }

        public void Dispose()
        {
            directories = null;
        }
    }
}
