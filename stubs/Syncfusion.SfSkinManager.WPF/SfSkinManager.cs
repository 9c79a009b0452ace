// Stand-in for Syncfusion.SfSkinManager (Syncfusion.SfSkinManager.WPF): theme names, the
// application theme and per-theme font settings are recorded; no theme resources are loaded, so a
// window keeps WPF's own look.
using System.Windows;

namespace Syncfusion.SfSkinManager;

public enum VisualStyles
{
    Default,
    FluentDark,
    MaterialDark,
    MaterialDarkBlue,
    MaterialLight,
    MaterialLightBlue,
    Office2019Black,
    Office2019Colorful,
    Office2019DarkGray,
    Office2019HighContrast,
    Office2019HighContrastWhite,
    Office2019White,
    SystemTheme,
    VisualStudio2015,
    Windows11Dark,
    Windows11Light
}

/// <summary>A theme chosen by name.</summary>
public class Theme
{
    public Theme(string themeName)
    {
    }
}

/// <summary>Font sizes a theme is asked to use.</summary>
public interface IThemeSetting
{
}

/// <summary>The six font sizes every theme's settings class carries.</summary>
public abstract class ThemeSettingsBase : IThemeSetting
{
    public double HeaderFontSize { get; set; }
    public double SubHeaderFontSize { get; set; }
    public double TitleFontSize { get; set; }
    public double SubTitleFontSize { get; set; }
    public double BodyFontSize { get; set; }
    public double BodyAltFontSize { get; set; }
}

/// <summary>Key of a resource in a theme's dictionary: the theme's skin-helper type and a name.</summary>
public class ThemeKey : ResourceKey
{
    public Type Theme { get; set; }
    public string Key { get; set; }

    public override System.Reflection.Assembly Assembly => Theme?.Assembly;

    public override bool Equals(object obj) => obj is ThemeKey other && other.Theme == Theme && other.Key == Key;

    public override int GetHashCode() => HashCode.Combine(Theme, Key);
}

public static class SfSkinManager
{
    private static readonly Dictionary<string, IThemeSetting> _themeSettings = new();

    /// <summary>The theme every window takes unless it names one itself.</summary>
    public static Theme ApplicationTheme { get; set; }

    public static bool ApplyThemeAsDefaultStyle { get; set; }

    public static void RegisterThemeSettings(string themeName, IThemeSetting themeSetting)
        => _themeSettings[themeName] = themeSetting;
}
