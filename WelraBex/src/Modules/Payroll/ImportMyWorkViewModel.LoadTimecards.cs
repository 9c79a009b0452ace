/*
 * Loads the open time cards for the chosen process date. It clears earlier results, then reads the
 * open payroll info records, work orders, accrued payroll links, and that day's time card items
 * with their attachments. Each item gets a display account based on its template type and is
 * validated. Items are then grouped per employee. Imported items are left out of the list but
 * still count toward the employee's hours, and daily-hours checks add warnings before the list is
 * sorted. Each exit path hides the busy indicator.
 */
using CogUiFramework;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.Accounting;
using Syncfusion.Data.Extensions;
using System.Net.Http;
using System.Text.Json;
using Syncfusion.XlsIO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class ImportMyWorkViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Whenever user select open timecardDate get list of timecards.
    /// </summary>
    public async Task LoadTimecards()
    {
        DateTime localDate = ProcessDate ?? DateTime.Now;

        ShowBusy("Loading Timecard Information");
        (WpfWindow as ImportMyWorkWindow)?.dataGrid.ClearFilters();

        PayrollInfos?.Clear();
        EmpTimeCardList.Clear();
        // A MinValue date stops here, after the grids are cleared, before any database call.
        if (localDate.Equals(DateTime.MinValue))
        {
            HideBusy(false);
            return;
        }

        SelectedPri = null;
        PayrollInfos = await CogMsdbHelpers.GetOpenPrInfoList(WahooConnection, localDate.Date);

        // With no open payroll info for the date, the date is reset and the time card rows are
        // emptied, so the window shows nothing stale.
        if (PayrollInfos.Count == 0)
        {
            _ = WpfMessageBox.Show(WpfWindow, "There are no open payroll info records that have the requested date",
                "No Payroll Info");
            ProcessDate = null;
            EmpTimeCards.Rows.Clear();
            HideBusy(false);
            return;
        }

        try
        {
            // The first open payroll info record is selected by default.
            SelectedPri = PayrollInfos.FirstOrDefault();
            WorkOrderTable = await TCEquipmentRepository.GetAllWorkOrders(WahooConnection);
            WahooTableConfiguration(_accruedPayrollLinks);

            // Each fund's accrued payroll link is paired with its GL Acct1, limited to accounts
            // whose Acct2 is null. An empty string is used when no such account exists.
            await _accruedPayrollLinks.PrepareWahooQueryAndReadResults(
                "select AccruedPayrollLink as AccrudePayrollLink, ISNULL((select Acct1 From GLAccts where AutoIncrementID = AccountLink and Acct2 is null),'') as Acct1 from Funds where AccruedPayrollLink is not null");
            _accruedPayrollLinks.Rows.SuppressChangeNotifications = false;

            // The same date is passed as start and end, so only that single day's time cards are
            // read.
            var (timeCardItemTable, tci_attachment) = await TimecardRepository.GetAllTimecards(localDate, localDate, WahooConnection, _tcRepoData);

            EmpTimeCards = timeCardItemTable;
            _empTciAttachments = tci_attachment;

            //If there are no timecards to display, then this means that we should do 
            //nothing else and hide the busy indicator
            if (EmpTimeCards.Rows.Count == 0)
            {
                HideBusy(false);
                return;
            }

            foreach (var card in EmpTimeCards.Rows)
            {
                card.SetTextBox();

                card.ResetAmount();

                // Pay items take the account of the template matched by RefData1. Equipment and
                // Ecocash items look up an account by code and then keep it only if it appears in
                // their allowed account list. Job items use the work order's equipment number.
                // Inventory items use the record's credit account, filtered by the allowed
                // inventory accounts. Any other template type keeps its account and
                // IsRegularPayrollType unchanged.
                switch ((TemplateTypes)card.EntryType)
                {
                    case TemplateTypes.Pay:
                    {
                        card.IsRegularPayrollType = true;
                        var tci = TcTemplatesTable.Rows.FirstOrDefault(fd =>
                            fd.Id == card.RefData1);
                        if (tci != null)
                        {
                            card.DisplayAccount =
                                _glAcctsData
                                    ?.GetGlAcctsFromId(tci.AccountID);
                        }
                        break;
                    }
                    case TemplateTypes.Equipment:
                        card.IsRegularPayrollType = true;
                        card.DisplayAccount = _glAcctsData
                            ?.GetAccountFromContent("DEE",
                                card.DirectEquipmentRecord?.Code);
                        // This second lookup replaces the account with the matching entry from
                        // DirectEquipmentAccounts. It becomes null when the account is not in that
                        // list or was not found.
                        card.DisplayAccount = DirectEquipmentAccounts.FirstOrDefault(fd =>
                            fd?.AutoIncrementID == card.DisplayAccount?.AutoIncrementID);
                        break;
                    case TemplateTypes.Ecocash:
                        card.DisplayAccount = _glAcctsData
                            ?.GetAccountFromContent("ECO",
                                card.DirectEquipmentRecord?.Code);
                        card.DisplayAccount = EcoAccounts.FirstOrDefault(fd =>
                            fd?.AutoIncrementID == card.DisplayAccount?.AutoIncrementID);
                        card.IsRegularPayrollType = true;
                        break;
                    case TemplateTypes.Job:
                        card.SelectedWorkOrder = WorkOrderTable.Rows.FirstOrDefault(fd =>
                            fd.WONbr == card.RefData1);
                        card.DisplayAccount = _glAcctsData
                            ?.GetAccountFromContent("DEE",
                                card.SelectedWorkOrder?.EquNbr);
                        card.IsRegularPayrollType = true;
                        break;
                    case TemplateTypes.Inventory:
                        card.DisplayAccount = _glAcctsData
                            ?.GetGlAcctsFromId(card.DirectInventoryRecord?.CreditAcctId);
                        card.DisplayAccount = DirectInventoryAccounts.FirstOrDefault(fd =>
                            fd?.AutoIncrementID == card.DisplayAccount?.AutoIncrementID);
                        card.IsRegularPayrollType = true;
                        break;
                }

                // Validation runs on every item before grouping, so the warnings added below are
                // appended to the ones it produces.
                await ValidateTimecardItem(card);
            }

            //Grouping of employees per timecard.
            var group = (from timecardItems in EmpTimeCards.Rows
                         group timecardItems by timecardItems.EmpId).ToList();

            foreach (var employeeItems in group)
            {
                var emp_TimeCardList = new EmployeeTimeCardList()
                {
                    TimeCardItems = []
                };
                var hasImportedOrApproved = false;
                var sumhours = 0M;
                foreach (var item in employeeItems)
                {
                    // Imported items mark the employee and add to the hour total, but they are not
                    // shown in the list.
                    if (item.ImportedDate != null)
                    {
                        hasImportedOrApproved = true;
                        sumhours += item.Hours ?? 0;
                    }
                    else
                    {
                        // An approved but not yet imported item also qualifies the employee for
                        // display.
                        if (item.ApprovedDate != null && !hasImportedOrApproved)
                            hasImportedOrApproved = true;
                        if (item.Employee?.ActiveStatus == "I")
                        {
                            MessageInfo msgInfo = new("Employee is inactive ",
                                        item.TimeCardItemId, MessageInfo.MessageCode.MessageCode601);
                            item.NewWarning(msgInfo);
                        }
                        sumhours += item.Hours ?? 0;
                        emp_TimeCardList.TimeCardItems.Add(item);
                    }
                }
                // An employee is listed only if at least one item is imported or approved and at
                // least one item is not yet imported. For example, an employee whose items are all
                // imported is skipped.
                if (hasImportedOrApproved && emp_TimeCardList.TimeCardItems.Count > 0)
                {
                    emp_TimeCardList.EmpNbr = emp_TimeCardList.TimeCardItems[0].Employee?.EmpNbr;
                    emp_TimeCardList.Name = emp_TimeCardList.TimeCardItems[0].Employee?.FullName;
                    // Falls back to -1 when the first item has no Employee.
                    emp_TimeCardList.EmpId = emp_TimeCardList.TimeCardItems[0].Employee?.PrFileId ?? -1;
                    emp_TimeCardList.HoursperDay = emp_TimeCardList.TimeCardItems[0].Employee?.HoursPerDay ?? 0;
                    // The total includes imported items. For example, with HoursPerDay 8, a total
                    // of 6 adds the missing-hours warning, 9 adds the too-many-hours warning, and
                    // exactly 8 adds neither. Either warning goes on the first displayed item.
                    if (sumhours < emp_TimeCardList.HoursperDay)
                    {
                        var firstItem = emp_TimeCardList.TimeCardItems[0];
                        MessageInfo msgInfo = new("Missing timecard hours ",
                              firstItem.TimeCardItemId, MessageInfo.MessageCode.MessageCode102);
                        firstItem.NewWarning(msgInfo);
                    }
                    if (sumhours > emp_TimeCardList.HoursperDay)
                    {
                        var firstItem = emp_TimeCardList.TimeCardItems[0];
                        MessageInfo msgInfo = new("Entered hours are more than hours per day ",
                        firstItem.TimeCardItemId, MessageInfo.MessageCode.MessageCode102);
                        firstItem.NewWarning(msgInfo);
                    }
                    EmpTimeCardList.Add(emp_TimeCardList);
                }
            }
            //Sorting Employee by EmpNbr or Employee Number.
            EmpTimeCardList.Sort(st => st, new EmployeeNumberCompare());
        }
        catch (Exception e)
        {
            // The indicator is hidden before the error box opens. The same is done again at the
            // end of the method, since execution continues there after the catch.
            HideBusy(true);
            _logger?.LogError(e, $"There was an issue with loading the timecards on the " +
                                $"date: {localDate}.");
            WpfMessageBox.Show(WpfWindow,
                $"There was an issue with loading the timecards on the date: {localDate}. Please try again.",
                "Loading Error", messageBoxImage: MessageBoxImage.Error, exception: e);
        }

        // Reached after success or after an exception. The early returns inside the try hid the
        // indicator themselves with false and never get here.
        HideBusy(true);
    }
}
