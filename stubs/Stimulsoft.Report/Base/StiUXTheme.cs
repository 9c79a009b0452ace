// Stand-in for Stimulsoft.Base.Theme (the report viewer/designer colour theme).
// It only remembers the theme chosen; the stand-in viewer draws with the WPF theme.
namespace Stimulsoft.Base.Theme;

public enum StiThemeAppearance
{
    White,
    DarkGray,
    Black,
    Dark
}

public enum StiThemeAccentColor
{
    Default
}

public static class StiUXTheme
{
    public static StiThemeAppearance Appearance { get; private set; } = StiThemeAppearance.White;

    public static void ApplyNewTheme(StiThemeAppearance appearance, StiThemeAccentColor accentColor, bool applyNow)
    {
        Appearance = appearance;
    }
}
