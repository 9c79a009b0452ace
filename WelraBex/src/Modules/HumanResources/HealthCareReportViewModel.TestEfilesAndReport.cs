/*
 * Builds fixed sample ACA filing data and passes it to GenerateAcaEfile, and loads or recalculates
 * the stored yearly healthcare summaries with their dependents and monthly detail rows.
 * GenerateAcaTestEfiles assembles one 1095B data set and two 1095C data sets from in-memory
 * organizations, employee records, summaries and plans. It turns each set into a transmittal
 * object with Create10945B or Create10945C, then picks which to send from SelectedForm.
 * GenerateReportAsync reads the summaries for SelectedReportYear and asks before recalculating
 * when every listed employee already has one. It then rebuilds the shared
 * _healthcareReportSummaryList with its child rows attached, while GetHealthcareReportDataTask
 * does the same load for one employee and year and Generate1095CPdfReport runs it before producing
 * a PDF.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Marshalling;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Extensions;
using Syncfusion.SfSpreadsheet.Parser.Literals;
using Syncfusion.XlsIO;
using WahooORM;

namespace WelraBex.Modules.HumanResources
{
    public partial class HealthCareReportViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// All three test cases are built on every call, even when SelectedForm selects only one of
        /// them or none. Only the selected transmittals are handed to GenerateAcaEfile, and each is
        /// sent together with customerTcc, which defaults to an empty string.
        /// </summary>
        public async Task GenerateAcaTestEfiles(string customerTcc = "")
        {
            // Starts empty so that, if the settings read below throws, the prefix added to every
            // test Address1 contributes nothing and the addresses stay as written.
            string adjustment = string.Empty; 
            StateType transmitterState;

            try
            {
                // Reads AcaTestAdjust from the USERSETTINGS section of the global settings file.
                // Its text is put in front of every test employee's Address1, so changing that
                // setting changes all test addresses without touching this method.
                var iniFile = new IniFile(GaltezaLocalFilePaths.GlobalSettingsIniFilePath);
                adjustment = iniFile.IniReadValue("USERSETTINGS", "AcaTestAdjust");
            }
            catch (Exception iniError)
            {
                // A failed read is only logged and generation continues with the empty prefix;
                // when _logger is null nothing is logged at all.
                _logger?.LogError(iniError, "There was an issue loading the ACA ini value.");
            }

            // The Boolean result is ignored; if parsing failed, transmitterState would hold the
            // default StateType value. This parsed state is used only for the 1095B employer,
            // while the issuing organization below uses StateType.DC directly.
            Enum.TryParse<StateType>("OH", out transmitterState);

            // 1095B test data **********************************************************************************
            var organization1095B = new AcaOrganization("Hidetestone",
                "000000151",
                "2277 Holly Place",
                "",
                "Washington",
                StateType.DC,
                "20022",
                "Fred",
                "Lincoln",
                "5555550001"
            );

            // Create test employer entity.
            var employer1095B = new AcaOrganization("Workshoptwo",
                "000000250",
                "1095 Cedar Lane",
                "",
                "Westerville",
                transmitterState,
                "43081",
                "",
                "",
                ""
            );

            //section emPrFile1
            var emPrFile1095B = new PrFile
            {
                EmpNbr = "T11",
                FirstName = "Vicky",
                LastName = "Willhelm",
                SSN = "000000211",
                Address1 = adjustment + "2255 Oak Avenue",
                City = "Dublin",
                State = "OH",
                ZipCode = "43016",
                IsFullTime = true
            };

            // EmpNbr must equal the EmpNbr of the matching PrFile ("T11"), because summaries and
            // employee records travel to Create10945B in separate lists and the employee number is
            // the only key they share here.
            var healthcaresummary1095B = new HealthcareReportSummary
            {
                EmpNbr = "T11",
                HealthcareReportSummaryDependentsList = [
                    new HealthcareReportSummaryDepend
                    {
                        // The first covered entry repeats the employee's own name and SSN, so the
                        // employee appears among the covered individuals next to one dependent.
                        // Only January through September are set; October to December keep their
                        // default values.
                        FullName = "Vicky Willhelm",
                        SSN = "000000211",
                        Jan = true,
                        Feb = true,
                        Mar = true,
                        Apr = true,
                        May = true,
                        Jun = true,
                        Jul = true,
                        Aug = true,
                        Sep = true,
                    },
                    new HealthcareReportSummaryDepend
                    {
                        FullName = "Fred Willhelm",
                        SSN = "000000212",
                        Jan = true,
                        Feb = true,
                        Mar = true,
                        Apr = true,
                        May = true,
                        Jun = true,
                        Jul = true,
                        Aug = true,
                        Sep = true,
                    }
                ]
            };

            // The 1095B plans set only HealthCoverageOrigin, with "A" for T11 and "D" for T12, so
            // the two employees carry different origin values.
            var emPrFileHealthCare1095B = new HealthcarePlans
            {
                HealthCoverageOrigin = "A"
            };

            // The plan is attached to the employee record, not to the summary, so it reaches
            // Create10945B only through emPrFileList1095B.
            emPrFile1095B.EmpHealthcarePlan = emPrFileHealthCare1095B;

            //section emPrFile2
            var emPrFile2095B = new PrFile
            {
                EmpNbr = "T12",
                FirstName = "Dolly",
                LastName = "Martinez",
                DateOfBirth = new DateTime(1973, 2, 6),
                Address1 = adjustment + "1313 Buckthorn Lane",
                City = "Washington",
                State = "DC",
                ZipCode = "20026",
                IsFullTime = true
            };

            // For T12 the employee record has no SSN, only DateOfBirth, and the employee's own
            // covered entry carries that same birth date instead of an SSN. Both covered entries
            // are marked for all twelve months.
            var healthcaresummary2095B = new HealthcareReportSummary
            {
                EmpNbr = "T12",
                HealthcareReportSummaryDependentsList =
                [
                    new HealthcareReportSummaryDepend
                    {
                        FullName = "Dolly Martinez",
                        DOB =  new DateTime(1973, 2, 6),
                        Jan = true,
                        Feb = true,
                        Mar = true,
                        Apr = true,
                        May = true,
                        Jun = true,
                        Jul = true,
                        Aug = true,
                        Sep = true,
                        Oct = true,
                        Nov = true,
                        Dec = true
                    },
                     new HealthcareReportSummaryDepend
                    {
                        FullName = "Edward Martinez",
                        SSN = "000000120",
                        Jan = true,
                        Feb = true,
                        Mar = true,
                        Apr = true,
                        May = true,
                        Jun = true,
                        Jul = true,
                        Aug = true,
                        Sep = true,
                        Oct = true,
                        Nov = true,
                        Dec = true
                    }
                ]
            };

            var emPrFileHealthCare2095B = new HealthcarePlans
            {
                HealthCoverageOrigin = "D"
            };

            emPrFile2095B.EmpHealthcarePlan = emPrFileHealthCare2095B;

            // Both lists hold T11 then T12, so each summary pairs with the record that has the
            // same EmpNbr.
            var healthcare1095BList = new List<HealthcareReportSummary> { healthcaresummary1095B, healthcaresummary2095B };
            var emPrFileList1095B = new List<PrFile> { emPrFile1095B, emPrFile2095B };

            // The 1095B call gets both the issuing organization and a separate employer plus the
            // string "1". The two 1095C calls below pass null for the employer and "2" and "3"
            // instead.
            var guiForm109495BTrnsmtUpstreamType1095BTransmit = Create10945B(healthcare1095BList, emPrFileList1095B, organization1095B, employer1095B, "1");

            // 1095C test data **********************************************************************************

            Enum.TryParse<StateType>("TX", out transmitterState);

            // Organization for the first 1095C case. Its state comes from the "TX" parse just
            // above, so transmitterState is reused with a new value after the 1095B employer was
            // built with it.
            var organization = new AcaOrganization("Darrtestfour",
                "000000599",
                "109 Cypress Cove",
                "",
                "Austin",
                transmitterState,
                "78755",
                "Susan",
                "Williamson",
                "5551234567"
            );
            // The flags and per-month figures are set after construction because the
            // AcaOrganization constructor takes only name, identifier, address and contact fields.
            organization.IsAuthoritativeTransmit = true;

            organization.IsAggregatedAleMember = false;
            // A fixed figure of 322; it is not derived from the two employees supplied in
            // emPrFileList below.
            organization.TotalNum1095C = 322;
            organization.IsQualifyingOfferMethod = true;

            // Each per-month array has twelve entries indexed from zero, with January at index 0
            // and December at index 11 as the trailing comments mark. Every month is true here.
            organization.IsMonthlyMecOffer = new bool[]
            {
                true, // jan
                true, // feb
                true, // mar
                true, // apr
                true, // may
                true, // jun
                true, // jul
                true, // aug
                true, // sep
                true, // oct
                true, // nov
                true  // dec
            };

            // The full-time count steps from 316 for January–May to 318 for June–December. The
            // total count below moves the other way, from 335 to 333, so June, for example, reads
            // 318 full-time out of 333.
            organization.NumFulltimeEmployees = new int[]
            {
                316, // jan
                316, // feb
                316, // mar
                316, // apr
                316, // may
                318, // jun
                318, // jul
                318, // aug
                318, // sep
                318, // oct
                318, // nov
                318  // dec
            };

            organization.NumEmployees = new int[]
            {
               335, // jan
               335, // feb
               335, // mar
               335, // apr
               335, // may
               333, // jun
               333, // jul
               333, // aug
               333, // sep
               333, // oct
               333, // nov
               333  // dec
            };

            // A list of named tuples whose items are called Field55 and Field57. The single entry
            // pairs a subsidiary name with a nine-digit identifier.
            organization.OtherAleMembersList = new List<(string Field55, string Field57)>
            {
                ("Darrtestfour Subsidiary One", "000000600")
            };

            //section emPrFile1
            var emPrFile1 = new PrFile
            {
                EmpNbr = "T21",
                FirstName = "Odette",
                LastName = "Davidson",
                SSN = "000000533",
                Address1 = adjustment + "2993 Spruce Lane",
                City = "Fort Collins",
                State = "CO",
                ZipCode = "80522",
                IsFullTime = true
            };

            // Four covered individuals for T21, including the employee with the same SSN as the
            // record. Three are identified by SSN and one only by birth date, and all twelve
            // months are true for each.
            var healthcaresummary1 = new HealthcareReportSummary
            {
                EmpNbr = "T21",
                HealthcareReportSummaryDependentsList = new ObservableCollection<HealthcareReportSummaryDepend>
                {
                    new HealthcareReportSummaryDepend
                    {
                       FullName = "Mindy Davidson",
                       SSN = "000000534",
                       Jan = true,
                       Feb = true,
                       Mar = true,
                       Apr = true,
                       May = true,
                       Jun = true,
                       Jul = true,
                       Aug = true,
                       Sep = true,
                       Oct = true,
                       Nov = true,
                       Dec = true,
                    },
                    new HealthcareReportSummaryDepend
                    {
                       FullName = "Nicolas Davidson",
                       SSN = "000000535",
                       Jan = true,
                       Feb = true,
                       Mar = true,
                       Apr = true,
                       May = true,
                       Jun = true,
                       Jul = true,
                       Aug = true,
                       Sep = true,
                       Oct = true,
                       Nov = true,
                       Dec = true,
                    },
                    new HealthcareReportSummaryDepend
                    {
                       FullName = "Odette Davidson",
                       SSN = "000000533",
                       Jan = true,
                       Feb = true,
                       Mar = true,
                       Apr = true,
                       May = true,
                       Jun = true,
                       Jul = true,
                       Aug = true,
                       Sep = true,
                       Oct = true,
                       Nov = true,
                       Dec = true,
                    },
                    new HealthcareReportSummaryDepend
                    {
                       FullName = "Peter Davidson",
                       DOB = new DateTime(1972, 2, 6),
                       Jan = true,
                       Feb = true,
                       Mar = true,
                       Apr = true,
                       May = true,
                       Jun = true,
                       Jul = true,
                       Aug = true,
                       Sep = true,
                       Oct = true,
                       Nov = true,
                       Dec = true,
                    }
                },
                HealthcareReportSummaryMonthlyDetailList = new ObservableCollection<HealthcareReportSummaryMonthlyDetail>
                {
                    new HealthcareReportSummaryMonthlyDetail
                    {
                        // Only one monthly detail row is supplied, with MonthCode "yr" in place of
                        // a month name. It carries code "1A" and leaves MonthlyShareAmt unset.
                        MonthCode = "yr",
                        Code = "1A"
                    }
                }
            };

            // PlanStartMonth is a two-digit string, "01" here. Both plans of this case set
            // SelfInsured, which the third case leaves unset.
            var emPrFileHealthCare1 = new HealthcarePlans
            {
                PlanStartMonth = "01",
                SelfInsured = true
            };

            emPrFile1.EmpHealthcarePlan = emPrFileHealthCare1;

            //section emPrFile2
            var emPrFile2 = new PrFile
            {
                EmpNbr = "T22",
                FirstName = "Rose",
                LastName = "Davichi",
                SSN = "000000577",
                Address1 = adjustment + "847 Walnut Avenue",
                City = "Roy",
                State = "NM",
                ZipCode = "87743",
                IsFullTime = true
            };

            // T22 pairs the employee, covered all year, with a dependent born in June whose months
            // are false for January–May and true from June onward, so that coverage begins in the
            // birth month.
            var healthcaresummary2 = new HealthcareReportSummary
            {
                EmpNbr = "T22",
                HealthcareReportSummaryDependentsList =
                [
                    new HealthcareReportSummaryDepend
                    {
                        FullName = "Rose Davichi",
                        SSN = "000000577",
                        Jan = true,
                        Feb = true,
                        Mar = true,
                        Apr = true,
                        May = true,
                        Jun = true,
                        Jul = true,
                        Aug = true,
                        Sep = true,
                        Oct = true,
                        Nov = true,
                        Dec = true,
                    },
                    new HealthcareReportSummaryDepend
                    {
                        FullName = "Erica Davichi",
                        DOB = new DateTime(2025, 6, 5),
                        Jan = false,
                        Feb = false,
                        Mar = false,
                        Apr = false,
                        May = false,
                        Jun = true,
                        Jul = true,
                        Aug = true,
                        Sep = true,
                        Oct = true,
                        Nov = true,
                        Dec = true,
                    }
                ],
                HealthcareReportSummaryMonthlyDetailList = new ObservableCollection<HealthcareReportSummaryMonthlyDetail>
                {
                   new HealthcareReportSummaryMonthlyDetail
                   {
                       // This row adds MonthlyShareAmt 1900 to its code, while T21's row has no
                       // amount.
                       MonthCode = "yr",
                       Code = "1E",
                       MonthlyShareAmt = 1900
                   }
                }
            };
            var emPrFileHealthCare2 = new HealthcarePlans
            {
                PlanStartMonth = "01",
                SelfInsured = true
            };

            emPrFile2.EmpHealthcarePlan = emPrFileHealthCare2;


            // Summaries and records again follow the same order, T21 then T22.
            var healthcarelist = new List<HealthcareReportSummary> { healthcaresummary1, healthcaresummary2 };
            var emPrFileList = new List<PrFile> { emPrFile1, emPrFile2 };

            // Passes null for the employer argument, unlike the 1095B call, so only the
            // organization describes the filer in this case.
            var guiForm109495CTransmittalUpstreamType1095CTransmit = Create10945C(healthcarelist, emPrFileList, organization, null, "2");

            // Parses "TX" again, the value transmitterState already holds, so the third
            // organization gets the same state as the second.
            Enum.TryParse<StateType>("TX", out transmitterState);

            // The third organization shares its street, city, ZIP and phone with the second but
            // has its own name, identifier and contact. IsQualifyingOfferMethod and
            // OtherAleMembersList are not set on it.
            var organization3 = new AcaOrganization("Carrtestfive",
                "000000710",
                "109 Cypress Cove",
                "",
                "Austin",
                transmitterState,
                "78755",
                "Carla",
                "Hayes",
                "5551234567"
            );
            organization3.IsAuthoritativeTransmit = true;

            organization3.IsAggregatedAleMember = false;
            // TotalNum1095C of 103 equals the NumEmployees figure for every month below, while the
            // full-time count stays at 90 all year.
            organization3.TotalNum1095C = 103;

            organization3.IsMonthlyMecOffer = new bool[]
            {
                true, // jan
                true, // feb
                true, // mar
                true, // apr
                true, // may
                true, // jun
                true, // jul
                true, // aug
                true, // sep
                true, // oct
                true, // nov
                true  // dec
            };

            organization3.NumFulltimeEmployees = new int[]
            {
                90, // jan
                90, // feb
                90, // mar
                90, // apr
                90, // may
                90, // jun
                90, // jul
                90, // aug
                90, // sep
                90, // oct
                90, // nov
                90  // dec
            };

            organization3.NumEmployees = new int[]
            {
               103, // jan
               103, // feb
               103, // mar
               103, // apr
               103, // may
               103, // jun
               103, // jul
               103, // aug
               103, // sep
               103, // oct
               103, // nov
               103  // dec
            };

            //section emPrFile1
            var emPrFile31095C = new PrFile
            {
                EmpNbr = "T31",
                FirstName = "Scarlett",
                LastName = "Camen",
                SSN = "000000701",
                DateOfBirth = new DateTime(SelectedReportYear - 28, 1, 1),
                Address1 = adjustment + "420 Falcon Lane",
                City = "San Juan Capistrano",
                State = "CA",
                ZipCode = "92693",
                IsFullTime = true
            };

            // The matching record T31 gets its birth date from SelectedReportYear − 28, on the
            // first day of that year, so the employee is 28 throughout the report year. DateTime
            // throws ArgumentOutOfRangeException if SelectedReportYear is 28 or lower. The
            // dependents list is an empty collection rather than null, so anything iterating it
            // finds no covered individuals.
            var healthcaresummary31095C = new HealthcareReportSummary
            {
                EmpNbr = "T31",
                HealthcareReportSummaryDependentsList = new ObservableCollection<HealthcareReportSummaryDepend>(),
                HealthcareReportSummaryMonthlyDetailList = new ObservableCollection<HealthcareReportSummaryMonthlyDetail>
                    {
                        new HealthcareReportSummaryMonthlyDetail
                        {
                            // The only detail row has code "1L", MonthlyShareAmt 115 and SHCode
                            // "2C". It is the only row in this method that sets SHCode.
                            MonthCode = "yr",
                            Code = "1L",
                            MonthlyShareAmt = 115,
                            SHCode = "2C"
                        }
                    }
            };

            // No SelfInsured flag is set here, unlike both plans of the previous 1095C case.
            var emPrFileHealthCare31095C = new HealthcarePlans
            {
                PlanStartMonth = "01"
            };

            emPrFile31095C.EmpHealthcarePlan = emPrFileHealthCare31095C;

            var healthcarelist3 = new List<HealthcareReportSummary> { healthcaresummary31095C };
            var emPrFileList31095C = new List<PrFile> { emPrFile31095C };


            // This third case is sent for SelectedForm -2 and also, after the first 1095C case,
            // for the 1094C selection.
            var guiForm109495CTransmittalUpstreamType1095CTransmitTestCase3 = Create10945C(healthcarelist3 , emPrFileList31095C, organization3, null, "3");


            // generate Test e-files

            if (SelectedForm == -1)
            {
                // SelectedForm -1 sends only the 1095B case. This if stands apart from the chain
                // below, and that chain starts at -2, so its branches run only when SelectedForm
                // equals -2 or one of the ReportingFormType values compared there.
                GenerateAcaEfile(customerTcc, guiForm109495BTrnsmtUpstreamType1095BTransmit, null);
            }

            if (SelectedForm == -2)
            {
                // Sends only the third case, not the first 1095C case.
                GenerateAcaEfile(customerTcc, null, guiForm109495CTransmittalUpstreamType1095CTransmitTestCase3);
            }

            // for SelectedForm of 4 or 5 simple call the method with the Tcc responsible for uploading the matching
            // efiles

            else if (SelectedForm == ReportingFormType.Form1095B)
            {
                // Sends the same 1095B transmittal as the -1 branch.
                GenerateAcaEfile(customerTcc, guiForm109495BTrnsmtUpstreamType1095BTransmit, null);
            }

            else if (SelectedForm == ReportingFormType.Form1094C_FormatEcoveredIndividuals)
            {
               // Sends both 1095C cases in turn, first case then third, with a one-second pause
               // between the calls. That pause is the method's only await, so for every other
               // SelectedForm value the method finishes without yielding.
               GenerateAcaEfile(customerTcc, null, guiForm109495CTransmittalUpstreamType1095CTransmit);
               await Task.Delay(1000);
               GenerateAcaEfile(customerTcc, null, guiForm109495CTransmittalUpstreamType1095CTransmitTestCase3);
            }
        }

        /// <summary>
        /// Recalculates the ACA summaries for SelectedReportYear when needed, then reloads them
        /// into _healthcareReportSummaryList with their dependents and monthly details attached.
        /// Recalculation runs without asking when at least one employee in empList has no summary
        /// row for the year; when all do, the user decides. Any exception is logged and shown, and
        /// the busy indicator is cleared on both paths.
        /// </summary>
        public async Task GenerateReportAsync(List<PrFile> empList)
        {
            try
            {
                ShowBusy("Generating ACA Data");

                // see if any healcareReportSummary records exist for the current year
                // if they do, ask if we should recalc
                _healthcareReportSummaryList = new WahooTable<HealthcareReportSummary>();
                WahooTableConfiguration<HealthcareReportSummary>(_healthcareReportSummaryList);
                // Change notifications are off while rows are read so the load does not raise one
                // per row, and they are turned back on afterwards.
                _healthcareReportSummaryList.Rows.SuppressChangeNotifications = true;
                await _healthcareReportSummaryList.PrepareWahooQueryAndReadResults($"select * from HealthcareReportSummary where RptYear = {SelectedReportYear}");
                _healthcareReportSummaryList.Rows.SuppressChangeNotifications = false;

                // Starts true and is cleared once any employee lacks a summary row, matching
                // EmpNbr without regard to case. For example, with rows for T11 and T12 and an
                // empList of T11, t12 and T13, only T13 lacks a row, so there is no prompt and
                // recalculation runs. With an empty empList the loop never runs and the prompt
                // appears.
                bool showWarning = true;
                foreach (var emp in empList)
                {
                    if (!_healthcareReportSummaryList.Rows.Any(an => string.Equals(an.EmpNbr, emp.EmpNbr, StringComparison.OrdinalIgnoreCase)))
                    {
                        showWarning = false;
                    }
                }

                if (showWarning)
                {
                    var question = $"The {SelectedReportYear} ACA data has already been calculated. Do you want to recalculate the {SelectedReportYear} ACA data with the current values?";
                    // Choosing No skips CalculateReport; the existing rows are still reloaded
                    // below.
                    var result = WpfMessageBox.Show(WpfWindow, question, "ACA Data Calculation Settings", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.None);
                    if (result.Equals(MessageBoxResult.Yes))
                    {
                        await CalculateReport(WahooConnection, empList);
                    }
                }
                else
                {
                    await CalculateReport(WahooConnection, empList);
                }

                // Reads the summaries again after any recalculation, replacing the table read
                // above so the shared field reflects what CalculateReport stored.
                _healthcareReportSummaryList = new WahooTable<HealthcareReportSummary>();
                WahooTableConfiguration<HealthcareReportSummary>(_healthcareReportSummaryList);
                _healthcareReportSummaryList.Rows.SuppressChangeNotifications = true;
                await _healthcareReportSummaryList.PrepareWahooQueryAndReadResults($"select * from HealthcareReportSummary where RptYear = {SelectedReportYear}");
                _healthcareReportSummaryList.Rows.SuppressChangeNotifications = false;

                WahooTable<HealthcareReportSummaryDepend> hrsDependents = new WahooTable<HealthcareReportSummaryDepend>();
                WahooTableConfiguration<HealthcareReportSummaryDepend>(hrsDependents);
                hrsDependents.Rows.SuppressChangeNotifications = true;
                // Dependents and monthly details are read without a year filter, so rows for every
                // year are loaded and then matched to this year's summaries in memory.
                await hrsDependents.PrepareWahooQueryAndReadResults("SELECT * FROM HealthcareReportSummaryDepend");
                hrsDependents.Rows.SuppressChangeNotifications = false;

                WahooTable<HealthcareReportSummaryMonthlyDetail> hrsMonthlyDetail = new WahooTable<HealthcareReportSummaryMonthlyDetail>();
                WahooTableConfiguration<HealthcareReportSummaryMonthlyDetail>(hrsMonthlyDetail);
                hrsMonthlyDetail.Rows.SuppressChangeNotifications = true;
                await hrsMonthlyDetail.PrepareWahooQueryAndReadResults("SELECT * FROM HealthcareReportSummaryMonthlyDetail");
                hrsMonthlyDetail.Rows.SuppressChangeNotifications = false;

                // Attaches child rows by key: dependents by HealthcareSummaryId and monthly
                // details by HRSSummaryId, each compared with SummaryId. A summary with no
                // matching rows gets an empty collection in place of its previous list.
                foreach (var hrs in _healthcareReportSummaryList.Rows)
                {
                    hrs.HealthcareReportSummaryDependentsList = hrsDependents.Rows
                        .Where(wh => wh.HealthcareSummaryId == hrs.SummaryId)
                        .ToObservableCollection<HealthcareReportSummaryDepend>();

                    hrs.HealthcareReportSummaryMonthlyDetailList = hrsMonthlyDetail.Rows
                        .Where(wh => wh.HRSSummaryId == hrs.SummaryId)
                        .ToObservableCollection<HealthcareReportSummaryMonthlyDetail>();
                }

                HideBusy(false);
            }
            catch (Exception errMsg)
            {
                // Passes true on the error path and false on success; the error dialog also
                // receives the exception object.
                HideBusy(true);

                _logger?.LogError(errMsg, "There was an issue generating the ACA data.");
                WpfMessageBox.Show(WpfWindow, "There was an issue generating the ACA data.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, errMsg);
            }
        }

        /// <summary>
        /// Loads one employee's summary for a year together with its dependents and monthly detail
        /// rows, filtering the child reads in SQL by SummaryId rather than in memory. It throws
        /// ArgumentNullException when no summary row exists; if several match, only the first one
        /// read is used.
        /// </summary>
        private async Task<HealthcareReportSummary> GetHealthcareReportDataTask(int reportYear, string employeeNumber, ISqlInterfaceCalls wahooConnection)
        {
            WahooTable<HealthcareReportSummary> healthcaresummarytable = new WahooTable<HealthcareReportSummary>();
            WahooTableConfiguration<HealthcareReportSummary>(healthcaresummarytable);
            healthcaresummarytable.Rows.SuppressChangeNotifications = true;
            // Single quotes in the employee number are doubled before it goes into the SQL
            // literal, so A'1 becomes empnbr='A''1'. A null employee number makes the ?. yield
            // null, which concatenates as nothing and gives empnbr=''.
            await healthcaresummarytable.PrepareWahooQueryAndReadResults("select * from healthcarereportsummary where RptYear=" + reportYear + " and empnbr='" + employeeNumber?.Replace("'", "''") + "'");
            healthcaresummarytable.Rows.SuppressChangeNotifications = false;
            var healthcaresummary = healthcaresummarytable.Rows.FirstOrDefault();
            if (healthcaresummary == null)
            {
                throw new ArgumentNullException(nameof(healthcaresummary), "A healthcare report summary record for employee " + employeeNumber + " and year " + reportYear + " was not found.");
            }

            WahooTable<HealthcareReportSummaryDepend> hrsDependents = new WahooTable<HealthcareReportSummaryDepend>();
            WahooTableConfiguration<HealthcareReportSummaryDepend>(hrsDependents);
            hrsDependents.Rows.SuppressChangeNotifications = true;
            // The child reads use the SummaryId of the found row, so they run only after the null
            // check has passed.
            await hrsDependents.PrepareWahooQueryAndReadResults("select * from HealthcareReportSummaryDepend where healthcaresummaryid=" + healthcaresummary.SummaryId);
            hrsDependents.Rows.SuppressChangeNotifications = false;
            healthcaresummary.HealthcareReportSummaryDependentsList = hrsDependents.Rows.ToObservableCollection<HealthcareReportSummaryDepend>();

            WahooTable<HealthcareReportSummaryMonthlyDetail> hrsMonthlyDetail = new WahooTable<HealthcareReportSummaryMonthlyDetail>();
            WahooTableConfiguration<HealthcareReportSummaryMonthlyDetail>(hrsMonthlyDetail);
            hrsMonthlyDetail.Rows.SuppressChangeNotifications = true;
            await hrsMonthlyDetail.PrepareWahooQueryAndReadResults("select * from HealthcareReportSummaryMonthlyDetail where HRSSummaryId=" + healthcaresummary.SummaryId);
            hrsMonthlyDetail.Rows.SuppressChangeNotifications = false;
            healthcaresummary.HealthcareReportSummaryMonthlyDetailList = hrsMonthlyDetail.Rows.ToObservableCollection<HealthcareReportSummaryMonthlyDetail>();

            return healthcaresummary;
        }

        /// <summary>
        /// Returns the string from GeneratePdfFile for the given employee, form type and year. The
        /// summary load runs first, so a missing summary throws from GetHealthcareReportDataTask
        /// before any PDF is generated, and that exception is not caught here.
        /// </summary>
        private async Task<string> Generate1095CPdfReport(PrFile emPrFile, ISqlInterfaceCalls wahooConnection, PdfFormType formType, int reportYear)
        {
            // Waits 100 milliseconds before any work. result starts empty and is replaced when
            // GeneratePdfFile returns.
            await Task.Delay(100);
            string result = string.Empty;

            // get healthcarereportsummary data
            var healthcaresummary = await GetHealthcareReportDataTask(reportYear, emPrFile.EmpNbr, wahooConnection);
            var plandata = emPrFile.EmpHealthcarePlan;
            var dependList = healthcaresummary.HealthcareReportSummaryDependentsList.OrderBy(or => or.FullName).ToList();

            // The 1095-C mapper (GeneratePdfFile) reads the employee's summary itself.
            result = await GeneratePdfFile(reportYear, emPrFile, wahooConnection, formType);

            return result;
        }
    }
}
