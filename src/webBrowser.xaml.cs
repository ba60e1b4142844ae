using System;
using System.Collections.Specialized;
using System.Data.SQLite;
using System.Net;
using System.Web;
using System.Windows;
using Awesomium.Core;
using FlickrNet;
using Newtonsoft.Json.Linq;

namespace Organizer
{
    /// <summary>
    /// The sign-in window for a Flickr or SmugMug account. The account is added as a source of photos,
    /// or, when the caller sets forBackup, as the account the destination folders are backed up to.
    /// </summary>
    public partial class webBrowser : Window
    {
        private MainWindow mainFrm;
        public bool forBackup = false;
        private Flickr flickr;
        private string frob = "", requestToken = "", requestSecret = "", smugmugCallback = "";

        public webBrowser(MainWindow locFrm)
        {
            InitializeComponent();
            mainFrm = locFrm;
        }

        /// <summary>Flickr's frob sign-in: the page asks the user to allow access, then the frob buys the token.</summary>
        public void FlickrAuthentication()
        {
            flickr = new Flickr();
            flickr.ApiKey = StatsConst.flickr_ApiKey;
            flickr.ApiSecret = StatsConst.flickr_SharedSecret;
            frob = flickr.AuthGetFrob();
            webControl.Source = new Uri(flickr.AuthCalcUrl(frob, AuthLevel.Delete));
        }

        /// <summary>SmugMug's OAuth 1.0 steps: a request token, the user's authorization, then the access token.</summary>
        public void AuthenticateSmugmug()
        {
            NameValueCollection token = HttpUtility.ParseQueryString(download(SmugmugUploadHelper.signedUrl(StatsConst.SmugmugApiUrl + "services/oauth/getRequestToken.mg", "", "", "GET")));
            requestToken = token["oauth_token"];
            requestSecret = token["oauth_token_secret"];
            smugmugCallback = StatsConst.SmugmugApiUrl + "services/oauth/authorized.mg";
            webControl.Source = new Uri(StatsConst.SmugmugApiUrl + "services/oauth/authorize.mg?Access=Full&Permissions=Modify&oauth_token=" + Uri.EscapeDataString(requestToken) + "&oauth_callback=" + Uri.EscapeDataString(smugmugCallback));
        }

        private void webControl_AddressChanged(object sender, UrlEventArgs e)
        {
            try
            {
                if (frob != "")
                {
                    Auth auth = flickr.AuthGetToken(frob);
                    accountSignedIn("FLICKR", auth.User.UserName, auth.User.UserId, auth.Token, "", "");
                }
                else if (e.Url.ToString().StartsWith(smugmugCallback))
                {
                    NameValueCollection token = HttpUtility.ParseQueryString(download(SmugmugUploadHelper.signedUrl(StatsConst.SmugmugApiUrl + "services/oauth/getAccessToken.mg", requestToken, requestSecret, "GET")));
                    JToken user = JObject.Parse(download(SmugmugUploadHelper.signedUrl(StatsConst.SmugmugApiUrl + "services/api/json/1.3.0/?method=smugmug.auth.checkAccessToken", token["oauth_token"], token["oauth_token_secret"], "GET")))["Auth"]["User"];
                    accountSignedIn("SMUGMUG", user["NickName"].ToString(), user["id"].ToString(), "", token["oauth_token"], token["oauth_token_secret"]);
                }
            }
            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }
        }

        private static string download(string url)
        {
            using (WebClient client = new WebClient())
                return client.DownloadString(url);
        }

        /// <summary>
        /// A source account goes to FolderAccountDetails and the main window's list; a backup account to
        /// connectedAccountToUpload, then the main window shows it and starts the backup.
        /// </summary>
        private void accountSignedIn(string accountType, string userName, string userId, string accessToken, string authToken, string authTokenSecret)
        {
            if (forBackup)
            {
                pbmSqliteHelper.insertDeleteUpdateQuery("INSERT INTO connectedAccountToUpload (account_type, userName, userId, accessToken, authToken, authTokenSecret) VALUES (@type, @name, @id, @access, @auth, @secret)",
                    new SQLiteParameter("@type", accountType.ToLower()), new SQLiteParameter("@name", userName), new SQLiteParameter("@id", userId),
                    new SQLiteParameter("@access", accessToken), new SQLiteParameter("@auth", authToken), new SQLiteParameter("@secret", authTokenSecret));
                mainFrm.displayAccountInfoOnMain(userName, accountType);
                if (accountType == "FLICKR") mainFrm.DoCheckBox_Flickr(); else mainFrm.DoCheckBox_Smugmug();
            }
            else
            {
                StatsConst.addFolderAccountDetailsIntoDB("account", userName, "", accountType, userId, accessToken, authToken, authTokenSecret);
                mainFrm.GetAddedFoldersAndAccounts("");
            }
            Close();
        }
    }
}
