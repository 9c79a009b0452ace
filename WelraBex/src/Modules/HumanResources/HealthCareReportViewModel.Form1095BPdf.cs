/*
 * Fills a 1095-B PDF form for one employee and returns the string produced by
 * AcaPdfFormBuilder.GeneratePdf(true). The employee's own fields come from emPrFile, the
 * organization fields from AppSettings, and the dependents from GetHealthcareReportDataTask for
 * the report year. The first six dependents go into page-one fields and any others into
 * continuation-page fields, and ShowExtraCoveredDependentPage is set when there are more than six.
 * The report year picks one of three field layouts: up to 2020, 2021 through 2024, and 2025 on.
 * From 2021 on, only dependents covered in at least one month are placed. Every key goes through
 * Dictionary.Add, so producing the same key twice throws ArgumentException.
 */
using MimeKit;
using Galteza.Data;
using Galteza.Data.Tables;
using WelraBex;
using WelraBex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace WelraBex.Modules.HumanResources {
    public partial class HealthCareReportViewModel:GaltezaBaseViewModel
    {
        #region Methods
        /// <summary>
        /// The three year branches repeat the same steps with different PDF field names. A change
        /// to one branch's mapping usually has to be made in the others as well, while keeping each
        /// year's key spelling.
        /// </summary>
        private async Task<string> Generate1095BPdfReport(PrFile emPrFile,ISqlInterfaceCalls wahooConnection, PdfFormType formType,int reportYear)
        {
            // Years up to 2020 use two-digit header keys and the "f2_"/"c2_" prefixes for
            // dependents past six. They also place every dependent returned, whether or not any
            // month is marked covered.
            if (reportYear <= 2020) {
                // The header mapping takes each PDF field name to a string, or to a bool for the
                // one checkbox. Null employee and organization values become empty strings. The
                // employee gets the SSN field when an SSN is present and the birth-date field
                // otherwise, so exactly one of the two is non-empty. A missing DateOfBirth prints
                // as DateTime.MinValue in the current culture's short date format.
                var f1095B = new AcaPdfFormBuilder(reportYear, formType) {
                    PdfFieldMapping = new Dictionary<string, object>()
                    {
                        {"f1_01",emPrFile.FirstName??string.Empty},
                        {"f1_02",emPrFile.MI??string.Empty},
                        {"f1_03",emPrFile.LastName??string.Empty},
                        {"f1_04",string.IsNullOrEmpty(emPrFile.SSN)?string.Empty:emPrFile.SSN},
                        {"f1_05",!string.IsNullOrEmpty(emPrFile.SSN)? string.Empty:emPrFile.DateOfBirth.GetValueOrDefault().ToShortDateString()},
                        {"f1_06",((emPrFile.Address1??string.Empty)+" "+emPrFile.Address2).Trim()},
                        { "f1_07",emPrFile.City??string.Empty},
                        { "f1_08", emPrFile.State??string.Empty},
                        { "f1_09", emPrFile.ZipCode??string.Empty},
                        { "f1_10",emPrFile.EmpHealthcarePlan?.HealthCoverageOrigin ??string.Empty},
                        { "f1_18", AppSettings.OrgName??string.Empty},
                        { "f1_19",AppSettings.OrgEmployerIdNumber??string.Empty},
                        { "f1_20", AppSettings.OrgMainPhone??string.Empty},
                        {"f1_21", ((AppSettings.OrgAddressLine1??string.Empty)+" "+
                                                            AppSettings.OrgAddressLine2).Trim()},
                        { "f1_22", AppSettings.OrgCity??string.Empty},
                        {"f1_23", AppSettings.OrgState??string.Empty},
                        { "f1_24", AppSettings.OrgZip??string.Empty},
                        {"c1_2",emPrFile.EmpHealthcarePlan?.SelfInsured??false },
                        { "f2_01",emPrFile.FirstName??string.Empty},
                        {"f2_02", emPrFile.MI??string.Empty},
                        {"f2_03", emPrFile.LastName??string.Empty},
                        {"f2_04", emPrFile.SSN??string.Empty}
                    },
                    EmployeeNumber=emPrFile.EmpNbr,
                    ShowInstructions=PrintInstructions
                };

                // Dependents are fetched only after the header dictionary exists, because the
                // loops below add keys to that same dictionary.
                // HealthcareReportSummaryDependentsList may be null, and each use below guards for
                // that.
                var dependent1095 = await GetHealthcareReportDataTask(reportYear, emPrFile.EmpNbr, wahooConnection);

                #region page 1(1095b) dependents
                // Take(6) caps page one at six dependents. The null-conditional leaves the
                // variable null when there is no list, and the if below skips the loop in that
                // case.
                var dependents1095FirstPage = dependent1095.HealthcareReportSummaryDependentsList?.Take(6);

                // Each dependent takes a block of five text-field numbers starting at 25. The
                // first dependent uses f1_25 for the first name, f1_27 for the last name, and
                // f1_28 for the SSN or f1_29 for the birth date, then the counter moves to 30. The
                // sixth dependent starts at 50.
                int counter = 25;
                // Each dependent takes thirteen checkbox numbers starting at 2, and the twelve
                // monthly boxes use the first twelve of them. The first dependent gets c1_02
                // through c1_13, the second starts at c1_15, and the sixth starts at 67 and ends
                // at c1_78.
                int checkboxcounter = 2;
                if (dependents1095FirstPage != null) {
                    foreach (var dependent in dependents1095FirstPage) {
                        // Jan through Dec are read just below, so SetCoveredMonths has to run
                        // before any of the checkbox keys are added.
                        dependent.SetCoveredMonths();
                        // Page-one text keys have no zero padding. This is safe because the
                        // counter never drops below 25.
                        f1095B.PdfFieldMapping.Add("f1_" + counter, dependent.FirstName ?? string.Empty);
                        f1095B.PdfFieldMapping.Add("f1_" + (counter + 2), dependent.LastName ?? string.Empty);
                        // A dependent gets either its SSN field (counter + 3) or its birth-date
                        // field (counter + 4), never both. A null DOB prints as DateTime.MinValue.
                        if (string.IsNullOrEmpty(dependent.SSN)) {
                            //add not enrolled dob
                            f1095B.PdfFieldMapping.Add("f1_" + (counter + 4), (dependent.DOB ?? DateTime.MinValue).ToShortDateString());
                        }
                        else {
                            //add enrolled ssN        
                            f1095B.PdfFieldMapping.Add("f1_" + (counter + 3), dependent.SSN ?? string.Empty);
                        }

                        // PadLeft(2, '0') makes the first checkbox numbers two digits, so 2
                        // becomes "02" and 9 becomes "09", while 15 and above are unchanged. The
                        // booleans are stored as objects in the same dictionary as the text
                        // values.
                        f1095B.PdfFieldMapping.Add("c1_" + checkboxcounter.ToString().PadLeft(2, '0'), dependent.Jan);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 1).ToString().PadLeft(2, '0'), dependent.Feb);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 2).ToString().PadLeft(2, '0'), dependent.Mar);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 3).ToString().PadLeft(2, '0'), dependent.Apr);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 4).ToString().PadLeft(2, '0'), dependent.May);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 5).ToString().PadLeft(2, '0'), dependent.Jun);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 6).ToString().PadLeft(2, '0'), dependent.Jul);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 7).ToString().PadLeft(2, '0'), dependent.Aug);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 8).ToString().PadLeft(2, '0'), dependent.Sep);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 9).ToString().PadLeft(2, '0'), dependent.Oct);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 10).ToString().PadLeft(2, '0'), dependent.Nov);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 11).ToString().PadLeft(2, '0'), dependent.Dec);
                        // Adding 1 + 4 gives the next dependent's first-name number. For example,
                        // 25 becomes 30, which leaves f1_26 out of every block.
                        counter += 1 + 4;
                        // Adding 1 + 12 moves past the twelve month boxes plus one more number.
                        // For example, 2 becomes 15, so c1_14 is never written.
                        checkboxcounter += 1 + 12;
                    }
                }
                #endregion

                #region page 2(1095b) dependents
                // Skip(6) holds every dependent after the first six. It is empty, not null, when
                // the list has six or fewer entries.
                var dependents1095SecondPage = dependent1095.HealthcareReportSummaryDependentsList?.Skip(6);
                // The continuation page's dependent fields start at number 6, after the employee
                // header keys f2_01 through f2_04 set above. Starting any lower would repeat a
                // header key and make Add throw.
                counter = 6;
                checkboxcounter = 2;

                if (dependents1095SecondPage != null) {
                    foreach (var dependent in dependents1095SecondPage) {
                        dependent.SetCoveredMonths();
                        // The first-name key is zero-padded only while the counter is 6, giving
                        // f2_06, and the last name then uses f2_08 and the SSN f2_09. From the
                        // second dependent on, the counter is 11, giving f2_11, f2_13 and f2_14
                        // without padding.
                        f1095B.PdfFieldMapping.Add("f2_" + (counter <= 6 ? "0" + counter : counter.ToString()), dependent.FirstName ?? string.Empty);
                        f1095B.PdfFieldMapping.Add("f2_" + (counter > 6 ? (counter + 2).ToString() : "0" + (counter + 2)), dependent.LastName ?? string.Empty);
                        // The birth-date key is built without the padding check, so the first
                        // dependent's DOB lands on f2_10 and the second dependent's on f2_15.
                        if (string.IsNullOrEmpty(dependent.SSN)) {
                            //add not enrolled dob
                            f1095B.PdfFieldMapping.Add("f2_" + (counter + 4), (dependent.DOB ?? DateTime.MinValue).ToShortDateString());
                        }
                        else {
                            //add enrolled ssN        
                            f1095B.PdfFieldMapping.Add("f2_" + (counter > 6 ? (counter + 3).ToString() : "0" + (counter + 3)), dependent.SSN ?? string.Empty);
                        }

                        // The continuation checkboxes follow the same 13-step numbering as page
                        // one, under the "c2_" prefix. The first dependent gets c2_02 through
                        // c2_13 and the second starts at c2_15.
                        f1095B.PdfFieldMapping.Add("c2_" + checkboxcounter.ToString().PadLeft(2, '0'), dependent.Jan);
                        f1095B.PdfFieldMapping.Add("c2_" + (checkboxcounter + 1).ToString().PadLeft(2, '0'), dependent.Feb);
                        f1095B.PdfFieldMapping.Add("c2_" + (checkboxcounter + 2).ToString().PadLeft(2, '0'), dependent.Mar);
                        f1095B.PdfFieldMapping.Add("c2_" + (checkboxcounter + 3).ToString().PadLeft(2, '0'), dependent.Apr);
                        f1095B.PdfFieldMapping.Add("c2_" + (checkboxcounter + 4).ToString().PadLeft(2, '0'), dependent.May);
                        f1095B.PdfFieldMapping.Add("c2_" + (checkboxcounter + 5).ToString().PadLeft(2, '0'), dependent.Jun);
                        f1095B.PdfFieldMapping.Add("c2_" + (checkboxcounter + 6).ToString().PadLeft(2, '0'), dependent.Jul);
                        f1095B.PdfFieldMapping.Add("c2_" + (checkboxcounter + 7).ToString().PadLeft(2, '0'), dependent.Aug);
                        f1095B.PdfFieldMapping.Add("c2_" + (checkboxcounter + 8).ToString().PadLeft(2, '0'), dependent.Sep);
                        f1095B.PdfFieldMapping.Add("c2_" + (checkboxcounter + 9).ToString().PadLeft(2, '0'), dependent.Oct);
                        f1095B.PdfFieldMapping.Add("c2_" + (checkboxcounter + 10).ToString().PadLeft(2, '0'), dependent.Nov);
                        f1095B.PdfFieldMapping.Add("c2_" + (checkboxcounter + 11).ToString().PadLeft(2, '0'), dependent.Dec);
                        // This uses the same five-number step as page one. For example, 6 becomes
                        // 11, and 11 becomes 16.
                        counter += 1 + 4;
                        checkboxcounter += 1 + 12;
                    }
                }
                #endregion

                // In this branch the count is taken over the full returned list, and a null list
                // counts as zero. It matches the number of dependents placed, because nothing was
                // filtered out.
                int numberOfDependents = dependent1095.HealthcareReportSummaryDependentsList?.Count ?? 0;
                if (numberOfDependents > 6) {
                    f1095B.ShowExtraCoveredDependentPage = true;
                }
                // The extra-page flag has to be set before GeneratePdf, since the builder reads it
                // while producing the output.
                return f1095B.GeneratePdf(true);
            }
            else if (reportYear >= 2025) {
                // From 2025 on, the employee header keys are unpadded (f1_1 to f1_9), while f1_10
                // and the organization keys match the other years. The employee block that is
                // repeated for dependents past six uses the "f3_" prefix instead of "f2_".
                var f1095B = new AcaPdfFormBuilder(reportYear, formType) {
                    PdfFieldMapping = new Dictionary<string, object>()
                    {
                                {"f1_1",emPrFile.FirstName??string.Empty},
                                {"f1_2",emPrFile.MI??string.Empty},
                                {"f1_3",emPrFile.LastName??string.Empty},
                                {"f1_4",string.IsNullOrEmpty(emPrFile.SSN)?string.Empty:emPrFile.SSN},
                                {"f1_5",!string.IsNullOrEmpty(emPrFile.SSN)? string.Empty:emPrFile.DateOfBirth.GetValueOrDefault().ToShortDateString()},
                                {"f1_6",((emPrFile.Address1??string.Empty)+" "+emPrFile.Address2).Trim()},
                                { "f1_7",emPrFile.City??string.Empty},
                                { "f1_8", emPrFile.State??string.Empty},
                                { "f1_9", emPrFile.ZipCode??string.Empty},
                                { "f1_10",emPrFile.EmpHealthcarePlan?.HealthCoverageOrigin ??string.Empty},
                                { "f1_18", AppSettings.OrgName??string.Empty},
                                { "f1_19",AppSettings.OrgEmployerIdNumber??string.Empty},
                                { "f1_20", AppSettings.OrgMainPhone??string.Empty},
                                {"f1_21", ((AppSettings.OrgAddressLine1??string.Empty)+" "+
                                                                    AppSettings.OrgAddressLine2).Trim()},
                                { "f1_22", AppSettings.OrgCity??string.Empty},
                                {"f1_23", AppSettings.OrgState??string.Empty},
                                { "f1_24", AppSettings.OrgZip??string.Empty},
                                {"c1_2",emPrFile.EmpHealthcarePlan?.SelfInsured??false },
                                { "f3_01",emPrFile.FirstName??string.Empty},
                                {"f3_02", emPrFile.MI??string.Empty},
                                {"f3_03", emPrFile.LastName??string.Empty},
                                {"f3_04", emPrFile.SSN??string.Empty}
                    },
                    EmployeeNumber=emPrFile.EmpNbr,
                    ShowInstructions=PrintInstructions
                };

                // The dependent data is fetched the same way as for the older years. The filter
                // below decides which of these dependents appear on the form.
                var dependent1095 = await GetHealthcareReportDataTask(reportYear, emPrFile.EmpNbr, wahooConnection);

                #region page 1(1095b) dependents
                // This collects only dependents with at least one month marked covered. Both pages
                // and the extra-page check then work from this list, so a dependent with no
                // covered months takes no field slot at all.
                var hasCoveredDependents = new List<HealthcareReportSummaryDepend>();
            if (dependent1095.HealthcareReportSummaryDependentsList != null) {
                    foreach (var dependent1095besummary in dependent1095.HealthcareReportSummaryDependentsList) {
                        // The coverage flags are computed here so that the covered-month test
                        // below can read them.
                        dependent1095besummary.SetCoveredMonths();

                        // Only include dependents actually covered in at least one month
                        if (dependent1095besummary.Jan || dependent1095besummary.Feb ||
                                dependent1095besummary.Mar || dependent1095besummary.Apr ||
                                dependent1095besummary.May || dependent1095besummary.Jun ||
                                dependent1095besummary.Jul || dependent1095besummary.Aug ||
                                dependent1095besummary.Sep || dependent1095besummary.Oct ||
                                dependent1095besummary.Nov || dependent1095besummary.Dec) {
                            // List order is kept, so the first six covered dependents in source
                            // order go onto page one.
                            hasCoveredDependents.Add(dependent1095besummary);
                        }
                    }
                }

                // Both the page-one and the continuation selections come from the filtered list,
                // which is never null. The loops below therefore need no null guard.
                var dependents1095FirstPage = hasCoveredDependents.Take(6);
                var dependents1095SecondPage = hasCoveredDependents.Skip(6);

                // This uses the same numbering as the pre-2021 layout. The first dependent uses
                // f1_25, f1_27, and f1_28 or f1_29, with checkboxes c1_02 through c1_13.
                int counter = 25;
                int checkboxcounter = 2;
                foreach (var dependent in dependents1095FirstPage) {
                        // SetCoveredMonths already ran for each of these objects during filtering.
                        // It is called again here before the month flags are read.
                        dependent.SetCoveredMonths();
                        // These page-one text keys are the same as in the 2020 layout, even though
                        // the 2025 header keys are unpadded.
                        f1095B.PdfFieldMapping.Add("f1_" + counter, dependent.FirstName ?? string.Empty);
                        f1095B.PdfFieldMapping.Add("f1_" + (counter + 2), dependent.LastName ?? string.Empty);
                        if (string.IsNullOrEmpty(dependent.SSN)) {
                            //add not enrolled dob
                            f1095B.PdfFieldMapping.Add("f1_" + (counter + 4), (dependent.DOB ?? DateTime.MinValue).ToShortDateString());
                        }
                        else {
                            //add enrolled ssN
                            f1095B.PdfFieldMapping.Add("f1_" + (counter + 3), dependent.SSN ?? string.Empty);

                        }
                        // The monthly checkboxes are written per dependent in January-to-December
                        // order, starting at c1_02 for the first dependent.
                        f1095B.PdfFieldMapping.Add("c1_" + checkboxcounter.ToString().PadLeft(2, '0'), dependent.Jan);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 1).ToString().PadLeft(2, '0'), dependent.Feb);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 2).ToString().PadLeft(2, '0'), dependent.Mar);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 3).ToString().PadLeft(2, '0'), dependent.Apr);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 4).ToString().PadLeft(2, '0'), dependent.May);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 5).ToString().PadLeft(2, '0'), dependent.Jun);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 6).ToString().PadLeft(2, '0'), dependent.Jul);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 7).ToString().PadLeft(2, '0'), dependent.Aug);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 8).ToString().PadLeft(2, '0'), dependent.Sep);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 9).ToString().PadLeft(2, '0'), dependent.Oct);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 10).ToString().PadLeft(2, '0'), dependent.Nov);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 11).ToString().PadLeft(2, '0'), dependent.Dec);
                        counter += 1 + 4;
                        checkboxcounter += 1 + 12;
                    
                }
                #endregion

                #region page 3(1095b) dependents
               // The continuation fields again start at 6, after the header keys f3_01 through
               // f3_04 set in the initializer. This keeps them from repeating a header key.
               counter = 6;
                checkboxcounter = 2;

                foreach (var dependent in dependents1095SecondPage) {
                   
                        dependent.SetCoveredMonths();
                        // The padding works as on the 2020 continuation page. The first dependent
                        // gets f3_06, f3_08, and f3_09 or f3_10, and the next gets f3_11, f3_13,
                        // and f3_14 or f3_15.
                        f1095B.PdfFieldMapping.Add("f3_" + (counter <= 6 ? "0" + counter : counter.ToString()), dependent.FirstName ?? string.Empty);
                        f1095B.PdfFieldMapping.Add("f3_" + (counter > 6 ? (counter + 2).ToString() : "0" + (counter + 2)), dependent.LastName ?? string.Empty);
                        if (string.IsNullOrEmpty(dependent.SSN)) {
                            //add not enrolled dob
                            f1095B.PdfFieldMapping.Add("f3_" + (counter + 4), (dependent.DOB ?? DateTime.MinValue).ToShortDateString());
                        }
                        else {
                            //add enrolled ssN        
                            f1095B.PdfFieldMapping.Add("f3_" + (counter > 6 ? (counter + 3).ToString() : "0" + (counter + 3)), dependent.SSN ?? string.Empty);

                        }
                        // The continuation checkboxes use the "c3_" prefix here, and each
                        // dependent again takes a block of thirteen numbers starting at 2.
                        f1095B.PdfFieldMapping.Add("c3_" + checkboxcounter.ToString().PadLeft(2, '0'), dependent.Jan);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 1).ToString().PadLeft(2, '0'), dependent.Feb);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 2).ToString().PadLeft(2, '0'), dependent.Mar);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 3).ToString().PadLeft(2, '0'), dependent.Apr);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 4).ToString().PadLeft(2, '0'), dependent.May);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 5).ToString().PadLeft(2, '0'), dependent.Jun);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 6).ToString().PadLeft(2, '0'), dependent.Jul);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 7).ToString().PadLeft(2, '0'), dependent.Aug);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 8).ToString().PadLeft(2, '0'), dependent.Sep);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 9).ToString().PadLeft(2, '0'), dependent.Oct);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 10).ToString().PadLeft(2, '0'), dependent.Nov);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 11).ToString().PadLeft(2, '0'), dependent.Dec);
                        counter += 1 + 4;
                        checkboxcounter += 1 + 12;
                    
                }
                #endregion

                // The check counts only covered dependents. For example, eight returned dependents
                // of whom five have any covered month fill page one only and leave the flag false.
                if (hasCoveredDependents.Count > 6) {
                    f1095B.ShowExtraCoveredDependentPage = true;
                }

                // The builder is configured for reportYear and formType, and it returns the
                // generated string directly.
                return f1095B.GeneratePdf(true);
            }
            else {
                //reportyear 2021-2024
                var f1095B = new AcaPdfFormBuilder(reportYear, formType) {
                    PdfFieldMapping = new Dictionary<string, object>()
                    {
                        {"f1_01",emPrFile.FirstName??string.Empty},
                        {"f1_02",emPrFile.MI??string.Empty},
                        {"f1_03",emPrFile.LastName??string.Empty},
                        {"f1_04",string.IsNullOrEmpty(emPrFile.SSN)?string.Empty:emPrFile.SSN},
                        {"f1_05",!string.IsNullOrEmpty(emPrFile.SSN)? string.Empty:emPrFile.DateOfBirth.GetValueOrDefault().ToShortDateString()},
                        {"f1_06",((emPrFile.Address1??string.Empty)+" "+emPrFile.Address2).Trim()},
                        { "f1_07",emPrFile.City??string.Empty},
                        { "f1_08", emPrFile.State??string.Empty},
                        { "f1_09", emPrFile.ZipCode??string.Empty},
                        { "f1_10",emPrFile.EmpHealthcarePlan?.HealthCoverageOrigin ??string.Empty},
                        { "f1_18", AppSettings.OrgName??string.Empty},
                        { "f1_19",AppSettings.OrgEmployerIdNumber??string.Empty},
                        { "f1_20", AppSettings.OrgMainPhone??string.Empty},
                        {"f1_21", ((AppSettings.OrgAddressLine1??string.Empty)+" "+
                                                            AppSettings.OrgAddressLine2).Trim()},
                        { "f1_22", AppSettings.OrgCity??string.Empty},
                        {"f1_23", AppSettings.OrgState??string.Empty},
                        { "f1_24", AppSettings.OrgZip??string.Empty},
                        {"c1_2",emPrFile.EmpHealthcarePlan?.SelfInsured??false },
                        { "f3_01",emPrFile.FirstName??string.Empty},
                        {"f3_02", emPrFile.MI??string.Empty},
                        {"f3_03", emPrFile.LastName??string.Empty},
                        {"f3_04", emPrFile.SSN??string.Empty}
                    },
                    EmployeeNumber=emPrFile.EmpNbr,
                    ShowInstructions=PrintInstructions
                };

                // The 2021–2024 branch keeps the two-digit header keys of the older layout but,
                // like 2025, uses the "f3_"/"c3_" continuation prefixes. It also places only
                // covered dependents.
                var dependent1095 = await GetHealthcareReportDataTask(reportYear, emPrFile.EmpNbr, wahooConnection);

                #region page 1(1095b) dependents
                // Dependents with no covered month are left out, as in the 2025 branch. Page
                // assignment and the extra-page flag both use this filtered list.
                var hasCoveredDependents = new List<HealthcareReportSummaryDepend>();
            // A null list leaves the filtered list empty, so no dependent fields are added and the
            // extra-page flag stays false.
            if (dependent1095.HealthcareReportSummaryDependentsList != null) {
                    foreach (var dependent1095besummary in dependent1095.HealthcareReportSummaryDependentsList) {
                        dependent1095besummary.SetCoveredMonths();

                        // Only include dependents actually covered in at least one month
                        if (dependent1095besummary.Jan || dependent1095besummary.Feb ||
                                dependent1095besummary.Mar || dependent1095besummary.Apr ||
                                dependent1095besummary.May || dependent1095besummary.Jun ||
                                dependent1095besummary.Jul || dependent1095besummary.Aug ||
                                dependent1095besummary.Sep || dependent1095besummary.Oct ||
                                dependent1095besummary.Nov || dependent1095besummary.Dec) {
                            hasCoveredDependents.Add(dependent1095besummary);
                        }
                    }
                }

                // The first six covered dependents go onto page one and the remaining ones onto
                // the continuation page.
                var dependents1095FirstPage = hasCoveredDependents.Take(6);
                var dependents1095SecondPage = hasCoveredDependents.Skip(6);

                // Page one starts at f1_25 and c1_02, and each dependent advances the counters by
                // five and thirteen. For example, the third dependent uses f1_35 and starts its
                // checkboxes at c1_28.
                int counter = 25;
                int checkboxcounter = 2;
                foreach (var dependent in dependents1095FirstPage) {
                    
                        dependent.SetCoveredMonths();
                        // These unpadded page-one keys cannot collide with the header keys, which
                        // stop at f1_24.
                        f1095B.PdfFieldMapping.Add("f1_" + counter, dependent.FirstName ?? string.Empty);
                        f1095B.PdfFieldMapping.Add("f1_" + (counter + 2), dependent.LastName ?? string.Empty);
                        if (string.IsNullOrEmpty(dependent.SSN)) {
                            //add not enrolled dob
                            f1095B.PdfFieldMapping.Add("f1_" + (counter + 4), (dependent.DOB ?? DateTime.MinValue).ToShortDateString());
                        }
                        else {
                            //add enrolled ssN        
                            f1095B.PdfFieldMapping.Add("f1_" + (counter + 3), dependent.SSN ?? string.Empty);
                        }

                        // Each dependent adds twelve checkbox entries with two-digit padded
                        // numbers, as in the other branches.
                        f1095B.PdfFieldMapping.Add("c1_" + checkboxcounter.ToString().PadLeft(2, '0'), dependent.Jan);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 1).ToString().PadLeft(2, '0'), dependent.Feb);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 2).ToString().PadLeft(2, '0'), dependent.Mar);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 3).ToString().PadLeft(2, '0'), dependent.Apr);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 4).ToString().PadLeft(2, '0'), dependent.May);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 5).ToString().PadLeft(2, '0'), dependent.Jun);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 6).ToString().PadLeft(2, '0'), dependent.Jul);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 7).ToString().PadLeft(2, '0'), dependent.Aug);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 8).ToString().PadLeft(2, '0'), dependent.Sep);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 9).ToString().PadLeft(2, '0'), dependent.Oct);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 10).ToString().PadLeft(2, '0'), dependent.Nov);
                        f1095B.PdfFieldMapping.Add("c1_" + (checkboxcounter + 11).ToString().PadLeft(2, '0'), dependent.Dec);
                        counter += 1 + 4;
                        checkboxcounter += 1 + 12;
                    
                }
                #endregion

                #region page 3(1095b) dependents
               // The counters restart for the continuation page, whose employee header keys f3_01
               // through f3_04 were already added in the initializer.
               counter = 6;
                checkboxcounter = 2;

                foreach (var dependent in dependents1095SecondPage) {
                    
                        dependent.SetCoveredMonths();
                        // The first continuation dependent gets f3_06 and f3_08, and later ones
                        // use unpadded numbers such as f3_11 and f3_13.
                        f1095B.PdfFieldMapping.Add("f3_" + (counter <= 6 ? "0" + counter : counter.ToString()), dependent.FirstName ?? string.Empty);
                        f1095B.PdfFieldMapping.Add("f3_" + (counter > 6 ? (counter + 2).ToString() : "0" + (counter + 2)), dependent.LastName ?? string.Empty);
                        if (string.IsNullOrEmpty(dependent.SSN)) {
                            //add not enrolled dob
                            f1095B.PdfFieldMapping.Add("f3_" + (counter + 4), (dependent.DOB ?? DateTime.MinValue).ToShortDateString());
                        }
                        else {
                            //add enrolled ssN        
                            f1095B.PdfFieldMapping.Add("f3_" + (counter > 6 ? (counter + 3).ToString() : "0" + (counter + 3)), dependent.SSN ?? string.Empty);
                        }
                        // The monthly flags go into "c3_" checkboxes in the same 13-step blocks
                        // used on page one.
                        f1095B.PdfFieldMapping.Add("c3_" + checkboxcounter.ToString().PadLeft(2, '0'), dependent.Jan);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 1).ToString().PadLeft(2, '0'), dependent.Feb);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 2).ToString().PadLeft(2, '0'), dependent.Mar);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 3).ToString().PadLeft(2, '0'), dependent.Apr);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 4).ToString().PadLeft(2, '0'), dependent.May);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 5).ToString().PadLeft(2, '0'), dependent.Jun);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 6).ToString().PadLeft(2, '0'), dependent.Jul);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 7).ToString().PadLeft(2, '0'), dependent.Aug);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 8).ToString().PadLeft(2, '0'), dependent.Sep);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 9).ToString().PadLeft(2, '0'), dependent.Oct);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 10).ToString().PadLeft(2, '0'), dependent.Nov);
                        f1095B.PdfFieldMapping.Add("c3_" + (checkboxcounter + 11).ToString().PadLeft(2, '0'), dependent.Dec);
                        counter += 1 + 4;
                        checkboxcounter += 1 + 12;
                    
                }
                #endregion

                // The extra page is requested only when more than six covered dependents exist,
                // which is exactly when the continuation loop above has written fields.
                if (hasCoveredDependents.Count > 6) {
                    f1095B.ShowExtraCoveredDependentPage = true;
                }

                // The returned string comes from the same GeneratePdf(true) call used in the other
                // two year branches.
                return f1095B.GeneratePdf(true);
            }
        }
        #endregion
    }
}
