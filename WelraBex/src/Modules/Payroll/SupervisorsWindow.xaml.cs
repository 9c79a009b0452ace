/*
 * Code-behind for the supervisors window bound to SupervisorsViewModel, which disposes the
 * supervisor and employee grids when the window closes.
 */
using System;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;


namespace WelraBex.Modules.Payroll
{
	public partial class SupervisorsWindow
	{
		public SupervisorsWindow(SupervisorsViewModel vm) : base(vm)
		{
			DataContext = vm;
			InitializeComponent();
		}

		public SupervisorsWindow()
		{
			InitializeComponent();
		}

		protected override void OnClosed(EventArgs e)
		{
			SupervisorDataGrid.Dispose();
			EmployeeDataGrid.Dispose();
			base.OnClosed(e);
			
		}
	}
}
