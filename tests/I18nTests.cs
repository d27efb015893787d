using System;
using System.IO;
using Xunit;

namespace HeyDaniSetup.Tests {
    public class I18nTests : IDisposable {
        private readonly string config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".heydani_standalone", "config.json");
        private readonly PutBack savedSettings;
        private readonly string savedLang = I18n.CurrentLang;

        public I18nTests() {
            savedSettings = new PutBack(Path.GetDirectoryName(config));
        }

        public void Dispose() {
            I18n.CurrentLang = savedLang;
            savedSettings.Dispose();
        }

        [Fact]
        public void TextsComeFromTheCurrentLanguageThenEnglishThenTheKey() {
            I18n.CurrentLang = "fr";
            Assert.Equal("Fermer", I18n.T("btn_close"));
            I18n.CurrentLang = "es";
            Assert.Equal("Close", I18n.T("btn_close"));
            Assert.Equal("no_such_key", I18n.T("no_such_key"));
        }

        [Fact]
        public void TheFirstSaveCreatesTheSettingsAndIsReadBack() {
            I18n.CurrentLang = "vi";
            I18n.SaveLangPreference();
            I18n.CurrentLang = "en";
            I18n.TryLoadSavedLang();
            Assert.Equal("vi", I18n.CurrentLang);
        }

        [Fact]
        public void SavingKeepsTheOtherSettingsAndOneLanguage() {
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.WriteAllText(config, "{\"theme\": \"dark\"}");
            I18n.CurrentLang = "ja";
            I18n.SaveLangPreference();
            I18n.CurrentLang = "de";
            I18n.SaveLangPreference();
            Assert.Equal("{\"theme\": \"dark\",\n  \"lang\": \"de\"\n}\n", File.ReadAllText(config));
        }

        [Fact]
        public void ASavedCodeWithoutTextsIsIgnored() {
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.WriteAllText(config, "{\"lang\": \"ES\"}");
            I18n.CurrentLang = "ko";
            I18n.TryLoadSavedLang();
            Assert.Equal("ko", I18n.CurrentLang);
        }
    }
}
