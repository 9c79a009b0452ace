/*
 * Code-behind for the inventory window. The view-model constructor sets DataContext and keeps the
 * view model in InvViewModel before InitializeComponent builds the XAML. OnClosed disposes both
 * data grids before handing off to the base close handling.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using Galteza.Data.Tables;
using System;
using System.Windows;

namespace WelraBex.Modules.Inventory
{
    /// <summary>
    /// Interaction logic for InventoryWindow.xaml
    /// </summary>
    public partial class InventoryWindow : CogBaseWindow
    {
        protected InventoryViewModel InvViewModel;

        public InventoryWindow(InventoryViewModel vm) : base(vm)
        {
            DataContext = vm;
            this.InvViewModel = vm;

            InitializeComponent();
        }
        public InventoryWindow()
        {
            InitializeComponent();
        }
        protected override void OnClosed(EventArgs e)
        {
            MainDataGrid.Dispose();
            HistoryDataGrid.Dispose();

            base.OnClosed(e);
        }
    }
}
