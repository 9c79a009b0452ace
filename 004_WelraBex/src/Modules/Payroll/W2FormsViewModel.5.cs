using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using MimeKit;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WahooORM;


namespace WelraBex.Modules.Payroll;

/// <summary>
/// Provides business logic for managing and processing W-2 forms, including data loading, filtering, calculation, and export/print operations.
/// </summary>
/// <remarks>W2FormsViewModel extends the GaltezaBaseViewModel to offer features such as asynchronous loading of payroll
/// data, filtering and anomaly detection for W-2 records, and integration with IRS eFile. It manages collections of
/// employees, deductions, and W-2 records, supporting operations like year selection, record calculation, anomaly
/// resolution, and document export. It provides event notifications for property changes, making it suitable for
/// use in WPF or similar UI frameworks.</remarks>
public partial class W2FormsViewModel : GaltezaBaseViewModel
{
#region State Setting
    /// <summary>
    /// Appends one RS record to the employee's RW record, as state wages when isState is true,
    /// otherwise as local wages. A null, empty or whitespace-only code adds nothing.
    /// </summary>
    private static void DoStateAndLocal(ref RwRecord rwRec, string code, decimal amount, string? data, decimal amount2, bool isState)
    {
        if (string.IsNullOrEmpty(code?.Trim()))
        {
            return;
        }

        // Maps a two-letter state abbreviation to its two-digit numeric state code; the numbering
        // skips unassigned values such as 03, 07 and 14, so a code cannot be derived from
        // alphabetical position.
        var stateCode = code switch
        {
            "AL" => "01",
            "AK" => "02",
            "AZ" => "04",
            "AR" => "05",
            "CA" => "06",
            "CO" => "08",
            "CT" => "09",
            "DE" => "10",
            "DC" => "11",
            "FL" => "12",
            "GA" => "13",
            "HI" => "15",
            "ID" => "16",
            "IL" => "17",
            "IN" => "18",
            "IA" => "19",
            "KS" => "20",
            "KY" => "21",
            "LA" => "22",
            "ME" => "23",
            "MD" => "24",
            "MA" => "25",
            "MI" => "26",
            "MN" => "27",
            "MS" => "28",
            "MO" => "29",
            "MT" => "30",
            "NE" => "31",
            "NV" => "32",
            "NH" => "33",
            "NJ" => "34",
            "NM" => "35",
            "NY" => "36",
            "NC" => "37",
            "ND" => "38",
            "OH" => "39",
            "OK" => "40",
            "OR" => "41",
            "PA" => "42",
            "RI" => "44",
            "SC" => "45",
            "SD" => "46",
            "TN" => "47",
            "TX" => "48",
            "UT" => "49",
            "VT" => "50",
            "VA" => "51",
            "WA" => "53",
            "WV" => "54",
            "WI" => "55",
            "WY" => "56",
            _ => "  "  // Default case for state without need for state withholding.
        };

        // Copies the employee identity and address from the RW record so each RS record stands on
        // its own; the record starts as a state type and the local branch overrides it.
        var rs = new RsRecord { StateCode = stateCode, SocialSecurityNumber = rwRec.SocialSecurityNumber, EmployeeFirstName = rwRec.EmployeeFirstName, EmployeeMiddleNameOrInitial = rwRec.EmployeeMiddleNameOrInitial, EmployeeLastName = rwRec.EmployeeLastName, Suffix = rwRec.Suffix, LocationAddress = rwRec.LocationAddress, DeliveryAddress = rwRec.DeliveryAddress, City = rwRec.City, StateAbbreviation = rwRec.StateAbbreviation?.ToUpper(), ZipCode = rwRec.ZipCode, ZipCodeExtension = rwRec.ZipCodeExtension, ForeignStateProvince = rwRec.ForeignStateProvince, ForeignPostalCode = rwRec.ForeignPostalCode, CountryCode = rwRec.CountryCode, StateCode1 = null, OtherStateData = null, TaxTypeCode = RsRecord.TaxTypeCodeEnum.State, StateControlNumber = null, SupplementalData1 = null, SupplementalData2 = null };

        if (isState)
        {
            // The state employer account number goes through the same normalisation used for SSNs;
            // a null value stays null.
            rs.StateEmployerAccountNumber = data != null ? data.FixSsn() : null;
            rs.StateTaxableWages = amount;
            rs.StateIncomeTaxWithheld = amount2;
        }
        else
        {
            rs.TaxTypeCode = RsRecord.TaxTypeCodeEnum.C;
            // For local records the raw code passed in is kept as the taxing entity code, and the
            // numeric state code is still set from the same switch.
            rs.TaxingEntityCode = code;
            rs.LocalTaxableWages = amount;
            rs.LocalIncomeTaxWithheld = amount2;
        }

        rwRec.EmployeeRsRecords.Add(rs);
    }
#endregion State Setting

#region Observable Properties
#endregion Observable Properties

