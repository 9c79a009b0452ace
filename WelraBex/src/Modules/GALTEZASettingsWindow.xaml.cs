using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules;

/// <summary>
/// The user's and the system's settings (theme, password, prompts, documents folder, e-mail
/// profiles, licence), opened from the main menu's Settings button.
/// </summary>
public partial class GALTEZASettingsWindow : CogBaseWindow
{
    public GALTEZASettingsWindow(GaltezaSettingsViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public GALTEZASettingsWindow()
    {
        InitializeComponent();
    }
}
