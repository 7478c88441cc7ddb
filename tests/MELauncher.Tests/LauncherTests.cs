using MEL.Locale;
using Xunit;

namespace MELauncher.Tests
{
    /// <summary>
    /// The launcher's parts that run without WPF: texts, the connection check and the update data.
    /// </summary>
    public class LauncherTests
    {
        [Fact]
        public void TextsAreReadFromTheEnglishFile()
        {
            // These values come from Locale\en-US.xml beside the test binary, so the test fails if
            // that file's texts change.
            Assert.Equal("MELauncher is up to date.", Strings.Load("en-US").GetString("uptodate"));
            Assert.Equal("Download", Buttons.Load("en-US").GetButton("tmDownload"));
            Assert.Equal("TexMod not found", Titles.Load("en-US").GetTitle("MELauncher/TMDownloadWindow"));
        }

        [Fact]
        public void LanguageWithoutFileFallsBackToEnglishAndUnknownNameToItself()
        {
            // No xx-XX.xml exists, so the constructor reads en-US instead.
            Strings strings = Strings.Load("xx-XX");

            Assert.Equal("MELauncher is up to date.", strings.GetString("uptodate"));
            // A name that is missing from the file comes back unchanged.
            Assert.Equal("no_such_text", strings.GetString("no_such_text"));
        }

        [Fact]
        public void StatusCheckTellsWhetherTheUrlAnswers()
        {
            using (LocalServer server = new LocalServer("ok"))
            {
                Assert.True(new StatusCheck(server.Url + "testcl.txt").IsConnected);
            }
            // Nothing listens on a free port, so the request fails with a WebException and
            // IsConnected is false.
            Assert.False(new StatusCheck("http://127.0.0.1:" + LocalServer.FreePort() + "/testcl.txt").IsConnected);
        }

        [Fact]
        public void JsonDataReadsTheUpdateData()
        {
            string updateData = "{\"melauncher\":{\"version\":\"1.4\"},"
                + "\"updater\":{\"version\":\"2.0\",\"packages\":[\"http://127.0.0.1/Updater.exe\"]}}";
            using (LocalServer server = new LocalServer(updateData))
            {
                JsonData jsonData = JsonData.Load(server.Url + "updatev2.json");

                // Data is dynamic, so members are looked up at run time and must be cast to
                // string.
                Assert.Equal("1.4", (string)jsonData.Data.melauncher.version);
                Assert.Equal("http://127.0.0.1/Updater.exe", (string)jsonData.Data.updater.packages[0]);
            }
        }
    }
}
