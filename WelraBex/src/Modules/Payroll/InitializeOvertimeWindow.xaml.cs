/*
 * Code-behind for the initialize-overtime window; the view-model constructor passes the view model
 * to the base and sets it as data context, while the parameterless one only builds the XAML
 * content.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.Windows.Tools.Controls;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// Interaction logic for InitializeOvertimeWindow.xaml
/// </summary>
public partial class InitializeOvertimeWindow
{
    #region Constructors

    public InitializeOvertimeWindow(InitializeOvertimeViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public InitializeOvertimeWindow()
    {
        InitializeComponent();
    }

    #endregion Constructors
}
