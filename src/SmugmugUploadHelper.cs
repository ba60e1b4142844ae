using System;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using OAuth;

namespace Organizer
{
    /// <summary>
    /// The SmugMug side of the backup (and the token check the SmugMug import shares): signed calls with
    /// the connected upload account's OAuth token (StatsConst.RespToken_Smg_upload / RespSecret_Smg_upload).
    /// </summary>
    public static class SmugmugUploadHelper
    {
        /// <summary>
        /// Checks the SmugMug access token with a signed OAuth 1.0 request. Returns false when the
        /// reply reports failure. A network or HTTP error is rethrown to the caller.
        /// </summary>
        public static bool validateSmugmugNew(string token, string secret)
        {
            try
            {
                Console.WriteLine("calling validateSmugmugNew under loadSmugmugPhotoHttpUrls...");
                OAuthBase oAuth = new OAuthBase();

                string SmugmugChkTokenUrl = StatsConst.SmugmugApiUrl + "services/api/json/1.3.0/?method=smugmug.auth.checkAccessToken";
                Uri uri = new Uri(SmugmugChkTokenUrl);

                string timestamp = oAuth.GenerateTimeStamp();
                string nonce = oAuth.GenerateNonce();
                oAuth.includeVersion = true;
                string consumer = StatsConst.Smugmug_CONSUMER_KEY;
                string consumerSecret = StatsConst.Smugmug_CONSUMER_SECRET;
                string normalizedUrl;
                string normalizedRequestParameters;
                // A fresh timestamp and nonce per request, with an HMAC-SHA1 signature over the
                // URL including its "method" query parameter. The same pair of tokens, trimmed,
                // must be used for signing and for the request.
                string signature = oAuth.GenerateSignature(uri, consumer,
                    consumerSecret, token.Trim(), secret.Trim(), "GET", timestamp, nonce, OAuthBase.SignatureTypes.HMACSHA1, out normalizedUrl, out normalizedRequestParameters);

                Console.WriteLine(DateTime.Now.ToString() + " > validateSmugmugNew");
                // The URL is rebuilt from the normalized pieces, so the server sees exactly the
                // parameter string that was signed. Only the signature is appended, URL-encoded.
                string SmugmugChkTokenURL_new = normalizedUrl + "?" + normalizedRequestParameters + "&oauth_signature=" + oAuth.UrlEncode(signature);
                Uri uri1 = new Uri(SmugmugChkTokenURL_new);
                var hwr = (HttpWebRequest)WebRequest.Create(uri1);
                var hwresp = (HttpWebResponse)hwr.GetResponse();

                var reader = new StreamReader(hwresp.GetResponseStream());

                string contents = reader.ReadToEnd();
                Console.WriteLine(contents);
                reader.Close();
                // The reply counts as valid unless the text "fail" appears anywhere in it, such as
                // a "stat":"fail" reply.
                if (contents.Contains("fail") == false)
                {
                    return true;
                }

                else
                {
                    return false;
                }
            }

            catch (Exception ex)
            {
                // The rethrow reaches loadSmugmugPhotoHttpUrls (or the SmugMug upload worker). Its
                // outer catch ends the scan there without the token message.
                throw ex;
            }



        }

        /// <summary>The address of a SmugMug request signed with OAuth 1.0 (HMAC-SHA1) for the given token.</summary>
        public static string signedUrl(string url, string token, string secret, string httpMethod)
        {
            OAuthBase oAuth = new OAuthBase();
            oAuth.includeVersion = true;
            string normalizedUrl;
            string normalizedRequestParameters;
            string signature = oAuth.GenerateSignature(new Uri(url), StatsConst.Smugmug_CONSUMER_KEY, StatsConst.Smugmug_CONSUMER_SECRET, token, secret,
                httpMethod, oAuth.GenerateTimeStamp(), oAuth.GenerateNonce(), OAuthBase.SignatureTypes.HMACSHA1, out normalizedUrl, out normalizedRequestParameters);
            return normalizedUrl + "?" + normalizedRequestParameters + "&oauth_signature=" + oAuth.UrlEncode(signature);
        }

        private static readonly object uploadLock = new object();

        /// <summary>
        /// Uploads the file into the album and records it in uploadStatus, unless uploadStatus already
        /// holds it for the upload account. The check, the upload and the record are one step under a
        /// lock, so backup panels working on the same folder at once upload each photo once. Returns
        /// the new image's id, or "" when the file was already recorded or anything fails.
        /// </summary>
        public static string SmugmugUpload(string filePath, string albumId, string albumName)
        {
            lock (uploadLock)
            {
                try
                {
                    if (pbmSqliteHelper.scalarQuery("select filePath from uploadStatus where filePath=@filePath and userId=@userId",
                        new SQLiteParameter("@filePath", filePath), new SQLiteParameter("@userId", StatsConst.Smugmug_User_ID_upload)) != null)
                        return "";
                    string url = signedUrl(StatsConst.SmugmugUploadUrl + "?AlbumID=" + Uri.EscapeDataString(albumId) + "&FileName=" + Uri.EscapeDataString(Path.GetFileName(filePath)),
                        StatsConst.RespToken_Smg_upload, StatsConst.RespSecret_Smg_upload, "POST");
                    JObject reply;
                    using (WebClient client = new WebClient())
                        reply = JObject.Parse(Encoding.UTF8.GetString(client.UploadData(url, "POST", File.ReadAllBytes(filePath))));
                    if ((string)reply["stat"] != "ok")
                        return "";
                    string imageId = (string)reply["Image"]["id"];
                    pbmSqliteHelper.insertDeleteUpdateQuery("INSERT INTO uploadStatus (filePath, userId, uploaded, photoId, photosetId, uploadedInFolder, appUserEmail) VALUES (@filePath, @userId, 1, @photoId, @photosetId, @folder, @email)",
                        new SQLiteParameter("@filePath", filePath), new SQLiteParameter("@userId", StatsConst.Smugmug_User_ID_upload), new SQLiteParameter("@photoId", imageId),
                        new SQLiteParameter("@photosetId", albumId), new SQLiteParameter("@folder", albumName), new SQLiteParameter("@email", StatsConst.Organizer_UserEmail));
                    return imageId;
                }
                catch (Exception ex)
                {
                    return "";
                }
            }
        }
    }
}
