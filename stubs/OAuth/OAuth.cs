// Stands in for OAuth.OAuthBase, the OAuth 1.0 request-signing helper the SmugMug calls use (not
// served by the package registry). Written from its callers: it signs for real with HMAC-SHA1 over the
// method, the address without its query and the sorted parameters (the query's own and the oauth_ ones),
// and callers send normalizedUrl + "?" + normalizedRequestParameters + "&oauth_signature=" + UrlEncode(signature).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace OAuth
{
    public class OAuthBase
    {
        public enum SignatureTypes { HMACSHA1 }

        /// <summary>When true, oauth_version=1.0 is among the signed parameters.</summary>
        public bool includeVersion;

        private static readonly Random random = new Random();

        /// <summary>Seconds since 1970-01-01 UTC.</summary>
        public string GenerateTimeStamp()
        {
            return ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
        }

        public string GenerateNonce()
        {
            lock (random) return random.Next(123400, 9999999).ToString();
        }

        /// <summary>Percent-encoding as OAuth wants it (RFC 3986: only letters, digits and -._~ stay).</summary>
        public string UrlEncode(string value)
        {
            return Uri.EscapeDataString(value);
        }

        /// <summary>
        /// The query's own parameters are taken as they stand in the address (oauth_ ones there are
        /// left out, as they are added here), so the server sees exactly what was signed.
        /// </summary>
        public string GenerateSignature(Uri url, string consumerKey, string consumerSecret, string token, string tokenSecret, string httpMethod, string timeStamp, string nonce, SignatureTypes signatureType, out string normalizedUrl, out string normalizedRequestParameters)
        {
            List<string> parameters = url.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Where(p => !p.StartsWith("oauth_")).ToList();
            parameters.Add("oauth_consumer_key=" + UrlEncode(consumerKey));
            parameters.Add("oauth_nonce=" + UrlEncode(nonce));
            parameters.Add("oauth_signature_method=HMAC-SHA1");
            parameters.Add("oauth_timestamp=" + UrlEncode(timeStamp));
            if (!string.IsNullOrEmpty(token)) parameters.Add("oauth_token=" + UrlEncode(token));
            if (includeVersion) parameters.Add("oauth_version=1.0");

            normalizedUrl = url.Scheme + "://" + url.Host + (url.IsDefaultPort ? "" : ":" + url.Port) + url.AbsolutePath;
            normalizedRequestParameters = string.Join("&", parameters.OrderBy(p => p.Split('=')[0], StringComparer.Ordinal).ThenBy(p => p, StringComparer.Ordinal));
            string signatureBase = httpMethod.ToUpper() + "&" + UrlEncode(normalizedUrl) + "&" + UrlEncode(normalizedRequestParameters);
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(UrlEncode(consumerSecret) + "&" + UrlEncode(tokenSecret ?? ""))))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureBase)));
        }
    }
}
