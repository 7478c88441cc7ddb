using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.Script.Serialization;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Win32;

namespace MEL.Settings
{
    /// <summary>
    /// Class object for interacting with the MELaucher settings.
    /// Uses JSON serialized format (JS dictionary).
    /// </summary>
    public class Settings
    {
        private List<Setting> _settings;

        /// <summary>
        /// MELauncher AppID (GUID).
        /// </summary>
        public static string AppID { get; private set; }
        /// <summary>
        /// Toggles Always-On-Top window option for MELauncher.
        /// </summary>
        public static bool AOT { get; private set; }
        /// <summary>
        /// Toggles launch on windows startup for MELauncher.
        /// </summary>
        public static bool StartUp { get; private set; }
        /// <summary>
        /// Toggles minimzation of MELauncher upon game startup.
        /// </summary>
        public static bool CloseOnRun { get; private set; }
        /// <summary>
        /// Indicates whether the settings file exists.
        /// </summary>
        public static bool Exists { get; private set; }
        /// <summary>
        /// Indicates whether Steam or Origin (or none) DRM is in use (within MELauncher).
        /// </summary>
        public static Settings.DRMType DRM { get; private set; }
        /// <summary>
        /// Current MELauncher version.
        /// </summary>
        public static string Version { get; private set; }
        /// <summary>
        /// Default general location of the Steam executable (replace '\' with '\\' if using in code).
        /// </summary>
        public static string SteamLocation { get; private set; }
        /// <summary>
        /// Default general location of the Origin executable (replace '\' with '\\' if using in code).
        /// </summary>
        public static string OriginLocation { get; private set; }
        /// <summary>
        /// Default location of the MEUITM game executable (replace '\' with '\\' if using in code).
        /// </summary>
        public static string MELocation { get; private set; }
        /// <summary>
        /// Default location of the ME2 game executable (replace '\' with '\\' if using in code).
        /// </summary>
        public static string ME2Location { get; private set; }
        /// <summary>
        /// Default location of the ME3 game executable (replace '\' with '\\' if using in code).
        /// </summary>
        public static string ME3Location { get; private set; }
        /// <summary>
        /// Graphical theme of MELauncher (light or dark).
        /// </summary>
        public static Settings.ThemeType Theme { get; private set; }
        /// <summary>
        /// Language of MELauncher (language code).
        /// </summary>
        public static string Language { get; private set; }
        /// <summary>
        /// Path to MELauncher AppData directory.
        /// </summary>
        public static String LauncherSettingsRootDir { get; private set; }
        /// <summary>
        /// Path to MELauncherSettings file (new JSON format).
        /// </summary>
        public static String LauncherSettingsFile { get; private set; }
        /// <summary>
        /// Path to MELauncher Config file (old XML format).
        /// </summary>
        public static String LauncherSettingsFileOld { get; private set; }
        /// <summary>
        /// Path to MELauncher changelog file (not implented in MELauncher v1.3)
        /// </summary>
        public static String ChangelogFile { get; private set; }
        /// <summary>
        /// Path to MELauncher crash handler file (not implemented in MELauncher v1.3)
        /// </summary>
        public static String CrashHandlerFile { get; private set; }

        /// <summary>
        /// Returns a new object of the Settings.Settings class.
        /// </summary>
        /// <returns></returns>
        public static Settings getInstance()
        {
            // Every call builds a new object, but all settings values are static, so each instance
            // reads and writes the same shared state.
            return new Settings();
        }

        /// <summary>
        /// Settings initializer function (private).
        /// </summary>
        private Settings()
        {
            // MELauncher config settings
            LauncherSettingsRootDir = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\MELauncher\\";
            // The root already ends in a backslash, so these paths contain a doubled separator,
            // which Windows file APIs accept.
            LauncherSettingsFile = LauncherSettingsRootDir + "\\Settings" + "\\MELauncherSettings.json";
            LauncherSettingsFileOld = LauncherSettingsRootDir + "\\Settings" + "\\MELauncherSettings.xml";
            ChangelogFile = LauncherSettingsRootDir + "\\" + "MELauncherChangelog.html";
            CrashHandlerFile = LauncherSettingsRootDir + "\\" + "MELauncherCrashHandler.lock";
            // MELauncher configure settings.
            _settings = new List<Setting>();
        }
        
