/*
 * Finds documents in DocumentLinks that point at an AP, AR, payroll, cash journal, inventory,
 * equipment, vendor or purchase order record, often indirectly through purchase orders, GL
 * transactions and work orders. A link can carry its reference in either of two slots,
 * RefType1/RefInt1 or RefType2/RefInt2, so every query checks both slots. Each method builds T-SQL
 * text and caps each SELECT with TOP max. It reads the result into a WahooTable tagged with
 * StaticData.GaltezaUserId and marks the rows as secondary before returning them. The methods are
 * static and independent, sharing no state and needing no call order.
 */
using CogDocumentManager.Modules;

using Galteza.Data.Common;

using System.Threading.Tasks;

using Syncfusion.Windows.Controls;
using WahooORM;

namespace CogDocumentManager;
public class RelatedDocumentRepository
{
    /// <summary>
    /// Rows each TOP branch returns when the caller names no limit.
    /// </summary>
    public const int DefaultMax = 25;

    /// <summary>
    /// Combines three groups. A holds INV links on the header of the given PO number. B holds AP
    /// links on the vendor that are not invoice links. C holds EQU links on work orders from AP DST
    /// post rows with the given control number. A and C each join two TOP max branches, so with the
    /// default of 25 the result can reach 25*5 = 125 rows. The outer UNION merges rows repeated
    /// across or within groups.
    /// </summary>
    public static async Task<WahooTable<DisplayDocumentLink>> GetRelatedApDocsFromPost(ISqlInterfaceCalls wahooConnection
        , int? poNbr, int? vendId, int? soeControlNum, int max = DefaultMax)
    {
        // A missing id becomes -1 because a null int? interpolates as nothing, which would leave
        // the SQL with "=)" and fail to parse.
        poNbr ??= -1;
        vendId ??= -1;
        soeControlNum ??= -1;

        WahooTable<DisplayDocumentLink> linksTable = new(wahooConnection) { UserId = StaticData.GaltezaUserId };

        // Casting to byte writes each ReferenceType into the text as its numeric value. When no
        // POHeader has the PO number, the scalar subquery yields NULL and both A branches match
        // nothing.
        string sql = 
            // Invoice
            $"SELECT * FROM (SELECT TOP {max} * FROM DocumentLinks WHERE Soe='INV' AND (RefType1={(byte)Enums.ReferenceType.PurchaseOrder}" +
            $" AND RefInt1=(SELECT POHeaderId FROM POHeader WHERE PONumber={poNbr})) " +
            $"UNION ALL SELECT TOP {max} * FROM DocumentLinks WHERE Soe='INV' AND (RefType2={(byte)Enums.ReferenceType.PurchaseOrder}" +
            $" AND RefInt2=(SELECT POHeaderId FROM POHeader WHERE PONumber={poNbr}))) AS A " +
            // AcctsPayable
            $"UNION SELECT * FROM (SELECT TOP {max} * FROM DocumentLinks WHERE Soe='AP' AND ((RefType1={(byte)Enums.ReferenceType.Vendor}" +
            $" AND RefInt1={vendId}) OR (RefType2={(byte)Enums.ReferenceType.Vendor} AND RefInt2={vendId})) " +
            $"AND ISNULL(RefType1, 0x00) <> {(byte)Enums.ReferenceType.Invoice} AND ISNULL(RefType2, 0x00) <> {(byte)Enums.ReferenceType.Invoice}) AS B " +
             // Equipment
             $"UNION SELECT * FROM (SELECT TOP {max} * FROM DocumentLinks WHERE Soe='EQU' AND (RefType1={(byte)Enums.ReferenceType.WorkOrder}" +
             $" AND RefInt1 IN (SELECT WONbr FROM Post where SOE='AP' AND SOEType='DST' AND SOEControlNbr={soeControlNum})) " +
            $"UNION ALL SELECT TOP {max} * FROM DocumentLinks WHERE Soe='EQU' AND (RefType2={(byte)Enums.ReferenceType.WorkOrder}" +
            $" AND RefInt2 IN (SELECT WONbr FROM Post where SOE='AP' AND SOEType='DST' AND SOEControlNbr={soeControlNum}))) AS C "
            ;

        // TOP has no ORDER BY, so when more than max rows match, the server decides which ones are
        // kept. A max of 0 gives TOP 0 and an empty table.
        await linksTable.PrepareWahooQueryAndReadResults(sql);

        // The flag is set on the in-memory rows after the read, so every link this method returns
        // is marked secondary, whichever group it came from.
        foreach (DisplayDocumentLink row in linksTable.Rows)
        {
            row.IsSecondaryDoc = true;
        }

        return linksTable;
    }

