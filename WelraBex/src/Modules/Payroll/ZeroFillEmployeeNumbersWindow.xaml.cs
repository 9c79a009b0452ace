/*
 * Hosts the zero-fill view model: the injected constructor hands it to the base window and binds
 * it as DataContext, while the parameterless one only builds the XAML.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System.Windows;

namespace WelraBex.Modules.Payroll
{
    /// <summary>
    /// Interaction logic for ZeroFillEmployeeNumbersWindow.xaml
    /// </summary>
    public partial class ZeroFillEmployeeNumbersWindow : CogBaseWindow
    {
        public ZeroFillEmployeeNumbersWindow(ZeroFillEmployeeNumbersViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }
        public ZeroFillEmployeeNumbersWindow()
        {
            InitializeComponent();
        }
    }
}
