using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.Input;
using Galteza.Data;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Common.Pdf;
using WahooORM;

namespace WelraBex.Modules.HumanResources
{
    public partial class HealthCareReportViewModel : GaltezaBaseViewModel
    {
        // Left out of the build: a member of another program's copy of this class, with no caller here (its types exist nowhere in this program).
#if ACA_OTHER_PROGRAM_PIECE
        [RelayCommand]
        private async Task LoadEmployees()
        {
            // The list is cleared in place instead of replaced, so anything bound to the same
            // collection sees the reload.
            if (MainViewModel != null && MainViewModel.EmployeeHealthCareList != null && MainViewModel.EmployeeHealthCareList.Any())
            {
                MainViewModel.EmployeeHealthCareList.Clear();
            }

            MainViewModel ??= new HealthcareTaxReportingViewModel();

            ShowWaitCursor();
            // Fills EmployeeHealthCareList in place; the mapping below runs only after the load
            // has finished.
            await DataFilterPayroll.GetHealthcareTaxReporting(SelectedReportYear, MainViewModel.EmployeeHealthCareList);
            HideWaitCursor();

            foreach (HealthcareReport emp in MainViewModel.EmployeeHealthCareList)
            {
                List<EmployeeOfferOfCoverage> lst = new();
                // Only for the 1094-C form with safe harbor code "3" are all offers rebuilt as HRA
                // offers with code 1E and no contribution.
                bool isOfferHra = Is1094C && emp.Summary.AffordableSafeHarborCd?.Equals("3") == true; // affordable safe harbors always have the hra offer we calculate the 1095-c hra offer amounts bellow.

                if (emp?.Details != null && emp.Details.Any())
                {
                    lst = GetEmployeeOfferOfCoverage(emp.Details, emp.Employee).ToList();

                    if (isOfferHra) // Affordable Safe Harbors lories, reimburesement will display as an offer and not have a contribution
                    {
                        // Twelve slots, one per calendar month; months without an HRA detail stay
                        // null.
                        EmployeeOfferOfCoverage[] hraLst = new EmployeeOfferOfCoverage[12];
                        EmployeeOfferOfCoverage monthZero = null;
                        List<IEmployer> authorized = emp.Employee.Employers?.Where(an => an.IsOfferHra)?.ToList();

                        if (authorized != null)
                        {
                            HealthcarePlans hraPlan = HealthCarePlans.Find(plan => plan.PlanId == emp.Employee.HealthcarePlanId);

                            monthZero = new EmployeeOfferOfCoverage
                            {
                                AuthorizedEmployers = authorized.Select(an => an.EmployerId).ToArray(),
                                OfferCode = OfferCoverageType.Item1E, // Affordable Safe Harbors lories, reimburesement will display as an offer and not have a contribution
                                Contribution = 0m,
                                SafeHarborCode = SafeHarborCdType.Item3, // affordable safe harbors always have the hra offer
                                IsSafeHarborCodeSpecified = true,
                                IsShowEmployeeContribution = false,
                                IsOfferHra = isOfferHra,
                                Zipcode = Zipcodes.Find(an => an.PayGroupId == emp.Employee.PayGroupId && an.StateId == emp.Employee.StateId)?.Zip ?? AppSettings.ConnectedDb[0].ZipCode,
                                HraReimbursementLimit = hraPlan?.HraMinCoverage ?? 0
                            };

                            foreach (HealthcareReportSummaryMonthlyDetail month in emp.Details.Where(an => an.IsOfferHra))
                            {
                                // MonthCode must be a month abbreviation such as "Mar", so "Mar
                                // 01, 2024" parses to March and lands at index 2; a "yr" detail
                                // flagged as HRA would make Parse throw.
                                DateTime date = DateTime.Parse($"{month.MonthCode} 01, {SelectedReportYear}");

                                hraLst[date.Month - 1] = new EmployeeOfferOfCoverage
                                {
                                    AuthorizedEmployers = authorized.Where(an => date.Date >= an.EffectiveDt && date.Date <= an.TermDt.GetValueOrDefault(DateTime.MaxValue)).Select(an => an.EmployerId).ToArray(),
                                    OfferCode = OfferCoverageType.Item1E, // Affordable Safe Harbors lories, reimburesement will display as an offer and not have a contribution
                                    Contribution = 0m,
                                    SafeHarborCode = SafeHarborCdType.Item3, // affordable safe harbors always have the hra offer
                                    IsSafeHarborCodeSpecified = true,
                                    IsShowEmployeeContribution = false,
                                    IsOfferHra = isOfferHra,
                                    Zipcode = Zipcodes.Find(an => an.PayGroupId == emp.Employee.PayGroupId && an.StateId == emp.Employee.StateId)?.Zip ?? AppSettings.ConnectedDb[0].ZipCode,
                                    HraReimbursementLimit = hraPlan?.HraMinCoverage ?? 0
                                };
                            }
                        }

                        // monthZero is null when no employer has IsOfferHra, and every hraLst slot
                        // then stays null.
                        lst.ZipLongValues(monthZero, hraLst, out EmployeeOfferOfCoverage[] longLst);

                        emp.EmployeeOfferOfCoverageMonths = longLst.ChangeType<EmployeeOfferOfCoverage[], EmployeeOfferOfCoverageMonth[]>();
                        continue;
                    }

                    if (emp.Details.Any(an => an.MonthCode == "yr"))
                    {
                        HealthcareReportSummaryMonthlyDetail[] months = emp.Details.Where(an => an.MonthCode != "yr").ToArray();
                        HealthcareReportSummaryMonthlyDetail year = emp.Details.Where(an => an.MonthCode == "yr").FirstOrDefault();

                        // The "yr" row's MonthCode is always "yr"; its offer code covers the whole
                        // year, so the months whose offer code differs from it are the ones
                        // handled separately.
                        string[] lstDiff = months.Where(an => an.Code != year.Code).Select(an => an.MonthCode).Distinct().ToArray();

                        // Only more than one month differing from the "yr" code triggers the
                        // rebuild; with zero or one difference the plain per-month list is used
                        // below.
                        if (lstDiff.Length > 1)
                        {
                            EmployeeOfferOfCoverage[] missingLst = new EmployeeOfferOfCoverage[12];

                            foreach (string month in lstDiff)
                            {
                                List<HealthcareReportSummaryMonthlyDetail> detailMonth = months.Where(detail => month.Equals(detail.MonthCode)).ToList();

                                if (detailMonth.Count > 1)
                                {
                                    // When several details share the month code, the Aggregate
                                    // keeps the last one on ties, since it takes d unless c's code
                                    // is strictly longer.
                                    HealthcareReportSummaryMonthlyDetail longestName = detailMonth.Aggregate((c, d) => c.MonthCode?.Length > d.MonthCode?.Length ? c : d);

                                    EmployeeOfferOfCoverage[] monthOffers = GetEmployeeOfferOfCoverage(new List<HealthcareReportSummaryMonthlyDetail> { longestName }, emp.Employee);

                                    if (monthOffers != null && monthOffers.Any())
                                    {
                                        // The detail is mapped on its own, so monthOffers holds one filled
                                        // slot at its month index (0 to 11, or 12 for "yr"); that
                                        // index places it in missingLst.
                                        missingLst[monthOffers.IndexOf(an => an?.OfferCode != null)] = monthOffers.FirstOrDefault(an => an?.OfferCode != null);
                                    }
                                }
                            }

                            // The first non-HRA entry found acts as the month-zero value and the
                            // HRA entries supply the monthly values; this mirrors the HRA branch
                            // above.
                            lst.ZipLongValues(missingLst.FirstOrDefault(an => an?.IsOfferHra == false), missingLst.OfType<EmployeeOfferOfCoverage>().Where(an => an.IsOfferHra).ToArray(), out EmployeeOfferOfCoverage[] longLst);

                            emp.EmployeeOfferOfCoverageMonths = longLst.ChangeType<EmployeeOfferOfCoverage[], EmployeeOfferOfCoverageMonth[]>();
                            continue;
                        }
                    }

                    emp.EmployeeOfferOfCoverageMonths = lst.ChangeType<EmployeeOfferOfCoverage[], EmployeeOfferOfCoverageMonth[]>();
                }
            }
        }
#endif

