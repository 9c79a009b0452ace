/*
 * Backs a maintenance screen over PrFile records. It holds related bank, benefit, deduction, type
 * lookup and history tables, plus bindable selection, paging, date-range and adjustment-entry
 * state generated by the toolkit's ObservableProperty attribute. The parameterless constructor
 * sets filtering from the user setting and adds one custom toolbar button wired to
 * EmpMaintCommand. The logging constructor chains to it first, so both construction paths get that
 * button. EmpMaint checks the CanOpenEmpMaint flag and that a record is selected, then opens the
 * employee window for that record's EmpNbr, reporting any failure through the logger and a message
 * box.
 */
using WelraBex.Common;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Tables;
using WelraBex.Modules.HumanResources;
using System;
using WahooORM;
using WelraBex.Modules.Accounting;

namespace WelraBex.Modules.Payroll;

public partial class EmpCompPackageViewModel : CogMaintBaseViewModel<PrFile>
{
	private PrFile _holdPreviousRecord;
	private int? _holdPreviousSelectedId;
	private readonly ILogger<EmpCompPackageViewModel> _logger;
	private readonly MaintToolbarButton _empMaintButton;

	public EmpCompPackageViewModel(ILogger<EmpCompPackageViewModel> logger)
		: this()
	{
		// Assigned only here, so a view model built with the parameterless constructor keeps a
		// null logger, which the catch block allows for by calling it through ?.
		_logger = logger;
	}

	public WahooTable<BnkTypes> BankTypesTable { get; } = new();
	public WahooTable<BenefitTypes> BenefitTypesTable { get; } = new();
	public WahooTable<DedTypes> DedTypesTable { get; } = new();

	public WahooTable<PrFile> PrFileTable { get; } = new();

	/// <summary>
	/// The screen starts on tab index 2 rather than on the first tab.
	/// </summary>
	[ObservableProperty] private int _selectedTab = 2;
	[ObservableProperty] private PrBanks _selectedPrBank;
	[ObservableProperty] private PrBenefits _selectedPrBenefit;
	[ObservableProperty] private PrDeds _selectedPrDed;
	[ObservableProperty] private int? _selectedMode;
	[ObservableProperty] private int _selectedBankPage;
	[ObservableProperty] private int _selectedDedPage;
	[ObservableProperty] private bool _isBanksEnabled = true;
	[ObservableProperty] private bool _isBenefitsEnabled = true;
	[ObservableProperty] private bool _isDeductionsEnabled = true;
	/// <summary>
	/// Holds five titles, each null until assigned.
	/// </summary>
	[ObservableProperty] private string[] _paramTitles = new string[5];
	[ObservableProperty] private DateTime? _bankHistStartDate;
	[ObservableProperty] private DateTime? _bankHistEndDate;
	[ObservableProperty] private DateTime? _dedHistStartDate;
	[ObservableProperty] private DateTime? _dedHistEndDate;
	[ObservableProperty] private bool _isAddingBankAdjustment;
	[ObservableProperty] private DateTime? _adjEffDate;
	[ObservableProperty] private decimal? _adjAmount;
	[ObservableProperty] private string _adjNotes;
	[ObservableProperty] private bool _showW4Buttons;
	[ObservableProperty] private bool _showSParams;
	[ObservableProperty] private bool _canOpenEmpMaint;

	public EmpCompPackageViewModel() : base()
	{
		AllowFiltering = true;
		// Filtering is on when the user setting hides inactive items and off when it shows them.
		IsFiltered = !AppSettings.UsrShowInactiveItems;
		// The button starts disabled, and EmpMaintCommand is the command that RelayCommand
		// generates from the EmpMaint method.
		_empMaintButton = new MaintToolbarButton { Icon = System.Windows.Application.Current.Resources["EmployeeMaintIcon"] as System.Windows.Media.ImageSource, Command = EmpMaintCommand, LabelText = "Employee", Enabled = false };
		CustomMaintToolbarButtons = [_empMaintButton];
	}

	public WahooTable<BankHist> BankHistTable { get; } = new();
	public WahooTable<DedHist> DedHistTable { get; } = new();

	private readonly WahooTable<PrBanks> _prBanksTable = new();
	private readonly WahooTable<PrBenefits> _prBenefitsTable = new();
	private readonly WahooTable<PrDeds> _prDedsTable = new();

	[RelayCommand]
	private void EmpMaint()
	{
		try
		{
			// The permission flag is checked before the selection, so a user without permission
			// gets the denial message even when no record is selected.
			if (!CanOpenEmpMaint)
			{
				WpfMessageBox.Show(WpfWindow, "You do not have permission to open Employees." + Environment.NewLine + "Please contact your administrator.", "Permission Denied", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
				return;
			}
			if (CurrentItem == null)
			{
				WpfMessageBox.Show(WpfWindow, "No Employee selected.", "Unable To Load Employees", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
				return;
			}
			// Opens the employee window keyed by the selected record's employee number.
			GaltezaWindowService.CogShowWindow<EmployeeInfoWindow>(null, CurrentItem?.EmpNbr);
		}
		catch (Exception ex)
		{
			// The busy state is cleared first, then the exception is both logged and passed to the
			// message box.
			HideBusy(true);
			_logger?.LogError(ex, "There was an issue loading Employees.");
			WpfMessageBox.Show(WpfWindow, "There was an issue loading Employees.", "Unable To Load Employees", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.None, System.Windows.MessageBoxOptions.None, 0, ex);
		}
	}
}
