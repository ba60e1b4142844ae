using System;
using System.Collections.Generic;
using System.Data.SQLite;
using FlickrNet;

namespace Organizer
{
    /// <summary>
    /// The Flickr backup of the connected upload account (StatsConst.Flickr_User_Token_upload): its albums
    /// in StatsConst.dictAlbum_Flickr (title to photoset id) and the upload of one photo.
    /// </summary>
    public static class flickrUploaderHelper
    {
        private static Flickr getFlickr()
        {
            Flickr flickr = new Flickr();
            flickr.ApiKey = StatsConst.flickr_ApiKey;
            flickr.ApiSecret = StatsConst.flickr_SharedSecret;
            flickr.AuthToken = StatsConst.Flickr_User_Token_upload;
            return flickr;
        }

        /// <summary>True when the upload account's token is accepted by Flickr.</summary>
        public static bool validateFlickr()
        {
            try
            {
                getFlickr().AuthCheckToken(StatsConst.Flickr_User_Token_upload);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public static void loadFlickrAlbum()
        {
            try
            {
                Dictionary<string, string> albums = new Dictionary<string, string>();
                foreach (Photoset album in getFlickr().PhotosetsGetList())
                    albums[album.Title] = album.PhotosetId;
                StatsConst.dictAlbum_Flickr = albums;
            }
            catch (Exception ex)
            {
            }
        }

        private static readonly object uploadLock = new object();

        /// <summary>
        /// Uploads the photo into the album, creating the album first when createAlbum is true, and
        /// records it in uploadStatus, unless uploadStatus already holds it for the upload account.
        /// The check, the upload and the record are one step under a lock, so backup panels working on
        /// the same folder at once upload each photo once. Returns the photo id, or "" when the photo
        /// was already recorded or anything fails.
        /// </summary>
        public static string uploadFLICKRPhoto(string album, string path, bool createAlbum)
        {
            lock (uploadLock)
            {
                try
                {
                    if (pbmSqliteHelper.scalarQuery("select filePath from uploadStatus where filePath=@filePath and userId=@userId",
                        new SQLiteParameter("@filePath", path), new SQLiteParameter("@userId", StatsConst.Flickr_User_ID_upload)) != null)
                        return "";
                    Flickr flickr = getFlickr();
                    string photoId = flickr.UploadPicture(path);
                    string photosetId;
                    if (createAlbum)
                    {
                        photosetId = flickr.PhotosetsCreate(album, photoId).PhotosetId;
                        StatsConst.dictAlbum_Flickr[album] = photosetId;
                    }
                    else
                    {
                        photosetId = StatsConst.dictAlbum_Flickr[album];
                        flickr.PhotosetsAddPhoto(photosetId, photoId);
                    }

                    pbmSqliteHelper.insertDeleteUpdateQuery("INSERT INTO uploadStatus (filePath, userId, uploaded, photoId, photosetId, uploadedInFolder, appUserEmail) VALUES (@filePath, @userId, 1, @photoId, @photosetId, @folder, @email)",
                        new SQLiteParameter("@filePath", path), new SQLiteParameter("@userId", StatsConst.Flickr_User_ID_upload),
                        new SQLiteParameter("@photoId", photoId), new SQLiteParameter("@photosetId", photosetId),
                        new SQLiteParameter("@folder", album), new SQLiteParameter("@email", StatsConst.Organizer_UserEmail));
                    return photoId;
                }
                catch (Exception ex)
                {
                    return "";
                }
            }
        }
    }
}
