// Stand-in for the Office2019DarkGray theme of Syncfusion (Syncfusion.Themes.Office2019DarkGray.WPF): the type that names the theme's
// resources and its font-size settings. No theme resources are shipped.
using Syncfusion.SfSkinManager;

namespace Syncfusion.Themes.Office2019DarkGray.WPF;

public class Office2019DarkGraySkinHelper
{
}

public class Office2019DarkGrayThemeSettings : ThemeSettingsBase
{
}
