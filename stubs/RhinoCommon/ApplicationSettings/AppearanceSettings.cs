// Stand-in for the host SDK's appearance settings (Rhino.ApplicationSettings.AppearanceSettings,
// PaintColor): English (1033) and a few fixed interface colours.
using System.Drawing;

namespace Rhino.ApplicationSettings
{
    public enum PaintColor
    {
        NormalStart = 0,
        NormalEnd = 1,
        NormalBorder = 2,
        MouseOverControlStart = 3,
        MouseOverControlEnd = 4,
        PanelBackground = 5,
    }

    public static class AppearanceSettings
    {
        /// <summary>
        /// Always 1033 (English) in this stub, whereas Rhino returns the language chosen in its
        /// options.
        /// </summary>
        public static int LanguageIdentifier => 1033;

        public static Color GetPaintColor(PaintColor whichColor)
        {
            switch (whichColor)
            {
                case PaintColor.NormalBorder: return Color.FromArgb(160, 160, 160);
                case PaintColor.MouseOverControlStart: return Color.FromArgb(229, 243, 255);
                case PaintColor.PanelBackground: return Color.FromArgb(240, 240, 240);
                default: return Color.FromArgb(250, 250, 250);
            }
        }
    }
}
