/*
 * Handles W-2 output and the W-3 summary for this payroll view model. Generated W-2 PDFs are saved
 * per employee into document management by sending commands to a separate document window, merging
 * multi-form employees into one temporary PDF first. Calculated W-2 rows are checked against
 * expected Social Security and Medicare withholding from rates in the ini file. A W3Record is
 * built from the selected W-2 rows by summing amounts, resolving the state code and adding
 * third-party sick pay withholding read from the database. Box12Data adds box 12 amounts into an
 * RwRecord by code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Common.Pdf;
using Syncfusion.Pdf;
using WahooORM;
using static Galteza.Data.Converters.SafeConverters;
using DocumentAttachReference = Galteza.Data.Enums.DocumentRefTypes;

namespace WelraBex.Modules.Payroll;

public partial class W2FormsViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Employee ids and this year's existing links in category 17 are loaded once before the loop,
    /// so each employee group is matched against these in-memory rows.
    /// </summary>
    private async Task SaveW2ToDocumentManagement(SynchronizedObservableCollection<PdfForm> formList)
    {
        try
        {
            ShowBusy("Preparing to save documents.");
            var empTable = new WahooTable<PrFile>();
            WahooTableConfiguration(empTable);
            await empTable.PrepareWahooQueryAndReadResults("SELECT EmpNbr, PrFileId FROM PrFile");

            var docLinksTable = new WahooTable<DocumentLinks>();
            WahooTableConfiguration(docLinksTable);

            var query = "SELECT RefType1, RefInt1, RefType2, RefInt2, DocumentFileId FROM DocumentLinks " +
                           $"WHERE CategoryId={17} " +
                           $"AND RefInt2={SelectedW2YearToCalculate}";
            await docLinksTable.PrepareWahooQueryAndReadResults(query);

            // Forms are grouped by employee number, so each employee ends up with one linked
            // document however many PDFs were generated for them.
            var groupedForms = formList.GroupBy(gb => gb.EmployeeNumber);
            foreach (var group in groupedForms)
            {

                ShowBusy("Saving W2 for employee " + group.Key);
                string forSavePath;
                if (group.Count() > 1)
                {
                    //mulitple forms convert to single 
                    var forMerge = group.Select(gb => gb.FilePath).ToArray();
                    // The merged PDF is written to a randomly named file under the local temp
                    // path, so employees never overwrite one another's merged output.
                    var fileCombine = new PdfDocument();
                    fileCombine.EnableMemoryOptimization = false;
                    PdfDocument.Merge(fileCombine, forMerge);

                    // combine filePath
                    string random = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
                    forSavePath = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, random + ".pdf");
                    fileCombine.Save(forSavePath);
                    fileCombine.Close(true);
                    fileCombine.Dispose();
                }
                else
                {
                    forSavePath = group.First().FilePath;
                }

                // A group whose chosen path is null or empty is skipped without sending any
                // command to the document window.
                if (string.IsNullOrEmpty(forSavePath)) continue;

                //test if there is an existing link already
                var empId = empTable.Rows.FirstOrDefault(fd => fd.EmpNbr.Equals(group.Key, StringComparison.OrdinalIgnoreCase))?.PrFileId;
                // A link counts as existing when either reference slot points at this employee;
                // the year is already restricted by the query on RefInt2.
                var existingLink = docLinksTable.Rows.FirstOrDefault(fd =>
                    fd.RefType1 == (byte)DocumentAttachReference.Employee && fd.RefInt1 == empId
                    ||
                    fd.RefType2 == (byte)DocumentAttachReference.Employee && fd.RefInt2 == empId);
                if (existingLink != null)
                {
                    // The old document is deleted before the new one is created, so the employee
                    // keeps a single W-2 document for the year.
                    await SendCallIpcToDocumentWindow(new DocumentDataForIpc()
                    {
                        Command = DocumentCommands.DeleteLinkDocument,
                        RefInt1 = existingLink?.DocumentFileId
                    }, true);
                }

                // This wait runs for every employee, whether or not a delete was sent.
                await Task.Delay(1500); //give document window time to delete link document

                // LinkDescription joins the employee number and the file path with a comma. The
                // effective date is 31 December of the selected year, and UserCanDelete is true
                // only when an earlier link was replaced.
                var newDocToIpc = new DocumentDataForIpc()
                {
                    Command = DocumentCommands.CreateAndLinkDocument,
                    LinkDescription = group.Key + "," + forSavePath,
                    Soe = SystemsOfAccounting.PR,
                    RefType1 = (byte)DocumentAttachReference.Employee,
                    RefInt1 = empId,
                    RefInt2 = SelectedW2YearToCalculate,
                    CategoryId = 17,
                    EffDate = new DateTime(SelectedW2YearToCalculate, 12, 31).Date,
                    UserCanDelete = existingLink != null
                };
                await SendCallIpcToDocumentWindow(newDocToIpc, true);
                await Task.Delay(3000);
                // Each employee ends with HideBusy(false), and only the final call after the loop
                // passes true.
                HideBusy(false);
            }

            HideBusy(true);

        }
        catch (Exception ex)
        {
            // Any failure stops the remaining employees. It is logged, shown to the user with the
            // exception attached, and the busy indicator is cleared.
            _logger?.LogError(ex, "An error occurred while saving W2s to Document Management.");
            WpfMessageBox.Show(WpfWindow,
                "An error occurred while saving W2s to Document Management. Please try again.",
                "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                MessageBoxOptions.None, 0, ex);
            HideBusy(true);
        }
    }

    /// <summary>
    /// Expected withholding is computed and compared for every row of CalculatedW2RecordsTable; the
    /// two parameters are not read.
    /// </summary>
    private void FindAndSetAnomalies(WahooTable<PRW2> w2RecordsTable, DateTime w2EndDate)
    {
        // A missing ini file or value goes through SafeConvertStringToDecimal, whose result then
        // becomes the rate.
        var ssRate = SafeConvertStringToDecimal(_iniFile?.IniReadValue("GLOBAL", "OASDI FICA Rate"));
        var medRate = SafeConvertStringToDecimal(_iniFile?.IniReadValue("GLOBAL", "MEDI FICA Rate"));
        foreach (var rw in CalculatedW2RecordsTable.Rows)
        {
            // Social Security tips are added to wages before the rate is applied. For example, 900
            // wages plus 100 tips at a rate of 0.062 gives an expected 62.
            var preSsWages = rw.SocSecWages + rw.SocSecTips;
            rw.ExpectedFicaWithhold = preSsWages * ssRate;

            rw.ExpectedMediWithhold = rw.MedicareWages * medRate;

            // A row is flagged only when the difference is strictly greater than
            // WithholdingVariance, and a null expected value counts as zero.
            if (Math.Abs(rw.ExpectedFicaWithhold.GetValueOrDefault() - rw.SocSecWithheld) > WithholdingVariance)
            {
                rw.HasAnomaly = true;
                rw.AnomalyList.Add(new TaxAnomaly("Social Security withholding does not match expected withholding.",
                    rw.SocSecWithheld, rw.ExpectedFicaWithhold));
            }

            // The two checks are independent, so one row can collect both anomalies.
            if (Math.Abs(rw.ExpectedMediWithhold.GetValueOrDefault() - rw.MedicareWithheld) <= WithholdingVariance) continue;

            rw.HasAnomaly = true;
            rw.AnomalyList.Add(new TaxAnomaly("Medicare withholding does not match expected withholding.", rw.MedicareWithheld,
                rw.ExpectedMediWithhold));
        }
    }

    /// <summary>
    /// The code is upper-cased first, so "d" counts the same as "D". Any code not in the list,
    /// including an empty string, adds zero to the deferred compensation total.
    /// </summary>
    private static decimal AddDeferredAmount(string code, decimal amt)
    {
        return code.ToUpper() switch
        {
            "AA" or "BB" or "EE" or "D" or "E" or "F" or "G" or "H" or "S" or "Y" => amt,
            _ => 0.0m
        };
    }

    /// <summary>
    /// An empty selection returns a new W3Record with no fields set. Otherwise employer identity
    /// and address come from the first selected W-2, and contact details come from AppSettings.
    /// </summary>
    public async Task<W3Record> CalculateW3RecordAsync(ObservableCollection<object> selectedEmployeesList)
    {
        var calculatedW2DataList = selectedEmployeesList.Cast<PRW2>().ToWahooObservableCollection();

        var w3Rec = new W3Record();

        if (calculatedW2DataList.Count == 0)
        {
            return w3Rec;
        }

        w3Rec.KindOfPayer = SelectedEmploymentCode;
        w3Rec.KindOfEmployer = SelectedKindOfEmployer;
        // The W-2 count is the number of selected rows, not the number of distinct employees.
        w3Rec.NumberOfW2 = calculatedW2DataList.Count;

        w3Rec.EmployerIdentificationNumber = calculatedW2DataList.First().EmployeerID;
        w3Rec.EmployersName = calculatedW2DataList.First().EmployeerName;

        w3Rec.EmployerAddr1 = calculatedW2DataList.First().EmployeerAddr1;
        w3Rec.EmployerAddr2 = calculatedW2DataList.First().EmployeerAddr2;
        w3Rec.EmployerState = calculatedW2DataList.First().EmployeerState;
        w3Rec.EmployerCity = calculatedW2DataList.First().EmployeerCity;
        w3Rec.EmployerZip = calculatedW2DataList.First().EmployeerZip;


        w3Rec.EmployersTelephoneNumber = AppSettings.OrgMainPhone;
        w3Rec.EmployersContactPerson = AppSettings.OrgContactName;
        w3Rec.TitleOfContactPerson = AppSettings.OrgContactTitle;
        w3Rec.EmployersEmailAddress = AppSettings.OrgEmail;
        w3Rec.EmployersFaxNumber = AppSettings.OrgFax;

        w3Rec.FederalIncomeTax = calculatedW2DataList.Sum(sm => sm.FIT);
        w3Rec.AllocatedTips = calculatedW2DataList.Sum(sm => sm.AllocatedTips);

        // All three local tax slots are summed with nulls as zero, but only the first slot feeds
        // LocalWagesTips further down.
        w3Rec.LocalIncomeTax = calculatedW2DataList.Sum(sm => sm.Local1IncomeTax.GetValueOrDefault());
        w3Rec.LocalIncomeTax += calculatedW2DataList.Sum(sm => sm.Local2IncomeTax.GetValueOrDefault());
        w3Rec.LocalIncomeTax += calculatedW2DataList.Sum(sm => sm.Local3IncomeTaX.GetValueOrDefault());

        w3Rec.DependentCareBenefits = calculatedW2DataList.Sum(sm => sm.DependentCareBene);

        w3Rec.MedicareTax = calculatedW2DataList.Sum(sm => sm.MedicareWithheld);
        w3Rec.MedicareWages = calculatedW2DataList.Sum(sm => sm.MedicareWages);

        w3Rec.SocialSecurityTax = calculatedW2DataList.Sum(sm => sm.SocSecWithheld);
        w3Rec.SocialSecurityWages = calculatedW2DataList.Sum(sm => sm.SocSecWages);

        w3Rec.WagesTipsOther = calculatedW2DataList.Sum(sm => sm.WagesTipsOther);

        // All three state tax slots are summed, but StateWagesTips below sums only the first slot.
        w3Rec.StateIncomeTax = calculatedW2DataList.Sum(sm => sm.State1IncomeTax.GetValueOrDefault());
        w3Rec.StateIncomeTax += calculatedW2DataList.Sum(sm => sm.State2IncomeTax.GetValueOrDefault());
        w3Rec.StateIncomeTax += calculatedW2DataList.Sum(sm => sm.State3IncomeTax.GetValueOrDefault());


        w3Rec.LocalWagesTips = calculatedW2DataList.Sum(sm => sm.Local1WagesTips.GetValueOrDefault());

        w3Rec.StateWagesTips = calculatedW2DataList.Sum(sm => sm.State1WagesTips.GetValueOrDefault());

        // State codes are grouped within each slot separately, so a code that appears in more than
        // one slot adds one entry per slot.
        List<CodeAmount> stateCodes = calculatedW2DataList.GroupBy(gr => gr.State1Code).Select(sl =>
                new CodeAmount(sl.First().State1Code, 0.0M, 0.0M, sl.First().EmployeerStateID1 ?? string.Empty))
            .ToList();
        stateCodes.AddRange(calculatedW2DataList.GroupBy(gr => gr.State2Code).Select(sl =>
            new CodeAmount(sl.First().State2Code, 0.0M, 0.0M, sl.First().EmployeerStateID2 ?? string.Empty)).ToList());
        stateCodes.AddRange(calculatedW2DataList.GroupBy(gr => gr.State3Code).Select(sl =>
            new CodeAmount(sl.First().State3Code, 0.0M, 0.0M, sl.First().EmployeerStateID3 ?? string.Empty)).ToList());

        //remove empty
        stateCodes.RemoveAll(rm => string.IsNullOrEmpty(rm.Code));

        // One remaining code is copied with its employer state id. More than one gives "X" with no
        // state id, and none leaves both fields unset.
        if (stateCodes.Count > 0)
        {
            //single state with state code entered.
            if (stateCodes.Count == 1)
            {
                w3Rec.StateCode = stateCodes[0].Code;
                w3Rec.EmployersStateId = stateCodes[0].CodeValue;
            }
            else
            {
                w3Rec.StateCode = "X";
            }
        }

        // Deferred compensation adds the four box 12 amounts whose codes AddDeferredAmount
        // accepts. For example, D 500 plus DD 300 adds 500.
        decimal tDefComp = 0.0M;

        foreach (var w2 in calculatedW2DataList)
        {
            tDefComp += AddDeferredAmount(w2.Box12ACode ?? string.Empty, w2.Box12AAmt.GetValueOrDefault());
            tDefComp += AddDeferredAmount(w2.Box12BCode ?? string.Empty, w2.Box12BAmt.GetValueOrDefault());
            tDefComp += AddDeferredAmount(w2.Box12CCode ?? string.Empty, w2.Box12CAmt.GetValueOrDefault());
            tDefComp += AddDeferredAmount(w2.Box12DCode ?? string.Empty, w2.Box12DAmt.GetValueOrDefault());
        }

        w3Rec.DeferredCompensation = tDefComp;

        // Third-party pay rows are read for the whole selected calendar year and kept in the
        // ThirdPartyPay property.
        var endDate = new DateTime(SelectedW2YearToCalculate, 12, 31);
        var startDate = new DateTime(SelectedW2YearToCalculate, 1, 1);
        var qry = $"SELECT * FROM {nameof(PRThirdPartyPay)} " +
                  $"Where EffDate >='{startDate.Date:s}' and EffDate <='{endDate.Date:s}'";
        ThirdPartyPay = new WahooTable<PRThirdPartyPay>();
        WahooTableConfiguration(ThirdPartyPay);
        await ThirdPartyPay.PrepareWahooQueryAndReadResults(qry);

        w3Rec.ThirdPartySick = false;

        decimal fedWh = 0.0M;
        foreach (var w2 in calculatedW2DataList)
        {
            // The third-party sick flag is set if any selected W-2 has it. Federal withholding is
            // still totalled for every employee and kept only when the flag is set.
            if (w2.ThirdParySickPay.GetValueOrDefault())
            {
                w3Rec.ThirdPartySick = true;
            }

            // Employee numbers are compared here with string.Equals and no comparison option,
            // unlike the case-insensitive match used when saving documents.
            fedWh += ThirdPartyPay.Rows.Where(wh => wh.EmpNbr.Equals(w2.EmpNbr)).Sum(sm => sm.FedWH).GetValueOrDefault();
        }

        w3Rec.IncomeTaxWithheldByThirdPartySickPay = w3Rec.ThirdPartySick ? fedWh : 0.0M;

        return w3Rec;
    }

    /// <summary>
    /// The code is matched exactly and case-sensitively. Null and any code not listed leave rwRec
    /// unchanged, and amounts add to what is already stored, so repeated codes accumulate.
    /// </summary>
    public static void Box12Data(ref RwRecord rwRec, string code, decimal amount)
    {
        switch (code)
        {
            case null:
                return;
            case "C":
                rwRec.EmployerCostOfPremiumsForGroupTermLifeInsuranceOver50000 += amount;
                break;
            case "D":
                rwRec.DeferredCompensationContributionsToSection401K += amount;
                break;
            case "E":
                rwRec.DeferredCompensationContributionsToSection403B += amount;
                break;
            case "F":
                rwRec.DeferredCompensationContributionsToSection408K += amount;
                break;
            case "G":
                rwRec.DeferredCompensationContributionsToSection457B += amount;
                break;
            case "H":
                rwRec.DeferredCompensationContributionsToSection501C += amount;
                break;
            case "V":
                rwRec.IncomeFromTheExcerciseOfNonstatutoryStockOptions += amount;
                break;
            case "DD":
                rwRec.CostOfEmployerSponsoredHealthCoverage += amount;
                break;
            case "FF":
                rwRec.PermittedBenefitsUnderAQualifiedSmallEmployerHealthReimbursementArrangement += amount;
                break;
        }
    }
}