        /// <summary>
        /// Load the MELauncher settings file.
        /// </summary>
        public void LoadSettings()
        {
            if (System.IO.File.Exists(LauncherSettingsFile))    // Check if new-format settings file exists.
            {
                JSON.RootObject root;

                // Read settings file.
                using (StreamReader reader = new StreamReader(System.IO.File.Open(LauncherSettingsFile, FileMode.Open, FileAccess.Read)))
                {
                    // If the file holds JSON without a "settings" array, root.settings is null and
                    // the loop below throws.
                    root = new JavaScriptSerializer().Deserialize<JSON.RootObject>(reader.ReadToEnd());
                }

                Exists = true;
                foreach (JSON.Setting outerSetting in root.settings)
                {
                    // Names not listed are ignored, and a repeated name overwrites the earlier
                    // value, so the last occurrence wins.
                    switch(outerSetting.name)
                    {
                        case "AppID":           AppID               = outerSetting.value; 
                            break;
                        case "Version":         Version             = outerSetting.value;        
                            break;
                        case "SteamLocation":   SteamLocation       = outerSetting.value;  
                            break;
                        case "OriginLocation":  OriginLocation      = outerSetting.value; 
                            break;
                        case "MELocation":      MELocation          = outerSetting.value;    
                            break;
                        case "ME2Location":     ME2Location         = outerSetting.value;   
                            break;
                        case "ME3Location":     ME3Location         = outerSetting.value;   
                            break;
                        case "TopLevel":
                            // Comparison is case-sensitive: only "True", as written by
                            // Boolean.ToString on save, turns the option on; any other text turns
                            // it off. A missing value throws.
                            if (outerSetting.value.Equals("True")) AOT = true;
                            else AOT = false;
                            break;
                        case "StartUp":
                            if (outerSetting.value.Equals("True")) StartUp = true;
                            else StartUp = false;
                            break;
                        case "CloseOnRun":
                            if (outerSetting.value.Equals("True")) CloseOnRun = true;
                            else CloseOnRun = false;
                            break;
                        case "DRMType":
                            // An unrecognised value leaves DRM at its previous value instead of
                            // resetting it.
                            if (outerSetting.value.Equals("Steam"))         DRM = Settings.DRMType.Steam;
                            else if (outerSetting.value.Equals("Origin"))   DRM = Settings.DRMType.Origin;
                            else if (outerSetting.value.Equals("Unset"))    DRM = Settings.DRMType.NULL;
                            break;
                        case "Theme":
                            if (outerSetting.value.Equals("Light"))         Theme = Settings.ThemeType.Light;
                            else if (outerSetting.value.Equals("Dark"))     Theme = Settings.ThemeType.Dark;
                            break;
                        case "Language":        Language = outerSetting.value; 
                            break;
                        default:                break;
                    }
                }
            }
            else    // Settings file does not exist, we need to create a default file and load it.
            {
                // Conversion path: old XML values are read, written out as JSON by SaveSettings,
                // which also deletes the XML file, then loaded again through the JSON branch.
                if (System.IO.File.Exists(LauncherSettingsFileOld)) // Old-format settings file exists, we need to convert it to new format...
                {
                    // We need to load file, save it in new format, load again... 
                    XmlDocument doc = new XmlDocument();
                    // A null resolver stops the XML loader from fetching external DTDs or entities
                    // referenced by the file.
                    doc.XmlResolver = null;
                    doc.Load(LauncherSettingsFileOld);

                    // Load XML values into variables.
                    XmlNodeList results = doc.GetElementsByTagName("Option");
                    foreach (XmlNode option in results)
                    {
                        XmlAttributeCollection attributes = option.Attributes;
                        
                        // Stripped XML attributes from MELauncherSettings.MELVariables and put them into dictionary.
                        StringDictionary dictionary = new StringDictionary();
                        foreach (XmlAttribute attribute in attributes)
                        {
                            // StringDictionary stores keys in lower case and throws on a duplicate
                            // attribute name; a missing "name" or "value" attribute yields null,
                            // which falls to the default case.
                            dictionary.Add(attribute.Name, attribute.Value);
                        }

                        // Load values.
                        switch(dictionary["name"])
                        {
                            case "AppID":           AppID               = dictionary["value"]; 
                                break;
                            case "Version":         Version             = dictionary["value"];        
                                break;
                            case "SteamLocation":   SteamLocation       = dictionary["value"];  
                                break;
                            case "OriginLocation":  OriginLocation      = dictionary["value"]; 
                                break;
                            case "MELocation":      MELocation          = dictionary["value"];    
                                break;
                            case "ME2Location":     ME2Location         = dictionary["value"];   
                                break;
                            case "ME3Location":     ME3Location         = dictionary["value"];   
                                break;
                            case "TopLevel":
                                // The old format stores booleans in lower case, so only exact
                                // "true" enables the option.
                                if (dictionary["value"] == "true") AOT = true;
                                else AOT = false;
                                break;
                            case "StartUp":
                                if (dictionary["value"] == "true") StartUp = true;
                                else StartUp = false;
                                break;
                            case "CloseOnRun":
                                if (dictionary["value"] == "true") CloseOnRun = true;
                                else CloseOnRun = false;
                                break;
                            case "DRMType":
                                if (dictionary["value"] == "Steam")         DRM = Settings.DRMType.Steam;
                                else if (dictionary["value"] == "Origin")   DRM = Settings.DRMType.Origin;
                                else if (dictionary["value"] == "Unset")    DRM = Settings.DRMType.NULL;
                                break;
                            case "Theme":
                                if (dictionary["value"] == "Light")         Theme = Settings.ThemeType.Light;
                                else if (dictionary["value"] == "Dark")     Theme = Settings.ThemeType.Dark;
                                break;
                            case "Language":        Language = dictionary["value"]; 
                                break;
                            default:                break;
                        }
                    }
                    // Save new format setting file.
                    SaveSettings(AppID,Version,SteamLocation,OriginLocation,MELocation,ME2Location,ME3Location,DRM,Theme,Language,CloseOnRun,AOT,StartUp);
                    // Recursion ends because SaveSettings has just created the JSON file, so this
                    // call takes the first branch.
                    LoadSettings(); // recurse.
                }
                else
                {
                    // With no file in either format, defaults are written using the current UI
                    // culture name, for example "en-US", as the language.
                    string currentCulture = CultureInfo.CurrentCulture.ToString();
                    // Exists stays false here even though a file has now been written, so the
                    // caller can tell this was a first run.
                    SaveSettings("", "0.0.0.0", "", "", "", "", "", Settings.DRMType.NULL, Settings.ThemeType.Light, currentCulture, false, false, false);
                    Exists = false;
                }
            }
        }

