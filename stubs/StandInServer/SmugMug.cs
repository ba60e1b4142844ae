// Stands in for the SmugMug service the program reaches at StatsConst.SmugmugApiUrl and SmugmugUploadUrl:
// the OAuth 1.0 token steps (services/oauth/getRequestToken.mg, authorize.mg, which approves at once and
// redirects to the callback with the token, getAccessToken.mg), the API 1.3.0 methods the program calls
// (json: smugmug.auth.checkAccessToken, albums.get, images.get, images.getInfo; rest: albums.create), the
// upload (/smugmug-upload/?AlbumID=&FileName=, the file as the POST body) and the images' original files
// (/smugmug-photos/, the OriginalURL of images.getInfo). Every call but authorize and the photo files must
// carry a valid HMAC-SHA1 OAuth signature for the consumer key below (the one in App.config).
// Data, for the one account of this service (named after the user running the server):
//   <dataDir>/smugmug/tokens/<token>                          its secret and state (request, authorized, access)
//   <dataDir>/smugmug/albums/<id>_<Key>_<escaped title>/      an album
//   <dataDir>/smugmug/albums/<album>/<id>_<Key>_<file name>   an image
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace StandInServer
{
    internal static class SmugMug
    {
        const string ConsumerKey = "tru-smugmug-key", ConsumerSecret = "tru-smugmug-secret";

        public static bool Handle(HttpListenerContext ctx, string dataDir)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (!path.StartsWith("/services/") && !path.StartsWith("/smugmug-upload/") && !path.StartsWith("/smugmug-photos/")) return false;
            string tokens = Path.Combine(dataDir, "smugmug", "tokens"), albums = Path.Combine(dataDir, "smugmug", "albums");
            Directory.CreateDirectory(tokens);
            Directory.CreateDirectory(albums);
            var q = ctx.Request.QueryString;
            bool rest = path.StartsWith("/services/api/rest/");

            if (path.StartsWith("/smugmug-photos/")) // /smugmug-photos/<id>_<Key>/<file name>
            {
                string file = Directory.GetFiles(albums, path.Split('/')[2] + "_*", SearchOption.AllDirectories).FirstOrDefault();
                return Send(ctx, file == null ? 404 : 200, "application/octet-stream", file == null ? new byte[0] : File.ReadAllBytes(file));
            }
            if (path == "/services/oauth/authorize.mg")
            {
                string[] request = Token(tokens, q["oauth_token"]);
                if (request == null) return Send(ctx, 400, "text/plain", "Unknown request token.");
                File.WriteAllLines(Path.Combine(tokens, Path.GetFileName(q["oauth_token"])), new[] { request[0], "authorized" });
                ctx.Response.Redirect((q["oauth_callback"] ?? "/services/oauth/authorized.mg") + "?oauth_token=" + Uri.EscapeDataString(q["oauth_token"]));
                ctx.Response.Close();
                return true;
            }
            if (path == "/services/oauth/authorized.mg")
                return Send(ctx, 200, "text/html", "<html><body>Access granted to " + WebUtility.HtmlEncode(Environment.UserName) + "'s photos. You can close this window.</body></html>");

            string[] signer = Verify(ctx, tokens);
            if (signer == null) return Fail(ctx, rest, 35, "invalid signature");
            if (path == "/services/oauth/getRequestToken.mg")
                return Send(ctx, 200, "text/plain", NewToken(tokens, "request"));
            if (path == "/services/oauth/getAccessToken.mg")
            {
                if (signer[1] != "authorized") return Send(ctx, 401, "text/plain", "The request token is not authorized.");
                File.Delete(Path.Combine(tokens, Path.GetFileName(q["oauth_token"])));
                return Send(ctx, 200, "text/plain", NewToken(tokens, "access"));
            }
            if (signer[1] != "access") return Fail(ctx, rest, 98, "invalid/expired token");

            string host = "http://" + ctx.Request.UserHostName;
            if (path == "/smugmug-upload/")
            {
                string album = Directory.GetDirectories(albums, q["AlbumID"] + "_*").FirstOrDefault(), name = Path.GetFileName(q["FileName"] ?? "");
                if (album == null || name == "") return Fail(ctx, false, 4, "invalid album or file name");
                string id = NextId(albums).ToString(), key = NewKey();
                using (FileStream file = File.Create(Path.Combine(album, id + "_" + key + "_" + name))) ctx.Request.InputStream.CopyTo(file);
                return Json(ctx, new { stat = "ok", method = "smugmug.images.upload", Image = new { id = int.Parse(id), Key = key, URL = host + "/smugmug-photos/" + id + "_" + key + "/" + Uri.EscapeDataString(name) } });
            }
            string method = q["method"];
            switch (method)
            {
                case "smugmug.auth.checkAccessToken":
                    return Json(ctx, new { stat = "ok", method, Auth = new { Token = new { id = q["oauth_token"], Access = "Full", Permissions = "Modify" }, User = new { id = 1, NickName = Environment.UserName } } });
                case "smugmug.albums.get":
                    return Json(ctx, new { stat = "ok", method, Albums = Directory.GetDirectories(albums).Select(d => Path.GetFileName(d).Split('_', 3)).Select(n => new { id = int.Parse(n[0]), Key = n[1], Title = Uri.UnescapeDataString(n[2]) }).OrderBy(a => a.id) });
                case "smugmug.albums.create":
                    string albumId = NextId(albums).ToString(), albumKey = NewKey();
                    Directory.CreateDirectory(Path.Combine(albums, albumId + "_" + albumKey + "_" + Uri.EscapeDataString(q["Title"] ?? "")));
                    return rest ? Send(ctx, 200, "text/xml", "<rsp stat=\"ok\"><method>" + method + "</method><Album id=\"" + albumId + "\" Key=\"" + albumKey + "\"/></rsp>")
                                : Json(ctx, new { stat = "ok", method, Album = new { id = int.Parse(albumId), Key = albumKey } });
                case "smugmug.images.get":
                    string dir = Directory.GetDirectories(albums, q["AlbumID"] + "_" + q["AlbumKey"] + "_*").FirstOrDefault();
                    if (dir == null) return Fail(ctx, rest, 4, "invalid album");
                    return Json(ctx, new { stat = "ok", method, Album = new { id = int.Parse(q["AlbumID"]), Key = q["AlbumKey"], Images = Directory.GetFiles(dir).Select(f => Path.GetFileName(f).Split('_', 3)).Select(n => new { id = int.Parse(n[0]), Key = n[1] }).OrderBy(i => i.id) } });
                case "smugmug.images.getInfo":
                    string image = Directory.GetFiles(albums, q["ImageID"] + "_" + q["ImageKey"] + "_*", SearchOption.AllDirectories).FirstOrDefault();
                    if (image == null) return Fail(ctx, rest, 5, "invalid image");
                    string[] parts = Path.GetFileName(image).Split('_', 3);
                    return Json(ctx, new { stat = "ok", method, Image = new { id = int.Parse(parts[0]), Key = parts[1], FileName = parts[2], Date = File.GetLastWriteTime(image).ToString("yyyy-MM-dd HH:mm:ss"), OriginalURL = host + "/smugmug-photos/" + parts[0] + "_" + parts[1] + "/" + Uri.EscapeDataString(parts[2]) } });
            }
            return Fail(ctx, rest, 17, "invalid method");
        }

        /// <summary>
        /// The signer's token (its secret and state; two empty lines for the consumer alone), or null when
        /// the token is unknown or the OAuth 1.0 HMAC-SHA1 signature does not match the request as sent.
        /// </summary>
        static string[] Verify(HttpListenerContext ctx, string tokens)
        {
            var q = ctx.Request.QueryString;
            string[] signer = q["oauth_token"] == null ? new[] { "", "" } : Token(tokens, q["oauth_token"]);
            if (signer == null || q["oauth_consumer_key"] != ConsumerKey || q["oauth_signature"] == null) return null;
            string[] raw = ctx.Request.RawUrl.Split('?', 2);
            // Only query-string parameters are signed and checked here. OAuth 1.0, as SmugMug
            // follows it, also signs form-encoded body parameters, so a call that sends its
            // parameters in a POST body fails in this stub though it would pass at SmugMug.
            string parameters = string.Join("&", (raw.Length > 1 ? raw[1] : "").Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Where(p => !p.StartsWith("oauth_signature=")).OrderBy(p => p.Split('=')[0], StringComparer.Ordinal).ThenBy(p => p, StringComparer.Ordinal));
            string signatureBase = ctx.Request.HttpMethod + "&" + Uri.EscapeDataString("http://" + ctx.Request.UserHostName + raw[0]) + "&" + Uri.EscapeDataString(parameters);
            using var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Uri.EscapeDataString(ConsumerSecret) + "&" + Uri.EscapeDataString(signer[0])));
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureBase))) == q["oauth_signature"] ? signer : null;
        }

        static string[] Token(string tokens, string token)
        {
            string file = Path.Combine(tokens, Path.GetFileName(token ?? ""));
            return File.Exists(file) ? File.ReadAllLines(file) : null;
        }

        static string NewToken(string tokens, string state)
        {
            string token = Guid.NewGuid().ToString("N"), secret = Guid.NewGuid().ToString("N");
            File.WriteAllLines(Path.Combine(tokens, token), new[] { secret, state });
            return "oauth_token=" + token + "&oauth_token_secret=" + secret;
        }

        /// <summary>Albums and images share one run of ids.</summary>
        static int NextId(string albums)
        {
            return Directory.GetFileSystemEntries(albums, "*", SearchOption.AllDirectories).Select(e => int.Parse(Path.GetFileName(e).Split('_')[0])).DefaultIfEmpty(0).Max() + 1;
        }

        static string NewKey() { return Guid.NewGuid().ToString("N").Substring(0, 6); }

        static bool Fail(HttpListenerContext ctx, bool rest, int code, string message)
        {
            return rest ? Send(ctx, 200, "text/xml", "<rsp stat=\"fail\"><err code=\"" + code + "\" msg=\"" + message + "\"/></rsp>")
                        : Json(ctx, new { stat = "fail", code, message });
        }

        static bool Json(HttpListenerContext ctx, object answer) { return Send(ctx, 200, "application/json", JsonSerializer.Serialize(answer)); }

        static bool Send(HttpListenerContext ctx, int status, string type, string text) { return Send(ctx, status, type, Encoding.UTF8.GetBytes(text)); }

        static bool Send(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body);
            ctx.Response.Close();
            return true;
        }
    }
}
