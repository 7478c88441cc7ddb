/*
 * Checks the launcher for updates as soon as it is constructed. If a connection is available, it
 * reads the online update data, and before it offers a launcher update it makes sure the local
 * Updater.exe is at least the online updater version. If the updater is newer online, it downloads
 * it in the background and runs the launcher comparison only once that download has finished;
 * otherwise it compares straight away. When a newer launcher exists, the user is asked to start
 * the updater elevated; otherwise a message is shown only for checks that did not run at startup.
 */
using System;
using System.Net;
using System.Diagnostics;
using System.Windows;
using System.ComponentModel;
using MEL.Locale;
using MEL.Settings;

namespace MELauncher
{
    /// <summary>
    /// Manages checking for updates to the TexMod Launcher.
    /// </summary>
    public class UpdateChecker
    {
        #region Private Variables

        private Version version;
        private Strings strings;
        private JsonData jsonData = null;
        private Version onlineVersion = null;
        /// <summary>
        /// When true, the up-to-date message is suppressed, so a startup check shows a dialog only
        /// when a newer version exists.
        /// </summary>
        private bool startup = false;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for the UpdateChecker. This takes the current version of the launcher and compares it to the
        /// version in the online update data. If the online version is newer, the user is prompted to
        /// update.
        /// </summary>
        /// <param name="version">The current version of the application.</param>
        public UpdateChecker(string version, bool startup)
        {
            strings = Strings.Load(Settings.Language);
            this.version = new Version(version);

            this.startup = startup;

            // Without a connection the check ends with no message, not even the up-to-date one.
            StatusCheck checker = new StatusCheck("http://cdn.launcher-host.example/mel/testcl.txt");
            if (checker.IsConnected)
            {
                // Any exception while fetching or parsing ends the check silently, before Run is
                // reached.
                try
                {
                     jsonData = JsonData.Load("https://cdn.launcher-host.example/mel/v5/updatev2.json");
                     onlineVersion = new Version((string)jsonData.Data.melauncher.version);

                    Version updaterVersion = new Version((string)jsonData.Data.updater.version);
                    FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Settings.LauncherSettingsRootDir + "Updater.exe");
                    // Versions compare part by part as numbers, so a local 1.9 against an online
                    // 1.10 starts the download.
                    if (updaterVersion > new Version(fvi.FileVersion))
                    {
                        WebClient client = new WebClient();
                        client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                        // Run is deferred to the completion handler, so the launcher prompt
                        // appears only after the updater it would start is in place.
                        client.DownloadFileAsync(new Uri((string)jsonData.Data.updater.packages[0]), Settings.LauncherSettingsRootDir + "\\Updater.exe");
                    }
                    else
                    {
                        Run();
                    }
                }
                catch(Exception)
                {
                }
            }

        }

        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A failed download returns without calling Run, so this check shows no update prompt.
            if (e.Error != null)
            {
                return;
            }
            MessageBox.Show("Updater updated!");
            Run();
        }

        private void Run()
        {
            // onlineVersion is set before every path that reaches Run, so it is never null here;
            // for example, current 2.9 against online 2.10 offers the update.
            if (onlineVersion > version)
            {
                string message = string.Format("{0}\n\nCurrent version: {1}\nUpdate version: {2}\n\n{3}",
                    strings.GetString("new_update_heading"),
                        version,
                        onlineVersion.ToString(),
                        strings.GetString("new_update_footer"));
                MessageBoxResult result = MessageBox.Show(message, "Update", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    ProcessStartInfo proc = new ProcessStartInfo();
                    // The runas verb asks Windows to start the updater elevated, and the current
                    // directory is quoted so that a path with spaces stays a single argument.
                    proc.Verb = "runas";
                    proc.Arguments = "\"" + Environment.CurrentDirectory + "\"";
                    proc.FileName = Settings.LauncherSettingsRootDir + "\\Updater.exe";
                    Process.Start(proc);
                }

            }
            else
            {
                if (!startup)
                {
                    MessageBox.Show(strings.GetString("uptodate"), "Update");
                }
            }
        }

        #endregion
    }
}
