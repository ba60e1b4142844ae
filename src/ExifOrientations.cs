namespace Organizer
{
    /// <summary>
    /// Values of the EXIF orientation tag (274), as PhotoViewModel parses them. Rotate90 and Rotate270
    /// name how the stored image is turned; PhotoViewModel turns it back.
    /// </summary>
    public enum ExifOrientations
    {
        Unknown = 0,
        Normal = 1,
        HorizontalFlip = 2,
        Rotate180 = 3,
        VerticalFlip = 4,
        Transpose = 5,
        Rotate270 = 6,
        Transverse = 7,
        Rotate90 = 8
    }
}
