/*
 * Runs the installer as a separate mono process with /silent against release stubs. The tests
 * check its exit code, its output streams and the files it leaves behind. A successful run prints
 * the served version on stdout. A failed run prints nothing on stdout, and any failure must leave
 * neither a part file nor the app.
 */
using System.IO;
using Xunit;

namespace MiroLix.Tests
{
    public class SilentInstallTests
    {
        [Fact]
        public void SilentInstallPlacesTheServedAppAndPrintsItsVersion()
        {
            string file = Harness.TempFile(300000), home = Harness.TempDir(), dir = Path.Combine(home, "D");
            // A version with prerelease and build parts checks that the version string is printed
            // unchanged.
            using (var server = new ReleaseStub(file, "2.0.1-beta+7"))
            {
                var p = Harness.SilentInstall(server.Url, dir, home);
                Assert.Equal("", p.StandardError.ReadToEnd());
                Assert.Equal(0, p.ExitCode);
                // Carriage returns are dropped, so the check does not depend on the line-ending
                // style.
                Assert.Equal("2.0.1-beta+7\n", p.StandardOutput.ReadToEnd().Replace("\r", ""));
            }
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(dir, "TalvoVex.exe")));
            // The uninstaller is placed next to the app even though /no-system is passed.
            Assert.True(File.Exists(Path.Combine(dir, "Gỡ cài đặt PRIRIREN Legend.exe")));
        }

        [Fact]
        public void SilentInstallFailuresGiveTheirExitCodes()
        {
            string home = Harness.TempDir(), dir = Path.Combine(home, "D");
            using (var server = new ReleaseStub())
            {
                var p = Harness.SilentInstall(server.Url, dir, home);
                // The no-release 404 from the stub gives exit code 2.
                Assert.Equal(2, p.ExitCode);
                Assert.Equal("", p.StandardOutput.ReadToEnd());
                Assert.Contains("Máy chủ chưa có bản PRIRIREN Legend nào để tải", p.StandardError.ReadToEnd());
            }

            // FreePort returns a port it has just released, so nothing listens there and the
            // connection fails. That failure also gives exit code 2.
            Assert.Equal(2, Harness.SilentInstall("http://127.0.0.1:" + Harness.FreePort(), dir, home).ExitCode);

            // The stand-in advertises the file as it was at its start; changed bytes no longer match.
            string file = Harness.TempFile(200000);
            using (var server = new ReleaseStub(file))
            {
                // Rewritten after the stub has hashed the file. The download still passes the
                // stub's sha check but serves different bytes, so the installer must reject them
                // with code 3.
                File.WriteAllBytes(file, new byte[200000]);
                var p = Harness.SilentInstall(server.Url, dir, home);
                Assert.Equal(3, p.ExitCode);
                Assert.Equal("", p.StandardOutput.ReadToEnd());
            }
            // TMPDIR points at home, so this search covers the installer's temp folder.
            Assert.Empty(Directory.GetFiles(home, "*.part", SearchOption.AllDirectories));
            Assert.False(File.Exists(Path.Combine(dir, "TalvoVex.exe")));
        }
    }
}
