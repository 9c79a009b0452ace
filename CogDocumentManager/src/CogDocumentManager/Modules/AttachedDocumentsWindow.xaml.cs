
/*
 * Code-behind for a window that lists attached documents and forwards grid and tab events to its
 * view model. Clicking a column header turns the column into a numeric sort index and mirrors it
 * into the view model's sort flags. Double-clicking a document row runs the view command, and
 * dropped files go to the view model. The drag-over check refuses any drag that carries a non-PDF
 * file. When the parameterless constructor is used, the view model stays null and every handler
 * does nothing.
 */
namespace CogDocumentManager.Modules;
using System.IO;
using System.Windows;

public partial class AttachedDocumentsWindow
{
    /// <summary>
    /// Holds the same instance as DataContext; stays null unless the view-model constructor is
    /// used.
    /// </summary>
    private AttachedDocumentsViewModel? _viewModel;

    public AttachedDocumentsWindow(AttachedDocumentsViewModel vm) : base(vm)
    {
        // DataContext is assigned before InitializeComponent, so XAML bindings resolve against the
        // view model as soon as they load.
        DataContext = vm;
        _viewModel = vm;

        InitializeComponent();
    }

    public AttachedDocumentsWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        // Disposes the grid before the base close handling runs.
        DocumentsDatagrid.Dispose();
        base.OnClosed(e);
    }

    private void DocumentsDatagrid_SortColumnsChanged(object sender, Syncfusion.UI.Xaml.Grid.GridSortColumnsChangedEventArgs e)
    {
        if (_viewModel == null) return;

        // Only the first added column is used; a change that only removes sorting has no added
        // items and is ignored.
        var sortColumn = e.AddedItems.FirstOrDefault();
        if (sortColumn == null) return;

        var isAscending = sortColumn.SortDirection == System.ComponentModel.ListSortDirection.Ascending;
        // sortBy is both the SortDocuments argument and the SortOptions index; for example
        // "CategoryName" gives 1, so SortOptions[1] becomes true and the others false.
        int sortBy;
        if (sortColumn.ColumnName.Equals("LinkDescription", StringComparison.OrdinalIgnoreCase))
        {
            sortBy = 0;
        }
        else if (sortColumn.ColumnName.Equals("CategoryName", StringComparison.OrdinalIgnoreCase))
        {
            sortBy = 1;
        }
        else if (sortColumn.ColumnName.Equals("LinkDate", StringComparison.OrdinalIgnoreCase))
        {
            sortBy = 2;
        }
        else
        {
            return; // Unsupported column
        }

        try
        {
            _viewModel.SortDocuments(sortBy, isAscending, false);
            // Leaves exactly one flag set, the one matching the sorted column.
            for (var i = 0; i < _viewModel.SortOptions.Count; i++)
            {
                if (i != sortBy)
                {
                    _viewModel.SortOptions[i] = false;
                }
                else
                {
                    _viewModel.SortOptions[i] = true;
                }
            }
            // Runs only after SortDocuments returns; if it throws, the flags and direction keep
            // their old values and an error box appears.
            _viewModel.IsSortAscending = isAscending;
        }
        catch (Exception ex)
        {
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this,
                "An error occurred while sorting documents. Please try again.", "Sort Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
        }
    }

    private void DocumentsDatagrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // CurrentItem can be null or some other type, so the command receives only document rows.
        if (DocumentsDatagrid.CurrentItem is not DisplayDocumentLink) return;
        _viewModel?.ViewSingleDocumentCommand.Execute(DocumentsDatagrid.CurrentItem);
    }

    private void TabControlExt_Drop(object sender, DragEventArgs e)
    {
        try
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // A null cast result becomes an empty array, so AddDroppedFiles never receives
                // null.
                var files = (string[])e.Data.GetData(DataFormats.FileDrop) ?? Array.Empty<string>();
                _viewModel?.AddDroppedFiles(files);
            }
        }
        catch (Exception exception)
        {
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this,
                "An error occurred while adding files. Please try again.", "Add Files Error",
                MessageBoxButton.OK, MessageBoxImage.Error, ex: exception);
        }
    }

    private void TabControlExt_DragOver(object sender, DragEventArgs e)
    {
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            var files = (string[])e.Data.GetData(DataFormats.FileDrop) ?? Array.Empty<string>();
            foreach (var file in files)
            {
                // The check is case-insensitive: "a.PDF" passes, while one "b.docx" rejects the
                // whole drag. Drop itself does not recheck extensions.
                if (!Path.GetExtension(file).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    // Disable the drop operation
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    break;
                }
            }
        }
    }
}
