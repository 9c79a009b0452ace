/*
 * Turns the selected W-2 rows into an electronic W-2 text file, and saves or discards edits to the
 * W-2 record being viewed. The file command checks its inputs and asks for a destination before
 * any data is gathered. It then computes W-3 employer totals and builds one submitter record and
 * one employer record, with an employee record for each selected W-2 in SSN order. Totals and a
 * final record count are filled in before the text is generated and written. The save and back
 * commands share CurrentItem and CalculatedW2RecordsTable, and the overtime helper refills a
 * shared table field on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using WelraBex.Common;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Common;
using WahooORM;
using BlackBoxEmail;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Payroll
{
    public partial class W2FormsViewModel : GaltezaBaseViewModel
    {
        #region Commands

        /// <summary>
        /// Every early return happens before the save dialog or any data access, so a failed check
        /// leaves nothing written. Errors after that point are caught, logged and shown rather than
        /// thrown to the command.
        /// </summary>
        [RelayCommand]
        public async Task CreateW2ElectronicFileAsync()
        {
            try
            {
                if (!SelectedEmployees.Any())
                {
                    WpfMessageBox.Show(WpfWindow, "Please select one or more employees to include in the W2 electronic file.", "No Employees Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (string.IsNullOrEmpty(SsaUserId))
                {
                    WpfMessageBox.Show(WpfWindow, "Please enter the user id provided to you by the Social Security Administration before creating the W2 electronic file.", "SSA user id blank", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // The PIN is optional. When it is null, both checks are skipped and the employer
                // record later carries a null EmployerPin.
                if (SsaEmployerPin != null)
                {
                    string pinDigits = SsaEmployerPin.Value.ToString("D6");
                    // A short number is padded with leading zeros; a negative or longer one fails
                    // here, so the PIN must format to exactly six digit characters.
                    if (pinDigits.Length != 6 || pinDigits.Any(a => !char.IsDigit(a)))
                    {
                        WpfMessageBox.Show(WpfWindow, "The Employer PIN must be exactly six digits.", "Employer PIN Not Six Digits", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // The PIN's checksum must be a multiple of ten. A PIN that passes the
                    // six-digit test but fails this one is rejected with a different message, so
                    // the user can tell a mistyped PIN from one of the wrong length.
                    if (SsaEmployerPin.Value.GetCheckSum() % 10 != 0)
                    {
                        WpfMessageBox.Show(WpfWindow, "The Employer PIN is invalid. Ensure the PIN has been entered correctly and try again.", "Employer PIN Invalid", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
                // The suggested file name comes from the chosen year, so 2024 gives "2024
                // EFW2.txt". The two filters let the user keep the .txt extension or pick any
                // other.
                SaveFileDialog saveW2FileDialog = new SaveFileDialog { Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*", FileName = SelectedW2YearToCalculate.ToString() + " EFW2.txt", ClientGuid = FileDialogGuids.W2Forms };
                bool? outerResult = saveW2FileDialog.ShowDialog();
                // ShowDialog returns a nullable bool, and a null result is treated the same as
                // Cancel, so only an explicit true goes on to build the file.
                bool result = (outerResult != null) && (bool)outerResult;
                if (!result)
                {
                    return;
                }
                // Only the Year of this date is used, as the employer record's TaxYear.
                DateTime w2EndDate = new DateTime(SelectedW2YearToCalculate, 12, 31);
                // The selection is cast to PRW2, and an item of another type throws, which lands
                // in the outer catch. Sorting by SSN fixes the order in which employee records are
                // written.
                var selectedW2DataList = SelectedEmployees.Cast<PRW2>().OrderBy(ee => ee.SSN).ToWahooObservableCollection();
                // The W-3 figures are computed from the whole selection. They supply the
                // employer's contact and address fields and most of the money totals set after the
                // employee loop.
                var w3Data = await CalculateW3RecordAsync(SelectedEmployees);
                // Each missing employer field appends its name and a trailing space. For example,
                // a blank contact name and a blank email give "contact name contact email address
                // ", and the message then lists every gap at once instead of stopping at the
                // first.
                string informationIssue = string.Empty;
                if (string.IsNullOrEmpty(w3Data.EmployersContactPerson))
                {
                    informationIssue = "contact name ";
                }
                if (string.IsNullOrEmpty(w3Data.EmployersEmailAddress))
                {
                    informationIssue += "contact email address ";
                }
                if (string.IsNullOrEmpty(w3Data.EmployersTelephoneNumber))
                {
                    informationIssue += "contact telephone number ";
                }
                if (string.IsNullOrEmpty(w3Data.EmployersName))
                {
                    informationIssue += "employer name ";
                }
                if (string.IsNullOrEmpty(w3Data.EmployerAddr1))
                {
                    informationIssue += "employer address ";
                }
                if (!string.IsNullOrEmpty(informationIssue))
                {
                    HideBusy(true);
                    WpfMessageBox.Show(WpfWindow, $" The follow information for the employer record was not found: {informationIssue}. {Environment.NewLine} Make sure those fields are not blank.", "Employer Record Missing Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // The EIN and phone numbers go through Convert.ToInt64 after FixSsn or FixPhone.
                // Text that does not reduce to a number throws here and is reported by the outer
                // catch. A fax that reduces to an empty string is sent as 1 instead of being
                // converted.
                W2ElectronicFile electronicW2File = new W2ElectronicFile
                {
                    SubmitterRaRecord =
                    {
                        SubmitterEmployerIdentification = Convert.ToInt64(w3Data.EmployerIdentificationNumber.FixSsn()),
                        SubmitterCity = w3Data.EmployerCity,
                        SubmitterName = w3Data.EmployersName,
                        CompanyName = w3Data.EmployersName,
                        City = w3Data.EmployerCity,
                        ContactName = w3Data.EmployersContactPerson,
                        ContactEmailInternet = w3Data.EmployersEmailAddress,
                        ContactFax = (string.IsNullOrEmpty(w3Data.EmployersFaxNumber.FixPhone()))?1: Convert.ToInt64(w3Data.EmployersFaxNumber.FixPhone()),
                        ContactPhoneNumber = Convert.ToInt64(w3Data.EmployersTelephoneNumber.FixPhone()),
                        PreparerCode = RaRecord.PreparerCodeEnum.L,                        
                        SubmitterStateAbbreviation = w3Data.StateCode?.ToUpper(),
                        SubmitterLocationAddress = w3Data.EmployerAddr2,
                        SubmitterDeliveryAddress = w3Data.EmployerAddr1,
                        SubmitterZipCode = w3Data.EmployerZip,
                        SubmitterZipCodeExtension = w3Data.EmployerZip,
                        UserIdentification = SsaUserId,
                        SoftwareVendorCode = 1233,
                        ResubIndicator = false,
                        SoftwareCode = RaRecord.SoftwareCodeEnum.SoftwareWasDevelopedInHouse_Used3rdPartySoftwarePackage,
                        LocationAddress = w3Data.EmployerAddr2,
                        DeliveryAddress = w3Data.EmployerAddr1,
                        StateAbbreviation = w3Data.StateCode,
                        ZipCode = w3Data.EmployerZip,
                        ZipCodeExtension = w3Data.EmployerZip
                    }
                };
                // The employer record takes its state from EmployerState, while the submitter
                // record above uses StateCode. A fax that formats to "1" is written as empty here.
                var employerRecord = new ReRecord
                {
                    EmployerName = w3Data.EmployersName,
                    City = w3Data.EmployerCity,
                    StateAbbreviation = w3Data.EmployerState?.ToUpper(),
                    TaxJurisdictionCode = ReRecord.TaxJurisdictionCodeEnum.NotApplicable,
                    LocationAddress = w3Data.EmployerAddr2,
                    DeliveryAddress = w3Data.EmployerAddr1,
                    TaxYear = w2EndDate.Year,
                    EmployerAgentIdentificationNumber = Convert.ToInt64(w3Data.EmployerIdentificationNumber.FixSsn()),
                    ZipCode = w3Data.EmployerZip,
                    ZipCodeExtension = w3Data.EmployerZip,
                    KindOfEmployer = w3Data.KindOfEmployer,
                    EmploymentCode = SelectedEmploymentCode,
                    ThirdPartySickPayIndicator = w3Data.ThirdPartySick,
                    EmployerContactName = w3Data.EmployersContactPerson,
                    EmployerContactPhoneNumber = w3Data.EmployersTelephoneNumber.FixPhone(),
                    EmployerContactFaxNumber = string.Equals(w3Data.EmployersFaxNumber.FixPhone(), "1") ? string.Empty : w3Data.EmployersFaxNumber.FixPhone(),
                    EmployerContactEmailInternetAddress = w3Data.EmployersEmailAddress,
                    EmployerPin = SsaEmployerPin
                };
                // This inner try gives failures while building employee records their own log
                // entry and message, and it returns before the totals are computed or the file is
                // written. One bad employee aborts the whole file.
                try
                {
                    foreach (var ee in selectedW2DataList)
                    {
                        // ee.State.ToUpper() throws when the state is null, and that failure is
                        // reported by the catch just below. The three nullable indicators default
                        // to false.
                        var empRecord = new RwRecord
                        {
                            EmployeeFirstName = ee.FirstName,
                            EmployeeLastName = ee.LastName,
                            EmployeeMiddleNameOrInitial = ee.MI,
                            SocialSecurityNumber = ee.SSN.FixSsn(),
                            LocationAddress = ee.Addr2,
                            DeliveryAddress = ee.Addr1,
                            City = ee.City,
                            StateAbbreviation = ee.State.ToUpper(),
                            ZipCode = ee.Zip,
                            ZipCodeExtension = ee.Zip,
                            WagesTipsAndOtherCompensation = ee.WagesTipsOther,
                            FederalIncomeTaxWithheld = ee.FIT,
                            SocialSecurityWages = ee.SocSecWages,
                            SocialSecurityTaxWithheld = ee.SocSecWithheld,
                            MedicareWagesAndTips = ee.MedicareWages,
                            MedicareTaxWithheld = ee.MedicareWithheld,
                            SocialSecurityTips = ee.SocSecTips,
                            DependentCareBenefits = ee.DependentCareBene,
                            StatutoryEmployeeIndicator = ee.StatutoryEmp.GetValueOrDefault(),
                            RetirementPlanIndicator = ee.RetirementPlan.GetValueOrDefault(),
                            ThirdPartySickPayIndicator = ee.ThirdParySickPay.GetValueOrDefault(),
                            PrimaryTreasuryTippedOccupationCode = ee.Ttoc,
                            SecondaryTreasuryTippedOccupationCode = ee.Ttoc2
                        };
                        // Each Box 12 slot gets its own call, which receives the record by ref.
                        // Any amounts these calls set on the record are picked up by the per-field
                        // sums after the loop, so these calls must come before those sums.
                        Box12Data(ref empRecord, ee.Box12ACode, ee.Box12AAmt.GetValueOrDefault());
                        Box12Data(ref empRecord, ee.Box12BCode, ee.Box12BAmt.GetValueOrDefault());
                        Box12Data(ref empRecord, ee.Box12CCode, ee.Box12CAmt.GetValueOrDefault());
                        Box12Data(ref empRecord, ee.Box12DCode, ee.Box12DAmt.GetValueOrDefault());
                        Box12Data(ref empRecord, ee.Box12ECode, ee.Box12EAmt.GetValueOrDefault());
                        Box12Data(ref empRecord, ee.Box12FCode, ee.Box12FAmt.GetValueOrDefault());
                        // The last argument is true for the three state slots, which pass the
                        // employer's state ID. It is false for the three local slots, which pass
                        // an empty ID and the locality name in place of a state code.
                        DoStateAndLocal(ref empRecord, ee.State1Code, ee.State1WagesTips.GetValueOrDefault(), ee.EmployeerStateID1, ee.State1IncomeTax.GetValueOrDefault(), true);
                        DoStateAndLocal(ref empRecord, ee.State2Code, ee.State2WagesTips.GetValueOrDefault(), ee.EmployeerStateID2, ee.State2IncomeTax.GetValueOrDefault(), true);
                        DoStateAndLocal(ref empRecord, ee.State3Code, ee.State3WagesTips.GetValueOrDefault(), ee.EmployeerStateID3, ee.State3IncomeTax.GetValueOrDefault(), true);
                        DoStateAndLocal(ref empRecord, ee.Local1Name, ee.Local1WagesTips.GetValueOrDefault(), string.Empty, ee.Local1IncomeTax.GetValueOrDefault(), false);
                        DoStateAndLocal(ref empRecord, ee.Local2Name, ee.Local2WagesTips.GetValueOrDefault(), string.Empty, ee.Local2IncomeTax.GetValueOrDefault(), false);
                        DoStateAndLocal(ref empRecord, ee.Local3Name, ee.Local3WagesTips.GetValueOrDefault(), string.Empty, ee.Local3IncomeTaX.GetValueOrDefault(), false);
                        // A record is added only after every Box 12, state and local call has run,
                        // so the list never holds a half-filled employee.
                        employerRecord.EmployeeRwRecords.Add(empRecord);
                    }
                }
                catch (Exception ex)
                {
                    HideBusy(true);
                    _logger?.LogError(ex, "There was an issue setting employee records.");
                    WpfMessageBox.Show(
                        WpfWindow,
                        "There was an issue setting employee records. Please try again.",
                        "Load Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        ex);
                    return;
                }
                // The record count follows the employees actually added.
                employerRecord.TotalRecord.NumberOfRwRecords = employerRecord.EmployeeRwRecords.Count;
                // The core wage and tax totals come from the W-3 calculation rather than from
                // summing the employee records. The code-specific totals further down are summed
                // from the records.
                employerRecord.TotalRecord.WagesTipsAndOtherCompensation = w3Data.WagesTipsOther;
                employerRecord.TotalRecord.FederalIncomeTaxWithheld = w3Data.FederalIncomeTax;
                employerRecord.TotalRecord.SocialSecurityWages = w3Data.SocialSecurityWages;
                employerRecord.TotalRecord.SocialSecurityTaxWithheld = w3Data.SocialSecurityTax;
                employerRecord.TotalRecord.MedicareWagesAndTips = w3Data.MedicareWages;
                employerRecord.TotalRecord.MedicareTaxWithheld = w3Data.MedicareTax;
                employerRecord.TotalRecord.SocialSecurityTips = w3Data.SocialSecurityTips;
                employerRecord.TotalRecord.DependentCareBenefits = w3Data.DependentCareBenefits;
                // Each Sum runs over the employee records just built. With two employees holding
                // 401(k) deferrals of 1000 and 2500, this total is 3500.
                employerRecord.TotalRecord.DeferredCompensationContributionsToSection401K = employerRecord.EmployeeRwRecords.Sum(sm => sm.DeferredCompensationContributionsToSection401K);
                employerRecord.TotalRecord.DeferredCompensationContributionsToSection403B = employerRecord.EmployeeRwRecords.Sum(sm => sm.DeferredCompensationContributionsToSection403B);
                employerRecord.TotalRecord.DeferredCompensationContributionsToSection408K = employerRecord.EmployeeRwRecords.Sum(sm => sm.DeferredCompensationContributionsToSection408K);
                employerRecord.TotalRecord.DeferredCompensationContributionsToSection457B = employerRecord.EmployeeRwRecords.Sum(sm => sm.DeferredCompensationContributionsToSection457B);
                employerRecord.TotalRecord.DeferredCompensationContributionsToSection501C = employerRecord.EmployeeRwRecords.Sum(sm => sm.DeferredCompensationContributionsToSection501C);
                employerRecord.TotalRecord.NonqualifiedPlanSection457DistributionsOrContributions = employerRecord.EmployeeRwRecords.Sum(sm => sm.NonqualifiedPlanSection457DistributionsOrContributions);
                employerRecord.TotalRecord.EmployerContributionsToHealthSavingsAccount = employerRecord.EmployeeRwRecords.Sum(sm => sm.EmployerContributionsToHealthSavingsAccount);
                employerRecord.TotalRecord.NonqualifiedPlanNotSection457DistributionsOrContributions = employerRecord.EmployeeRwRecords.Sum(sm => sm.NonqualifiedPlanNotSection457DistributionsOrContributions);
                employerRecord.TotalRecord.NontaxableCombatPay = employerRecord.EmployeeRwRecords.Sum(sm => sm.NontaxableCombatPay);
                employerRecord.TotalRecord.CostOfEmployerSponsoredHealthCoverage = employerRecord.EmployeeRwRecords.Sum(sm => sm.CostOfEmployerSponsoredHealthCoverage);
                employerRecord.TotalRecord.EmployerCostOfPremiumsForGroupTermLifeInsuranceOver50000 = employerRecord.EmployeeRwRecords.Sum(sm => sm.EmployerCostOfPremiumsForGroupTermLifeInsuranceOver50000);
                // This total is taken from the W-3 data because the employee records carry no
                // matching field to sum.
                employerRecord.TotalRecord.IncomeTaxWithheldByPayerOfThirdPartySickPay = w3Data.IncomeTaxWithheldByThirdPartySickPay;
                employerRecord.TotalRecord.IncomeFromTheExcerciseOfNonstatutoryStockOptions = employerRecord.EmployeeRwRecords.Sum(sm => sm.IncomeFromTheExcerciseOfNonstatutoryStockOptions);
                employerRecord.TotalRecord.DeferralsUnderASection409ANonqualifiedDeferredCompensationPlan = employerRecord.EmployeeRwRecords.Sum(sm => sm.DeferralsUnderASection409ANonqualifiedDeferredCompensationPlan);
                employerRecord.TotalRecord.DesignatedRothContributionsToASection401KPlan = employerRecord.EmployeeRwRecords.Sum(sm => sm.DesignatedRothContributionsToASection401KPlan);
                employerRecord.TotalRecord.DesignatedRothContributionsUnderASection403BSalaryReductionAgreement = employerRecord.EmployeeRwRecords.Sum(sm => sm.DesignatedRothContributionsUnderASection403BSalaryReductionAgreement);
                employerRecord.TotalRecord.PermittedBenefitsUnderAQualifiedSmallEmployerHealthReimbursementArrangement = employerRecord.EmployeeRwRecords.Sum(sm => sm.PermittedBenefitsUnderAQualifiedSmallEmployerHealthReimbursementArrangement);
                // The file holds exactly one employer record, so the final count below equals that
                // employer's record count; for example, three employees give 3.
                electronicW2File.EmployerRecords.Add(employerRecord);
                electronicW2File.FinalRecord.NumberofRwRecords = electronicW2File.EmployerRecords.Sum(rr => rr.TotalRecord.NumberOfRwRecords);
                // WriteAllText replaces any existing file of the same name. The dialog has already
                // asked the user about overwriting, and the text is generated in full before
                // anything touches the disk.
                var w2FileContents = electronicW2File.GenerateEfW2File();
                File.WriteAllText(saveW2FileDialog.FileName, w2FileContents);
            }
            catch (Exception ex)
            {
                // This catch receives failures from the checks, the W-3 calculation, the number
                // conversions, file generation and the file write. It logs the error and shows a
                // message without rethrowing, so the command always finishes normally.
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue creating the electronic W2 file.");
                WpfMessageBox.Show(
                    WpfWindow,
                    "There was an issue creating the electronic W2 file. Please try again.",
                    "Load Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    ex);
            }
        }

        /// <summary>
        /// It returns false only when no record is selected. Otherwise it returns true whatever
        /// UpdateAsync reports; the success message is shown only when the update returns true.
        /// </summary>
        [RelayCommand]
        public async Task<bool> SaveChangesAsync()
        {
            if (CurrentItem == null)
            {
                return false;
            }
            // HasFlag tests the Modified bit, so the modifier name and date are stamped only on
            // records flagged as modified. DateTime.Today stores the date without the time of day.
            if (CurrentItem.WahooModified.HasFlag(WahooRecordStatus.Modified))
            {
                CurrentItem.ModifiedBy = StaticData.GaltezaUserName;
                CurrentItem.Modifiedon = DateTime.Today;
            }
            if (await CalculatedW2RecordsTable.UpdateAsync(CurrentItem))
            {
                WpfMessageBox.Show(WpfWindow, "The changes made to this W2 form have been saved successfully.", "Changes saved successfully", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            return true;
        }

        [RelayCommand]
        public async Task BackAsync()
        {
            // A null CurrentItem counts as having no pending changes, so navigation goes straight
            // back to search.
            if (CurrentItem?.HasPendingChanges() ?? false)
            {
                if (WpfMessageBox.Show(WpfWindow, "There are unsaved changes on this record. Would you like to save those changes now?", "Unsaved Changes", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    if (await CalculatedW2RecordsTable.UpdateAsync(CurrentItem))
                    {
                        WpfMessageBox.Show(WpfWindow, "The changes made to this W2 form have been saved successfully.", "Changes saved successfully", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                else
                {
                    // Declining the save rolls the row back through the table and then resets its
                    // status to UnModified, so the record no longer reports pending changes.
                    CalculatedW2RecordsTable.UndoRow(CurrentItem);
                    CurrentItem.WahooModified = WahooRecordStatus.UnModified;
                }
            }
            // State is set to "Search" whether the user saved, discarded, or had nothing pending,
            // and whether or not the update succeeded.
            State = "Search";
        }
        /// <summary>
        /// It rebuilds the shared weekly table from a stored procedure for one employee up to
        /// endDate. It returns the summed Qoc values rounded to cents.
        /// </summary>
        private async Task<decimal> GetQualifiedOvertimeCompensationValue(PrFile emp, DateTime endDate)
        {
            // The table is a field reused across calls, so its rows are cleared first to keep a
            // previous employee's weeks out of this sum.
            _weeklyEmployeeQopTable.Rows.Clear();
            // The employee number is quoted by doubling single quotes so it stays inside its
            // string literal; endDate is formatted in the invariant sortable (s) form.
            await _weeklyEmployeeQopTable.PrepareWahooQueryAndReadResults($"EXEC GetQOPForEmployee '{endDate:s}', '{Convert.ToString(emp.EmpNbr).Replace("'", "''")}', 0");
            // Midpoint values round away from zero, so a sum of 12.345 gives 12.35 and -12.345
            // gives -12.35. An empty result sums to 0.
            return Math.Round(_weeklyEmployeeQopTable.Rows.Sum(s => s.Qoc), 2, MidpointRounding.AwayFromZero);
        }

        #endregion
    }
}
