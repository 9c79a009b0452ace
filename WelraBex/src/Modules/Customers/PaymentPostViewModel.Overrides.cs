/*
 * Loads, edits, saves, commits and unloads a journal of customer payment receipts, overriding the
 * base posting view model's lifecycle. Loading first checks the journal number, the effective date
 * and the user's edit rights. It then pairs the journal's BNK and AR rows into receipt lines
 * grouped by voucher, queries open invoice balances, and matches each receipt line back to an
 * invoice line so that OpenInvoices, Receipts and each line's selected invoice agree. Saving gives
 * a new receipt its ARP number and sets MustCommitJournal, and unloading is refused until a commit
 * clears that flag. Switching receipts moves applied and written-off amounts between invoice
 * lines' PrevPaid and BalanceDue, so those fields only hold meaning together with the current
 * item.
 */
using System.Windows;
using System.Windows.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.UI.Xaml.Grid;
using WahooORM;
using System;
using System.Globalization;
using Galteza.Data.Converters;
using Microsoft.Extensions.Logging;

namespace WelraBex.Modules.Customers;

public partial class PaymentPostViewModel
{
    #region Load Journal

    /// <summary>
    /// Runs its checks in order and returns false at the first one that fails, usually after an
    /// error message. The base load is called only after every check passes, and the receipts,
    /// invoices and credit balances are rebuilt only after it succeeds.
    /// </summary>
    public override async Task<bool> OnLoadJournalAsync(bool isDuplicate, bool isPending, string soeToLoad)
    {
        // An empty journal number or SOE returns false without any message.
        if (string.IsNullOrEmpty(SelectedJournalNumber) || string.IsNullOrEmpty(soeToLoad))
            return false;

        if (!string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase))
        {
            // Any typed number must be all digits, so "12A" is rejected here while "Next Journal"
            // skips the test. The JrnlNbr lookup further down places SelectedJournalNumber into
            // SQL unquoted, so it relies on this check for typed numbers.
            if (SelectedJournalNumber.Any(c => !char.IsDigit(c)))
            {
                WpfMessageBox.Show(WpfWindow,
                    $"The journal number given is not valid. Enter a valid journal number and try again.",
                    $"Journal Number Invalid", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        //Prevent gaps in journal numbers
        if (!AppSettings.SysAllowNonSequentialJournals)
        {
            // The next free journal number for this SOE is the highest JrnlNbr in GLTrans plus
            // one. Single quotes in the SOE are doubled so that it stays one SQL string literal.
            int nextSoe = await WahooConnection.ExecuteScalerAsync<int>(
                $"SELECT MAX(JrnlNbr) + 1 FROM GLTrans WHERE SOE='{soeToLoad.Replace("'", "''")}'");
            int intJrnlNbr = SelectedJournalNumber.SafeConvertStringToInt();

            //if the user enters the exact same number AND isn't adding a new journal, then user is not loading an existing journal
            //Prevent the user from entering numbers that are either too high (continue a sequence) or too low (fill a sequence, which is not permitted)
            if (!(string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase) ||
                  intJrnlNbr == nextSoe)
                && (intJrnlNbr > nextSoe || (intJrnlNbr < nextSoe && JournalNumberTable.Rows.All(all =>
                        !string.Equals(all.DisplayJournalNbr, SelectedJournalNumber,
                            StringComparison.OrdinalIgnoreCase))))
               )
            {
                // Worked case with nextSoe 15: "Next Journal" or 15 passes, and 16 is refused as
                // skipping ahead. A 12 passes only if 12 is listed in JournalNumberTable as an
                // existing journal; an unlisted 12 would fill a gap and is refused.
                WpfMessageBox.Show(WpfWindow,
                    $"You have entered a new journal number that is not next sequentially. Enter a valid journal number and try again.",
                    $"Journal Number Invalid", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        //Prevent duplicate journal numbers during duplication
        if (isDuplicate)
        {
            // Duplicating needs a source journal, and the target number must not already hold
            // GLTrans rows.
            if (string.IsNullOrEmpty(SelectedSourceJournal))
            {
                WpfMessageBox.Show(WpfWindow,
                    $"No journal number selected to duplicate. Enter a valid journal number and try again.",
                    $"No Source Journal Number", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            if (!string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase))
            {
                // Looks up any GLTrans row with the selected SOE and the target number, and any
                // hit means the number is taken. This uses SelectedSoe rather than soeToLoad.
                int? intDuplicateJrnlNbr = await WahooConnection.ExecuteScalerAsync<int?>(
                    $"SELECT TOP 1 TransactionId FROM {nameof(GLTrans)} WHERE SOE='{SelectedSoe?.Replace("'", "''")}' AND JrnlNbr={SelectedJournalNumber}");

                if (intDuplicateJrnlNbr.HasValue)
                {
                    WpfMessageBox.Show(WpfWindow,
                        $"The duplicate journal number already exists. Enter a valid journal number that is not in use and try again.",
                        $"Duplicate Journal Number In Use", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
        }

        //Check the effective date, and don't allow entering a new journal if the date is set BEFORE current fiscal start date
        //If the effective date is after the fiscal start date, then that's OK, since new transactions can't be entered in the current year
        if (EffDate is not null)
        {
            //If we are loading a new journal and the effective date is outside the current fiscal year, warn the user
            switch (StaticCode.ValidateEffDate(EffDate.Value))
            {
                // These three results block the load; any other result, such as InRange or
                // AfterFiscalYear, falls through to the next check.
                case StaticCode.DateCheckResult.BeforeFiscalYear:
                case StaticCode.DateCheckResult.BeforeLastReconciliation:
                case StaticCode.DateCheckResult.Error:
                    WpfMessageBox.Show(WpfWindow,
                        $"The given effective date is set before the current fiscal start date. New journals must be dated after the fiscal start date.",
                        $"Before Fiscal Start Date", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Only this branch hides the busy indicator before returning.
                    HideBusy(false);
                    return false;
            }
        }

        //Checks if user has permission to adds a new requisition, only if it's loading a new requisition, the only new requisition number 
        //allowed when the user doesn't have permission is the matching number of the current journal.
        if (!UserCanEdit)
        {
            // Without edit rights, only a number already listed in JournalNumberTable may load,
            // for viewing. "Next Journal" or an unlisted number would create a journal and is
            // refused.
            if (string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase) ||
                JournalNumberTable.Rows.All(all =>
                    !string.Equals(all.DisplayJournalNbr, SelectedJournalNumber, StringComparison.OrdinalIgnoreCase)))
            {
                WpfMessageBox.Show(WpfWindow,
                    $"You do not have permission to create a new journal. You may only view existing journals.",
                    $"Missing Permissions",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        // Everything after this rebuilds view state from PostingJournal's rows, so it runs only
        // when the base load returns true.
        if (!await base.OnLoadJournalAsync(isDuplicate, isPending, soeToLoad))
            return false;

        // Seeds the counter that pairs BNK and AR rows through Flag5 with the highest Flag5 plus
        // one. For example, Flag5 values 3 and 7 give 8. With no rows, or rows whose Flag5 values
        // are all null, Max returns null, and with no PostingJournal the whole expression is null,
        // so the counter starts at 1.
        _lineItemControl = PostingJournal?.PostJournalTable.Rows.Max(m => m.Flag5) + 1 ?? 1;

        // Splits the journal rows by SOEType. Each BNK (cash) row becomes one receipt line, and
        // its AR partner is looked up in arRec.
        var arRec =
            PostingJournal?.PostJournalTable.Rows.Where(wh =>
                string.Equals(wh.SOEType, "AR", StringComparison.OrdinalIgnoreCase)).ToList();
        var bnkRec = PostingJournal?.PostJournalTable.Rows.Where(wh =>
                string.Equals(wh.SOEType, "BNK", StringComparison.OrdinalIgnoreCase))
            .ToList();
        if (arRec is not null && bnkRec is not null)
        {
            foreach (var bnk in bnkRec)
            {
                Post? arTransaction;
                // When the BNK row has a line number, the AR partner is the row with the same
                // control number and Flag5, even if the amounts differ.
                if (bnk.Flag5.HasValue)
                {
                    arTransaction = arRec.FirstOrDefault(fd =>
                        fd.SOEControlNbr == bnk.SOEControlNbr && fd.Flag5 ==
                        bnk.Flag5); //Handle pairing old bad data (different amounts but on the right lines)
                }
                else
                {
                    // Without a line number, the AR partner must match on control number, voucher,
                    // bill code, date, absolute amount and ticket. Both rows are then stamped with
                    // a fresh Flag5 and marked Modified, so the new pairing is part of the
                    // journal's pending changes.
                    arTransaction = arRec.FirstOrDefault(fd =>
                        fd.SOEControlNbr == bnk.SOEControlNbr &&
                        string.Equals(fd.VoucherNbr, bnk.VoucherNbr, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(fd.JobTypeCode, bnk.JobTypeCode, StringComparison.OrdinalIgnoreCase) &&
                        fd.EffDate == bnk.EffDate &&
                        Math.Abs(fd.Amount.GetValueOrDefault()) == Math.Abs(bnk.Amount.GetValueOrDefault()) &&
                        string.Equals(fd.TicketNbr, bnk.TicketNbr, StringComparison.OrdinalIgnoreCase)
                    ); //Must be here for CM_20000 - old data missing line number

                    bnk.Flag5 = _lineItemControl;
                    if (arTransaction is not null)
                        arTransaction.Flag5 = _lineItemControl;
                    _lineItemControl++;
                    bnk.WahooModified = WahooRecordStatus.Modified;
                    if (arTransaction is not null)
                        arTransaction.WahooModified = WahooRecordStatus.Modified;
                }

                // A BNK description of "WriteOff" marks a write-off line. This is the same text
                // FillInReceiptLine writes for write-offs.
                var receiptLine = new PaymentPostReceiptLine
                {
                    InvoiceNbr = bnk.SOEControlNbr,
                    BillCode = bnk.JobTypeCode,
                    Description = bnk.Description,
                    Amount = bnk.Amount,
                    BnkTransaction = bnk,
                    ArTransaction = arTransaction,
                    IsWriteOff = (string.Equals(bnk.Description, "WriteOff", StringComparison.OrdinalIgnoreCase))
                };
                // A matched AR row is removed so that a second BNK row with identical fields
                // cannot pair with it again.
                if (arTransaction is not null)
                    arRec.Remove(arTransaction);

                // Receipts are grouped by voucher number. The first BNK row of a voucher creates
                // the receipt from its header fields with Amount zero, and later rows only add
                // lines.
                var rec = Receipts?.FirstOrDefault(fd =>
                    string.Equals(fd.VoucherNbr, bnk.VoucherNbr, StringComparison.OrdinalIgnoreCase));
                if (rec is null)
                {
                    var customer = CustomersTable.Rows.FirstOrDefault(fd =>
                        string.Equals(bnk.CustomerCode, fd.CustomerCode, StringComparison.OrdinalIgnoreCase));
                    rec = new PaymentPostReceipt
                    {
                        VoucherNbr = bnk.VoucherNbr,
                        EffDate = bnk.EffDate,
                        CheckNbr = bnk.CheckNbr,
                        TicketNbr = bnk.TicketNbr,
                        CustomerCode = bnk.CustomerCode,
                        Amount = decimal.Zero,
                        Customer = customer,
                        AcctId = bnk.AcctId,
                        PostBy = bnk.PostBy,
                        SOE = soeToLoad,
                        DocumentLink = bnk.DocumentLink
                    };

                    Receipts?.Add(rec);
                }

                //the sum of the Receipt must equal the total of the cash transaction (exclude write-offs)
                if (!receiptLine.IsWriteOff && rec.Amount is not null && receiptLine.BnkTransaction!.Amount is not null)
                    rec.Amount += receiptLine.BnkTransaction.Amount;
                // Write-off lines are added to ReceiptLines but not to Amount. For example,
                // payments of 100 and 50 plus a 20 write-off under one voucher give Amount 150 and
                // three lines.
                rec.ReceiptLines.Add(receiptLine);
            }
        }

        // These are the distinct invoice control numbers paid by this journal's BNK rows. They are
        // added to the invoice filter below so that invoices this journal already paid in full
        // still load.
        var existingIds = bnkRec?.GroupBy(gb => gb.SOEControlNbr).Select(sel => sel.Key).ToList();
        //Populate the invoice columns, similar to fill in the transactions
        var query = $@"select * from (select sum(Balance) as BalanceDue, SOEControlNbr, ISNULL(Max(TransactionId), -1) as TransactionId, JobTypeCode, MAX([Description]) AS [Description], MAX(SoeLine) AS Flag5 from 
(select sum(Amount) as Balance, SOEControlNbr, MAX(case when soe='ARI' THEN TransactionId ELSE ISNULL(ReferenceId, -1) END) as TransactionId, JobTypeCode, MAX([Description]) AS [Description], MAX(case when soe='ARI' THEN ISNULL(Flag5, 0) ELSE 0 END) as SoeLine from GLTrans where soe in ('ari', 'arp') and soetype = 'AR' Group by SOEControlNbr, JobTypeCode, TransactionId 
union all select sum(Amount) as Balance, SOEControlNbr, Max(ISNULL(ReferenceId, -1)) as TransactionId, JobTypeCode, MAX([Description]) AS [Description], 0 as SoeLine from Post 
where soe in ('arp') and soetype = 'AR' and JrnlNbr <> '{(string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase) ? "-1" : SelectedJournalNumber)}' Group by SOEControlNbr, JobTypeCode, TransactionId) as j Group by SOEControlNbr, JobTypeCode, TransactionId) as I 
where SOEControlNbr in (Select il.SOEControlNbr from (select SOEControlNbr, sum(amount) as DueAmt, MIN(EffDate) AS EffDate from GLTrans where (SOE = 'ARI' and SOEtype IN ('AR', 'INV')) or ( SOE = 'ARP' and SOEtype = 'AR') group by SOEControlNbr) as IL 
Where DueAmt <> 0 and EffDate <= '{EffDate?.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'";

        // The query sums AR balances per control number, bill code and transaction from committed
        // ARI/ARP GLTrans rows plus ARP rows in Post from other journals ("-1" stands for Next
        // Journal). It keeps invoices with a non-zero due dated on or before EffDate. The IN
        // subquery is left open. For example, ids 101 and 205 append " UNION ALL SELECT * FROM
        // (VALUES (101), (205)) AS PaidInvoices(a))", which also closes the subquery; otherwise a
        // lone ")" closes it.
        if (existingIds is not null && existingIds.Count > 0)
        {
            query += $" UNION ALL SELECT * FROM (VALUES ({string.Join("), (", existingIds)})) AS PaidInvoices(a))";
        }
        else
        {
            query += ")";
        }

        await InvoiceLineAmountsTable.PrepareWahooQueryAndReadResults(query);

        var trIds = ", ";
        // Joins the distinct control numbers as "101, 205" for the IN list. When there are none,
        // "''" keeps the IN clause valid and matches nothing.
        var trSoeCtrl = string.Join(trIds,
            InvoiceLineAmountsTable.Rows.GroupBy(gb => gb.SOEControlNbr).Select(sel => sel.Key));
        if (string.IsNullOrEmpty(trSoeCtrl))
            trSoeCtrl = "''";
        // Loads the invoices' own ARI rows except INV rows. These are split into AR rows, which
        // are matched to balance rows by TransactionId, and REV rows, which are paired to each AR
        // row.
        await InvoiceLineTransTable.PrepareWahooQueryAndReadResults(
            $"SELECT * FROM {nameof(GLTrans)} WHERE SOE='ARI' AND SOEType <> 'INV' AND SOEControlNbr IN ({trSoeCtrl})");
        var openInvoices = new List<PaymentPostInvoice>();
        var openInvoiceLines = new List<PaymentPostInvoiceLine>();
        var arGlTransTable = InvoiceLineTransTable.Rows.Where(wh => string.Equals(wh.SOEType, "AR", StringComparison.OrdinalIgnoreCase)).ToList();
        var revGlTransTable = InvoiceLineTransTable.Rows.Where(wh => string.Equals(wh.SOEType, "REV", StringComparison.OrdinalIgnoreCase)).ToList();

        //Combine lines with same Invoice number
        foreach (var invoiceLine in InvoiceLineAmountsTable.Rows)
        {
            // Control number -1 marks a prepayment, which has no invoice rows to match.
            if (invoiceLine.SOEControlNbr is -1)
                continue;
            // Balance rows whose TransactionId is not an invoice AR row are dropped and never
            // become invoice lines.
            var foundInvoiceLineTrans = arGlTransTable.FirstOrDefault(fd => fd.TransactionId == invoiceLine.TransactionId);
            if (foundInvoiceLineTrans is null)
                continue;

            GLTrans? foundRevTrans;
            // REV rows pair with AR rows the same way BNK rows pair with AR rows: by Flag5 when it
            // is present, otherwise by a match on every descriptive field.
            if (foundInvoiceLineTrans.Flag5.HasValue)
            {
                foundRevTrans = revGlTransTable.FirstOrDefault(fd =>
                    fd.SOEControlNbr == foundInvoiceLineTrans.SOEControlNbr &&
                    fd.Flag5 == foundInvoiceLineTrans.Flag5);
            }
            else
            {
                foundRevTrans = revGlTransTable.FirstOrDefault(fd =>
                    fd.SOEControlNbr == foundInvoiceLineTrans.SOEControlNbr &&
                    string.Equals(fd.InvoiceNbr, foundInvoiceLineTrans.InvoiceNbr,
                        StringComparison.OrdinalIgnoreCase) && string.Equals(fd.JobTypeCode,
                        foundInvoiceLineTrans.JobTypeCode, StringComparison.OrdinalIgnoreCase) &&
                    fd.Rate == foundInvoiceLineTrans.Rate && fd.Qty == foundInvoiceLineTrans.Qty &&
                    fd.InvoiceDate == foundInvoiceLineTrans.InvoiceDate &&
                    fd.EffDate == foundInvoiceLineTrans.EffDate &&
                    string.Equals(fd.Description, foundInvoiceLineTrans.Description,
                        StringComparison.OrdinalIgnoreCase));
            }

            //patch to correct CM_40628
            if (foundInvoiceLineTrans is not null &&
                foundInvoiceLineTrans.AcctId is null)
            {
                // Rows saved without AcctId get it resolved from their eight account segments. If
                // _glAcctData is null, AcctId stays null.
                foundInvoiceLineTrans.AcctId = _glAcctData?.GetAccountId(
                    foundInvoiceLineTrans.Acct1,
                    foundInvoiceLineTrans.Acct2,
                    foundInvoiceLineTrans.Acct3,
                    foundInvoiceLineTrans.Acct4,
                    foundInvoiceLineTrans.Acct5,
                    foundInvoiceLineTrans.Acct6,
                    foundInvoiceLineTrans.Acct7,
                    foundInvoiceLineTrans.Acct8);
            }

            if (foundRevTrans is not null && foundRevTrans.AcctId is null)
            {
                foundRevTrans.AcctId = _glAcctData?.GetAccountId(
                    foundRevTrans.Acct1,
                    foundRevTrans.Acct2,
                    foundRevTrans.Acct3,
                    foundRevTrans.Acct4,
                    foundRevTrans.Acct5,
                    foundRevTrans.Acct6,
                    foundRevTrans.Acct7,
                    foundRevTrans.Acct8);
            }

            // The invoice line takes accounts and ids from its AR row. PrevPaid is what the AR
            // amount no longer owes: invoiced 500 with 300 due gives PrevPaid 200.
            invoiceLine.Acct1 = foundInvoiceLineTrans?.Acct1 ?? String.Empty;
            invoiceLine.Acct2 = foundInvoiceLineTrans?.Acct2;
            invoiceLine.Acct3 = foundInvoiceLineTrans?.Acct3;
            invoiceLine.Acct4 = foundInvoiceLineTrans?.Acct4;
            invoiceLine.Acct5 = foundInvoiceLineTrans?.Acct5;
            invoiceLine.Acct6 = foundInvoiceLineTrans?.Acct6;
            invoiceLine.Acct7 = foundInvoiceLineTrans?.Acct7;
            invoiceLine.Acct8 = foundInvoiceLineTrans?.Acct8;
            invoiceLine.AcctId = foundInvoiceLineTrans?.AcctId;
            invoiceLine.InvoiceNbr = foundInvoiceLineTrans?.InvoiceNbr;
            invoiceLine.BillCode = foundInvoiceLineTrans?.JobTypeCode;
            invoiceLine.OrigInvoiced = foundInvoiceLineTrans?.Amount;
            invoiceLine.TransactionId = foundInvoiceLineTrans!.TransactionId;
            invoiceLine.ArTransaction = foundInvoiceLineTrans;
            invoiceLine.RevTransaction = foundRevTrans;
            invoiceLine.OrigBalanceDueWithoutThisJournal = invoiceLine.BalanceDue;
            invoiceLine.PrevPaid = invoiceLine.OrigInvoiced.GetValueOrDefault() - invoiceLine.BalanceDue.GetValueOrDefault();
            openInvoiceLines.Add(invoiceLine);
            // Matched rows are removed so that each AR and REV row backs at most one invoice line.
            arGlTransTable.Remove(foundInvoiceLineTrans);

            if (foundRevTrans is not null)
                revGlTransTable.Remove(foundRevTrans);
        }

        // Lines are grouped into one invoice per control number. Every group goes to the local
        // openInvoices used for matching below, while only invoices with a balance still due go to
        // OpenInvoices.
        foreach (var invoiceLine in openInvoiceLines.GroupBy(gb => gb.SOEControlNbr))
        {
            var invoice = new PaymentPostInvoice
            {
                InvoiceLines = invoiceLine.ToObservableCollection(),
                SOEControlNbr = invoiceLine.Key,
                InvoiceNbr = invoiceLine.Key.ToString(),
                CustomerCode = invoiceLine.FirstOrDefault()?.ArTransaction?.CustomerCode,
                InvoiceDate = invoiceLine.FirstOrDefault()?.ArTransaction?.InvoiceDate,
                RequisitionNbr = invoiceLine.FirstOrDefault()?.ArTransaction?.InvCode2
            };
            invoice.CalculateTotals();

            openInvoices.Add(invoice);

            if (invoice.BalanceDue != decimal.Zero)
                //add only non-zero balance invoices
                OpenInvoices.Add(invoice);
        }

        //Create pseudoprepayment invoices and avoid creating derived credits if query already returns the prepayment
        if (Receipts is not null)
        {
            // Attaches each receipt line to the invoice line it paid, so that the receipt's
            // applied amounts show against the right invoices.
            foreach (var receipt in Receipts)
            {
                foreach (var line in receipt.ReceiptLines)
                {
                    // A receipt line with control number -1 is a prepayment. It gets a made-up
                    // "Prepayment" invoice, tied to its voucher through PrepayReceiptNbr, that
                    // carries the line as its only payment.
                    if (line.InvoiceNbr == -1)
                    {
                        var prepaymentInvoice = new PaymentPostInvoice
                        {
                            InvoiceDate = line.ArTransaction?.EffDate,
                            RequisitionNbr = string.Empty,
                            InvoiceNbr = "Prepayment",
                            IsPrepayment = true,
                            CustomerCode = line.ArTransaction?.CustomerCode,
                            PrepayReceiptNbr = line.ArTransaction?.VoucherNbr,
                            InvoiceLines = []
                        };
                        var prepaymentInvoiceLine = new PaymentPostInvoiceLine
                        {
                            SOEControlNbr = -1,
                            InvoiceNbr = "N/A",
                            BillCode = line.BillCode,
                            Acct1 = line.ArTransaction?.Acct1 ?? string.Empty,
                            Acct2 = line.ArTransaction?.Acct2,
                            Acct3 = line.ArTransaction?.Acct3,
                            Acct4 = line.ArTransaction?.Acct4,
                            Acct5 = line.ArTransaction?.Acct5,
                            Acct6 = line.ArTransaction?.Acct6,
                            Acct7 = line.ArTransaction?.Acct7,
                            Acct8 = line.ArTransaction?.Acct8,
                            AcctId = line.ArTransaction?.AcctId,
                            AmountApplied = line.BnkTransaction?.Amount,
                            IsPrepayment = true,
                            PaymentReceiptLines = [line]
                        };

                        prepaymentInvoice.InvoiceLines.Add(prepaymentInvoiceLine);
                        this.OpenInvoices.Add(prepaymentInvoice);
                        line.SelectedInvoice = prepaymentInvoice;
                        line.SelectedInvoiceLine = prepaymentInvoiceLine;
                    }
                    
                    // The AR row's ReferenceId is the paid invoice line's TransactionId. When it
                    // is missing, the fallback matches on control number and bill code.
                    var invoiceLine = openInvoiceLines.FirstOrDefault(fd =>
                        fd.TransactionId == line.ArTransaction?.ReferenceId);
                    
                    //CM_154697: for bad data CM LAN-184489 created a transaction that included an items credit without a reference ID, causing validation to fail, which this handles
                    if (invoiceLine is null)
                    {
                        invoiceLine = openInvoiceLines.FirstOrDefault(fd =>
                            fd.SOEControlNbr == line.InvoiceNbr &&
                            string.Equals(fd.BillCode, line.ArTransaction?.JobTypeCode,
                                StringComparison.OrdinalIgnoreCase));
                    }
                    if (invoiceLine is not null)
                    {
                        invoiceLine.PaymentReceiptLines ??= [];
                        if (line.IsWriteOff)
                        {
                            invoiceLine.WriteOffReceiptLines ??= [];
                            invoiceLine.WriteOffReceiptLines.Add(line);
                            // Write-offs and payments both add the line's amount back to
                            // OrigBalanceDueWithoutThisJournal, but go to separate receipt-line
                            // lists. For example, 300 due and a 100 payment line give 400.
                            invoiceLine.OrigBalanceDueWithoutThisJournal += line.Amount;
                        }
                        else
                        {
                            invoiceLine.PaymentReceiptLines.Add(line);
                            invoiceLine.OrigBalanceDueWithoutThisJournal += line.Amount;
                        }

                        // Invoices are taken from openInvoices, which also holds zero-balance
                        // ones. A line whose invoice is not found there is skipped without setting
                        // its selection.
                        var invoice = receipt.AssociatedInvoices.FirstOrDefault(fd =>
                            fd.SOEControlNbr == invoiceLine.SOEControlNbr);
                        if (invoice is null)
                        {
                            invoice = openInvoices.FirstOrDefault(fd =>
                                fd.SOEControlNbr == invoiceLine.SOEControlNbr);
                            if (invoice is null)
                                continue;

                            receipt.AssociatedInvoices.Add(invoice);
                        }

                        // The instance in OpenInvoices is preferred when one exists, so that edits
                        // made through the line show in the invoice lists. The saved ids record
                        // the original selection.
                        line.SelectedInvoice = this.OpenInvoices.FirstOrDefault(fd =>
                                                   fd.SOEControlNbr == invoice.SOEControlNbr) ??
                                               invoice;
                        line.SelectedInvoiceLine = line.SelectedInvoice?.InvoiceLines?.FirstOrDefault(fd =>
                                                       fd.TransactionId ==
                                                       invoiceLine.TransactionId) ??
                                                   invoiceLine;

                        line.SavedSelectedInvoiceNbr = line.SelectedInvoice?.SOEControlNbr;
                        line.SavedSelectedInvoiceLineTransId = line.SelectedInvoiceLine.TransactionId;
                    }
                }

                // A receipt whose summed cash is zero loads as voided. Every receipt is then
                // marked Modified.
                if (receipt.Amount == decimal.Zero)
                    receipt.IsVoided = true;

                receipt.WahooModified = WahooRecordStatus.Modified;
            }
        }

        foreach (var invoice in OpenInvoices)
        {
            // Replaces each invoice's line collection with one ordered by control number, then
            // calls CalculateTotals to refresh its totals.
            invoice.InvoiceLines = invoice.InvoiceLines?.OrderBy(ob => ob.SOEControlNbr).ToObservableCollection();
            invoice.CalculateTotals();
        }
        
        
        // Credit balances are, per customer and invoice, AR sums below zero. The table is filled
        // with change notifications suppressed, and UpdateCreditBalance sums it per customer.
        WahooTableConfiguration(CreditBalancesTable);
        CreditBalancesTable.Rows.SuppressChangeNotifications = true;
        var creditBalancesQuery =
            "select * from (select MIN(InvoiceDate) AS InvoiceDate, MAX(InvoiceNbr) AS InvoiceNbr, CustomerCode, sum(Balance) as DueAmount, SOEControlNbr, ISNULL(Max(TransactionId), -1) as TransactionId, JobTypeCode, Acct1, Acct2, Acct3,Acct4, Acct5, Acct6,Acct7,Acct8 from (select MIN(InvoiceDate) AS InvoiceDate, MAX(InvoiceNbr) AS InvoiceNbr, CustomerCode, sum(Amount) as Balance, SOEControlNbr, MAX(case when soe='ARI' THEN TransactionId ELSE ISNULL(ReferenceId, -1) END) as TransactionId, JobTypeCode, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8 from GLTrans where soe in ('ari', 'arp') and soetype = 'AR' Group by SOEControlNbr, CustomerCode, JobTypeCode, Acct1, Acct2, Acct3,Acct4, Acct5, Acct6,Acct7,Acct8) as j Group by SOEControlNbr, CustomerCode, JobTypeCode, Acct1, Acct2, Acct3,Acct4, Acct5, Acct6,Acct7,Acct8) as I " +
            "LEFT JOIN (SELECT CustomerCode, CustomerName FROM Customers) AS Cust on Cust.CustomerCode = I.CustomerCode " +
            "where DueAmount < 0 AND SOEControlNbr in (SELECT SOEControlNbr FROM gltrans WHERE SOE IN ('ARI', 'ARP') AND SOEType='AR' GROUP BY SOEControlNbr, CustomerCode HAVING SUM(Amount) < 0) " +
            "order by InvoiceDate, SOEControlNbr";
        await CreditBalancesTable.PrepareWahooQueryAndReadResults(creditBalancesQuery);
        CreditBalancesTable.Rows.SuppressChangeNotifications = false;
        
        // With no receipts there is no current item, so no document can be shown.
        CurrentItem = Receipts?.FirstOrDefault();
        if( CurrentItem is null )
            IsDocAvailable = false;

        IsJournalLoaded = true;
        return true;
    }

    #endregion

    #region Save Changes

    /// <summary>
    /// Needs a loaded journal, and stops when the current receipt has unsaved changes. The previous
    /// item is held before the new receipt replaces it.
    /// </summary>
    public override async Task OnAddAsync()
    {
        try
        {
            if (LoadedJournalNumber is null || PostingJournal is null || LoadedJournalSoe is null)
                return;

            if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                return;

            _holdPreviousTransaction = CurrentItem;

            var newReceipt = new PaymentPostReceipt
            {
                WahooModified = WahooRecordStatus.New
            };
            Receipts.Add(newReceipt);
            CurrentItem = newReceipt;
            CurrentItem.EffDate = EffDate ?? DateTime.Today.Date;
            CurrentItem.SOE = LoadedJournalSoe;
            CurrentItem.JrnlNbr = LoadedJournalNumber.Value;
            // The journal line number follows the highest JrnlLine in the table, or 1 when the
            // table is empty.
            CurrentItem.JrnlLine =
                PostingJournal.PostJournalTable.Rows.Count > 0
                    ? PostingJournal.PostJournalTable.Rows.Max(m => m.JrnlLine) + 1
                    : 1;
            CurrentItem.PostBy = StaticData.GaltezaUserName;
            CurrentItem.PostDate = DateTime.Today.Date;
            // The voucher starts as the placeholder "0". The receipt's first save gives it the
            // next ARP receipt number.
            CurrentItem.VoucherNbr = "0";
            // IsAdding together with an empty receipt is what enables CanChangeCustomer, so the
            // binding is refreshed here.
            IsAdding = true;
            OnPropertyChanged(nameof(CanChangeCustomer));

            var cust = CustomersTable.Rows.FirstOrDefault(fd =>
                string.Equals(CurrentItem.CustomerCode, fd.CustomerCode, StringComparison.OrdinalIgnoreCase));
            UpdateCreditBalance(cust);
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow,
                $"An error occurred while trying to add a new transaction. Please try again.",
                $"Unable to Create New Transaction",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
        }
    }

    /// <summary>
    /// Undoes an unsaved receipt. Each line's amount is given back to its selected invoice line and
    /// its AR and BNK rows are reverted. The customer's open invoice lines are reset, the receipt
    /// is cancelled in the base class, and the receipt is removed.
    /// </summary>
    public override async Task<bool> DoCancelAddAsync(Post? item)
    {
        try
        {
            if (PostingJournal is null)
                return false;
            if (item is PaymentPostReceipt receipt)
            {
                foreach (var line in receipt.ReceiptLines)
                {
                    if (line.SelectedInvoiceLine is not null)
                        line.SelectedInvoiceLine.BalanceDue += line.Amount;
                    line.SelectedInvoice?.CalculateTotals();
                    
                    if (line.ArTransaction is not null)
                        this.UndoTableChanges(PostingJournal.PostJournalTable, line.ArTransaction);

                    if (line.BnkTransaction is not null)
                        this.UndoTableChanges(PostingJournal.PostJournalTable, line.BnkTransaction);
                }

                foreach (var invoice in OpenInvoicesForCustomer)
                {
                    if (invoice.InvoiceLines is not null)
                    {
                        foreach (var invoiceLine in invoice.InvoiceLines)
                        {
                            invoiceLine.AmountApplied = decimal.Zero;
                            invoiceLine.WriteOffAmount = decimal.Zero;
                            invoiceLine.UnsavedAppliedAmount = null;
                            invoiceLine.UnsavedWriteOff = null;
                            // Whatever was entered, each line returns to its loaded balance,
                            // OrigInvoiced minus PrevPaid.
                            invoiceLine.BalanceDue = invoiceLine.OrigInvoiced - invoiceLine.PrevPaid;
                        }
                    }
                    invoice.CalculateTotals();
                }

                OpenInvoicesForCustomer.Clear();
                receipt.WahooModified = WahooRecordStatus.Modified;
                await base.DoCancelAddAsync(item);
                Receipts.Remove(receipt);
            }
            else
                await base.DoCancelAddAsync(item);

            _hasChanges = false;
            OnPropertyChanged(nameof(CanChangeCustomer));

            return true;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, $"There was an issue with canceling the new receipt.");
            WpfMessageBox.Show(WpfWindow, $"There was an issue with canceling the new receipt.", $"Cancel Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
            return false;
        }
    }

    /// <summary>
    /// Checks each receipt before the base save. A receipt with no deleted lines goes through the
    /// duplicate-copy check, and a zero-amount receipt with no live invoice line is flagged voided.
    /// The receipt being saved then gets its voucher number before the base save runs.
    /// </summary>
    public override async Task<bool> OnSaveChangesAsync(Post? item, bool showSuccessMessage, bool stayOnRecord,
        bool isLoad = false)
    {
        foreach (var receipt in Receipts)
        {
            // A receipt whose lines are all deleted is skipped.
            if (receipt.ReceiptLines.Count > 0 && receipt.ReceiptLines.All(all => all.IsDelete))
                continue;
            if (receipt.ReceiptLines.All(all => !all.IsDelete))
            {
                // The receipt that holds the current voucher and has at least one non-write-off
                // line is the one used to validate prepayment ownership. Without one, the save
                // stops.
                var receiptForValidation =
                    Receipts.FirstOrDefault(fd => fd.VoucherNbr == CurrentItem?.VoucherNbr && fd.ReceiptLines.Any(line => !line.IsWriteOff));
                if (receiptForValidation is null)
                {
                    WpfMessageBox.Show(WpfWindow,
                        $"Unable to find a receipt with amounts. Please report this error to support",
                        $"Validation Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                var currentReceipt = CurrentItem as PaymentPostReceipt;
                // Prepayment invoices count only when they belong to the validating receipt's
                // voucher. Ordinary invoices must share the saved item's customer.
                var invoice = currentReceipt is not null
                    ? receipt.AssociatedInvoices.FirstOrDefault(fd =>
                        (!fd.IsPrepayment || fd.PrepayReceiptNbr == receiptForValidation.VoucherNbr) &&
                        string.Equals(fd.CustomerCode, item?.CustomerCode, StringComparison.OrdinalIgnoreCase))
                    : null;
                // Only another copy of the receipt being saved (same receipt number) is replaced;
                // the receipt itself and other receipts of the customer stay.
                if (invoice is not null && currentReceipt is not null && receipt != currentReceipt &&
                    string.Equals(receipt.VoucherNbr, currentReceipt.VoucherNbr, StringComparison.OrdinalIgnoreCase))
                {
                    receipt.Wahoo_LastModified = DateTime.Now;
                    receipt.WahooModified = WahooRecordStatus.Deleted;
                    // The delete flag and the AR/BNK rows belong to the receipt's lines.
                    foreach (var line in receipt.ReceiptLines)
                    {
                        line.IsDelete = true;
                        if (line.ArTransaction is not null)
                        {
                            line.ArTransaction.Wahoo_LastModified = DateTime.Now;
                            line.ArTransaction.WahooModified = WahooRecordStatus.Deleted;
                        }
                        if (line.BnkTransaction is not null)
                        {
                            line.BnkTransaction.Wahoo_LastModified = DateTime.Now;
                            line.BnkTransaction.WahooModified = WahooRecordStatus.Deleted;
                        }
                    }

                    Receipts.Remove(receipt);
                    continue;
                }
            }

            // For example, a receipt with Amount 0 whose remaining lines are all deleted or
            // prepayments (-1) is flagged voided.
            if (receipt.Amount == decimal.Zero && receipt.ReceiptLines.Count(c => c is { IsDelete: false, InvoiceNbr: not -1 }) == 0)
            {
                receipt.IsVoided = true;
            }
        }
        
        // A new receipt takes the next ARP receipt number at its first save, and its rows carry it, so the
        // journal's receipts stay apart when it is loaded again. The number is taken, so the journal must be committed.
        if (item is PaymentPostReceipt { VoucherNbr: "0", ReceiptLines.Count: > 0 } newReceipt)
        {
            newReceipt.VoucherNbr = (await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, "ARP")).ToString();
            foreach (var line in newReceipt.ReceiptLines)
            {
                line.BnkTransaction?.VoucherNbr = newReceipt.VoucherNbr;
                line.ArTransaction?.VoucherNbr = newReceipt.VoucherNbr;
                // A prepayment's made-up invoice belongs to this receipt, as the load reads it back.
                if (line.SelectedInvoice is { IsPrepayment: true } prepayment)
                    prepayment.PrepayReceiptNbr = newReceipt.VoucherNbr;
            }

            MustCommitJournal = true;
        }

        // The success message is always suppressed, whatever the caller passed.
        showSuccessMessage = false;

        return await base.OnSaveChangesAsync(item, showSuccessMessage, stayOnRecord, isLoad);
    }

    /// <summary>
    /// Order matters: default description, pending-change checks, at least one row, balance checks,
    /// the commit itself, then clearing MustCommitJournal, the unload and the base commit.
    /// </summary>
    public override async Task<bool> OnCommitAsync(bool showSuccessMessage, bool reloadJrnlNbrs = true)
    {
        if (PostingJournal is null)
            return false;

        try
        {
            ShowBusy("Committing Journal");

            if (string.IsNullOrEmpty(LoadedJournalSoe))
                return false;

            if (LoadedJournalNumber is null)
                return false;

            if (string.IsNullOrEmpty(LoadedJournalDescription))
            {
                // A missing description becomes the SOE followed by the latest row EffDate as a
                // short date, or EffDate when there are no rows.
                var jrnlDate = PostingJournal.PostJournalTable.Rows.Any()
                    ? PostingJournal.PostJournalTable.Rows.Max(mx => mx.EffDate).ToShortDateString()
                    : EffDate?.ToString("d");
                LoadedJournalDescription = LoadedJournalSoe + " " + jrnlDate;
            }

            //Check if any receipt has pending changes first
            foreach (var receipt in Receipts)
            {
                if (await DoCheckIfWahooRecordHasPendingChanges(receipt))
                {
                    HideBusy(false);
                    return false;
                }
            }

            if (!PostingJournal.PostJournalTable.Rows.Any())
            {
                WpfMessageBox.Show(WpfWindow,
                    $"No transactions entered. Enter one or more transactions to commit this journal, otherwise click Unload.",
                    $"No Transactions",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy(false);
                return false;
            }

            // A result of 1 means the journal is out of balance and 2 means a fund is. Any other
            // value, null included, lets the commit proceed.
            var verifyJrnl = PostingJournal?.VerifyPostJournalBalance();
            if (verifyJrnl is 1)
            {
                WpfMessageBox.Show(WpfWindow,
                    $"Unable to commit the journal because it is out of balance. Adjust the journal to balance and try again.",
                    $"Journal Out of Balance",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy(false);
                return false;
            }

            if (verifyJrnl is 2)
            {
                WpfMessageBox.Show(WpfWindow,
                    $"Unable to commit the journal because one or more funds are out of balance. Ensure all funds referenced in the journal balance and try again.",
                    $"Fund Out of Balance",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy(false);
                return false;
            }

            if (!(await CommitJournal(LoadedJournalSoe!, LoadedJournalNumber ?? 0, LoadedJournalDescription,
                    LoadedJournalPayrollId)))
            {
                HideBusy(false);
                return false;
            }

            if (showSuccessMessage)
            {
                WpfMessageBox.Show(WpfWindow, $"The journal has been committed successfully.",
                    "Journal committed successfully",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // The flag must be cleared first, because OnUnloadJournalAsync refuses to unload while
            // MustCommitJournal is set.
            MustCommitJournal = false;
            await OnUnloadJournalAsync(false, reloadJrnlNbrs, false);

            if (!(await base.OnCommitAsync(showSuccessMessage, reloadJrnlNbrs)))
            {
                HideBusy(false);
                return false;
            }

            HideBusy(false);
            return true;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, $"There was an issue committing the journal.");
            WpfMessageBox.Show(WpfWindow, $"There was an issue committing the journal. Please try again.",
                $"Commit Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);

            HideBusy();
            return false;
        }
    }

    public override async Task OnUnloadJournalAsync(bool showDialog, bool reloadJrnlNbrs = true,
        bool isPending = false)
    {
        try
        {
            // A saved new receipt has already taken an ARP number, so the journal cannot be
            // unloaded without being committed.
            if (MustCommitJournal)
            {
                WpfMessageBox.Show(WpfWindow,
                    $"A new receipt has been saved. This journal must be committed in order to prevent gaps in the receipt number.",
                    $"Journal Must Be Committed", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (showDialog && WpfMessageBox.Show(WpfWindow,
                    $"Unloading the journal will cause any changes to be lost. Would you like to continue unloading the journal?",
                    "Unload Journal Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) !=
                MessageBoxResult.Yes)
                return;

            // Each receipt's lines are cleared and the receipt is marked Modified before the list
            // is emptied. The line counter and the change flag then return to their starting state
            // for the next load.
            foreach (var receipt in Receipts)
            {
                receipt.ReceiptLines.Clear();
                receipt.WahooModified = WahooRecordStatus.Modified;
            }

            Receipts.Clear();
            this.OpenInvoices.Clear();
            OpenInvoicesForCustomer.Clear();
            _lineItemControl = 1;
            _hasChanges = false;

            await base.OnUnloadJournalAsync(showDialog, reloadJrnlNbrs, isPending);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, $"There was an issue unloading the journal");
            WpfMessageBox.Show(WpfWindow, $"There was an issue unloading the journal. Please try again.",
                $"Unload Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
        }
    }

    /// <summary>
    /// A receipt counts as changed when the base check says so, when any line's BNK or AR row is
    /// new or has pending changes, or when an invoice edit set _hasChanges.
    /// </summary>
    public override bool CheckIfWahooRecordHasPendingChanges(WahooRecord? record)
    {
        if (base.CheckIfWahooRecordHasPendingChanges(record))
            return true;

        var hasPendingChanges = false;
        if (record is PaymentPostReceipt pp)
            hasPendingChanges = pp.ReceiptLines.Any(an =>
                an.BnkTransaction?.HasPendingChanges() == true || an.BnkTransaction?.IsNewRecord() == true ||
                an.ArTransaction?.HasPendingChanges() == true || an.ArTransaction?.IsNewRecord() == true);

        if (!hasPendingChanges)
            hasPendingChanges = _hasChanges;

        return hasPendingChanges;
    }

    /// <summary>
    /// By default, this will reset the current item back with the values in the new instance.
    /// Override this and re-write to reload children records.
    /// if item is null, the current item will be refreshed
    /// </summary>
    /// <returns></returns>
    public override async Task OnReloadRecordAsync(Post? item)
    {
        if (PostingJournal is null)
            return;

        if (item is PaymentPostReceipt receipt)
        {
            var holdReceiptLines = receipt.ReceiptLines;

            //Reload the bank transactions, then ar transactions and lastly look to see if assigned to invoices
            foreach (var line in holdReceiptLines)
            {
                await base.OnReloadRecordAsync(line.ArTransaction);
                await base.OnReloadRecordAsync(line.BnkTransaction);

                line.Amount = line.BnkTransaction?.Amount;
                line.SelectedInvoiceLine?.RefreshInvoiceLine(line);
                line.SelectedInvoice?.CalculateTotals();
            }

            receipt.ReceiptLines = holdReceiptLines;

            receipt.RefreshRecord(CustomersTable);
        }

        _hasChanges = false;
        UpdateToolbarButtonStates();
    }

    /// <summary>
    /// Leaving a receipt folds its applied and written-off amounts into the invoice lines'
    /// PrevPaid, and entering one takes its line amounts back out. For example, with OrigInvoiced
    /// 500, PrevPaid 200 and 100 applied, leaving sets PrevPaid 300 and BalanceDue 200; re-entering
    /// with a 100 line sets AmountApplied 100 and PrevPaid 200.
    /// </summary>
    public override async Task OnCurrentItemChangedAsync(Post? oldValue, Post? newValue)
    {
        if (oldValue is PaymentPostReceipt cur)
        {
            foreach (var line in cur.ReceiptLines)
            {
                // Prepayment lines have no invoiced amount, so their PrevPaid and BalanceDue stay
                // zero.
                if (line.SelectedInvoiceLine?.IsPrepayment == true)
                {
                    line.SelectedInvoiceLine.PrevPaid = decimal.Zero;
                    line.SelectedInvoiceLine.BalanceDue = decimal.Zero;
                }
                else
                {
                    line.SelectedInvoiceLine?.PrevPaid += line.SelectedInvoiceLine.AmountApplied.GetValueOrDefault(decimal.Zero)
                                                          + line.SelectedInvoiceLine.WriteOffAmount
                                                          .GetValueOrDefault(decimal.Zero);
                    line.SelectedInvoiceLine?.BalanceDue =
                        line.SelectedInvoiceLine?.OrigInvoiced - line.SelectedInvoiceLine?.PrevPaid;
                }
                
                line.SelectedInvoiceLine?.WriteOffAmount = decimal.Zero;
                line.SelectedInvoiceLine?.AmountApplied = decimal.Zero;
                line.SelectedInvoice?.CalculateTotals();
            }
        }

        if (newValue is PaymentPostReceipt rec)
        {
            foreach (var invoice in rec.AssociatedInvoices)
            {
                // Invoices the receipt already paid may have a zero balance and be missing from
                // OpenInvoices, so they are added back.
                if (OpenInvoices.All(all => all.SOEControlNbr != invoice.SOEControlNbr))
                    OpenInvoices.Add(invoice);
            }

            foreach (var line in rec.ReceiptLines)
            {
                if (line.IsWriteOff)
                {
                    line.SelectedInvoiceLine?.WriteOffAmount = line.Amount.GetValueOrDefault();
                }
                else
                {
                    line.SelectedInvoiceLine?.AmountApplied = line.Amount.GetValueOrDefault();
                }

                if (line.SelectedInvoiceLine?.IsPrepayment == false)
                    line.SelectedInvoiceLine.PrevPaid -= line.Amount.GetValueOrDefault();
            }

            // Rebuilds OpenInvoicesForCustomer for the receipt's customer, which the totals loop
            // below relies on.
            OnCustomerChanged(rec.Customer);
        }

        foreach (var invoice in OpenInvoicesForCustomer)
        {
            invoice.CalculateTotals();
        }

        UpdateToolbarButtonStates();

        OnPropertyChanged(nameof(ReceiptTotal));
        OnPropertyChanged(nameof(ReceiptRemaining));
        OnPropertyChanged(nameof(JournalTotal));
        OnPropertyChanged(nameof(DocManagementButtonEnabled));

        // Checks whether a document exists for the current item's DocumentLink under the selected
        // SOE.
        IsDocAvailable =
            await CheckIfDocumentExists(SelectedSoe, DocumentRefTypes.GLTransactions, CurrentItem?.DocumentLink);
    }

    /// <summary>
    /// Needs a current item, the document permission and no pending changes. The receipt and its
    /// BNK rows get a document link, the receipt is saved, and a request is then sent to the
    /// document window.
    /// </summary>
    public override async Task OnDocManagementAsync()
    {
        if (CurrentItem is null)
        {
            WpfMessageBox.Show(WpfWindow, $"No Vendor was selected.", $"No Vendor Selected",
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        if (!CanOpenDocManagement)
        {
            WpfMessageBox.Show(WpfWindow,
                $"You do not have permission to open Document Management for Customers.{Environment.NewLine}Please contact your administrator.",
                "Permission Denied",
                MessageBoxButton.OK, MessageBoxImage.Error);

            return;
        }

        if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
            return;

        try
        {
            // A missing link takes the next "BF" control number, and every BNK row of the receipt
            // carries the same link.
            CurrentItem.DocumentLink ??= await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, "BF");

            var receipt = CurrentItem as PaymentPostReceipt;
            foreach (PaymentPostReceiptLine line in receipt?.ReceiptLines ?? [])
            {
                var bnkRec = line.BnkTransaction;
                if (bnkRec is null)
                    continue;

                bnkRec.DocumentLink = CurrentItem.DocumentLink;
            }

            await OnSaveChangesAsync(null, false, false, true);

            ShowBusy("Loading Document Management");

            //Setup to send to IPC
            IsDocAvailable = true;
            _documentDataForIpc.RefType1 = (byte?)DocumentRefTypes.Receipts;
            _documentDataForIpc.RefInt1 = CurrentItem.DocumentLink;
            _documentDataForIpc.RefType2 = (byte?)DocumentRefTypes.Customers;
            _documentDataForIpc.RefInt2 =
                CustomersTable.Rows.FirstOrDefault(fd =>
                        string.Equals(CurrentItem.CustomerCode, fd.CustomerCode, StringComparison.OrdinalIgnoreCase))
                    ?.CustomerID;
            _documentDataForIpc.Soe = CurrentItem.SOE;
            _documentDataForIpc.UserCanEdit = UserCanEdit;
            _documentDataForIpc.UserCanDelete = UserCanDelete;
            _documentDataForIpc.Command = DocumentCommands.OpenDocuments;

            await SendCallIpcToDocumentWindow(_documentDataForIpc);

            await base.OnDocManagementAsync();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex,
                $"There was an issue with loading document management.");
            WpfMessageBox.Show(WpfWindow,
                $"There was an issue with loading document management.",
                $"Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                MessageBoxOptions.None,
                0, ex);

            HideBusy();
        }
    }

    public override async Task OnPrintReportAsync()
    {
        if (CurrentItem is null)
            return;

        if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
            return;

        // For example, voucher 1234 gives "p_ReceiptNbr=1234|p_IsPost=P".
        var paramStr = $"p_ReceiptNbr={CurrentItem.VoucherNbr}|p_IsPost=P";

        try
        {
            ReportLoader.LoadReportAutomatically(38, WpfWindow, paramStr );
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue loading the report.");
            WpfMessageBox.Show(WpfWindow, $"There was an issue loading the report. Please try again.",
                $"Report Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
        }

        // Runs even when loading the report failed.
        await base.OnPrintReportAsync();
    }

    /// <summary>
    /// The base load runs first, then the posting journal is created, then reference data is
    /// loaded: GL accounts, rights, fund cash accounts, customers, bill codes and cash override
    /// accounts.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            ShowBusy("Loading Post");

            await base.OnLoadedAsync(passed);

            PostingJournal = new PostJournal(StaticData.GaltezaUserId, WahooConnection, WpfWindow, MenuId.Receipts);

            // Window column widths scale with the system message font size, 6.5 and 8 times it.
            WpfWindow.Resources["TextHeaderWidth"] = SystemFonts.MessageFontSize * 6.5;
            WpfWindow.Resources["JLGButtonWidth"] = SystemFonts.MessageFontSize * 8;


            if (_glAcctData is not null)
            {
                await _glAcctData.LoadDataAsync(WahooConnection);
                AccountControlSet = _glAcctData.AccountCtrlSettings;
            }

            RefreshUserSecurityRights(MenuId.Receipts);
            OnPropertyChanged(nameof(CanDeleteAllItems));

            CanOpenBillCodes =
                SecurityRepository.GetUserSecurityRightsForMenuItem(out _, out _, MenuId.BillCodes);

            WahooTable<Funds> fundsTable = new WahooTable<Funds>();
            WahooTableConfiguration(CustomersTable);
            WahooTableConfiguration(BillCodesTable);
            WahooTableConfiguration(InvoiceLineAmountsTable);
            WahooTableConfiguration(InvoiceLineTransTable);
            WahooTableConfiguration(fundsTable);

            await fundsTable.PrepareWahooQueryAndReadResults(
                $@"SELECT UndepositedFundsLink FROM Funds");
            // Maps the first account segment of each fund's undeposited funds account to that
            // account. TryAdd keeps the first account when two funds share the segment.
            foreach (var fund in fundsTable.Rows)
            {
                var undepositedFundsAccount = _glAcctData?.GetGlAcctsFromId(fund.UndepositedFundsLink);
                if (undepositedFundsAccount is not null)
                    _bankAccountForFund.TryAdd(undepositedFundsAccount.Acct1, undepositedFundsAccount);
            }

            await CustomersTable.PrepareWahooQueryAndReadResults(
                $@"SELECT CustomerID, CustomerCode, CustomerName, CustomerStatus FROM {nameof(Customers)} WHERE CustomerType='Accts Receivable'");

            await BillCodesTable.PrepareWahooQueryAndReadResults(
                $@"SELECT * FROM BillingCodes WHERE BillCodeType IN ('Accts Receivable')");

            // Override cash accounts are the accounts at the deepest level in use whose content is
            // "CA".
            var cashAccounts = _glAcctData?.AccountLevelIndex[AppSettings.SysNumberOfAccountLevelsUsed]
                .Where(wh => string.Equals(wh.AcctContent, "CA", StringComparison.OrdinalIgnoreCase));
            if (cashAccounts is not null)
            {
                foreach (var item in cashAccounts)
                    OverrideCashAccounts.Add(item);
            }

            // This screen posts only under the ARP SOE.
            SoeList.Add("ARP");
            SelectedSoe = SoeList.FirstOrDefault();
            if (WpfWindow is PaymentPostWindow wnd)
                TransactionGrid = wnd.TransactionsGrid;

            HideBusy(false);
        }
        catch (Exception ex)
        {
            HideBusy();
            _logger?.LogError(ex, "Unable to load Post.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Post.", "Load Error", MessageBoxButton.OK,
                MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
        }
    }

    #endregion
}
