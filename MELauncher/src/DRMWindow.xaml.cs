/*
 * Builds the launcher's main window for one DRM client. The constructor loads settings, theme and
 * texts, checks for updates and, when the program was started from a shortcut, launches a game
 * straight away. Each game button passes its Tag to LaunchGame. LaunchGame takes the game folder
 * from the settings, or asks for it and saves it, then starts TexMod.exe from the game's Binaries
 * folder, or opens the download window when TexMod.exe is missing. All messages go to the one
 * LoggerWindow this window creates, and closing the window ends the application.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MEL.Settings;
using MEL.Locale;
using MEL.Logger;

namespace MELauncher
{
    /// <summary>
    /// The launcher's window for the chosen DRM: launches the games through TexMod.
    /// </summary>
    public partial class DRMWindow : MetroWindow
    {
        #region Private Variables

        private Settings settings = null;
        /// <summary>
        /// Filled by SetLocale; LaunchGame uses it for the folder dialog text, so SetLocale must
        /// run before any launch.
        /// </summary>
        private Strings strings = null;
        private LoggerWindow logger;
        /// <summary>
        /// Fixed by the subclass; it picks the window title and, when TexMod is missing, which
        /// client location goes to the download window.
        /// </summary>
        private Settings.DRMType drm;

        #endregion

        #region Constructor

        /// <param name="drm">The DRM this window serves; it names the title and the client location.</param>
        protected DRMWindow(Settings.DRMType drm)
        {
            // Stored first because SetLocale builds the title path from it, e.g. Origin gives
            // "MELauncher/OriginWindow".
            this.drm = drm;
            InitializeComponent();
            settings = Settings.getInstance();
            // Must come before the Theme, AOT and Language reads below, which see the static
            // values this call loads.
            settings.LoadSettings();
            // Created before the first WriteLog, which would otherwise use a null logger.
            logger = new LoggerWindow();
            WriteLog("Initializing " + drm + " window");
            //load theme
            string theme = (Settings.Theme == Settings.ThemeType.Light) ? "Light" : "Dark";
            // A new dictionary is merged into the application's resources on each construction,
            // with the theme name chosen above placed into the resource path.
            App.Current.Resources.MergedDictionaries.Add(new ResourceDictionary()
            {
                Source = new Uri("pack://application:,,,/MaterialDesignThemes.Wpf;component/Themes/MaterialDesignTheme." + theme + ".xaml", UriKind.Absolute)
            });
            //set language
            SetLocale();
            if (Settings.AOT)
            {
                Topmost = true;
            }

            WriteLog("Checking for updates");
            // The startup check passes true; the update button passes false.
            new UpdateChecker(((App)App.Current).Version, true);
            // Done last, so the buttons, strings and settings a launch needs are all ready.
            if (App.LaunchFromShortcut)
            {
                LaunchGame(App.LaunchGameFromShortcut);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Writes a string to the log window
        /// </summary>
        /// <param name="write">String to write</param>
        private void WriteLog(string write)
        {
            logger.WriteToLog(write);
        }

        /// <summary>
        /// Sets up the locales for button and window text
        /// </summary>
        private void SetLocale()
        {
            strings = Strings.Load(Settings.Language);
            Buttons buttons = Buttons.Load(Settings.Language);
            this.Title = Titles.Load(Settings.Language).GetTitle("MELauncher/" + drm + "Window");
            bME.Content = buttons.GetButton("me");
            bME2.Content = buttons.GetButton("me2");
            bME3.Content = buttons.GetButton("me3");
            bUpdate.Content = buttons.GetButton("update");
            bLog.Content = buttons.GetButton("log");
        }

        /// <summary>
        /// Starts the game's TexMod, or offers to download it when it is not in the game folder.
        /// </summary>
        /// <param name="game">ME, ME2 or ME3.</param>
        private void LaunchGame(string game)
        {
            WriteLog("Launching " + game);
            string folder;
            // Only "ME", "ME2" and "ME3" map to a folder; anything else, null included, is logged
            // and ignored.
            switch (game)
            {
                case "ME": folder = Settings.MELocation; break;
                case "ME2": folder = Settings.ME2Location; break;
                case "ME3": folder = Settings.ME3Location; break;
                default: WriteLog("Unknown game " + game); return;
            }

            // An unset folder is asked for and then stored; cancelling the dialog leaves the
            // settings untouched and launches nothing.
            if (String.IsNullOrEmpty(folder))
            {
                using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    dialog.Description = strings.GetString("select_game_folder") + " " + game;
                    if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    folder = dialog.SelectedPath;
                }
                WriteLog("Saving the " + game + " folder " + folder);
                // SaveSettings takes every value, so all the current ones are passed back and only
                // the launched game's folder changes; e.g. launching ME2 with D:\ME2 passes
                // MELocation and ME3Location unchanged.
                settings.SaveSettings(Settings.AppID, Settings.Version, Settings.SteamLocation, Settings.OriginLocation,
                    (game == "ME") ? folder : Settings.MELocation,
                    (game == "ME2") ? folder : Settings.ME2Location,
                    (game == "ME3") ? folder : Settings.ME3Location,
                    Settings.DRM, Settings.Theme, Settings.Language, Settings.CloseOnRun, Settings.AOT, Settings.StartUp);
            }

            // ME3 keeps TexMod in Binaries\Win32, the others in Binaries; e.g. C:\ME3 gives
            // C:\ME3\Binaries\Win32\. The stored folder is joined as it is, so it is expected to
            // have no trailing backslash.
            string texModFolder = folder + ((game == "ME3") ? "\\Binaries\\Win32\\" : "\\Binaries\\");
            if (!File.Exists(texModFolder + "TexMod.exe"))
            {
                WriteLog("TexMod not found in " + texModFolder);
                // An Origin window passes the Origin client location; every other DRM passes the
                // Steam one.
                string clientLocation = (drm == Settings.DRMType.Origin) ? Settings.OriginLocation : Settings.SteamLocation;
                new TexModDownloadWindow(clientLocation, texModFolder, logger).Show();
                return;
            }

            WriteLog("Starting TexMod in " + texModFolder);
            // The working directory is set to the binaries folder instead of being inherited from
            // the launcher.
            Process.Start(new ProcessStartInfo()
            {
                FileName = texModFolder + "TexMod.exe",
                WorkingDirectory = texModFolder
            });
            if (Settings.CloseOnRun)
            {
                // CloseOnRun only minimizes; the window stays open.
                WindowState = WindowState.Minimized;
            }
        }

        #endregion

        #region Clickable Events

        private void bGame_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds the game name; a null Tag ends up in LaunchGame's unknown-game branch.
            LaunchGame((string)((Button)sender).Tag);
        }

        private void bUpdate_Click(object sender, RoutedEventArgs e)
        {
            WriteLog("Checking for updates");
            new UpdateChecker(((App)App.Current).Version, false);
        }

        private void bLog_Click(object sender, RoutedEventArgs e)
        {
            // Can be called again and again because the log window hides instead of closing.
            logger.Show();
        }

        #endregion

        #region Private Events

        /// <summary>
        /// Closing this window ends the program, whatever other windows are left.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Shutdown ends the application even though the log window, which only hides, may
            // still exist.
            App.Current.Shutdown();
        }

        #endregion
    }

    /// <summary>
    /// The launcher's window for games bought on Origin.
    /// </summary>
    public class OriginWindow : DRMWindow
    {
        public OriginWindow() : base(Settings.DRMType.Origin) { }
    }

    /// <summary>
    /// The launcher's window for games bought on Steam.
    /// </summary>
    public class SteamWindow : DRMWindow
    {
        public SteamWindow() : base(Settings.DRMType.Steam) { }
    }
}
