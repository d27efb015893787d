/*
 * Uninstaller entry point that, when started from outside the temp folder, copies its own
 * executable into the temp folder, relaunches that copy with `--from-temp` and the resolved target
 * directory, and exits. The copy, or any run flagged `--from-temp`, then claims a named mutex and
 * runs either a quiet uninstall or a WPF window. The same mutex name is checked before relaunching
 * and held during the real run, so only one instance works at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace HeyDaniSetup
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // Moves the working directory out of any folder that may be removed later; a failure
            // here is ignored.
            try { Directory.SetCurrentDirectory(Path.GetTempPath()); } catch { }

            bool quiet = false;
            bool fromTemp = false;
            string dirArg = null;
            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    // The lower-cased copy is only for matching switches, while `raw` keeps the
                    // original casing for the `--dir` value; for example, `--DIR=C:\Apps` yields
                    // `C:\Apps`.
                    string raw = (args[i] ?? "").Trim();
                    string a = raw.ToLowerInvariant();
                    // Unknown arguments are ignored, a later `--dir` overrides an earlier one, and
                    // a trailing `--dir` with no following value is skipped.
                    if (a == "--from-temp") fromTemp = true;
                    else if (a == "--quiet" || a == "/quiet" || a == "/s" || a == "--silent") quiet = true;
                    else if (a.StartsWith("--dir=")) dirArg = raw.Substring(6).Trim().Trim('"');
                    else if (a == "--dir" && i + 1 < args.Length) dirArg = (args[++i] ?? "").Trim().Trim('"');
                }
            }

            string selfExePath = "";
            bool runningFromTempCopy = false;
            try
            {
                selfExePath = Path.GetFullPath(Assembly.GetExecutingAssembly().Location);
                string tempRootDir = Path.GetFullPath(Path.GetTempPath()).TrimEnd('\\', '/');
                // The appended separator stops a sibling folder from matching; with temp `C:\T`,
                // the path `C:\T\x.exe` matches but `C:\T2\x.exe` does not.
                runningFromTempCopy = selfExePath.StartsWith(tempRootDir + "\\", StringComparison.OrdinalIgnoreCase);
            }
            catch { }

            // Both checks together stop a temp copy from relaunching itself again.
            if (!fromTemp && !runningFromTempCopy && !string.IsNullOrEmpty(selfExePath) && File.Exists(selfExePath))
            {
                bool otherInstanceAlive = false;
                try
                {
                    // `OpenExisting` throws when no mutex of that name exists, so reaching the
                    // assignment means another instance holds it.
                    using (Mutex.OpenExisting("Local\\HeyDaniStandaloneUninstallerSingleInstance")) otherInstanceAlive = true;
                }
                catch { }

                if (!otherInstanceAlive)
                {
                    try
                    {
                        // Resolved before this process exits and forwarded as `--dir`, so the copy
                        // works on the same directory.
                        string selfDir = UiKit.ResolveTargetInstallDir(dirArg);
                        string tempCopy = Path.Combine(Path.GetTempPath(),
                            "HeyDaniUninstall_Runner_" + Process.GetCurrentProcess().Id + ".exe");
                        File.Copy(selfExePath, tempCopy, true);

                        string fwd = "--from-temp --dir=\"" + selfDir + "\"" + (quiet ? " --quiet" : "");
                        ProcessStartInfo psiRerun = new ProcessStartInfo
                        {
                            FileName = tempCopy,
                            Arguments = fwd,
                            WorkingDirectory = Path.GetTempPath(),
                            UseShellExecute = false
                        };
                        // If copying or starting the copy throws, the catch falls through and this
                        // process runs the uninstall in place.
                        Process.Start(psiRerun);
                        return;
                    }
                    catch { }
                }
                else
                {
                    return;
                }
            }

            bool createdNew;
            // The mutex is held for the whole run and released when the using block ends.
            using (Mutex singleInstance = new Mutex(true, "Local\\HeyDaniStandaloneUninstallerSingleInstance", out createdNew))
            {
                if (!createdNew)
                {
                    UiKit.ScheduleSelfDeleteDir(null);
                    return;
                }

                if (quiet)
                {
                    UiKit.RunQuietUninstall(dirArg);
                }
                else
                {
                    Application app = new Application();
                    // Closing the window does not end the app in this mode, so the `Closed`
                    // handler calls `Shutdown` explicitly.
                    app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    var win = new UninstallWindow(ThemePalette.Create(ThemeHelper.IsWindowsDarkTheme()), dirArg);
                    win.Closed += (s, e) => app.Shutdown();
                    app.MainWindow = win;
                    app.Run(win);
                }
            }
        }
    }
}
