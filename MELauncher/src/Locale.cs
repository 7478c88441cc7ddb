using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace MEL.Locale
{
    /// <summary>
    /// Texts of one kind read from the language's file in the Locale folder beside the program
    /// (e.g. Locale\en-US.xml); a language with no file falls back to en-US.
    /// </summary>
    public abstract class LocaleTexts
    {
        /// <summary>
        /// Language used when the chosen one has no file.
        /// </summary>
        public const string DefaultLanguage = "en-US";

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        /// <summary>
        /// Reads every element of the given name, keyed by the given attribute.
        /// </summary>
        protected LocaleTexts(string language, string element, string key)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Locale");
            string file = Path.Combine(folder, language + ".xml");
            if (!File.Exists(file))
            {
                file = Path.Combine(folder, DefaultLanguage + ".xml");
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(file);
            foreach (XmlElement text in doc.GetElementsByTagName(element))
            {
                texts[text.GetAttribute(key)] = text.InnerText;
            }
        }

        /// <summary>
        /// The text of the given name, or the name itself when the file lacks it.
        /// </summary>
        protected string Get(string name)
        {
            string text;
            return texts.TryGetValue(name, out text) ? text : name;
        }
    }

    /// <summary>
    /// Message and label texts.
    /// </summary>
    public class Strings : LocaleTexts
    {
        private Strings(string language) : base(language, "String", "name") { }

        public static Strings Load(string language) { return new Strings(language); }

        public string GetString(string name) { return Get(name); }
    }

    /// <summary>
    /// Button texts.
    /// </summary>
    public class Buttons : LocaleTexts
    {
        private Buttons(string language) : base(language, "Button", "name") { }

        public static Buttons Load(string language) { return new Buttons(language); }

        public string GetButton(string name) { return Get(name); }
    }

    /// <summary>
    /// Window titles, by path (e.g. "MELauncher/MainWindow").
    /// </summary>
    public class Titles : LocaleTexts
    {
        private Titles(string language) : base(language, "Title", "path") { }

        public static Titles Load(string language) { return new Titles(language); }

        public string GetTitle(string path) { return Get(path); }
    }
}
