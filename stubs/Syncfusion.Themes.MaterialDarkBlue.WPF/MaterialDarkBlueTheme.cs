// Stand-in for the MaterialDarkBlue theme of Syncfusion (Syncfusion.Themes.MaterialDarkBlue.WPF): the type that names the theme's
// resources and its font-size settings. No theme resources are shipped.
using Syncfusion.SfSkinManager;

namespace Syncfusion.Themes.MaterialDarkBlue.WPF;

public class MaterialDarkBlueSkinHelper
{
}

public class MaterialDarkBlueThemeSettings : ThemeSettingsBase
{
}

/// <summary>The colour palettes of the Material themes.</summary>
public enum MaterialPalette
{
    Default
}
