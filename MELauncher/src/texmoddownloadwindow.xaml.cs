using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Diagnostics;
using System.IO;

namespace MELauncher
{
    /// <summary>
    /// Presents the TexMod download prompt.
    /// </summary>
    public partial class TexModDownloadWindow : MetroWindow
    {

        #region Private Variables

        private MEL.Settings.Settings settings = null;
        private MEL.Locale.Strings strings = null;
        private MEL.Locale.Buttons buttons = null;
        private MEL.Locale.Titles titles = null;
        private MEL.Logger.LoggerWindow logger;
        private DownloaderWindow downloadWindow;
        private string melocation;
        private string clientLocation;

        #endregion

        #region Public Functions

        /// <summary>
        /// Writes a string to the log window
        /// </summary>
        /// <param name="write">String to write</param>
        public void WriteLog(string write)
        {
            if (logger != null)
            {
                logger.WriteToLog(write);
            }
        }

        #endregion

        #region Constructor

        public TexModDownloadWindow(string clientLocation, string ml, MEL.Logger.LoggerWindow logger)
        {
            //init window controls
            InitializeComponent();

            //set up logger
            this.logger = logger;

            WriteLog("Initializing TexMod download window");
            WriteLog("Loading settings");
            settings = MEL.Settings.Settings.getInstance();
            settings.LoadSettings();
            strings = MEL.Locale.Strings.Load(MEL.Settings.Settings.Language);
            buttons = MEL.Locale.Buttons.Load(MEL.Settings.Settings.Language);
            titles = MEL.Locale.Titles.Load(MEL.Settings.Settings.Language);

            //set theme
            WriteLog("Applying application theme");
            string theme = (MEL.Settings.Settings.Theme == MEL.Settings.Settings.ThemeType.Light) ? "Light" : "Dark";
            App.Current.Resources.MergedDictionaries.Add(new ResourceDictionary()
			{
                Source = new Uri("pack://application:,,,/MaterialDesignThemes.Wpf;component/Themes/MaterialDesignTheme." + theme + ".xaml", UriKind.Absolute)
            });

            //set hyperlink color depending on theme
            if (theme.Equals("Dark"))
            {
                dlLink.Foreground = System.Windows.Media.Brushes.LightBlue;
            }
            else if (theme.Equals("Light"))
            {
                dlLink.Foreground = System.Windows.Media.Brushes.Blue;
            }

            //apply strings and buttons depending on language selected
            SetLocale();

            if(MEL.Settings.Settings.AOT)
            {
                 Topmost = true;
            }

            //set the mass effect location and the DRM client location.
            melocation = ml;
            this.clientLocation = clientLocation;
            downloadWindow = new DownloaderWindow(this, logger, melocation);
        }

        #endregion

        #region Private

        /// <summary>
        /// Sets the locale for the text and buttons of the window to the selected language.
        /// </summary>
        private void SetLocale()
        {
            WriteLog("Setting locale");
            //set title
            this.Title = titles.GetTitle("MELauncher/TMDownloadWindow");
            //set text to be displayed
            lblTMDLABT.Text = strings.GetString("tm_nf");
            //set text for buttons
            bDownload.Content = this.buttons.GetButton("tmDownload");
            bClose.Content = this.buttons.GetButton("tmClose");
        }

        #endregion

        #region Clickable Events

        /// <summary>
        /// Terminates the download window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            WriteLog("Terminating download window");
            this.Close();
        }
        
        /// <summary>
        /// Shows a notice, then opens the TexMod webpage and the game directory.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            var dialogSettings = new MetroDialogSettings()
            {
                ColorScheme = MetroDialogColorScheme.Accented
            };
            var result = await DialogManager.ShowMessageAsync(this, strings.GetString("tmAnchorTitle"), strings.GetString("tmAnchorClicked"), MessageDialogStyle.Affirmative, dialogSettings);
            if (result == MessageDialogResult.Affirmative)
            {
                WriteLog("Opening TexMod webpage in default browser");
                //open link in default browser
                System.Diagnostics.Process.Start(e.Uri.ToString());
                //open the game directory
                Process.Start(new ProcessStartInfo()
                {
                    FileName = "explorer",
                    Arguments = (File.Exists(melocation + "MassEffectConfig.exe")) ? melocation + "..\\" : melocation
                });

            }
        }
        
        /// <summary>
        /// Downloads TexMod.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bDownload_Click(object sender, RoutedEventArgs e)
        {
            WriteLog("Checking for an internet connection");
            //check for an internet connection
            StatusCheck connection = new StatusCheck();
            if (connection.IsConnected)
            {
                WriteLog("Connection established. Initializing download");
                WriteLog("Downloading TexMod");
                //initialize download of TexMod (Downloader.cs)
                downloadWindow.Open();
                return;
            }
            //if no connection, notify user
            MessageBox.Show(strings.GetString("mb_no_internet"), strings.GetString("mb_tm_title"), MessageBoxButton.OK, MessageBoxImage.Error);
        }
        #endregion
    }
}
