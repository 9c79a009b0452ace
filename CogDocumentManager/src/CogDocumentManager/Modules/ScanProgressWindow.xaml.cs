/*
 * Progress window shared by ScanViewModel and AttachedDocumentsViewModel. When it loads, it starts
 * the scan through whichever one is its DataContext. The cancel button sets that view model's
 * progress text and runs its cancel command, passing the window itself as the parameter.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System.Windows;

namespace CogDocumentManager.Modules;

/// <summary>
/// Interaction logic for ScanProgressWindow.xaml
/// </summary>
public partial class ScanProgressWindow : CogBaseWindow
{
    /// <summary>
    /// DataContext is not set here. If the caller assigns neither view model type before Loaded, no
    /// scan starts.
    /// </summary>
    public ScanProgressWindow() : base(null)
    {
        InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        if (DataContext is ScanViewModel vm)
        {
            vm.DoScanCommand?.Execute(this);
            return;
        }

        if (DataContext is AttachedDocumentsViewModel adVm)
        {
            adVm.DoScanCommand?.Execute(this);
        }
    }

    private void CancelBtn_Click(object sender, RoutedEventArgs e)
    {
        // ScanViewModel is checked first, and the return skips the second check.
        if (DataContext is ScanViewModel vm)
        {
            vm.ProgressMsg = "Canceling Scan";
            vm.DoScanCancelCommand?.Execute(this);
            return;
        }

        if (DataContext is AttachedDocumentsViewModel avm)
        {
            avm.ProgressMsg = "Canceling Scan";
            avm.DoScanCancelCommand?.Execute(this);
        }
    }
}