    /// <summary>
    /// Returns payroll links for one PR file id, matched in either slot, with invoice links
    /// excluded. A single TOP caps the whole OR query, so at most max rows (25 by default) come
    /// back.
    /// </summary>
    public static async Task<WahooTable<DisplayDocumentLink>> GetRelatedPrDocsFromPost(ISqlInterfaceCalls wahooConnection
        , int? prFileId, int max = DefaultMax)
    {
        prFileId ??= -1;

        WahooTable<DisplayDocumentLink> linksTable = new(wahooConnection) { UserId = StaticData.GaltezaUserId };

        // ISNULL maps an empty slot to 0 before the <> test. Without it, NULL <> value is unknown,
        // and a link with only one slot filled would be dropped.
        string sql =
            $"SELECT TOP {max} * FROM DocumentLinks WHERE Soe='PR' AND ((RefType1={(byte)Enums.ReferenceType.Payroll}" +
            $" AND RefInt1={prFileId}) OR (RefType2={(byte)Enums.ReferenceType.Payroll} AND RefInt2={prFileId})) " +
            $"AND ISNULL(RefType1, 0x00) <> {(byte)Enums.ReferenceType.Invoice} AND ISNULL(RefType2, 0x00) <> {(byte)Enums.ReferenceType.Invoice}";

        await linksTable.PrepareWahooQueryAndReadResults(sql);

        foreach (DisplayDocumentLink row in linksTable.Rows)
        {
            row.IsSecondaryDoc = true;
        }

        return linksTable;
    }

    /// <summary>
    /// Has the same shape as the payroll query, but for AR links naming the customer id in either
    /// slot.
    /// </summary>
    public static async Task<WahooTable<DisplayDocumentLink>> GetRelatedArDocsFromPost(ISqlInterfaceCalls wahooConnection
        , int? customerId, int max = DefaultMax)
    {
        customerId ??= -1;

        WahooTable<DisplayDocumentLink> linksTable = new(wahooConnection) { UserId = StaticData.GaltezaUserId };

        string sql =
            $"SELECT TOP {max} * FROM DocumentLinks WHERE Soe='AR' AND ((RefType1={(byte)Enums.ReferenceType.Customer}" +
            $" AND RefInt1={customerId}) OR (RefType2={(byte)Enums.ReferenceType.Customer} AND RefInt2={customerId})) " +
            $"AND ISNULL(RefType1, 0x00) <> {(byte)Enums.ReferenceType.Invoice} AND ISNULL(RefType2, 0x00) <> {(byte)Enums.ReferenceType.Invoice}";

        await linksTable.PrepareWahooQueryAndReadResults(sql);

        foreach (DisplayDocumentLink row in linksTable.Rows)
        {
            row.IsSecondaryDoc = true;
        }

        return linksTable;
    }

