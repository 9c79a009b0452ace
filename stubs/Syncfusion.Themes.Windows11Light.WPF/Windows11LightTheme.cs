// Stand-in for the Windows11Light theme of Syncfusion (Syncfusion.Themes.Windows11Light.WPF): the type that names the theme's
// resources and its font-size settings. No theme resources are shipped.
using Syncfusion.SfSkinManager;

namespace Syncfusion.Themes.Windows11Light.WPF;

public class Windows11LightSkinHelper
{
}

public class Windows11LightThemeSettings : ThemeSettingsBase
{
}
