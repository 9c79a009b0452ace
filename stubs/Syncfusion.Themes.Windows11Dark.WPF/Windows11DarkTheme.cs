// Stand-in for the Windows11Dark theme of Syncfusion (Syncfusion.Themes.Windows11Dark.WPF): the type that names the theme's
// resources and its font-size settings. No theme resources are shipped.
using Syncfusion.SfSkinManager;

namespace Syncfusion.Themes.Windows11Dark.WPF;

public class Windows11DarkSkinHelper
{
}

public class Windows11DarkThemeSettings : ThemeSettingsBase
{
}
