/*
 * Checks one timecard item before import and rebuilds its error, warning and extra-rate messages
 * from scratch. It looks at the extra rate, the rejection and approval state, the payroll type,
 * each attachment not yet imported, and the reference data for the item's template type, using
 * lookup tables held on the view model. Some checks also write to the item: the work order branch
 * sets SelectedWorkOrder, and the inventory branch can fill in a missing price from on-hand stock.
 * The last two statements set HasErrors and NeedExtraRateAmt from the message lists, so those
 * lists decide the final flags. A second helper releases every journal lock in _lockedJournalList,
 * one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelraBex.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Payroll
{
    public partial class ImportMyWorkViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Runs every check in a fixed order and records each problem on the item through NewError,
        /// NewWarning or NewExtraRateMessage instead of throwing. The only awaited call is the
        /// inventory stock lookup, so an item with no inventory attachments finishes without
        /// leaving the current context.
        /// </summary>
        private async Task ValidateTimecardItem(TimeCardItem tci)
        {
            // The cast drives the template switch further down. The equipment-code lookup inside
            // the attachment loop switches on the raw EntryType number instead.
            var templateType = (TemplateTypes)tci.EntryType;
            // Both lists are cleared so the method can run again on the same item without
            // repeating messages. Because of this, the flags set at the end reflect only the
            // current run.
            tci.ErrorList.Clear();
            tci.ExtraRateList.Clear();

            if (tci.ExtraRate)
            {
                // The extra-rate amount is checked only when the item's pay type is its own
                // payroll type.
                if (tci.PayTypeId == tci.PayrollType?.PRTypesId)
                {
                    // GetValueOrDefault treats a missing amount as zero, so both null and 0 raise
                    // the message.
                    if (tci.ExtraRateAmount.GetValueOrDefault() == 0m)
                    {
                        var mi = new MessageInfo("Extra rate amount not found ",
                            tci.TimeCardItemId, MessageInfo.MessageCode.ExtraRateAmountNotFound);
                        tci.NewExtraRateMessage(mi);
                    }
                }
                else
                {
                    tci.NeedExtraRateAmt = false;
                }
            }

            // A rejected timecard gets only the rejection error. The approval check is skipped
            // even when ApprovedDate is also null.
            if (tci.Rejected)
            {
                var mi = new MessageInfo("Timecard has been rejected ", tci.TimeCardItemId, MessageInfo.MessageCode.TimecardIsRejected);
                tci.NewError(mi);
            }
            else if (tci.ApprovedDate is null)
            {
                var mi = new MessageInfo("Timecard has not been approved ", tci.TimeCardItemId, MessageInfo.MessageCode.TimecardNotApproved);
                tci.NewError(mi);
            }

            // Personal items are checked against PersonalPrTypes in the template switch below.
            // Every other type must have a PayrollType that also appears in PrTypes.
            if (templateType != TemplateTypes.Personal)
            {
                if (tci.PayrollType is null)
                {
                    var mi = new MessageInfo("Payroll Type not found ", tci.TimeCardItemId, MessageInfo.MessageCode.PayrollTypeNotFound);
                    tci.NewError(mi);
                }
                else
                {
                    // If PrTypes itself is null, the null-conditional makes the whole expression
                    // null, so the item gets the error.
                    if (PrTypes?.FirstOrDefault(fd => fd.PRTypesId == tci.PayrollType.PRTypesId) is null)
                    {
                        var mi = new MessageInfo("Pay code does not exist or is personal type ", tci.TimeCardItemId, MessageInfo.MessageCode.PayrollTypeNotFound);
                        tci.NewError(mi);
                    }
                }
            }

            // A null Attachments collection is skipped. Attachments already marked Imported are
            // not checked again.
            if (tci.Attachments is not null)
            {
                foreach (var attachment in tci.Attachments)
                {
                    if (!attachment.Imported)
                    {
                        // Only RefType 2 takes the inventory path. Any other value goes to the
                        // equipment-expense default branch.
                        switch (attachment.RefType)
                        {
                            case 2:
                                //inventory
                                if (attachment.InventoryRecord is null)
                                {
                                    var mi = new MessageInfo("Missing inventory record ", tci.TimeCardItemId, MessageInfo.MessageCode.InventoryNotFound);
                                    tci.NewError(mi);
                                }
                                else
                                {
                                    // This comparison is ordinal and case-sensitive. The fuel and
                                    // other-type test further down ignores case.
                                    if (string.Equals(attachment.InventoryRecord.Type, "F"))
                                    {
                                        if (!tci.IsDirectEquipmentType && !tci.IsWorkOrderType)
                                        {
                                            var mi = new MessageInfo("You can only charge fuel to a direct equipment or work order timecard. ", tci.TimeCardItemId, MessageInfo.MessageCode.FuelNotAllowed);
                                            tci.NewError(mi);
                                        }
                                    }
                                    // A part on a timecard that is neither direct equipment nor
                                    // work order gets a warning through NewWarning, while fuel
                                    // gets an error.
                                    if (string.Equals(attachment.InventoryRecord.Type, "P"))
                                    {
                                        if (!tci.IsDirectEquipmentType && !tci.IsWorkOrderType)
                                        {
                                            var mi = new MessageInfo("You are trying to charge a part to a non direct equipment or work order timecard. ", tci.TimeCardItemId, MessageInfo.MessageCode.FuelNotAllowed);
                                            tci.NewWarning(mi);
                                        }
                                    }
                                    // Fuel or other-type inventory on a direct equipment or work
                                    // order timecard needs an equipment code that has a DFE
                                    // account.
                                    if (tci.IsDirectEquipmentType || tci.IsWorkOrderType)
                                    {
                                        if (string.Equals(attachment.InventoryRecord.Type, "F", StringComparison.OrdinalIgnoreCase) || string.Equals(attachment.InventoryRecord.Type, "O", StringComparison.OrdinalIgnoreCase))
                                        {
                                            // EntryType 2 takes the code from SelectedWorkOrder
                                            // and EntryType 3 from DirectEquipmentRecord; any
                                            // other value gives null. SelectedWorkOrder is
                                            // assigned only later in this method, in the work
                                            // order branch, so here it still holds whatever it had
                                            // before this call.
                                            var code = tci.EntryType switch
                                            {
                                                2 => tci.SelectedWorkOrder?.EquNbr,
                                                3 => tci.DirectEquipmentRecord?.Code,
                                                _ => null
                                            };

                                            if (string.IsNullOrEmpty(code))
                                            {
                                                var mi = new MessageInfo("Equipment code not found ", tci.TimeCardItemId, MessageInfo.MessageCode.EquipmentCodeNotFound);
                                                tci.NewError(mi);
                                            }
                                            else
                                            {
                                                // If _glAcctsData is null, the null-conditional
                                                // yields null, and the missing-account error is
                                                // raised for the code.
                                                if (_glAcctsData?.GetAccountFromContent("DFE", code, 6) is null)
                                                {
                                                    var mi = new MessageInfo("DFE account does not exist for equipment " + code + " ", tci.TimeCardItemId, MessageInfo.MessageCode.DFEAccountNotFound);
                                                    tci.NewError(mi);
                                                }
                                            }
                                        }
                                    }
                                    // The stock lookup runs only when both prices are missing or
                                    // not positive. For example, Price 0 with FixedSellPrice 12.50
                                    // skips it, while Price null with FixedSellPrice 0 runs it.
                                    if (attachment.InventoryRecord.Price is null or <= 0m && attachment.InventoryRecord.FixedSellPrice is null or <= 0m)
                                    {
                                        // The on-hand result supplies a fallback price, which is
                                        // written back into the attachment's inventory record.
                                        var stockData = await CogMsdbHelpers.GetInventoryOnHand(WahooConnection, null, attachment.InventoryRecord.InventorId, true, true, false);
                                        if (stockData is not null)
                                        {
                                            // The price is the average unit value. For example,
                                            // BaseAmt 150 over BaseQty 6 gives 25. When BaseQty is
                                            // 0, BaseAmt is used as is, which avoids dividing by
                                            // zero.
                                            if (stockData.BaseQty != 0)
                                            {
                                                attachment.InventoryRecord.Price = stockData.BaseAmt / stockData.BaseQty;
                                            }
                                            else
                                            {
                                                attachment.InventoryRecord.Price = stockData.BaseAmt;
                                            }
                                        }
                                        else
                                        {
                                            var mi = new MessageInfo("Value not found ", tci.TimeCardItemId, MessageInfo.MessageCode.InventoryNotFound);
                                            tci.NewError(mi);
                                        }
                                        // If the lookup found nothing and Price is still null,
                                        // this lifted comparison is false. The item then gets only
                                        // the "Value not found" error and no price warning.
                                        if (attachment.InventoryRecord.Price <= 0m)
                                        {
                                            // A null SuppressQtyCheck counts as not suppressed,
                                            // because only an explicit true skips the warning. For
                                            // example, BaseAmt -10 over BaseQty 2 gives -5, which
                                            // warns.
                                            if (attachment.InventoryRecord.SuppressQtyCheck != true)
                                            {
                                                var mi = new MessageInfo("Price is negative or zero ", tci.TimeCardItemId, MessageInfo.MessageCode.InventoryPriceZeroOrNegative);
                                                tci.NewWarning(mi);
                                            }
                                        }
                                    }
                                }
                                break;
                            default:
                                //expense
                                var equipment = EquipmentTable.Rows.FirstOrDefault(fd => fd.EquipmenId == attachment.EquipmentRecord?.EquipmenId);
                                if (equipment is null)
                                {
                                    var mi = new MessageInfo("Equipment in attachments not found ", tci.TimeCardItemId, MessageInfo.MessageCode.EquipmentCodeNotFound);
                                    tci.NewError(mi);
                                }
                                else
                                {
                                    // Equipment counts as disposed only when the disposal date is
                                    // strictly before the timecard's EffDate. Equipment disposed
                                    // on the same day as EffDate passes.
                                    if (equipment.DisposalDate.HasValue && equipment.DisposalDate < tci.EffDate)
                                    {
                                        var mi = new MessageInfo("Equipment in attachments has been disposed ", tci.TimeCardItemId, MessageInfo.MessageCode.EquipmentDisposed);
                                        tci.NewError(mi);
                                    }
                                }
                                break;
                        }
                    }
                }
            }

            // Template types with no case here get no extra reference checks.
            switch (templateType)
            {
                case TemplateTypes.Template:
                    // RefData1 holds the template id for this entry type.
                    var tp = TcTemplatesTable.Rows.FirstOrDefault(fd => fd.Id == tci.RefData1);

                    if (tp is null)
                    {
                        // When a DisplayAccount exists, a missing template raises no error.
                        // Whether the item ends up with errors is decided at the end from
                        // ErrorList.
                        if (tci.DisplayAccount is not null)
                        {
                            tci.HasErrors = false;
                        }
                        else
                        {
                            var mi = new MessageInfo("Timecard template not found ", tci.TimeCardItemId, MessageInfo.MessageCode.TCTemplateNotFound);
                            tci.NewError(mi);
                        }
                    }
                    else
                    {
                        if (!tp.HasAccount)
                        {
                            if (tci.DisplayAccount is not null)
                            {
                                tci.HasErrors = false;
                            }

                            // The "no account" error is raised only when there is no
                            // DisplayAccount.
                            if (tci.DisplayAccount is null)
                            {
                                var mi = new MessageInfo("Timecard template account number not found ", tci.TimeCardItemId, MessageInfo.MessageCode.TimeCardTemplateNoAccount);
                                tci.NewError(mi);
                            }
                        }

                        // The GL account lookup uses tp.AccountID even when the template has no
                        // account. That can add a second account error alongside the one above.
                        var account = _glAcctsData?.GetGlAcctsFromId(tp.AccountID);

                        if (account is null)
                        {
                            var mi = new MessageInfo("No GL account number found for the template ", tci.TimeCardItemId, MessageInfo.MessageCode.TimeCardTemplateNoAccount);
                            tci.NewError(mi);
                        }
                        else if (string.IsNullOrEmpty(account.Acct1))
                        {
                            var mi = new MessageInfo("GL account number not set ", tci.TimeCardItemId, MessageInfo.MessageCode.TimeCardTemplateNoAccountNumber);
                            tci.NewError(mi);
                        }
                        // Only a job type found with ActiveStatus exactly "I" is an error. A job
                        // type missing from JobTypeTable passes silently.
                        JobTypes jobType = JobTypeTable.Rows.FirstOrDefault(j => j.JobTypesId == tp.JobType);
                        if (jobType is not null)
                        {
                            if (jobType.ActiveStatus == "I")
                            {
                                var mi = new MessageInfo("Job code is retired ", tci.TimeCardItemId,
                                    MessageInfo.MessageCode.JobCodeRetired);
                                tci.NewError(mi);
                            }
                        }
                    }
                    break;
                case TemplateTypes.WorkOrder:
                    // This writes the matched work order onto the item and replaces any earlier
                    // value, or sets it to null when RefData1 matches no work order.
                    tci.SelectedWorkOrder = WorkOrderTable.Rows.FirstOrDefault(fd => fd.WONbr == tci.RefData1);
                    if (tci.SelectedWorkOrder is null)
                    {
                        var mi = new MessageInfo("Work order not found ", tci.TimeCardItemId, MessageInfo.MessageCode.WORefNotFound);
                        tci.NewError(mi);
                    }
                    else
                    {
                        // A work order line is valid only if both the line number in RefData2 and
                        // the work order number match the same row in WorkLinesTable.
                        if (!WorkLinesTable.Rows.Any(wol => wol.WOLineNbr == tci.RefData2 && wol.WONbr == tci.SelectedWorkOrder.WONbr))
                        {
                            var mi = new MessageInfo("Work order line number not found ", tci.TimeCardItemId, MessageInfo.MessageCode.WOLineMatchNotFound);
                            tci.NewError(mi);
                        }

                        if (tci.DisplayAccount is null)
                        {
                            var mi = new MessageInfo(
                                $"No direct equipment expense account found for equipment code {tci.SelectedWorkOrder.EquNbr} for work order# {tci.SelectedWorkOrder.WONbr}",
                                tci.TimeCardItemId, MessageInfo.MessageCode.NoDFEFound);
                            tci.NewError(mi);
                        }
                    }
                    break;
                case TemplateTypes.DirectEquipment:
                    // RefData1 holds the equipment id for direct equipment items.
                    var directEquipment = EquipmentTable.Rows.FirstOrDefault(fd => fd.EquipmenId == tci.RefData1);
                    if (directEquipment is null)
                    {
                        if (tci.DisplayAccount is not null)
                        {
                            // All returns true on an empty table, so with no equipment rows
                            // loaded, any DisplayAccount raises the disposed error.
                            if (EquipmentTable.Rows.All(eq => !string.Equals(eq.Code, tci.DisplayAccount.Acct6, StringComparison.OrdinalIgnoreCase)))
                            {
                                var mi = new MessageInfo("Equipment has already been disposed of, cannot use ", tci.TimeCardItemId, MessageInfo.MessageCode.EquipmentDisposed);
                                tci.NewError(mi);
                            }
                            // The "Equipment code not found" check below does not fire when a
                            // DisplayAccount exists. Any disposed error added above stays in
                            // ErrorList and still counts at the end.
                            tci.HasErrors = false;
                        }

                        // This error is added whenever DisplayAccount is null.
                        if (tci.DisplayAccount is null)
                        {
                            var mi = new MessageInfo("Equipment code not found ", tci.TimeCardItemId, MessageInfo.MessageCode.EquipmentCodeNotFound);
                            tci.NewError(mi);
                        }
                    }
                    else
                    {
                        // The same strict before-EffDate rule as for attachment equipment.
                        if (directEquipment.DisposalDate.HasValue && directEquipment.DisposalDate < tci.EffDate)
                        {
                            var mi = new MessageInfo("Equipment disposed ", tci.TimeCardItemId, MessageInfo.MessageCode.EquipmentDisposed);
                            tci.NewError(mi);
                        }

                        if (tci.DisplayAccount is null)
                        {
                            var mi = new MessageInfo("No direct equipment expense account found for equipment code " + directEquipment.Code, tci.TimeCardItemId, MessageInfo.MessageCode.NoDFEFound);
                            tci.NewError(mi);
                        }
                    }
                    break;
                case TemplateTypes.Personal:
                    // If PersonalPrTypes is null, prtype is null and the item gets the personal
                    // pay code error.
                    var prtype = PersonalPrTypes?.FirstOrDefault(fd => fd.PRTypesId == tci.PayrollType?.PRTypesId);
                    if (prtype is null)
                    {
                        var mi = new MessageInfo("Personal pay code does not exist or is account type", tci.TimeCardItemId, MessageInfo.MessageCode.PersonalPayCodeNotFound);
                        tci.NewError(mi);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(prtype.Acct1))
                        {
                            var mi = new MessageInfo("Personal pay code account not set ", tci.TimeCardItemId, MessageInfo.MessageCode.PersonalPayCodeAccountNotSet);
                            tci.NewError(mi);
                        }
                    }
                    break;
                case TemplateTypes.OtherInventory:
                    // All returns true on an empty InventoryTable, so every item of this type then
                    // gets the not-found error.
                    if (InventoryTable.Rows.All(inv => inv.InventorId != tci.RefData1))
                    {
                        var mi = new MessageInfo("Inventory code not found ", tci.TimeCardItemId, MessageInfo.MessageCode.InventoryCodeNotFound);
                        tci.NewError(mi);
                    }
                    break;
                case TemplateTypes.CapitalOutlay:
                    // RefData1 holds the equipment id here as well.
                    var capitalOutlayEquipment = EquipmentTable.Rows.FirstOrDefault(fd => fd.EquipmenId == tci.RefData1);
                    if (capitalOutlayEquipment is null)
                    {
                        if (tci.DisplayAccount is not null)
                        {
                            // When the equipment id is not found, a DisplayAccount is accepted
                            // only if its Acct6 matches some equipment Code, ignoring case.
                            if (!EquipmentTable.Rows.Any(fd => string.Equals(fd.Code, tci.DisplayAccount.Acct6, StringComparison.OrdinalIgnoreCase)))
                            {
                                var mi = new MessageInfo("Equipment has already been disposed of, cannot use ", tci.TimeCardItemId, MessageInfo.MessageCode.EquipmentCodeNotFound);
                                tci.NewError(mi);
                            }
                        }
                        else
                        {
                            var mi = new MessageInfo("Equipment code not found ", tci.TimeCardItemId, MessageInfo.MessageCode.EquipmentCodeNotFound);
                            tci.NewError(mi);
                        }
                    }

                    // This check runs whether or not the equipment was found. With no equipment
                    // and no DisplayAccount, the item gets two errors, and the null Code leaves a
                    // blank in the message.
                    if (tci.DisplayAccount is null)
                    {
                        var mi = new MessageInfo("No equipment capital outlay expense account found for equipment " + capitalOutlayEquipment?.Code + " ", tci.TimeCardItemId, MessageInfo.MessageCode.NoCapitalOutlayAccountFound);
                        tci.NewError(mi);
                    }
                    break;
            }

            // This decides the final HasErrors value, replacing any value assigned earlier in the
            // method.
            tci.HasErrors = tci.ErrorList.Any();
            // NeedExtraRateAmt is true exactly when the extra-rate check above added a message.
            tci.NeedExtraRateAmt = tci.ExtraRateList.Any();
        }

        /// <summary>
        /// Locks are released one after another in list order. If an UnlockAsync call throws, the
        /// locks after it stay held, and the list itself is left unchanged.
        /// </summary>
        private async Task UnlockAllJournals()
        {
            foreach (JournalLock journalLock in _lockedJournalList)
            {
                await journalLock.UnlockAsync();
            }
        }
    }
}
