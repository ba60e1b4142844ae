/*
 * Keeps only one copy of the program running. The constructor counts running processes that share
 * this process's name. If another copy is found, it restores that copy's window when it is
 * minimized, shows a warning, brings the window to the front and ends this process. Otherwise
 * OnStartup opens the main window, and OnExit disposes the tray icon if one has been set.
 */
using System;
using System.Windows;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Organizer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        private NotifyIcon notify;
        const int SW_RESTORE = 9;
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// This runs before OnStartup, so a duplicate copy exits before it creates any window of
        /// its own.
        /// </summary>
        public App()
        {
            //Method to preventing the other instance
            try
            {
                string curProcessName = Process.GetCurrentProcess().ProcessName;
                Process[] processes = Process.GetProcessesByName(curProcessName);
                // The list of processes includes this one, so a count above one means at least one
                // other copy with the same process name is running.
                if (processes.Length > 1)
                {
                    Process processCur = Process.GetCurrentProcess();
                    int index = 0;
                    // With two copies running, index 0 or index 1 is the other copy. When entry 0
                    // is this process, the next entry is used instead.
                    if (processes[0].Id == processCur.Id)
                    {
                        index = 1;
                    }
                    IntPtr hWnd = processes[index].MainWindowHandle;
                    // SW_RESTORE (9) un-minimizes the window. Windows that are not minimized are
                    // left at their current size and position.
                    if (IsIconic(hWnd)) ShowWindowAsync(hWnd, SW_RESTORE);
                    System.Windows.MessageBox.Show("Tru is already running! ", "Tru already running", MessageBoxButton.OK, MessageBoxImage.Warning);
                    processCur.GetType();
                    SetForegroundWindow(hWnd);
                    // Environment.Exit ends the process at once, so OnStartup never runs and no
                    // MainWindow is created.
                    Environment.Exit(0);

                }
            }
            catch (Exception Ex)
            {
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // notify is only disposed if it has been set, which removes the tray icon when the
            // application exits.
            if (notify != null)
            {
                notify.Dispose();
            }
            base.OnExit(e);
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }

        public void check()
        {
            System.Windows.MessageBox.Show("Test clicked");
        }
    }
}
