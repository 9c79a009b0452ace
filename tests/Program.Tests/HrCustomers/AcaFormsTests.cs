/*
 * Exercises the ACA reporting view models against the fixture's database: each test creates the
 * tables it needs from the shared Tables definitions, fills in rows, drives a command as the
 * window would, and checks the captured messages, the files written and the rows stored. The
 * chosen-folder answer is supplied through the WpfDialogShim.ChosenFolderKey AppContext entry, the
 * employer comes from SetEmployer, and prompts land in ShownMessages.Capture. Each test puts back
 * the folder key, its files, the settings and any rows or trigger it added in a finally block.
 * Both classes belong to the "AppSettings" xUnit collection, so they never run in parallel with
 * other tests in that collection that also change the shared settings.
 */
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Xml.Linq;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.HumanResources;
using Xunit;

namespace Program.Tests.HrCustomers;

/// <summary>
/// ACA forms (HealthCareReportViewModel), opened from ACA tax reporting (its plans reach the forms window through
/// MainViewModel): Load Employees lists the employees of the chosen form, the grid's pick arrives in
/// SelectedEmployees, and Create builds the year's summaries and writes the 1094-C/1095-C e-file and its manifest
/// into the folder the user picks.
/// </summary>
[Collection("AppSettings")]
public class AcaFormsTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public AcaFormsTests(CogPortalFixture portal) => _portal = portal;

    /// <summary>
    /// Each entry is a table name and column list without the CREATE keyword, so callers prefix
    /// "CREATE TABLE IF NOT EXISTS " (an existing table is kept) or "CREATE TABLE ".
    /// AcaMonthlyOfferEfileTests drops the Healthcare1094CData entry by its prefix and creates a
    /// wider table of its own.
    /// </summary>
    internal static readonly string[] Tables =
    [
        "PrFile (PrFileId INTEGER PRIMARY KEY, EmpNbr NVARCHAR(10), FirstName NVARCHAR(20), LastName NVARCHAR(20), Address1 NVARCHAR(40), " +
        "Address2 NVARCHAR(40), City NVARCHAR(30), State NVARCHAR(2), ZipCode NVARCHAR(10), SSN NVARCHAR(11), Type NVARCHAR(1), " +
        "Is1095B BIT, Is1095C BIT, HealthcarePlanId INT)",
        "Depend (SequenceNbr INTEGER PRIMARY KEY, FirstName NVARCHAR(25), LastName NVARCHAR(30), SSN NVARCHAR(11), DOB DATETIME, EmpNbr NVARCHAR(10), CoveredMonths NVARCHAR(60))",
        "IrsHealthDetails (HealthDetailsId INTEGER PRIMARY KEY, EmpNbr NVARCHAR(10), OfferCode NVARCHAR(2), MonthlyShareAmt DECIMAL(18,2), SafeHarborCode NVARCHAR(2), MonthCode NVARCHAR(3))",
        "HealthcarePlans (PlanId INTEGER PRIMARY KEY, PlanName NVARCHAR(40), PlanStartMonth NVARCHAR(2), IrsOfferCode NVARCHAR(2), SelfInsured BIT, HealthCoverageOrigin NVARCHAR(1))",
        "HealthcareReportSummary (SummaryId INTEGER PRIMARY KEY AUTOINCREMENT, EmpNbr NVARCHAR(10), RptYear INT, SelfInsured BIT, MonthlyShareAmt DECIMAL(18,2), PlanStartMonth NVARCHAR(2))",
        "HealthcareReportSummaryDepend (DependentId INTEGER PRIMARY KEY AUTOINCREMENT, HealthcareSummaryId INT, FullName NVARCHAR(60), DOB DATETIME, SSN NVARCHAR(11), CoveredMonths NVARCHAR(60), RptYear INT)",
        "HealthcareReportSummaryMonthlyDetail (Id INTEGER PRIMARY KEY AUTOINCREMENT, HRSSummaryId INT, Code NVARCHAR(2), MonthCode NVARCHAR(3), SHCode NVARCHAR(2), MonthlyShareAmt DECIMAL(18,2))",
        "Healthcare1094CData (Year INT PRIMARY KEY, NumFormsFiled INT)",
    ];

    // The employer the e-files name, in the organization settings; the returned action puts the settings back.
    internal static Action SetEmployer()
    {
        var settings = (AppSettings.OrgLegalName, AppSettings.OrgEmployerIdNumber, AppSettings.OrgAddressLine1, AppSettings.OrgAddressLine2,
            AppSettings.OrgCity, AppSettings.OrgState, AppSettings.OrgZip, AppSettings.OrgContactName, AppSettings.OrgMainPhone);
        (AppSettings.OrgLegalName, AppSettings.OrgEmployerIdNumber, AppSettings.OrgAddressLine1, AppSettings.OrgAddressLine2, AppSettings.OrgCity,
            AppSettings.OrgState, AppSettings.OrgZip, AppSettings.OrgContactName, AppSettings.OrgMainPhone) =
            ("Village of Elm", "38-1234567", "10 Hall St", null, "Elm", "MI", "48000", "Pat Clerk", "555-555-0100");
        // The lambda closes over the captured tuple, so calling it writes the saved values back.
        // Every caller calls it in a finally block.
        return () =>
            (AppSettings.OrgLegalName, AppSettings.OrgEmployerIdNumber, AppSettings.OrgAddressLine1, AppSettings.OrgAddressLine2, AppSettings.OrgCity,
                AppSettings.OrgState, AppSettings.OrgZip, AppSettings.OrgContactName, AppSettings.OrgMainPhone) = settings;
    }

    // The tax reporting screen the forms window is opened from, with the plans its OnLoadedAsync reads.
    internal static async Task<HealthcareTaxReportingViewModel> OpenReportingAsync(PortalSqlCalls conn)
    {
        // The constructor gets null here. The plan table is configured on the test connection
        // before it is read, the same configure-then-read order used for every table in these
        // tests.
        var reporting = new HealthcareTaxReportingViewModel(null) { WahooConnection = conn };
        reporting.WahooTableConfiguration(reporting.HealthcarePlanList);
        await reporting.HealthcarePlanList.PrepareWahooQueryAndReadResults("select * from HealthcarePlans");
        return reporting;
    }

    [Fact]
    public async Task Efile_1094C_for_the_picked_1095C_employee_writes_her_form_and_its_manifest()
    {
        using var conn = _portal.Connect();
        foreach (var table in Tables)
            await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS " + table);
        // Ann is reported on a 1095-C, Bob only on a 1095-B; both are on the county's self-insured plan, which covers
        // Ann's daughter, whose first name has two words.
        await conn.ExecuteNonQueryAsync("INSERT INTO PrFile VALUES " +
            "(1, '100', 'Ann', 'Lee', '1 Main St', NULL, 'Elm', 'MI', '48000-1234', '123-45-6789', 'H', 0, 1, 1), " +
            "(2, '200', 'Bob', 'Ray', '2 Oak St', NULL, 'Elm', 'MI', '48000', '987-65-4321', 'H', 1, 0, 1)");
        await conn.ExecuteNonQueryAsync("INSERT INTO Depend VALUES (1, 'Mary Jo', 'Lee', '234-56-7890', '2010-05-01', '100', 'Jan,Feb,')");
        await conn.ExecuteNonQueryAsync("INSERT INTO HealthcarePlans VALUES (1, 'County plan', '01', '1E', 1, 'A')");
        // Ann gets twelve offer rows, one per month index 0 to 11, with the month code taken from
        // GetMonthCodeFromIndex. The @p0 to @p4 placeholders are bound in array order. The later
        // check for twelve monthly details coded 1E depends on this row count.
        for (var month = 0; month < 12; month++)
            await conn.ExecuteParameterizedNonQueryAsync(
                "INSERT INTO IrsHealthDetails (EmpNbr, OfferCode, MonthlyShareAmt, SafeHarborCode, MonthCode) VALUES (@p0, @p1, @p2, @p3, @p4)",
                ["100", "1E", 95m, "2C", HealthcareTaxReportingViewModel.GetMonthCodeFromIndex(month)]);

        var restoreSettings = SetEmployer();
        // A unique temporary folder per run keeps the file-name globs below matching exactly one
        // file.
        var folder = Directory.CreateTempSubdirectory("aca-efile-").FullName;
        // The command asks for an output folder, and the answer is read from this AppContext
        // entry, so the e-file and manifest are written here.
        AppContext.SetData(WpfDialogShim.ChosenFolderKey, folder);
        try
        {
            var reporting = await OpenReportingAsync(conn);

            // Form 5 produces 1094C file names, and form 4 in the test-file test produces 1094B
            // names. The TCC is typed in lower case, but the file names and the transmission id
            // below carry it as AB12C.
            var vm = new HealthCareReportViewModel(NullLogger<HealthCareReportViewModel>.Instance)
            {
                WahooConnection = conn, MainViewModel = reporting, SelectedForm = 5, SelectedReportYear = 2025, TccNumber = "ab12c",
            };
            // Only Ann is listed: her Is1095C flag is 1, while Bob, flagged only for 1095-B, is
            // left out.
            await vm.LoadEmployeesCommand.ExecuteAsync(null);

            var ann = Assert.Single(vm.EmployeeTable.Rows);
            Assert.Equal("100", ann.EmpNbr);
            // The grid hands the view model its own selection list holding the picked row.
            vm.SelectedEmployees = new ObservableCollection<object> { ann };

            ShownMessages.Capture = [];
            await vm.CreateFileCommand.ExecuteAsync(null);
            Assert.Equal(["Efile creation complete"], ShownMessages.Capture);

            // Names take the form 1094C_Request_<TCC>_ followed by a stamp ending in Z, which is
            // why the glob ends in "*Z.xml".
            var request = Assert.Single(Directory.GetFiles(folder, "1094C_Request_AB12C_*Z.xml"));
            var manifest = Assert.Single(Directory.GetFiles(folder, "manifest_1094C_Request_AB12C_*Z.xml"));
            var form = XDocument.Load(request);
            var record = Assert.Single(form.Descendants(), e => e.Name.LocalName == "Form1095CUpstreamDetail");
            // Elements are matched by local name, so the XML namespaces don't matter. First throws
            // if the element is missing, which fails the test.
            string Field(XContainer element, string name) => element.Descendants().First(e => e.Name.LocalName == name).Value;
            // The SSN is written without dashes, the start month "01" comes from the plan's
            // PlanStartMonth, and the tax year comes from SelectedReportYear.
            Assert.Equal(("Ann", "Lee", "123456789", "01", "2025"),
                (Field(record, "PersonFirstNm"), Field(record, "PersonLastNm"), Field(record, "SSN"), Field(record, "StartMonthNumberCd"), Field(record, "TaxYr")));
            // Contains is used because the group's text holds more than the offer code.
            Assert.Contains("1E", Field(record, "EmployeeOfferAndCoverageGrp"));
            // The covered dependent is named by her surname.
            Assert.Equal("Lee", Field(Assert.Single(record.Descendants(), e => e.Name.LocalName == "CoveredIndividualGrp"), "PersonLastNm"));

            var header = XDocument.Load(manifest);
            // One payee record for the one picked employee. The EIN "38-1234567" from SetEmployer
            // appears with its dash removed.
            Assert.Equal(("1", "2025", "381234567"), (Field(header, "TotalPayeeRecordCnt"), Field(header, "PaymentYr"), Field(header, "EIN")));
            Assert.EndsWith(":SYS12:AB12C::T", Field(header, "UniqueTransmissionId"));
            // The checksum is compared to the upper-case hex SHA-256 of the request file's bytes,
            // as Convert.ToHexString produces it.
            Assert.Equal(Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(request))), Field(header, "ChecksumAugmentationNum"));

            // The year's summary the e-file was built from.
            Assert.Equal("100", Convert.ToString(await conn.ExecuteScalerAsync("SELECT EmpNbr FROM HealthcareReportSummary WHERE RptYear = 2025")));
            // The twelve 1E details match the twelve IrsHealthDetails rows inserted for Ann.
            Assert.Equal(12, Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT COUNT(*) FROM HealthcareReportSummaryMonthlyDetail WHERE Code = '1E'")));
        }
        finally
        {
            // Cleanup clears the folder key, deletes the folder with its files and restores the
            // settings, in that order, even if an assertion failed.
            AppContext.SetData(WpfDialogShim.ChosenFolderKey, null);
            Directory.Delete(folder, true);
            restoreSettings();
        }
    }

    [Fact]
    public async Task Save_all_changes_refused_for_a_later_employee_keeps_nothing_and_stays_available()
    {
        using var conn = _portal.Connect();
        foreach (var table in Tables)
            await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS " + table);
        // Only the columns the save path touches are filled. Cy Fox (700) is read first and Di Orr
        // (701) second because of the ORDER BY below.
        await conn.ExecuteNonQueryAsync("INSERT INTO PrFile (PrFileId, EmpNbr, FirstName, LastName, Type) VALUES (70, '700', 'Cy', 'Fox', 'H'), (71, '701', 'Di', 'Orr', 'H')");
        await conn.ExecuteNonQueryAsync("INSERT INTO Depend VALUES (70, 'Ed', 'Fox', '234-56-7000', '2012-01-01', '700', 'Jan,')");
        await conn.ExecuteNonQueryAsync("INSERT INTO IrsHealthDetails (HealthDetailsId, EmpNbr, OfferCode, MonthCode) VALUES (71, '701', '1A', 'Jan')");
        // The database refuses the second employee's monthly row.
        await conn.ExecuteNonQueryAsync("CREATE TRIGGER RefuseOrr BEFORE UPDATE ON IrsHealthDetails WHEN NEW.EmpNbr = '701' BEGIN SELECT RAISE(ABORT, 'refused'); END");
        try
        {
            // What OnLoadedAsync (whose base opens the SQL Server connection) reads, for these two employees.
            var vm = new HealthcareTaxReportingViewModel(null) { WahooConnection = conn, IsSaveEnabled = true };
            // Each employee gets his own dependents table and IRS details table, configured on the
            // test connection and read by employee number.
            vm.WahooTableConfiguration(vm.EmployeeList);
            await vm.EmployeeList.PrepareWahooQueryAndReadResults("select * from PrFile where EmpNbr in ('700', '701') order by EmpNbr");
            foreach (var emp in vm.EmployeeList.Rows)
            {
                WahooTable<Depend> dependents = [];
                vm.WahooTableConfiguration(dependents);
                // The Depend columns are listed in the order the table defines them.
                await dependents.PrepareWahooQueryAndReadResults($"select SequenceNbr, FirstName, LastName, SSN, DOB, EmpNbr, CoveredMonths from Depend where EmpNbr = '{emp.EmpNbr}'");
                emp.DependentsList = dependents;
                WahooTable<IrsHealthDetails> details = [];
                vm.WahooTableConfiguration(details);
                await details.PrepareWahooQueryAndReadResults($"select * from IrsHealthDetails where EmpNbr = '{emp.EmpNbr}'");
                emp.EmpIrsHealthInfoList = details;
            }

            // Fox's dependent is renamed and Orr's January offer changed; Save All writes Fox first.
            vm.EmployeeList.Rows[0].DependentsList.Rows[0].FirstName = "Eddie";
            // This update fires the RefuseOrr trigger when Save All reaches Orr, after Fox's
            // dependent has already been written.
            vm.EmployeeList.Rows[1].EmpIrsHealthInfoList.Rows[0].OfferCode = "1E";
            ShownMessages.Capture = [];
            await vm.SaveAllChangesCommand.ExecuteAsync(null);

            // The failure is reported once, as a single message.
            Assert.Equal(["There was an issue with saving the changes."], ShownMessages.Capture);
            // Save stays enabled, so the user can try again after the refusal.
            Assert.True(vm.IsSaveEnabled);
            // Fox's rename to Eddie is not in the database: the later refusal undoes the earlier
            // write as well.
            Assert.Equal("Ed", Convert.ToString(await conn.ExecuteScalerAsync("SELECT FirstName FROM Depend WHERE SequenceNbr = 70")));
        }
        finally
        {
            // The trigger is dropped before the deletes, so no later update on IrsHealthDetails is
            // refused. The rows this test added are then removed by employee number.
            await conn.ExecuteNonQueryAsync("DROP TRIGGER RefuseOrr");
            await conn.ExecuteNonQueryAsync("DELETE FROM IrsHealthDetails WHERE EmpNbr IN ('700', '701')");
            await conn.ExecuteNonQueryAsync("DELETE FROM Depend WHERE EmpNbr IN ('700', '701')");
            await conn.ExecuteNonQueryAsync("DELETE FROM PrFile WHERE EmpNbr IN ('700', '701')");
        }
    }

    [Fact]
    public async Task Test_efile_is_sent_under_the_entered_TCC()
    {
        var folder = Directory.CreateTempSubdirectory("aca-test-efile-").FullName;
        AppContext.SetData(WpfDialogShim.ChosenFolderKey, folder);
        try
        {
            // The IRS sample cases need no employees; the file goes out under the TCC typed in the window.
            var vm = new HealthCareReportViewModel(NullLogger<HealthCareReportViewModel>.Instance)
                { SelectedForm = 4, SelectedReportYear = 2025, IsTest = true, TccNumber = "ZZ9AB" };

            ShownMessages.Capture = [];
            await vm.CreateFileCommand.ExecuteAsync(null);
            Assert.Equal(["Efile creation complete"], ShownMessages.Capture);

            Assert.Single(Directory.GetFiles(folder, "1094B_Request_ZZ9AB_*Z.xml"));
            var header = XDocument.Load(Assert.Single(Directory.GetFiles(folder, "manifest_1094B_Request_ZZ9AB_*Z.xml")));
            Assert.EndsWith(":SYS12:ZZ9AB::T", header.Descendants().First(e => e.Name.LocalName == "UniqueTransmissionId").Value);
            // TestFileCd "T" and the ":T" ending of the transmission id both come from IsTest.
            Assert.Equal("T", header.Descendants().First(e => e.Name.LocalName == "TestFileCd").Value);
        }
        finally
        {
            AppContext.SetData(WpfDialogShim.ChosenFolderKey, null);
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public async Task A_2017_1095C_statement_for_an_employee_with_a_dependent_is_produced()
    {
        using var conn = _portal.Connect();
        foreach (var table in Tables)
            await conn.ExecuteNonQueryAsync("CREATE TABLE IF NOT EXISTS " + table);
        await conn.ExecuteNonQueryAsync("INSERT INTO HealthcareReportSummary (EmpNbr, RptYear, SelfInsured) VALUES ('300', 2017, 1)");
        // The summary id is generated by AUTOINCREMENT, so it is read back to link the dependent
        // row to it.
        var summaryId = Convert.ToInt32(await conn.ExecuteScalerAsync("SELECT SummaryId FROM HealthcareReportSummary WHERE EmpNbr = '300'"));
        // Only @p0, the summary id, is bound. The dependent's full name is stored as "Lee, Mary".
        await conn.ExecuteParameterizedNonQueryAsync("INSERT INTO HealthcareReportSummaryDepend (HealthcareSummaryId, FullName, SSN, CoveredMonths, RptYear) " +
            "VALUES (@p0, 'Lee, Mary', '234-56-7890', 'Jan,Feb,', 2017)", [summaryId]);

        // The blank 2017 form from the forms folder (three pages: form, instructions, extra dependents); one the machine has is put back.
        var madeFolders = new[] { GaltezaLocalFilePaths.FormsPath, GaltezaLocalFilePaths.CommonAppDataPath, GaltezaLocalFilePaths.LocalAppDataTempPath,
            Path.GetDirectoryName(GaltezaLocalFilePaths.LocalAppDataTempPath)! }.Where(folder => !Directory.Exists(folder)).ToList();
        // The 2017 template is looked up by this name in the forms folder.
        var template = Path.Combine(GaltezaLocalFilePaths.FormsPath, "F1095C-2017.pdf");
        // A template already on the machine is kept in memory so the finally block can write it
        // back unchanged.
        var userForm = File.Exists(template) ? await File.ReadAllBytesAsync(template) : null;
        // Output starts as null, so the finally block deletes a file only if one was produced.
        string output = null;
        try
        {
            Directory.CreateDirectory(GaltezaLocalFilePaths.FormsPath);
            Directory.CreateDirectory(GaltezaLocalFilePaths.LocalAppDataTempPath);
            // The blank template has three pages and an AcroForm dictionary whose /Fields array is
            // empty. The dictionary is registered as an indirect object and linked from the
            // document catalog by reference.
            using (var blank = new PdfSharp.Pdf.PdfDocument())
            {
                for (var page = 0; page < 3; page++)
                    blank.AddPage();
                var acroForm = new PdfSharp.Pdf.PdfDictionary(blank);
                acroForm.Elements["/Fields"] = new PdfSharp.Pdf.PdfArray(blank);
                blank.Internals.AddObject(acroForm);
                blank.Internals.Catalog.Elements["/AcroForm"] = acroForm.Reference;
                // Save overwrites any existing template. The original bytes were kept above.
                blank.Save(template);
            }

            var vm = new HealthCareReportViewModel(NullLogger<HealthCareReportViewModel>.Instance) { WahooConnection = conn };
            // GeneratePdfFile returns the path of the PDF it writes for the year and employee. The
            // summary and dependent rows for employee 300 were inserted above.
            output = await vm.GeneratePdfFile(2017, new PrFile { EmpNbr = "300", FirstName = "Cy", LastName = "Fox" }, conn);

            Assert.True(File.Exists(output));
        }
        finally
        {
            // The template is deleted if the test created it, or rewritten with the saved bytes if
            // it existed before.
            if (userForm is null)
                File.Delete(template);
            else
                await File.WriteAllBytesAsync(template, userForm);
            if (output is { Length: > 0 })
                File.Delete(output);
            // Only folders this test created and that are now empty are removed. The temp folder
            // comes before its parent in the list, so the parent can be empty by the time it is
            // checked.
            foreach (var folder in madeFolders.Where(folder => Directory.Exists(folder) && !Directory.EnumerateFileSystemEntries(folder).Any()))
                Directory.Delete(folder);
        }
    }
}

/// <summary>
/// The authoritative 1094-C e-file of an employer whose minimum essential coverage offer starts mid-year while its
/// employee counts stay the same all year (the 1095-C employee's state stored in lower case), and the correction of
/// that 1094-C alone made from the filed pair in the corrections window.
/// </summary>
[Collection("AppSettings")]
public class AcaMonthlyOfferEfileTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public AcaMonthlyOfferEfileTests(CogPortalFixture portal) => _portal = portal;

    /// <summary>
    /// Jan to Dec in index order. The inserts below treat index 6 and later (July onward) as months
    /// with coverage offered.
    /// </summary>
    private static readonly string[] Months = ["Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"];

    [Fact]
    public async Task Efile_1094C_with_an_offer_from_July_and_its_1094C_correction_write_the_counts_of_every_month()
    {
        using var conn = _portal.Connect();
        // Every shared table except Healthcare1094CData is created here without IF NOT EXISTS.
        // That table is replaced below by one with three columns per month.
        foreach (var table in AcaFormsTests.Tables.Where(t => !t.StartsWith("Healthcare1094CData")))
            await conn.ExecuteNonQueryAsync("CREATE TABLE " + table);
        // Each month adds an employee count, a full-time count and a coverage flag, for example
        // EmpCountJan, FulltimeEmpCountJan and MinEssentialCoverageJan.
        await conn.ExecuteNonQueryAsync("CREATE TABLE Healthcare1094CData (Year INT PRIMARY KEY, NumFormsFiled INT, IsQualifying BIT, IsNinetyEight BIT, " +
            string.Join(", ", Months.Select(m => $"EmpCount{m} INT, FulltimeEmpCount{m} INT, MinEssentialCoverage{m} BIT")) + ")");
        // 40 full-time of 50 employees all year; coverage is offered from July.
        await conn.ExecuteNonQueryAsync("INSERT INTO Healthcare1094CData (Year, NumFormsFiled, " +
            string.Join(", ", Months.Select(m => $"EmpCount{m}, FulltimeEmpCount{m}, MinEssentialCoverage{m}")) + ") VALUES (2025, 1, " +
            string.Join(", ", Months.Select((_, i) => $"50, 40, {(i >= 6 ? 1 : 0)}")) + ")");
        // Ann's state is stored as lower-case "mi". The e-file is expected to write it as "MI".
        await conn.ExecuteNonQueryAsync("INSERT INTO PrFile VALUES " +
            "(1, '100', 'Ann', 'Lee', '1 Main St', NULL, 'Elm', 'mi', '48000', '123-45-6789', 'H', 0, 1, 1)");
        // This plan starts in month 07 and is not self-insured, unlike the plan in AcaFormsTests.
        await conn.ExecuteNonQueryAsync("INSERT INTO HealthcarePlans VALUES (1, 'County plan', '07', '1E', 0, 'A')");
        // Offer rows are inserted only for indexes 6 to 11, July to December, matching the
        // coverage flags above.
        for (var month = 6; month < 12; month++)
            await conn.ExecuteParameterizedNonQueryAsync(
                "INSERT INTO IrsHealthDetails (EmpNbr, OfferCode, MonthlyShareAmt, SafeHarborCode, MonthCode) VALUES (@p0, @p1, @p2, @p3, @p4)",
                ["100", "1E", 95m, "2C", HealthcareTaxReportingViewModel.GetMonthCodeFromIndex(month)]);

        var restoreSettings = AcaFormsTests.SetEmployer();
        var folder = Directory.CreateTempSubdirectory("aca-efile-").FullName;
        var correctionFolder = Directory.CreateTempSubdirectory("aca-correction-").FullName;
        AppContext.SetData(WpfDialogShim.ChosenFolderKey, folder);
        try
        {
            var reporting = await AcaFormsTests.OpenReportingAsync(conn);

            // IsAuthoritativeTransmit marks this as the authoritative 1094-C transmission, which
            // carries the employer's monthly counts checked below.
            var vm = new HealthCareReportViewModel(NullLogger<HealthCareReportViewModel>.Instance)
            {
                WahooConnection = conn, MainViewModel = reporting, SelectedForm = 5, SelectedReportYear = 2025, TccNumber = "ab12c",
                IsAuthoritativeTransmit = true,
            };
            await vm.LoadEmployeesCommand.ExecuteAsync(null);
            // The single loaded row is Ann, the only employee flagged for 1095-C.
            vm.SelectedEmployees = new ObservableCollection<object> { Assert.Single(vm.EmployeeTable.Rows) };

            ShownMessages.Capture = [];
            await vm.CreateFileCommand.ExecuteAsync(null);
            Assert.Equal(["Efile creation complete"], ShownMessages.Capture);

            var form = XDocument.Load(Assert.Single(Directory.GetFiles(folder, "1094C_Request_AB12C_*Z.xml")));
            // Values collects the text of every element with the given local name, one entry per
            // occurrence, so the monthly counts are compared as twelve-item sequences.
            string[] Values(string name) => form.Descendants().Where(e => e.Name.LocalName == name).Select(e => e.Value).ToArray();
            // With no yearly detail the counts go month by month.
            Assert.Equal(Enumerable.Repeat("40", 12), Values("ALEMemberFTECnt"));
            Assert.Equal(Enumerable.Repeat("50", 12), Values("TotalEmployeeCnt"));
            var record = Assert.Single(form.Descendants(), e => e.Name.LocalName == "Form1095CUpstreamDetail");
            // USStateCd comes out as "MI" from the stored "mi".
            Assert.Equal("MI", record.Descendants().First(e => e.Name.LocalName == "USStateCd").Value);

            // The corrections window corrects the 1094-C alone from the filed pair.
            var corrections = new HealthcareCorrectionsViewModel(NullLogger<HealthcareCorrectionsViewModel>.Instance)
            {
                WahooConnection = conn, OriginalReceiptId = "1095C-25-00000001",
                ManifestFileName = Assert.Single(Directory.GetFiles(folder, "manifest_1094C_Request_AB12C_*Z.xml")),
                DataFileName = Assert.Single(Directory.GetFiles(folder, "1094C_Request_AB12C_*Z.xml")),
            };
            // The correction is written to a separate folder, so its globs cannot match the
            // original pair, which it reads through ManifestFileName and DataFileName.
            AppContext.SetData(WpfDialogShim.ChosenFolderKey, correctionFolder);
            ShownMessages.Capture = [];
            await corrections.LoadAndCreate1094CorrectionCommand.ExecuteAsync(null);
            Assert.Equal(["Efile correction creation complete"], ShownMessages.Capture);

            // The correction's file name is matched without a TCC part.
            var correction = XDocument.Load(Assert.Single(Directory.GetFiles(correctionFolder, "1094C_Request_*Z.xml")));
            string[] Corrected(string name) => correction.Descendants().Where(e => e.Name.LocalName == name).Select(e => e.Value).ToArray();
            // A 1094-C-only correction carries no 1095-C detail records.
            Assert.Empty(Corrected("Form1095CUpstreamDetail"));
            // The corrected 1094-C repeats the same twelve monthly counts as the filed one.
            Assert.Equal(Enumerable.Repeat("40", 12), Corrected("ALEMemberFTECnt"));
            Assert.Equal(Enumerable.Repeat("50", 12), Corrected("TotalEmployeeCnt"));
        }
        finally
        {
            // Both temporary folders are deleted and the settings restored even if an assertion
            // failed.
            AppContext.SetData(WpfDialogShim.ChosenFolderKey, null);
            Directory.Delete(folder, true);
            Directory.Delete(correctionFolder, true);
            restoreSettings();
        }
    }
}
