/*
 * Loads everything the quarterly tax forms screen needs: the year-and-quarter choices found in
 * deduction history, all employees, their deductions and the deduction types. It then links each
 * deduction to its type and each employee to their own deductions in memory. It preselects the
 * newest quarter and reads the MI form settings from the global ini file. A busy indicator covers
 * the load, and any failure is logged and shown in a message box rather than thrown. Closing
 * removes the property-change handler only when the base class allows the close.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using WelraBex.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class QuarterlyTaxFormsViewModel : GaltezaBaseViewModel
{
	public override async Task OnLoadedAsync(object? passed)
	{
		try
		{
			await base.OnLoadedAsync(passed!);
			// Detached again in OnClosingAsync once closing is allowed, so each load must be
			// paired with that close.
			PropertyChanged += QuarterlyTaxFormsViewModel_PropertyChanged;
			WahooTableConfiguration(_calculatedQtrRecordsTable);
			WahooTableConfiguration(_employees);
			WahooTableConfiguration(_employeeDeds);
			WahooTableConfiguration(_deductionTypes);
			WahooTableConfiguration(_taxByDayTable);
			WahooTableConfiguration(QuarterlyTaxTable);
			ShowBusy("Loading payroll tax information");
			RefreshUserSecurityRights(MenuId.QuarterlyTaxForms);
			QtrYearList = new WahooTable<QuarterlyTaxYearAndQuarter>();
			WahooTableConfiguration(QtrYearList);
			// Change notifications are off while the rows are read, so none are raised per row.
			QtrYearList.Rows.SuppressChangeNotifications = true;
			// Takes effdate years from ten before the current year up to now and sorts the newest
			// first, so Rows[0] is the default selection made below.
			await QtrYearList.PrepareWahooQueryAndReadResults("SELECT distinct YEAR([effdate]) as PrYear , DATEPART(QUARTER,[effdate]) as PrQuarter from (select [effdate] FROM [dedhist] WHERE YEAR([effdate]) >= (YEAR(GETDATE()) - 10) group by [effdate]) paydatetable order by PrYear desc, PrQuarter Desc");
			QtrYearList.Rows.SuppressChangeNotifications = false;
			await _employees.PrepareWahooQueryAndReadResults("SELECT * FROM PRFILE");
			await _employeeDeds.PrepareWahooQueryAndReadResults("SELECT * FROM PRDEDS");
			await _deductionTypes.PrepareWahooQueryAndReadResults("SELECT * FROM DEDTYPES");
			// Associate Deduction Types with Employee Deductions
			foreach (PrDeds empDed in _employeeDeds.Rows)
				empDed.DeductionInfo = _deductionTypes.Rows.FirstOrDefault(wh => wh.DedCode.Equals(empDed.DedCode, StringComparison.CurrentCultureIgnoreCase))!;

			// Load the employee deductions into each employee record.
			foreach (PrFile emp in _employees.Rows)
			{
				// Each employee gets a new table holding only their deductions, matched
				// case-insensitively by employee number; notifications are turned back on after
				// the add.
				emp.PrDedsList = new WahooORM.WahooTable<Galteza.Data.Tables.PrDeds>() { Rows = { SuppressChangeNotifications = true } };
				emp.PrDedsList.Rows.Clear();
				emp.PrDedsList.Rows.AddRange(_employeeDeds.Rows.Where(wh => wh.EmpNbr.Equals(emp.EmpNbr, StringComparison.CurrentCultureIgnoreCase)).ToWahooObservableCollection());
				emp.PrDedsList.Rows.SuppressChangeNotifications = false;
			}

			// Always select the first item in the year and qtr combo box if rows exist
			if (QtrYearList.Rows.Count != 0) SelectedQtrYearToCalculate = QtrYearList.Rows[0];

			// Load MI specific settings/paths from ini file.
			var iniFile = new CogUiFramework.Services.IniFile(GaltezaLocalFilePaths.GlobalSettingsIniFilePath);
			Mi1028Path = iniFile.IniReadValue("USERSETTINGS", "MI1028Path");
			UiaEmployerNumber = iniFile.IniReadValue("USERSETTINGS", "UIAEmployerNumber");
			EmployeeTypesToExclude = iniFile.IniReadValue("USERSETTINGS", "MIWamEmpTypesToExclude");
			SelectedState = "MI";
		}
		catch (Exception ex)
		{
			// The finally block also calls HideBusy, so on failure it runs twice.
			HideBusy();
			_logger?.LogError(ex, "Unable to load Quartely Tax Forms.");
			WpfMessageBox.Show(WpfWindow, "Unable to load Quartely Tax Forms.", "Load Error", ex: ex);
		}
		finally
		{
			HideBusy();
		}
	}

	public override async Task<bool> OnClosingAsync()
	{
		bool result = await base.OnClosingAsync();
		// If the base refuses the close, the window stays open and the handler stays attached.
		if (result)
			PropertyChanged -= QuarterlyTaxFormsViewModel_PropertyChanged;
		return result;
	}
}
