namespace ExifLib { }
