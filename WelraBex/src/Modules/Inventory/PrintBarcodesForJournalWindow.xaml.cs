/*
 * Hosts the barcode label window. The view-model constructor sets the DataContext before building
 * the XAML. On close, it disposes LabelsGrid, the grid whose filters the view model clears and
 * whose rows it selects after each load.
 */
using System.Windows.Markup;
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Common;
using Syncfusion.UI.Xaml.Grid;
using CogUiFramework.CogUiBase;

namespace WelraBex.Modules.Inventory;

/// <summary>
/// Interaction logic for PrintBarcodesForJournalWindow.xaml
/// </summary>
public partial class PrintBarcodesForJournalWindow : CogBaseWindow, IComponentConnector
{
    public PrintBarcodesForJournalWindow(PrintBarcodesForJournalViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    /// <summary>
    /// Initializes the PrintBarcodesForJournalWindow class
    /// </summary>
    public PrintBarcodesForJournalWindow()
    {
        // This constructor sets no DataContext, so bindings stay unresolved until one is assigned.
        InitializeComponent();
    }
    protected override void OnClosed(EventArgs e)
    {
        // The grid is disposed before the base close handling runs.
        LabelsGrid.Dispose();
        base.OnClosed(e);
    }
}
