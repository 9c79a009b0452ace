/*
 * Code-behind for a corrections window that binds to a HealthcareCorrectionsViewModel and disposes
 * its two Syncfusion grids when the window closes.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WelraBex.Common;
using Syncfusion.XlsIO;
using Syncfusion.UI.Xaml.TreeView;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Dynamic;
using System.Windows;
using Syncfusion.Windows.Shared;
using Galteza.Data;
using Syncfusion.UI.Xaml.Grid.Grouping;

namespace WelraBex.Modules.HumanResources
{
	/// <summary>
	/// Interaction logic for HealthcareCorrectionsWindow.xaml
	/// </summary>
	public partial class HealthcareCorrectionsWindow : CogBaseWindow
	{
		/// <summary>
		/// This constructor leaves DataContext unset.
		/// </summary>
		public HealthcareCorrectionsWindow()
		{
			InitializeComponent();
		}
		/// <summary>
		/// DataContext is assigned before InitializeComponent, so bindings in the XAML resolve
		/// against the view model as the controls load.
		/// </summary>
		public HealthcareCorrectionsWindow(HealthcareCorrectionsViewModel vm) : base(vm)
		{
            DataContext = vm;
            InitializeComponent();
        }
		protected override void OnClosed(EventArgs e)
		{
			// Both grids are disposed before base.OnClosed runs.
			FormRecordsGrid.Dispose();
			CoveredDependentsDataGrid.Dispose();
			base.OnClosed(e);
        }
	}
}
