/*
 * Builds the report menu from two local XML files, filters it by the current user's group
 * permissions from the database, and answers lookups on the shared report list. GetReportList
 * reads the sections and their reports. SetupReportPermissions sets Show/Hide flags from a
 * permission BitArray that GetReportPermissionsArray assembles from the user's groups. The two
 * GetReportsForUser methods then drop hidden reports and any section left with none visible.
 * GetReportsForUserWithSavedParams and GetReportIdFromName both work on the shared
 * StaticCode.UserReportList, so it must be filled before either is called.
 */
using WahooORM;
using Galteza.Data;
using Galteza.Data.Tables;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Galteza.Data.Common;
using System.Windows;

namespace WelraBex.Common
{
    public static class GaltezaReportController
    {
        /// <summary>
        /// Returns sections with their reports attached. It returns an empty collection when the
        /// main file lacks either the ReportSections table or the ReportDetail table. The custom
        /// file is optional.
        /// </summary>
        public static SynchronizedObservableCollection<ReportSections> GetReportList()
        {
            var mainReportDataSet = new DataSet("ReportData");
            var customReportDataSet = new DataSet("ReportDataCustom");
            // If a file is missing, its DataSet stays empty and the table lookups below return
            // null instead of throwing.
            if (File.Exists(GaltezaLocalFilePaths.GlobalSettingsReportDataFilePath))
            {
                mainReportDataSet.ReadXml(GaltezaLocalFilePaths.GlobalSettingsReportDataFilePath);
            }
            if (File.Exists(GaltezaLocalFilePaths.GlobalSettingsReportDataCustomFilePath))
            {
                customReportDataSet.ReadXml(GaltezaLocalFilePaths.GlobalSettingsReportDataCustomFilePath);
            }
            DataTable customReportDetailDataTable = null;
            SynchronizedObservableCollection<ReportDetail> customReportDetailList = null;
            var reportDetailDataTable = mainReportDataSet.Tables["ReportDetail"];
            if (customReportDataSet.Tables.Contains("ReportDetail"))
            {
                customReportDetailDataTable = customReportDataSet.Tables["ReportDetail"];
            }

            var reportSectionDataTable = mainReportDataSet.Tables["ReportSections"];
            if (reportSectionDataTable == null)
            {
                return new SynchronizedObservableCollection<ReportSections>();
            }
            var sectionList = reportSectionDataTable.CreateSynchronizedObservableCollectionFromTable<ReportSections>();
            if (reportDetailDataTable == null)
            {
                return new SynchronizedObservableCollection<ReportSections>();
            }
            var reportDetailList = reportDetailDataTable.CreateSynchronizedObservableCollectionFromTable<ReportDetail>();
            if (customReportDetailDataTable != null)
            {
                customReportDetailList = customReportDetailDataTable.CreateSynchronizedObservableCollectionFromTable<ReportDetail>();
            }
            // sort the data
            foreach (var section in sectionList)
            {
                // the sections are already sorted, so assign the list as we see it
                section.ReportDetails = reportDetailList.Where(dtl => dtl.ReportSectionId == section.ReportSectionId)
                    .OrderBy(dtll => dtll.ReportName).ToWahooObservableCollection();
                // Section 112 takes the whole custom list in place of the main file's reports. The
                // lists are not merged, and the custom list is not re-sorted by name.
                if (section.ReportSectionId.Equals(112) && customReportDetailList != null)
                {
                    section.ReportDetails = customReportDetailList;
                }
            }
            return sectionList;
        }

        /// <summary>
        /// Throws when either argument is null. Ids of 10000 and above always show. Lower ids are
        /// looked up in the BitArray, so each such id must be below its length, or the BitArray
        /// indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public static void SetupReportPermissions(SynchronizedObservableCollection<ReportSections> reportSectionList, BitArray groupPermissions)
        {
            if (reportSectionList == null)
            {
                throw new Exception("The report section list is null. Report section list cannot be null.");
            }
            if (groupPermissions == null)
            {
                throw new Exception("The group permissions bitarray is null. Group permissions bitarray cannot be null.");
            }
            foreach (var section in reportSectionList)
            {
                if (section.ReportDetails != null)
                {
                    foreach (var report in section.ReportDetails)
                    {
                        if (report.ReportId >= 10000)
                        {
                            report.Hide = false;
                            report.Show = true;
                            report.GroupPermissionValue = true;
                        }
                        else
                        {
                            // A set bit means the report is allowed. For example, with bit 37 set,
                            // report 37 gets Show true, Hide false and GroupPermissionValue true.
                            var hide = groupPermissions[report.ReportId];
                            report.Hide = !hide;
                            report.Show = hide;
                            // Hide and Show are opposites here, so exactly one of these two
                            // branches runs.
                            if (report.Hide)
                            {
                                report.GroupPermissionValue = false;
                            }
                            if (report.Show)
                            {
                                report.GroupPermissionValue = true;
                            }
                        }
                    }
                    // All returns true for an empty list, so a section with no reports also gets
                    // HasAllowAll set.
                    var allChildrenShow = section.ReportDetails.All(vw => vw.Show);
                    section.HasAllowAll = allChildrenShow;
                }
            }
        }

