/*
 * Cancels an unsaved new child row (deduction, bank or benefit) on the selected tab and returns
 * the screen to modify mode. The row is passed to CancelAsync and taken out of the current
 * record's list. The view then goes back to the record saved in _holdPreviousRecord and reselects
 * the row whose id is in _holdPreviousSelectedId. Both held values are cleared after use.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Galteza.Data;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Extensions;
using Syncfusion.Data;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace WelraBex.Modules.Payroll;

public partial class EmpCompPackageViewModel : CogMaintBaseViewModel<PrFile>
{

    [RelayCommand]
    private async Task CancelRecord(Galteza.Data.Tables.PrFile param)
    {
        // A null parameter leaves all state unchanged.
        if (param == null)
        {
            return;
        }

        try
        {
            // Tab 0 is deductions, 1 is banks and 2 is benefits. With any other tab, no row is
            // removed, but the state reset below still runs.
            switch (SelectedTab)
            {
                case 0:
                    if (SelectedPrDed == null)
                    {
                        // Without a selected row there is nothing to cancel, so the hold fields
                        // stay set.
                        return;
                    }
                    CancelAsync(_prDedsTable, SelectedPrDed, WpfWindow, true);
                    // Removing the row from the bound list takes it off the grid.
                    CurrentItem?.DedsList?.Remove(SelectedPrDed);
                    break;
                case 1:
                    if (SelectedPrBank == null)
                    {
                        return;
                    }
                    CancelAsync(_prBanksTable, SelectedPrBank, WpfWindow, true);
                    CurrentItem?.BanksList?.Remove(SelectedPrBank);
                    break;
                case 2:
                    if (SelectedPrBenefit == null)
                    {
                        return;
                    }
                    CancelAsync(_prBenefitsTable, SelectedPrBenefit, WpfWindow, true);
                    CurrentItem?.BenefitsList?.Remove(SelectedPrBenefit);
                    break;
            }

            DataGridEndUpdate();
            OnPropertyChanged(nameof(CanDeleteItem));

            // The held record must be restored before the hold is cleared, or the cancel has
            // nothing to return to.
            await SetCurrentItem(_holdPreviousRecord);
            _holdPreviousRecord = null;
            State = "Modify";
            IsAdding = false;
            IsBanksEnabled = true;
            IsBenefitsEnabled = true;
            IsDeductionsEnabled = true;

            switch (SelectedTab)
            {
                case 0:
                    // If no row matches the held id, or the id is null, the first row is selected.
                    // An empty list gives null.
                    SelectedPrDed = CurrentItem?.DedsList?.FirstOrDefault(fd => fd.PrDedsId == _holdPreviousSelectedId) ?? CurrentItem?.DedsList?.FirstOrDefault();
                    break;
                case 1:
                    SelectedPrBank = CurrentItem?.BanksList?.FirstOrDefault(fd => fd.PrBanksId == _holdPreviousSelectedId) ?? CurrentItem?.BanksList?.FirstOrDefault();
                    break;
                case 2:
                    SelectedPrBenefit = CurrentItem?.BenefitsList?.FirstOrDefault(fd => fd.PRBenefitsId == _holdPreviousSelectedId) ?? CurrentItem?.BenefitsList?.FirstOrDefault();
                    break;
            }

            _holdPreviousSelectedId = null;

            await RefreshWindowData(param);
        }
        catch (Exception ex)
        {
            // The error is logged and shown rather than rethrown, so steps that already ran stay
            // applied.
            _logger?.LogError(ex, "There was an issue with canceling the new item.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue with canceling the new item",
               "Cancel Error", ex: ex);
        }
    }
}
