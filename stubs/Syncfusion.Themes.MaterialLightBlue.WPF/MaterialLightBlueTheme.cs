// Stand-in for the MaterialLightBlue theme of Syncfusion (Syncfusion.Themes.MaterialLightBlue.WPF): the type that names the theme's
// resources and its font-size settings. No theme resources are shipped.
using Syncfusion.SfSkinManager;

namespace Syncfusion.Themes.MaterialLightBlue.WPF;

public class MaterialLightBlueSkinHelper
{
}

public class MaterialLightBlueThemeSettings : ThemeSettingsBase
{
}
