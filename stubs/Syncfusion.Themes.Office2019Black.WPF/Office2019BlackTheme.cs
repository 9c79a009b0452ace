// Stand-in for the Office2019Black theme of Syncfusion (Syncfusion.Themes.Office2019Black.WPF): the type that names the theme's
// resources and its font-size settings. No theme resources are shipped.
using Syncfusion.SfSkinManager;

namespace Syncfusion.Themes.Office2019Black.WPF;

public class Office2019BlackSkinHelper
{
}

public class Office2019BlackThemeSettings : ThemeSettingsBase
{
}

/// <summary>The colour palettes of the Office 2019 themes.</summary>
public enum Office2019Palette
{
    Default
}
