/*
 * Runs the sign-in panel. A login or register click, or Enter in any of their fields, goes through
 * startSignIn, which checks the fields on the UI thread and hands { email, password } to a
 * BackgroundWorker. The worker asks the account server through StatsConst. On success it keeps the
 * user as the only userInfo row, with a DPAPI-protected password, then starts the upload timer and
 * the stored-login start-up check. The completion handlers hide the progress label and show the
 * server's message, or clear the error. Logout stops the timers, deletes userInfo, reports the
 * logout in the background and resets the shared user state before showing the login grid.
 */
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Organizer
{
    public partial class MainWindow
    {
        #region Login, Register, Logout

        /// <summary>
        /// Enter in either login field acts as a click on the login image; the click handler never
        /// reads the null event args passed here.
        /// </summary>
        private void txb_loginEmail_KeyDown(object sender, KeyEventArgs e) { if (e.Key == Key.Enter) img_Login_MouseLeftButtonDown(sender, null); }
        private void txb_loginPwd_KeyDown(object sender, KeyEventArgs e) { if (e.Key == Key.Enter) img_Login_MouseLeftButtonDown(sender, null); }
        /// <summary>
        /// Enter in any of the three register fields acts as a click on the register image.
        /// </summary>
        private void txb_registerEmail_KeyDown(object sender, KeyEventArgs e) { if (e.Key == Key.Enter) img_Register_MouseLeftButtonDown(sender, null); }
        private void txb_registerPwd_KeyDown(object sender, KeyEventArgs e) { if (e.Key == Key.Enter) img_Register_MouseLeftButtonDown(sender, null); }
        private void txb_registerConfPwd_KeyDown(object sender, KeyEventArgs e) { if (e.Key == Key.Enter) img_Register_MouseLeftButtonDown(sender, null); }

        private void img_Login_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Login has no confirmation field, so the password is passed as its own confirmation
            // and the match check in startSignIn always passes.
            startSignIn(bgw_login, lbl_SigningIn, "Signing in...", txb_loginEmail.Text.Trim(), txb_loginPwd.Password, txb_loginPwd.Password);
        }

        private void img_Register_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startSignIn(bgw_register, lbl_SigningUp, "Signing up...", txb_registerEmail.Text.Trim(), txb_registerPwd.Password, txb_registerConfPwd.Password);
        }

        /// <summary>Checks the fields, then runs the worker with { email, password }; a fault goes to lbl_ShowErrorMsg.</summary>
        private void startSignIn(BackgroundWorker worker, Label progress, string progressText, string email, string pwd, string confPwd)
        {
            string error = !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$") ? "Please enter a valid email address." :
                pwd == "" ? "Please enter a password." : pwd != confPwd ? "The passwords do not match." : "";
            // Called even when the fields are valid, so a message from an earlier attempt is
            // cleared.
            showSignInError(error);
            // A click while the worker is busy is dropped, not queued; calling RunWorkerAsync on a
            // busy worker would throw InvalidOperationException.
            if (error != "" || worker.IsBusy) return;
            progress.Content = progressText;
            progress.Visibility = Visibility.Visible;
            // Both DoWork handlers read this array as user[0] = email and user[1] = password, so
            // the order matters.
            worker.RunWorkerAsync(new string[] { email, pwd });
        }

        private void showSignInError(string message)
        {
            lbl_ShowErrorMsg.Content = message;
            // A null or empty message collapses the label, so it takes no space.
            lbl_ShowErrorMsg.Visibility = string.IsNullOrEmpty(message) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>Keeps the user as the single userInfo row, then signs in as a start-up with a stored login does.</summary>
        private void keepSignedIn(string email, string pwd)
        {
            // Deleting first keeps userInfo at a single row, so only the latest account is stored.
            pbmSqliteHelper.insertDeleteUpdateQuery("DELETE FROM userInfo");
            // Only the protected form of the password is written; unprotectPassword reverses it
            // for the same Windows user.
            pbmSqliteHelper.insertDeleteUpdateQuery("INSERT INTO userInfo (loginEmail, password) VALUES (@email, @password)", new SQLiteParameter("@email", email), new SQLiteParameter("@password", protectPassword(pwd)));
            intervalTimer_upload.Start();
            // Runs after the row is written, so the stored-login check can find it.
            CheckLoginStateInCurrentMachine();
        }

        /// <summary>The stored password is encrypted for this Windows user (DPAPI), so the database never holds it in plain text.</summary>
        private static string protectPassword(string pwd)
        {
            // CurrentUser scope with no extra entropy means only the same Windows account can
            // decrypt it; Base64 lets the bytes go into a text column.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(pwd), null, DataProtectionScope.CurrentUser));
        }

        private static string unprotectPassword(string stored)
        {
            // Throws if the value is not Base64 or was protected under another Windows account.
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser));
        }

        private void bgw_register_DoWork(object sender, DoWorkEventArgs e)
        {
            string[] user = (string[])e.Argument;
            string message;
            // On success the message is blanked so the completion handler clears the error label;
            // on refusal it carries the server's text.
            if (StatsConst.registerUser(user[0], user[1], out message)) { keepSignedIn(user[0], user[1]); message = ""; }
            e.Result = message;
        }

        private void bgw_register_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lbl_SigningUp.Visibility = Visibility.Collapsed;
            // An exception thrown in DoWork arrives as e.Error, and reading e.Result then would
            // throw, so e.Error is checked first.
            showSignInError(e.Error != null ? e.Error.Message : (string)e.Result);
        }

        private void bgw_login_DoWork(object sender, DoWorkEventArgs e)
        {
            string[] user = (string[])e.Argument;
            string message;
            if (StatsConst.loginUser(user[0], user[1], out message)) { keepSignedIn(user[0], user[1]); message = ""; }
            e.Result = message;
        }

        private void bgw_login_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lbl_SigningIn.Visibility = Visibility.Collapsed;
            // Same pattern as registration: a worker exception wins over the result message.
            showSignInError(e.Error != null ? e.Error.Message : (string)e.Result);
        }

        private void HyperLink_Logout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Periodic work stops before the user data is removed, so no upload or
                // online-photo check starts for a cleared account.
                intervalTimer_upload.Stop();
                checkOnlineAccountsPhotos.Stop();
                // A running file move is only asked to cancel; it may still finish its current
                // step.
                if (bgw_moveFilesInOrganizer != null && bgw_moveFilesInOrganizer.IsBusy) bgw_moveFilesInOrganizer.CancelAsync();
                // Signing in again adds the handler again (stuffsOnAppStartUp).
                checkOnlineAccountsPhotos.Elapsed -= OnElapsedTime;
                // Removes the stored login, so no signed-in user remains for the next start-up.
                pbmSqliteHelper.insertDeleteUpdateQuery("DELETE FROM userInfo");
                // The email is passed here, before the next line blanks it. If the worker is
                // already busy, this logout is not reported.
                if (!bgw_logout.IsBusy) bgw_logout.RunWorkerAsync(StatsConst.Organizer_UserEmail);
                // The chained assignment sets all four values to "".
                StatsConst.Organizer_UserEmail = StatsConst.user_id_pbmTUser = StatsConst.UserSelectedDestinationFolder_path = StatsConst.UserSelectedDestinationFolder_name = "";
                StatsConst.dict_runtimeFolderAndCount.Clear();
                scroll_AddedFolderAndAccountCollection.Content = null;
                // The email is kept in the login box and only the password is cleared.
                txb_loginPwd.Password = "";
                lbl_SigningIn.Visibility = Visibility.Collapsed;
                ViewLoginGrid();
            }
            catch (Exception ex)
            {
                // Exceptions are shown only when showExceptionMessage is set; otherwise the logout
                // ends silently.
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        private void bgw_logout_DoWork(object sender, DoWorkEventArgs e)
        {
            // Quitting (shutDownApplication) starts this worker with no argument: that is no logout.
            if (e.Argument != null) StatsConst.postToLogentries(StatsConst.token_log_organizer, "TRU > " + e.Argument + " Logged out " + DateTime.Now);
        }

        private void bgw_logout_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void hyperlink_forgotPwd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty email shows a prompt; otherwise the error label is cleared.
                showSignInError(txb_loginEmail.Text.Trim() == "" ? "Please enter your email address." : "");
                if (txb_loginEmail.Text.Trim() != "") Process.Start(StatsConst.ResetPasswordPageUrl + "?email=" + Uri.EscapeDataString(txb_loginEmail.Text.Trim()));
            }
            catch (Exception ex)
            {
                if (StatsConst.showExceptionMessage) MessageBox.Show(ex.ToString());
            }
        }

        #endregion
    }
}
