/*
 * Tests uninstalling. Silent runs use child processes with /uninstall, started either from inside
 * the installed folder or from a copy outside it. One run calls the private Setup.Uninstall in
 * this process and answers its message boxes from a timer. The tests check that the app file is
 * removed, that the data folder stays, and that the folder disappears shortly after exit. They
 * also check that a registered InstallLocation wins over the default folder, and that a running
 * app is ended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace MiroLix.Tests
{
    public class UninstallTests
    {
        // A copy of the uninstaller outside the install folder, as a downloaded setup would be.
        static string Uninstaller()
        {
            // The same MiroLix.exe, copied under the uninstaller's name, serves as the
            // uninstaller.
            string copy = Path.Combine(Harness.TempDir(), Setup.UninstallerName);
            File.Copy(Harness.Exe, copy);
            return copy;
        }

        // The cmd.exe stand-in removes the folder about 2 seconds after the uninstaller exits.
        static void AssertRemovedSoon(string dir)
        {
            var until = DateTime.Now.AddSeconds(10);
            while (Directory.Exists(dir) && DateTime.Now < until) Thread.Sleep(100);
            Assert.False(Directory.Exists(dir));
        }

        [Fact]
        public void SilentUninstallRemovesTheAppKeepsTheDataAndThenItself()
        {
            string home = Harness.TempDir(), dir = Path.Combine(home, "D");
            using (var server = new ReleaseStub(Harness.TempFile(1000)))
                Assert.Equal(0, Harness.SilentInstall(server.Url, dir, home).ExitCode);
            // Harness removes XDG_DATA_HOME for child processes, so their data folder sits under
            // HOME at this path.
            string data = Path.Combine(home, ".local", "share", Setup.AppName);
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "settings.json"), "{}");

            // Run from inside the folder it removes. It still exits 0, and the folder is expected
            // to go only afterwards.
            var p = Harness.Run(Path.Combine(dir, Setup.UninstallerName), "/silent /uninstall /dir \"" + dir + "\"", home);
            Assert.Equal(0, p.ExitCode);
            Assert.False(File.Exists(Path.Combine(dir, Setup.ExeName)));
            Assert.True(File.Exists(Path.Combine(data, "settings.json")));
            AssertRemovedSoon(dir);
        }

        [Fact]
        public void SilentUpdateAndUninstallWithoutDirTakeTheRegisteredFolderThenTheDefault()
        {
            // Mono keeps HKCU under the HOME that a process starts with; the README's test command
            // gives this process a temp HOME, and the installer and uninstaller get the same one.
            string home = Environment.GetEnvironmentVariable("HOME");
            // Stops the test before it writes registry keys or files under a HOME outside the temp
            // folder.
            Assert.StartsWith(Path.GetTempPath(), home);
            string registered = Harness.TempDir();
            // The folder used when no InstallLocation is registered. It is seeded with a marker
            // file, so the test can see whether an uninstall touched it.
            string fallback = Path.Combine(home, ".local", "share", "Programs", Setup.AppName);
            Directory.CreateDirectory(fallback);
            File.WriteAllText(Path.Combine(fallback, Setup.ExeName), "app");
            // Registered before the install, so a silent install without /dir goes here rather
            // than to the default folder.
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\TalvoVex"))
                key.SetValue("InstallLocation", registered);
            using (var server = new ReleaseStub(Harness.TempFile(1000)))
                Assert.Equal(0, Harness.SilentInstall(server.Url, null, home).ExitCode);
            // Confirms that the install used the registered folder.
            Assert.True(File.Exists(Path.Combine(registered, Setup.UninstallerName)));

            // A setup run from outside removes the registered folder's uninstaller and the folder, not itself.
            string setup = Uninstaller();
            // No /dir is given, so the uninstall must find the folder through the registry.
            Assert.Equal(0, Harness.Run(setup, "/silent /uninstall", home).ExitCode);
            Assert.False(File.Exists(Path.Combine(registered, Setup.ExeName)));
            // The marker file is still there, so the default folder was left alone.
            Assert.Equal("app", File.ReadAllText(Path.Combine(fallback, Setup.ExeName)));
            AssertRemovedSoon(registered);
            // The copy outside the folder does not delete itself.
            Assert.True(File.Exists(setup));
            // That uninstall removed the key, so the next one falls back to the default folder.
            Assert.Equal(0, Harness.Run(Uninstaller(), "/silent /uninstall", home).ExitCode);
            // The key is gone, so this run fell back to the default folder and removed its app.
            Assert.False(File.Exists(Path.Combine(fallback, Setup.ExeName)));
        }

        [Fact]
        public void SilentUninstallClosesTheRunningApp()
        {
            string home = Harness.TempDir(), app = Path.Combine(home, Setup.ExeName);
            // A copy of sleep under the app's file name gives a running process with that name for
            // 60 seconds.
            File.Copy("/bin/sleep", app);
            using (var running = Process.Start(new ProcessStartInfo(app, "60") { UseShellExecute = false }))
            {
                Assert.Equal(0, Harness.Run(Uninstaller(), "/silent /uninstall /dir \"" + home + "\"", home).ExitCode);
                // The uninstall must have ended that process; a one-second grace period allows for
                // exit timing.
                Assert.True(running.WaitForExit(1000));
            }
        }

        [Fact]
        public void UninstallDialogsRemoveTheAppAndKeepTheDataWhenAskedTo()
        {
            // A fresh data home, so Setup.DataDir() points at a new folder that this test creates.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Harness.TempDir());
            string dir = Harness.TempDir();
            File.WriteAllText(Path.Combine(dir, Setup.ExeName), "app");
            Directory.CreateDirectory(Setup.DataDir());

            // Answers each message box as it opens: remove the app, keep the data, then OK.
            var answers = new Queue<string>(new[] { "Yes", "No", "OK" });
            // Remembers the last box clicked, so the same box is not clicked again while it
            // closes.
            Form answered = null;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                // Takes the most recently opened form as the message box on screen.
                Form box = Application.OpenForms.Cast<Form>().LastOrDefault();
                // Looks for the button whose caption is the next expected answer. If none is
                // found, the tick does nothing and the next tick tries again.
                Button button = box == null || box == answered || answers.Count == 0 ? null
                    : box.Controls.OfType<Button>().FirstOrDefault(b => b.Text == answers.Peek());
                if (button == null) return;
                answered = box;
                answers.Dequeue();
                button.PerformClick();
            };
            timer.Start();
            // Uninstall is private and static, so it is called through reflection. The timer keeps
            // firing while the message boxes run their own message loops on this thread.
            object code = typeof(Setup).GetMethod("Uninstall", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { dir });
            timer.Dispose();

            // The boxed result must be the integer 0.
            Assert.Equal(0, code);
            // All three boxes appeared and were answered in order.
            Assert.Empty(answers);
            Assert.False(File.Exists(Path.Combine(dir, Setup.ExeName)));
            // The data folder stays because the second box was answered No.
            Assert.True(Directory.Exists(Setup.DataDir()));
        }
    }
}
