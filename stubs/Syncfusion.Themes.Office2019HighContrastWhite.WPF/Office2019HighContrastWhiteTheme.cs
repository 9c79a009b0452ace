// Stand-in for the Office2019HighContrastWhite theme of Syncfusion (Syncfusion.Themes.Office2019HighContrastWhite.WPF): the type that names the theme's
// resources and its font-size settings. No theme resources are shipped.
using Syncfusion.SfSkinManager;

namespace Syncfusion.Themes.Office2019HighContrastWhite.WPF;

public class Office2019HighContrastWhiteSkinHelper
{
}

public class Office2019HighContrastWhiteThemeSettings : ThemeSettingsBase
{
}
