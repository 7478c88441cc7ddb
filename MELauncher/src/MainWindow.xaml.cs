/*
 * Shows the first-run choice between Origin and Steam, or goes straight to the matching client
 * window when a DRM choice is already saved. The constructor loads the shared settings instance
 * before reading its static values, because the DRM check, the theme and the language all come
 * from it. Clicking a button writes every current setting back with only the DRM type replaced,
 * then opens that client's window and closes this one, so the next start takes the direct path.
 */
using System;
using System.Windows;
using MahApps.Metro.Controls;
using MEL.Settings;
using MEL.Locale;

namespace MELauncher
{
    public partial class MainWindow : MetroWindow
    {
        #region Private Variables

        /// <summary>
        /// Singleton instance used only to load and save; the values themselves are read through
        /// the static members of Settings.
        /// </summary>
        private Settings settings = null;

        #endregion


        #region Constructor

        public MainWindow()
        {
            settings = Settings.getInstance();
            // Loads the stored values that the DRM, theme and language reads below depend on.
            settings.LoadSettings();
            // A DRM value other than Origin or Steam leaves this window up as the chooser.
            if (Settings.DRM == Settings.DRMType.Origin)
            {
                OriginWindow o = new OriginWindow();
                o.Show();
                this.Close();
            }
            else if (Settings.DRM == Settings.DRMType.Steam)
            {
                SteamWindow s = new SteamWindow();
                s.Show();
                this.Close();
            }

            InitializeComponent();
            //load theme
            string theme = (Settings.Theme == Settings.ThemeType.Light) ? "Light" : "Dark";
            // Any theme other than Light selects the Dark dictionary, and it is merged into the
            // application-wide resources, so it reaches every window.
            App.Current.Resources.MergedDictionaries.Add(new ResourceDictionary()
			{
                Source = new Uri("pack://application:,,,/MaterialDesignThemes.Wpf;component/Themes/MaterialDesignTheme." + theme + ".xaml", UriKind.Absolute)
            });
            //set language
            SetLocale();
        }


        #endregion

        #region Private

        /// <summary>
        /// Sets up the locales for button and window text
        /// </summary>
        private void SetLocale()
        {
            // All three tables load for the same language, so the title, label and button text
            // match.
            Strings strings = Strings.Load(Settings.Language);
            Buttons buttons = Buttons.Load(Settings.Language);
            Titles titles = Titles.Load(Settings.Language);

            this.Title = titles.GetTitle("MELauncher/MainWindow");

            lblMainWindow.Text = strings.GetString("lblMainWindow");

            bOrigin.Content = buttons.GetButton("origin");
            bSteam.Content = buttons.GetButton("steam");
        }

        #endregion
        #region Clickable Events

        /// <summary>
        /// Writes settings for origin and opens origin window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bOrigin_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings(Settings.DRMType.Origin);
            OriginWindow o = new OriginWindow();
            o.Show();
            this.Close();
        }

        /// <summary>
        /// Writes settings for Steam and opens Steam window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bSteam_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings(Settings.DRMType.Steam);
            SteamWindow s = new SteamWindow();
            s.Show();
            this.Close();
        }

        #endregion

        #region Private Events
        
        /// <summary>
        /// Calls settings.SaveSettings to write a settings file
        /// </summary>
        /// <param name="drm"></param>
        private void SaveSettings(Settings.DRMType drm)
        {
            // Every current value is passed through unchanged except the DRM type, because
            // SaveSettings takes the full set and writes them together.
            settings.SaveSettings(Settings.AppID,
                    Settings.Version,
                    Settings.SteamLocation,
                    Settings.OriginLocation,
                    Settings.MELocation,
                    Settings.ME2Location,
                    Settings.ME3Location,
                    drm,
                    Settings.Theme,
                    Settings.Language,
                    Settings.CloseOnRun,
                    Settings.AOT,
                    Settings.StartUp);
        }
        #endregion
    }
}
