using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.UI.Xaml.Grid;
// Left out of the build with LoadDataForAllTabsAsync below: the namespace exists nowhere.
#if REPEATED_COPY
using WahooORM.Dapper;
#endif

namespace WelraBex.Modules.Payroll;

/// <summary>
/// Provides view model logic for managing employee compensation packages, including
/// loading, selecting, and maintaining payroll records.
/// </summary>
public partial class EmpCompPackageViewModel : CogMaintBaseViewModel<PrFile>
{
    // Left out of the build: overrides a LoadDataForAllTabsAsync the base lacks, with a query and list setters that exist nowhere (RefreshWindowData reloads).
#if REPEATED_COPY
    /// <summary>
    /// Reloads the employee record and every subtable in one query; returns false on any failure so
    /// the caller can treat the load as unsuccessful.
    /// </summary>
    protected override async Task<bool> LoadDataForAllTabsAsync()
    {
        try
        {
            ShowBusy("Refreshing all data tables...");

            int empNum = MaintRecord!.EmployeeNum;

            EmployeePackageQuery query = new EmployeePackageQuery();
            EmployeePackageQueryResults queryResults = await query.RunQueryAsync(new { EmployeeNum = empNum, });

            PrFile = queryResults.EmployeeRecord!;

            // A missing list is replaced with an empty one, so each grid is cleared rather than
            // keeping rows from the previous employee.
            List<PrDeds> dedsList = queryResults.PaycheckDeductionsList??[];
            SetPrDedsObservableList(dedsList);

            List<PrDedsHist> dedsHistList = queryResults.DeductionHistoryList??[];
            SetPrDedsHistObservableList(dedsHistList);

            List<PrBanks> banksList = queryResults.BanksList??[];
            SetPrBanksObservableList(banksList);

            List<PrBanksHist> banksHistList = queryResults.BanksHistList??[];
            SetPrBanksHistObservableList(banksHistList);

            List<PrPayItems> benefitsList = queryResults.BenefitsList??[];
            SetPrPayItemsObservableList(benefitsList);

            // The observable lists now hold new objects, so each selection is re-matched by id; if
            // the row no longer exists the selection becomes null.
            if (SelectedPrDed is not null)
            {
                SelectedPrDed = PrDedsList.FirstOrDefault(prd => prd.PrDedsId == SelectedPrDed.PrDedsId);
            }

            if (SelectedPrBank is not null)
            {
                SelectedPrBank = PrBanksList.FirstOrDefault(prb => prb.PrBanksId == SelectedPrBank.PrBanksId);
            }

            if (SelectedPayItem is not null)
            {
                SelectedPayItem = PrPayItemList.FirstOrDefault(pay => pay.PayItemsId == SelectedPayItem.PayItemsId);
            }

            ShowLength = queryResults.ShowHistory;
            EmpItemTotals = queryResults.EmployeeItemTotals!;

            HideBusy(true);
        }
        catch (Exception ex)
        {
            // Busy state is cleared before the message box so the indicator does not stay up
            // behind the modal dialog.
            HideBusy(true);
            WpfMessageBox.Show($"There was an issue while trying to {ActionMethod} data! {ex.Message}", "Load Data Error!", MessageBoxButton.OK, MessageBoxImage.Error);
            _logger?.LogError(ex, $"There was an issue while trying to load subtable data before the Record loaded from the query {ex.Message}");
            return false;
        }

        return true;
    }
#endif

    public async Task ViewW4Info(string newParameter)
    {
        // Does nothing unless a record is current and the selected deduction has a calculation
        // type, since the form type is chosen from it.
        if (CurrentItem is not null && SelectedPrDed?.DeductionInfo?.CalcType is not null)
        {
            ShowBusy("Viewing W4");

            string w4Type;
            // Calculation type 1 opens the federal form and 3 the state form; every other value is
            // treated as local.
            switch(SelectedPrDed.DeductionInfo.CalcType)
            {
                case DedCalcTypes.dedCalcTypeFed:
                    w4Type = "Federal";
                    break;
                case DedCalcTypes.dedCalcTypeState:
                    w4Type = "State";
                    break;
                default:
                    w4Type = "Local";
                    // A local form needs a W2 tax id on the deduction; without one the user is
                    // warned and no form is loaded.
                    if (string.IsNullOrEmpty(SelectedPrDed.DeductionInfo.W2TaxID))
                    {
                        HideBusy(true);
                        WpfMessageBox.Show(WpfWindow!, $"The Local withholding calculation method must be selected for the deduction before you can view a {w4Type} W4.", "No Calculation Method", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    break;
            }

            // Only the parameter "1" selects the new-form mode; any other value, including null,
            // gives false.
            bool newParam = string.Equals(newParameter, "1", StringComparison.OrdinalIgnoreCase);

            try
            {
                W4TemplateViewModel w4VM = new W4TemplateViewModel() 
                { WahooConnection = WahooConnection, };

                await w4VM.OnLoadedAsync(SelectedPrDed.PrDedsId);

                // This switch must keep the same mapping as the one above so the logged and
                // displayed form type matches the form actually opened.
                switch(SelectedPrDed.DeductionInfo.CalcType)
                {
                    case DedCalcTypes.dedCalcTypeFed:
                        await w4VM.ViewFederalW4InfoAsync(newParam);
                        break;
                    case DedCalcTypes.dedCalcTypeState:
                        await w4VM.ViewStateW4InfoAsync(newParam);
                        break;
                    default:
                        await w4VM.ViewLocalW4InfoAsync(newParam);
                        break;
                }

                HideBusy(true);

                w4VM = null;
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue viewing the current {} W4.", w4Type);
                WpfMessageBox.Show(WpfWindow!, $"There was an issue viewing the current {w4Type} W4.", $"View {w4Type} W4 Error.", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
        }
    }
}
