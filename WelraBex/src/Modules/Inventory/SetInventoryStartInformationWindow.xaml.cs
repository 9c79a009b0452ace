/*
 * Hosts SetInventoryStartInformationViewModel. The view-model constructor hands the view model to
 * the base window and sets it as DataContext before InitializeComponent, so bindings resolve as
 * the XAML loads.
 */
using System.CodeDom.Compiler;
using System.Runtime.ConstrainedExecution;
using System.Windows;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Inventory
{
    /// <summary>
    /// Interaction logic for SetInventoryStartInformationWindow.xaml
    /// </summary>
    public partial class SetInventoryStartInformationWindow : CogBaseWindow
    {
        public SetInventoryStartInformationWindow(SetInventoryStartInformationViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }
        /// <summary>
        /// Parameterless constructor; it sets no DataContext.
        /// </summary>
        public SetInventoryStartInformationWindow()
        {
            InitializeComponent();
        }
    }
}