    /// <summary>
    /// Has the same shape again, for CRJ links naming the cash register journal number, which is
    /// compared directly with RefInt.
    /// </summary>
    public static async Task<WahooTable<DisplayDocumentLink>> GetRelatedCrjDocsFromTrans(ISqlInterfaceCalls wahooConnection
        , int? jrnlNbr, int max = DefaultMax)
    {
        jrnlNbr ??= -1;

        WahooTable<DisplayDocumentLink> linksTable = new(wahooConnection) { UserId = StaticData.GaltezaUserId };

        string sql =
            $"SELECT TOP {max} * FROM DocumentLinks WHERE Soe='CRJ' AND ((RefType1={(byte)Enums.ReferenceType.CashRegisterJournal}" +
            $" AND RefInt1={jrnlNbr}) OR (RefType2={(byte)Enums.ReferenceType.CashRegisterJournal} AND RefInt2={jrnlNbr})) " +
            $"AND ISNULL(RefType1, 0x00) <> {(byte)Enums.ReferenceType.Invoice} AND ISNULL(RefType2, 0x00) <> {(byte)Enums.ReferenceType.Invoice}";

        await linksTable.PrepareWahooQueryAndReadResults(sql);

        foreach (DisplayDocumentLink row in linksTable.Rows)
        {
            row.IsSecondaryDoc = true;
        }

        return linksTable;
    }

   
    /// <summary>
    /// Group A is the same INV-on-PO-header lookup as the AP query. Group B takes AP invoice links
    /// whose ids appear as DocumentLink on AP INV GL rows that share a control number with AP DST
    /// rows for the inventory code. Each group has two TOP max branches, giving up to 4*max rows
    /// (100 by default).
    /// </summary>
    public static async Task<WahooTable<DisplayDocumentLink>> GetRelatedInvDocsFromPost(ISqlInterfaceCalls wahooConnection
        , int? poNbr, string invCode, int max = DefaultMax)
    {
        poNbr ??= -1;
        // Treating null as empty keeps the Replace call below from throwing, and the CTE then
        // compares InvCode with ''.
        invCode ??= string.Empty;

        WahooTable<DisplayDocumentLink> linksTable = new(wahooConnection) { UserId = StaticData.GaltezaUserId };

        // Doubling each apostrophe keeps it inside the SQL string literal, so AB'C is written as
        // 'AB''C'.
        string safeInvCode = invCode.Replace("'", "''");

        // The leading semicolon ends any earlier statement, which T-SQL requires before WITH. The
        // ApTrans CTE is then read by both B branches.
        string sql =
            $";with ApTrans AS (SELECT DocumentLink FROM GLTrans WHERE SOE='AP' AND SOEType='INV' AND DocumentLink IS NOT NULL AND SOEControlNbr in (SELECT SOEControlNbr FROM GLTrans WHERE SOE='AP' AND SOEType='DST' AND InvCode='{safeInvCode}')) " +
            $"SELECT * FROM (SELECT TOP {max} * FROM DocumentLinks WHERE Soe='INV' AND (RefType1={(byte)Enums.ReferenceType.PurchaseOrder}" +
            $" AND RefInt1=(SELECT POHeaderId FROM POHeader WHERE PONumber={poNbr})) " +
            $"UNION ALL SELECT TOP {max} * FROM DocumentLinks WHERE Soe='INV' AND (RefType2={(byte)Enums.ReferenceType.PurchaseOrder}" +
            $" AND RefInt2=(SELECT POHeaderId FROM POHeader WHERE PONumber={poNbr}))) AS A " +
            $"UNION SELECT * FROM (SELECT TOP {max} * FROM DocumentLinks WHERE Soe='AP' AND (RefType1={(byte)Enums.ReferenceType.Invoice} AND (RefInt1 IN (SELECT * FROM ApTrans))) " +
            $"UNION ALL SELECT TOP {max} * FROM DocumentLinks WHERE Soe='AP' AND (RefType2={(byte)Enums.ReferenceType.Invoice} AND (RefInt2 IN (SELECT * FROM ApTrans)))) AS B";


        await linksTable.PrepareWahooQueryAndReadResults(sql);

        foreach (DisplayDocumentLink row in linksTable.Rows)
        {
            row.IsSecondaryDoc = true;
        }

        return linksTable;
    }

    /// <summary>
    /// Group A takes EQU links on the equipment that carry no WorkOrder reference in either slot.
    /// ISNULL(..., -1) keeps links with an empty slot. Group B takes invoice links from any source,
    /// found through GL rows that share a control number with AP DST rows for the work order. A
    /// holds at most max rows and B up to 2*max, so the result can reach 3*max.
    /// </summary>
    public static async Task<WahooTable<DisplayDocumentLink>> GetRelatedDocsForWorkOrder(ISqlInterfaceCalls wahooConnection
        ,int? equId, int? woNbr, int max = DefaultMax)
    {
        equId ??= -1;
        woNbr ??= -1;

        WahooTable<DisplayDocumentLink> linksTable = new(wahooConnection) { UserId = StaticData.GaltezaUserId };
        // Union two queries, select max per each query, and select max of entire result
        string sql = $"SELECT * FROM (SELECT TOP {max} * FROM DocumentLinks WHERE Soe='EQU' AND " +
            $"ISNULL(RefType1, -1)<>{(byte)Enums.ReferenceType.WorkOrder} AND ISNULL(RefType2, -1)<>{(byte)Enums.ReferenceType.WorkOrder} " +
            $"AND ((RefType1={(byte)Enums.ReferenceType.Equipment} AND RefInt1={equId}) " +
            $"OR (RefType2={(byte)Enums.ReferenceType.Equipment} AND RefInt2={equId}))) AS A " +
            $"UNION SELECT * FROM (SELECT TOP {max} * FROM DocumentLinks WHERE (RefType1={(byte)Enums.ReferenceType.Invoice}" +
            $" AND RefInt1 IN ((SELECT DocumentLink FROM GLTrans WHERE SOEControlNbr IN ((SELECT SOEControlNbr FROM GLTrans WHERE" +
            $" SOE='AP' AND SOEType='DST' AND WONbr={woNbr}))))) " +
            $"UNION ALL SELECT Top {max} * FROM DocumentLinks WHERE (RefType2={(byte)Enums.ReferenceType.Invoice}" +
            $" AND RefInt2 IN ((SELECT DocumentLink FROM GLTrans WHERE SOEControlNbr IN ((SELECT SOEControlNbr FROM GLTrans " +
            $"WHERE SOE='AP' AND SOEType='DST' AND WONbr={woNbr}))))) AS B";

        await linksTable.PrepareWahooQueryAndReadResults(sql);

        foreach (DisplayDocumentLink row in linksTable.Rows)
        {
            row.IsSecondaryDoc = true;
        }

        return linksTable;
    }