        /// <summary>
        /// Returns 13 slots, indexes 0 to 11 for Jan through Dec and 12 for the "yr" detail;
        /// unknown month codes are skipped, and a later detail for the same month overwrites an
        /// earlier one.
        /// </summary>
        private EmployeeOfferOfCoverage[] GetEmployeeOfferOfCoverage(IEnumerable<HealthcareReportSummaryMonthlyDetail> detailList, PrFile employee)
        {
            EmployeeOfferOfCoverage[] lst = new EmployeeOfferOfCoverage[13];

            if (detailList != null)
            {
                foreach (HealthcareReportSummaryMonthlyDetail month in detailList)
                {
                    // If parsing fails, code and shCode keep the enum's default value, so an empty
                    // or unknown code still yields a record.
                    Enum.TryParse($"Item{month.Code}", out OfferCoverageType code);
                    Enum.TryParse($"Item{month.SHCode}", out SafeHarborCdType shCode);
                    int index = -1;

                    switch (month.MonthCode)
                    {
                        case "Jan":
                            index = 0;
                            break;
                        case "Feb":
                            index = 1;
                            break;
                        case "Mar":
                            index = 2;
                            break;
                        case "Apr":
                            index = 3;
                            break;
                        case "May":
                            index = 4;
                            break;
                        case "Jun":
                            index = 5;
                            break;
                        case "Jul":
                            index = 6;
                            break;
                        case "Aug":
                            index = 7;
                            break;
                        case "Sep":
                            index = 8;
                            break;
                        case "Oct":
                            index = 9;
                            break;
                        case "Nov":
                            index = 10;
                            break;
                        case "Dec":
                            index = 11;
                            break;
                        case "yr":
                            index = 12;
                            break;
                        default:
                            break;
                    }

                    if (index >= 0)
                    {
                        lst[index] = new()
                        {
                            OfferCode = code,
                            Contribution = month.MonthlyShareAmt ?? 0,
                            SafeHarborCode = shCode
                        };

                        // The safe harbor code is flagged as specified only when the detail has
                        // one, so the default enum value is not written out.
                        if (!string.IsNullOrEmpty(month.SHCode))
                        {
                            lst[index].IsSafeHarborCodeSpecified = true;
                        }

                        // Codes 1L, 1M, 1N and 1T use the employee's zip; 1O, 1P, 1Q and 1U use
                        // the organization's zip; every other code leaves Zipcode unset.
                        if (code == OfferCoverageType.Item1L || code == OfferCoverageType.Item1M || code == OfferCoverageType.Item1N || code == OfferCoverageType.Item1T)
                        {
                            lst[index].Zipcode = employee.ZipCode;
                        }
                        else if (code == OfferCoverageType.Item1O || code == OfferCoverageType.Item1P || code == OfferCoverageType.Item1Q || code == OfferCoverageType.Item1U)
                        {
                            lst[index].Zipcode = AppSettings.OrgZip;
                        }

                        if (code == OfferCoverageType.Item1L || code == OfferCoverageType.Item1M || code == OfferCoverageType.Item1N || code == OfferCoverageType.Item1O || code == OfferCoverageType.Item1P || code == OfferCoverageType.Item1Q || code == OfferCoverageType.Item1T || code == OfferCoverageType.Item1U)
                        {
                            lst[index].IsOfferHra = true;
                        }

                        // These codes show an employee contribution; all others, such as 1A, hide
                        // it even when MonthlyShareAmt has a value.
                        if (code == OfferCoverageType.Item1B || code == OfferCoverageType.Item1C || code == OfferCoverageType.Item1D || code == OfferCoverageType.Item1E || code == OfferCoverageType.Item1J || code == OfferCoverageType.Item1K || code == OfferCoverageType.Item1L || code == OfferCoverageType.Item1M || code == OfferCoverageType.Item1N || code == OfferCoverageType.Item1O || code == OfferCoverageType.Item1P || code == OfferCoverageType.Item1Q || code == OfferCoverageType.Item1T || code == OfferCoverageType.Item1U)
                        {
                            lst[index].IsShowEmployeeContribution = true;
                        }
                    }
                }
            }

            return lst;
        }
        /// <summary>
        /// Keeps at most the first four letters, digits, hyphens or ampersands, upper-cased;
        /// "O'Neil Co" gives "ONEI". A null name gives an empty string.
        /// </summary>
        private string GenerateNameControlString(string name)
        {
            // Create the variable
            string nameControl = string.Empty;

            // Check the name
            if (name != null)
            {
                // Setup for loop
                for (int i = 0; i < name.Length; i++)
                {
                    // Check the character
                    if (char.IsLetterOrDigit(name[i]) || name[i].Equals('-') || name[i].Equals('&'))
                    {
                        // Append value
                        nameControl += name[i];
                    }

                    // Check the loop
                    if (nameControl.Length == 4)
                    {
                        // Break
                        break;
                    }
                }
            }

            // Return the value
            return nameControl.ToUpper();
        }
        /// <summary>
        /// Cleans text for the filing: trims, keeps letters, digits when allowNum, and
        /// allowedSymbols, collapses repeated whitespace and dashes, and leaves XML escaping to the serializer.
        /// </summary>
        private string FormatString(string str, string? allowedSymbols, int maxLength, bool allowNum = true)
        {
            if (string.IsNullOrEmpty(str)) return string.Empty;

            // Trim spaces from the beginning and end of the input string
            str = str.Trim();

            string cleanString = "";

            for (int i = 0; i < str.Length; i++)
            {
                // Symbols not listed in allowedSymbols are dropped; the allowed ones are kept as
                // they are and the XML serializer escapes them.
                if (char.IsLetter(str[i]) || (allowNum && char.IsDigit(str[i])) || allowedSymbols?.Contains(str[i]) == true)
                {
                    /* Avoiding double white spaces */
                    if (!char.IsWhiteSpace(str[i]) || (cleanString.Length > 0 && !char.IsWhiteSpace(cleanString[^1])))
                    {
                        /* Avoiding double dashes */
                        if (!str[i].Equals('-') || cleanString.Length == 0 || !cleanString[^1].Equals('-'))
                        {
                            if (str[i].Equals('&'))
                            {
                                cleanString += '&';
                            }
                            else if (str[i].Equals('\''))
                            {
                                cleanString += '\'';
                            }
                            else if (str[i].Equals('<'))
                            {
                                cleanString += '<';
                            }
                            else if (str[i].Equals('"'))
                            {
                                cleanString += '"';
                            }
                            else
                            {
                                cleanString += str[i];
                            }
                        }
                    }
                }

                /* Ensure the length is not past the Max Size */
                if (cleanString.Length == maxLength)
                    break;
            }

            return cleanString;
        }
        /// <summary>
        /// Calculate age
        /// </summary>
        private string CalculateAge(DateTime birthdate, int year)
        {
            // Counts age at January 1 of the report year, minus one unless the birthday is January
            // 1; born 1990-06-15 with year 2024 gives 33, and born 1990-01-01 gives 34.
            DateTime refDate = new DateTime(year, 1, 1);
            int age = (refDate.Year - birthdate.Year) - 1;
            if ((refDate.Day == birthdate.Day) && (refDate.Month == birthdate.Month))
                age++;

            return age.ToString();
        }

