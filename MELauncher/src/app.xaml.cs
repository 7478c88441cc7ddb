using System;
using System.Windows;
using Microsoft.Win32;
using System.IO;
using System.Net;
using MEL.Settings;

using System.Collections.Generic;
using MEL.Locale;
using System.Reflection;
using System.Diagnostics;
using System.Threading;

namespace MELauncher
{
    /// <summary>
    /// MELauncher
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Required string for the build number
        /// </summary>
        public string Version;
        /// <summary>
        /// Whether the updater has updated the version of TML
        /// </summary>
        public static bool updated { get; private set; }
        /// <summary>
        /// Launch the game from a shortcut
        /// </summary>
        public static bool LaunchFromShortcut { get; private set; }
        /// <summary>
        /// What game to launch
        /// </summary>
        public static string LaunchGameFromShortcut { get; private set; }
        /// <summary>
        /// Declare the JsonData usable in the application from file.
        /// </summary>
        public static JsonData jsonData { get; private set; }
        /// <summary>
        /// the arguments list
        /// </summary>
        private Dictionary<string, string> args = new Dictionary<String, string>();
        private static Mutex _mutex;
        /// <summary>
        /// indicates if the application is a restart
        /// </summary>
        private bool appRestart;
        /// <summary>
        /// The app constructor
        /// </summary>
        public App()
        {
            //set our version
            Version = GetVersion();
            updated = false;
            //get the command line arguments
            string[] arguments = Environment.GetCommandLineArgs();
            //init the jsonData
            jsonData = new JsonData();
            //check our arguments
            if (arguments.Length > 0)
            {
                //taken from
                //http://stackoverflow.com/questions/14921967/console-read-args-naming-of-flags
                //used to check the arguments
                for (int i=0;i < arguments.Length;i++)
                {
                    //Look for our inputs
                    if (arguments[i].StartsWith("/"))
                    {
                        //Get the current argument
                        string item = arguments[i];

                        //initialize a holder for the vlaue of an argument
                        string value = "";
                        //use a try to ensure we got a value we wanted
                        try
                        {
                            //make sure we dont accidentally get another input
                            if (!arguments[i + 1].StartsWith("/"))
                            {
                                //set the value of the argument
                                value = arguments[i + 1];
                            }
                        }
                        catch
                        {
                            //made a silent error to ensure that things don't crash
                            value = "";
                        }

                        //add it to the list.
                        args.Add(item, value);
                    }
                    else if (arguments[i].StartsWith("melauncher:"))
                    {
                        //remove the url bit the from the argument
                        string modified = arguments[i].Replace("melauncher://", "");
                        //split the url into launch parameters
                        string[] split = modified.Split('/');
                        //set the lfs bool to true
                        LaunchFromShortcut = true;
                        //set the LGFS string to the game
                        LaunchGameFromShortcut = split[2];
                    }
                }
            }
            //go through all the keys in the command list
            foreach (string item in args.Keys)
            {
                //filter the inputs
                switch (item.ToLower())
                {
                    //silent uninstaller
                    case "/uninstall":
                        removeAll();
                        return;
                    case "/updated":
                        updated = true;
                        break;
                    case "/apprestart":
                        appRestart = true;
                        break;
                }
            }

            //run our launcher
            start();
        }
        /// <summary>
        /// Construct a Version string based off of the launcher
        /// </summary>
        /// <returns></returns>
        private string GetVersion()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(assembly.Location);

