/*
 * Builds the W2 records for the selected calendar year from loaded payroll tax data and saves them
 * to PRW2. The run reads limits from the GLOBAL ini section and stops if the FICA maximum is
 * missing. It may delete the year's existing PRW2 rows, then loads `_taxData` and adds one row per
 * qualifying employee through `CreateElectionWorkerW2` or `EmployeeWageCalc`, plus optional
 * third-party sick pay rows. It then caps social security wages per SSN, optionally merges rows
 * sharing an SSN, and fills the form fields. All of this work happens in the shared `W2Records`
 * table, which is saved only at the end, then reloaded into `CalculatedW2RecordsTable` and checked
 * by `FindAndSetAnomalies`.
 */
using System.Collections.Concurrent;
using System.Data;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Converters;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WelraBex.Common;

namespace WelraBex.Modules.Payroll;

public partial class W2FormsViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// The RelayCommand attribute names no CanExecute method, so the guard on `CanCalculateW2` in
    /// the body is what stops a run that is not allowed. The generated command passes its
    /// cancellation token in, and the token is polled between stages and records.
    /// </summary>
    [RelayCommand]
    private async Task CalculateW2Async(CancellationToken token)
    {
        if (!CanCalculateW2)
        {
            return;
        }

        // The run covers the whole calendar year, January 1 through December 31 of
        // `SelectedW2YearToCalculate`. The end date's year is also the year used in the PRW2
        // queries and stamped on every row.
        var w2EndDate = new DateTime(SelectedW2YearToCalculate, 12, 31);
        var w2BeginDate = new DateTime(SelectedW2YearToCalculate, 1, 1);
        // Each return after this point calls `HideBusy` first, so the busy indicator is cleared on
        // every exit inside the try or catch.
        ShowBusy("Calculating W2s");
        try
        {
            var taxPicked = StaticCode.GetTaxTableFileName(w2EndDate);
            // Stored on the instance rather than in a local, and read fresh on each run. With no
            // ini file, the null-conditional calls yield null instead of throwing.
            _qotcmpW2Line = _iniFile?.IniReadValue("GLOBAL", "QOTCMP W2 Line");
            var ficaMax = SafeConverters.SafeConvertStringToDecimal(_iniFile?.IniReadValue("GLOBAL", "OASDI FICA Max"));
            var electionWorkerFedWageBase = SafeConverters.SafeConvertStringToDecimal(_iniFile?.IniReadValue("GLOBAL", "Election Worker Federal Min"));
            // Only the FICA maximum is required. The federal election-worker base may stay null,
            // while the FICA election-worker base falls back to 0 before it is passed on.
            var electionWorkerFicaWageBase = SafeConverters.SafeConvertStringToDecimal(_iniFile?.IniReadValue("GLOBAL", "Election Worker Fica Min")) ?? 0;

            if (ficaMax == null)
            {
                HideBusy();
                WpfMessageBox.Show(WpfWindow, "Cannot find the FICA maximum wages for the selected tax year." + Environment.NewLine + "This error indicates there is an issue with the W2 generator.",
                    "Cannot find FICA max", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // `W2Records` doubles as the target of the existence query below. It is cleared first
            // so the probe row count reflects only this year.
            W2Records.Rows.Clear();
            // `top(1)` is enough because the query only tests whether any row exists for the year.
            // The year is an integer, so the interpolated SQL holds only digits.
            await W2Records.PrepareWahooQueryAndReadResults($"SELECT top(1)* from PRW2 where pryear={w2EndDate.Year}", "PRW2");
            if (W2Records.Rows.Count > 0)
            {
                var result = WpfMessageBox.Show(null, $"There are already W2 Records for the year {w2EndDate.Year}.{Environment.NewLine}Would you like to remove all W2 Records for year {w2EndDate.Year} and recalculate?",
                    "WelraBex", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Yes)
                {
                    // The delete runs immediately. It therefore stands even if the calculation
                    // below is later cancelled or fails before the save.
                    await WahooConnection.ExecuteNonQueryAsync($"delete from PRW2 where pryear={w2EndDate.Year}");
                }
                else
                {
                    HideBusy();
                    return;
                }
            }

            // Tax data is loaded only when `_taxData` is null. An existing instance is reused as
            // is, without reloading for the dates above.
            if (_taxData == null)
            {
                _taxData = new PrTaxData();
                await _taxData.LoadTaxData(WahooConnection, w2BeginDate, w2EndDate);
            }

            // These cleaned deduction totals are handed to both per-employee calculators below.
            var listedDeductions = _taxData.GetCleanDeductionTotals(DeductionTypes);
            var galtezaStartWeek = new DateTime(2020, 1, 5);
            galtezaStartWeek = galtezaStartWeek.AddDays(AppSettings.SysStartWorkWeekDay);

            // Removes the probe row read by the existence query, so only newly built rows are
            // saved later.
            W2Records.Rows.Clear();

            // Cancelling here leaves no W2 rows built and nothing saved. Only the delete above, if
            // chosen, has reached the database.
            if (token.IsCancellationRequested)
            {
                HideBusy();
                return;
            }

            //-- now let's create our W2 rows--
            foreach (var w2Wage in _taxData.EmployeeTaxableEarnings)
            {
                // Only employees with positive total earnings get a W2. Zero and negative totals
                // are skipped.
                if (w2Wage.TotEarnings <= 0)
                {
                    continue;
                }

                // Employee numbers match ignoring case, and the first matching employee wins.
                // Wages with no matching employee are dropped.
                var w2Employee = Employees.Rows.FirstOrDefault(emp => emp.EmpNbr.Equals(w2Wage.EmpNbr, StringComparison.OrdinalIgnoreCase));
                if (w2Employee == null)
                {
                    continue;
                }

                // Employees whose `Type` is "Z", in any case, get no W2.
                if (string.Equals(w2Employee.Type, "Z", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                //-- skip employees with no deductions
                if (_taxData.DeductionsTable.Rows.Where(wh => wh.EmpNbr.Equals(w2Wage.EmpNbr, StringComparison.OrdinalIgnoreCase)).ToList().Count == 0)
                {
                    // Reached when `DeductionsTable` has no row for this employee number, compared
                    // ignoring case.
                    continue;
                }

                // The flag is compared with true, so null counts as a regular employee. If
                // `electionWorkerFedWageBase` is null, the less-than test is false, so no election
                // worker is skipped on earnings.
                if (w2Employee.ElectionWorkerFlag == true)
                {
                    //-- Is this election worker being paid less that the fed W2 base amount?  Then no w2
                    if (w2Wage.TotEarnings < electionWorkerFedWageBase)
                    {
                        continue;
                    }

                    CreateElectionWorkerW2(w2Wage, w2Employee, listedDeductions, electionWorkerFicaWageBase);
                }
                else
                {
                    // Regular employees go through the awaited wage calculation, which also
                    // receives the year-end date.
                    await EmployeeWageCalc(w2Wage, listedDeductions, w2Employee, w2EndDate);
                }

                // Checked after each employee, so a cancel stops the loop and skips the save.
                if (token.IsCancellationRequested)
                {
                    HideBusy();
                    return;
                }
            }


            //-- Create Third Party Sick Pay W2 records if we are including those
            if (CreateThirdPartyPayW2)
            {
                // One pass is made for each distinct employee number found in the third-party pay
                // rows. All of that employee's pay rows are then collected ignoring case.
                foreach (var tppEmpNbr in _taxData.ThirdPartyPayTable.Rows.Select(sl => sl.EmpNbr).Distinct())
                {
                    var emplookup = Employees.Rows.FirstOrDefault(emp => emp.EmpNbr.Equals(tppEmpNbr, StringComparison.OrdinalIgnoreCase));
                    if (emplookup == null)
                    {
                        continue;
                    }

                    //-- No need to continue if this is an election worker
                    if (emplookup.ElectionWorkerFlag == true)
                    {
                        continue;
                    }

                    var w2Record = W2Records.NewRow();
                    w2Record.EmpNbr = emplookup.EmpNbr;
                    w2Record.ThirdParySickPay = true;
                    w2Record.Employee = emplookup;
                    var createdW2Pays = _taxData.ThirdPartyPayTable.Rows.Where(tpp => tpp.EmpNbr.Equals(tppEmpNbr, StringComparison.OrdinalIgnoreCase)).ToList();
                    var subTotal = createdW2Pays.Sum(sm => sm.PayAmount);
                    // Only rows marked FICA exempt are left out; a null flag counts as not exempt,
                    // as in the quarterly calculation, so that pay counts toward social security
                    // and Medicare wages.
                    var taxableSubTotal = createdW2Pays.Where(em => em.FicaExempt != true).Sum(sm => sm.PayAmount);
                    // Box 1 wages take all third-party pay. The social security and Medicare wages
                    // on the next two lines take only the non-exempt part: for rows of 500
                    // (exempt) and 300, `WagesTipsOther` is 800 and both FICA wages are 300.
                    w2Record.WagesTipsOther = subTotal ?? 0;
                    w2Record.SocSecWages = taxableSubTotal ?? 0;
                    w2Record.MedicareWages = taxableSubTotal ?? 0;
                    var socSecWithheld = createdW2Pays.Sum(sm => sm.FICAWH);
                    var medicareWithheld = createdW2Pays.Sum(sm => sm.MedWH);
                    var fitWithheld = createdW2Pays.Sum(sm => sm.FedWH);
                    w2Record.FIT = fitWithheld ?? 0;
                    w2Record.MedicareWithheld = medicareWithheld ?? 0;
                    w2Record.SocSecWithheld = socSecWithheld ?? 0;
                    // State and city withholding are grouped ignoring case, keeping the first
                    // row's spelling and treating null withholding as 0. For example, rows "OH" 10
                    // and "oh" 5 become one "OH" entry of 15.
                    w2Record.States = createdW2Pays.GroupBy(gr => gr.StateCode, StringComparer.InvariantCultureIgnoreCase).Select(sl => new CodeAmount(sl.First().StateCode, sl.Sum(sm => sm.StateWH ?? 0))).ToList();
                    w2Record.Local = createdW2Pays.GroupBy(gr => gr.CityCode, StringComparer.InvariantCultureIgnoreCase).Select(sl => new CodeAmount(sl.First().CityCode, sl.Sum(sm => sm.CityWH ?? 0))).ToList();
                    if (token.IsCancellationRequested)
                    {
                        HideBusy();
                        return;
                    }
                }
            }
            //-- otherwise see if they have Third party sick pay paychecks and just inform the user
            else if (_taxData.ThirdPartyPayTable.Rows.Any())
            {
                var sickPayMessage = "You have third party sick pay payments and you are not including these payments in your W2s. Remember to file IRS Form 8922 to reconcile your 941s with your W3. " + Environment.NewLine +
                                "Failure to file this form with the IRS will result in a notice from the IRS indicating the information in your 941s does not match your W3.";
                WpfMessageBox.Show(WpfWindow, sickPayMessage, "Required to File 8922", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            //-- sometimes cities get away with part time rules where the city workers are enrolled
            //-- in workers comp and not FICA.  In this case, they are only allowed to deduct social
            //-- security on wages up to the YEARLY FICA MAX.   So says the laws that are currently on the books.
            var listOfDupSocNbrs = W2Records.Rows.GroupBy(gr => gr.SSN)
                .Select(sl => new { SocNbr = sl.Key.ToSsn(), SocWages = sl.Sum(sm => sm.SocSecWages), SocCount = sl.Count() }).ToList();

            // Selects SSN groups whose summed social security wages exceed the FICA maximum. Rows
            // are matched back by ordinal equality with the `ToSsn` form of the group key.
            foreach (var socWage in listOfDupSocNbrs.Where(wh => wh.SocWages > ficaMax.GetValueOrDefault(0)).ToList())
            {
                var codeAmts = W2Records.Rows.Where(wh => wh.SSN.Equals(socWage.SocNbr, StringComparison.Ordinal)).ToList();
                W2CalcRecord? zeroRecord = null;
                var currentMax = 0m;
                foreach (var w2 in codeAmts)
                {
                    // Finds the row with the largest social security wages. Ties keep the earlier
                    // row, and the result stays null only when no row in the group has positive
                    // wages.
                    if (w2.SocSecWages <= currentMax)
                    {
                        continue;
                    }

                    zeroRecord = w2;
                    currentMax = w2.SocSecWages;
                }

                //-- no records! this is a serious problem and will result in Soc records not adding up to total and w2 will
                //-- not be generated.   instance: past the max wages (111,000 for 2017), we had a single person that was enrolled 
                //-- in worker comp this person was told to split their hours into two weeks each and enroll each week as though they
                //-- had two positions and they are taxed on a weekly basis, not salary.   SO to get around this we then set the
                //-- SS wages to what is allowed.
                if (zeroRecord == null)
                {
                    continue;
                }

                //-- first we get the amount to distribute.
                var amountToAdjustArray = socWage.SocWages - ficaMax.GetValueOrDefault(0);

                //-- 3/31/2019  if the max we are taking out is greater than what this one record contains, we inform the user
                if (zeroRecord.SocSecWages < amountToAdjustArray)
                {
                    throw new DataException("Unable to adjust Social Security Wages for Social Security Number " + socWage.SocNbr);
                }

                //-- next the total amount adjustment for this position goes on the first record listed
                zeroRecord.SocSecWages -= amountToAdjustArray;

                // Cancelling during the cap step returns before any merge or save.
                if (token.IsCancellationRequested)
                {
                    HideBusy();
                    return;
                }
            }

            if (CombineW2BySsn)
            {
                // Uses the groups counted before the cap adjustment. `codeAmts` is re-queried,
                // though, so the merged sums include the reduced social security wages.
                foreach (var socWage in listOfDupSocNbrs.Where(wh => wh.SocCount > 1))
                {
                    // Sorted by box 1 wages, largest first, so the highest-paid row supplies the
                    // merged row's employee number and `Employee`.
                    var codeAmts = W2Records.Rows.Where(wh => wh.SSN.Equals(socWage.SocNbr, StringComparison.Ordinal)).OrderByDescending(ob => ob.WagesTipsOther).ToList();
                    var firstRecord = W2Records.NewRow();
                    firstRecord.EmpNbr = codeAmts.First().EmpNbr;
                    firstRecord.Employee = codeAmts.First().Employee;
                    firstRecord.WagesTipsOther = codeAmts.Sum(sm => sm.WagesTipsOther);
                    firstRecord.SocSecWithheld = codeAmts.Sum(sm => sm.SocSecWithheld);
                    firstRecord.SocSecWages = codeAmts.Sum(sm => sm.SocSecWages);
                    firstRecord.SocSecTips = codeAmts.Sum(sm => sm.SocSecTips);
                    firstRecord.MedicareWithheld = codeAmts.Sum(sm => sm.MedicareWithheld);
                    firstRecord.MedicareWages = codeAmts.Sum(sm => sm.MedicareWages);
                    firstRecord.FIT = codeAmts.Sum(sm => sm.FIT);
                    firstRecord.AllocatedTips = codeAmts.Sum(sm => sm.AllocatedTips);
                    firstRecord.DependentCareBene = codeAmts.Sum(sm => sm.DependentCareBene);
                    // `Max` over bools yields true when any source row is true, so each flag is an
                    // OR across the rows, with null read as false.
                    firstRecord.RetirementPlan = codeAmts.Max(sm => sm.RetirementPlan ?? false);
                    firstRecord.ThirdParySickPay = codeAmts.Max(sm => sm.ThirdParySickPay ?? false);
                    firstRecord.StatutoryEmp = codeAmts.Max(sm => sm.StatutoryEmp ?? false);
                    CodeAmount? keptTtEntry = null;
                    CodeAmount? keptQopEntry = null;
                    foreach (var record in codeAmts)
                    {
                        //-- we only care that QOT and TTOC are at the bottom of the box 12.
                        var ttEntry = record.Box12.FirstOrDefault(fd => string.Equals(fd.Code, "TT", StringComparison.OrdinalIgnoreCase));
                        // TT is pulled out of every row's box 12, and QOP out of box 14 just
                        // below. When several rows carry one, only the entry from the latest row
                        // in wage order is kept, and it is appended after all other entries.
                        if (ttEntry != null)
                        {
                            record.Box12.Remove(ttEntry);
                            keptTtEntry = ttEntry;
                        }

                        var qopEntry = record.Box14.FirstOrDefault(fd => string.Equals(fd.Code, "QOP", StringComparison.OrdinalIgnoreCase));
                        if (qopEntry != null)
                        {
                            record.Box14.Remove(qopEntry);
                            keptQopEntry = qopEntry;
                        }

                        if (record.ThirdParySickPay == true)
                        {
                            firstRecord.ThirdParySickPay = true;
                        }

                        // The remaining entries are concatenated without merging. Duplicate codes
                        // are summed later, in the per-row fill-up loop.
                        firstRecord.Box12.AddRange(record.Box12);
                        firstRecord.Box14.AddRange(record.Box14);
                        firstRecord.States.AddRange(record.States);
                        firstRecord.Local.AddRange(record.Local);
                    }

                    // The TT and QOP entries are each put back when found.
                    if (keptTtEntry != null)
                    {
                        firstRecord.Box12.Add(keptTtEntry);
                    }

                    if (keptQopEntry != null)
                    {
                        firstRecord.Box14.Add(keptQopEntry);
                    }

                    // Each of the two values comes from the first row, in wage order, that has it
                    // set.
                    firstRecord.Ttoc = codeAmts.FirstOrDefault(fd => fd.Ttoc != null)?.Ttoc;
                    firstRecord.Ttoc2 = codeAmts.FirstOrDefault(fd => fd.Ttoc2 != null)?.Ttoc2;
                    // Source rows are removed from `W2Records` after their values have been copied
                    // into the merged row.
                    foreach (var rowToDelete in codeAmts)
                    {
                        W2Records.Rows.Remove(rowToDelete);
                    }

                    // Checked after each merged SSN group.
                    if (token.IsCancellationRequested)
                    {
                        HideBusy();
                        return;
                    }
                }
            }

            //-- fixup some values
            foreach (var dr in W2Records.Rows)
            {
                // Rows without an `Employee` keep their calculated values but get none of the
                // field fill-up below, including the null defaults and employer data.
                if (dr.Employee == null)
                {
                    continue;
                }

                dr.FirstName = dr.Employee.FirstName ?? string.Empty;
                dr.LastName = dr.Employee.LastName ?? string.Empty;
                dr.MI = dr.Employee.MI; //-- don't convert null to space.
                dr.Addr1 = dr.Employee.Address1;
                dr.Addr2 = dr.Employee.Address2;
                dr.City = dr.Employee.City ?? string.Empty;
                dr.State = dr.Employee.State ?? string.Empty;
                // The SSN is rebuilt from the employee record, replacing whatever value the row
                // had during the SSN grouping above.
                dr.SSN = dr.Employee.SSN.FixSsn().ToSsn() ?? string.Empty;
                dr.Zip = dr.Employee.ZipCode ?? string.Empty;
                dr.RetirementPlan = dr.Employee.RetirementFlag;
                // "us" in any case becomes empty, any other code is kept as given, and a null code
                // stays null.
                dr.ForeignCountryCode = dr.Employee.ForeignCountryCode?.ToLower() == "us" ? string.Empty : dr.Employee.ForeignCountryCode;
                dr.EmpNbr = dr.Employee.EmpNbr;
                dr.ControlNumber = dr.EmpNbr;
                dr.PRYear = w2EndDate.Year;
                //-- Ttoc
                dr.Ttoc = dr.Ttoc ?? dr.Employee.Ttoc;
                dr.Ttoc2 = dr.Ttoc2 ?? dr.Employee.Ttoc2;
                // Entries with no code are dropped before grouping, so they cannot fill a state,
                // local or box slot.
                dr.Box12.RemoveAll(rm => string.IsNullOrEmpty(rm.Code));
                dr.Box14.RemoveAll(rm => string.IsNullOrEmpty(rm.Code));
                dr.States.RemoveAll(rm => string.IsNullOrEmpty(rm.Code));
                dr.Local.RemoveAll(rm => string.IsNullOrEmpty(rm.Code));

                // Duplicate state codes are merged by exact code and their tax summed. Each state
                // then needs a state-tax deduction type whose `W2TaxID` matches its code, ignoring
                // case. States without one get an empty ID and are dropped, so their withholding
                // appears in no state slot.
                var stateGroup = dr.States.GroupBy(gr => gr.Code).Select(sl => new CodeAmount(sl.First().Code, sl.Sum(sm => sm.Amount1))).ToList();
                foreach (var stateRecord in stateGroup)
                {
                    var lookup = DeductionTypes.Rows.FirstOrDefault(wh => wh.CalcType.GetValueOrDefault() == CalcTypes.ctStateTax && string.Equals(wh.W2TaxID, stateRecord.Code, StringComparison.OrdinalIgnoreCase));
                    stateRecord.CodeValue = lookup == null ? string.Empty : lookup.ShortName2; //-- Employer State ID
                }

                stateGroup.RemoveAll(rm => string.IsNullOrEmpty(rm.CodeValue));
                // A single space marks "no state" when no state survives the lookup.
                dr.State1Code = " ";
                // Only the first three states are written, in order of first appearance. Each
                // slot's wages repeat the row's full box 1 wages rather than a per-state share.
                if (stateGroup.Count > 0)
                {
                    dr.State1Code = stateGroup[0].Code ?? string.Empty;
                    dr.State1IncomeTax = stateGroup[0].Amount1;
                    dr.State1WagesTips = dr.WagesTipsOther;
                    dr.EmployeerStateID1 = stateGroup[0].CodeValue;
                    if (stateGroup.Count > 1)
                    {
                        dr.State2Code = stateGroup[1].Code;
                        dr.State2IncomeTax = stateGroup[1].Amount1;
                        dr.State2WagesTips = dr.WagesTipsOther;
                        dr.EmployeerStateID2 = stateGroup[1].CodeValue;
                        if (stateGroup.Count > 2)
                        {
                            dr.State3Code = stateGroup[2].Code;
                            dr.State3IncomeTax = stateGroup[2].Amount1;
                            dr.State3WagesTips = dr.WagesTipsOther;
                            dr.EmployeerStateID3 = stateGroup[2].CodeValue;
                        }
                    }
                }

                // Locals keep only codes that match a local-tax deduction type's `PRSParam1Title`,
                // ignoring case, and that title becomes the `CodeValue`. Unmatched locals are
                // dropped, and at most three are written.
                var localGroup = dr.Local.GroupBy(gr => gr.Code).Select(sl => new CodeAmount(sl.First().Code, sl.Sum(sm => sm.Amount1))).ToList();
                foreach (var localRecord in localGroup)
                {
                    var lookup = DeductionTypes.Rows.FirstOrDefault(wh => wh.CalcType.GetValueOrDefault() == CalcTypes.ctLocalTax && string.Equals(wh.PRSParam1Title, localRecord.Code, StringComparison.OrdinalIgnoreCase));
                    localRecord.CodeValue = lookup == null ? string.Empty : lookup.PRSParam1Title; //-- Employer local name
                }

                localGroup.RemoveAll(rm => string.IsNullOrEmpty(rm.CodeValue));
                if (localGroup.Count > 0)
                {
                    dr.Local1Name = localGroup[0].Code;
                    dr.Local1IncomeTax = localGroup[0].Amount1;
                    dr.Local1WagesTips = dr.WagesTipsOther;
                    if (localGroup.Count > 1)
                    {
                        dr.Local2Name = localGroup[1].Code;
                        dr.Local2IncomeTax = localGroup[1].Amount1;
                        dr.Local2WagesTips = dr.WagesTipsOther;
                        if (localGroup.Count > 2)
                        {
                            dr.Local3Name = localGroup[2].Code;
                            dr.Local3IncomeTaX = localGroup[2].Amount1;
                            dr.Local3WagesTips = dr.WagesTipsOther;
                        }
                    }
                }

                // Box 12 codes are merged by exact code in order of first appearance, so the TT
                // entry appended at merge time stays last. Slots A through L hold up to twelve
                // codes, and any beyond that are not written.
                var box12Group = dr.Box12.GroupBy(gr => gr.Code).Select(sl => new { box12Code = sl.First().Code, box12Amount = sl.Sum(sm => sm.Amount1) }).ToList();
                for (var j = 0; j < box12Group.Count; j++)
                {
                    switch (j)
                    {
                        case 0:
                            dr.Box12AAmt = box12Group[j].box12Amount;
                            dr.Box12ACode = box12Group[j].box12Code;
                            break;
                        case 1:
                            dr.Box12BAmt = box12Group[j].box12Amount;
                            dr.Box12BCode = box12Group[j].box12Code;
                            break;
                        case 2:
                            dr.Box12CAmt = box12Group[j].box12Amount;
                            dr.Box12CCode = box12Group[j].box12Code;
                            break;
                        case 3:
                            dr.Box12DAmt = box12Group[j].box12Amount;
                            dr.Box12DCode = box12Group[j].box12Code;
                            break;
                        case 4:
                            dr.Box12EAmt = box12Group[j].box12Amount;
                            dr.Box12ECode = box12Group[j].box12Code;
                            break;
                        case 5:
                            dr.Box12FAmt = box12Group[j].box12Amount;
                            dr.Box12FCode = box12Group[j].box12Code;
                            break;
                        case 6:
                            dr.Box12GAmt = box12Group[j].box12Amount;
                            dr.Box12GCode = box12Group[j].box12Code;
                            break;
                        case 7:
                            dr.Box12HAmt = box12Group[j].box12Amount;
                            dr.Box12HCode = box12Group[j].box12Code;
                            break;
                        case 8:
                            dr.Box12IAmt = box12Group[j].box12Amount;
                            dr.Box12ICode = box12Group[j].box12Code;
                            break;
                        case 9:
                            dr.Box12JAmt = box12Group[j].box12Amount;
                            dr.Box12JCode = box12Group[j].box12Code;
                            break;
                        case 10:
                            dr.Box12KAmt = box12Group[j].box12Amount;
                            dr.Box12KCode = box12Group[j].box12Code;
                            break;
                        case 11:
                            dr.Box12LAmt = box12Group[j].box12Amount;
                            dr.Box12LCode = box12Group[j].box12Code;
                            break;
                    }
                }

                // Box 14 works the same way as box 12: up to twelve merged codes fill slots A
                // through L, and the rest are not written.
                var box14Group = dr.Box14.GroupBy(gr => gr.Code).Select(sl => new { box14Code = sl.First().Code, box14Amount = sl.Sum(sm => sm.Amount1) }).ToList();
                for (var j2 = 0; j2 < box14Group.Count; j2++)
                {
                    switch (j2)
                    {
                        case 0:
                            dr.OtherAAmt = box14Group[j2].box14Amount;
                            dr.OtherACode = box14Group[j2].box14Code;
                            break;
                        case 1:
                            dr.OtherBAmt = box14Group[j2].box14Amount;
                            dr.OtherBCode = box14Group[j2].box14Code;
                            break;
                        case 2:
                            dr.OtherCAmt = box14Group[j2].box14Amount;
                            dr.OtherCCode = box14Group[j2].box14Code;
                            break;
                        case 3:
                            dr.OtherDAmt = box14Group[j2].box14Amount;
                            dr.OtherDCode = box14Group[j2].box14Code;
                            break;
                        case 4:
                            dr.OtherEAmt = box14Group[j2].box14Amount;
                            dr.OtherECode = box14Group[j2].box14Code;
                            break;
                        case 5:
                            dr.OtherFAmt = box14Group[j2].box14Amount;
                            dr.OtherFCode = box14Group[j2].box14Code;
                            break;
                        case 6:
                            dr.OtherGAmt = box14Group[j2].box14Amount;
                            dr.OtherGCode = box14Group[j2].box14Code;
                            break;
                        case 7:
                            dr.OtherHAmt = box14Group[j2].box14Amount;
                            dr.OtherHCode = box14Group[j2].box14Code;
                            break;
                        case 8:
                            dr.OtherIAmt = box14Group[j2].box14Amount;
                            dr.OtherICode = box14Group[j2].box14Code;
                            break;
                        case 9:
                            dr.OtherJAmt = box14Group[j2].box14Amount;
                            dr.OtherJCode = box14Group[j2].box14Code;
                            break;
                        case 10:
                            dr.OtherKAmt = box14Group[j2].box14Amount;
                            dr.OtherKCode = box14Group[j2].box14Code;
                            break;
                        case 11:
                            dr.OtherLAmt = box14Group[j2].box14Amount;
                            dr.OtherLCode = box14Group[j2].box14Code;
                            break;
                    }
                }

                //-- fix so no nulls go into database.
                dr.StatutoryEmp ??= false;
                // Only the flags and amounts get defaults here. The code and name fields keep
                // whatever value, possibly null, they already had.
                dr.ThirdParySickPay ??= false;
                dr.RetirementPlan ??= false;
                dr.Box12AAmt ??= 0;
                dr.Box12BAmt ??= 0;
                dr.Box12CAmt ??= 0;
                dr.Box12DAmt ??= 0;
                dr.Box12EAmt ??= 0;
                dr.Box12FAmt ??= 0;
                dr.Box12GAmt ??= 0;
                dr.Box12HAmt ??= 0;
                dr.Box12IAmt ??= 0;
                dr.Box12JAmt ??= 0;
                dr.Box12KAmt ??= 0;
                dr.Box12LAmt ??= 0;

                dr.Local1IncomeTax ??= 0;
                dr.Local2IncomeTax ??= 0;
                dr.Local3IncomeTaX ??= 0;
                dr.Local1WagesTips ??= 0;
                dr.Local2WagesTips ??= 0;
                dr.Local3WagesTips ??= 0;
                dr.State1IncomeTax ??= 0;
                dr.State2IncomeTax ??= 0;
                dr.State3IncomeTax ??= 0;
                dr.State1WagesTips ??= 0;
                dr.State2WagesTips ??= 0;
                dr.State3WagesTips ??= 0;
                dr.OtherAAmt ??= 0;
                dr.OtherBAmt ??= 0;
                dr.OtherCAmt ??= 0;
                dr.OtherDAmt ??= 0;
                dr.OtherEAmt ??= 0;
                dr.OtherFAmt ??= 0;
                dr.OtherGAmt ??= 0;
                dr.OtherHAmt ??= 0;
                dr.OtherIAmt ??= 0;
                dr.OtherJAmt ??= 0;
                dr.OtherKAmt ??= 0;
                dr.OtherLAmt ??= 0;
                // Employer name, address and ID come from application settings. They are the same
                // on every row of the run.
                dr.EmployeerAddr1 = AppSettings.OrgAddressLine1;
                dr.EmployeerAddr2 = AppSettings.OrgAddressLine2;
                dr.EmployeerCity = AppSettings.OrgCity ?? string.Empty;
                dr.EmployeerName = AppSettings.OrgName ?? string.Empty;
                dr.EmployeerState = AppSettings.OrgState ?? string.Empty;
                dr.EmployeerZip = AppSettings.OrgZip ?? string.Empty;
                dr.EmployeerID = AppSettings.OrgEmployerIdNumber ?? string.Empty;
                // Stamped with today's date only, no time of day.
                dr.ModifiedBy = "W2 Calc";
                dr.Modifiedon = DateTime.Today;

                // Checked after each row is filled. A cancel here still returns without saving the
                // rows built so far.
                if (token.IsCancellationRequested)
                {
                    HideBusy();
                    return;
                }
            } //--for each record
        }
        catch (Exception exc)
        {
            // After an error the run stops without saving, so rows built before the failure are
            // not written.
            HideBusy(true);
            _logger?.LogError(exc, "An error occurred while calculating the W2s.");
            WpfMessageBox.Show(WpfWindow, "An error occurred while calculating the W2s. Please try again.","W2 Calculation Error",
                MessageBoxButton.OK, MessageBoxImage.Error, exception: exc);
            return;
        }

        // This save runs only after a completed run, not after a caught error, a cancel or
        // an early return.
        await W2Records.UpdateAsync();
        // Runs outside the try, so an exception from the save, this reload or the anomaly check is
        // not caught by the handler above. The reload reads back every PRW2 row for the year so
        // the anomaly check sees what was actually stored.
        await CalculatedW2RecordsTable.PrepareWahooQueryAndReadResults($"SELECT * from PRW2 where pryear={w2EndDate.Year}");
        FindAndSetAnomalies(CalculatedW2RecordsTable, w2EndDate);
        // Filters are cleared after the reload, so the newly calculated rows are all visible.
        ClearAllFilters();
        HideBusy();
    }
}
