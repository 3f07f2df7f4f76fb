/*
 * Tests Setup's checks on release JSON, and the cleanup done when a download against a live stub
 * is cancelled.
 */
using System.IO;
using Xunit;

namespace MiroLix.Tests
{
    public class SetupTests
    {
        [Fact]
        public void ParseReleaseRefusesWhatBreaksItsRules()
        {
            string sha = "\"sha256\":\"" + new string('a', 64) + "\"";
            // Each JSON breaks one rule: a space in the version, a hash shorter than 64
            // characters, or a missing size. Each must throw SetupError with ExitNetwork.
            foreach (string json in new[]
            {
                "{\"version\":\"1.0 beta\"," + sha + ",\"size\":10}",
                "{\"version\":\"1.0\",\"sha256\":\"ab12ab12\",\"size\":10}",
                "{\"version\":\"1.0\"," + sha + "}",
            })
                Assert.Equal(Setup.ExitNetwork, Assert.Throws<SetupError>(() => Setup.ParseRelease(json)).Code);
        }

        [Fact]
        public void DownloadCancelledFromTheFirstChunkRemovesThePartFile()
        {
            using (var server = new ReleaseStub(Harness.TempFile(200000)))
            {
                Release release = Setup.LatestRelease(server.Url);
                // The cancel callback always returns true, so cancelling is asked for on the first
                // check. The part file name is built from the first 12 characters of the hash.
                var error = Assert.Throws<SetupError>(() =>
                    Setup.Download(server.Url, release, delegate { }, () => true));
                Assert.Equal(Setup.ExitCancelled, error.Code);
                Assert.False(File.Exists(Path.Combine(Path.GetTempPath(),
                    "TalvoVex-" + release.Sha256.Substring(0, 12) + ".exe.part")));
            }
        }
    }
}
