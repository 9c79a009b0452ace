/*
 * Partial view-model code for a timecard import screen. It resets the loaded timecard data when
 * the date changes or on a full reset, and a full reset also reloads the list of import dates and
 * picks a default process date. It also turns a timecard item's inventory and equipment
 * attachments into GL transactions. Each transaction is created by the journal passed in through
 * NewTransaction, using a parent payroll transaction (pGlt) for accounts, journal number, employee
 * and hours type. Inventory yields debit/credit pairs, plus two extra copies for PublicWorks
 * entries. Equipment yields one charge per attachment, priced by base, state or FEMA rate.
 */
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using WahooORM;
using ObjectCopier = Galteza.Data.Common.ObjectCopier;

namespace WelraBex.Modules.Payroll;

public partial class ImportMyWorkViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Drops every row loaded for the previously selected date, including both merge journals, so
    /// nothing built for the old date is carried into the new one.
    /// </summary>
    public void DateSelectionChanged()
    {
        // PayrollInfos is the only collection guarded with ?.; the others are dereferenced
        // directly and must already exist.
        PayrollInfos?.Clear();
        EmpTimeCards.Rows.Clear(); EmpTimeCardList.Clear();
        SelectedEmpTimeCard = null;

        PrMergeJournals.Clear();
        InvMergeJournals.Clear();

    }


    /// <summary>
    /// Clears the same state as DateSelectionChanged plus ProcessDate, reloads ImportDates from the
    /// database, then chooses the default date.
    /// </summary>
    public async Task ResetTimecardInfo()
    {
        ShowBusy("Clearing Data");

        ProcessDate = null;
        PayrollInfos?.Clear(); EmpTimeCards.Rows.Clear(); EmpTimeCardList.Clear();
        SelectedEmpTimeCard = null;

        PrMergeJournals.Clear(); InvMergeJournals.Clear();

        // Change notifications are switched off while the rows are bulk-filled and switched back
        // on after the read completes.
        ImportDates.Rows.SuppressChangeNotifications = true;

        await ImportDates.PrepareWahooQueryAndReadResults(
            "SELECT EffDate,ISNULL(Count(empid),0) AS NumofEmployees from (SELECT EFFDATE, EMPID, A AS A, P AS P, I AS I FROM (SELECT EFFDATE, EMPID, MAX(A) AS A, MAX(P) AS P, MAX(I) AS I FROM (SELECT[EFFDATE],CASE WHEN APPROVEDDATE IS NOT NULL AND IMPORTEDDATE IS NULL THEN 1 ELSE 0 END AS A,CASE WHEN APPROVEDDATE IS NULL AND IMPORTEDDATE IS NULL THEN 1 ELSE 0 END AS P,CASE WHEN IMPORTEDDATE IS NOT NULL THEN 1 ELSE 0 END AS I,EMPID FROM TIMECARDITEM where convertedid is null) as DD group by effdate, empid) as EE where A = 1 or (P=1 and I=1)) as FF group by effdate order by EffDate desc", 0
        );

        ImportDates.Rows.SuppressChangeNotifications = false;
        // Because rows are sorted descending, the first match is the latest date no later than
        // yesterday. Rows dated today and yesterday yield yesterday. If no row qualifies,
        // ProcessDate stays null.
        ProcessDate = ImportDates.Rows
            .FirstOrDefault(fd => fd.EffDate <= DateTime.Today.AddDays(-1))?.EffDate;

        HideBusy(false);
    }


    public void WindowClosing()
    {


    }

    #region GL Transaction Processors

    #region Inventory Processing
    /// <summary>
    /// Returns without creating anything when any argument or the attachment list is null.
    /// </summary>
    private void ProcessInventory(GlTransJournal invJrnl, TimeCardItem tce, GLTrans pGlt, DateTime effDate)
    {
        if (tce == null || pGlt == null || invJrnl == null || tce.Attachments == null)
        {
            return;
        }

        foreach (var attachment in tce.Attachments)
        {
            // Only inventory attachments that are not yet imported and have an inventory record
            // produce transactions.
            if (attachment.RefType != (int)TciAttachRef.Inventory || attachment.Imported || attachment.InventoryRecord == null)
            {
                continue;
            }

            // On a PublicWorks entry, an attachment whose code equals the parent's InvCode is
            // skipped.
            if (tce.EntryType == (int)TciEntryType.PublicWorks && attachment.InventoryRecord.Code == pGlt.InvCode)
            {
                continue;
            }

            // If CreditAcct1 is null, this transaction cannot be processed for credit accounts.
            // This should ideally be caught earlier or handled by business logic validation.
            if (attachment.InventoryRecord.CreditAcct1 == null)
            {
                continue;
            }

            // The debit starts on the parent's Acct1 through Acct7; Acct8 is not copied.
            var iGlt = invJrnl.NewTransaction();

            // Set basic GlTransaction properties from the original
            iGlt.EffDate = effDate;
            iGlt.Acct1 = pGlt.Acct1;
            iGlt.Acct2 = pGlt.Acct2;
            iGlt.Acct3 = pGlt.Acct3;
            iGlt.Acct4 = pGlt.Acct4;
            iGlt.Acct5 = pGlt.Acct5;
            iGlt.Acct6 = pGlt.Acct6;
            iGlt.Acct7 = pGlt.Acct7;

            #region DFE Account
            // An equipment number exists only for WorkOrder and DirectEquipment entries; every
            // other entry type gets null and skips the DFE step.
            string equNbr = tce.EntryType switch
            {
                ((int)TciEntryType.WorkOrder) => tce.SelectedWorkOrder?.EquNbr,
                ((int)TciEntryType.DirectEquipment) => tce.DirectEquipmentRecord?.Code,
                _ => null
            };

            // For inventory types F or O (case-insensitive), the debit accounts are replaced by
            // the DFE account found for the equipment number. If that account is missing, the
            // exception stops processing of the remaining attachments.
            if (!string.IsNullOrEmpty(equNbr) &&
                (string.Equals(attachment.InventoryRecord.Type, "F", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(attachment.InventoryRecord.Type, "O", StringComparison.OrdinalIgnoreCase)))
            {
                var dfeAcct = _glAcctsData?.GetAccountFromContent("DFE", equNbr, 6);
                if (dfeAcct != null)
                {
                    CogMsdbHelpers.SetAccount(iGlt, dfeAcct);
                }
                else
                {
                    throw new Exception("DFE account does not exist for equipment " + equNbr);
                }
            }
            #endregion

            iGlt.ImageID = attachment.InventoryRecord.InventorId;

            // Copy common and specific properties from the original GlTransaction
            iGlt.JrnlNbr = pGlt.JrnlNbr;
            iGlt.SOEControlNbr = pGlt.SOEControlNbr;
            iGlt.InvenType2 = "1";


            //if any are null then invencode 2 should start empty or just be the same as Col2Code 
            iGlt.InvenType2 = string.Empty;
            // On PublicWorks, the debit also records the parent's inventory code and type as its
            // second code, with Qty2 set to 0.
            if (tce.EntryType == (int)TciEntryType.PublicWorks)
            {
                //copy over new transaction info
                iGlt.InvCode2 = pGlt.InvCode;
                iGlt.InvenType2 = pGlt.InvenType;
                //Start at 0
                iGlt.Qty2 = 0;
            }

            // Units falls back to an empty string when the record has none.
            iGlt.InvCode = attachment.InventoryRecord.Code;
            iGlt.Units = string.Empty;
            if (attachment.InventoryRecord.Units != null)
            {
                iGlt.Units = attachment.InventoryRecord.Units;
            }

            // WONbr and WOLineNbr for Inventory transactions. This is likely specific to work order material usage or billing.
            if (tce.WorkOrderLine != null)
            {
                iGlt.WONbr = tce.WorkOrderLine.WONbr;
                iGlt.WOLineNbr = tce.WorkOrderLine.WOLineNbr;
            }
            iGlt.InvenType = attachment.InventoryRecord.Type;
            iGlt.TimecardTransId = attachment.Tci_AttachmentId;
            iGlt.EmpNbr = pGlt.EmpNbr;
            iGlt.HrsType = pGlt.HrsType;
            iGlt.EquNbr = pGlt.EquNbr;
            iGlt.SOEType = "CHG";

            iGlt.Qty = attachment.Value;

            if (tce.JobType != null)
            {

                iGlt.JobTypeCode = tce.JobType.JobTypeCode;
                iGlt.JobTypeQty = tce.Hours;
            }

            // FixedSellPrice wins only when positive. For example, Price 12.50 with FixedSellPrice
            // 0 stays 12.50, but FixedSellPrice 15 gives 15.
            decimal price = attachment.InventoryRecord.Price.GetValueOrDefault();
            decimal fixedSellPrice = attachment.InventoryRecord.FixedSellPrice.GetValueOrDefault();
            if (fixedSellPrice > 0)
            {
                price = fixedSellPrice;
            }

            iGlt.PriceEach = price;
            // A null quantity counts as 0. Rounding is to cents, midpoint away from zero: Qty 2.5
            // at 0.01 gives 0.025, which becomes 0.03.
            iGlt.Amount = decimal.Round(iGlt.Qty.GetValueOrDefault() * price, 2, System.MidpointRounding.AwayFromZero);
            iGlt.StateAmount = 0.0M;
            iGlt.Description = attachment.InventoryRecord.Description;

            iGlt.PostDate = DateTime.Now;
            // PostBy passes through SafeSubstring(0, 24), so the column receives at most 24
            // characters.
            iGlt.PostBy = ("Import " + StaticData.GaltezaUserName).SafeSubstring(0, 24);

            // This check is case-sensitive, unlike the F/O check. For type S the value moves to
            // StateAmount: an Amount of 37.50 becomes StateAmount 37.50 and Amount 0.
            if (string.Equals(iGlt.InvenType, "S"))
            {
                iGlt.StateAmount = iGlt.Amount;
                iGlt.Amount = 0.0M;
            }

            // Create the inventory credit transaction
            var iGltCr = invJrnl.NewTransaction();
            // The credit posts to the inventory record's credit accounts. CreditAcct1 was checked
            // non-null above.
            iGltCr.EffDate = effDate;

            iGltCr.Acct1 = attachment.InventoryRecord.CreditAcct1;
            iGltCr.Acct2 = attachment.InventoryRecord.CreditAcct2;
            iGltCr.Acct3 = attachment.InventoryRecord.CreditAcct3;
            iGltCr.Acct4 = attachment.InventoryRecord.CreditAcct4;
            iGltCr.Acct5 = attachment.InventoryRecord.CreditAcct5;
            iGltCr.Acct6 = attachment.InventoryRecord.CreditAcct6;
            iGltCr.Acct7 = attachment.InventoryRecord.CreditAcct7;

            iGltCr.JrnlNbr = pGlt.JrnlNbr;
            iGltCr.SOEControlNbr = pGlt.SOEControlNbr;
            iGltCr.PostDate = iGlt.PostDate;
            iGltCr.PostBy = iGlt.PostBy;
            iGltCr.InvCode = attachment.InventoryRecord.Code;

            //if any are null then invencode 2 should start empty or just be the same as Col2Code 
            iGltCr.InvCode2 = string.Empty;

            iGltCr.InvenType = iGlt.InvenType;
            iGltCr.InvenType2 = string.Empty;

            // If the record has no Units, the credit keeps whatever NewTransaction assigned.
            if (attachment.InventoryRecord.Units != null)
            {
                iGltCr.Units = attachment.InventoryRecord.Units;
            }

            // WONbr and WOLineNbr for the credit transaction.
            iGltCr.WONbr = 0;
            // Unlike the debit, the credit never carries work order numbers.
            iGltCr.WOLineNbr = 0;

            iGltCr.EmpNbr = pGlt.EmpNbr;
            iGltCr.HrsType = pGlt.HrsType;
            iGltCr.EquNbr = iGlt.EquNbr; // Use the EquipNumber from the debit transaction
            // The SOE type is the three-character value "CR " with a trailing space.
            iGltCr.SOEType = "CR ";
            // Quantity and amount mirror the debit, so the pair nets to zero. A debit of 3 units
            // and 37.50 gives a credit of -3 and -37.50.
            iGltCr.Qty = -iGlt.Qty; // Negative quantity for the credit side
            iGltCr.PriceEach = iGlt.PriceEach;
            iGltCr.Amount = -iGlt.Amount; // Negative amount for the credit side
            iGltCr.StateAmount = 0.0M;

            iGltCr.Description = iGlt.Description;

            // For type S the credit mirrors the debit's StateAmount instead of its Amount.
            if (string.Equals(iGltCr.InvenType, "S"))
            {
                iGltCr.StateAmount = -iGlt.StateAmount;
                iGltCr.Amount = 0.0M;
            }

            // PublicWorks entries get two further transactions. They copy the debit and the
            // credit, are recoded to the parent's inventory code and type, and are both posted to
            // the credit accounts.
            if (tce.EntryType == (int)TciEntryType.PublicWorks)
            {
                //Getting the other invnetory ready for the image transaction

                // Create a deep copy of iGlt (Inventory Debit) as iGlt_clone
                var iGlt_clone = invJrnl.NewTransaction();
                // After the field copy, the original data is cleared, the status is set to Updated
                // and TransactionId is set to -1.
                ObjectCopier.CopyObject(iGlt, iGlt_clone);

                iGlt_clone.WahooOrigdata = null; // Remove the original data 
                iGlt_clone.WahooModified = WahooRecordStatus.Updated; // Mark as Updated
                iGlt_clone.TransactionId = -1;

                iGlt_clone.InvCode = pGlt.InvCode;
                iGlt_clone.InvenType = pGlt.InvenType;
                iGlt_clone.InvCode2 = string.Empty;
                iGlt_clone.Description = "from " + iGlt.InvCode;
                // Qty2 was set to 0 above, so this quantity is 0, while the amount is the negated
                // debit. A 37.50 debit gives -37.50 here and +37.50 on the credit copy.
                iGlt_clone.Qty = -iGlt.Qty2;
                iGlt_clone.Amount = -iGlt.Amount;
                iGlt_clone.Acct1 = iGltCr.Acct1;
                iGlt_clone.Acct2 = iGltCr.Acct2;
                iGlt_clone.Acct3 = iGltCr.Acct3;
                iGlt_clone.Acct4 = iGltCr.Acct4;
                iGlt_clone.Acct5 = iGltCr.Acct5;
                iGlt_clone.Acct6 = iGltCr.Acct6;
                iGlt_clone.Acct7 = iGltCr.Acct7;

                // Same treatment as the debit copy, with opposite signs.
                var iGltCr_clone = invJrnl.NewTransaction();
                ObjectCopier.CopyObject(iGltCr, iGltCr_clone);

                iGltCr_clone.WahooOrigdata = null; // Remove the original data 
                iGltCr_clone.WahooModified = WahooRecordStatus.Updated; // Mark as Updated
                iGltCr_clone.TransactionId = -1;

                iGltCr_clone.InvCode = pGlt.InvCode;
                iGltCr_clone.InvenType = pGlt.InvenType;
                iGltCr_clone.InvCode2 = string.Empty;
                iGltCr_clone.Description = "from " + iGlt.InvCode;
                iGltCr_clone.Qty = iGlt.Qty2;
                iGltCr_clone.Amount = iGlt.Amount;
                iGltCr_clone.Acct1 = iGltCr.Acct1;
                iGltCr_clone.Acct2 = iGltCr.Acct2;
                iGltCr_clone.Acct3 = iGltCr.Acct3;
                iGltCr_clone.Acct4 = iGltCr.Acct4;
                iGltCr_clone.Acct5 = iGltCr.Acct5;
                iGltCr_clone.Acct6 = iGltCr.Acct6;
                iGltCr_clone.Acct7 = iGltCr.Acct7;
            }
        }
    }
    #endregion

    #region Equipment Processing

    /// <summary>
    /// Creates one EQU charge per equipment attachment on the parent's accounts. No credit side is
    /// created.
    /// </summary>
    private void ProcessEquipment(GlTransJournal equipJrnl, TimeCardItem tce, GLTrans pGlt,
        string glStTrnkAcct3, GLAccts glFemaAcct, DateTime effDate)
    {
        if (equipJrnl == null || tce == null || pGlt == null || tce.Attachments == null)
        {
            return;
        }
        // First handle main Equipment Transaction
        foreach (var attachment in tce.Attachments)
        {
            // An equipment record is not required here. When it is null, EquNbr, Rate, Description
            // and PriceEach end up null.
            if (attachment.RefType != (int)TciAttachRef.Equipment || attachment.Imported)
            {
                continue;
            }

            var eGlt = equipJrnl.NewTransaction();

            // Set common properties
            eGlt.EffDate = effDate;
            eGlt.Acct1 = pGlt.Acct1;
            eGlt.Acct2 = pGlt.Acct2;
            eGlt.Acct3 = pGlt.Acct3;
            eGlt.Acct4 = pGlt.Acct4;
            eGlt.Acct5 = pGlt.Acct5;
            eGlt.Acct6 = pGlt.Acct6;
            eGlt.Acct7 = pGlt.Acct7;

            eGlt.ImageID = attachment.RefDataId;
            eGlt.JrnlNbr = pGlt.JrnlNbr;
            eGlt.TimecardTransId = attachment.Tci_AttachmentId;
            eGlt.SOEControlNbr = pGlt.SOEControlNbr;
            eGlt.EmpNbr = pGlt.EmpNbr;
            eGlt.HrsType = pGlt.HrsType;

            // Set properties specific to the equipment GLTrans
            eGlt.PriceEach = 0.0M;
            // InvCode is left at its default when the parent has none.
            if (pGlt.InvCode != null)
            {
                eGlt.InvCode = pGlt.InvCode;
            }
            eGlt.SOEType = "EQU";
            eGlt.EquNbr = attachment.EquipmentRecord?.Code;

            eGlt.Qty = attachment.Value;
            // The base rate is the record's Rate, or 0 when that is null.
            eGlt.Rate = attachment.EquipmentRecord?.Rate.GetValueOrDefault();
            eGlt.PostDate = DateTime.Now;
            eGlt.PostBy = ("Import " + StaticData.GaltezaUserName).SafeSubstring(0, 24);

            // State and FEMA rate logic
            if (!string.IsNullOrEmpty(glStTrnkAcct3) && attachment.EquipmentRecord != null)
            {
                // The state rate applies when the parent's Acct3 exactly equals the trimmed state
                // trunk account and StateRate is nonzero. The parent's Acct3 itself is not
                // trimmed.
                string trimmedAcct3 = glStTrnkAcct3.Trim();
                if (pGlt.Acct3 == trimmedAcct3 &&
                    attachment.EquipmentRecord.StateRate.GetValueOrDefault() != 0.0M)
                {
                    eGlt.Rate = attachment.EquipmentRecord.StateRate.GetValueOrDefault();
                }
            }

            // The parent's full account (Acct1 through Acct8) is resolved and its Parent chain is
            // walked upward. When the FEMA account instance is that account or an ancestor, the
            // FEMA rate overrides any state rate.
            if (glFemaAcct != null && attachment.EquipmentRecord != null)
            {
                int? pGltAcct = _glAcctsData?.GetAccountId(pGlt.Acct1, pGlt.Acct2, pGlt.Acct3,
                                                           pGlt.Acct4, pGlt.Acct5, pGlt.Acct6,
                                                           pGlt.Acct7, pGlt.Acct8);

                GLAccts glAcct = _glAcctsData?.GetGlAcctsFromId(pGltAcct);

                while (glAcct != null)
                {
                    // Matching is by reference, so glFemaAcct must be the same instance that
                    // _glAcctsData returns.
                    if (ReferenceEquals(glAcct, glFemaAcct))
                    {
                        // Falls back through the rates in order. For example, FemaRate null with
                        // StateRate 45 gives 45, but a FemaRate of 0 is used as 0.
                        eGlt.Rate = attachment.EquipmentRecord.FemaRate
                            ?? attachment.EquipmentRecord.StateRate
                            ?? attachment.EquipmentRecord.Rate;
                        break;
                    }
                    glAcct = glAcct.Parent;
                }
            }

            // Null quantity or rate counts as 0. For example, 8 hours at 62.50 gives 500.00.
            eGlt.Amount = decimal.Round((eGlt.Qty ?? 0) * (eGlt.Rate ?? 0.0M), 2, System.MidpointRounding.AwayFromZero);

            eGlt.Description = attachment.EquipmentRecord?.Name;
            eGlt.StateCode = attachment.EquipmentRecord?.StateCode ?? string.Empty;
            // This replaces the 0 set earlier with ExtraPRRate, or 0 when ExtraPRRate is null.
            eGlt.PriceEach = attachment.EquipmentRecord?.ExtraPRRate.GetValueOrDefault();

            // The job type here comes from the parent transaction, whereas inventory takes it from
            // tce.JobType.
            if (!string.IsNullOrEmpty(pGlt.JobTypeCode))
            {
                eGlt.JobTypeCode = pGlt.JobTypeCode;
                eGlt.JobTypeQty = tce.Hours;
            }
        }
    }
    #endregion

    #endregion
}
