/*
 * Installer window that fetches the latest release from a server and installs it into a fixed
 * folder, optionally with a desktop icon, then adds WebView2 if it is missing. Start runs on the
 * UI thread: it offers to close a running copy of the app, locks the controls and starts a
 * background thread running Work. Work reports progress through Say and BeginInvoke and always
 * ends in Finish, which moves back to the UI thread. The busy, done and volatile cancelRequested
 * flags are shared between the two threads. After a successful run the main button opens the
 * installed app and closes the form.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace MiroLix
{
    internal class InstallForm : Form
    {
        /// <summary>
        /// Dark theme palette; Danger colours error status text and Muted colours normal status
        /// text.
        /// </summary>
        private static readonly Color Back = Color.FromArgb(15, 20, 27);
        private static readonly Color Panel = Color.FromArgb(26, 33, 43);
        private static readonly Color Text1 = Color.FromArgb(230, 235, 242);
        private static readonly Color Muted = Color.FromArgb(140, 152, 168);
        private static readonly Color Accent = Color.FromArgb(77, 163, 255);
        private static readonly Color Danger = Color.FromArgb(255, 107, 107);

        private readonly string server;
        private readonly string dir;
        private readonly Label status;
        private readonly ProgressBar bar;
        private readonly CheckBox desktop;
        private readonly Button main;
        private readonly Button cancel;
        private bool done;      // last run succeeded - the button becomes "Open"
        /// <summary>
        /// True from Start until Finish; while set, the close button and window closing only
        /// request cancellation.
        /// </summary>
        private bool busy;

        // Set by the UI thread or the close request and read by the worker.
        private volatile bool cancelRequested;

        public InstallForm(string server)
        {
            this.server = server;
            // Fixed at construction and used for the label, PlaceFiles, Register and launching the
            // exe.
            dir = Setup.DefaultDir();

            Text = "Cài đặt PRIRIREN Legend";
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96f, 96f);
            ClientSize = new Size(520, 300);
            BackColor = Back;
            ForeColor = Text1;
            Font = new Font("Segoe UI", 10);
            try { Icon = Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location); }
            catch (Exception) { /* exe without icon data - keep the form icon */ }

            Controls.Add(new Label
            {
                Text = "PRIRIREN Legend",
                Font = new Font("Segoe UI Semibold", 18),
                AutoSize = true,
                Location = new Point(28, 22)
            });

            Controls.Add(new Label
            {
                Text = "Bộ cài tải bản mới nhất từ máy chủ rồi cài vào máy.",
                ForeColor = Muted,
                AutoSize = true,
                Location = new Point(30, 66)
            });

            Controls.Add(new Label
            {
                Text = "Thư mục cài: " + dir,
                ForeColor = Muted,
                AutoSize = false,
                Size = new Size(462, 40),
                Location = new Point(30, 96),
                Font = new Font("Segoe UI", 9)
            });

            desktop = new CheckBox
            {
                Text = "Tạo biểu tượng ngoài Desktop",
                Checked = true,
                AutoSize = true,
                Location = new Point(30, 140)
            };
            Controls.Add(desktop);

            bar = new ProgressBar
            {
                Location = new Point(30, 180),
                Size = new Size(460, 10),
                Visible = false
            };
            Controls.Add(bar);

            status = new Label
            {
                AutoSize = false,
                Size = new Size(460, 44),
                Location = new Point(30, 196),
                ForeColor = Muted
            };
            Controls.Add(status);

            main = MakeButton("Cài đặt", Accent, Color.White, new Point(310, 248));
            cancel = MakeButton("Đóng", Panel, Text1, new Point(410, 248));
            // Narrower than the 92-wide main button, so at x 410 its right edge lands on 490,
            // matching the progress bar's right edge (30 + 460).
            cancel.Size = new Size(80, 36);

            main.Click += (s, e) =>
            {
                // After a successful run the same button launches the app instead of reinstalling.
                if (done) { LaunchAndClose(); return; }
                Start();
            };
            cancel.Click += (s, e) =>
            {
                if (busy)
                {
                    // Closing mid-install would leave the worker running;
                    // ask it to stop instead.
                    cancelRequested = true;
                    return;
                }
                Close();
            };
            Controls.Add(main);
            Controls.Add(cancel);
            AcceptButton = main;

            // Covers every close path, including the title bar; while busy the close is refused
            // and only the cancel flag is set, so the user must close again after Finish clears
            // busy.
            FormClosing += (s, e) =>
            {
                if (!busy) return;
                cancelRequested = true;
                e.Cancel = true;
            };
        }

        private static Button MakeButton(string text, Color back, Color fore, Point at)
        {
            var b = new Button
            {
                Text = text,
                BackColor = back,
                ForeColor = fore,
                FlatStyle = FlatStyle.Flat,
                Size = new Size(92, 36),
                Location = at,
                Cursor = Cursors.Hand
            };
            b.FlatAppearance.BorderSize = 0;
            return b;
        }

        private void Say(string text, bool error)
        {
            // Called from the worker thread too; it re-posts itself to the UI thread, so the text
            // appears asynchronously.
            if (InvokeRequired) { BeginInvoke((Action)(() => Say(text, error))); return; }
            status.ForeColor = error ? Danger : Muted;
            status.Text = text;
        }

        private void Start()
        {
            // If the user declines, Start returns before any state changes and the form stays
            // idle.
            if (Setup.AppRunning())
            {
                var ask = MessageBox.Show(this,
                    "PRIRIREN Legend đang mở. Đóng app để cài bản mới?",
                    Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (ask != DialogResult.OK) return;
                Setup.CloseApp();
            }

            busy = true;
            // Cleared so a cancel from an earlier attempt does not abort a retry.
            cancelRequested = false;
            main.Enabled = false;
            desktop.Enabled = false;
            cancel.Text = "Hủy";
            bar.Visible = true;
            bar.Style = ProgressBarStyle.Marquee;
            // Read on the UI thread before the worker starts, because the worker must not touch
            // controls directly.
            bool makeDesktop = desktop.Checked;
            // Background thread, so it does not keep the process alive once the form is gone.
            new Thread(() => Work(makeDesktop)) { IsBackground = true }.Start();
        }

        private void Work(bool makeDesktop)
        {
            try
            {
                Say("Đang kiểm tra bản mới nhất…", false);
                var release = Setup.LatestRelease(server);
                // Bytes to MB by dividing by 1024 * 1024; for example, 52428800 bytes gives 50.
                double mb = release.Size / 1048576.0;

                string downloaded = Setup.Download(server, release, (got, total) =>
                {
                    // Capped at 100, and 0 when the total is unknown; for example, 3 MB received
                    // of 12 MB gives 25.
                    int percent = total > 0 ? (int)Math.Min(100, got * 100 / total) : 0;
                    // Posted rather than invoked, so the download callback does not wait on the
                    // UI. The first update also switches the bar from marquee to a real
                    // percentage.
                    BeginInvoke((Action)(() =>
                    {
                        bar.Style = ProgressBarStyle.Continuous;
                        bar.Value = percent;
                        status.Text = string.Format("Đang tải bản {0}: {1:0} / {2:0} MB",
                            release.Version, got / 1048576.0, mb);
                    }));
                }, () => cancelRequested);

                // Files are placed before Register runs, and WebView2 is checked only after both
                // succeed.
                Say("Đang cài…", false);
                Setup.PlaceFiles(downloaded, dir);
                Setup.Register(dir, makeDesktop);

                if (!Setup.HasWebView2())
                {
                    Say("Đang cài thành phần hiển thị cửa sổ của Windows (WebView2)…", false);
                    Setup.InstallWebView2();
                }

                string msg = "Đã cài PRIRIREN Legend " + release.Version + ". Mở app rồi dán khóa kích hoạt.";
                if (!Setup.HasMuMu())
                    msg += "\nMáy chưa có MuMuPlayer: xem hướng dẫn cài ở " + Setup.GuideUrl + ".";
                Finish(msg, true);
            }
            catch (SetupError e)
            {
                // SetupError messages are shown as they are; any other exception gets a generic
                // prefix in the next handler.
                Finish(e.Message, false);
            }
            catch (Exception e)
            {
                Finish("Cài đặt không xong: " + e.Message, false);
            }
        }

        private void Finish(string message, bool ok)
        {
            // Marshals to the UI thread, so busy and done are only changed there.
            if (InvokeRequired) { BeginInvoke((Action)(() => Finish(message, ok))); return; }
            busy = false;
            done = ok;
            // On failure the bar is hidden. On success it is shown full, because the WebView2 step
            // never updates it.
            bar.Visible = ok;
            if (ok) { bar.Style = ProgressBarStyle.Continuous; bar.Value = 100; }
            Say(message, !ok);
            main.Enabled = true;
            main.Text = ok ? "Mở app" : "Thử lại";
            // The checkbox is re-enabled only after a failure, so a retry can change the desktop
            // icon choice.
            desktop.Enabled = !ok;
            cancel.Text = "Đóng";
        }

        private void LaunchAndClose()
        {
            try
            {
                // The exe is started from the install folder, with that folder as its working
                // directory.
                Process.Start(new ProcessStartInfo
                {
                    FileName = Path.Combine(dir, Setup.ExeName),
                    WorkingDirectory = dir,
                    UseShellExecute = true
                });
            }
            catch (Exception e)
            {
                // The form stays open with the error, and done stays true, so pressing the button
                // tries the launch again.
                Say("Không mở được PRIRIREN Legend: " + e.Message, true);
                return;
            }
            Close();
        }
    }
}
