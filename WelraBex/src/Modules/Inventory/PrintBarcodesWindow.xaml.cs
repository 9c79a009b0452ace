/*
 * Hosts the barcode printing dialog; given a view model, it hands it to the base window and binds
 * it as data context before loading the XAML.
 */
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Common;

namespace WelraBex.Modules.Inventory
{
    public partial class PrintBarcodesWindow : CogBaseWindow
    {
        public PrintBarcodesWindow(PrintBarcodesViewModel vm)
             :base(vm)
        {
            DataContext= vm;
            InitializeComponent();
        }

        public PrintBarcodesWindow()
        {
            InitializeComponent();
        }
    }
}