        /// <summary>
        /// Saves the MELauncher settings file (old-new format independent).
        /// </summary>
        /// <param name="id"></param>
        /// <param name="v"></param>
        /// <param name="sl"></param>
        /// <param name="ol"></param>
        /// <param name="ml"></param>
        /// <param name="m2l"></param>
        /// <param name="m3l"></param>
        /// <param name="drm"></param>
        /// <param name="theme"></param>
        /// <param name="lang"></param>
        /// <param name="cor"></param>
        /// <param name="aot"></param>
        /// <param name="startup"></param>
        public void SaveSettings(String id, String v, String sl, String ol,
            String ml, String m2l, String m3l, DRMType drm,
            ThemeType theme, String lang, Boolean cor,
            Boolean aot, Boolean startup)
        {
            if (!Directory.Exists(LauncherSettingsRootDir + "\\Settings"))
                Directory.CreateDirectory(LauncherSettingsRootDir + "\\Settings");
            setSettings(id, v, sl, ol, ml, m2l, m3l, drm, theme, lang, cor, aot, startup);

            // Settings saver (JSON).
            FileStream stream = System.IO.File.Open(LauncherSettingsFile, FileMode.Create, FileAccess.Write);

            using (StreamWriter writer = new StreamWriter(stream))
            {
                // Wraps the list in an anonymous object so the JSON has a top-level "settings"
                // array, the shape JSON.RootObject deserializes on load.
                string jsonStr = new JavaScriptSerializer().Serialize(new { settings = _settings });
                writer.Write(jsonStr);
                writer.Flush();
            }

            stream.Close();
        }

