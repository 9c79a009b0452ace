/*
 * Hosts the 1099 form: it binds the view model, disposes its two data grids when closed, and opens
 * two IRS web pages from buttons.
 */
using System.Diagnostics;
using System.Windows;
using Syncfusion.Windows.Tools.Controls;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payables;

/// <summary>
/// Interaction logic for Form1099Window.xaml
/// </summary>
public partial class Form1099Window : CogBaseWindow
{
    /// <summary>
    /// The view model becomes the DataContext before InitializeComponent, so bindings see it as
    /// soon as the XAML loads.
    /// </summary>
    public Form1099Window(Form1099ViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    /// <summary>
    /// This constructor leaves DataContext unset.
    /// </summary>
    public Form1099Window()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        // Both grids are disposed before the base close handling runs.
        MiscDataGrid.Dispose();
        NecDataGrid.Dispose();
        base.OnClosed(e);
    }

    private void InstructionsBtn_Click(object sender, RoutedEventArgs e)
    {
        // UseShellExecute lets the operating system open the address in the default browser.
        Process.Start(new ProcessStartInfo
                      {
                          FileName = "https://www.irs.gov/instructions/i1099mec/",
                          UseShellExecute = true
                      });
    }

    private void TrainingBtn_Click(object sender, RoutedEventArgs e)
    {
        Process.Start(new ProcessStartInfo
                      {
                          FileName = "https://la.www4.irs.gov/irportal/",
                          UseShellExecute = true
                      });
    }
}
