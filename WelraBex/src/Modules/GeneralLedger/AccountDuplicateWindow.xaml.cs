/*
 * Window code-behind that hands its view model to the base window and binds the markup to it.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Windows;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class AccountDuplicateWindow : CogUiFramework.CogUiBase.CogWindow.CogBaseWindow
    {
        public AccountDuplicateWindow(AccountDuplicateViewModel vm) : base(vm)
        {
            // Assigned before InitializeComponent, so bindings resolve against the view model as
            // the markup loads.
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// This overload sets no DataContext, so bindings stay empty until one is assigned.
        /// </summary>
        public AccountDuplicateWindow()
        {
            InitializeComponent();
        }
    }
}
