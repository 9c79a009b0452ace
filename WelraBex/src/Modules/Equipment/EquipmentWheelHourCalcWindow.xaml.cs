/*
 * Wheel-hour calculation window: its view model goes to the base window and becomes the data
 * context before the XAML loads, and Cancel closes the window.
 */
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Equipment;

/// <summary>
/// Interaction logic for EquipmentWheelHourCalcWindow.xaml
/// </summary>
public partial class EquipmentWheelHourCalcWindow : CogBaseWindow
{
	public EquipmentWheelHourCalcWindow(EquipmentWheelHourCalcViewModel vm) : base(vm)
	{
		// Set before InitializeComponent so XAML bindings find the view model as elements are
		// created.
		DataContext = vm;
		InitializeComponent();
	}

	/// <summary>
	/// Leaves DataContext unset, so bindings have no view model unless one is assigned later.
	/// </summary>
	public EquipmentWheelHourCalcWindow()
	{
		InitializeComponent();
	}

	//--------------------------------------------------------------------------------------------------
	private void ButtonCancelClick(object sender, RoutedEventArgs e)
	{
		Close();
	}
}
