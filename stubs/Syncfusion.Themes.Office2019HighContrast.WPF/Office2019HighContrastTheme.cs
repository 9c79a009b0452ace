// Stand-in for the Office2019HighContrast theme of Syncfusion (Syncfusion.Themes.Office2019HighContrast.WPF): the type that names the theme's
// resources and its font-size settings. No theme resources are shipped.
using Syncfusion.SfSkinManager;

namespace Syncfusion.Themes.Office2019HighContrast.WPF;

public class Office2019HighContrastSkinHelper
{
}

public class Office2019HighContrastThemeSettings : ThemeSettingsBase
{
}
