// Stand-in for the MaterialLight theme of Syncfusion (Syncfusion.Themes.MaterialLight.WPF): the type that names the theme's
// resources and its font-size settings. No theme resources are shipped.
using Syncfusion.SfSkinManager;

namespace Syncfusion.Themes.MaterialLight.WPF;

public class MaterialLightSkinHelper
{
}

public class MaterialLightThemeSettings : ThemeSettingsBase
{
}
