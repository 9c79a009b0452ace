// Stand-in for the MaterialDark theme of Syncfusion (Syncfusion.Themes.MaterialDark.WPF): the type that names the theme's
// resources and its font-size settings. No theme resources are shipped.
using Syncfusion.SfSkinManager;

namespace Syncfusion.Themes.MaterialDark.WPF;

public class MaterialDarkSkinHelper
{
}

public class MaterialDarkThemeSettings : ThemeSettingsBase
{
}