        /// <summary>
        /// Old method for serializing/saving XML format.
        /// </summary>
        /// <param name="writer">XML text/file writer object.</param>
        /// <param name="name">Name of XML option to write.</param>
        /// <param name="type">Data type of XML option to write.</param>
        /// <param name="value">String value of XML option to write.</param>
        private void WriteXmlElement(XmlWriter writer, String name, String type, String value)
        {
            writer.WriteStartElement("Option");
            writer.WriteAttributeString("name", name);
            writer.WriteAttributeString("type", type);
            writer.WriteAttributeString("value", value);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Sets MELauncher settings variables, removes the old-format file and updates the startup registry value.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="v"></param>
        /// <param name="sl"></param>
        /// <param name="ol"></param>
        /// <param name="ml"></param>
        /// <param name="m2l"></param>
        /// <param name="m3l"></param>
        /// <param name="drm"></param>
        /// <param name="theme"></param>
        /// <param name="lang"></param>
        /// <param name="cor"></param>
        /// <param name="aot"></param>
        /// <param name="startup"></param>
        private void setSettings(String id, String v, String sl, String ol,
            String ml, String m2l, String m3l, DRMType drm,
            ThemeType theme, String lang, Boolean cor,
            Boolean aot, Boolean startup)
        {
            AppID = id; Version = v; SteamLocation = sl; OriginLocation = ol;
            MELocation = ml;  ME2Location = m2l; ME3Location = m3l; DRM = drm;
            Theme = theme; Language = lang; CloseOnRun = cor; AOT = aot;
            StartUp = startup;
            string drmName = String.Empty;
            
            switch (DRM)
            {
                case DRMType.Origin:
                    drmName = "Origin";
                    break;
                case DRMType.Steam:
                    drmName = "Steam";
                    break;
                case DRMType.NULL:
                    drmName = "Unset";
                    break;
            }

            // Rebuilt from scratch on every save so the file always holds exactly these thirteen
            // entries, each name once, in this order.
            _settings.Clear();
            _settings.Add(new Setting() { name = "AppID", value = AppID, type = "GUID" });
            _settings.Add(new Setting() { name = "Version", value = Version, type="Version" });
            _settings.Add(new Setting() { name = "SteamLocation", value = SteamLocation, type="string" });
            _settings.Add(new Setting() { name = "OriginLocation", value = OriginLocation, type="string" });
            _settings.Add(new Setting() { name = "MELocation", value = MELocation, type="string" });
            _settings.Add(new Setting() { name = "ME2Location", value = ME2Location, type="string" });
            _settings.Add(new Setting() { name = "ME3Location", value = ME3Location, type="string" });
            // drmName stays empty only for a DRMType value outside the three cases; LoadSettings
            // ignores any DRMType string other than "Steam", "Origin" or "Unset", leaving DRM
            // unchanged.
            _settings.Add(new Setting() { name = "DRMType", value = drmName, type="enum" });
            _settings.Add(new Setting() { name = "Theme", value = Theme.ToString(), type="enum" });
            _settings.Add(new Setting() { name = "Language", value = Language, type="string" });
            // Boolean.ToString writes "True"/"False" with a capital letter; LoadSettings compares
            // against "True", while the XML reader compares against "true", so the two formats
            // differ in case.
            _settings.Add(new Setting() { name = "CloseOnRun", value = CloseOnRun.ToString(), type="boolean" });
            _settings.Add(new Setting() { name = "TopLevel", value = AOT.ToString(), type="boolean" });
            _settings.Add(new Setting() { name = "StartUp", value = StartUp.ToString(), type="boolean" });

            // Remove old-format settings file if needed.
            if (System.IO.File.Exists(LauncherSettingsFileOld))
            {
                System.IO.File.Delete(LauncherSettingsFileOld);
            }


            // Set startup registry value depending on setting.
            RegistryKey reg = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            if (startup)
            {
                // The stored path names the program's own folder, whatever the working directory.
                reg.SetValue("MELauncher",Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MELauncher.exe"));
            }
            else
            {
                // Passing false makes the delete a no-op when the value is absent instead of
                // throwing.
                reg.DeleteValue("MELauncher", false);
            }
            reg.Close();
        }


        /// <summary>
        /// Class for representing MELSettings values.
        /// </summary>
        public class Setting
        {
            public string name { get; set; }
            public string type { get; set; }
            public string value { get; set; }
        }

        /// <summary>
        /// Toggles Origin/Steam/None DRM option.
        /// </summary>
        public enum DRMType { Origin, Steam, NULL }
        /// <summary>
        /// Toggles Dark/Light themes within MELauncher.
        /// </summary>
        public enum ThemeType { Light, Dark }
    }
}
