using CogUiFramework.CogUiBase.CogWindow;
using Galteza.Data.Tables;
using Syncfusion.UI.Xaml.Grid;
using System.Windows;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// Interaction logic for ThirdPartySickPayWindow.xaml
/// This code allows the grid on the ThirdPartySickPayWindow to allow new records
/// </summary>
public partial class ThirdPartySickPayWindow : CogBaseWindow
{
	#region Declarations

	protected readonly ThirdPartySickPayViewModel SickPayViewModel;

	#endregion

	#region Public Constructor

	/// <summary>
	/// Constructor to allow for the binding of the view to the view model.
	/// </summary>
	/// <param name="vm"></param>
	public ThirdPartySickPayWindow(ThirdPartySickPayViewModel vm) : base(vm)
	{
		DataContext = vm;
		SickPayViewModel = vm;
		InitializeComponent();
	}

	public ThirdPartySickPayWindow()
	{
		InitializeComponent();
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Async void event handler, so every failure must be caught here or it would escape to the
	/// dispatcher.
	/// </summary>
	private async void Thirdpartypaytransgrid_CurrentCellValidated(object? sender, CurrentCellValidatedEventArgs e)
	{
		if (e.OriginalSender is not SfDataGrid grid ||
		    e.RowData is not PRThirdPartyPay record ||
		    SickPayViewModel == null) return;

		try
		{
			// commit the changes
			if (grid.View.IsEditingItem)
				await SickPayViewModel.PrThirdPartyPayTable.UpdateAsync(record);
		}
		catch (Exception exception)
		{
			CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this,
				"There was an issue with saving the changes made to the third party pay transactions for the selected employee.",
				"Error saving changes", MessageBoxButton.OK, MessageBoxImage.Error, ex: exception);
			// The error is shown first, then logged through the view model, which owns the logger.
			SickPayViewModel.LogException(exception, "There was an issue with saving the changes made to the third party pay transactions for the selected employee.");
		}
	}
	#endregion

	protected override void OnClosed(EventArgs e)
	{
		// Both grids are disposed before the base close runs.
		employeeDataGrid.Dispose();
		Thirdpartypaytransgrid.Dispose();
		base.OnClosed(e);
	}
}
