// Stands in for the FlickrNet library (the Flickr API client), with only the members the program
// calls. The Flickr service is replaced by a local folder, Flickr.ServiceFolder:
//   <ServiceFolder>/tokens.txt                  one line per sign-in: token, user id, user name (tab-separated)
//   <ServiceFolder>/auth/<frob>.html            the sign-in page AuthCalcUrl hands to the browser
//   <ServiceFolder>/<userId>/<photoId>_<title>.<ext>            a photo in no photoset
//   <ServiceFolder>/<userId>/<photoset>/<photoId>_<title>.<ext> a photo in a photoset (the folder name is
//                                                              both the photoset's id and its title)
// Photo URLs are file URIs. Sign-in is approved at once, for the local account named after the
// signed-in Windows user.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace FlickrNet
{
    public enum AuthLevel { None, Read, Write, Delete }

    public class FlickrException : Exception
    {
        public FlickrException(string message) : base(message) { }
    }

    public class FoundUser
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
    }

    public class Auth
    {
        public string Token { get; set; }
        public FoundUser User { get; set; }
    }

    public class Photoset
    {
        public string PhotosetId { get; set; }
        public string Title { get; set; }
        public int NumberOfPhotos { get; set; }
        public int NumberOfVideos { get; set; }
    }

    public class PhotosetCollection : Collection<Photoset> { }

    public class Photo
    {
        public string PhotoId { get; set; }
        public string Title { get; set; }
        public string Media { get; set; }
        public string OriginalUrl { get; set; }
        public string LargeUrl { get; set; }
        public string MediumUrl { get; set; }
        public DateTime DateTaken { get; set; }
    }

    public class PhotosetPhotoCollection : Collection<Photo> { }

    public class Flickr
    {
        public static string ServiceFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Truorganizer", "FlickrStandIn");
        static readonly string[] videoExtensions = { ".mp4", ".mov", ".avi", ".wmv", ".mpg", ".mpeg", ".m4v", ".3gp" };

        public string ApiKey { get; set; }
        public string ApiSecret { get; set; }
        public string AuthToken { get; set; }
        public bool InstanceCacheDisabled { get; set; }

        public string AuthGetFrob()
        {
            string frob = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(ServiceFolder, "auth"));
            File.WriteAllText(Path.Combine(ServiceFolder, "auth", frob + ".pending"), "");
            return frob;
        }

        /// <summary>The address of the page that asks the user to allow access; the stand-in approves at once.</summary>
        public string AuthCalcUrl(string frob, AuthLevel authLevel)
        {
            string page = Path.Combine(ServiceFolder, "auth", frob + ".html");
            File.WriteAllText(page, "<html><body>The application may now " + authLevel.ToString().ToLower() + " the photos of " + Environment.UserName + ". You can close this window.</body></html>");
            return new Uri(page).AbsoluteUri;
        }

        public Auth AuthGetToken(string frob)
        {
            string pending = Path.Combine(ServiceFolder, "auth", frob + ".pending");
            if (!File.Exists(pending))
                throw new FlickrException("Invalid frob");
            File.Delete(pending);
            Auth auth = new Auth { Token = Guid.NewGuid().ToString("N"), User = new FoundUser { UserId = Environment.UserName + "@N00", UserName = Environment.UserName } };
            File.AppendAllText(Path.Combine(ServiceFolder, "tokens.txt"), auth.Token + "\t" + auth.User.UserId + "\t" + auth.User.UserName + Environment.NewLine);
            Directory.CreateDirectory(Path.Combine(ServiceFolder, auth.User.UserId));
            return auth;
        }

        /// <summary>The account a token belongs to; throws when the token was never issued.</summary>
        public Auth AuthCheckToken(string token)
        {
            string tokens = Path.Combine(ServiceFolder, "tokens.txt");
            string[] line = (File.Exists(tokens) ? File.ReadAllLines(tokens) : new string[0])
                .Select(l => l.Split('\t')).FirstOrDefault(f => f.Length == 3 && f[0] == token && token != "");
            if (line == null)
                throw new FlickrException("Invalid auth token");
            return new Auth { Token = token, User = new FoundUser { UserId = line[1], UserName = line[2] } };
        }

        string UserFolder()
        {
            return Path.Combine(ServiceFolder, AuthCheckToken(AuthToken).User.UserId);
        }

        public PhotosetCollection PhotosetsGetList()
        {
            PhotosetCollection sets = new PhotosetCollection();
            foreach (string dir in Directory.GetDirectories(UserFolder()).OrderBy(d => d))
            {
                string[] files = Directory.GetFiles(dir);
                int videos = files.Count(IsVideo);
                sets.Add(new Photoset { PhotosetId = Path.GetFileName(dir), Title = Path.GetFileName(dir), NumberOfPhotos = files.Length - videos, NumberOfVideos = videos });
            }
            return sets;
        }

        /// <summary>One page (numbered from 1) of a photoset's photos and videos, in name order.</summary>
        public PhotosetPhotoCollection PhotosetsGetPhotos(string photosetId, int page, int perPage)
        {
            string dir = Path.Combine(UserFolder(), photosetId);
            if (!Directory.Exists(dir))
                throw new FlickrException("Photoset not found");
            PhotosetPhotoCollection photos = new PhotosetPhotoCollection();
            foreach (string file in Directory.GetFiles(dir).OrderBy(f => f).Skip((page - 1) * perPage).Take(perPage))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                int cut = name.IndexOf('_');
                string url = new Uri(file).AbsoluteUri;
                photos.Add(new Photo
                {
                    PhotoId = cut < 0 ? name : name.Substring(0, cut),
                    Title = cut < 0 ? "" : name.Substring(cut + 1),
                    Media = IsVideo(file) ? "video" : "photo",
                    OriginalUrl = url, LargeUrl = url, MediumUrl = url,
                    DateTaken = File.GetLastWriteTime(file)
                });
            }
            return photos;
        }

        /// <summary>Uploads a file into no photoset, titled with its name; returns the new photo id.</summary>
        public string UploadPicture(string fileName)
        {
            string photoId = Guid.NewGuid().ToString("N");
            File.Copy(fileName, Path.Combine(UserFolder(), photoId + "_" + Path.GetFileName(fileName)));
            return photoId;
        }

        /// <summary>Creates a photoset holding its primary photo. Folders can't share a name, so here a title is taken once.</summary>
        public Photoset PhotosetsCreate(string title, string primaryPhotoId)
        {
            if (Directory.Exists(Path.Combine(UserFolder(), title)))
                throw new FlickrException("Photoset exists");
            Directory.CreateDirectory(Path.Combine(UserFolder(), title));
            PhotosetsAddPhoto(title, primaryPhotoId);
            return new Photoset { PhotosetId = title, Title = title, NumberOfPhotos = 1 };
        }

        public void PhotosetsAddPhoto(string photosetId, string photoId)
        {
            string dir = Path.Combine(UserFolder(), photosetId);
            string photo = Directory.GetFiles(UserFolder(), photoId + "_*").FirstOrDefault();
            if (!Directory.Exists(dir) || photo == null)
                throw new FlickrException("Photoset or photo not found");
            File.Move(photo, Path.Combine(dir, Path.GetFileName(photo)));
        }

        static bool IsVideo(string file)
        {
            return videoExtensions.Contains(Path.GetExtension(file).ToLower());
        }
    }
}
