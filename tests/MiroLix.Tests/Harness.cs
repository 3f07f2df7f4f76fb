using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

// The tests share the process table (TalvoVex.exe) and the windowing system, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiroLix.Tests
{
    static class Harness
    {
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string Exe = Path.Combine(Bin, "MiroLix.exe");
        public static readonly string Stubs = Path.GetFullPath(Path.Combine(Bin, "..", "..", "..", "..", "..", "stubs"));

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mirolix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string TempFile(int size)
        {
            var bytes = new byte[size];
            new Random().NextBytes(bytes);
            string file = Path.Combine(TempDir(), "app.bin");
            File.WriteAllBytes(file, bytes);
            return file;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static Process Start(string args, string home)
        {
            var psi = new ProcessStartInfo("mono", args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = new UTF8Encoding(false),
                StandardErrorEncoding = new UTF8Encoding(false),
            };
            // LocalApplicationData and the temp folder follow the child's HOME; cmd.exe is the stand-in.
            psi.EnvironmentVariables.Remove("XDG_DATA_HOME");
            psi.EnvironmentVariables["HOME"] = home;
            psi.EnvironmentVariables["TMPDIR"] = home;
            psi.EnvironmentVariables["PATH"] = Stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            return Process.Start(psi);
        }

        // Runs an installer or uninstaller as a user would and waits for it to exit.
        public static Process Run(string exe, string args, string home)
        {
            Process p = Start("\"" + exe + "\" " + args, home);
            Assert.True(p.WaitForExit(60000), "MiroLix did not exit");
            return p;
        }

        // The silent install as the tests run it: into D (null leaves the folder to the installer),
        // without shortcuts or the uninstall entry.
        public static Process SilentInstall(string server, string dir, string home)
        {
            return Run(Exe, "/silent /server " + server + (dir == null ? "" : " /dir \"" + dir + "\"") + " /no-system", home);
        }
    }

    // Starts the release server stand-in on a free port of 127.0.0.1.
    sealed class ReleaseStub : IDisposable
    {
        readonly Process process;
        public readonly string Url;

        public ReleaseStub(string file = null, string version = "1.4.2")
        {
            int port = Harness.FreePort();
            Url = "http://127.0.0.1:" + port;
            process = Harness.Start("\"" + Path.Combine(Harness.Bin, "ReleaseServer.exe") + "\" " + port +
                (file == null ? "" : " \"" + file + "\" " + version), Harness.TempDir());
            Assert.Equal("listening", process.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
