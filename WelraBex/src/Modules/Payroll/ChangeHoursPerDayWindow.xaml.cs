/*
 * Window code-behind whose view-model constructor hands the model to the base window and sets it
 * as DataContext before loading the XAML.
 */
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payroll;

public partial class ChangeHoursPerDayWindow : CogBaseWindow
{
 public ChangeHoursPerDayWindow(ChangeHoursPerDayViewModel vm) : base(vm)
 {
  DataContext = vm;
  InitializeComponent();
 }
 public ChangeHoursPerDayWindow() { InitializeComponent(); }
}
