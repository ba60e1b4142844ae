/*
 * Checking the Flickr or Smugmug box opens a webBrowser sign-in window marked forBackup, unless
 * connectedAccountToUpload already holds a row for that account type. Unchecking deletes that
 * type's rows, clears and collapses the account's name label, and blanks the matching StatsConst
 * upload credentials. Errors in either path are caught and shown only when
 * StatsConst.showExceptionMessage is set.
 */
using System;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Organizer
{
    public partial class MainWindow
    {
        /// <summary>
        /// The dashboard image forwards to the same handler as the choose-account button, so both
        /// behave alike.
        /// </summary>
        private void btn_ChooseAccountMain_Source_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            btn_ChooseAccount_Source_Click(sender, e);
        }

        private void checkBox_FLICKR_Checked(object sender, RoutedEventArgs e)
        {
            connectBackupAccount("flickr");
        }

        private void checkBox_SMUGMUG_Checked(object sender, RoutedEventArgs e)
        {
            connectBackupAccount("smugmug");
        }

        private void checkBox_FLICKR_Unchecked(object sender, RoutedEventArgs e)
        {
            disconnectBackupAccount("flickr", lbl_FlickrName_upload);
            // The chained assignment sets the in-memory Flickr upload ID, name and token all to ""
            // once the stored row is gone.
            StatsConst.Flickr_User_ID_upload = StatsConst.Flickr_User_Name_upload = StatsConst.Flickr_User_Token_upload = "";
        }

        private void checkBox_SMUGMUG_Unchecked(object sender, RoutedEventArgs e)
        {
            disconnectBackupAccount("smugmug", lbl_SmugmugName_upload);
            StatsConst.Smugmug_User_ID_upload = StatsConst.Smugmug_User_Name_upload = StatsConst.RespToken_Smg_upload = StatsConst.RespSecret_Smg_upload = "";
        }

        /// <summary>
        /// Opens the sign-in for a backup account. The program itself checks the box when the account is
        /// already connected; then nothing more is done.
        /// </summary>
        private void connectBackupAccount(string accountType)
        {
            try
            {
                // Any row of this account_type counts as connected, whatever its userId, so no
                // second sign-in window opens.
                if (pbmSqliteHelper.readerQuery("select userId from connectedAccountToUpload where account_type=@type", new SQLiteParameter("@type", accountType)).Rows.Count > 0)
                    return;
                webBrowser secondFrm = new webBrowser(this);
                secondFrm.forBackup = true;
                // Any type other than "flickr" takes the Smugmug sign-in; the handlers above pass
                // only "flickr" or "smugmug".
                if (accountType == "flickr") secondFrm.FlickrAuthentication(); else secondFrm.AuthenticateSmugmug();
                secondFrm.Show();
            }
            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }
        }

        private void disconnectBackupAccount(string accountType, Label lbl_Name_upload)
        {
            try
            {
                // Deletes every row of that account type, not only one user's.
                pbmSqliteHelper.insertDeleteUpdateQuery("delete from connectedAccountToUpload where account_type=@type", new SQLiteParameter("@type", accountType));
                lbl_Name_upload.Content = "";
                lbl_Name_upload.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex) { if (StatsConst.showExceptionMessage == true) MessageBox.Show(ex.ToString()); }
        }
    }
}
