using System;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MEL.Locale;
using MEL.Logger;
using MEL.Settings;

namespace MELauncher
{
    /// <summary>
    /// Downloads TexMod into the game folder, showing the progress.
    /// </summary>
    public class DownloaderWindow : MetroWindow
    {
        #region Private Variables

        private const string TexModUrl = "https://cdn.launcher-host.example/mel/TexMod.exe";
        private Window owner;
        private LoggerWindow logger;
        private string folder;
        private Strings strings;
        private ProgressBar progress = new ProgressBar() { Width = 300, Height = 20, Margin = new Thickness(10) };

        #endregion

        #region Constructor

        /// <param name="owner">The window that asked for TexMod; it is closed when TexMod is downloaded.</param>
        /// <param name="logger">The launcher's log.</param>
        /// <param name="folder">Folder to download TexMod into, with a trailing backslash.</param>
        public DownloaderWindow(Window owner, LoggerWindow logger, string folder)
        {
            this.owner = owner;
            this.logger = logger;
            this.folder = folder;
            strings = Strings.Load(Settings.Language);
            Title = Titles.Load(Settings.Language).GetTitle("MELauncher/DownloaderWindow");
            Content = progress;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Shows the window and starts downloading TexMod.
        /// </summary>
        public void Open()
        {
            Owner = owner;
            Show();
            logger.WriteToLog("Downloading TexMod into " + folder);
            WebClient client = new WebClient();
            client.DownloadProgressChanged += (sender, e) => progress.Value = e.ProgressPercentage;
            client.DownloadFileCompleted += client_DownloadFileCompleted;
            client.DownloadFileAsync(new Uri(TexModUrl), folder + "TexMod.exe");
        }

        #endregion

        #region Private Events

        /// <summary>
        /// Closes this window and the TexMod window when done; a failed download is told in a message box.
        /// </summary>
        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                logger.WriteToLog("TexMod download failed: " + e.Error.Message);
                MessageBox.Show(this, strings.GetString("mb_tm_download_failed"), strings.GetString("mb_tm_title"), MessageBoxButton.OK, MessageBoxImage.Error);
                Hide();
                return;
            }
            logger.WriteToLog("TexMod downloaded");
            Close();
            owner.Close();
        }

        #endregion
    }
}
