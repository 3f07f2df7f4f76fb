/*
 * Installs, updates and uninstalls one app executable for the current user. Main picks the mode
 * from command-line flags. A silent update reads release metadata from a server, streams and
 * checks the download, copies it into the install folder, keeps this program there as the
 * uninstaller, and adds shortcuts plus a per-user uninstall registry entry. An uninstall, silent
 * or interactive, undoes those steps, and with no flags an install form runs. Failures are thrown
 * as SetupError, whose Code becomes the exit code on the silent path; the install folder comes
 * from /dir, then the registered InstallLocation, then DefaultDir.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MiroLix
{
    // Every failure is a readable message.
    class SetupError : Exception
    {
        /// <summary>
        /// The exit code Silent returns for this failure, taken from the Exit constants on Setup.
        /// </summary>
        public readonly int Code; // non-zero exits
        public SetupError(int code, string message) : base(message) { Code = code; }
    }

    /// <summary>
    /// Sha256 is stored lowercase so it compares directly with the hex digest built in Download,
    /// and Size is the exact byte count the download must reach.
    /// </summary>
    class Release
    {
        public string Version;
        public string Sha256;
        public long Size;
    }

    static class Setup
    {
        public const string AppName = "PRIRIREN Legend";
        public const string ExeName = "TalvoVex.exe";
        public const string UninstallerName = "Gỡ cài đặt PRIRIREN Legend.exe";
        public const string DefaultServer = "https://talvovex.example";
        public const string GuideUrl = "https://talvovex.example/huong-dan";
        /// <summary>
        /// Written by Register, read by InstalledDir for the install location, and deleted by
        /// Unregister.
        /// </summary>
        const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\TalvoVex";
        const string WebView2Id = "{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
        const string WebView2Bootstrapper = "https://go.microsoft.com/fwlink/p/?LinkId=2124703";
        const string UserAgent = "MiroLix/1.0";

        /// <summary>
        /// Silent returns these, so a calling process can tell network failures, size or hash
        /// mismatch, cancellation and other errors apart.
        /// </summary>
        public const int ExitOk = 0;
        public const int ExitNetwork = 2;
        public const int ExitMismatch = 3;
        public const int ExitOther = 4;
        public const int ExitCancelled = 5;

        [DllImport("user32.dll")]
        static extern bool SetProcessDPIAware();

        // Paths

        public static string DefaultDir()
        {
            // Used when neither /dir nor the registry gives a folder.
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Programs", AppName);
        }

        public static string DataDir()
        {
            // RemoveFiles deletes this whole folder only when data removal is asked for; it sits
            // outside the install folder, so an uninstall that keeps data leaves it alone.
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                AppName);
        }

        // Download

        static HttpWebRequest Request(string url, int timeoutMs)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.UserAgent = UserAgent;
            // Timeout bounds getting the response, while ReadWriteTimeout bounds each read, so a
            // long download only fails if a single read stalls.
            req.Timeout = timeoutMs;
            req.ReadWriteTimeout = timeoutMs;
            return req;
        }

        public static Release LatestRelease(string server)
        {
            string json;
            try
            {
                var req = Request(server.TrimEnd('/') + "/api/release/latest", 20000);
                using (var resp = req.GetResponse())
                using (var reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                    json = reader.ReadToEnd();
            }
            catch (WebException ex)
            {
                var http = ex.Response as HttpWebResponse;
                // A 404 means the server answered but has no release, so it gets its own message;
                // other WebExceptions, timeouts included, get the generic one, and both exit as
                // ExitNetwork.
                if (http != null && http.StatusCode == HttpStatusCode.NotFound)
                    throw new SetupError(ExitNetwork,
                        "Máy chủ chưa có bản PRIRIREN Legend nào để tải. Vui lòng thử lại sau.");
                throw new SetupError(ExitNetwork,
                    "Không kết nối được máy chủ PRIRIREN Legend. Kiểm tra mạng rồi thử lại.");
            }
            return ParseRelease(json);
        }

        public static Release ParseRelease(string json)
        {
            // Each field is found by key anywhere in the text, and the first match wins; the
            // character classes are the validation. Version allows 1–32 letters, digits, dots,
            // dashes or pluses, the hash needs exactly 64 hex digits, and size needs 1–12 digits,
            // so long.Parse cannot overflow. For example {"version":"1.4.2","size":1048576,...}
            // gives Version "1.4.2" and Size 1048576.
            var version = Regex.Match(json, "\"version\"\\s*:\\s*\"([0-9A-Za-z.\\-+]{1,32})\"");
            var sha = Regex.Match(json, "\"sha256\"\\s*:\\s*\"([0-9a-fA-F]{64})\"");
            var size = Regex.Match(json, "\"size\"\\s*:\\s*([0-9]{1,12})");
            // A quoted size such as "size":"10" does not match, because the quote is not a digit.
            if (!version.Success || !sha.Success || !size.Success)
                throw new SetupError(ExitNetwork,
                    "Máy chủ trả về thông tin bản mới không đọc được. Vui lòng thử lại sau.");
            return new Release
            {
                Version = version.Groups[1].Value,
                Sha256 = sha.Groups[1].Value.ToLowerInvariant(),
                Size = long.Parse(size.Groups[1].Value),
            };
        }

        // Streams the download to a temp file, hashing as it goes, then proves size and sha256.
        // Returns the downloaded file's path.
        public static string Download(string server, Release release,
            Action<long, long> progress, Func<bool> cancelled)
        {
            // The name uses the first 12 hex digits of the expected hash, so retrying a release
            // overwrites its own part file; this relies on ParseRelease having guaranteed 64
            // characters.
            string tmp = Path.Combine(Path.GetTempPath(),
                "TalvoVex-" + release.Sha256.Substring(0, 12) + ".exe.part");
            long received = 0;
            byte[] hash;
            try
            {
                string url = server.TrimEnd('/') + "/api/release/download?sha=" +
                             Uri.EscapeDataString(release.Sha256);
                using (var resp = Request(url, 60000).GetResponse())
                using (var input = resp.GetResponseStream())
                using (var output = new FileStream(tmp, FileMode.Create, FileAccess.Write))
                using (var sha = SHA256.Create())
                {
                    var buf = new byte[81920];
                    int n;
                    while ((n = input.Read(buf, 0, buf.Length)) > 0)
                    {
                        // Cancellation is checked once per chunk after a read returns; this
                        // SetupError passes through the catch below, which removes the part file.
                        if (cancelled()) throw new SetupError(ExitCancelled, "Đã hủy cài đặt.");
                        // With a null output buffer this only feeds the hash, so the digest covers
                        // exactly the bytes written to disk.
                        sha.TransformBlock(buf, 0, n, null, 0);
                        output.Write(buf, 0, n);
                        received += n;
                        // The total comes from the metadata, so the progress figure can pass it if
                        // the server sends more bytes than announced.
                        progress(received, release.Size);
                    }
                    // An empty final block completes the digest, and sha.Hash is only valid after
                    // this call.
                    sha.TransformFinalBlock(buf, 0, 0);
                    hash = sha.Hash;
                }
            }
            catch (SetupError)
            {
                // Each failure path deletes the partial file before throwing, so only a verified
                // file is ever returned.
                TryDelete(tmp);
                throw;
            }
            catch (WebException)
            {
                TryDelete(tmp);
                throw new SetupError(ExitNetwork,
                    "Mất kết nối khi đang tải PRIRIREN Legend. Kiểm tra mạng rồi thử lại.");
            }
            catch (IOException)
            {
                TryDelete(tmp);
                // Disk write errors and dropped streams both arrive as IOException and are
                // reported as ExitNetwork.
                throw new SetupError(ExitNetwork,
                    "Tải PRIRIREN Legend bị gián đoạn. Hãy thử lại.");
            }

            // BitConverter gives "AB-01" for bytes 0xAB, 0x01; removing the dashes and lowercasing
            // yields "ab01", the same form as Release.Sha256.
            string actual = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            // Size and hash must both match; either mismatch deletes the file and exits as
            // ExitMismatch.
            if (received != release.Size || actual != release.Sha256)
            {
                TryDelete(tmp);
                throw new SetupError(ExitMismatch,
                    "Tệp tải về không khớp bản trên máy chủ (có thể hỏng giữa đường). Hãy thử lại.");
            }
            // The caller now owns this temp file, and PlaceFiles deletes it.
            return tmp;
        }

        // Install

        public static bool AppRunning()
        {
            // Matching is by process name alone, so any process with that name counts, wherever it
            // runs from.
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ExeName)).Length > 0;
        }

        // Asks the app to quit gracefully, waits, then kills it.
        public static void CloseApp()
        {
            foreach (var p in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ExeName)))
            {
                // CloseMainWindow only reaches processes with a main window, and errors are
                // ignored, for example when a process exits in between.
                try { p.CloseMainWindow(); } catch (Exception) { }
            }
            // Polls every 300 ms for up to 8 s; whatever remains is then killed with up to 5 s of
            // waiting each. Errors are swallowed, so callers continue even if a process survives.
            var until = DateTime.Now.AddSeconds(8);
            while (AppRunning() && DateTime.Now < until) Thread.Sleep(300);
            foreach (var p in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ExeName)))
            {
                try { p.Kill(); p.WaitForExit(5000); } catch (Exception) { }
            }
        }

        // Copies the verified download into place, then keeps this program beside it as the uninstaller.
        public static void PlaceFiles(string downloaded, string dir)
        {
            Directory.CreateDirectory(dir);
            string target = Path.Combine(dir, ExeName);
            Exception lastError = null;
            // The target may still be locked for a moment; retry a few times.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    // Overwriting replaces the previous version; ten failed attempts with 700 ms
                    // pauses give up after about 7 s.
                    File.Copy(downloaded, target, true);
                    lastError = null;
                    break;
                }
                catch (IOException ex) { lastError = ex; Thread.Sleep(700); }
                catch (UnauthorizedAccessException ex) { lastError = ex; Thread.Sleep(700); }
            }
            // The download is deleted whether or not the copy succeeded, so a retry downloads
            // again.
            TryDelete(downloaded);
            if (lastError != null)
            {
                throw new SetupError(ExitOther,
                    "Không ghi được PRIRIREN Legend vào " + dir + ". Đóng PRIRIREN Legend nếu đang mở rồi thử lại.");
            }

            string self = Assembly.GetExecutingAssembly().Location;
            string uninstaller = Path.Combine(dir, UninstallerName);
            // When this program is already the uninstaller in the target folder, the copy is
            // skipped, because a file cannot be copied onto itself; paths are compared in full
            // form and without regard to case.
            if (!string.Equals(Path.GetFullPath(self), Path.GetFullPath(uninstaller),
                StringComparison.OrdinalIgnoreCase))
            {
                // A failure here is ignored, because the app itself is already in place.
                try { File.Copy(self, uninstaller, true); } catch (Exception) { }
            }
        }

        static string StartMenuLink()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Programs),
                AppName + ".lnk");
        }

        static string DesktopLink()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                AppName + ".lnk");
        }

        // WScript.Shell through IDispatch: no COM add-in to build or reference.
        static void MakeShortcut(string path, string target, string dir)
        {
            Type wsh = Type.GetTypeFromProgID("WScript.Shell");
            object shell = Activator.CreateInstance(wsh);
            try
            {
                // CreateShortcut returns a link object for the path, whether or not the file
                // exists yet, and Save writes or overwrites it.
                object link = wsh.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null,
                    shell, new object[] { path });
                Type t = link.GetType();
                t.InvokeMember("TargetPath", BindingFlags.SetProperty, null, link, new object[] { target });
                t.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, link, new object[] { dir });
                // ",0" selects the first icon resource inside the target exe.
                t.InvokeMember("IconLocation", BindingFlags.SetProperty, null, link, new object[] { target + ",0" });
                t.InvokeMember("Description", BindingFlags.SetProperty, null, link, new object[] { AppName });
                t.InvokeMember("Save", BindingFlags.InvokeMethod, null, link, null);
                Marshal.FinalReleaseComObject(link);
            }
            finally
            {
                // The shell is released even if a member call throws, but the exception still
                // reaches Register's caller.
                Marshal.FinalReleaseComObject(shell);
            }
        }

        public static void Register(string dir, bool desktop)
        {
            string target = Path.Combine(dir, ExeName);
            // The Start Menu shortcut is always made; the desktop one only on request, and Silent
            // always asks for it.
            MakeShortcut(StartMenuLink(), target, dir);
            if (desktop) MakeShortcut(DesktopLink(), target, dir);

            // CreateSubKey opens the key if it exists, so each update overwrites the same values.
            using (var key = Registry.CurrentUser.CreateSubKey(UninstallKey))
            {
                key.SetValue("DisplayName", AppName);
                key.SetValue("DisplayIcon", target + ",0");
                key.SetValue("Publisher", "Lantern Works");
                key.SetValue("InstallLocation", dir);
                key.SetValue("URLInfoAbout", DefaultServer);
                key.SetValue("UninstallString",
                    "\"" + Path.Combine(dir, UninstallerName) + "\" /uninstall");
                key.SetValue("NoModify", 1, RegistryValueKind.DWord);
                key.SetValue("NoRepair", 1, RegistryValueKind.DWord);
                // Stored in KB, so a 52,428,800-byte exe records 51200; a failure just leaves the
                // value out.
                try { key.SetValue("EstimatedSize", (int)(new FileInfo(target).Length / 1024), RegistryValueKind.DWord); }
                catch (Exception) { }
            }
        }

        public static string InstalledDir()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(UninstallKey))
            {
                // Gives null when the key or value is missing, is not a string, or is empty, so
                // callers fall through their ?? chain.
                string location = key == null ? null : key.GetValue("InstallLocation") as string;
                return string.IsNullOrEmpty(location) ? null : location;
            }
        }

        public static void Unregister(string dir)
        {
            TryDelete(StartMenuLink());
            // The desktop link is removed only if it points at this install's exe. LinkTarget
            // returns "" for a missing or unreadable link, and "" never equals a full path.
            if (LinkTarget(DesktopLink()).Equals(Path.Combine(dir, ExeName), StringComparison.OrdinalIgnoreCase))
                TryDelete(DesktopLink());
            // DeleteSubKeyTree throws when the key is already gone, which is ignored.
            try { Registry.CurrentUser.DeleteSubKeyTree(UninstallKey); }
            catch (Exception) { }
        }

        static string LinkTarget(string path)
        {
            // Returning "" instead of null lets Unregister call Equals without a null check.
            if (!File.Exists(path)) return "";
            Type wsh = Type.GetTypeFromProgID("WScript.Shell");
            object shell = Activator.CreateInstance(wsh);
            try
            {
                object link = wsh.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { path });
                return link.GetType().InvokeMember("TargetPath", BindingFlags.GetProperty, null, link, null) as string ?? "";
            }
            catch (Exception) { return ""; }
            finally { Marshal.FinalReleaseComObject(shell); }
        }

        // Removes the app and, if asked, its data folder. The folder's uninstaller may be the
        // running one, which cannot delete itself, so a hidden cmd removes it after a short pause.
        public static void RemoveFiles(string dir, bool removeData)
        {
            // This is best effort, so an exe still locked by a running app stays behind.
            TryDelete(Path.Combine(dir, ExeName));
            if (removeData)
            {
                try { Directory.Delete(DataDir(), true); }
                catch (Exception) { }
            }
            string uninstaller = Path.Combine(dir, UninstallerName);
            // Pinging localhost three times waits about two seconds so this process can exit
            // first. rmdir without /s only removes the folder if it is empty, so leftover files
            // keep it; the command is started and not waited on.
            string arg = "/c ping 127.0.0.1 -n 3 >nul & del /f /q \"" + uninstaller + "\" & rmdir \"" + dir + "\"";
            var psi = new ProcessStartInfo("cmd.exe", arg);
            psi.CreateNoWindow = true;
            psi.UseShellExecute = false;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            try { Process.Start(psi); } catch (Exception) { }
        }

        // System

        public static bool HasWebView2()
        {
            string[] keys = {
                @"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients\" + WebView2Id,
                @"SOFTWARE\Microsoft\EdgeUpdate\Clients\" + WebView2Id,
            };
            foreach (var k in keys)
            {
                // The using is the body of the inner foreach, so each opened key is disposed
                // before the next root is tried.
                foreach (var root in new[] { Registry.LocalMachine, Registry.CurrentUser })
                using (var key = root.OpenSubKey(k))
                {
                    string pv = key == null ? null : key.GetValue("pv") as string;
                    if (!string.IsNullOrEmpty(pv) && pv != "0.0.0.0") return true;
                }
            }
            return false;
        }

        // Evergreen bootstrapper from Microsoft, run silently.
        public static void InstallWebView2()
        {
            string tmp = Path.Combine(Path.GetTempPath(), "MicrosoftEdgeWebview2Setup.exe");
            try
            {
                using (var resp = Request(WebView2Bootstrapper, 60000).GetResponse())
                using (var input = resp.GetResponseStream())
                using (var output = new FileStream(tmp, FileMode.Create, FileAccess.Write))
                    input.CopyTo(output);
                // Waits up to 300000 ms (5 minutes); if the installer is still running then, the
                // delete in finally can fail silently because the file is in use.
                var psi = new ProcessStartInfo(tmp, "/silent /install");
                psi.UseShellExecute = true;
                var p = Process.Start(psi);
                if (p != null) p.WaitForExit(300000);
            }
            catch (Exception)
            {
                // Non-fatal.
            }
            finally
            {
                // The fixed temp name is removed after a run or a failure.
                TryDelete(tmp);
            }
        }

        public static bool HasMuMu()
        {
            // Roots whose environment variable is unset are skipped; it returns true only when a
            // root holds the named folder with at least one subfolder matching the wildcard.
            string[] roots = {
                Environment.GetEnvironmentVariable("ProgramFiles"),
                Environment.GetEnvironmentVariable("ProgramFiles(x86)"),
                @"D:\Program Files",
            };
            foreach (var root in roots)
            {
                if (string.IsNullOrEmpty(root)) continue;
                string netease = Path.Combine(root, "Netease");
                if (Directory.Exists(netease) && Directory.GetDirectories(netease, "MuMu*").Length > 0)
                    return true;
            }
            return false;
        }

        public static void TryDelete(string path)
        {
            // A missing file is a no-op, and any other error is swallowed.
            try { if (File.Exists(path)) File.Delete(path); }
            catch (Exception) { }
        }

        // Entry

        public static string Arg(string[] args, string name)
        {
            // The loop stops one short of the end so args[i + 1] exists; for ["/dir", "C:\X"],
            // Arg("/dir") gives "C:\X", while a trailing "/dir" gives null.
            for (int i = 0; i < args.Length - 1; i++)
                if (string.Equals(args[i], name, StringComparison.OrdinalIgnoreCase))
                    return args[i + 1];
            return null;
        }

        public static bool Flag(string[] args, string name)
        {
            foreach (var a in args)
                if (string.Equals(a, name, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        [STAThread]
        static int Main(string[] args)
        {
            // Set before any request, so every HttpWebRequest here uses TLS 1.2.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            string server = Arg(args, "/server") ?? DefaultServer;

            // Checked before the plain /silent case, which would otherwise run an update; the
            // silent uninstall never prompts and always keeps the data folder.
            if (Flag(args, "/silent") && Flag(args, "/uninstall"))
            {
                string dir = Arg(args, "/dir") ?? InstalledDir() ?? DefaultDir();
                if (AppRunning()) CloseApp();
                Unregister(dir);
                RemoveFiles(dir, false);
                return ExitOk;
            }
            // Runs before any WinForms setup, so the update shows no UI; /no-system skips
            // shortcuts and registry.
            if (Flag(args, "/silent"))
                return Silent(server, Arg(args, "/dir") ?? InstalledDir() ?? DefaultDir(), Flag(args, "/no-system"));

            try { SetProcessDPIAware(); } catch (Exception) { }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (Flag(args, "/uninstall"))
            {
                // The uninstaller copy lives in the install folder, so its own folder is the
                // fallback when the registry has no location.
                string selfDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                return Uninstall(InstalledDir() ?? selfDir);
            }

            // Main returns ExitOk whatever happens inside the form.
            Application.Run(new InstallForm(server));
            return ExitOk;
        }

        // Updates the installed copy to what the server offers.
        static int Silent(string server, string dir, bool noSystem)
        {
            // UTF-8 without a BOM keeps stray bytes away from the version line a parent process
            // reads.
            var stdout = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)) { AutoFlush = true };
            var stderr = new StreamWriter(Console.OpenStandardError(), new UTF8Encoding(false)) { AutoFlush = true };
            try
            {
                Release release = LatestRelease(server);
                // No-op progress and a never-true cancel check, since there is no UI to report to.
                string downloaded = Download(server, release, delegate { }, delegate { return false; });
                PlaceFiles(downloaded, dir);
                if (!noSystem) Register(dir, true);
                // Only the version goes to stdout on success; on failure the message goes to
                // stderr, and the exit code tells the kind of failure.
                stdout.WriteLine(release.Version);
                return ExitOk;
            }
            catch (SetupError ex)
            {
                stderr.WriteLine(ex.Message);
                return ex.Code;
            }
            catch (Exception ex)
            {
                stderr.WriteLine(ex.Message);
                // Anything not turned into a SetupError, such as a COM failure while making
                // shortcuts, exits as ExitOther.
                return ExitOther;
            }
        }

        static int Uninstall(string dir)
        {
            DialogResult confirm = MessageBox.Show(
                "Gỡ PRIRIREN Legend khỏi máy này?",
                "Gỡ cài đặt PRIRIREN Legend", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            // Declining returns before anything is changed.
            if (confirm != DialogResult.Yes) return ExitCancelled;

            if (AppRunning())
            {
                if (MessageBox.Show("PRIRIREN Legend đang mở. Đóng app để gỡ?",
                    "Gỡ cài đặt PRIRIREN Legend", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
                    return ExitCancelled;
                CloseApp();
            }

            // Button2 (No) is the default, so pressing Enter keeps the user's data.
            bool removeData = MessageBox.Show(
                "Xóa luôn cài đặt, hồ sơ và nhật ký của PRIRIREN Legend?\n\nChọn Không nếu định cài lại sau, mọi cài đặt sẽ được giữ nguyên.",
                "Gỡ cài đặt PRIRIREN Legend", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) == DialogResult.Yes;

            // Unregister needs the exe path only for comparison, so it still works after the files
            // are gone, and RemoveFiles comes last because it hands deletion of this running
            // uninstaller to cmd.
            Unregister(dir);
            RemoveFiles(dir, removeData);
            MessageBox.Show("Đã gỡ PRIRIREN Legend.", "Gỡ cài đặt PRIRIREN Legend",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return ExitOk;
        }
    }
}