    /// <summary>
    /// Returns INV-source links that name the vendor in either slot, as two TOP max branches joined
    /// by UNION ALL, giving up to 2*max rows.
    /// </summary>
    public static async Task<WahooTable<DisplayDocumentLink>> GetRelatedDocsForVendor(ISqlInterfaceCalls wahooConnection
        , int? vendId, int max = DefaultMax)
    {
        vendId ??= -1;

        WahooTable<DisplayDocumentLink> linksTable = new(wahooConnection) { UserId = StaticData.GaltezaUserId };

        string sql =
            $"SELECT TOP {max} * FROM DocumentLinks WHERE Soe='INV' AND (RefType1={(byte)Enums.ReferenceType.Vendor}" +
            $" AND RefInt1={vendId}) " + $"UNION ALL SELECT TOP {max} * FROM DocumentLinks WHERE Soe='INV' AND (RefType2={(byte)Enums.ReferenceType.Vendor}" +
            $" AND RefInt2={vendId})";

        await linksTable.PrepareWahooQueryAndReadResults(sql);

        foreach (DisplayDocumentLink row in linksTable.Rows)
        {
            row.IsSecondaryDoc = true;
        }

        return linksTable;
    }

    /// <summary>
    /// Group A takes INV links on items whose codes appear on the PO's lines, gathered by the
    /// InvIds CTE, and keeps only rows where both slots pass the literal &lt;&gt; 1 test. Group B
    /// takes AP invoice links listed as DocumentLink on AP INV GL rows for the PO.
    /// </summary>
    public static async Task<WahooTable<DisplayDocumentLink>> GetRelatedDocsForPurchaseOrder(ISqlInterfaceCalls wahooConnection
        ,int? poNbr, int max = DefaultMax)
    {
        poNbr ??= -1;

        WahooTable<DisplayDocumentLink> linksTable = new(wahooConnection) { UserId = StaticData.GaltezaUserId };

        // The PO number is compared as a number against POLines.PONumber but as quoted text
        // against GLTrans.PONbr, so a missing PO is written as -1 and '-1' respectively.
        string sql =
           $";with InvIds AS (SELECT InventorId FROM Inventor WHERE Code in (SELECT InventoryCode FROM POLines WHERE PONumber = {poNbr})) " +
            $"SELECT * FROM (SELECT TOP {max} * FROM DocumentLinks WHERE Soe='INV' AND ((RefType1={(byte)Enums.ReferenceType.Inventory} AND RefInt1 IN (SELECT * FROM InvIds))" +
            $" OR (RefType2={(byte)Enums.ReferenceType.Inventory} AND RefInt2 IN (SELECT * FROM InvIds))) AND ISNULL(RefType1, 0x00) <> 1 AND ISNULL(RefType2, 0x00) <> 1) AS A" +
            $" UNION SELECT * FROM (SELECT TOP {max} * FROM DocumentLinks WHERE Soe='AP' AND " +
            $"(RefType1={(byte)Enums.ReferenceType.Invoice} AND (RefInt1 IN (SELECT DocumentLink FROM GLTrans " +
            $"WHERE SOE='AP' AND SOEType='INV' AND PONbr='{poNbr}' AND DocumentLink IS NOT NULL))) " +
            $"UNION ALL SELECT TOP {max} * FROM DocumentLinks WHERE Soe='AP' AND " +
            $"(RefType2={(byte)Enums.ReferenceType.Invoice} AND (RefInt2 IN (SELECT DocumentLink FROM GLTrans " +
            $"WHERE SOE='AP' AND SOEType='INV' AND PONbr='{poNbr}' AND DocumentLink IS NOT NULL)))) AS B ";

        await linksTable.PrepareWahooQueryAndReadResults(sql);

        foreach (DisplayDocumentLink row in linksTable.Rows)
        {
            row.IsSecondaryDoc = true;
        }

        return linksTable;
    }

