/*
 * Hosts the change employee number view, and the view-model constructor makes the passed view
 * model the data context before the components load.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payroll;

public partial class ChangeEmployeeNumberWindow : CogBaseWindow
{
    public ChangeEmployeeNumberWindow(ChangeEmployeeNumberViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public ChangeEmployeeNumberWindow()
    {
        InitializeComponent();
    }
}
