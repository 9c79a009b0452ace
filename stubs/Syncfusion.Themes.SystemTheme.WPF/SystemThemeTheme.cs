// Stand-in for the SystemTheme theme of Syncfusion (Syncfusion.Themes.SystemTheme.WPF): the type that names the theme's
// resources and its font-size settings. No theme resources are shipped.
using Syncfusion.SfSkinManager;

namespace Syncfusion.Themes.SystemTheme.WPF;

public class SystemThemeThemeSettings : ThemeSettingsBase
{
}