            //drop a zero build and revision only, e.g. 1.3.0.0 gives 1.3 and 2.10.0.0 gives 2.10
            System.Version fileVersion = new System.Version(fvi.FileVersion);
            return fileVersion.ToString((fileVersion.Revision > 0) ? 4 : (fileVersion.Build > 0) ? 3 : 2);

        }
        /// <summary>
        /// Run the classic uninstaller
        /// </summary>
        private void removeAll()
        {
            Settings settings = Settings.getInstance();
            settings.LoadSettings();
                if (File.Exists(Settings.MELocation + "\\Binaries\\TexMod.exe"))
                {
                    File.Delete(Settings.MELocation + "\\Binaries\\TexMod.exe");
                }
                if (File.Exists(Settings.ME2Location + "\\Binaries\\TexMod.exe"))
                {
                    File.Delete(Settings.ME2Location + "\\Binaries\\TexMod.exe");
                }
                if (File.Exists(Settings.ME3Location + "\\Binaries\\Win32\\TexMod.exe"))
                {
                    File.Delete(Settings.ME3Location + "\\Binaries\\Win32\\TexMod.exe");
                }
            //get files from desktop
            string[] fileEntries = Directory.GetFiles(System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\");
            //look for shortcuts
            foreach (string fileName in fileEntries)
            {
                if (fileName.Contains("(MELauncher).url"))
                {
                    //delete shortcuts
                    File.Delete(fileName);
                }
            }
                //clean up registry
                try
                { 
                    RegistryKey url = Registry.ClassesRoot.OpenSubKey("MELauncher", true);
                    url.DeleteSubKey("DefaultIcon");
                    url.DeleteSubKey(@"shell\open\command");
                    url.DeleteSubKey(@"shell\open");
                    url.DeleteSubKey("shell");
                    Registry.ClassesRoot.DeleteSubKey("MELauncher");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
                //save settings
                settings.SaveSettings("",//MELAPP
                    "",//Version 
                    "",//steam location
                    "",//origin location
                    "",//me location
                    "",//me2 location
                    "",//me3 location
                    Settings.DRMType.NULL,//drm
                    Settings.ThemeType.Light,//theme
                    "",//lang
                    false,//cont
                    false,//aot
                    false);//startup
            Current.Shutdown();
        }
        /// <summary>
        /// Ensures we can write our settings properly.
        /// </summary>
        private void start()
        {
            Settings settings = Settings.getInstance();
            settings.LoadSettings();
            Guid guid;
            if (Settings.AppID.Equals(""))
            {
                guid = Guid.NewGuid();
            }
            else
            {
                guid = Guid.Parse(Settings.AppID);
            }
            settings.SaveSettings(guid.ToString(),
                Version,
                Settings.SteamLocation,
                Settings.OriginLocation,
                Settings.MELocation,
                Settings.ME2Location,
                Settings.ME3Location,
                Settings.DRM,
                Settings.Theme,
                Settings.Language,
                Settings.CloseOnRun,
                        Settings.AOT,
                Settings.StartUp);

            string mutexName = "MELauncher-" + Settings.AppID;
            _mutex = new Mutex(false, mutexName);

            Strings strings = Strings.Load(Settings.Language);

            if (appRestart == false && !_mutex.WaitOne(TimeSpan.FromSeconds(0.5), false))
            {
                System.Windows.MessageBox.Show(strings.GetString("mb_new_instance"), strings.GetString("mb_new_instance_title"), MessageBoxButton.OK, MessageBoxImage.Error);
                Current.Shutdown();
            }

            //check for URL schemes.
            UpdateURLSchemeRegistryEntries();
        }
        /// <summary>
        /// Method for URL Shortcuts
        /// </summary>
        private void UpdateURLSchemeRegistryEntries()
        {
            //Registry doesn't have this URL protocol, it needs to be created first
            //attempt the create the base directories.
            try
            {
                Registry.ClassesRoot.CreateSubKey("MELauncher");
                Registry.ClassesRoot.CreateSubKey(@"MELauncher\DefaultIcon");
                Registry.ClassesRoot.CreateSubKey(@"MELauncher\shell\open\command");
            }
            catch
            {
                //without the right to write the classes root the URL scheme can't be registered
                return;
            }
            //Open the creation registry directory
            RegistryKey mel = Registry.ClassesRoot.OpenSubKey("MELauncher", true);
            RegistryKey icon = Registry.ClassesRoot.OpenSubKey(@"MELauncher\DefaultIcon", true);
            RegistryKey cmd = Registry.ClassesRoot.OpenSubKey(@"MELauncher\shell\open\command", true);


            string val = (string)mel.GetValue("", "");

            //If the URL scheme hasn't already been set to our program, update the entries
            if (val.Equals(""))
            {
                mel.SetValue("", "URL:melauncher Protocol");
                mel.SetValue("URL Protocol", "");

                icon.SetValue("", "MELauncher.exe,1");

                //Get the path that this exe has been invoked from
                string exe = Environment.CurrentDirectory + "\\MELauncher.exe";
                object o = cmd.GetValue("");

                if (o == null || o.ToString().Equals(exe))
                {
                    cmd.SetValue("", string.Format("\"{0}\" \"%1\"", Assembly.GetExecutingAssembly().Location));
                }
            }
        }
        /// <summary>
        /// download the updater
        /// </summary>
        private void downloadUpdater()
        {

            if (File.Exists("Updater.exe"))
            {
                File.Delete("Updater.exe.old");
                File.Move("Updater.exe", "Updater.exe.old");
            }
            WebClient myWebClient = new WebClient();
            myWebClient.DownloadFile("https://cdn.launcher-host.example/mel/Updater.exe", "Updater.exe");
        }
    }
}
