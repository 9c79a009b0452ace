/*
 * Code-behind for a financial edit window that passes grid selection changes, category and tab
 * changes, and finished cell edits on to a FinancialEditViewModel, blocks typed text that would
 * not parse as a decimal, and disposes its grids on close. The view model comes in through the
 * constructor. With the parameterless constructor it stays null, and each forwarding handler then
 * does nothing because of the null-conditional calls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CogUiFramework.CogUiBase;
using Galteza.Data.Tables;
using WelraBex.Modules.GeneralLedger;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class FinancialEditWindow : CogUiFramework.CogUiBase.CogWindow.CogBaseWindow
    {
        public decimal CurrentValue { get; set; }

        protected readonly FinancialEditViewModel FinancialEditVm;

        /// <summary>
        /// DataContext is set before InitializeComponent, so bindings created while the XAML loads
        /// already resolve against vm.
        /// </summary>
        public FinancialEditWindow(FinancialEditViewModel vm):base(vm)
        {
            DataContext = vm;
            FinancialEditVm = vm;
            InitializeComponent();
        }

        public FinancialEditWindow()
        {
            InitializeComponent();
        }

        private void budgetgrid_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            FinancialEditVm?.SelectionChanged(sender,e);
        }

        private void SfTextBoxExt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // These two characters skip the parse check below. A lone "-" would not parse as a
            // decimal and would otherwise be blocked.
            if (string.Equals(e.Text, "*", StringComparison.OrdinalIgnoreCase)||(string.Equals(e.Text, "-", StringComparison.OrdinalIgnoreCase)))
            {
                e.Handled = false;
                return; // allow anything if the budget amount is the complement
            }

            if (sender is not Syncfusion.Windows.Controls.Input.SfTextBoxExt inputBox)
            {
                e.Handled = false;
                return;
            }

            // PreviewTextInput fires BEFORE the character inserts into Text, so simulate it
            var simulatedText = inputBox.Text.Insert(inputBox.SelectionStart, e.Text);

            // The input is rejected when the simulated text fails to parse. For example, with Text
            // "12" and the caret at 2, typing "a" gives "12a" and is blocked, while typing "5"
            // gives "125" and is let through.
            e.Handled = !decimal.TryParse(simulatedText, out _);
        }

        private void glacctcategoreis_SelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FinancialEditVm?.ResetLineitem();
        }

        private void budgettabs_SelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FinancialEditVm?.ResetButtonText();
        }

        private void Budgetgrid_OnCurrentCellEndEdit(object sender, CurrentCellEndEditEventArgs e)
        {
            if (sender is not SfDataGrid sfDataGrid||sfDataGrid.CurrentCellInfo==null)
            {
                return;
            }

            var mappingName = sfDataGrid.CurrentCellInfo.Column.MappingName;
            // RowIndex is offset by one to index Records. The as-cast gives null for a row whose
            // data is not a Budget, and that null goes on to CellEndEdit.
            var trans = sfDataGrid.View.Records[e.RowColumnIndex.RowIndex-1].Data as Budget;
            FinancialEditVm?.CellEndEdit(mappingName, trans);

        }

        protected override void OnClosed(EventArgs e)
        {
           
            // Each grid is disposed before base.OnClosed runs.
            revenuegrid.Dispose();
            expensegrid.Dispose();
            adjustmentgrid.Dispose();
            assetgrid.Dispose();
            assetlinegrid.Dispose();
            equitygrid.Dispose();
            equitylinegrid.Dispose();
            liabilitesgrid.Dispose();
            liabiliteslinegrid.Dispose();

            base.OnClosed(e);
        }
    }
}
