/*
 * Turns a quarter's payroll deductions and third-party sick pay into per-day deposit liabilities,
 * loads the saved quarterly tax record and rate table values for the selected quarter, prints IRS
 * Form 941 with an optional Schedule B, and cross-checks daily totals against quarterly records. A
 * change to SelectedQtrYearToCalculate reaches OnSelectedQtrYearToCalculateChangedAsync through
 * the PropertyChanged handler. That load fills _calculatedQtrRecordsTable, QuarterlyTaxTable,
 * CurrentItem and the quarter rate fields. CreateDepositsByDay reads those rate fields and a
 * match-employee list from GetFicaMatchEmployees, so it gives correct results only after the load
 * has run for the same quarter. Loads are serialized through the shared sem semaphore.
 */
using WelraBex.Common.Pdf;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Calculators.Tax.Federal;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class QuarterlyTaxFormsViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Produces one DatedAmount per distinct effective date. Payroll dates come first, in deduction
    /// grouping order, then dates that only have sick pay. Sick pay groups that match a payroll
    /// date are removed before the second loop, so no date appears twice.
    /// </summary>
    private SynchronizedObservableCollection<DatedAmount> CreateDepositsByDay(PrTaxData qtrTaxData,
        List<string> matchEmps)
    {
        SynchronizedObservableCollection<DatedAmount> depositsByDay = [];
        // Materialized to a list so that matched groups can be removed from it and only the
        // unmatched remainder reaches the second loop.
        var pr3pList = qtrTaxData.ThirdPartyPayTable.Rows.GroupBy(gb => gb.EffDate).ToList();
        foreach (var group in qtrTaxData.DeductionsTable.Rows.GroupBy(gb => gb.EffDate))
        {
            DatedAmount da = new DatedAmount();
            var firstDedHist = group.FirstOrDefault();
            if (firstDedHist is not null)
            {
                da.DaDate = firstDedHist.EffDate;
                da.DaAmount = 0M;
                da.Description = "Calculated from pr";
                foreach (var dh in group)
                {
                    // Fit, Ss and Med rows always count. Any other deduction type counts only when
                    // its employee is in matchEmps, compared case-insensitively.
                    // PostCalcAdjustment takes precedence over Amount when set, and a row with
                    // both null adds zero.
                    if (dh.CalcType is DeductionTypes.Fit or DeductionTypes.Ss or DeductionTypes.Med)
                    {
                        da.DaAmount += dh.PostCalcAdjustment ?? dh.Amount ?? 0;
                    }
                    else
                    {
                        if (matchEmps.Contains(dh.EmpNbr, StringComparer.OrdinalIgnoreCase))
                        {
                            da.DaAmount += dh.PostCalcAdjustment ?? dh.Amount ?? 0;
                        }
                    }
                }

                // Sick pay is paired with payroll by the same EffDate key used for grouping
                // deductions.
                var thirdPartyPayGroup = pr3pList.FirstOrDefault(fd => fd.Key == group.Key);
                if (thirdPartyPayGroup is not null)
                {
                    da.Description += " and sick pay";
                    foreach (var tp in thirdPartyPayGroup)
                    {
                        var tpAmount = tp.PayAmount ?? decimal.Zero;
                        if (!(tp.FicaExempt ?? false))
                        {
                            // Each half is rounded to cents separately before summing. With
                            // PayAmount 1000 and both FICA rates 0.062, the halves are 62.00 +
                            // 62.00 = 124.00; with FICAWH 62.00, netFica is 62.00.
                            decimal effectiveTpEmpFica = Math.Round(tpAmount * _qtrFicaEmployeeRate,
                            2, MidpointRounding.AwayFromZero);
                            var withEmployer = effectiveTpEmpFica + Math.Round(tpAmount *
                                            _qtrFicaEmployerRate,
                                2, MidpointRounding.AwayFromZero);
                            var netFica = withEmployer - (tp.FICAWH ?? 0);

                            // Medicare applies _qtrMedRate to both the employee and employer
                            // halves. With a rate of 0.0145 on 1000, that gives 14.50 + 14.50 =
                            // 29.00 before MedWH is subtracted.
                            var effectiveTpMedEmpFica = Math.Round(tpAmount * _qtrMedRate,
                                    2, MidpointRounding.AwayFromZero);
                            var medWithEmployer = effectiveTpMedEmpFica + Math.Round(tpAmount *
                                                    _qtrMedRate,
                                                2, MidpointRounding.AwayFromZero);
                            var netMed = medWithEmployer - (tp.MedWH ?? 0);

                            // Flooring at zero keeps withholding larger than the computed tax from
                            // lowering the day's total.
                            netFica = netFica <= decimal.Zero ? decimal.Zero : netFica;
                            netMed = netMed <= decimal.Zero ? decimal.Zero : netMed;

                            da.DaAmount += netFica + netMed;
                        }
                    }

                    // Removing the group here is what stops the leftover loop below from counting
                    // the same sick pay a second time.
                    pr3pList.Remove(thirdPartyPayGroup);
                }

                depositsByDay.Add(da);
            }
        }

        //what is left from pr3pList is any sick pay records left over for checks or any sick pay that account for pr dates that are not in the payroll.
        foreach (var group in pr3pList)
        {
            DatedAmount da = new DatedAmount();
            var firstTP = group.FirstOrDefault();
            if (firstTP is not null)
            {
                da.DaDate = firstTP.EffDate;
                da.DaAmount = 0M;
                da.Description = "Calculated from sick pay";
                foreach (var tp in group)
                {
                    // This uses the same net FICA plus Medicare computation as the matched branch
                    // above, so any change to one should be mirrored in the other.
                    var tpAmount = tp.PayAmount ?? decimal.Zero;
                    if (!(tp.FicaExempt ?? false))
                    {
                        decimal effectiveTpEmpFica = Math.Round(tpAmount * _qtrFicaEmployeeRate,
                            2, MidpointRounding.AwayFromZero);
                        var withEmployer = effectiveTpEmpFica + Math.Round(tpAmount *
                            _qtrFicaEmployerRate,
                            2, MidpointRounding.AwayFromZero);
                        var netFica = withEmployer - (tp.FICAWH ?? 0);

                        var effectiveTpMedEmpFica = Math.Round(tpAmount * _qtrMedRate,
                            2, MidpointRounding.AwayFromZero);
                        var medWithEmployer = effectiveTpMedEmpFica + Math.Round(tpAmount *
                                              _qtrMedRate,
                            2, MidpointRounding.AwayFromZero);
                        var netMed = medWithEmployer - (tp.MedWH ?? 0);

                        netFica = netFica <= decimal.Zero ? decimal.Zero : netFica;
                        netMed = netMed <= decimal.Zero ? decimal.Zero : netMed;

                        da.DaAmount += netFica + netMed;
                    }
                }

                depositsByDay.Add(da);
            }
        }

        return depositsByDay;
    }

    /// <summary>
    /// Generates the 941 PDF and, when useScheduleB is set, the Schedule B PDF for the record's
    /// quarter. It merges them and opens the result in the PDF viewer titled "941". A null record
    /// does nothing.
    /// </summary>
    private async Task Print941Async(QuarterlyTax recordToPrint, bool useScheduleB)
    {
        if (recordToPrint is null)
        {
            return;
        }

        SynchronizedObservableCollection<PdfForm> formList = new SynchronizedObservableCollection<PdfForm>();
        var includeAttachments = true;

        var quarterBeginDate = GetQuarterBeginDate(recordToPrint.PrYear, recordToPrint.PrQtr);
        Irs941FormBuilder irs941Form = new Irs941FormBuilder();
        Irs941ScheduleBFormBuilder irs941SchBForm = new Irs941ScheduleBFormBuilder();
        // The builder receives the quarter's first day and the open WahooConnection, and returns
        // the path of the generated file.
        var outPath941 = await irs941Form.Generate941Form(quarterBeginDate, 0, useScheduleB, WahooConnection,
            includeAttachments);
        // A null OrgEmployerIdNumber is passed as an empty string.
        var pdfFormContainer941 =
            PdfFormBuilderBase.GetPdfFormFromDocument(AppSettings.OrgEmployerIdNumber ?? string.Empty,
                PdfFormType.F941,
                quarterBeginDate, outPath941);
        formList.Add(pdfFormContainer941);

        if (useScheduleB)
        {
            var outPathSchB941 =
                await irs941SchBForm.Generate941ScheduleB(quarterBeginDate, WahooConnection);
            var pdfFormContainerSchB941 =
                PdfFormBuilderBase.GetPdfFormFromDocument(AppSettings.OrgEmployerIdNumber ?? string.Empty,
                    PdfFormType.F941ScheduleB,
                    quarterBeginDate, outPathSchB941);
            formList.Add(pdfFormContainerSchB941);
        }

        // Merge order follows formList, so the 941 pages precede the Schedule B pages.
        StartCogPdfViewer cogPdfViewer = new StartCogPdfViewer(
            PdfFormBuilderBase.MergePdfFiles(formList),
            null, "941");
        cogPdfViewer.DisplayPdf();
    }

    /// <summary>
    /// Maps quarters 1 to 4 to the first day of January, April, July or October of the year. Any
    /// other quarter number yields DateTime.MinValue instead of throwing.
    /// </summary>
    private static DateTime GetQuarterBeginDate(int year, int quarter) => quarter switch
    {
        1 => new DateTime(year, 1, 1),
        2 => new DateTime(year, 4, 1),
        3 => new DateTime(year, 7, 1),
        4 => new DateTime(year, 10, 1),
        _ => DateTime.MinValue
    };

    /// <summary>
    /// Returns the employee numbers named in either the FICA or the Medicare match column of
    /// Departments. On failure it logs, shows an error box and returns an empty list.
    /// </summary>
    private async Task<List<string>> GetFicaMatchEmployees()
    {
        try
        {
            WahooTable<Departments> matchEmpTable = new WahooTable<Departments>();
            WahooTableConfiguration(matchEmpTable);
            // UNION removes duplicates across both columns. The alias lets both columns load into
            // the single MDFICAEmpNbr property.
            await matchEmpTable.PrepareWahooQueryAndReadResults(
                "SELECT DISTINCT(MDFICAEmpNbr) AS MDFICAEmpNbr FROM Departments WHERE MDFICAEmpNbr IS NOT NULL UNION " +
                "SELECT DISTINCT(MDMEDEmpNbr) AS MDFICAEmpNbr FROM Departments WHERE MDMEDEmpNbr IS NOT NULL");
            return matchEmpTable.Rows.Select(s => s.MDFICAEmpNbr).ToList();
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue getting the FICA Match information.");
            WpfMessageBox.Show(WpfWindow, "There was an issue getting the FICA Match information. Please try again.", "Database Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: e);
            // An empty list makes CreateDepositsByDay count only Fit, Ss and Med deductions.
            return [];
        }
    }

    /// <summary>
    /// Because this handler is async void, exceptions are caught here; otherwise they would escape
    /// to the dispatcher rather than to any caller.
    /// </summary>
    private async void QuarterlyTaxFormsViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        try
        {
            if (string.Equals(e.PropertyName, nameof(SelectedQtrYearToCalculate), StringComparison.OrdinalIgnoreCase))
            {
                await OnSelectedQtrYearToCalculateChangedAsync(SelectedQtrYearToCalculate);
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue getting the selected quarter's information.");
            WpfMessageBox.Show(WpfWindow, "There was an issue getting the selected quarter's information. Please try again.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
    }

    /// <summary>
    /// Loads the quarter's PRTAX rows and its QuarterlyTax record, or creates one if none exists.
    /// It then refreshes the per-quarter rates used by the deposit calculation, showing a busy
    /// indicator throughout.
    /// </summary>
    public async Task OnSelectedQtrYearToCalculateChangedAsync(QuarterlyTaxYearAndQuarter? value)
    {
        var percentDivisor = 100;
        try
        {
            // Only one load runs at a time. The finally block releases the semaphore and hides the
            // busy indicator even when a query throws.
            await sem.WaitAsync();
            ShowBusy("Loading Data");
            // Both queries take year and quarter from the SelectedQtrYearToCalculate property.
            await _calculatedQtrRecordsTable.PrepareWahooQueryAndReadResults(
                              $"SELECT * FROM {nameof(PRTAX)} WHERE PRYear={SelectedQtrYearToCalculate?.PrYear} AND PRQtr={SelectedQtrYearToCalculate?.PrQuarter}");
            await QuarterlyTaxTable.PrepareWahooQueryAndReadResults(
                $"SELECT * FROM {nameof(QuarterlyTax)} WHERE PrYear={SelectedQtrYearToCalculate?.PrYear} AND PrQtr={SelectedQtrYearToCalculate?.PrQuarter}");

            CurrentItem = QuarterlyTaxTable.Rows.FirstOrDefault();

            // With no saved record, a new row is created carrying the selected year, quarter and
            // UncalcedEmployerId, and its lists stay unchanged.
            if (CurrentItem is null)
            {
                CurrentItem = QuarterlyTaxTable.NewRow(true);
                CurrentItem.PrYear = SelectedQtrYearToCalculate?.PrYear ?? default;
                CurrentItem.PrQtr = SelectedQtrYearToCalculate?.PrQuarter ?? default;
                CurrentItem.EmployerId = UncalcedEmployerId;
            }
            else
            {
                // One serializer handles both XML columns because they share the same collection
                // type. An empty or null column leaves the matching list as it was.
                XmlSerializer serializer =
                    new XmlSerializer(typeof(SynchronizedObservableCollection<DatedAmount>));
                if (!string.IsNullOrEmpty(CurrentItem.ByDayLiabilities))
                {
                    using (TextReader reader = new StringReader(CurrentItem.ByDayLiabilities))
                    {
                        using (var xmlReader = System.Xml.XmlReader.Create(reader))
                        {
                            if (serializer.Deserialize(xmlReader) is SynchronizedObservableCollection<DatedAmount>
                                liabilityByDayList)
                                CurrentItem.LiabilityByDayList = liabilityByDayList;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(CurrentItem.IrsDeposits))
                {
                    using (TextReader reader = new StringReader(CurrentItem.IrsDeposits))
                    {
                        using (var xmlReader = System.Xml.XmlReader.Create(reader))
                        {
                            if (serializer.Deserialize(xmlReader) is SynchronizedObservableCollection<DatedAmount>
                                depositsByDay)
                                CurrentItem.IrsDepositsList = depositsByDay;
                        }
                    }
                }
            }

            // GetQuarterDateRange takes the quarter before the year. The quarter's last day
            // selects which rate table values apply.
            var (_, endOfQuarter) = PdfFormBuilderBase.GetQuarterDateRange(SelectedQtrYearToCalculate?.PrQuarter ?? 0,
                SelectedQtrYearToCalculate?.PrYear ?? 0);
            _ficaMax = TaxTables.GetFicaMax(endOfQuarter);
            _electionWorkerFedWageBase = TaxTables.GetElectionWorkerFedMinWageBase(endOfQuarter) ?? 0;
            _electionWorkerFicaWageBase = TaxTables.GetElectionWorkerFicaMinWageBase(endOfQuarter) ?? 0;
            _qtrFicaMax = TaxTables.GetFicaMax(endOfQuarter) ?? 0;
            // The division binds before ??, so a table value of 6.2 becomes 0.062, and a missing
            // rate becomes 0.
            _qtrFicaEmployeeRate = TaxTables.GetFicaEmployeeRate(endOfQuarter) / percentDivisor ?? 0;
            _qtrFicaEmployerRate = TaxTables.GetFicaEmployerRate(endOfQuarter) / percentDivisor ?? 0;
            _qtrMedRate = TaxTables.GetMedicareRate(endOfQuarter) / percentDivisor ?? 0;
            _additionalMedRate = TaxTables.GetAdditionalMedicareRate(endOfQuarter) / percentDivisor ?? 0;
            _additionalMedWageBase = TaxTables.GetAdditionalMedicareWageBase(endOfQuarter) ?? 0;

            // Notifies the UI to recompute these derived properties, because CurrentItem and its
            // lists changed without raising them.
            OnPropertyChanged(nameof(TotalIrsPayments));
            OnPropertyChanged(nameof(CanUncalculate));
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue getting the selected quarter's information.");
            WpfMessageBox.Show(WpfWindow, "There was an issue getting the selected quarter's information. Please try again.", "Load Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: e);
        }
        finally
        {
            HideBusy();
            sem.Release();
        }
    }

    /// <summary>
    /// Compares six quarterly sums from _taxByDayTable with the matching QTD columns of
    /// _calculatedQtrRecordsTable. It calls Debugger.Break for each pair that differs and continues
    /// to the next check; it returns nothing and does not change data.
    /// </summary>
    private void VerifyTotals()
    {
        var taxFicaWage = _taxByDayTable.Rows.Sum(sm => sm.TaxableEarnings);
        var qtrFicaWage = _calculatedQtrRecordsTable.Rows.Sum(sm => sm.QTDFicaWages);
        if (taxFicaWage != qtrFicaWage) Debugger.Break();

        var taxDeferredDed = _taxByDayTable.Rows.Sum(sm => sm.DeferredDed);
        var qtrDeferredDed = _calculatedQtrRecordsTable.Rows.Sum(sm => sm.QTDDeferredTax);
        if (taxDeferredDed != qtrDeferredDed) Debugger.Break();

        var taxExemptDed = _taxByDayTable.Rows.Sum(sm => sm.ExemptDed);
        var qtrExemptDed = _calculatedQtrRecordsTable.Rows.Sum(sm => sm.QTDExemptTax);
        if (taxExemptDed != qtrExemptDed) Debugger.Break();

        var taxFedWith = _taxByDayTable.Rows.Sum(sm => sm.FedWithholding);
        var qtrFedWith = _calculatedQtrRecordsTable.Rows.Sum(sm => sm.QTDFedTax);
        if (taxFedWith != qtrFedWith) Debugger.Break();

        var taxFicaWith = _taxByDayTable.Rows.Sum(sm => sm.FicaWitholding);
        var qtrFicaWith = _calculatedQtrRecordsTable.Rows.Sum(sm => sm.QTDFicaTax);
        if (taxFicaWith != qtrFicaWith) Debugger.Break();

        var taxMedWith = _taxByDayTable.Rows.Sum(sm => sm.MedWithholding);
        var qtrMedWith = _calculatedQtrRecordsTable.Rows.Sum(sm => sm.QTDMedTax);
        if (taxMedWith != qtrMedWith) Debugger.Break();
    }
}
