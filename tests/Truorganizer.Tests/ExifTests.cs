/*
 * Reads EXIF metadata from two JPEG fixtures in the Data folder. One fixture carries a capture
 * time and GPS tags, and the other carries neither. The date test reads through ExifMetaInfo,
 * while the GPS test opens ExifReader directly to check the raw degree, minute and second arrays
 * and their hemisphere letters.
 */
using System;
using System.IO;
using ExifLib;
using Xunit;

namespace Organizer.Tests
{
    public class ExifTests
    {
        /// <summary>
        /// GetFullPath resolves "Data" against the current directory, so the fixtures must sit
        /// beside the test output. Callers that need a file path read the URI back through
        /// LocalPath.
        /// </summary>
        private static Uri data(string name) { return new Uri(Path.GetFullPath(Path.Combine("Data", name))); }

        [Fact]
        public void DateTakenOrEmpty()
        {
            Assert.Equal(new DateTime(2015, 7, 4, 10, 20, 30), new ExifMetaInfo(data("dated.jpg")).DateImageTaken);
            // The import tests this text for "" to fall back to the file's creation time.
            Assert.Equal("", new ExifMetaInfo(data("nodate.jpg")).DateImageTaken.ToString());
        }

        [Fact]
        public void GpsDegreesMinutesSecondsAndRef()
        {
            using (ExifReader reader = new ExifReader(data("dated.jpg").LocalPath))
            {
                Assert.True(reader.GetTagValue(ExifTags.GPSLatitude, out double[] lat));
                Assert.True(reader.GetTagValue(ExifTags.GPSLongitude, out double[] lon));
                Assert.True(reader.GetTagValue(ExifTags.GPSLatitudeRef, out string latRef));
                Assert.True(reader.GetTagValue(ExifTags.GPSLongitudeRef, out string lonRef));
                Assert.Equal(new double[] { 40, 26, 46 }, lat);
                Assert.Equal(new double[] { 79, 58, 56 }, lon);
                Assert.Equal(("N", "W"), (latRef, lonRef));
            }
            // Reading a tag that is absent returns false rather than throwing, so a photo without
            // GPS needs no exception handling.
            using (ExifReader reader = new ExifReader(data("nodate.jpg").LocalPath))
                Assert.False(reader.GetTagValue(ExifTags.GPSLatitude, out double[] none));
        }
    }
}
