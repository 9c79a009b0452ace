/*
 * Shows, for one payroll, the rows returned by the VerifyPRCalcDeductions stored procedure as
 * PrCalcDeductions records. On load, the table is configured, a busy indicator is shown and the
 * result set is read into SourceTable. The Done command closes the window. A failure is logged and
 * shown in a message box, and the busy indicator is hidden whether loading succeeds or fails.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class VerifyPrCalcDeductionsViewModel : GaltezaBaseViewModel
{
	private readonly ILogger<VerifyPrCalcDeductionsViewModel>? _logger;

	public WahooTable<PrCalcDeductions> SourceTable { get; } = new();

	public VerifyPrCalcDeductionsViewModel()
	{
	}

	public VerifyPrCalcDeductionsViewModel(ILogger<VerifyPrCalcDeductionsViewModel> logger) : this()
	{
		_logger = logger;
	}

	[RelayCommand]
	private void Done()
	{
		WpfWindow.Close();
	}

	public override async Task OnLoadedAsync(object? passed)
	{
		try
		{
			await base.OnLoadedAsync(passed);
			WahooTableConfiguration(SourceTable);
			ShowBusy("Verifying PRCalc Deductions...");
			SourceTable.Rows.SuppressChangeNotifications = true;
			// The passed value becomes the @PayrollID text, with each single quote doubled so it
			// reads as a literal quote inside the SQL string. A null value gives an empty ID.
			await SourceTable.PrepareWahooQueryAndReadResults("EXEC [dbo].VerifyPRCalcDeductions @PayrollID = '" + passed?.ToString()?.Replace("'", "''") + "'", 0);
			SourceTable.Rows.SuppressChangeNotifications = false;
		}
		catch (Exception exception)
		{
			_logger?.LogError(exception, "Unable to load Verify Prcalc Deductions."); WpfMessageBox.Show(WpfWindow, "Unable to load Verify Prcalc Deductions.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, exception);
			return;
		}
		finally
		{
			HideBusy(false);
		}
	}
}