        /// <summary>
        /// Rows loaded for another year or form are cleared so they cannot be filed under the new
        /// selection.
        /// </summary>
        partial void OnSelectedReportYearChanged(int value)
        {
            EmployeeTable.Rows.Clear();
        }

        partial void OnSelectedFormChanged(int value)
        {
            EmployeeTable.Rows.Clear();
        }

        // Left out of the build: a member of another program's copy of this class, with no caller here (its types exist nowhere in this program).
#if ACA_OTHER_PROGRAM_PIECE
        /// <summary>
        /// Create a file to be loaded to IRS
        /// </summary>
        private async Task<string> CreateFile(int reportYear, PdfFormType formType, PrFile emPrFile, ISqlInterfaceCalls wahooConnection)
        {
            AcaPdfFormBuilder pdf = new AcaPdfFormBuilder();
            HealthcareReportSummary summary = await DataFilterPayroll.GetHealthcareReportSummary(reportYear, this, emPrFile);

            switch (formType)
            {
                case PdfFormType.AcaEFile:
                    // SelectedForm 0 builds the 1094-C transmittal with the transmitter and test
                    // flags, and 1 builds the 1095-C; any other value falls through to the alert.
                    switch (SelectedForm)
                    {
                        case 0: // 1095
                            summary.IsAuthoritativeTransmitter = IsAuthoritativeTransmit;
                            summary.IsTest = IsTest;
                            return await pdf.Form109418A(Form1094C_Schema_TcsValidation(summary), reportYear, "1094-C", wahooConnection.DbInfo);

                        case 1: // 1095
                            return await pdf.Form109518B(Form1095C_Schema_TcsValidation(summary), reportYear, "1095-C", wahooConnection.DbInfo);
                    }

                    message.Alert("Missing EFile Form Selection");
                    break;

                case PdfFormType.AcaPdf:
                    // 1095 Verification
                    if (summary == null || summary.TransmitterControlCode == null || summary.CompanyName == null) // Test for 1095-c company
                    {
                        message.Alert("Missing Company Information check company settings.");
                        break;
                    }

                    // 1095
                    AcaPdfFormList = PdfReviewForm(await pdf.Form1094C(Form1094C_Schema_TcsValidation(summary), reportYear, "1094-C", wahooConnection.DbInfo));
                    // The list order is 1094-C, then 1095-C, then the optional instructions, which
                    // is the order the review shows.
                    AcaPdfFormList.AddRange(PdfReviewForm(await pdf.Form1095C(Form1095C_Schema_TcsValidation(summary), reportYear, "1095-C", wahooConnection.DbInfo)));

                    if (PrintInstructions == true)
                    {
                        AcaPdfFormList.AddRange(PdfReviewForm(await pdf.Form1040(Form1040_Schema_TcsValidation(summary), reportYear, "1040", wahooConnection.DbInfo, PdfFormBuilder.Publication517_Url)));
                    }

                    // Lets the UI process pending messages before the review opens.
                    WpfUtil.DoEvents();
                    LaunchAcaPdfReview = true;
                    // The PDF path returns an empty string; only e-file returns generated content.
                    return string.Empty;
            }

            return string.Empty;
        }
#endif
    }
}