    /// <summary>
    /// Uses three groups keyed on one inventory code. They are EQU links on work orders charged
    /// with the item in INV CHG GL rows, INV links on purchase orders with a line for it, and AP
    /// invoice links reached through ApTrans. The result can reach 6*max rows (150 by default).
    /// </summary>
    public static async Task<WahooTable<DisplayDocumentLink>> GetRelatedDocsForInventory(ISqlInterfaceCalls wahooConnection
        , string invCode, int max = DefaultMax)
    {
        WahooTable<DisplayDocumentLink> linksTable = new(wahooConnection) { UserId = StaticData.GaltezaUserId };

        // A null or empty code returns the empty table bound to the connection, and no query is
        // run.
        if (string.IsNullOrEmpty(invCode))
        {
            return linksTable;
        }

        string safeInvCode = invCode.Replace("'", "''");

        // ISNULL(WONbr, '') <> '' drops GL rows with no work order or a blank one, so NULL never
        // enters the IN lists. DISTINCT lists each work order or header once per subquery.
        string sql =
            $";with ApTrans AS (SELECT DocumentLink FROM GLTrans WHERE SOE='AP' AND SOEType='INV' AND DocumentLink IS NOT NULL AND SOEControlNbr in (SELECT SOEControlNbr FROM GLTrans WHERE SOE='AP' AND SOEType='DST' AND InvCode='{safeInvCode}')) " + 
            $"SELECT * FROM (SELECT TOP {max} * FROM DocumentLinks WHERE Soe='EQU' AND (RefType1={(byte)Enums.ReferenceType.WorkOrder}" +
            $" AND (RefInt1 IN (SELECT DISTINCT(WONbr) FROM GLTrans WHERE SOE='INV' AND SOEType='CHG' AND InvCode='{safeInvCode}' AND ISNULL(WONbr, '') <> ''))) " +
            $"UNION ALL SELECT TOP {max} * FROM DocumentLinks WHERE Soe='EQU' AND (RefType2={(byte)Enums.ReferenceType.WorkOrder}" +
            $" AND (RefInt2 IN (SELECT DISTINCT(WONbr) FROM GLTrans WHERE SOE='INV' AND SOEType='CHG' AND InvCode='{safeInvCode}' AND ISNULL(WONbr, '') <> '')))) AS A " +
            $"UNION SELECT * FROM (SELECT TOP {max} * FROM DocumentLinks WHERE Soe='INV' AND (RefType1={(byte)Enums.ReferenceType.PurchaseOrder}" +
            $" AND (RefInt1 IN (SELECT DISTINCT(POHeaderId) FROM POLines WHERE InventoryCode='{safeInvCode}'))) " +
            $"UNION ALL SELECT TOP {max} * FROM DocumentLinks WHERE Soe='INV' AND (RefType2={(byte)Enums.ReferenceType.PurchaseOrder}" +
            $" AND (RefInt2 IN (SELECT DISTINCT(POHeaderId) FROM POLines WHERE InventoryCode='{safeInvCode}')))) AS B " +
            $"UNION SELECT * FROM (SELECT TOP {max} * FROM DocumentLinks WHERE Soe='AP' AND (RefType1={(byte)Enums.ReferenceType.Invoice} AND (RefInt1 IN (SELECT * FROM ApTrans))) " +
            $"UNION ALL SELECT TOP {max} * FROM DocumentLinks WHERE Soe='AP' AND (RefType2={(byte)Enums.ReferenceType.Invoice} AND (RefInt2 IN (SELECT * FROM ApTrans)))) AS C";

        await linksTable.PrepareWahooQueryAndReadResults(sql);

        foreach (DisplayDocumentLink row in linksTable.Rows)
        {
            row.IsSecondaryDoc = true;
        }

        return linksTable;
    }

