using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace HeyDaniSetup {
    /// <summary>
    /// The uninstall work shared by the quiet run and the uninstall window. Nothing here touches
    /// WPF, so it also runs where no window can be shown.
    /// </summary>
    internal static class UiKit {
        // The app's name as the texts write it, used for the desktop shortcut and the Start-menu
        // folder.
        private const string AppName = "Hey Dani";
        // Named like the single-instance mutex, whose name begins HeyDaniStandalone.
        private const string UninstallRegKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\HeyDaniStandalone";

        /// <summary>
        /// The full path of dirArg when it is given, else the folder of the running exe, since the
        /// uninstaller ships inside the install folder.
        /// </summary>
        public static string ResolveTargetInstallDir(string dirArg) {
            if (!string.IsNullOrEmpty(dirArg)) return Path.GetFullPath(dirArg);
            return Path.GetDirectoryName(Path.GetFullPath(Assembly.GetExecutingAssembly().Location));
        }

        /// <summary>
        /// Runs the uninstall steps in order and hands each step's text to onStep, which may be
        /// null. The settings folder is only removed when removeUserData is set.
        /// </summary>
        public static void RunUninstallSteps(string installDir, bool removeUserData, Action<string> onStep) {
            Action<string> report = text => { if (onStep != null) onStep(text); };
            string dir = Path.GetFullPath(installDir).TrimEnd('\\', '/');

            report(I18n.T("uni_step_kill"));
            int selfId = Process.GetCurrentProcess().Id;
            foreach (Process p in Process.GetProcesses()) {
                using (p) {
                    try {
                        if (p.Id == selfId || !IsInside(p.MainModule.FileName, dir)) continue;
                        p.Kill();
                        p.WaitForExit(5000);
                    } catch { }
                }
            }

            report(I18n.T("uni_step_shortcuts"));
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            string shortcut = Path.Combine(desktop, AppName + ".lnk");
            if (desktop != "" && File.Exists(shortcut)) File.Delete(shortcut);
            string programs = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
            string menuDir = Path.Combine(programs, AppName);
            if (programs != "" && Directory.Exists(menuDir)) Directory.Delete(menuDir, true);
            Registry.CurrentUser.DeleteSubKeyTree(UninstallRegKey, false);

            report(I18n.T("uni_step_files"));
            if (Directory.Exists(dir)) {
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories)) {
                    report(I18n.T("uni_deleting_prefix") + " " + f.Substring(dir.Length + 1));
                    // A file in use stays behind for ScheduleSelfDeleteDir.
                    try { File.Delete(f); } catch { }
                }
                // Deepest folders first, so each is empty by the time its turn comes.
                foreach (string d in Directory.GetDirectories(dir, "*", SearchOption.AllDirectories).OrderByDescending(d => d.Length).Concat(new[] { dir })) {
                    try { Directory.Delete(d); } catch { }
                }
            }

            if (removeUserData) {
                report(I18n.T("uni_step_data"));
                string settingsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".heydani_standalone");
                if (Directory.Exists(settingsDir)) Directory.Delete(settingsDir, true);
            }
        }

        /// <summary>
        /// The silent uninstall: every step but the settings folder, which is kept, then the
        /// leftovers are scheduled for deletion. It shows and prints nothing.
        /// </summary>
        public static void RunQuietUninstall(string dirArg) {
            string dir = ResolveTargetInstallDir(dirArg);
            try { RunUninstallSteps(dir, false, null); } catch { }
            ScheduleSelfDeleteDir(dir);
        }

        /// <summary>
        /// Starts a hidden cmd.exe that waits a few seconds for this process to end, then removes dir (when it
        /// is not null) and this exe when it is the relaunched copy in the temp folder. Failures
        /// are swallowed; without cmd.exe nothing happens.
        /// </summary>
        public static void ScheduleSelfDeleteDir(string dir) {
            try {
                string cmd = "ping -n 4 localhost > nul";
                if (dir != null) cmd += " & rd /s /q \"" + dir + "\"";
                string self = Path.GetFullPath(Assembly.GetExecutingAssembly().Location);
                if (IsInside(self, Path.GetFullPath(Path.GetTempPath()).TrimEnd('\\', '/'))) cmd += " & del /f /q \"" + self + "\"";
                Process.Start(new ProcessStartInfo("cmd.exe", "/c " + cmd) {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    WorkingDirectory = Path.GetTempPath()
                });
            } catch { }
        }

        // True when path lies strictly under dir (given without a trailing separator).
        private static bool IsInside(string path, string dir) {
            return path.StartsWith(dir + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
    }
}
