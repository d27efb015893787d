using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

// The tests share I18n.CurrentLang and the user's settings folder, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HeyDaniSetup.Tests {
    public class UiKitTests : IDisposable {
        private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\HeyDaniStandalone";
        private readonly string installDir = Path.Combine(Path.GetTempPath(), "heydani-test-" + Guid.NewGuid().ToString("N"));
        private readonly string settingsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".heydani_standalone");
        private readonly string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        private readonly string shortcut;
        private readonly PutBack savedSettings, savedDesktop;
        private readonly RegistryPutBack savedKey = new RegistryPutBack(UninstallKey);

        public UiKitTests() {
            shortcut = Path.Combine(desktop, "Hey Dani.lnk");
            savedSettings = new PutBack(settingsDir);
            // A missing desktop folder is removed again afterwards; an existing one keeps all but
            // the shortcut.
            savedDesktop = new PutBack(Directory.Exists(desktop) ? shortcut : desktop);
            Directory.CreateDirectory(Path.Combine(installDir, "bin"));
            File.WriteAllText(Path.Combine(installDir, "app.txt"), "app");
            File.WriteAllText(Path.Combine(installDir, "bin", "lib.txt"), "lib");
            Directory.CreateDirectory(settingsDir);
            File.WriteAllText(Path.Combine(settingsDir, "config.json"), "{\"lang\": \"fr\"}");
        }

        public void Dispose() {
            if (Directory.Exists(installDir)) Directory.Delete(installDir, true);
            savedKey.Dispose();
            savedDesktop.Dispose();
            savedSettings.Dispose();
        }

        [Fact]
        public void QuietUninstallStopsTheAppAndRemovesItButKeepsTheSettings() {
            string server = Path.Combine(installDir, "bin", "server");
            File.Copy("/bin/sleep", server);
            Directory.CreateDirectory(desktop);
            File.WriteAllText(shortcut, "");
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(UninstallKey)) k.SetValue("DisplayName", "Hey Dani");

            using (Process app = Process.Start(new ProcessStartInfo(server, "60") { UseShellExecute = false })) {
                UiKit.RunQuietUninstall(installDir);
                Assert.True(app.WaitForExit(5000));
            }
            Assert.False(Directory.Exists(installDir));
            Assert.False(File.Exists(shortcut));
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(UninstallKey)) Assert.Null(k);
            Assert.Equal("{\"lang\": \"fr\"}", File.ReadAllText(Path.Combine(settingsDir, "config.json")));
        }

        [Fact]
        public void StepsReportInOrderAndRemoveTheSettingsWhenAsked() {
            var texts = new List<string>();
            UiKit.RunUninstallSteps(installDir, true, texts.Add);

            string deleting = I18n.T("uni_deleting_prefix") + " ";
            var expected = new[] {
                I18n.T("uni_step_kill"), I18n.T("uni_step_shortcuts"), I18n.T("uni_step_files"),
                deleting + "app.txt", deleting + Path.Combine("bin", "lib.txt"), I18n.T("uni_step_data")
            };
            // The files may be listed in any order.
            Assert.Equal(expected, texts.Take(3).Concat(texts.Skip(3).Take(2).OrderBy(t => t, StringComparer.Ordinal)).Concat(texts.Skip(5)));
            Assert.False(Directory.Exists(settingsDir));
            Assert.False(Directory.Exists(installDir));
        }

        [Fact]
        public void WithoutADirTheInstallFolderIsTheExesOwn() {
            Assert.Equal(Path.GetDirectoryName(typeof(UiKit).Assembly.Location), UiKit.ResolveTargetInstallDir(null));
            Assert.Equal(installDir, UiKit.ResolveTargetInstallDir(Path.Combine(installDir, "bin", "..")));
        }
    }
}
