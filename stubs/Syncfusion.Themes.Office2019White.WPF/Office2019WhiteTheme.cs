// Stand-in for the Office2019White theme of Syncfusion (Syncfusion.Themes.Office2019White.WPF): the type that names the theme's
// resources and its font-size settings. No theme resources are shipped.
using Syncfusion.SfSkinManager;

namespace Syncfusion.Themes.Office2019White.WPF;

public class Office2019WhiteSkinHelper
{
}

public class Office2019WhiteThemeSettings : ThemeSettingsBase
{
}
