/*
 * Hosts a Syncfusion document grid bound to an AttachExistingDocumentsViewModel, and passes the
 * grid's column sorts and double clicks on to that view model. A header sort on one of three known
 * columns becomes a numeric sort option. The view model re-sorts its documents, and its
 * SortOptions flags and direction are updated to match. The grid is disposed when the window
 * closes.
 */
using CogUiFramework;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using Galteza.Data.Tables;
using Galteza.Data.Enums;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace CogDocumentManager.Modules
{
    public partial class AttachExistingDocumentsWindow : CogBaseWindow
    {
        public IList SelectedDocs;

        private AttachExistingDocumentsViewModel _viewModel;

        /// <summary>
        /// The view model is both the data context and the target of the sort and double-click
        /// handlers; the parameterless constructor leaves it null, so those handlers then do
        /// nothing.
        /// </summary>
        public AttachExistingDocumentsWindow(AttachExistingDocumentsViewModel vm) : base(vm)
        {
            DataContext = vm;
            _viewModel = vm;
            InitializeComponent();
        }

        public AttachExistingDocumentsWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            DocumentsDataGrid.Dispose();
            base.OnClosed(e);
        }

        private void DocumentsDatagrid_SortColumnsChanged(object sender, GridSortColumnsChangedEventArgs e)
        {
            if (_viewModel == null) return;

            // Only the first added sort column is used; when none was added the handler returns
            // without sorting.
            var sortDescription = e.AddedItems.FirstOrDefault() as SortColumnDescription;
            if (sortDescription == null) return;

            bool asc = sortDescription.SortDirection == ListSortDirection.Ascending;
            int index;
            // Maps column names, ignoring case, to option indexes 0, 1 and 3; any other column
            // leaves the view model unchanged.
            if (sortDescription.ColumnName.Equals("DisplayName", StringComparison.OrdinalIgnoreCase))
                index = 0;
            else if (sortDescription.ColumnName.Equals("FileDate", StringComparison.OrdinalIgnoreCase))
                index = 1;
            else if (sortDescription.ColumnName.Equals("ConvertedFileSize", StringComparison.OrdinalIgnoreCase))
                index = 3;
            else
                return;

            _viewModel.SortDocuments(index, asc, false);
            // Sets the chosen index true and every other flag false, e.g. a FileDate sort gives
            // false, true, false, and so on.
            for (var i = 0; i < _viewModel.SortOptions.Count; i++)
            {
                _viewModel.SortOptions[i] = (i == index);
            }
            _viewModel.IsSortAscending = asc;
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel?.ViewSelectedDocumentsCommand.Execute(null);
        }
    }
}
