using System.Windows;
using CogUiFramework.Services;

namespace WelraBex;

/// <summary>
/// Temporary part of App while App.xaml.cs is out of the build (it registers the windows of
/// every module in DI, so it joins once the module folders compile). It carries only the two
/// members the shared code calls. When App.xaml.cs joins the build this file leaves it: App.xaml.cs
/// defines both members itself.
/// </summary>
public partial class App : Application
{
    public static bool SkipCloseConfirmation { get; set; }

    /// <summary>
    /// The container CogUiFramework resolves windows from; App.xaml.cs's own GetIoC returns the
    /// host's provider, which CreateShell also hands to CogApplication.GetIoC.
    /// </summary>
    public static IServiceProvider GetIoC() => CogApplication.GetIoC;
}
