using System.Windows.Media;

namespace HeyDaniSetup {
    /// <summary>
    /// The colors shared by the uninstall window and the language menu, in a light and a dark set.
    /// </summary>
    internal sealed class ThemePalette {
        public Color SurfaceBg;
        public Color CardBorder;
        public Color BadgeActiveBg;
        public Color TextPrimary;
        public Color TextSecondary;
        public Color TextMuted;
        public Color SparkMid;
        public Color SecondaryBtnHover;
        public double ShadowOpacity;

        public static ThemePalette Create(bool dark) {
            if (dark) {
                return new ThemePalette {
                    SurfaceBg = Color.FromRgb(0x1E, 0x1F, 0x24),
                    CardBorder = Color.FromRgb(0x34, 0x36, 0x3E),
                    BadgeActiveBg = Color.FromRgb(0x2A, 0x2D, 0x4A),
                    TextPrimary = Color.FromRgb(0xF2, 0xF3, 0xF5),
                    TextSecondary = Color.FromRgb(0xC4, 0xC7, 0xD0),
                    TextMuted = Color.FromRgb(0x8A, 0x8E, 0x99),
                    SparkMid = Color.FromRgb(0x8B, 0x8F, 0xFF),
                    SecondaryBtnHover = Color.FromRgb(0x2C, 0x2E, 0x35),
                    ShadowOpacity = 0.5
                };
            }
            return new ThemePalette {
                SurfaceBg = Color.FromRgb(0xFF, 0xFF, 0xFF),
                CardBorder = Color.FromRgb(0xE3, 0xE5, 0xEA),
                BadgeActiveBg = Color.FromRgb(0xEC, 0xED, 0xFF),
                TextPrimary = Color.FromRgb(0x1A, 0x1C, 0x22),
                TextSecondary = Color.FromRgb(0x4A, 0x4E, 0x58),
                TextMuted = Color.FromRgb(0x86, 0x8A, 0x94),
                SparkMid = Color.FromRgb(0x5B, 0x5F, 0xEF),
                SecondaryBtnHover = Color.FromRgb(0xF1, 0xF2, 0xF5),
                ShadowOpacity = 0.18
            };
        }
    }
}
