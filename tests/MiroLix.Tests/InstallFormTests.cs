/*
 * Drives the install window in the test process against a release stub and checks what a click on
 * its main button leaves behind. The constructor gives each test a fresh XDG_DATA_HOME, and with
 * it a fresh Setup.DefaultDir(). Install then shows the form, clicks its AcceptButton and runs the
 * window message loop until that button is enabled again. One test checks the installed bytes and
 * the progress bar; the other checks the error label and the retry caption when the stub has no
 * release.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MiroLix.Tests
{
    // In-process, on the X display that .ci/run starts; Setup.DefaultDir() follows XDG_DATA_HOME.
    public class InstallFormTests
    {
        public InstallFormTests()
        {
            // xUnit builds a new instance for each test, so every test gets its own folder; the
            // variable is process-wide, which works only because the tests run one at a time.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Harness.TempDir());
        }

        // Shows the window, clicks its main button and pumps messages until the worker has finished.
        static InstallForm Install(string server)
        {
            var form = new InstallForm(server);
            form.Show();
            var main = (Button)form.AcceptButton;
            main.PerformClick();
            var until = DateTime.Now.AddSeconds(30);
            // A disabled button is read as the work still running. If the click leaves the button
            // enabled, the loop ends at once without waiting.
            while (!main.Enabled)
            {
                Assert.True(DateTime.Now < until, "the install did not finish");
                // Runs queued window messages on this thread, which is the thread the form was
                // created on.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return form;
        }

        [Fact]
        public void InstallButtonPlacesTheServedApp()
        {
            string file = Harness.TempFile(300000);
            using (var server = new ReleaseStub(file))
            using (var form = Install(server.Url))
            {
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(Setup.DefaultDir(), Setup.ExeName)));
                // Proves only that some progress was reported, not that the bar reached its
                // maximum.
                Assert.True(form.Controls.OfType<ProgressBar>().Single().Value > 0);
            }
        }

        [Fact]
        public void FailureShowsTheServerMessageAndOffersRetry()
        {
            // No file is given, so the stub answers 404 to the latest-release request.
            using (var server = new ReleaseStub())
            using (var form = Install(server.Url))
            {
                Assert.Contains(form.Controls.OfType<Label>(), l =>
                    l.Text == "Máy chủ chưa có bản PRIRIREN Legend nào để tải. Vui lòng thử lại sau.");
                Assert.Equal("Thử lại", ((Button)form.AcceptButton).Text);
            }
        }
    }
}
