// Stand-in for the Office2019Colorful theme of Syncfusion (Syncfusion.Themes.Office2019Colorful.WPF): the type that names the theme's
// resources and its font-size settings. No theme resources are shipped.
using Syncfusion.SfSkinManager;

namespace Syncfusion.Themes.Office2019Colorful.WPF;

public class Office2019ColorfulSkinHelper
{
}

public class Office2019ColorfulThemeSettings : ThemeSettingsBase
{
}
