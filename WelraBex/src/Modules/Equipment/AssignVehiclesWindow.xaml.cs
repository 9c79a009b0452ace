/*
 * Hosts AssignVehiclesViewModel in a window and releases the fleet vehicle grid when the window
 * closes.
 */
using System;
using Syncfusion.SfSkinManager;
using Syncfusion.Windows.Shared;
using CogUiFramework.CogUiBase.CogWindow;
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules.Equipment;
/// <summary>
/// Interaction logic for AssignVehiclesWindow.xaml
/// </summary>
public partial class AssignVehiclesWindow : CogBaseWindow
{
	public AssignVehiclesWindow(AssignVehiclesViewModel vm)
			: base(vm)
	{
		// DataContext is set before InitializeComponent so bindings resolve against the view model
		// as the markup loads.
		DataContext = vm;
		InitializeComponent();
	}

	public AssignVehiclesWindow()
	{
		InitializeComponent();
	}

	protected override void OnClosed(EventArgs e)
	{
		FleetVehiclesGrid.Dispose();
		base.OnClosed(e);
	}
}
