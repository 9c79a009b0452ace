/*
 * Hosts the accounts grid window bound to AccountsViewModel; when the window closes, MainDataGrid
 * is disposed first and then the base close handling runs, so cleanup happens on every close.
 */
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Controls;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Controls.Input;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class AccountsWindow : CogBaseWindow
    {
        public AccountsWindow(AccountsViewModel vm) : base(vm)
        {
            DataContext = vm;


            InitializeComponent();
        }

        public AccountsWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            MainDataGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
