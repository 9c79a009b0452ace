/*
 * Fills the form fields of one employee's yearly health-coverage statement and renders them to a
 * PDF, returning the string that AcaPdfFormBuilder.GeneratePdf produces. GeneratePdfFile first
 * seeds a field map with the employee's identity from emPrFile and the employer's from
 * AppSettings. It then awaits the year's report summary and adds an age when any month's offer is
 * an HRA. Next come dependent blocks of name, SSN or birth date and twelve month checkboxes,
 * followed by twelve monthly columns of code, amount, safe-harbor code and zip. Field numbering
 * depends on the report year, with one branch for 2025 on and one for earlier years, plus further
 * shifts at 2020 and 2026. Every key goes in through Dictionary.Add, so each field name can be
 * written only once per call, and the summary's dependents and monthly list are modified along the
 * way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Galteza.Data;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Extensions;
using WahooORM;

namespace WelraBex.Modules.HumanResources
{
    public partial class HealthCareReportViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// reportYear and formType are handed to the builder, and wahooConnection is only passed
        /// through to GetHealthcareReportDataTask. The awaited summary is read directly, so that
        /// task must return a non-null object.
        /// </summary>
        public async Task<string> GeneratePdfFile(int reportYear, PrFile emPrFile, ISqlInterfaceCalls wahooConnection, PdfFormType formType = PdfFormType.F1095C)
        {
            // From 2025 the plan start month moves to f1_17 and the HRA age to f1_16, and
            // dependents are written only to f3_/c3_ fields. All earlier years take the else
            // branch.
            if (reportYear >= 2025)
            {
                // The initializer holds the fields written for every employee, and the optional
                // ones are added later with Add. Adding a key already set here would throw
                // ArgumentException. Address lines are joined with a space even when the second is
                // null, so "12 Main St" with a null Address2 prints "12 Main St ".
                AcaPdfFormBuilder acaPdfFormBuilder = new AcaPdfFormBuilder(reportYear, formType)
                {
                    PdfFieldMapping = new Dictionary<string, object>()
                    {
                        { "f1_1", emPrFile.FirstName ?? string.Empty},
                        { "f1_2", emPrFile.MI ?? string.Empty},
                        { "f1_3", emPrFile.LastName ?? string.Empty},
                        { "f1_4", emPrFile.SSN ?? string.Empty},
                        { "f1_5", (emPrFile.Address1 ?? string.Empty) + " " + (emPrFile.Address2 ?? string.Empty)},
                        { "f1_6", emPrFile.City ?? string.Empty},
                        { "f1_7", emPrFile.State ?? string.Empty},
                        { "f1_8", emPrFile.ZipCode ?? string.Empty},
                        { "f1_9", AppSettings.OrgName ?? string.Empty},
                        { "f1_10", AppSettings.OrgEmployerIdNumber ?? string.Empty},
                        { "f1_11", (AppSettings.OrgAddressLine1 ?? string.Empty) + " " + (AppSettings.OrgAddressLine2 ?? string.Empty)},
                        { "f1_12", AppSettings.OrgMainPhone ?? string.Empty},
                        { "f1_13", AppSettings.OrgCity ?? string.Empty},
                        { "f1_14", AppSettings.OrgState ?? string.Empty},
                        { "f1_15", AppSettings.OrgZip ?? string.Empty},
                        { "f1_17", emPrFile.EmpHealthcarePlan?.PlanStartMonth ?? string.Empty},
                    },
                    EmployeeNumber = emPrFile.EmpNbr,
                    ShowInstructions = PrintInstructions
                };

                // The monthly detail list feeds both the HRA test and the monthly columns, and the
                // dependent list feeds the dependent blocks.
                var healthCareReportSummary = await GetHealthcareReportDataTask(reportYear, emPrFile.EmpNbr, wahooConnection);
             
                // GetEmployeeOfferOfCoverage maps the monthly details for this employee. If any
                // non-null entry has IsOfferHra set, an age is written, computed from the birth
                // date and the view model's SelectedReportYear.
                if (GetEmployeeOfferOfCoverage(healthCareReportSummary.HealthcareReportSummaryMonthlyDetailList, emPrFile).Any(an => an != null && an.IsOfferHra))
                {
                    // Without a birth date f1_16 is left out of the map, even when an HRA is
                    // offered.
                    if (emPrFile.DateOfBirth != null)
                    {
                        acaPdfFormBuilder.PdfFieldMapping.Add("f1_16", CalculateAge(emPrFile.DateOfBirth.GetValueOrDefault(), SelectedReportYear));
                    }
                }

                // Holds only dependents covered in at least one month. Its count drives the c3_1
                // box and its items become the dependent blocks, so a dependent with no covered
                // month gets no block.
                var healthCareReportSummaryDependentsListFiltered = new List<HealthcareReportSummaryDepend>();

                if (healthCareReportSummary.HealthcareReportSummaryDependentsList != null)
                {
                    foreach (HealthcareReportSummaryDepend dependent in healthCareReportSummary.HealthcareReportSummaryDependentsList)
                    {
                        // Called on each dependent before its Jan..Dec flags are read by the test
                        // below and by the checkboxes later.
                        dependent.SetCoveredMonths();

                        // A dependent covered only in March passes this test, while one with all
                        // twelve flags false is dropped.
                        if (dependent.Jan || dependent.Feb || dependent.Mar || dependent.Apr || dependent.May || dependent.Jun ||
                            dependent.Jul || dependent.Aug || dependent.Sep || dependent.Oct || dependent.Nov || dependent.Dec)
                        {
                            healthCareReportSummaryDependentsListFiltered.Add(dependent);
                        }
                    }
                }
              
                // Each block uses first name at L, last name at L+2, and either SSN at L+3 or
                // birth date at L+4. Blocks start at f3_56 for 2025 and at f3_1 from 2026.
                int lineNumber = 56; // first insured dependent line number in pdf
                if (reportYear >= 2026)
                {
                    lineNumber = 01;
                }
                
                // The first dependent's months are c3_3 through c3_14, and c3_1 is the
                // any-dependents box set below.
                int firstCheckBoxLineNumber = 3;
                
                // Dependent fields and c3_1 are written only when the plan's SelfInsured is true.
                // A missing plan or any other value skips them entirely.
                if (emPrFile.EmpHealthcarePlan != null && emPrFile.EmpHealthcarePlan.SelfInsured == true)
                {
                    // True when at least one dependent has a covered month. It is still added, as
                    // false, when none do.
                    acaPdfFormBuilder.PdfFieldMapping.Add("c3_1", healthCareReportSummaryDependentsListFiltered.Count > 0);

                    if (healthCareReportSummaryDependentsListFiltered != null)
                    {
                        foreach (HealthcareReportSummaryDepend dependent in healthCareReportSummaryDependentsListFiltered)
                        {
                            dependent.SetCoveredMonths();
                            
                            acaPdfFormBuilder.PdfFieldMapping.Add("f3_" + lineNumber, dependent.FirstName ?? string.Empty);
                            acaPdfFormBuilder.PdfFieldMapping.Add("f3_" + (lineNumber + 2), dependent.LastName ?? string.Empty);
                            
                            if (string.IsNullOrEmpty(dependent.SSN))
                            {
                                // Without an SSN the birth date is printed instead, and a null DOB
                                // prints DateTime.MinValue's short date in the current culture.
                                // L+4 equals 95 only when L is 91, and then the fields shift by
                                // one, so the birth date goes to f3_96.
                                acaPdfFormBuilder.PdfFieldMapping.Add("f3_" + (lineNumber + 4 == 95 ? lineNumber + 5 : lineNumber + 4), (dependent.DOB ?? DateTime.MinValue).ToShortDateString() );
                            }
                            else
                            {
                                // Normally the SSN sits at L+3; for example, L=56 gives f3_59. At
                                // L=91 it goes to f3_95 rather than f3_94.
                                acaPdfFormBuilder.PdfFieldMapping.Add("f3_" + (lineNumber + 4 == 95 ? lineNumber + 4 : lineNumber + 3), dependent.SSN ?? string.Empty);
                            }
                            
                            // Twelve consecutive boxes hold Jan through Dec. For the first
                            // dependent Jan is c3_3 and Dec is c3_14.
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + firstCheckBoxLineNumber, dependent.Jan);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 1), dependent.Feb);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 2), dependent.Mar);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 3), dependent.Apr);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 4), dependent.May);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 5), dependent.Jun);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 6), dependent.Jul);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 7), dependent.Aug);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 8), dependent.Sep);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 9), dependent.Oct);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 10), dependent.Nov);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 11), dependent.Dec);
                            
                            // A stride of 13 with 12 boxes used leaves one number between
                            // dependents, so the second dependent uses c3_16 to c3_27.
                            firstCheckBoxLineNumber += 13; // move the checkboxes down 13 spaces

                            // Here reportYear is at least 2025, so the first arm applies. Starts
                            // advance by 5, or by 6 after 91 and 107 to absorb the one-field shift
                            // at 91. From 56 they run 56, 61, ..., 86, 91, 97, 102, 107, 113; from
                            // 1 they reach 91 after 18 steps.
                            if (reportYear >= 2020)
                            {
                                if (lineNumber == 91 || lineNumber == 107)
                                {
                                    lineNumber += 6;
                                }
                                else
                                {
                                    lineNumber += 5;
                                }
                            }
                            else
                            {
                                lineNumber += 5;
                            }
                        }
                    }
                }

                // Each counter rises by one per month, so month i lands at start + i - 1; for
                // example, May's code is f1_23 and December's zip is f1_69.
                int firstMonthlyLineNumber = 19; // first month line number in pdf
                int sevenCChargeLineNumber = 32;
                int safeHarborLineNumber = 45;
                int zipCodeLineNumber = 58;

                // Read once before the loop; it supplies the zip for the employer-side codes.
                string OrgZip = AppSettings.OrgZip;

                // The sort is by string, so the order is alphabetical (Apr, Aug, Dec, ...), not
                // calendar order. The loop below finds each month by name, so field positions
                // still follow the calendar.
                healthCareReportSummary.HealthcareReportSummaryMonthlyDetailList = healthCareReportSummary.HealthcareReportSummaryMonthlyDetailList?.OrderBy(detail => detail.MonthCode).ToObservableCollection();

                // Turns calendar months 1..12 into the three-letter names compared with MonthCode.
                // string.Equals is case-sensitive, so a record whose MonthCode differs in case is
                // not found.
                for (int i = 1; i <= 12; i++)
                {
                    var month = "Jan";
                    switch (i)
                    {
                        case 1:
                            month = "Jan";
                            break;
                        case 2:
                            month = "Feb";
                            break;
                        case 3:
                            month = "Mar";
                            break;
                        case 4:
                            month = "Apr";
                            break;
                        case 5:
                            month = "May";
                            break;
                        case 6:
                            month = "Jun";
                            break;
                        case 7:
                            month = "Jul";
                            break;
                        case 8:
                            month = "Aug";
                            break;
                        case 9:
                            month = "Sep";
                            break;
                        case 10:
                            month = "Oct";
                            break;
                        case 11:
                            month = "Nov";
                            break;
                        case 12:
                            month = "Dec";
                            break;

                    }

                    // When several records share a month, the first one wins. When none matches,
                    // the code and safe-harbor fields become empty strings and the zip stays
                    // empty, but the amount is stored as null because the whole ?. chain yields
                    // null.
                    var healthcareReportSummaryMonthlyDetail = healthCareReportSummary.HealthcareReportSummaryMonthlyDetailList?.FirstOrDefault(detail => month.Equals(detail.MonthCode));
                    
                    // f1_19 - 30
                    acaPdfFormBuilder.PdfFieldMapping.Add("f1_" + firstMonthlyLineNumber, healthcareReportSummaryMonthlyDetail?.Code ?? string.Empty);
                   
                    // f1_32 - 43
                    acaPdfFormBuilder.PdfFieldMapping.Add("f1_" + sevenCChargeLineNumber, healthcareReportSummaryMonthlyDetail?.MonthlyShareAmt.DecimalToStringForPdf("F2", false));
                   
                    // f1_45 - 56
                    acaPdfFormBuilder.PdfFieldMapping.Add("f1_" + safeHarborLineNumber, healthcareReportSummaryMonthlyDetail?.SHCode ?? string.Empty);

                    // f1_58 - 69
                    var replaceZip = string.Empty;
                    // The code is upper-cased before matching, so "1m" becomes "1M" and prints
                    // emPrFile.ZipCode. Codes 1L, 1M, 1N and 1T take the employee's zip, 1O, 1P,
                    // 1Q and 1U take the employer's, and any other code leaves the field empty.
                    if (!string.IsNullOrEmpty(healthcareReportSummaryMonthlyDetail?.Code))
                    {
                        switch (healthcareReportSummaryMonthlyDetail.Code.ToUpper())
                        {
                            case "1L":
                            case "1M":
                            case "1N":
                            case "1T":
                                replaceZip = emPrFile.ZipCode;
                                break;
                            case "1O":
                            case "1P":
                            case "1Q":
                            case "1U":
                                replaceZip = OrgZip;
                                break;
                        }
                    }
                    
                    // Added every month, so all twelve zip fields exist in this branch. A null
                    // ZipCode or OrgZip is stored as null here, unlike the header fields, which
                    // fall back to empty strings.
                    acaPdfFormBuilder.PdfFieldMapping.Add("f1_" + zipCodeLineNumber, replaceZip);
                    
                    firstMonthlyLineNumber += 1;
                    sevenCChargeLineNumber += 1;
                    safeHarborLineNumber += 1;
                    zipCodeLineNumber += 1;
                }

                // Counts the unfiltered dependent list, so dependents with no covered month still
                // count toward the six.
                if (healthCareReportSummary.HealthcareReportSummaryDependentsList?.Count > 6)
                {
                    acaPdfFormBuilder.ShowExtraCoveredDependentPage = true;
                }
                
                // In this branch reportYear is at least 2025, so the extra dependent page is
                // always requested.
                if (reportYear >= 2020)
                {
                    acaPdfFormBuilder.ShowExtraCoveredDependentPage = true;
                }

                // The finished map goes to GeneratePdf(true), and its string result is returned
                // unchanged.
                return acaPdfFormBuilder.GeneratePdf(true);
            }
            else
            {
                // Before 2025 the plan start month is f1_16 and the HRA age f1_17. The employee's
                // own first name, middle initial, last name and SSN are also copied into f3_1 to
                // f3_4.
                AcaPdfFormBuilder acaPdfFormBuilder = new AcaPdfFormBuilder(reportYear, formType)
                {
                    PdfFieldMapping = new Dictionary<string, object>()
                    {
                        { "f1_1", emPrFile.FirstName ?? string.Empty},
                        { "f1_2", emPrFile.MI ?? string.Empty},
                        { "f1_3", emPrFile.LastName ?? string.Empty},
                        { "f1_4", emPrFile.SSN ?? string.Empty},
                        { "f1_5", (emPrFile.Address1 ?? string.Empty) + " " + (emPrFile.Address2 ?? string.Empty)},
                        { "f1_6", emPrFile.City ?? string.Empty},
                        { "f1_7", emPrFile.State ?? string.Empty},
                        { "f1_8", emPrFile.ZipCode ?? string.Empty},
                        { "f1_9", AppSettings.OrgName ?? string.Empty},
                        { "f1_10", AppSettings.OrgEmployerIdNumber ?? string.Empty},
                        { "f1_11", (AppSettings.OrgAddressLine1 ?? string.Empty) + " " + (AppSettings.OrgAddressLine2 ?? string.Empty)},
                        { "f1_12", AppSettings.OrgMainPhone ?? string.Empty},
                        { "f1_13", AppSettings.OrgCity ?? string.Empty},
                        { "f1_14", AppSettings.OrgState ?? string.Empty},
                        { "f1_15", AppSettings.OrgZip ?? string.Empty},
                        { "f1_16", emPrFile.EmpHealthcarePlan?.PlanStartMonth ?? string.Empty},

                        #region insured members info

                        { "f3_1",emPrFile.FirstName ?? string.Empty},
                        { "f3_2",emPrFile.MI ?? string.Empty},
                        { "f3_3",emPrFile.LastName ?? string.Empty},
                        { "f3_4",emPrFile.SSN ?? string.Empty},
                        #endregion
                    },
                    EmployeeNumber = emPrFile.EmpNbr,
                    ShowInstructions = PrintInstructions
                };

                // The same summary fetch as the 2025 branch, and it also must not return null.
                var healthCareReportSummary = await GetHealthcareReportDataTask(reportYear, emPrFile.EmpNbr, wahooConnection);
                
                if (GetEmployeeOfferOfCoverage(healthCareReportSummary.HealthcareReportSummaryMonthlyDetailList, emPrFile).Any(an => an != null && an.IsOfferHra))
                {
                    if (emPrFile.DateOfBirth != null)
                    {
                        // The same HRA test as the 2025 branch, but the age goes to f1_17 because
                        // f1_16 already holds the plan start month here, and a second Add would
                        // throw.
                        acaPdfFormBuilder.PdfFieldMapping.Add("f1_17",CalculateAge(emPrFile.DateOfBirth.GetValueOrDefault(), SelectedReportYear) );
                    }
                }

                // Before 2020 the first six dependents go on page one, in the f1_/c1_ fields. From
                // 2020 this stays null and that loop is skipped.
                IEnumerable<HealthcareReportSummaryDepend> healthCareReportSummaryDependentsListFirst6 = null;
                if (reportYear < 2020)
                {
                    // Take(6) runs over the unfiltered list, so uncovered dependents can fill
                    // these slots. The query is deferred until the loop below enumerates it.
                    healthCareReportSummaryDependentsListFirst6 = healthCareReportSummary.HealthcareReportSummaryDependentsList?.Take(6);
                }

                var healthCareReportSummaryDependentsListFiltered = new List<HealthcareReportSummaryDepend>();

                if (healthCareReportSummary.HealthcareReportSummaryDependentsList != null)
                {
                    foreach (HealthcareReportSummaryDepend dependent in healthCareReportSummary.HealthcareReportSummaryDependentsList)
                    {
                        dependent.SetCoveredMonths();
                        
                        if (dependent.Jan || dependent.Feb || dependent.Mar || dependent.Apr || dependent.May || dependent.Jun ||
                            dependent.Jul || dependent.Aug || dependent.Sep || dependent.Oct || dependent.Nov || dependent.Dec)
                        {
                            healthCareReportSummaryDependentsListFiltered.Add(dependent);
                        }
                    }
                }
              
                // From 2020 every covered dependent goes to the f3_ blocks. Before 2020 those
                // blocks get everything after the first six of the unfiltered list, so the
                // coverage filter then only decides the c1_2 box.
                IEnumerable<HealthcareReportSummaryDepend> healthCareReportSummaryDependentsListRest = null;
                if (reportYear >= 2020)
                {
                    healthCareReportSummaryDependentsListRest = healthCareReportSummaryDependentsListFiltered;
                }
                else
                {
                    healthCareReportSummaryDependentsListRest = healthCareReportSummary.HealthcareReportSummaryDependentsList?.Skip(6);
                }
                
                // Page-one dependent k (0..5) uses f1_56+5k for first name, +2 for last name, and
                // +3 for SSN or +4 for birth date. Its months start at c1_4+13k, so the sixth
                // dependent starts at f1_81 and c1_69.
                var lineNumber = 56; // first dependent line number in pdf
                var checkBoxLineNumber = 4;
                // These page-one blocks are written whether or not the plan is self-insured.
                if (healthCareReportSummaryDependentsListFirst6 != null)
                {
                    foreach (HealthcareReportSummaryDepend dependent in healthCareReportSummaryDependentsListFirst6)
                    {
                        dependent.SetCoveredMonths();
                        
                        acaPdfFormBuilder.PdfFieldMapping.Add("f1_" + lineNumber, dependent.FirstName ?? string.Empty);
                        acaPdfFormBuilder.PdfFieldMapping.Add("f1_" + (lineNumber + 2), dependent.LastName ?? string.Empty);
                        if (string.IsNullOrEmpty(dependent.SSN))
                        {
                            // There is no one-field shift on page one, so a birth date always sits
                            // at L+4; for example, f1_60 for the first dependent.
                            acaPdfFormBuilder.PdfFieldMapping.Add("f1_" + (lineNumber + 4), (dependent.DOB ?? DateTime.MinValue).ToShortDateString() );
                        }
                        else
                        {
                            acaPdfFormBuilder.PdfFieldMapping.Add("f1_" + (lineNumber + 3), dependent.SSN ?? string.Empty);
                        }
                        
                        acaPdfFormBuilder.PdfFieldMapping.Add("c1_" + checkBoxLineNumber, dependent.Jan);
                        acaPdfFormBuilder.PdfFieldMapping.Add("c1_" + (checkBoxLineNumber + 1), dependent.Feb);
                        acaPdfFormBuilder.PdfFieldMapping.Add("c1_" + (checkBoxLineNumber + 2), dependent.Mar);
                        acaPdfFormBuilder.PdfFieldMapping.Add("c1_" + (checkBoxLineNumber + 3), dependent.Apr);
                        acaPdfFormBuilder.PdfFieldMapping.Add("c1_" + (checkBoxLineNumber + 4), dependent.May);
                        acaPdfFormBuilder.PdfFieldMapping.Add("c1_" + (checkBoxLineNumber + 5), dependent.Jun);
                        acaPdfFormBuilder.PdfFieldMapping.Add("c1_" + (checkBoxLineNumber + 6), dependent.Jul);
                        acaPdfFormBuilder.PdfFieldMapping.Add("c1_" + (checkBoxLineNumber + 7), dependent.Aug);
                        acaPdfFormBuilder.PdfFieldMapping.Add("c1_" + (checkBoxLineNumber + 8), dependent.Sep);
                        acaPdfFormBuilder.PdfFieldMapping.Add("c1_" + (checkBoxLineNumber + 9), dependent.Oct);
                        acaPdfFormBuilder.PdfFieldMapping.Add("c1_" + (checkBoxLineNumber + 10), dependent.Nov);
                        acaPdfFormBuilder.PdfFieldMapping.Add("c1_" + (checkBoxLineNumber + 11), dependent.Dec);
                        lineNumber += 5; // move down 5 spaces
                        checkBoxLineNumber += 13; // move down 13 spaces
                    }
                }
                
                // Before 2020 the f3_ blocks start at f3_5, the first number after the employee's
                // own f3_1 to f3_4, with months from c3_2. From 2020 they start at f3_56 and c3_4.
                lineNumber = 5; // first insured dependent line number in pdf
                int firstCheckBoxLineNumber = 2;
                if (reportYear >= 2020)
                {
                    lineNumber = 56; // first insured dependent line number in pdf
                    firstCheckBoxLineNumber = 4;
                }
                // Only self-insured plans get c1_2 and the f3_ blocks.
                if (emPrFile.EmpHealthcarePlan != null && emPrFile.EmpHealthcarePlan.SelfInsured == true)
                {
                    
                    // True when at least one dependent has a covered month, and it is still added
                    // as false when none do.
                    acaPdfFormBuilder.PdfFieldMapping.Add("c1_2", healthCareReportSummaryDependentsListFiltered.Count > 0);

                    if (healthCareReportSummaryDependentsListRest != null)
                    {
                        foreach (HealthcareReportSummaryDepend dependent in healthCareReportSummaryDependentsListRest)
                        {
                            dependent.SetCoveredMonths();
                            
                            acaPdfFormBuilder.PdfFieldMapping.Add("f3_" + lineNumber, dependent.FirstName ?? string.Empty);
                            acaPdfFormBuilder.PdfFieldMapping.Add("f3_" + (lineNumber + 2), dependent.LastName ?? string.Empty);
                            if (string.IsNullOrEmpty(dependent.SSN))
                            {
                                // The shift at L=91 applies only from 2020. Before 2020 starts run
                                // 5, 10, 15, ..., with SSN at L+3 and birth date at L+4.
                                acaPdfFormBuilder.PdfFieldMapping.Add("f3_" + (reportYear >= 2020 && lineNumber + 4 == 95 ? lineNumber + 5 : lineNumber + 4), (dependent.DOB ?? DateTime.MinValue).ToShortDateString() );
                            }
                            else
                            {
                                // From 2020, L=91 puts the SSN at f3_95 and a birth date at f3_96.
                                // Every other start keeps L+3 and L+4.
                                acaPdfFormBuilder.PdfFieldMapping.Add("f3_" + (reportYear >= 2020 && lineNumber + 4 == 95 ? lineNumber + 4 : lineNumber + 3), dependent.SSN ?? string.Empty);
                            }

                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + firstCheckBoxLineNumber, dependent.Jan);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 1), dependent.Feb);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 2), dependent.Mar);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 3), dependent.Apr);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 4), dependent.May);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 5), dependent.Jun);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 6), dependent.Jul);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 7), dependent.Aug);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 8), dependent.Sep);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 9), dependent.Oct);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 10), dependent.Nov);
                            acaPdfFormBuilder.PdfFieldMapping.Add("c3_" + (firstCheckBoxLineNumber + 11), dependent.Dec);
                            // From 2020 this uses the same 5-or-6 stride as the 2025 branch, and
                            // before 2020 always 5.
                            if (reportYear >= 2020)
                            {
                                if (lineNumber == 91 || lineNumber == 107)
                                {
                                    lineNumber += 6;
                                }
                                else
                                {
                                    lineNumber += 5;
                                }
                            }
                            else
                            {
                                lineNumber += 5;
                            }
                            // Twelve boxes per dependent with a step of 13; before 2020 the first
                            // uses c3_2 to c3_13 and the second starts at c3_15.
                            firstCheckBoxLineNumber += 13; // move the checkboxes down 13 spaces
                        }
                    }
                }

                // Columns: codes f1_18-29, amounts 31-42, safe-harbor codes 44-55, zip codes
                // 57-68 (2020 on).
                int firstMonthlyLineNumber = 18; // first month line number in pdf
                // Month i lands at start + i - 1; for example, December's amount is f1_42 and
                // December's zip is f1_68.
                int sevenCChargeLineNumber = 31;
                int safeHarborLineNumber = 44;
                int zipCodeLineNumber = 57;
                
                // Read once before the loop; it supplies the zip for the employer-side codes.
                string OrgZip = AppSettings.OrgZip;

                // The same alphabetical string sort as the 2025 branch, and months are still
                // matched by name.
                healthCareReportSummary.HealthcareReportSummaryMonthlyDetailList = healthCareReportSummary.HealthcareReportSummaryMonthlyDetailList?.OrderBy(detail => detail.MonthCode).ToObservableCollection();

                for (int i = 1; i <= 12; i++)
                {
                    var month = "Jan";
                    switch (i)
                    {
                        case 1:
                            month = "Jan";
                            break;
                        case 2:
                            month = "Feb";
                            break;
                        case 3:
                            month = "Mar";
                            break;
                        case 4:
                            month = "Apr";
                            break;
                        case 5:
                            month = "May";
                            break;
                        case 6:
                            month = "Jun";
                            break;
                        case 7:
                            month = "Jul";
                            break;
                        case 8:
                            month = "Aug";
                            break;
                        case 9:
                            month = "Sep";
                            break;
                        case 10:
                            month = "Oct";
                            break;
                        case 11:
                            month = "Nov";
                            break;
                        case 12:
                            month = "Dec";
                            break;

                    }

                    // Takes the first record whose MonthCode equals the month name. A missing
                    // month gives empty code fields and a null amount, as in the 2025 branch.
                    var healthcareReportSummaryMonthlyDetail = healthCareReportSummary.HealthcareReportSummaryMonthlyDetailList?.FirstOrDefault(w => month.Equals(w.MonthCode));
                    
                    // f1_18 - 29
                    acaPdfFormBuilder.PdfFieldMapping.Add("f1_" + firstMonthlyLineNumber, healthcareReportSummaryMonthlyDetail?.Code ?? string.Empty);
                    
                    // f1_31 - 42
                    acaPdfFormBuilder.PdfFieldMapping.Add("f1_" + sevenCChargeLineNumber, healthcareReportSummaryMonthlyDetail?.MonthlyShareAmt.DecimalToStringForPdf("F2", false));
                   
                    // f1_44 - 55
                    acaPdfFormBuilder.PdfFieldMapping.Add("f1_" + safeHarborLineNumber, healthcareReportSummaryMonthlyDetail?.SHCode ?? string.Empty);
                    
                    // f1_57 - 68 (2020 on)
                    var replaceZip = string.Empty;
                    // The same upper-cased zip rule as the 2025 branch. It is computed for every
                    // year but stored only from 2020.
                    if (!string.IsNullOrEmpty(healthcareReportSummaryMonthlyDetail?.Code))
                    {
                        switch (healthcareReportSummaryMonthlyDetail.Code.ToUpper())
                        {
                            case "1L":
                            case "1M":
                            case "1N":
                            case "1T":
                                replaceZip = emPrFile.ZipCode;
                                break;
                            case "1O":
                            case "1P":
                            case "1Q":
                            case "1U":
                                replaceZip = OrgZip;
                                break;
                        }
                    }
                    // Forms before 2020 have no zip column: their f1_56 on holds the page-one dependents.
                    if (reportYear >= 2020)
                    {
                        // Adding f1_57 to f1_68 before 2020 would make Dictionary.Add throw
                        // ArgumentException on keys such as f1_58 whenever a page-one dependent is
                        // present.
                        acaPdfFormBuilder.PdfFieldMapping.Add("f1_" + zipCodeLineNumber, replaceZip);
                    }

                    firstMonthlyLineNumber += 1;
                    sevenCChargeLineNumber += 1;
                    safeHarborLineNumber += 1;
                    zipCodeLineNumber += 1;
                }

                // More than six unfiltered dependents, including those with no covered month,
                // turns on the extra page.
                if (healthCareReportSummary.HealthcareReportSummaryDependentsList?.Count > 6)
                {
                    acaPdfFormBuilder.ShowExtraCoveredDependentPage = true;
                }
                
                // From 2020 the extra page is requested regardless of count. Before 2020, with six
                // or fewer dependents, it stays as the builder left it.
                if (reportYear >= 2020)
                {
                    acaPdfFormBuilder.ShowExtraCoveredDependentPage = true;
                }

                // Returns the string from GeneratePdf(true) built over the completed map.
                return acaPdfFormBuilder.GeneratePdf(true);
            }
        }
    }
}
