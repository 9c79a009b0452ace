/*
 * Equipment window: the view model becomes the data context, a double-tap on a work-order line
 * opens maintenance for that line's work order, and closing the window disposes its eight data
 * grids before base close handling runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;
using CogUiFramework.CogUiBase.CogWindow;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Equipment;

public partial class EquipmentWindow
{
	//--------------------------------------------------------------------------------------------------
	public EquipmentWindow(EquipmentViewModel vm) : base(vm)
	{
		DataContext = vm;
		InitializeComponent();
	}

	//--------------------------------------------------------------------------------------------------
	public EquipmentWindow()
	{
		InitializeComponent();
	}

	//--------------------------------------------------------------------------------------------------------------
	private void WorkOrdersDataGrid_OnCellDoubleTapped(object sender, GridCellDoubleTappedEventArgs e)
	{
		// The tap is ignored unless the data context is an EquipmentViewModel and the tapped row
		// is a WOLines record.
		if (DataContext is EquipmentViewModel vm && e.Record is WOLines woLine)
			vm.ShowWorkOrderMaint(woLine.WONbr);
	}

	//--------------------------------------------------------------------------------------------------
	protected override void OnClosed(EventArgs e)
	{
		// Each grid is disposed explicitly here, so a new grid added to the window needs its own
		// Dispose line in this list.
		MainDataGrid.Dispose();
		SpecsDataGrid.Dispose();
		WoTasksDataGrid.Dispose();
		LaborHistDataGrid.Dispose();
		AdditionalEquDataGrid.Dispose();
		InvHistDataGrid.Dispose();
		OtherHistDataGrid.Dispose();
		EquNotesDataGrid.Dispose();

		base.OnClosed(e);
	}
}
