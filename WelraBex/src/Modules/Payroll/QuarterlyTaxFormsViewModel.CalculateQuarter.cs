/*
 * Calculates and saves the payroll tax figures for the selected year and quarter. Tax data is
 * loaded twice, once for the quarter and once from January 1 through the quarter's end. Each
 * employee not on the FICA-exempt list goes to a record builder, and third-party pay gets records
 * built here in _calculatedQtrRecordsTable. Social Security wages are then capped per SSN, the
 * records are totaled into CurrentItem, and FICA and Medicare under-withholding is flagged. The
 * quarter's old rows are deleted and the new rows and CurrentItem are written in one transaction,
 * after which the user sees the balance due or overpayment.
 */
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Common.Pdf;
using SharedCode;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class QuarterlyTaxFormsViewModel : GaltezaBaseViewModel
{
    #region Methods
    /// <summary>
    /// Generated as a relay command that receives a cancellation token, but the token is only
    /// checked inside the third-party pay loop.
    /// </summary>
    [RelayCommand]
    private async Task CalculateQtrAsync(CancellationToken token)
    {
        // Without a chosen year and quarter, or a CurrentItem to fill, there is nothing to
        // calculate, so the command returns silently.
        if (SelectedQtrYearToCalculate is null) return;
        if (CurrentItem is null) return;

        // IRS deposits are required up front because the final balance is the computed total minus
        // the sum of these deposits.
        if (CurrentItem.IrsDepositsList.Count <= 0)
        {
            WpfMessageBox.Show(WpfWindow, "No tax payments have been entered. " +
                                          "Please enter all tax payments made to the IRS for the quarter " +
                                          "before calculating quarterly taxes."
                , "Missing Tax Payments"
                , MessageBoxButton.OK
                , MessageBoxImage.Error);

            return;
        }

        // AdjustedEmployees is rebuilt on every run, so records flagged by an earlier calculation
        // must not carry over.
        AdjustedEmployees.Clear();

        // A missing quarter or year is passed as 0, so the range comes from whatever
        // GetQuarterDateRange returns for 0.
        var (quarterStartDate, quarterEndDate) =
            PdfFormBuilderBase.GetQuarterDateRange(SelectedQtrYearToCalculate.PrQuarter ?? 0,
                                                   SelectedQtrYearToCalculate.PrYear ?? 0);
        // Together with quarterEndDate this gives the year-to-date window: January 1 of the tax
        // year through the end of the chosen quarter.
        var yearStartDate = new DateTime(SelectedQtrYearToCalculate.PrYear ?? 0, 1, 1);

        try
        {
            // Every exit path after this point calls HideBusy, whether through an early return or
            // the catch blocks.
            ShowBusy($"Calculating Taxes");

            // This delete runs inside the transaction further down that saves the new
            // rows.
            var cmd =
                $"DELETE FROM {nameof(PRTAX)} WHERE PRYear={SelectedQtrYearToCalculate.PrYear ?? 0} AND PRQtr={SelectedQtrYearToCalculate.PrQuarter}";
            // Rows from any earlier calculation are dropped so the grouping, totals and save below
            // only see records built in this run.
            _calculatedQtrRecordsTable.Rows.Clear();

            var qtrTaxData = new PrTaxData();

            // Quarter-only data feeds the QTD fields and the liability by day.
            await qtrTaxData.LoadTaxData(WahooConnection, quarterStartDate, quarterEndDate);

            var yrTaxData = new PrTaxData();

            // Year-to-date data through the quarter's end feeds the YTD fields, which drive the
            // Social Security cap and Additional Medicare checks.
            await yrTaxData.LoadTaxData(WahooConnection, yearStartDate, quarterEndDate);

            // _ficaMax is needed for the per-SSN Social Security cap below, so without it the
            // calculation stops before any record is built.
            if (!_ficaMax.HasValue)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, $"Cannot find the FICA maximum wages for the selected tax year." + $"{Environment.NewLine}This error indicates there is an issue with the Tax generator.", $"Cannot find FICA max", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Employee numbers on this list are skipped entirely, so they get no wage record from
            // the main loop.
            var employeeIsFicaExemptList = await GetFicaMatchEmployees();

            foreach (var employee in _employees.Rows)
            {
                // An employee with no taxable earnings in the quarter still gets an empty
                // TaxEmployee rather than null, so the record builders always receive an object.
                var teDetails =
                    qtrTaxData.EmployeeTaxableEarnings.FirstOrDefault(fd => fd.EmpNbr.Equals(employee.EmpNbr,
                                                                          StringComparison.OrdinalIgnoreCase)) ??
                    new TaxEmployee();

                if (employeeIsFicaExemptList.Contains(employee.EmpNbr, StringComparer.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Election workers are built with their own federal and FICA wage bases. The same
                // wage base is used later to decide whether their records count in the totals.
                if (employee.ElectionWorkerFlag == true)
                {
                    CreateElectionWorkerWageRecord(teDetails, employee,
                                                   qtrTaxData, yrTaxData,
                                                   _electionWorkerFedWageBase,
                                                   _electionWorkerFicaWageBase);
                }
                else
                {
                    CreateEmployeeWageRecord(teDetails, employee,
                                             qtrTaxData, yrTaxData);
                }
            }

            // Third-party pay is handled after regular wages and produces separate records flagged
            // as sick pay.
            if (qtrTaxData.ThirdPartyPayTable.Rows.Count > 0)
            {
                var (error, thirdPartyErrorMessage) = VerifyThirdPartyPay(qtrTaxData.ThirdPartyPayTable);

                // An empty message means nothing to report. A message with error set stops the
                // calculation, while one without it is only shown as a warning and processing
                // continues.
                if (!string.IsNullOrEmpty(thirdPartyErrorMessage))
                {
                    HideBusy();
                    if (error)
                    {
                        WpfMessageBox.Show(WpfWindow, "Unable to calculate quarterly taxes. Please resolve the " +
                                                      $"following items and try again.{thirdPartyErrorMessage}"
                                         , "Third Party Pay Error"
                                         , MessageBoxButton.OK
                                         , MessageBoxImage.Error);
                        return;
                    }
                    else
                    {
                        WpfMessageBox.Show(WpfWindow, "Unexpected values in the third party pay entries for this quarter were" +
                                                      $" found. Please review the following items.{thirdPartyErrorMessage}"
                                        , "Third Party Pay Warning"
                                        , MessageBoxButton.OK
                                        , MessageBoxImage.Warning);
                    }
                }

                // One record is built for each distinct employee number in the quarter's
                // third-party pay.
                foreach (var tppEmployee in qtrTaxData.ThirdPartyPayTable.Rows.Select(sl => sl.EmpNbr)
                                                      .Distinct())
                {
                    var employee = _employees.Rows.FirstOrDefault(emp => emp.EmpNbr.Equals(tppEmployee,
                                                                      StringComparison.OrdinalIgnoreCase));

                    // Third-party pay for an unknown employee number, or for an election worker,
                    // produces no record here.
                    if (employee is null) continue;
                    if (employee.ElectionWorkerFlag == true) continue;

                    var record = _calculatedQtrRecordsTable.NewRow();

                    record.EmpNbr = employee.EmpNbr;
                    // SickPay marks these records so they are left out of FederalIncomeTax and
                    // counted in ThirdPartySickPay later.
                    record.SickPay = true;
                    record.SSN = employee.SSN.FixSsn();
                    record.EmpType = employee.Type ?? string.Empty;
                    record.FirstName = employee.FirstName;
                    record.LastName = employee.LastName;
                    record.MI = employee.MI;
                    record.Addr1 = employee.Address1;
                    record.Addr2 = employee.Address2;
                    record.City = employee.City;
                    record.State = employee.State;
                    record.Zip = employee.ZipCode;
                    record.PRYear = SelectedQtrYearToCalculate.PrYear ?? 0;
                    record.PRQtr = SelectedQtrYearToCalculate.PrQuarter ?? 0;

                    var thirdPartyPays =
                        qtrTaxData.ThirdPartyPayTable.Rows
                                  .Where(tpp => tpp.EmpNbr.Equals(tppEmployee, StringComparison.OrdinalIgnoreCase))
                                  .ToList();

                    // Gross pay includes every entry, while Social Security wages exclude entries
                    // marked FicaExempt. The same figure is used for Medicare wages below.
                    var grossPay = thirdPartyPays.Sum(sm => sm.PayAmount);

                    var socialSecurityPay = thirdPartyPays
                                           .Where(em => em.FicaExempt != true)
                                           .Sum(sm => sm.PayAmount);

                    // Third-party pay has no non-taxable, benefit, exempt or deferred amounts
                    // here, and only the first state and local slots are used. Their wages equal
                    // the federal wages.
                    record.QTDNonTaxWages = 0;
                    record.QTDGrossWages = grossPay ?? 0;
                    record.QTDFedWages = grossPay ?? 0;
                    record.QTDFicaWages = socialSecurityPay ?? 0;
                    record.QTDMedWages = socialSecurityPay ?? 0;
                    record.QTDBenefitWages = 0;

                    var ficaWithheld = thirdPartyPays.Sum(sm => sm.FICAWH);
                    var medicareWithheld = thirdPartyPays.Sum(sm => sm.MedWH);
                    var fedWithheld = thirdPartyPays.Sum(sm => sm.FedWH);

                    record.QTDFedTax = fedWithheld ?? 0;
                    record.QTDMedTax = medicareWithheld ?? 0;
                    record.QTDFicaTax = ficaWithheld ?? 0;
                    record.QTDExemptTax = 0;
                    record.QTDDeferredTax = 0;
                    record.QTDState1WagesTips= record.QTDFedWages;
                    record.QTDState2WagesTips = 0;
                    record.QTDState3WagesTips = 0;
                    record.QTDState1IncomeTax = thirdPartyPays.Sum(sm => sm.StateWH);
                    record.QTDState2IncomeTax = 0;
                    record.QTDState3IncomeTax = 0;
                    record.QTDLocal1WagesTips = record.QTDFedWages;
                    record.QTDLocal2WagesTips = 0;
                    record.QTDLocal3WagesTips = 0;
                    record.QTDLocal1IncomeTax = thirdPartyPays.Sum(sm => sm.CityWH);
                    record.QTDLocal2IncomeTax = 0;
                    record.QTDLocal3IncomeTaX = 0;

                    // The YTD side repeats the quarter sums over the year-to-date third-party pay
                    // for the same employee.
                    var ytdThirdPartyPays =
                        yrTaxData.ThirdPartyPayTable.Rows
                                 .Where(tpp => tpp.EmpNbr.Equals(tppEmployee, StringComparison.OrdinalIgnoreCase))
                                 .ToList();

                    grossPay = ytdThirdPartyPays.Sum(sm => sm.PayAmount);

                    socialSecurityPay = ytdThirdPartyPays.Where(em => em.FicaExempt != true)
                                                         .Sum(sm => sm.PayAmount);

                    record.YTDGrossWages = grossPay ?? 0;
                    record.YTDNonTaxWages = 0;
                    record.YTDFedWages = grossPay ?? 0;
                    record.YTDFicaWages = socialSecurityPay ?? 0;
                    record.YTDMedWages = socialSecurityPay ?? 0;
                    // This starts as the YTD Medicare wages above _additionalMedWageBase and is
                    // clamped by the branch below.
                    record.YTDAdditionalMedWages = record.YTDMedWages - _additionalMedWageBase;

                    // For example, with a base of 200,000, YTD Medicare wages of 230,000 give
                    // 30,000 over. A quarter of 20,000 is then all additional, while a quarter of
                    // 50,000 contributes only 30,000. At or under the base, both fields become 0.
                    if (record.YTDAdditionalMedWages > 0 && record.QTDMedWages <= record.YTDAdditionalMedWages)
                    {
                        record.QTDAdditionalMedWages = record.QTDMedWages;
                    }
                    else if(record.YTDAdditionalMedWages > 0)
                    {
                        record.QTDAdditionalMedWages = record.YTDAdditionalMedWages;
                    }
                    else
                    {
                        record.QTDAdditionalMedWages = 0;
                        record.YTDAdditionalMedWages = 0;
                    }

                    record.YTDBenefitWages = 0;

                    ficaWithheld = ytdThirdPartyPays.Sum(sm => sm.FICAWH);
                    medicareWithheld = ytdThirdPartyPays.Sum(sm => sm.MedWH);
                    fedWithheld = ytdThirdPartyPays.Sum(sm => sm.FedWH);

                    record.YTDFedTax = fedWithheld ?? 0;
                    record.YTDMedTax = medicareWithheld ?? 0;
                    record.YTDFicaTax = ficaWithheld ?? 0;
                    record.YTDExemptTax = 0;
                    record.YTDDeferredTax = 0;
                    record.YTDState1WagesTips= record.YTDFedWages;
                    record.YTDState2WagesTips = 0;
                    record.YTDState3WagesTips = 0;
                    record.YTDState1IncomeTax = ytdThirdPartyPays.Sum(sm => sm.StateWH);
                    record.YTDState2IncomeTax = 0;
                    record.YTDState3IncomeTax = 0;
                    record.YTDLocal1WagesTips = record.YTDFedWages;
                    record.YTDLocal2WagesTips = 0;
                    record.YTDLocal3WagesTips = 0;
                    record.YTDLocal1IncomeTax = ytdThirdPartyPays.Sum(sm => sm.CityWH);
                    record.YTDLocal2IncomeTax = 0;
                    record.YTDLocal3IncomeTaX = 0;

                    // Cancellation is only checked after each third-party record. Returning here
                    // saves nothing because the transaction below has not started.
                    if (token.IsCancellationRequested)
                    {
                        HideBusy(true);
                        return;
                    }
                }
            }

            // Records are grouped by SSN so one person under several employee numbers is capped
            // once. Only groups whose combined YTD Social Security wages, net of exempt tax,
            // exceed _ficaMax are kept.
            var socAdjustEmployees = _calculatedQtrRecordsTable.Rows
                                                               .GroupBy(gr => gr.SSN)
                                                               .Select(sl => new
                                                               {
                                                                   SocNbr = sl.First().SSN,
                                                                   SocWages = sl.Sum(sm => sm.QTDFicaWages - sm.QTDExemptTax),
                                                                   SocYtd = sl.Sum(sm1 => sm1.YTDFicaWages - sm1.YTDExemptTax),
                                                                   NumberofTimesFound = sl.Count()
                                                               })
                                                               .ToList()
                                                               .Where(wh => wh.SocYtd > (_ficaMax ??
                                                                   decimal.Zero))
                                                               .ToList();

            // Each over-cap SSN is brought back to _ficaMax, either by zeroing the quarter or by
            // trimming its largest record.
            foreach (var socWage in socAdjustEmployees)
            {
                var affectedRecords = _calculatedQtrRecordsTable.Rows.Where(lu => lu.SSN == socWage.SocNbr).ToList();

                PRTAX? employeeWithMostWages = null;
                decimal employeeWithMostWagesAmount = default;

                // If the YTD before this quarter already reached the cap, no quarter wages are
                // taxable. For example, with a cap of 100,000, YTD 120,000 and quarter 20,000, the
                // prior 100,000 meets the cap, so every record gets QTD 0 and YTD equal to the
                // cap.
                if (socWage.SocYtd - socWage.SocWages >= _ficaMax)
                {
                    foreach (var affectedRecord in affectedRecords)
                    {
                        affectedRecord.QTDFicaWages = 0;
                        affectedRecord.YTDFicaWages = _ficaMax.GetValueOrDefault();
                    }

                    continue;
                }

                // Finds the record with the largest quarter wages net of exempt tax. Because of
                // the strict < test, a later record with an equal amount replaces the earlier one.
                // Since the running amount starts at 0, a record is only chosen if its amount is
                // at least 0.
                foreach (var affectedRecord in affectedRecords)
                {
                    if ((affectedRecord.QTDFicaWages ?? 0) - (affectedRecord.QTDExemptTax ?? 0) < employeeWithMostWagesAmount) continue;

                    employeeWithMostWages = affectedRecord;
                    employeeWithMostWagesAmount = (affectedRecord.QTDFicaWages ?? 0) - (affectedRecord.QTDExemptTax ?? 0);
                }

                if (employeeWithMostWages is not null)
                {
                    // This parses as (SocYtd - _ficaMax) ?? 0. For example, with a cap of 100,000,
                    // YTD 105,000 and quarter 20,000, the prior 85,000 is under the cap, so 5,000
                    // is removed from the largest record.
                    var amountOverMax = socWage.SocYtd - _ficaMax ?? decimal.Zero;

                    var allocableWages = (employeeWithMostWages.QTDFicaWages ?? 0) - (employeeWithMostWages.QTDExemptTax ?? 0);
                    // The whole excess is taken from one record. If that record's net quarter
                    // wages are smaller than the excess, this throws, and the outer catch reports
                    // it without saving.
                    if (allocableWages < amountOverMax)
                    {
                        throw new DataException(
                            "Unable to adjust Social Security Wages for Social Security Number " + socWage.SocNbr);
                    }

                    employeeWithMostWages.QTDFicaWages -= amountOverMax;
                    employeeWithMostWages.YTDFicaWages -= amountOverMax;
                }
            }

            // Election-worker records count only once their YTD federal wages exceed
            // _electionWorkerFedWageBase. All other records always count.
            var adjustedRecords = _calculatedQtrRecordsTable.Rows.Where(wh =>
            {
                if (wh.IsElectionWorker)
                {
                    return wh.IsElectionWorker && wh.YTDFedWages > _electionWorkerFedWageBase;
                }

                return true;
            }).ToList();

            CurrentItem.PrYear = SelectedQtrYearToCalculate.PrYear ?? 0;
            CurrentItem.PrQtr = SelectedQtrYearToCalculate.PrQuarter ?? 0;

            // Missing organization settings become empty strings on the form.
            CurrentItem.EmployerId = AppSettings.OrgEmployerIdNumber ?? string.Empty;
            CurrentItem.EmployerName = AppSettings.OrgLegalName ?? string.Empty;
            CurrentItem.EmployerAddr1 = AppSettings.OrgAddressLine1 ?? string.Empty;
            CurrentItem.EmployerAddr2 = AppSettings.OrgAddressLine2 ?? string.Empty;
            CurrentItem.EmployerCity = AppSettings.OrgCity ?? string.Empty;
            CurrentItem.EmployerState = AppSettings.OrgState ?? string.Empty;
            CurrentItem.EmployerZip = AppSettings.OrgZip ?? string.Empty;

            // A record with a negative or zero net amount adds 0. If any operand is null, the
            // comparison is false and the null result is skipped by Sum.
            CurrentItem.WagesTipsOther = adjustedRecords
                                        .Sum(s => s.QTDFedWages - s.QTDExemptTax - s.QTDDeferredTax <= 0
                                                      ? 0
                                                      : s.QTDFedWages - s.QTDExemptTax - s.QTDDeferredTax) ?? 0;

            // Federal tax withheld on third-party sick pay is left out of this total.
            CurrentItem.FederalIncomeTax = adjustedRecords.Where(wh => !wh.SickPay)
                                                         .Sum(s => s.QTDFedTax) ?? 0;

            CurrentItem.SocSecWages = adjustedRecords
                                     .Sum(s => s.QTDFicaWages - s.QTDExemptTax <= 0
                                                   ? 0
                                                   : s.QTDFicaWages - s.QTDExemptTax) ?? 0;

            CurrentItem.SocSecTips = adjustedRecords.Sum(s => s.QTDTipsWages) ?? 0;

            CurrentItem.MedicareWages = adjustedRecords
                                       .Sum(s => s.QTDMedWages - s.QTDExemptTax <= 0
                                                     ? 0
                                                     : s.QTDMedWages - s.QTDExemptTax) ?? 0;

            CurrentItem.AdditionalMedicareWages = adjustedRecords.Sum(s => s.QTDAdditionalMedWages) ?? 0;
            CurrentItem.SendRefund = false;

            // These rounded tax amounts are compared against the liability by day to produce
            // FractionOfCents. Medicare uses _qtrMedRate twice while Social Security adds the
            // employee and employer rates.
            var socSecWageTax = Math.Round(CurrentItem.SocSecWages * (_qtrFicaEmployeeRate + _qtrFicaEmployerRate),
                                           2, MidpointRounding.AwayFromZero);
            var socSecTipsTax = Math.Round(CurrentItem.SocSecTips * (_qtrFicaEmployeeRate + _qtrFicaEmployerRate),
                                           2, MidpointRounding.AwayFromZero);
            var medicareTax = Math.Round(CurrentItem.MedicareWages * (_qtrMedRate + _qtrMedRate),
                                         2, MidpointRounding.AwayFromZero);
            var additionalMedicareTax = Math.Round(CurrentItem.AdditionalMedicareWages * _additionalMedRate,
                                                   2, MidpointRounding.AwayFromZero);

            // Each counted record's FICA and Medicare withholding is checked against its expected
            // employee share, and records off by more than 0.08 go to AdjustedEmployees.
            foreach (var record in adjustedRecords)
            {
                record.ExpectedFica = (record.QTDFicaWages - record.QTDExemptTax) * _qtrFicaEmployeeRate;
                record.ExpectedFica = record.ExpectedFica <= 0 ? decimal.Zero : record.ExpectedFica;

                // For example, at a rate of 0.062 with 1,000 of wages and 50 withheld, 62 is
                // expected. The 50 covers about 806.45 of wages, leaving 193.55 unwithheld, so
                // AdjustedFica becomes 12.00.
                if (Math.Abs((record.ExpectedFica ?? 0) - (record.QTDFicaTax ?? 0)) > 0.08M)
                {
                    var withheldWages = (record.QTDFicaTax / _qtrFicaEmployeeRate) ?? 0;
                    var unwithheldWages = (record.QTDFicaWages - record.QTDExemptTax) - withheldWages;

                    var newQtrFica = unwithheldWages * _qtrFicaEmployeeRate;

                    record.AdjustedFica = newQtrFica ?? 0;

                    // Only sick-pay records are floored at zero, so a regular record that was
                    // over-withheld keeps a negative adjustment.
                    if (record.SickPay)
                    {
                        if (record.AdjustedFica <= 0) record.AdjustedFica = 0;
                    }

                    AdjustedEmployees.Add(record);
                }

                // The Medicare check works the same way as the FICA check above, using the single
                // _qtrMedRate.
                record.ExpectedMedicare = (record.QTDMedWages - record.QTDExemptTax ?? 0) * _qtrMedRate;
                record.ExpectedMedicare = record.ExpectedMedicare <= 0 ? decimal.Zero : record.ExpectedMedicare;

                if (Math.Abs((record.ExpectedMedicare ?? 0) - (record.QTDMedTax ?? 0)) > 0.08M)
                {
                    var withheldWages = (record.QTDMedTax / _qtrMedRate) ?? 0;
                    var unwithheldWages = (record.QTDMedWages - record.QTDExemptTax) - withheldWages;

                    var newQtrMed = unwithheldWages * _qtrMedRate;

                    record.AdjustedMedicare = newQtrMed ?? 0;

                    if (record.SickPay)
                    {
                        if (record.AdjustedMedicare <= 0) record.AdjustedMedicare = 0;
                    }

                    // A record already added by the FICA check is not added a second time.
                    if (AdjustedEmployees.LastOrDefault(ld => string.Equals(ld.EmpNbr, record.EmpNbr, StringComparison.OrdinalIgnoreCase)) is null)
                    {
                        AdjustedEmployees.Add(record);
                    }
                }
            }

            // Stored as a negative total of FICA and Medicare withheld on sick-pay records.
            CurrentItem.ThirdPartySickPay = adjustedRecords
                                           .Where(wh => wh.SickPay)
                                           .Sum(s => (s.QTDFicaTax ?? 0) + (s.QTDMedTax ?? 0)) * -1;

            CurrentItem.LiabilityByDayList =
                await CreateLiabilityByDay(qtrTaxData, employeeIsFicaExemptList,
                                           adjustedRecords,
                                           quarterStartDate, yearStartDate);

            // Federal income tax is removed from the daily liability total so that only Social
            // Security and Medicare liability is compared with the computed taxes.
            var liabilityAmount = CurrentItem.LiabilityByDayList.Sum(s => s.DaAmount ?? 0) -
                                  CurrentItem.FederalIncomeTax;

            CurrentItem.FractionOfCents = Math.Round(liabilityAmount -
                                                         socSecWageTax - socSecTipsTax - medicareTax -
                                                         additionalMedicareTax,
                                                     2, MidpointRounding.AwayFromZero);

            // ThirdPartySickPay is negative, so subtracting it adds the sick-pay withholding back
            // into FractionOfCents.
            CurrentItem.FractionOfCents -= CurrentItem.ThirdPartySickPay;

            // A difference above 15 in either direction needs confirmation. Declining restores
            // only EmployerId and returns before anything is written.
            if (Math.Abs(CurrentItem.FractionOfCents) > 15)
            {
                var result = WpfMessageBox.Show(WpfWindow,$"Fraction of cents is ${CurrentItem.FractionOfCents:0.00}." +
                                                              " This is outside of the bounds allowed for this field." +
                                                              $" Please review payroll data and verify its accuracy." +
                                                              $" Would you like to continue?" ,
                                    "Fraction Of Cents Error",
                                    MessageBoxButton.YesNo, MessageBoxImage.Warning);

                if (result == MessageBoxResult.No)
                {
                    CurrentItem.EmployerId = UncalcedEmployerId;
                    HideBusy(true);
                    return;
                }
            }

            // Registering the empty prefix for the empty namespace stops XmlSerializer from adding
            // its default xsi and xsd namespace declarations to the stored XML.
            XmlSerializerNamespaces ns = new();
            ns.Add(string.Empty, string.Empty);

            // The same serializer is reused for IrsDepositsList, so that list must have the same
            // collection type or Serialize throws.
            var ser = new XmlSerializer(typeof(SynchronizedObservableCollection<DatedAmount>));

            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb))
            {
                ser.Serialize(writer, CurrentItem.LiabilityByDayList, ns);
            }

            CurrentItem.ByDayLiabilities = sb.ToString().Trim();

            // Clearing the builder keeps the deposits XML from being appended to the liability
            // XML.
            sb.Clear();
            using (var writer2 = XmlWriter.Create(sb))
            {
                ser.Serialize(writer2, CurrentItem.IrsDepositsList, ns);
            }

            CurrentItem.IrsDeposits = sb.ToString().Trim();

            // The balance is built from these rounded components, which use the same rates as the
            // fraction-of-cents check above.
            var qtrCalcSoc = Math.Round(CurrentItem.SocSecWages * (_qtrFicaEmployeeRate + _qtrFicaEmployerRate),
                                        2, MidpointRounding.AwayFromZero);

            var qtrCalcSocTips =  Math.Round(CurrentItem.SocSecTips * (_qtrFicaEmployeeRate + _qtrFicaEmployerRate),
                                        2, MidpointRounding.AwayFromZero);

            var qtrCalcMed = Math.Round(CurrentItem.MedicareWages * (_qtrMedRate + _qtrMedRate),
                                        2, MidpointRounding.AwayFromZero);

            var qtrCalcAdddMed = Math.Round(CurrentItem.AdditionalMedicareWages * _additionalMedRate,
                                        2, MidpointRounding.AwayFromZero);

            var grandTotalAmount = qtrCalcSoc + qtrCalcSocTips + qtrCalcMed + qtrCalcAdddMed;

            // The total owed is federal tax plus the computed Social Security and Medicare taxes,
            // plus FractionOfCents, ThirdPartySickPay and SocSecTipsAdjustment.
            var pullupTotalBalance = CurrentItem.FederalIncomeTax + grandTotalAmount + CurrentItem.FractionOfCents
                                   + CurrentItem.ThirdPartySickPay + CurrentItem.SocSecTipsAdjustment;

            var balancePaid = CurrentItem.IrsDepositsList.Sum(s => s.DaAmount) ?? 0;
            // A negative balance means deposits exceed the total owed, which leads to the
            // overpayment prompt after the save.
            CurrentItem.Balance = pullupTotalBalance - balancePaid;

            // A marker row with employee number 999999999999 and type "Z" is saved with the
            // employee rows. Its wage columns hold the quarter's FICA maximum and the rates used
            // in this calculation.
            var pullupRecord = _calculatedQtrRecordsTable.NewRow();

            pullupRecord.PRYear = SelectedQtrYearToCalculate.PrYear ?? 0;
            pullupRecord.PRQtr = SelectedQtrYearToCalculate.PrQuarter ?? 0;

            pullupRecord.EmpNbr = "999999999999";

            pullupRecord.EmpType = "Z";
            pullupRecord.QTDFedWages = _qtrFicaMax;
            pullupRecord.YTDFicaWages = _qtrFicaEmployerRate;
            pullupRecord.QTDFicaWages = _qtrFicaEmployeeRate;
            pullupRecord.YTDMedWages = _qtrMedRate;
            pullupRecord.QTDMedWages = _qtrMedRate;

            // Records the local time of this calculation.
            pullupRecord.YTDHighEarnDate = DateTime.Now;

            // Starts at 0 so the rollback in the catch still receives a value if BEGIN itself
            // throws.
            int transId = 0;
            try
            {
                transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.BEGIN);

                // The delete built earlier removes this year and quarter's saved rows inside the
                // same transaction, so a failure leaves the old figures in place.
                await _calculatedQtrRecordsTable.PortalInterfaceCalls.ExecuteNonQueryAsync(cmd, transId);

                await _calculatedQtrRecordsTable.UpdateAsync(transId);

                await QuarterlyTaxTable.UpdateAsync(CurrentItem, transId);

                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.COMMIT);
            }
            catch (Exception ex)
            {
                await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.ROLLBACK);
                // After a rollback the in-memory rows are dropped so they cannot be saved later by
                // mistake.
                _calculatedQtrRecordsTable.Rows.Clear();

                HideBusy(true);
                _logger?.LogError(ex, "There was an issue with writing quarterly tax data to the database.");

                WpfMessageBox.Show(WpfWindow
                                 , "There was an issue saving the quarterly tax information. Please try again."
                                 , "Save Error"
                                 , MessageBoxButton.OK
                                 , MessageBoxImage.Error
                                 , innerException: ex);
                
                return;
            }

            // Raised only after a successful commit, so the uncalculate option reflects saved
            // data.
            OnPropertyChanged(nameof(CanUncalculate));
            HideBusy(true);
            
            // For an overpayment, answering Yes keeps SendRefund false from above. Answering No
            // sets it and saves CurrentItem again with transaction id 0, outside the committed
            // transaction.
            if (CurrentItem.Balance < 0)
            {
                var result =
                    WpfMessageBox.Show(WpfWindow, "The quarterly taxes were successfully calculated." + Environment.NewLine +
                                                  $"You have an overpayment of {CurrentItem.Balance * -1:$#0.00}. " +
                                                  $"Would you like to apply this to your next quarter's 941?", "Calculation Successful", MessageBoxButton.YesNo,
                        MessageBoxImage.Question);

                if (result == MessageBoxResult.No)
                {
                    CurrentItem.SendRefund = true;

                    try
                    {
                        await QuarterlyTaxTable.UpdateAsync(CurrentItem, 0);
                    }
                    catch (Exception ex)
                    {
                        HideBusy(true);
                        _logger?.LogError(ex, "There was an issue saving your selection to the database.");
                        WpfMessageBox.Show(WpfWindow
                                         , "There was an issue saving your selection to the database. Please try again."
                                         , "Save Error"
                                         , MessageBoxButton.OK
                                         , MessageBoxImage.Error, innerException: ex);
                    }
                }
            }
            else
            {
                WpfMessageBox.Show(WpfWindow
                                 , "The quarterly taxes were successfully calculated." + Environment.NewLine +
                                   $"You have a balance due of {CurrentItem.Balance:$#0.00}."
                                 , "Calculation Successful"
                                 , MessageBoxButton.OK
                                 , MessageBoxImage.Information);
            }
            
            // Records flagged by the FICA or Medicare checks are listed in a separate window after
            // the result message.
            if (AdjustedEmployees.Count > 0)
            {
                GaltezaWindowService.CogShowWindow<QuarterlyTaxAdjustedEmployeesWindow>(WpfWindow, AdjustedEmployees);
            }
        }
        catch (Exception ex)
        {
            // Any failure before the save ends up here, including the Social Security adjustment
            // error. Nothing has been written to the database at that point.
            HideBusy(true);
            _logger?.LogError(ex, "An error occurred while calculating the tax information.");

            WpfMessageBox.Show(WpfWindow, "An error occurred while calculating the tax information. Please try again."
                             , "Tax Calculation Error", MessageBoxButton.OK, MessageBoxImage.Error, innerException: ex);
        }
    }
    #endregion
}
