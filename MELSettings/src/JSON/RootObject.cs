/*
 * Gives JavaScriptSerializer the shape of the JSON settings file: a root holding a list of name,
 * type and value strings.
 */
using System.Collections.Generic;

namespace MEL.Settings.JSON
{
    public class RootObject
    {
        public List<Setting> settings { get; set; }
    }

    /// <summary>
    /// Inheriting RootObject gives each entry its own settings list, which the loader never reads.
    /// </summary>
    public class Setting : RootObject
    {
        public string name { get; set; }
        public string type { get; set; }
        public string value { get; set; }
    }
}