        /// <summary>
        /// Works in place on the shared StaticCode.UserReportList rather than rebuilding it. It
        /// also marks each report that has a saved parameter header owned by this user or shared.
        /// </summary>
        public static async Task GetReportsForUserWithSavedParams(ISqlInterfaceCalls wahooConnection)
        {
            var permBitArray = await GetReportPermissionsArray(StaticData.GaltezaUserId, wahooConnection);
            SetupReportPermissions(StaticCode.UserReportList, permBitArray);
            var savedReportParamHeaderTable = new WahooTable<SavedParameterHeader>(wahooConnection);
            await savedReportParamHeaderTable.PrepareWahooQueryAndReadResults($"select * from savedparameterheader where userid={StaticData.GaltezaUserId} or isshared=1", 0);
            foreach (var section in StaticCode.UserReportList)
            {
                if (section.ReportDetails != null)
                {
                    foreach (var repchild in section.ReportDetails)
                    {
                        var match = savedReportParamHeaderTable.Rows.FirstOrDefault(rw => rw.ReportId == repchild.ReportId);
                        // HasParameters is set before the hidden check, so it is computed for
                        // hidden reports too.
                        repchild.HasParameters = match != null;
                        if (repchild.Hide)
                        {
                            section.ReportDetails.Remove(repchild);
                        }
                    }
                    // if the section has no reports that show, remove the entire section
                    if (section.ReportDetails.All(rpt => rpt.Hide))
                    {
                        StaticCode.UserReportList.Remove(section);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the saved-params variant, this builds a fresh list from the XML files and returns
        /// it, leaving the shared list untouched.
        /// </summary>
        public static async Task<SynchronizedObservableCollection<ReportSections>> GetReportsForUser(ISqlInterfaceCalls wahooConnection)
        {
            var userReportList = GetReportList();
            var permBitArray = await GetReportPermissionsArray(StaticData.GaltezaUserId, wahooConnection);
            SetupReportPermissions(userReportList, permBitArray);
            foreach (var section in userReportList)
            {
                if (section.ReportDetails != null)
                {
                    foreach (var rep in section.ReportDetails)
                    {
                        if (rep.Hide)
                        {
                            section.ReportDetails.Remove(rep);
                        }
                    }
                    // if the section has no reports that show, remove the entire section
                    if (section.ReportDetails.All(rpt => rpt.Hide))
                    {
                        userReportList.Remove(section);
                    }
                }
            }
            return userReportList;
        }

        /// <summary>
        /// Collects the ReportMask bytes of every group the user belongs to. It runs one query for
        /// the membership rows and one per group. SecurityRepository.CombinePermissionBytes then
        /// merges them to the fixed report-permission size. A null result from it passes through as
        /// null, and SetupReportPermissions throws on a null array.
        /// </summary>
        public static async Task<BitArray?> GetReportPermissionsArray(int userId, ISqlInterfaceCalls connection)
        {
            var reportMasks = new List<byte[]>();
            var userandgroupstable = new WahooTable<UserAndGroups>(connection);
            await userandgroupstable.PrepareWahooQueryAndReadResults($"select * from userandgroups where fkuserid={userId}", 0).ConfigureAwait(false);
            foreach (var group in userandgroupstable.Rows)
            {
                var usergroupstable = new WahooTable<UserGroups>(connection);
                await usergroupstable.PrepareWahooQueryAndReadResults($"select * from usergroups where usergroupid={group.FKUserGroupId}", 0).ConfigureAwait(false);
                var groupReportMasks = usergroupstable.Rows.Select(group => group.ReportMask);
                if (groupReportMasks != null)
                {
                    reportMasks.AddRange(groupReportMasks);
                }
            }
            var combinedBytes = SecurityRepository.CombinePermissionBytes(reportMasks, SecurityRepository.ReportPermissionByteArraySize);
            return combinedBytes == null ? null : ArrayConverters.ByteArrayToBitArray(combinedBytes);
        }

        public static async Task<SynchronizedObservableCollection<SqlDatabaseName>> GetListOfArchiveDatabaseNames(ISqlInterfaceCalls connection)
        {
            var wahoodbnametable = new WahooTable<SqlDatabaseName>(connection);
            // The query keeps the database named COGMSDB and any whose name starts with GALTEZA,
            // in name order. ISNULL keeps DatabaseName from being null.
            await wahoodbnametable.PrepareWahooQueryAndReadResults(
                    "SELECT ISNULL(Name,'') AS DatabaseName FROM Sys.Databases WHERE Name = 'COGMSDB' OR Name LIKE 'GALTEZA%' ORDER BY Name", 0)
                .ConfigureAwait(false);
            return wahoodbnametable.Rows;
        }

        /// <summary>
        /// Searches sections in list order and returns the ReportId of the first report whose name
        /// matches exactly (case-sensitive ==). It returns -1 when no report matches.
        /// </summary>
        public static int GetReportIdFromName(string reportName)
        {
            ReportDetail? match = null;
            foreach (var section in StaticCode.UserReportList)
            {
                if (section.ReportDetails != null)
                {
                    match = section.ReportDetails.FirstOrDefault(ll => ll.ReportName == reportName);
                }
                if (match != null)
                {
                    break;
                }
            }
            return match?.ReportId ?? -1;
        }

    }

    /// <summary>
    /// Row shape for the archive database query; the query aliases its column as DatabaseName to
    /// match this property.
    /// </summary>
    public class SqlDatabaseName
    {
        public string DatabaseName { get; set; } = string.Empty;
    }

}
