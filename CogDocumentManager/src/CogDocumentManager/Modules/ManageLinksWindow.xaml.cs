/*
 * Window that shows document links in a Syncfusion grid backed by a ManageLinksViewModel.
 * Double-clicking passes the grid's current item to the view model's OpenDocumentCommand, and
 * closing the window disposes the grid.
 */
using CogUiFramework.CogUiBase;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;

namespace CogDocumentManager.Modules;

/// <summary>
/// Interaction logic for ManageLinksWindow.xaml
/// </summary>
public partial class ManageLinksWindow : CogBaseWindow
{
    private ManageLinksViewModel? _viewModel;

    public ManageLinksWindow(ManageLinksViewModel vm) : base(vm)
    {
        DataContext = vm;
        _viewModel = vm;
        InitializeComponent();
    }

    /// <summary>
    /// This constructor leaves _viewModel null, so double-clicks do nothing.
    /// </summary>
    public ManageLinksWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        DocumentsDataGrid.Dispose();

        base.OnClosed(e);
    }

    private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // CurrentItem can be null if no row is current, and it is passed to the command unchanged.
        _viewModel?.OpenDocumentCommand.Execute(DocumentsDataGrid.CurrentItem);
    }
}