    /// <summary>
    /// Looks up the GL account named by the four parts with no fifth part. Only when its
    /// AcctContent equals DEE, ignoring case, does it fetch EQU links on the equipment whose code
    /// is equCode. Any other outcome returns an empty table.
    /// </summary>
    public static async Task<WahooTable<DisplayDocumentLink>> GetRelatedDocsForFixedAssets(ISqlInterfaceCalls wahooConnection
        , string? acct1, string? acct2, string? acct3, string? acct4, string? equCode, int max = DefaultMax)
    {
        WahooTable<DisplayDocumentLink> linksTable = new(wahooConnection) { UserId = StaticData.GaltezaUserId };

        if (string.IsNullOrEmpty(equCode))
        {
            return linksTable;
        }

        // A null part becomes an empty string inside the quotes, so a null acct3 yields Acct3=''
        // and the lookup still parses.
        string? acctContent = await wahooConnection.ExecuteScalerAsync<string>($"SELECT AcctContent FROM GLAccts WHERE Acct1='{acct1?.Replace("'", "''")}'" +
            $" AND Acct2='{acct2?.Replace("'", "''")}' AND Acct3='{acct3?.Replace("'", "''")}' AND Acct4='{acct4?.Replace("'", "''")}' AND Acct5 IS NULL");

        // An account with empty or different content returns before DocumentLinks is read.
        if (string.IsNullOrEmpty(acctContent) || !acctContent.Equals("DEE", StringComparison.OrdinalIgnoreCase))
        {
            return linksTable;
        }

        string safeEquCode = equCode.Replace("'", "''");

        // The equipment id comes from Equipmen by code. With no match the subquery yields NULL and
        // neither branch returns rows; otherwise the result can reach 2*max rows.
        string sql =
            $"SELECT TOP {max} * FROM DocumentLinks WHERE Soe='EQU' AND (RefType1={(byte)Enums.ReferenceType.Equipment} " +
            $"AND RefInt1=(SELECT EquipmenId FROM Equipmen WHERE Code='{safeEquCode}')) " +
            $"UNION ALL SELECT TOP {max} * FROM DocumentLinks WHERE Soe='EQU' AND (RefType2={(byte)Enums.ReferenceType.Equipment} " +
            $"AND RefInt2=(SELECT EquipmenId FROM Equipmen WHERE Code='{safeEquCode}'))";

        await linksTable.PrepareWahooQueryAndReadResults(sql);

        foreach (DisplayDocumentLink row in linksTable.Rows)
        {
            row.IsSecondaryDoc = true;
        }

        return linksTable;
    }

    /// <summary>
    /// Returns invoice links from any source whose ids appear as DocumentLink on GL rows that share
    /// a control number with AP DST rows for any work order listed under this EquId in WorkOrde. It
    /// uses two TOP max branches, giving up to 2*max rows.
    /// </summary>
    public static async Task<WahooTable<DisplayDocumentLink>> GetRelatedDocsForEquipment(ISqlInterfaceCalls wahooConnection
        , int? equId, int max = DefaultMax)
    {
        equId ??= -1;

        WahooTable<DisplayDocumentLink> linksTable = new(wahooConnection) { UserId = StaticData.GaltezaUserId };

        string sql =
            $"SELECT TOP {max} * FROM DocumentLinks WHERE (RefType1={(byte)Enums.ReferenceType.Invoice}" +
            $" AND RefInt1 IN ((SELECT DocumentLink FROM GLTrans " +
            $"WHERE SOEControlNbr IN ((SELECT SOEControlNbr FROM GLTrans WHERE SOE='AP' AND SOEType='DST' AND WONbr" +
            $" IN (SELECT WONbr FROM WorkOrde WHERE EquId={equId})))))) " +
            $"UNION ALL " +
            $"SELECT TOP {max} * FROM DocumentLinks WHERE (RefType2={(byte)Enums.ReferenceType.Invoice}" +
            $" AND RefInt2 IN ((SELECT DocumentLink FROM GLTrans " +
            $"WHERE SOEControlNbr IN ((SELECT SOEControlNbr FROM GLTrans WHERE SOE='AP' AND SOEType='DST' AND WONbr" +
            $" IN (SELECT WONbr FROM WorkOrde WHERE EquId={equId}))))))";

        await linksTable.PrepareWahooQueryAndReadResults(sql);

        foreach (DisplayDocumentLink row in linksTable.Rows)
        {
            row.IsSecondaryDoc = true;
        }

        return linksTable;
    }
}
