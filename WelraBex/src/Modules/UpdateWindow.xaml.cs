/*
 * Shows the updater window and makes it the application's main window, closing whichever window
 * held that role before, with or without an updater view model as its data context.
 */
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase;
using Galteza.Data;
using WelraBex.Common;
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules;

/// <summary>
/// Interaction logic for UpdateWindow.xaml
/// </summary>
public partial class UpdateWindow : CogBaseWindow
{
    public UpdateWindow(UpdaterViewModel vm) : base(vm)
    {
        DataContext = vm;

        var oldMainWindow = Application.Current.MainWindow;
        // The role moves first, so closing the old window cannot end the app when ShutdownMode is
        // OnMainWindowClose.
        Application.Current.MainWindow = this;
        oldMainWindow?.Close();
        InitializeComponent();
    }

    public UpdateWindow()
    {
        var oldMainWindow = Application.Current.MainWindow;
        Application.Current.MainWindow = this;
        oldMainWindow?.Close();
        InitializeComponent();
    }
}
