/*
 * Runs MEL.Settings against throwaway folders. The static constructor moves Mono's per-user
 * registry into a temporary folder once, and each test instance points AppData at a new folder, so
 * every test starts with no settings file while the Run key is shared. The tests check first-run
 * defaults, a save and reload round trip, conversion of the older XML file and the startup Run
 * value.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using MEL.Settings;
using Xunit;

namespace MELauncher.Tests
{
    /// <summary>
    /// The jobs of MEL.Settings, each in a new AppData folder; Mono's registry lies in a temporary folder.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Per-user Run key; SaveSettings adds or removes the MELauncher value here according to
        /// StartUp.
        /// </summary>
        private const string RunKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";

        static SettingsTests()
        {
            // Mono keeps the current user's registry under the home folder; point it at a temporary one.
            Type keyHandler = typeof(Registry).Assembly.GetType("Microsoft.Win32.KeyHandler");
            // Sets the non-public static user_store field by reflection, which relies on Mono's
            // KeyHandler type.
            keyHandler.GetField("user_store", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Path.Combine(NewFolder(), "registry"));
            // Created up front so that RunValue can open it even before any save.
            Registry.CurrentUser.CreateSubKey(RunKey).Close();
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own empty config
        /// folder.
        /// </summary>
        public SettingsTests()
        {
            // Mono reads AppData from XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
        }

        private static string NewFolder()
        {
            // A GUID name keeps every folder distinct across tests and runs.
            string folder = Path.Combine(Path.GetTempPath(), "MELauncher.Tests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static object RunValue()
        {
            // Returns null when the value is absent.
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(RunKey))
                return run.GetValue("MELauncher");
        }

        [Fact]
        public void FirstRunWritesDefaults()
        {
            Settings settings = Settings.getInstance();
            // With no file yet, loading writes one with defaults and reports Exists as false.
            settings.LoadSettings();

            Assert.True(File.Exists(Settings.LauncherSettingsFile));
            Assert.False(Settings.Exists);
            Assert.Equal("", Settings.AppID);
            Assert.Equal("0.0.0.0", Settings.Version);
            Assert.Equal(Settings.DRMType.NULL, Settings.DRM);
            Assert.Equal(Settings.ThemeType.Light, Settings.Theme);
            // The default language is the current culture's name.
            Assert.Equal(CultureInfo.CurrentCulture.ToString(), Settings.Language);
        }

        [Fact]
        public void SavedValuesLoadBackAndStartUpSetsTheRunValue()
        {
            Settings settings = Settings.getInstance();
            settings.SaveSettings("4f8a1c2e-0000-4000-8000-000000000001", "1.3", "C:\\Steam", "C:\\Origin",
                "C:\\ME", "C:\\ME2", "C:\\ME3", Settings.DRMType.Steam, Settings.ThemeType.Dark, "de-DE",
                true, true, true);
            // StartUp true has written the Run value; the second save below, with StartUp false,
            // removes it.
            Assert.NotNull(RunValue());
            string saved = File.ReadAllText(Settings.LauncherSettingsFile);

            // Other values in memory, then the saved file back in place.
            settings.SaveSettings("", "0.0.0.0", "", "", "", "", "", Settings.DRMType.Origin,
                Settings.ThemeType.Light, "en-US", false, false, false);
            Assert.Null(RunValue());
            // Putting the first file back and reloading shows that the values come from the file,
            // not from what the second save left in memory.
            File.WriteAllText(Settings.LauncherSettingsFile, saved);
            settings.LoadSettings();

            Assert.Equal("4f8a1c2e-0000-4000-8000-000000000001", Settings.AppID);
            Assert.Equal("1.3", Settings.Version);
            Assert.Equal("C:\\Steam", Settings.SteamLocation);
            Assert.Equal("C:\\Origin", Settings.OriginLocation);
            Assert.Equal("C:\\ME", Settings.MELocation);
            Assert.Equal("C:\\ME2", Settings.ME2Location);
            Assert.Equal("C:\\ME3", Settings.ME3Location);
            Assert.Equal(Settings.DRMType.Steam, Settings.DRM);
            Assert.Equal(Settings.ThemeType.Dark, Settings.Theme);
            Assert.Equal("de-DE", Settings.Language);
            Assert.True(Settings.CloseOnRun);
            Assert.True(Settings.AOT);
            Assert.True(Settings.StartUp);
        }

        [Fact]
        public void OldXmlFileIsConverted()
        {
            Settings settings = Settings.getInstance();
            // The old file's folder may not exist in a fresh AppData folder, so it is created
            // first.
            Directory.CreateDirectory(Path.GetDirectoryName(Settings.LauncherSettingsFileOld));
            File.WriteAllText(Settings.LauncherSettingsFileOld,
                "<MELVariables>" +
                "<Option name=\"AppID\" type=\"GUID\" value=\"4f8a1c2e-0000-4000-8000-000000000002\"/>" +
                "<Option name=\"DRMType\" type=\"enum\" value=\"Origin\"/>" +
                "<Option name=\"Theme\" type=\"enum\" value=\"Dark\"/>" +
                "<Option name=\"MELocation\" type=\"string\" value=\"D:\\Games\\ME\"/>" +
                "<Option name=\"CloseOnRun\" type=\"boolean\" value=\"true\"/>" +
                "<Option name=\"TopLevel\" type=\"boolean\" value=\"false\"/>" +
                "</MELVariables>");

            // Loading converts the old file: the new file is written, the old one is deleted, and
            // Exists is true.
            settings.LoadSettings();

            Assert.True(Settings.Exists);
            Assert.True(File.Exists(Settings.LauncherSettingsFile));
            Assert.False(File.Exists(Settings.LauncherSettingsFileOld));
            Assert.Equal("4f8a1c2e-0000-4000-8000-000000000002", Settings.AppID);
            Assert.Equal(Settings.DRMType.Origin, Settings.DRM);
            Assert.Equal(Settings.ThemeType.Dark, Settings.Theme);
            Assert.Equal("D:\\Games\\ME", Settings.MELocation);
            Assert.True(Settings.CloseOnRun);
            // The old TopLevel option maps to AOT.
            Assert.False(Settings.AOT);
        }

        [Fact]
        public void ExistingFileIsReportedAsExisting()
        {
            Settings.getInstance().LoadSettings();
            // The first load creates the file, so only the second load sees it as existing.
            Assert.False(Settings.Exists);

            Settings.getInstance().LoadSettings();
            Assert.True(Settings.Exists);
        }

        [Fact]
        public void RunValueNamesTheProgramFolder()
        {
            string workingDirectory = Environment.CurrentDirectory;
            // A different current folder shows that the Run value comes from the program's base
            // folder, not the working folder; the finally block puts the working folder back for
            // the other tests.
            Environment.CurrentDirectory = NewFolder();
            try
            {
                Settings.getInstance().SaveSettings("", "0.0.0.0", "", "", "", "", "", Settings.DRMType.NULL,
                    Settings.ThemeType.Light, "en-US", false, false, true);
            }
            finally
            {
                Environment.CurrentDirectory = workingDirectory;
            }

            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MELauncher.exe"), RunValue());
        }
    }
}
