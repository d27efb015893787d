using Microsoft.Win32;
using Xunit;

namespace HeyDaniSetup.Tests {
    public class ThemeHelperTests {
        private const string Personalize = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";

        [Fact]
        public void DarkOnlyWhenAppsUseLightThemeIsZero() {
            using (new RegistryPutBack(Personalize)) {
                Registry.CurrentUser.DeleteSubKeyTree(Personalize, false);
                Assert.False(ThemeHelper.IsWindowsDarkTheme());
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Personalize)) {
                    k.SetValue("AppsUseLightTheme", 0, RegistryValueKind.DWord);
                    Assert.True(ThemeHelper.IsWindowsDarkTheme());
                    k.SetValue("AppsUseLightTheme", 1, RegistryValueKind.DWord);
                    Assert.False(ThemeHelper.IsWindowsDarkTheme());
                }
            }
        }
    }
}