    public void ClearAllFilters()
    {
        if (WpfWindow is not W2FormsWindow w2Window)
        {
            return;
        }

        w2Window.W2Grid.ClearFilters();
    }

    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            ShowBusy("Loading payroll information");

            await base.OnLoadedAsync(passed);

            State = "Search";

            RefreshUserSecurityRights(MenuId.QuarterlyW2Forms);

            WahooTableConfiguration(Employees);
            WahooTableConfiguration(DeductionTypes);
            WahooTableConfiguration(W2Records);
            WahooTableConfiguration(EmployeeDeds);
            WahooTableConfiguration(CalculatedW2RecordsTable);
            WahooTableConfiguration(_weeklyEmployeeQopTable);


            using var yearTable = new WahooTable<YearList>();
            WahooTableConfiguration(yearTable);
            // Change notifications are suppressed while rows load so a bound grid is not refreshed
            // once per row.
            yearTable.Rows.SuppressChangeNotifications = true;
            await yearTable.PrepareWahooQueryAndReadResults("SELECT distinct pryear as Year FROM PRW2 union select distinct ISNULL(year(effdate),0) as Year from dedhist", "PRW2");
            yearTable.Rows.SuppressChangeNotifications = false;
            // Years come from saved W-2s and from deduction history effective dates, newest first;
            // a null effective date yields year 0, so 0 can appear in the list.
            W2YearList = new SynchronizedObservableCollection<int>(yearTable.Rows.OrderByDescending(y => y.Year).Select(y => y.Year));

            Employees.Rows.SuppressChangeNotifications = true;
            DeductionTypes.Rows.SuppressChangeNotifications = true;
            EmployeeDeds.Rows.SuppressChangeNotifications = true;

            await Employees.PrepareWahooQueryAndReadResults("SELECT * FROM PRFILE");
            await EmployeeDeds.PrepareWahooQueryAndReadResults("SELECT * FROM PRDEDS");
            await DeductionTypes.PrepareWahooQueryAndReadResults("SELECT * FROM DEDTYPES");
            // PRYEAR=-1 matches no real year, so this loads the table shape with no rows until a
            // tax year is chosen.
            await W2Records.PrepareReadAsync("SELECT * FROM PRW2 where PRYEAR=-1", "PRW2");
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load W2 Forms.");
            WpfMessageBox.Show(WpfWindow, "Unable to load W2 Forms", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            HideBusy(true);
        }
    }

#region Load Data On Tax Year Change
    /// <summary>
    /// Runs on every year change. It loads the tax table for that year, then the saved W-2s, then
    /// the tax data, and only then checks for anomalies, which rely on all three.
    /// </summary>
    async partial void OnSelectedW2YearToCalculateChanged(int value)
    {
        ShowBusy("Loading W2s");

        try
        {
            // The year runs from Jan 1 to Dec 31; the tax table file is chosen by the year-end
            // date, so for 2023 that is 2023-12-31.
            var w2EndDate = new DateTime(value, 12, 31);
            var w2BeginDate = new DateTime(value, 1, 1);
            var fileName = StaticCode.GetTaxTableFileName(w2EndDate);

            // Without a tax table for the year nothing else is loaded; the busy indicator is
            // hidden before the message box so it does not stay over the dialog.
            if (string.IsNullOrEmpty(fileName))
            {
                HideBusy(false);
                WpfMessageBox.Show(WpfWindow, "Unable to load tax table for the selected year.", "Cannot Load Tax Table", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            _iniFile = new IniFile(fileName);

            await CalculatedW2RecordsTable.PrepareWahooQueryAndReadResults("SELECT * from PRW2 where pryear=" + SelectedW2YearToCalculate.ToString());

            _taxData = new();
            await _taxData.LoadTaxData(WahooConnection, w2BeginDate, w2EndDate);

            FindAndSetAnomalies(CalculatedW2RecordsTable, w2EndDate);

            // Grid filters are cleared so records of the newly loaded year are not hidden by
            // filters set on the previous year.
            ClearAllFilters();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue loading the W2s for the selected year.");
            WpfMessageBox.Show(WpfWindow, "There was an issue loading the W2s for the selected year. Please try again.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            HideBusy(false);
        }
    }
#endregion Load Data On Tax Year Change

}
