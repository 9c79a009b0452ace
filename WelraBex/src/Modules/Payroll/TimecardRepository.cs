/*
 * Loads timecard lookup tables through WahooTable queries and attaches them to timecard items.
 * InitializeState fills a TcRepositoryData with templates, payroll types, job types, inventory,
 * equipment and a trimmed employee set. GetImportTimecards and GetAllTimecards each build a WHERE
 * fragment, and GetTimecardsInternalAsync reuses it for both the item query and the attachment
 * query, so the two result sets cover the same items. Each item is then linked to its attachments
 * and filled in by FillTimeCardInfo from the preloaded tables. InitializeState therefore has to
 * run before the timecard loads, or those lookups leave the references unset. GetTemplateString
 * walks template parent links to build the display path.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using WelraBex.Common;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public static class TimecardRepository
{
    /// <summary>
    /// The six loads are awaited one after another on the same connection and overwrite the
    /// existing properties, so calling this again replaces every table with fresh data.
    /// </summary>
    public static async Task InitializeState(ISqlInterfaceCalls wahooConnection, TcRepositoryData currentLoad)
    {
        currentLoad.ViewTemplateTable = await GetAllTimecardTemplates(wahooConnection).ConfigureAwait(false);
        currentLoad.ViewPRTypesTable = await GetAllPrTypes(wahooConnection).ConfigureAwait(false);
        currentLoad.ViewJobTypesTable = await GetAllJobTypes(wahooConnection).ConfigureAwait(false);
        currentLoad.ViewInventoryTable = await InventoryRepository.GetAllInventory(wahooConnection).ConfigureAwait(false);
        currentLoad.ViewEquipmentTable = await TCEquipmentRepository.GetAllEquipment(wahooConnection).ConfigureAwait(false);
        currentLoad.EmployeeTable = await GetAllEmployees(wahooConnection).ConfigureAwait(false);
    }

    public static async Task<WahooTable<TCTemplates>> GetAllTimecardTemplates(ISqlInterfaceCalls wahooConnection)
    {
        var timecardTemplateTable = new WahooTable<TCTemplates>(wahooConnection) { UserId = StaticData.GaltezaUserId };
        timecardTemplateTable.Rows.SuppressChangeNotifications = true;
        // Rows keep the DisplayName order of the query, and that is the order callers see in Rows.
        await timecardTemplateTable.PrepareWahooQueryAndReadResults(
            "select * from TCTemplates Order by DisplayName")
            .ConfigureAwait(false);

        return timecardTemplateTable;
    }

    public static async Task<WahooTable<JobTypes>> GetAllJobTypes(ISqlInterfaceCalls wahooConnection)
    {
        var jobTypesTable = new WahooTable<JobTypes>(wahooConnection) { UserId = StaticData.GaltezaUserId };
        jobTypesTable.Rows.SuppressChangeNotifications = true;
        // No ORDER BY here, so row order is whatever the database returns.
        await jobTypesTable.PrepareWahooQueryAndReadResults(
            "select * from JobTypes")
            .ConfigureAwait(false);

        return jobTypesTable;
    }

    public static async Task<WahooTable<PRTypes>> GetAllPrTypes(ISqlInterfaceCalls wahooConnection)
    {
        var prTypesTable = new WahooTable<PRTypes>(wahooConnection) { UserId = StaticData.GaltezaUserId };
        prTypesTable.Rows.SuppressChangeNotifications = true;
        await prTypesTable.PrepareWahooQueryAndReadResults(
            "select * from PRTypes Order by Description")
            .ConfigureAwait(false);

        // Notifications are switched back on only after the read, so loading rows does not raise a
        // change event per row.
        prTypesTable.Rows.SuppressChangeNotifications = false;
        return prTypesTable;
    }

    /// <summary>
    /// Builds a root-first path by prepending each template's name and following parent links.
    /// Example: id 7 "Pipe" with parent 3 "Dig", whose parent is 0, gives "Pipe &gt; " and then
    /// "Dig &gt; Pipe &gt; ". The final trim removes only the last "&gt; ", leaving "Dig &gt; Pipe
    /// " with its space. A null table or an unknown id yields an empty string.
    /// </summary>
    public static string GetTemplateString(WahooTable<TCTemplates>? templateTable, int templateId)
    {
        var path = string.Empty;
        var template = templateTable?.Rows.FirstOrDefault(fd => fd.Id.Equals(templateId));
        var depth = 0;
        while (template != null)
        {
            path = path.Insert(0, $"{template.DisplayName} > ");
            // A parent of 0 marks the root, so the walk stops after adding the root's name.
            if (template.parent == 0) break;
            depth++;
            // If the parent id matches no row, template becomes null and the loop ends with the
            // path built so far.
            template = templateTable?.Rows.FirstOrDefault(fd => fd.Id.Equals(template.parent));
            // Should not go past 4; guards against endless loops on inconsistent data
            if (depth > 4) break;
        }

        // The guard is needed because Remove with a start of -2 on an empty string would throw.
        if (!string.IsNullOrEmpty(path))
            return path.Remove(path.Length - 2, 2);
        return path;
    }

    public static async Task<WahooTable<PrFile>> GetAllEmployees(ISqlInterfaceCalls wahooConnection)
    {
        // Select only needed fields for a faster load
        var employeesTable = new WahooTable<PrFile>(wahooConnection) { UserId = StaticData.GaltezaUserId };
        employeesTable.Rows.SuppressChangeNotifications = true;
        // PrFileId, which FillTimeCardInfo matches on, is among the selected columns; any other
        // PrFile column is not read by this query.
        await employeesTable.PrepareWahooQueryAndReadResults(
            "select FirstName, LastName, Rate, SeasonalFlag, OvertimePRCode, PrFileId, EmpNbr, HoursPerDay, ActiveStatus, PayCode from PrFile")
            .ConfigureAwait(false);

        employeesTable.Rows.SuppressChangeNotifications = false;
        return employeesTable;
    }

    public static Task<(WahooTable<TimeCardItem>, WahooTable<Tci_Attachment>)> GetImportTimecards(DateTime timecardDate,
        ISqlInterfaceCalls? wahooConnection, TcRepositoryData currentLoad)
    {
        // .Date drops the time and the invariant yyyyMMdd format makes the literal independent of
        // the current culture. The filter keeps only items on that exact EffDate whose
        // ImportedDate has been set.
        var whereText = $"EffDate = '{timecardDate.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND ImportedDate IS NOT NULL";
        return GetTimecardsInternalAsync(whereText, wahooConnection, currentLoad);
    }

    public static Task<(WahooTable<TimeCardItem>, WahooTable<Tci_Attachment>)> GetAllTimecards(DateTime beginDate,
        DateTime endDate, ISqlInterfaceCalls? wahooConnection, TcRepositoryData currentLoad)
    {
        // The full date and time are kept, and BETWEEN includes both ends. An endDate at midnight
        // therefore excludes later times on that day.
        var whereText = $"EffDate BETWEEN '{beginDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)}' AND '{endDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)}'";
        return GetTimecardsInternalAsync(whereText, wahooConnection, currentLoad);
    }

    /// <summary>
    /// sqlWhereText is concatenated verbatim into both queries, so it must be a valid condition on
    /// TimeCardItem columns.
    /// </summary>
    private static async Task<(WahooTable<TimeCardItem>, WahooTable<Tci_Attachment>)> GetTimecardsInternalAsync(
    string sqlWhereText,
    ISqlInterfaceCalls? wahooConnection, TcRepositoryData currentLoad)
    {
        var timecardItemTable = new WahooTable<TimeCardItem>(wahooConnection) { UserId = StaticData.GaltezaUserId };
        timecardItemTable.Rows.SuppressChangeNotifications = true;
        await timecardItemTable.PrepareWahooQueryAndReadResults(
            $"SELECT * FROM {nameof(TimeCardItem)} WHERE " + sqlWhereText)
            .ConfigureAwait(false);

        var timecardAttachmentTable = new WahooTable<Tci_Attachment>(wahooConnection) { UserId = StaticData.GaltezaUserId };
        timecardAttachmentTable.Rows.SuppressChangeNotifications = true;

        // The CTE runs the same filter against TimeCardItem, so only attachments belonging to the
        // items just loaded are read. Unqualified column names in the fragment resolve against
        // TimeCardItem inside the CTE.
        var sqlAttachments =
            $"WITH TimecardIds AS " +
            $"(SELECT TimeCardItemId FROM {nameof(TimeCardItem)} WHERE {sqlWhereText}) " +
            $"SELECT * FROM {nameof(Tci_Attachment)} " +
            $"WHERE TimeCardItemId IN (SELECT * FROM TimecardIds)";

        await timecardAttachmentTable.PrepareWahooQueryAndReadResults(sqlAttachments)
            .ConfigureAwait(false);

        // Create lookup for fast cross-matching (O(1) vs O(n))
        var attachmentLookup = timecardAttachmentTable.Rows
            .ToLookup(tca => tca.TimeCardItemId);

        // Fill each record with attachment info using lookup (O(m×a) where a is small)
        foreach (var tci in timecardItemTable.Rows)
        {
            // A lookup returns an empty sequence for a key with no entries, so items without
            // attachments keep their existing Attachments value.
            var attachments = attachmentLookup[tci.TimeCardItemId].ToList();
            if (attachments.Count > 0)
                tci.Attachments = attachments;

            // Any exception from filling one item is swallowed. That item stays in the table with
            // only the fields set before the throw, and the loop goes on to the next item.
            try
            {
                FillTimeCardInfo(tci, currentLoad);
            }
            catch
            {
                // ignored
            }
        }

        // Both tables get notifications back only after every item has been enriched.
        timecardItemTable.Rows.SuppressChangeNotifications = false;
        timecardAttachmentTable.Rows.SuppressChangeNotifications = false;

        // The attachment table is returned alongside the items, and its rows are the same objects
        // placed into each item's Attachments list.
        return (timecardItemTable, timecardAttachmentTable);
    }

    /// <summary>
    /// Fills additional information for a timecard from repository data.
    /// </summary>
    private static void FillTimeCardInfo(TimeCardItem tci, TcRepositoryData currentLoad)
    {
        // Updates the item's status before any of the lookups below assign fields.
        tci.UpdateTimecardItemStatus();

        // Find employee (returns null if not found - no exception thrown)
        tci.Employee = currentLoad.EmployeeTable?.Rows.FirstOrDefault(fd => fd.PrFileId == tci.EmpId);

        // Find payroll type (returns null if not found)
        if (tci.PayTypeId != 0 && currentLoad.ViewPRTypesTable != null)
        {
            // A PayTypeId of 0 means no payroll type, so the lookup is skipped and PayrollType is
            // left as it was. The Reimbursement case below reads PayrollType, so this lookup must
            // come before the switch.
            tci.PayrollType = currentLoad.ViewPRTypesTable.Rows
                .FirstOrDefault(fd => fd.PRTypesId == tci.PayTypeId);
        }

        // Find job type (nullable - returns null if not found)
        if (tci.JobTypeId.HasValue && currentLoad.ViewJobTypesTable != null)
        {
            // A null JobTypeId skips the lookup, and an id with no matching row sets JobType to
            // null.
            tci.JobType = currentLoad.ViewJobTypesTable.Rows
                .FirstOrDefault(fd => fd.JobTypesId == tci.JobTypeId);
        }

        // Build display name based on timecard type
        tci.DisplayName = tci.GetTimecardType.GetEnumDescription();
        // DisplayName starts as the enum description. Template replaces it with the template path.
        // Expense leaves it unchanged. The equipment, mechanic, reimbursement and inventory cases
        // append ">" and a name, for example "<description>>Loader" when the equipment is named
        // Loader.
        switch (tci.GetTimecardType)
        {
            case TemplateTypes.Template:
                // A null RefData1 is looked up as id 0, which matches only a template with id 0.
                // With no such template, DisplayName becomes an empty string.
                tci.DisplayName = GetTemplateString(currentLoad.ViewTemplateTable, tci.RefData1 ?? 0);
                break;

            case TemplateTypes.Expense:
                // Both RefData1 and RefData2 must be set, but only RefData1 is compared with
                // WONbr. A null SelectedWorkOrder or LinesList leaves WorkOrderLine null.
                if (tci.RefData1 != null && tci.RefData2 != null)
                {
                    tci.WorkOrderLine = tci.SelectedWorkOrder?.LinesList?.FirstOrDefault(fd => fd.WONbr == tci.RefData1);
                }
                break;

            case TemplateTypes.PurchaseEquipment:
            // Both equipment types share the same lookup by EquipmenId and add the equipment name
            // to the display.
            case TemplateTypes.MaterialEquipment:
                if (tci.RefData1 != null && currentLoad.ViewEquipmentTable != null)
                {
                    tci.DirectEquipmentRecord = currentLoad.ViewEquipmentTable.Rows
                        .FirstOrDefault(fd => fd.EquipmenId == tci.RefData1);
                    if (tci.DirectEquipmentRecord != null)
                        tci.DisplayName += $">{tci.DirectEquipmentRecord.Name}";
                }
                break;

            case TemplateTypes.Reimbursement:
                // Reimbursement items are locked to their payroll type whether or not the type was
                // found.
                tci.CanChangePayrollType = false;
                if (tci.PayrollType != null)
                    tci.DisplayName = $"{tci.DisplayName}>{tci.PayrollType.Description}";
                break;

            case TemplateTypes.InventoryPart:
                if (tci.RefData1 != null && currentLoad.ViewInventoryTable != null)
                {
                    tci.DirectInventoryRecord = currentLoad.ViewInventoryTable.Rows
                        .FirstOrDefault(fd => fd.InventorId == tci.RefData1);
                    if (tci.DirectInventoryRecord != null)
                        tci.DisplayName += $">{tci.DirectInventoryRecord.Description}";
                }
                break;

            // Same equipment lookup and name suffix as the purchase and material equipment cases.
            case TemplateTypes.MechanicTime:
                if (tci.RefData1 != null && currentLoad.ViewEquipmentTable != null)
                {
                    tci.DirectEquipmentRecord = currentLoad.ViewEquipmentTable.Rows
                        .FirstOrDefault(fd => fd.EquipmenId == tci.RefData1);
                    if (tci.DirectEquipmentRecord != null)
                        tci.DisplayName += $">{tci.DirectEquipmentRecord.Name}";
                }
                break;
        }

        // Fill attachment record info
        if (tci.Attachments == null) return;
        foreach (var attach in tci.Attachments)
        {
            // Only the Equipment ref type uses the equipment table; every other RefType value is
            // looked up in inventory. A RefDataId of 0 skips the lookup in both branches.
            if (attach.RefType == (int)TciAttachRef.Equipment)
            {
                if (attach.RefDataId != 0 && currentLoad.ViewEquipmentTable != null)
                    attach.EquipmentRecord = currentLoad.ViewEquipmentTable.Rows
                        .FirstOrDefault(fd => fd.EquipmenId == attach.RefDataId);
            }
            else
            {
                if (attach.RefDataId != 0 && currentLoad.ViewInventoryTable != null)
                    attach.InventoryRecord = currentLoad.ViewInventoryTable.Rows
                        .FirstOrDefault(fd => fd.InventorId == attach.RefDataId);
            }
        }
    }
}
