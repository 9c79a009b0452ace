/*
 * Rebuilds the stored healthcare report summary for the selected year, turns it into ACA PDF
 * forms, and writes the electronic-filing XML request and its manifest. CalculateReport deletes
 * the year's summary rows and saves one new row per employee, along with dependent and monthly
 * detail rows that are linked to the parent SummaryId only after the parent is saved.
 * CreateFormsFromCalculationTask clears AcaPdfFormList and calls GeneratePdfForms, which picks the
 * 1094-C, 1095-B or 1095-C generator from SelectedForm, logs any failure, shows a message box and
 * rethrows. Generate1094CPdfReport takes its employee count from the summary table, so it reflects
 * what CalculateReport last stored for that year. GenerateAcaEfile must close the serialized
 * request before it hashes it, and it serializes the manifest only after the checksum and byte
 * size are filled in.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Common.Pdf;
using Syncfusion.SfInput;
using WahooORM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Serialization;
using DateTime = System.DateTime;
using Environment = System.Environment;
using FontWeights = System.Windows.FontWeights;
using Path = System.IO.Path;
using SqlDbType = System.Data.SqlDbType;
using String = System.String;
using System.Windows;
using System.IO;
using Microsoft.Win32.SafeHandles;
using System.Runtime.ConstrainedExecution;
using System.Net.Http;
using System.Security.AccessControl;
using System.Threading.Channels;
using TaskStatus = System.Threading.Tasks.TaskStatus;
using System.Linq.Expressions;

namespace WelraBex.Modules.HumanResources;

public partial class HealthCareReportViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// This method is used to create the PDF file using an embedded form within the project
    /// </summary>
    /// <param name="wahooConnection"></param>
    /// <param name="formType"></param>
    /// <param name="reportYear"></param>
    /// <param name="empList"></param>
    /// <returns></returns>
    private async Task<string> Generate1094CPdfReport(ISqlInterfaceCalls wahooConnection, PdfFormType formType, int reportYear, List<PrFile> empList)
    {
        // The builder is assigned on one of two paths, because PDF field names differ by form
        // year.
        AcaPdfFormBuilder f1094C;
        // Years up to 2018 use zero-padded field names such as f1_01, and they return before any
        // authoritative-transmittal fields are added. Later years use f1_1 and so on.
        if (reportYear <= 2018)
        {
            f1094C = new AcaPdfFormBuilder(reportYear, formType)
            {
                PdfFieldMapping = new Dictionary<string, object> { { "f1_01", AppSettings.OrgName ?? String.Empty }, { "f1_02", AppSettings.OrgEmployerIdNumber ?? String.Empty }, { "f1_03", ((AppSettings.OrgAddressLine1 ?? String.Empty) + " " + AppSettings.OrgAddressLine2).Trim() }, { "f1_04", AppSettings.OrgCity ?? String.Empty }, { "f1_05", AppSettings.OrgState ?? String.Empty }, { "f1_06", AppSettings.OrgZip ?? String.Empty }, { "f1_07", AppSettings.OrgContactName ?? String.Empty }, { "f1_08", AppSettings.OrgMainPhone ?? String.Empty } },
                EmployeeNumber = AppSettings.OrgEmployerIdNumber
            };

            // Get the total count of Transmitting Employees.
            var legacyEmpCount = await wahooConnection.ExecuteScalerAsync("select count(SummaryId) from  healthcarereportsummary where RptYear=" + reportYear, 0);
            // f1_17 is added only when the count query returns a value, so a null result leaves
            // that field empty on the form.
            if (legacyEmpCount != null) f1094C.PdfFieldMapping.Add("f1_17", legacyEmpCount);

            // Both flags must be set before GeneratePdf is called, because that call produces the
            // file path that is returned.
            f1094C.ShowInstructions = true;
            f1094C.ShowExtraCoveredDependentPage = true;

            // The path comes straight from the builder. GeneratePdfForms treats a null here as no
            // form and adds nothing to the list.
            return f1094C.GeneratePdf(false);
        }

        // From 2019 on, the organization fields use unpadded suffixes, and field f1_17 keeps the
        // same name as in the older layout.
        f1094C = new AcaPdfFormBuilder(reportYear, formType)
        {
            PdfFieldMapping = new Dictionary<string, object> { { "f1_1", AppSettings.OrgName ?? String.Empty }, { "f1_2", AppSettings.OrgEmployerIdNumber ?? String.Empty }, { "f1_3", ((AppSettings.OrgAddressLine1 ?? String.Empty) + " " + AppSettings.OrgAddressLine2).Trim() }, { "f1_4", AppSettings.OrgCity ?? String.Empty }, { "f1_5", AppSettings.OrgState ?? String.Empty }, { "f1_6", AppSettings.OrgZip ?? String.Empty }, { "f1_7", AppSettings.OrgContactName ?? String.Empty }, { "f1_8", AppSettings.OrgMainPhone ?? String.Empty } },
            EmployeeNumber = AppSettings.OrgEmployerIdNumber
        };

        // Get the total count of Transmitting Employees.
        var empCount = await wahooConnection.ExecuteScalerAsync("select count(SummaryId) from  healthcarereportsummary where RptYear=" + reportYear, 0);
        // The count is of summary rows for reportYear, so CalculateReport must have run for that
        // year first, or the count is zero or outdated.
        if (empCount != null) f1094C.PdfFieldMapping.Add("f1_17", empCount);  // The countwill be showing on PDF Form, F1_17.

        // For authoritative transmission only, these additional values must be captured.
        if (IsAuthoritativeTransmit)
        {
            // Two check boxes are always set to true on this branch, whatever values the stored
            // 1094-C record holds.
            f1094C.PdfFieldMapping.Add("c1_3", true);
            f1094C.PdfFieldMapping.Add("c1_4[1]", true);

            // The record is filtered on SelectedReportYear rather than on the reportYear
            // parameter, so the two must name the same year for the data to match the form layout.
            var aca1094CTable = new WahooTable<Healthcare1094CData>(WahooConnection) { UserId = StaticData.GaltezaUserId };
            // Change notifications are turned off only while the rows load and are turned back on
            // right after the read.
            aca1094CTable.Rows.SuppressChangeNotifications = true;
            await aca1094CTable.PrepareWahooQueryAndReadResults($"select * from {nameof(Healthcare1094CData)} where Year={SelectedReportYear}");
            aca1094CTable.Rows.SuppressChangeNotifications = false;

            // For Qualifying the following assumption is made:
            // This grouping has empployer-provided health insurance coverage that meets the affordability rules as in the second part of
            // Line 14 and the minimum essential coverage in part 3.
            //
            // For Non-Qualifying the following assumption is made:
            // This grouping has empployer-provided health insurance coverage that does not meet the affordability rules as in the second part
            // of Line 14 and the minimum essential coverage in part 3.
            var record1094C = aca1094CTable.Rows.FirstOrDefault(); // Assumption: Only one 1094C report per year
            // When no 1094-C record exists for the year, only the organization fields, the count
            // and the two check boxes above are filled.
            if (record1094C != null)
            {
                // Index 0 is January and index 11 is December. A month with no stored count is
                // written as 0.
                var fullTimeCounts = new int[] { record1094C.FulltimeEmpCountJan.GetValueOrDefault(0), record1094C.FulltimeEmpCountFeb.GetValueOrDefault(0), record1094C.FulltimeEmpCountMar.GetValueOrDefault(0), record1094C.FulltimeEmpCountApr.GetValueOrDefault(0), record1094C.FulltimeEmpCountMay.GetValueOrDefault(0), record1094C.FulltimeEmpCountJun.GetValueOrDefault(0), record1094C.FulltimeEmpCountJul.GetValueOrDefault(0), record1094C.FulltimeEmpCountAug.GetValueOrDefault(0), record1094C.FulltimeEmpCountSep.GetValueOrDefault(0), record1094C.FulltimeEmpCountOct.GetValueOrDefault(0), record1094C.FulltimeEmpCountNov.GetValueOrDefault(0), record1094C.FulltimeEmpCountDec.GetValueOrDefault(0) };
                var allEmpCounts = new int[] { record1094C.EmpCountJan.GetValueOrDefault(0), record1094C.EmpCountFeb.GetValueOrDefault(0), record1094C.EmpCountMar.GetValueOrDefault(0), record1094C.EmpCountApr.GetValueOrDefault(0), record1094C.EmpCountMay.GetValueOrDefault(0), record1094C.EmpCountJun.GetValueOrDefault(0), record1094C.EmpCountJul.GetValueOrDefault(0), record1094C.EmpCountAug.GetValueOrDefault(0), record1094C.EmpCountSep.GetValueOrDefault(0), record1094C.EmpCountOct.GetValueOrDefault(0), record1094C.EmpCountNov.GetValueOrDefault(0), record1094C.EmpCountDec.GetValueOrDefault(0) };
                var togetherWith1095Cforms = record1094C.NumFormsFiled.GetValueOrDefault(0);
                // A month whose coverage flag is null counts as false, so the second check box of
                // that month's pair is checked.
                var certification = new bool[] { record1094C.MinEssentialCoverageJan.GetValueOrDefault(), record1094C.MinEssentialCoverageFeb.GetValueOrDefault(), record1094C.MinEssentialCoverageMar.GetValueOrDefault(), record1094C.MinEssentialCoverageApr.GetValueOrDefault(), record1094C.MinEssentialCoverageMay.GetValueOrDefault(), record1094C.MinEssentialCoverageJun.GetValueOrDefault(), record1094C.MinEssentialCoverageJul.GetValueOrDefault(), record1094C.MinEssentialCoverageAug.GetValueOrDefault(), record1094C.MinEssentialCoverageSep.GetValueOrDefault(), record1094C.MinEssentialCoverageOct.GetValueOrDefault(), record1094C.MinEssentialCoverageNov.GetValueOrDefault(), record1094C.MinEssentialCoverageDec.GetValueOrDefault() };

                // Null IsQualifying and IsNinetyEight values both become false, which leaves those
                // boxes unchecked.
                f1094C.PdfFieldMapping.Add("c1_5", record1094C.IsQualifying.GetValueOrDefault());
                f1094C.PdfFieldMapping.Add("c1_8", record1094C.IsNinetyEight.GetValueOrDefault());
                // NumFormsFiled goes to f2 page field f1_18, and a null value is written as 0.
                f1094C.PdfFieldMapping.Add("f1_18", togetherWith1095Cforms);
                // Each month uses two check boxes and two number fields. For idx 0 (January) these
                // are c2_3[0], c2_3[1], f2_4 and f2_5, and for idx 11 (December) they are
                // c2_25[0], c2_25[1], f2_37 and f2_38.
                for (var idx = 0; idx < 12; idx++)
                {
                    // Check-box names step by 2 per month, so the suffixes run 3, 5, 7 and so on
                    // up to 25.
                    var offerFieldNameOffset = idx * 2;
                    var fieldNameSuffix = 3 + offerFieldNameOffset;
                    // [0] takes the month's value and [1] takes its negation, so exactly one box
                    // of each pair is checked.
                    f1094C.PdfFieldMapping.Add($"c2_{fieldNameSuffix}[0]", certification[idx]);
                    f1094C.PdfFieldMapping.Add($"c2_{fieldNameSuffix}[1]", !certification[idx]);

                    // Text-field names step by 3 per month. Only the first two fields of each
                    // group of three are filled, which leaves f2_6, f2_9 and so on untouched.
                    var thisRowsFieldNameOffset = idx * 3;
                    var thisRowsFieldNameSuffix = 4 + thisRowsFieldNameOffset;

                    // The full-time count goes in the first field of the month's group and the
                    // total employee count in the next one.
                    f1094C.PdfFieldMapping.Add($"f2_{thisRowsFieldNameSuffix}", fullTimeCounts[idx]);
                    f1094C.PdfFieldMapping.Add($"f2_{thisRowsFieldNameSuffix + 1}", allEmpCounts[idx]);
                }
            }
        }
        // The same two flags as in the older-year path are set before generating, so both layouts
        // get instructions and the extra dependent page.
        f1094C.ShowInstructions = true;
        f1094C.ShowExtraCoveredDependentPage = true;

        return f1094C.GeneratePdf(false);
    }

    /// <summary>
    /// Using the employee list from the main _empList embedded in the foregoing
    /// </summary>
    /// <param name="wahooConnection"></param>
    /// <param name="empList"></param>
    /// <returns></returns>
    private async Task CalculateReport(ISqlInterfaceCalls wahooConnection, IList<PrFile> empList)
    {
        // Start by cleaning the records
        var deleteQuery = "delete from HealthcareReportSummary where rptyear = '" + SelectedReportYear + "'";
        // All summary rows for the year are deleted first, so running the calculation again
        // replaces that year's rows instead of adding duplicates.
        await wahooConnection.ExecuteNonQueryAsync(deleteQuery);

        // Forms built from the previous summary are dropped here, so the list never mixes them
        // with the newly calculated data.
        AcaPdfFormList.Clear();
        // Proceed
        foreach (var emp in empList)
        {
            // The row is created in the shared _healthcareReportSummaryList and is saved per
            // employee by the UpdateAsync call further down.
            var row = _healthcareReportSummaryList.NewRow();
            row.EmpNbr = emp.EmpNbr;
            row.RptYear = SelectedReportYear;
            // An employee without a healthcare plan keeps the row's default PlanStartMonth and
            // SelfInsured values.
            if (emp.EmpHealthcarePlan != null)
            {
                // A null SelfInsured value on the plan is stored as false.
                row.PlanStartMonth = emp.EmpHealthcarePlan.PlanStartMonth;
                row.SelfInsured = emp.EmpHealthcarePlan.SelfInsured.GetValueOrDefault(false);
            }

            // Each employee gets a fresh dependent table, so the rows saved below belong only to
            // this employee.
            var hrsDependTable = new WahooTable<HealthcareReportSummaryDepend>();
            WahooTableConfiguration(hrsDependTable);

            // The table is configured and then read with a DependentId = 0 filter before this
            // employee's new rows are added to it.
            await hrsDependTable.PrepareWahooQueryAndReadResults("select * from HealthcareReportSummaryDepend where DependentId = 0");

            // A separate detail table is built for each employee in the same way, with an Id = 0
            // filter.
            var hrsMonthlyDetailTable = new WahooTable<HealthcareReportSummaryMonthlyDetail>();
            WahooTableConfiguration(hrsMonthlyDetailTable);

            await hrsMonthlyDetailTable.PrepareWahooQueryAndReadResults("select * from HealthcareReportSummaryMonthlyDetail where Id = 0");

            // An employee with no dependents list gets no dependent rows but still gets a summary
            // row.
            if (emp.DependentsList != null)
            {
                foreach (var dependent in emp.DependentsList.Rows)
                {
                    // Dependents born after the report year are skipped. For example, for report
                    // year 2023 a dependent born in 2024 is left out. A null DOB becomes
                    // DateTime.MinValue (year 1), so that dependent is kept.
                    if (dependent.DOB.GetValueOrDefault().Year <= SelectedReportYear) // must use selected report year, not the system date!
                    {
                        // HealthcareSummaryId is left unset at this point and is filled in after
                        // the parent summary row has been saved.
                        var hrsDependent = hrsDependTable.NewRow();
                        hrsDependent.CoveredMonths = dependent.CoveredMonths;
                        hrsDependent.DOB = dependent.DOB;
                        hrsDependent.SSN = dependent.SSN;
                        hrsDependent.FullName = dependent.FullName;
                        // The dependent takes the report year from the summary row, which is
                        // SelectedReportYear.
                        hrsDependent.RptYear = row.RptYear;
                    }
                }
            }

            if (emp.EmpIrsHealthInfoList != null)
            {
                foreach (var monthlyDetail in emp.EmpIrsHealthInfoList.Rows)
                {
                    // One detail row is added for each IRS health info row, with no filtering by
                    // month or year.
                    var hrsMonthlyDetail = hrsMonthlyDetailTable.NewRow();
                    hrsMonthlyDetail.Code = monthlyDetail.OfferCode;
                    hrsMonthlyDetail.MonthCode = monthlyDetail.MonthCode;
                    hrsMonthlyDetail.SHCode = monthlyDetail.SafeHarborCode;
                    hrsMonthlyDetail.MonthlyShareAmt = monthlyDetail.MonthlyShareAmt;
                }
            }

            // The parent row is saved before the child rows are linked, so the children receive
            // the SummaryId the row holds after this save.
            await _healthcareReportSummaryList.UpdateAsync();
            foreach (var dependentRow in hrsDependTable.Rows)
            {
                // Every dependent row gets this employee's SummaryId, which ties it to the parent
                // row.
                dependentRow.HealthcareSummaryId = row.SummaryId;
            }
            foreach (var monthlyDetailRow in hrsMonthlyDetailTable.Rows)
            {
                monthlyDetailRow.HRSSummaryId = row.SummaryId;
            }
            // The child tables are saved only after the link is set, so the stored rows carry the
            // parent id.
            await hrsDependTable.UpdateAsync();
            await hrsMonthlyDetailTable.UpdateAsync();

            // The saved child rows are also attached to the summary row in memory, so later form
            // generation can read them without querying the database again.
            row.HealthcareReportSummaryDependentsList = hrsDependTable.Rows.ToObservableCollection();
            row.HealthcareReportSummaryMonthlyDetailList = hrsMonthlyDetailTable.Rows.ToObservableCollection();
        }
    }

    /// <summary>
    /// Adds the completed PdfForm instance to the AcaPdfFormList collection.
    /// All prior checks to ensure the form list is valid, has been completed in the foregoing
    /// </summary>
    /// <param name="formyear"></param>
    /// <returns></returns>
    private async Task GeneratePdfForms(int formyear, ISqlInterfaceCalls wahooConnection, List<PrFile> empList)
    {
        // Any failure in the branches below is logged, shown to the user and then rethrown.
        try
        {
            // 1094C Transmittal - only one
            if (SelectedForm == ReportingFormType.Report1094C)
            {
                // The 1094-C is a single form for the whole organization. A null path returns at
                // once and leaves the list empty.
                var fullFile = await Generate1094CPdfReport(wahooConnection, PdfFormType.F1094C, formyear, empList);
                if (fullFile == null) return;

                // The form is keyed by the employer identification number and January 1 of the
                // form year. A null number becomes an empty string.
                var pdfForm = PdfFormBuilderBase.GetPdfFormFromDocument(AppSettings.OrgEmployerIdNumber ?? String.Empty, PdfFormType.F1094C, new DateTime(formyear, 1, 1), fullFile);
                // The return after adding stops the per-employee loop from running for a 1094-C
                // request.
                AcaPdfFormList.Add(pdfForm);
                return;
            }

            // 1095B/C
            foreach (var emp in empList)
            {
                // For each employee, SelectedForm is checked again. An employee whose generator
                // returns null gets no form and is skipped.
                if (SelectedForm == ReportingFormType.Report1095B)
                {
                    var fullFile = await Generate1095BPdfReport(emp, wahooConnection, PdfFormType.F1095B, formyear);
                    if (fullFile != null)
                    {
                        // Each 1095-B is keyed by the employee number and January 1 of the form
                        // year.
                        var pdfForm = PdfFormBuilderBase.GetPdfFormFromDocument(emp.EmpNbr, PdfFormType.F1095B, new DateTime(formyear, 1, 1), fullFile);
                        AcaPdfFormList.Add(pdfForm);
                    }

                }
                else if (SelectedForm == 2) // 2 is the 1095C Transmittal
                {
                    // A SelectedForm value of 2 picks the 1095-C generator for this employee.
                    var fullFile = await Generate1095CPdfReport(emp, wahooConnection, PdfFormType.F1095C, formyear);
                    if (fullFile != null)
                    {
                        var pdfForm = PdfFormBuilderBase.GetPdfFormFromDocument(emp.EmpNbr, PdfFormType.F1095C, new DateTime(formyear, 1, 1), fullFile);
                        AcaPdfFormList.Add(pdfForm);
                    }
                }
            }
        }
        catch (ArgumentException argEx)
        {
            // An ArgumentException is reported as the year's PDF forms being unavailable. Forms
            // already added before it stay in AcaPdfFormList, and the rethrow passes the failure
            // to the caller.
            _logger?.LogError(argEx, "The ACA tax forms for the selected year are not available in a PDF format.");
            WpfMessageBox.Show(WpfWindow, "The ACA tax forms for the selected year are not available in a PDF format. " + Environment.NewLine + "Please continue to use the reports found in the Payroll Tax section for the selected year.", "Error creating ACA tax forms", MessageBoxButton.OK, MessageBoxImage.Error, innerException: argEx);
            throw;
        }
        catch (Exception ex)
        {
            // Any other exception gets a general message and is also rethrown after logging.
            _logger?.LogError(ex, "There was an issue with creating the ACA tax forms.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with creating the ACA tax forms.", "Error creating ACA tax forms", MessageBoxButton.OK, MessageBoxImage.Error, innerException: ex);
            throw;
        }
    }

    /// <summary>
    /// Creates all the IRS forms for the personnel files in the list provided
    /// The final output will be at AcaPdfFormList property
    /// </summary>
    /// <param name="formyear"></param>
    /// <param name="empList"></param>
    /// <returns></returns>
    private Task CreateFormsFromCalculationTask(int formyear, ISqlInterfaceCalls wahooConnection, List<PrFile> empList)
    {
        // GeneratePdfForms only adds to AcaPdfFormList and never clears it, so clearing first
        // makes the list hold only this run's forms.
        AcaPdfFormList.Clear();
        return GeneratePdfForms(formyear, wahooConnection, empList);
    }

    /// <summary>
    /// This method allows the users to create an *.xml file that may be submitted to the IRS
    /// for reporting of healthcare benefits that were paid/covered during the year specified
    /// The XML file and its manifest are saved in the selected folder
    /// </summary>
    public bool GenerateAcaEfile(string tccNum, Form109495BTrnsmtUpstreamType bForm = null, Form109495CTransmittalUpstreamType cForm = null)
    {
        // A new GUID is made on every call, so each file gets a different UniqueTransmissionId.
        var transmissionId = Guid.NewGuid().ToString();
        var timeStamp = DateTime.UtcNow;
        // Subtracting the ticks beyond the whole second removes fractions, so 12:34:56.789 becomes
        // 12:34:56.000. The fff part of the file name is therefore always 000.
        timeStamp = timeStamp.AddTicks(-(timeStamp.Ticks % TimeSpan.TicksPerSecond));
        var reccount = 0;

        var fileName = string.Empty;
        // The result of the parse is discarded. If OrgState does not match a StateType name, state
        // keeps the enum's default value.
        _ = Enum.TryParse(AppSettings.OrgState, out StateType state);
        var zip = AppSettings.OrgZip ?? string.Empty;
        // A ZIP such as "12345-6789" splits into "12345" and "6789". A ZIP without a hyphen gives
        // a single part.
        var zipSplit = zip.Split('-');
        // SelectedForm value -1 also selects the 1094-B path when a B form is supplied.
        if (bForm != null && (SelectedForm == ReportingFormType.Form1095B || SelectedForm == -1))
        {
            fileName = "1094B";
            // Only non-null 1095-B detail entries are counted, across every 1094-B detail, and the
            // total becomes TotalPayeeRecordCnt.
            foreach (var form in bForm.Form1094BUpstreamDetail)
            {
                foreach (var bdForm in form.Form1095BUpstreamDetail)
                    if (bdForm != null) reccount++;
            }
        }

        // SelectedForm value -2 also selects the 1094-C path. This block runs after the B block
        // and would overwrite fileName.
        if (cForm != null && (SelectedForm == ReportingFormType.Form1094C_FormatEcoveredIndividuals || SelectedForm == -2))
        {
            fileName = "1094C";
            foreach (var form in cForm.Form1094CUpstreamDetail)
            {
                foreach (var cdForm in form.Form1095CUpstreamDetail)
                    if (cdForm != null) reccount++;
            }
        }
        // The name is the prefix, then "_Request_", the TCC, an underscore, the date as yyyyMMdd,
        // "T", the time as HHmmssfff and then "Z.xml". If neither block matched, the name starts
        // with "_Request_".
        fileName = fileName + "_Request_" + tccNum + "_" + timeStamp.ToString("yyyyMMdd") + "T" + timeStamp.ToString("HHmmssfff") + "Z.xml"; // YYYYMMDDThhmmssmmmZ

        /* Manifest section */
        var empTransmitter = new TransmitterACAUIBusinessHeaderType();
        empTransmitter.ACABusinessHeader = new ACABulkBusinessHeaderRequestType();
        // The ID is the GUID, then ":SYS12:", then the TCC, then "::T".
        empTransmitter.ACABusinessHeader.UniqueTransmissionId = (transmissionId + ":SYS12:" + tccNum + "::T");
        empTransmitter.ACABusinessHeader.Timestamp = timeStamp;

        empTransmitter.ACATransmitterManifestReqDtl = new ACATrnsmtManifestReqDtlType();
        empTransmitter.ACATransmitterManifestReqDtl.VendorInformationGrp = new VendorInformationGrpType();
        empTransmitter.ACATransmitterManifestReqDtl.VendorInformationGrp.ContactNameGrp = new OtherCompletePersonNameType1();
        empTransmitter.ACATransmitterManifestReqDtl.TransmitterNameGrp = new BusinessNameType();
        empTransmitter.ACATransmitterManifestReqDtl.CompanyInformationGrp = new CompanyInformationGrpType();

        empTransmitter.ACATransmitterManifestReqDtl.PaymentYr = SelectedReportYear.ToString();
        empTransmitter.ACATransmitterManifestReqDtl.PriorYearDataInd = DigitBooleanType.Item0;
        // The EIN is passed through FixSsn before it is stored in the manifest.
        empTransmitter.ACATransmitterManifestReqDtl.EIN = AppSettings.OrgEmployerIdNumber.FixSsn();
        empTransmitter.ACATransmitterManifestReqDtl.TransmissionTypeCd = TransmissionTypeCdType.O;
        // IsTest chooses "T"; otherwise the file is marked "P".
        empTransmitter.ACATransmitterManifestReqDtl.TestFileCd = IsTest ? "T" : "P";
        // The transmitter name and the company name use the same FormatString call on
        // OrgLegalName, so the two always match.
        empTransmitter.ACATransmitterManifestReqDtl.TransmitterNameGrp.BusinessNameLine1Txt = FormatString(AppSettings.OrgLegalName, "#-()&' ", 75, true);
        empTransmitter.ACATransmitterManifestReqDtl.CompanyInformationGrp.CompanyNm = FormatString(AppSettings.OrgLegalName, "#-()&' ", 75, true);
        empTransmitter.ACATransmitterManifestReqDtl.CompanyInformationGrp.MailingAddressGrp = new BusinessAddressGrpType();
        empTransmitter.ACATransmitterManifestReqDtl.CompanyInformationGrp.MailingAddressGrp.Item = new USAddressGrpType();
        var usAddress = (USAddressGrpType)empTransmitter.ACATransmitterManifestReqDtl.CompanyInformationGrp.MailingAddressGrp.Item;
        usAddress.AddressLine1Txt = FormatString(AppSettings.OrgAddressLine1, "-/ ", 35, true);
        // An empty second address line is set to null rather than formatted, so no empty value is
        // serialized for it.
        usAddress.AddressLine2Txt = String.IsNullOrEmpty(AppSettings.OrgAddressLine2) ? null : FormatString(AppSettings.OrgAddressLine2, "-/ ", 35, true);
        usAddress.CityNm = FormatString(AppSettings.OrgCity, " ", 22, false);
        usAddress.USStateCd = state;
        usAddress.USZIPCd = FormatString(zipSplit[0], "", 5, true);
        // The ZIP extension is set only when the ZIP had a part after a hyphen; otherwise it is
        // null.
        usAddress.USZIPExtensionCd = zipSplit.Length > 1 ? FormatString(zipSplit[1], "", 4, true) : null;

        // Assigning the cast object back to Item does not change anything, since usAddress already
        // refers to that same object.
        empTransmitter.ACATransmitterManifestReqDtl.CompanyInformationGrp.MailingAddressGrp.Item = usAddress;

        empTransmitter.ACATransmitterManifestReqDtl.CompanyInformationGrp.ContactNameGrp = new OtherCompletePersonNameType1();
        // The contact name is split on spaces: "A B C" gives first name A and last name B, and C
        // is dropped. An empty name gives one empty part, so the first-name branch always runs.
        var epContactNameParts = (AppSettings.OrgContactName ?? string.Empty).Split(' ');
        empTransmitter.ACATransmitterManifestReqDtl.CompanyInformationGrp.ContactNameGrp.PersonFirstNm = epContactNameParts.Length > 0 ? FormatString(epContactNameParts[0], "- ", 20, false) : string.Empty;
        empTransmitter.ACATransmitterManifestReqDtl.CompanyInformationGrp.ContactNameGrp.PersonLastNm = epContactNameParts.Length > 1 ? FormatString(epContactNameParts[1], "- ", 20, false) : string.Empty;
        empTransmitter.ACATransmitterManifestReqDtl.CompanyInformationGrp.ContactPhoneNum = AppSettings.OrgMainPhone.FixPhone();
        // The vendor code and vendor contact details are fixed values rather than organization
        // settings.
        empTransmitter.ACATransmitterManifestReqDtl.VendorInformationGrp.VendorCd = "V";
        empTransmitter.ACATransmitterManifestReqDtl.VendorInformationGrp.ContactNameGrp.PersonFirstNm = FormatString("Jordan", "- ", 20, false);
        empTransmitter.ACATransmitterManifestReqDtl.VendorInformationGrp.ContactNameGrp.PersonLastNm = FormatString("Sample", "- ", 20, false);
        empTransmitter.ACATransmitterManifestReqDtl.VendorInformationGrp.ContactPhoneNum = "5555550100".FixPhone();
        // The payee count is the number of detail forms counted above, and the payer count is
        // always 1.
        empTransmitter.ACATransmitterManifestReqDtl.TotalPayeeRecordCnt = reccount.ToString();
        empTransmitter.ACATransmitterManifestReqDtl.TotalPayerRecordCnt = "1";
        empTransmitter.ACATransmitterManifestReqDtl.BinaryFormatCd = BinaryFormatCodeType.applicationxml;
        empTransmitter.ACATransmitterManifestReqDtl.DocumentSystemFileNm = fileName;
        // Both files go into the chosen folder. With no dialog, Path.Combine with an empty folder
        // leaves a bare file name, which is resolved against the current directory. The manifest's
        // name is "manifest_" followed by the request name.
        var manifestWriter = new StreamWriter(Path.Combine(FolderBrowserDialog?.FolderName ?? string.Empty, "manifest_" + fileName));
        var requestWriter = new StreamWriter(Path.Combine(FolderBrowserDialog?.FolderName ?? string.Empty, fileName));

        /* The following sets up the correct xml serializer with the correct object type before serializing */
        if (bForm != null && (SelectedForm == ReportingFormType.Form1095B || SelectedForm == -1))
        {
            // FormTypeCd and SoftwareId are set here so they are in place before the manifest is
            // serialized at the end.
            empTransmitter.ACATransmitterManifestReqDtl.FormTypeCd = FormNameType.Item10941095B;
            empTransmitter.ACATransmitterManifestReqDtl.SoftwareId = "SOFTWARE_ID_1095B";
            var bSerializer = new XmlSerializer(bForm.GetType());
            // The B transmittal is serialized using its runtime type, so the XML root matches that
            // object.
            bSerializer.Serialize(requestWriter, bForm);
        }
        else if (cForm != null && (SelectedForm == ReportingFormType.Form1094C_FormatEcoveredIndividuals || SelectedForm == -2))
        {
            // The C path mirrors the B path, with its own form type and software ID.
            empTransmitter.ACATransmitterManifestReqDtl.FormTypeCd = FormNameType.Item10941095C;
            empTransmitter.ACATransmitterManifestReqDtl.SoftwareId = "SOFTWARE_ID_1095C";
            var cSerializer = new XmlSerializer(cForm.GetType());
            cSerializer.Serialize(requestWriter, cForm);
        }
        // The request must be closed before it is reopened, so that all buffered XML is written to
        // disk before hashing and the file is free to open.
        requestWriter.Close(); // Close the  request xml serializer stream

        /* Now we need to use the serialized xml request to complete the missing ChecksumAugmentationNum and the attachment byte size */
        using var sha256 = SHA256.Create();
        // The request file is reopened from the same folder and name that were just written.
        using var streamReader = File.Open(Path.Combine(FolderBrowserDialog?.FolderName ?? string.Empty, fileName), FileMode.Open);
        try
        {
            // The position is reset to 0 so that the hash covers the whole file.
            streamReader.Position = 0;
            // The SHA-256 digest is turned into 64 uppercase hex characters, two for each byte.
            var checkSumComputed = sha256.ComputeHash(streamReader);
            empTransmitter.ACATransmitterManifestReqDtl.ChecksumAugmentationNum =
                string.Join("", Array.ConvertAll(checkSumComputed, t => t.ToString("X2")));
            // The byte size is the length of the request file as written.
            empTransmitter.ACATransmitterManifestReqDtl.AttachmentByteSizeNum = streamReader.Length.ToString();
        }
        catch (IOException exIO)
        {
            // On I/O or access errors, the message only goes to the console. The checksum and size
            // stay unset, and the manifest is still written.
            Console.WriteLine("I/O Exception: " + exIO.Message);
        }
        catch (UnauthorizedAccessException exUA)
        {
            // Access errors are handled the same way as I/O errors and are not rethrown.
            Console.WriteLine("Access Exception: " + exUA.Message);
        }
        finally
        {
            // The stream is closed here, and the using declaration disposes it again when the
            // method returns.
            streamReader.Close();
        }

        /* Now that we have completed the manifest object correctly, it is serialized using a secondary serializer instance */
        var mSerializer = new XmlSerializer(empTransmitter.GetType());
        // The manifest is serialized last so that it includes the checksum and byte size taken
        // from the request file.
        mSerializer.Serialize(manifestWriter, empTransmitter);
        manifestWriter.Close();
        // The method returns true whenever no exception escapes, including when the hash step
        // failed and only went to the console.
        return true;
    }
}
