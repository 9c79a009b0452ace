/*
 * Static helpers that query and update a payroll, inventory, fixed-asset and general-ledger
 * database through ISqlInterfaceCalls. Simple existence checks run a scalar query and treat a
 * non-null result as a match. List and record lookups read rows into a typed WahooTable and return
 * either the first row or an observable collection. CreateBankEntry and
 * CreateCompTimeReversalEntries build new rows from existing ones. MaintToolbarButton is a
 * bindable toolbar item.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using System.Windows.Input;
using System.Windows.Media;
using WahooORM;

namespace WelraBex.Common;

public partial class MaintToolbarButton : ObservableObject
{
    public string? LabelText { get; set; }
    public ImageSource? Icon { get; set; }
    public ICommand? Command { get; set; }
    public object? CommandParameter { get; set; }

    /// <summary>
    /// Only Enabled is generated as an observable property; the other four are plain properties
    /// that raise no change notification. A new button starts disabled.
    /// </summary>
    [ObservableProperty] private bool enabled = false;
}

public static class CogMsdbHelpers
{
    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. O'Brien becomes
    /// O''Brien. A null stays null and interpolates as empty text.
    /// </summary>
    private static string? SqlEscape(string? value) => value?.Replace("'", "''");

    public static async Task<bool> CheckIfFixedAssetCodeExists(string fixedAssetCode, ISqlInterfaceCalls wahooSqlConnection)
    {
        // The scalar is non-null only when some row has this code. The trailing 0 is passed in the
        // same position that the locked helpers below name transaction.
        var fixedAssetIdScalerResult = await wahooSqlConnection.ExecuteScalerAsync<int?>($"select FixedAssId from FixedAss where Code='{SqlEscape(fixedAssetCode)}'", 0);
        if (fixedAssetIdScalerResult != null)
        {
            return true;
        }
        return false;
    }

    public static async Task<bool> CheckIfEmployeeExists(string employeeNumber, ISqlInterfaceCalls wahooSqlConnection)
    {
        var employeeIdScalerResult = await wahooSqlConnection.ExecuteScalerAsync<int?>($"select PrFileId from PrFile where EmpNbr='{SqlEscape(employeeNumber)}'", 0);
        if (employeeIdScalerResult != null)
        {
            return true;
        }
        return false;  
    }

    public static async Task<bool> CheckIfInventoryCodeExists(string inventoryCode, ISqlInterfaceCalls wahooSqlConnection)
    {
        var invidScalerResult = await wahooSqlConnection.ExecuteScalerAsync<int?>($"select InventorId from Inventor where Code='{SqlEscape(inventoryCode)}'", 0);
        if(invidScalerResult != null)
        {
            return true;
        }
        return false;
    }

    public static async Task<bool> CheckIfJournalExists(int journalNumber, string soe, ISqlInterfaceCalls wahooSqlConnection)
    {
        // A journal usually spans many GLTrans lines, and only existence matters here, so Top 1 is
        // enough.
        var result = await wahooSqlConnection.ExecuteScalerAsync<int?>($@"select Top 1 TransactionId from GLTrans where JrnlNbr={journalNumber} and SOE='{SqlEscape(soe)}'", 0);
        if (result != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static async Task<SynchronizedObservableCollection<JournalDates>> GetDateListFromJournal(int journalNumber, string soe, ISqlInterfaceCalls wahooConnection)
    {
        using var jrnldatetable = new WahooTable<JournalDates>(wahooConnection);

        // The alias JournalDate matches the JournalDates property. Dates are distinct and come
        // newest first.
        await jrnldatetable.PrepareWahooQueryAndReadResults(@"select Distinct(EffDate) as JournalDate from GLTrans where jrnlnbr=" + journalNumber +
            $@" and SOE='{SqlEscape(soe)}' order by JournalDate DESC", 0);

        return jrnldatetable.Rows.ToWahooObservableCollection();
    }


    /// <summary>
    /// A null link returns null without querying. Otherwise it returns the first matching account,
    /// or null if none matches.
    /// </summary>
    public static async Task<GLAccts?> ResolveAccountLink(int? accountLink, ISqlInterfaceCalls wahooSqlConnection)
    {
        if (accountLink == null)
        {
            return null;
        }
        using var results = new WahooTable<GLAccts>(wahooSqlConnection);

        await results.PrepareWahooQueryAndReadResults("select * from GLAccts where AutoIncrementID=" + accountLink, 0);

        return results.Rows.FirstOrDefault();
    }

    public static async Task<InventoryOnHand?> GetInventoryOnHand(
    ISqlInterfaceCalls wahooconntype,
    string? code = null,
    int invid = -1,
    bool onqty = true,
    bool onamt = true,
    bool onpending = false,
    bool onorder = false)
    {
        // The user id comes from StaticData. Change notifications are suppressed before the rows
        // are read.
        using var table = new WahooTable<InventoryOnHand>(wahooconntype) { UserId = StaticData.GaltezaUserId };
        table.Rows.SuppressChangeNotifications = true;

        // The booleans interpolate as True or False. A null code becomes N''. For example, code
        // null and invid 42 give @pInvCode= N'',@pInvId=42,@pGetQty=True.
        var sqlProcedureCall =
            $"EXEC [dbo].[InventoryOnHandValues] " +
            $"@pInvCode= N'{SqlEscape(code)}'," +
            $"@pInvId={invid}," +
            $"@pGetQty={onqty}," +
            $"@pGetAmount={onamt}," +
            $"@pGetPending={onpending}," +
            $"@pGetOnOrder={onorder}";

        await table.PrepareWahooQueryAndReadResults(sqlProcedureCall, 0);

        return table.Rows.FirstOrDefault();
    }

    /// <summary>
    /// Returns false and writes nothing unless the employee has a PrBanks row with this bank code
    /// and Status 'A'. Otherwise it adds one BankHist row and returns true.
    /// </summary>
    public static async Task<bool> CreateBankEntry(ISqlInterfaceCalls wahooConnType, string empNbr, DateTime effDate, decimal amount,
        string postBy, BnkTypes bankCode, int journalNumber, int journalLine, int wahootransaction = 0)
    {
        using var prbanksinfotable = new WahooTable<PrBanks>(wahooConnType);

        await prbanksinfotable.PrepareWahooQueryAndReadResults($"select * from PrBanks where EmpNbr='{SqlEscape(empNbr)}' and " +
            $"BankCode='{SqlEscape(bankCode.BankCode)}' and Status='A'", 0);

        var prbank = prbanksinfotable.Rows.FirstOrDefault();

        if(prbank== null)
        {
            return false;
        }

        using var bankinfotable = new WahooTable<BankHist>(wahooConnType);
        // Existing BankHist rows for this journal and employee are read into the table before the
        // new row is added, and UpdateAsync later saves through it.
        await bankinfotable.PrepareWahooQueryAndReadResults("select * from BankHist where jrnlnbr=" + journalNumber
           + " and EmpNbr='" + SqlEscape(empNbr) + "';", 0);

        var bankHist = bankinfotable.NewRow(true);
        bankHist.EmpNbr = empNbr;
        bankHist.EffDate = effDate.Date;
        // The amount is stored negated, e.g. 250.00 becomes -250.00. The effective date and post
        // date both keep only the date part.
        bankHist.Amount = amount * -1;
        bankHist.PostBy = postBy;
        bankHist.Source = "PRP";
        bankHist.PostDate = effDate.Date;
        bankHist.BankCode = bankCode.BankCode;
        // The bank parameters are copied from the active PrBanks record found above.
        bankHist.Param1 = prbank.Param1;
        bankHist.Param2 = prbank.Param2;
        bankHist.Param3 = prbank.Param3;
        bankHist.Param4 = prbank.Param4;
        bankHist.Param5 = prbank.Param5;
        bankHist.SParam1 = prbank.SParam1;
        bankHist.SParam2 = prbank.SParam2;
        bankHist.SParam3 = prbank.SParam3;
        bankHist.JrnlNbr = journalNumber;
        bankHist.JrnlLine = journalLine;
        // Passing the caller's transaction number lets this write join a wider transaction. The
        // default is 0.
        await bankinfotable.UpdateAsync(wahootransaction);

        return true;
    }

    /// <summary>
    /// Copies account segments 1 through 7 from the account onto the transaction.
    /// </summary>
    public static void SetAccount(GLTrans glt, GLAccts gla)
    {
        glt.Acct1 = gla.Acct1;
        glt.Acct2 = gla.Acct2;
        glt.Acct3 = gla.Acct3;
        glt.Acct4 = gla.Acct4;
        glt.Acct5 = gla.Acct5;
        glt.Acct6 = gla.Acct6;
        glt.Acct7 = gla.Acct7;
    }

    public static async Task<SynchronizedObservableCollection<PayrollInfo>> GetOpenPrInfoList(ISqlInterfaceCalls wahooConnType, DateTime loadDate)
    {
        using var prInfoTable = new WahooTable<PayrollInfo>(wahooConnType);

        // The left join with a null Ded.EmpNbr keeps only payroll records that have no DedHist
        // rows.
        await prInfoTable.PrepareWahooQueryAndReadResults($"select prinfo.* from PayrollInfo prinfo left outer join DedHist Ded " +
            $"on prinfo.PayrollID=Ded.PayrollID where Ded.EmpNbr is null order by prinfo.PayDate desc;", 0);

        // need check on dates here because of how loaddate is handled initially
        return prInfoTable.Rows.Where(pri => pri.LowEarningsEffDate.GetValueOrDefault(DateTime.MaxValue).Date <= loadDate.Date &&
            pri.HighEarningsEffDate.GetValueOrDefault(DateTime.MinValue).Date >= loadDate.Date).ToWahooObservableCollection();
    }

    public static async Task<SynchronizedObservableCollection<PRTypes>> GetPrTypeList(ISqlInterfaceCalls wahooConnType, bool getAllPayrollTypes = true)
    {
        using var prtypetable = new WahooTable<PRTypes>(wahooConnType);

        if (getAllPayrollTypes)
        {
            await prtypetable.PrepareWahooQueryAndReadResults($"select * from PRTypes", 0);
        }
        else
        {
            // Used when getAllPayrollTypes is false: only types with all eight account segments
            // null are returned.
            await prtypetable.PrepareWahooQueryAndReadResults($"select * from PRTypes where Acct1 IS NULL and Acct2 IS NULL and " +
       $"Acct3 IS NULL and Acct4 IS NULL and Acct5 IS NULL and Acct6 IS NULL and Acct7 IS NULL and Acct8 IS NULL", 0);
        }

        return prtypetable.Rows.ToWahooObservableCollection();
    }

    /// <summary>
    /// Runs the stored procedure for the given SOE and returns its integer scalar. The transaction
    /// is forwarded so the call can share the caller's transaction.
    /// </summary>
    public static async Task<int> GetNextSoeControlUpdateLocked(ISqlInterfaceCalls sql, string soe, int transaction = 0)
    {
        return await sql.ExecuteScalerAsync<int>($"dbo.GetNextSOEControlUpdateLocked '{SqlEscape(soe)}'", transaction);
    }

    public static async Task<int> GetNextJrnlNbrUpdateLocked(ISqlInterfaceCalls sql, string soe, int transaction = 0)
    {
        return await sql.ExecuteScalerAsync<int>($"dbo.GetNextJrnlNbrUpdateLocked '{SqlEscape(soe)}'", transaction);
    }

    /// <summary>
    /// Reversal rows made by an earlier run are deleted first, so rerunning does not duplicate
    /// them. ToList takes a snapshot before deleting from the row collection.
    /// </summary>
    public static void CreateCompTimeReversalEntries(ref GlTransJournal journal, PRTypes compTimePrType)
    {
        int reverseValuesBy = -1;

        foreach (var transactions in journal._journalTable.Rows.Where(tran => tran.Description == "CompTime Reversal").ToList())
        {
            journal.DeleteTransaction(transactions);
        }

        foreach (var transactions in journal._journalTable.Rows)
        {
            // Each row with Flag2 == 1 gets a reversing copy charged to the comp-time pay type.
            if (transactions.Flag2 == 1)
            {
                var reversalTransaction = journal.NewTransaction();
                ObjectCopier.CopyObject(transactions, reversalTransaction);

                // The copy is marked as a new record with no original data, so it is handled as an
                // insert and not as a change to the source row.
                reversalTransaction.TransactionId = -1;
                reversalTransaction.WahooModified = WahooRecordStatus.New;
                reversalTransaction.WahooOrigdata = null;
                reversalTransaction.Description = "CompTime Reversal";

                reversalTransaction.HrsType = compTimePrType.PRCode;
                reversalTransaction.Acct1 = compTimePrType.Acct1 ?? String.Empty;
                reversalTransaction.Acct2 = compTimePrType.Acct2;
                reversalTransaction.Acct3 = compTimePrType.Acct3;
                reversalTransaction.Acct4 = compTimePrType.Acct4;
                reversalTransaction.Acct5 = compTimePrType.Acct5;
                reversalTransaction.Acct6 = compTimePrType.Acct6;
                reversalTransaction.Acct7 = compTimePrType.Acct7;
                reversalTransaction.Acct8 = compTimePrType.Acct8;

                // Quantity and amount flip sign, e.g. Qty 8 and Amount 200 become -8 and -200.
                reversalTransaction.Qty = reversalTransaction.Qty * reverseValuesBy;
                reversalTransaction.Amount = reversalTransaction.Amount * reverseValuesBy;

                // Clearing Flag2 stops the copy from matching the source test. The inventory,
                // equipment, work-order and job-type links are also cleared.
                reversalTransaction.Flag2 = 0;
                reversalTransaction.JrnlLine = 0;
                reversalTransaction.InvCode = string.Empty;
                reversalTransaction.InvCode2 = string.Empty;
                reversalTransaction.EquNbr = string.Empty;
                reversalTransaction.InvenType = string.Empty;
                reversalTransaction.InvenType2 = string.Empty;
                reversalTransaction.WOLineNbr = null;
                reversalTransaction.WONbr = null;
                reversalTransaction.JobTypeCode = string.Empty;
                reversalTransaction.JobTypeQty = null;
            }
        }
    }

    /// <summary>
    /// Derives an eight-character string from the month, day, year and the given hour.
    /// </summary>
    public static string GetAdminPassword(DateTime dt, int hour)
    {
        var passwoloc = new char[22];

        // Runs eight times and reads seed characters at indexes Month-1 through Month+6. For
        // example, December reads indexes 11 through 18.
        for (int i = dt.Month; i <= dt.Month + 7; i++)
        {
            int abc = "PLACEHOLDER_ADMIN_PASSWORD_SEED!"[i - 1];
            abc = abc + dt.Day;
            abc = abc + (hour * 1);
            abc = abc * dt.Month;
            abc = abc ^ dt.Year;
            // For a non-negative hour the value is non-negative before the modulo. Adding 48 then
            // gives character codes 48 to 91, from '0' to '['.
            abc = abc % 44;
            passwoloc[i - dt.Month] = (char)(abc + 48);
        }

        var passstring = new string(passwoloc);

        // Only the first eight array slots are filled, and exactly those are returned.
        return passstring.Substring(0, 8);
    }
}
