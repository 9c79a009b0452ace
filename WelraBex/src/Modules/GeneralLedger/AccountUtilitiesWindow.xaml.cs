/*
 * Hosts the account utilities view; the view-model constructor sets DataContext before
 * InitializeComponent, while the parameterless one leaves it unset.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class AccountUtilitiesWindow : CogBaseWindow
    {
        public AccountUtilitiesWindow(AccountUtilitiesViewModel vm) : base(vm)
        {
            DataContext = vm;

            InitializeComponent();
        }

        public AccountUtilitiesWindow()
        {
            InitializeComponent();
        }
    }
}
