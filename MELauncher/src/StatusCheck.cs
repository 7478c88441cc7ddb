using System.Net;

namespace MELauncher
{
    /// <summary>
    /// Checks whether a URL of the launcher's server can be reached.
    /// </summary>
    public class StatusCheck
    {
        /// <summary>
        /// The launcher's connection-test file.
        /// </summary>
        public const string ConnectionTestUrl = "http://cdn.launcher-host.example/mel/testcl.txt";

        /// <summary>
        /// Whether the URL answered.
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Checks the launcher's connection-test file.
        /// </summary>
        public StatusCheck() : this(ConnectionTestUrl)
        {
        }

        /// <summary>
        /// Checks the given URL.
        /// </summary>
        /// <param name="url">URL to request.</param>
        public StatusCheck(string url)
        {
            try
            {
                WebRequest request = WebRequest.Create(url);
                request.Timeout = 5000;
                using (request.GetResponse())
                {
                    IsConnected = true;
                }
            }
            catch (WebException)
            {
                IsConnected = false;
            }
        }
    }
}
