using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace MELauncher
{
    /// <summary>
    /// JSON data read from the launcher's server, such as the update data.
    /// </summary>
    public class JsonData
    {
        /// <summary>
        /// The data read, to be read by member name (e.g. Data.melauncher.version).
        /// </summary>
        public dynamic Data { get; private set; }

        /// <summary>
        /// Reads the JSON at the given URL.
        /// </summary>
        /// <param name="url">URL of the JSON data.</param>
        public static JsonData Load(string url)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return new JsonData() { Data = JsonConvert.DeserializeObject(client.DownloadString(url)) };
            }
        }
    }
}
