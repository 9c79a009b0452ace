/*
 * Builds a filled, flattened Form 941 PDF for one calendar quarter from the stored QuarterlyTax
 * row for that quarter. Generate941Form loads that year's blank template and reads the row along
 * with its XML-serialized daily-liability and deposit lists. It then computes the tax lines and
 * the three monthly liabilities and packs everything into an F941Parameters object. A switch on
 * the quarter's year picks one Build…Dictionary method, which clears and refills the inherited
 * PdfFieldMapping with field-name-to-value pairs for that template's layout. The inherited fill
 * step writes the map into the template, chosen pages are copied into a new document, and that
 * document is saved under a random temp name whose path is returned.
 */
using Galteza.Data;
using Galteza.Data.Calculators.Tax.Federal;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using WahooORM;

namespace WelraBex.Common.Pdf;

/// <summary>
/// PdfFieldMapping, inherited from the base builder, is the state shared by all methods here.
/// Generate941Form resets it, exactly one year builder fills it on every path past the missing-row
/// check, and FillPdfFormFieldsFromFieldMap consumes it. The builder therefore has to run before
/// the fill call.
/// </summary>
public class Irs941FormBuilder : PdfFormBuilderBase
{
    /// <summary>
    /// Carries the computed values from Generate941Form to whichever Build…Dictionary method runs,
    /// so the builders read only this object and AppSettings. Money values are string pairs from
    /// GetNumberValueFor941, which the builders split across two adjacent form fields. A null pair
    /// puts null into both map entries through the ?. operator.
    /// </summary>
    private class F941Parameters
    {
        public string Name { get; set; }
        /// <summary>
        /// Every builder reads Ein[0] through Ein[8], so the value must hold at least nine
        /// characters or indexing throws IndexOutOfRangeException. The empty default would throw on
        /// the very first index.
        /// </summary>
        public string Ein { get; set; } = string.Empty;
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public string ContactName { get; set; }
        public string ContactTitle { get; set; }
        public string ContactPhone { get; set; }
        /// <summary>
        /// The builders turn this into four bool checkbox entries by comparing it with 1, 2, 3 and
        /// 4. A value from 1 to 4 ticks exactly one box, and any other value leaves all four clear.
        /// </summary>
        public int Quarter { get; set; }
        public int NumberOfEmployees { get; set; }
        /// <summary>
        /// Taken from the caller's useScheduleB argument. When true, each builder selects the
        /// second choice of the schedule radio pair and returns before adding the month-by-month
        /// liability fields.
        /// </summary>
        public bool UseScheduleB { get; set; }
        /// <summary>
        /// Chooses between the two refund checkboxes, which get opposite values. Builders from the
        /// 2018 layout onward read it only in the overpayment branch, that is when BalanceDue is
        /// null.
        /// </summary>
        public bool SendRefund { get; set; }
        public Tuple<string, string>? TotalFedWages { get; set; }
        public Tuple<string, string>? FedTax { get; set; }
        public Tuple<string, string>? FicaWages { get; set; }
        public Tuple<string, string>? FicaTaxDue { get; set; }
        public Tuple<string, string>? SocSecTipWages { get; set; }
        public Tuple<string, string>? SocSecTipTaxDue { get; set; }
        public Tuple<string, string>? MedWages { get; set; }
        public Tuple<string, string>? MedTaxDue { get; set; }
        public Tuple<string, string>? AdditionalMedWages { get; set; }
        public Tuple<string, string>? AdditionalMedTaxDue { get; set; }
        public Tuple<string, string>? Box5E { get; set; }
        public Tuple<string, string>? Box6 { get; set; }
        public Tuple<string, string>? Box7 { get; set; }
        public Tuple<string, string>? Box8 { get; set; }
        public Tuple<string, string>? TotalTaxesAfterAdj { get; set; }
        public Tuple<string, string>? TotalTaxesAfterAdjAndCredits { get; set; }
        public Tuple<string, string>? TotalIrsDeposits { get; set; }
        /// <summary>
        /// Set only when the stored Balance is zero or positive, so at most one of BalanceDue and
        /// Overpayment is non-null and in practice exactly one is. Builders from the 2018 layout
        /// onward test this for null to decide which block of fields they fill.
        /// </summary>
        public Tuple<string, string>? BalanceDue { get; set; }
        /// <summary>
        /// Set only from a negative Balance after negation, so it is always positive when present;
        /// for example, a Balance of -125.40 gives 125.40 here.
        /// </summary>
        public Tuple<string, string>? Overpayment { get; set; }
        /// <summary>
        /// The sum of the three monthly liabilities, not of the tax lines. Some builders write it
        /// twice, once near the tax lines and once as the total row of the monthly schedule.
        /// </summary>
        public Tuple<string, string>? MonthTotals { get; set; }
        /// <summary>
        /// The liability summed from daily entries dated in the quarter's first month; Month2Totals
        /// and Month3Totals cover the next two months in the same way.
        /// </summary>
        public Tuple<string, string>? Month1Totals { get; set; }
        public Tuple<string, string>? Month2Totals { get; set; }
        public Tuple<string, string>? Month3Totals { get; set; }
    }

    /// <summary>
    ///     Determines whether to use the normal Irs Q or if the QNE hyphen is needed.
    /// </summary>
    /// <returns>string - The dash suffix used in the Irs form file name</returns>
    private static string GetDashChar(DateTime quarterstartdate, int quarter)
    {
        // Starts from the plain hyphen and switches to the other suffix only when both the year
        // test and the quarter test pass. The result is placed between the form type name and the
        // year in the template file name.
        var dashChar = "-";
        var year = quarterstartdate.Year;

        // The range pattern matches only 2020 and 2021, and quarter 1 is excluded. So quarters 2
        // to 4 of both years get "-N", while 2021 Q1 and every quarter of 2022 keep "-". For
        // example, (2021-04-01, 2) yields "-N".
        if (year is <= 2021 and >= 2020 && !quarter.Equals(1))
        {
            dashChar = "-N";
        }

        return dashChar;
    }

    /// <summary>
    ///     Asynchronously generates a 941 fillable tax form for a quarter based on the provided parameters.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation. The task result contains the file path of the generated 941 tax form.</returns>
    public async Task<string> Generate941Form(DateTime quarterBeginDate, int numberOfEmployees, bool useScheduleB, ISqlInterfaceCalls wahooConnection, bool printVoucher)
    {
        // TaxTables rates are divided by this to turn percentages into fractions; a table value of
        // 6.2 becomes 0.062.
        var percent = 100;
        // doc is the output that receives copied pages. pdfdoc, loaded below, is the template
        // itself, and its fields are filled in place before its pages are copied into doc.
        var doc = new PdfDocument();
        doc.EnableMemoryOptimization = true;
        // Resetting the shared map here keeps fields from an earlier call on the same instance out
        // of this form; each builder also clears it before adding entries.
        PdfFieldMapping = [];
        // The quarter number and its start and end dates are derived here. The start date's year
        // and month choose the template suffix, the first month of the loop and the builder, while
        // the end date is used for the rate lookups.
        var quarter = PdfFormBuilderBase.GetQuarterNumberFromDate(quarterBeginDate);
        var (quarterstartdate, quarterenddate) = PdfFormBuilderBase.GetQuarterDateRange(quarter, quarterBeginDate.Year);
        // The number of the quarter's first month; the monthly loop adds 0, 1 and 2 to it.
        var month1 = quarterstartdate.Month;
        var dashChar = Irs941FormBuilder.GetDashChar(quarterstartdate, quarter);
        // The template is found by name: the enum name F941, the dash suffix, the year of
        // quarterBeginDate and FileExtension. For example, 2021 Q2 looks for F941-N2021 and 2024
        // Q1 looks for F941-2024.
        var formPath = Path.Combine(GaltezaLocalFilePaths.FormsPath, PdfFormType.F941.ToString() + dashChar + quarterBeginDate.Year + FileExtension);
        // The template stays open until the very end, because doc copies its pages after filling;
        // it is closed only after doc has been saved and closed.
        var pdfdoc = new PdfLoadedDocument(formPath);
        pdfdoc.EnableMemoryOptimization = true;
        // These are the template's form fields. FillPdfFormFieldsFromFieldMap writes into them
        // after the year builder has filled the map.
        var form = pdfdoc.Form;

        /* === PULL DATA FROM DATABASE === */

        // pull quarterly data from QuarterlyTax data table
        var quarterlyTaxes = new WahooTable<QuarterlyTax>(wahooConnection);
        // Selects by the quarter's year and quarter number, both integers placed directly into the
        // SQL text. Only the first row returned is used.
        await quarterlyTaxes.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(QuarterlyTax)} WHERE PrYear={quarterBeginDate.Year} AND PrQtr={quarter}");

        var taxInfo = quarterlyTaxes.Rows.FirstOrDefault();
        // With no stored row there is nothing to fill, so the method returns an empty string
        // instead of a path. Callers must treat an empty result as meaning no form was produced.
        if (taxInfo is null)
        {
            return string.Empty;
        }

        // convert from string to object               
        var serializer = new XmlSerializer(typeof(SynchronizedObservableCollection<DatedAmount>));
        // One serializer for SynchronizedObservableCollection<DatedAmount> serves both XML
        // columns, since both hold that type. A null or empty column skips deserialization and
        // leaves the list already on taxInfo untouched.
        if (!string.IsNullOrEmpty(taxInfo.ByDayLiabilities))
        {
            using TextReader sr = new StringReader(taxInfo.ByDayLiabilities);
            // Malformed XML makes Deserialize throw InvalidOperationException, which is not caught
            // here and ends the whole call.
            using var tr = XmlReader.Create(sr);

            if (serializer.Deserialize(tr) is SynchronizedObservableCollection<DatedAmount> importedSchedule)
            {
                // This daily list is what the monthly liability loop below filters and sums.
                taxInfo.LiabilityByDayList = importedSchedule;
            }
        }

        if (!string.IsNullOrEmpty(taxInfo.IrsDeposits))
        {
            using TextReader sr = new StringReader(taxInfo.IrsDeposits);
            using var tr = XmlReader.Create(sr);

            if (serializer.Deserialize(tr) is SynchronizedObservableCollection<DatedAmount> importedDeposits)
            {
                // This list's amounts are summed into the deposits line of the form.
                taxInfo.IrsDepositsList = importedDeposits;
            }
        }


        /* === CALCULATE FORM FIELDS === */
        var tsEmp = (TaxTables.GetFicaEmployeeRate(quarterenddate) / percent).GetValueOrDefault();
        // Each rate is looked up for the quarter's end date and turned into a fraction. A null
        // rate becomes 0 through GetValueOrDefault, so any tax computed from it is also 0.
        var tsEr = (TaxTables.GetFicaEmployerRate(quarterenddate) / percent).GetValueOrDefault(); // for employer matching section
        var tsMed = (TaxTables.GetMedicareRate(quarterenddate) / percent).GetValueOrDefault();
        var tsAddlMed = (TaxTables.GetAdditionalMedicareRate(quarterenddate) / percent).GetValueOrDefault();

        // Social security tax is wages times the employee and employer rates combined, rounded to
        // cents with midpoints away from zero. With 0.062 on each side, 10,000.00 in wages gives
        // 10,000 × 0.124 = 1,240.00. A raw 1,234.565 rounds to 1,234.57, where banker's rounding
        // would give 1,234.56.
        var totalSocSecTax = Math.Round(taxInfo.SocSecWages * (tsEmp + tsEr), 2, MidpointRounding.AwayFromZero);
        // Tips take the same combined rate and the same rounding as wages.
        var totalSocSecTipTax = Math.Round(taxInfo.SocSecTips * (tsEmp + tsEr), 2, MidpointRounding.AwayFromZero);

        // The Medicare rate is added to itself, so the wages are taxed at twice that rate; with
        // 0.0145 the factor is 0.029.
        var totalMedTax = Math.Round(taxInfo.MedicareWages * (tsMed + tsMed), 2, MidpointRounding.AwayFromZero);
        // Additional Medicare applies its single rate once, with no doubling.
        var totalAddlMedTax = Math.Round(taxInfo.AdditionalMedicareWages * tsAddlMed, 2, MidpointRounding.AwayFromZero);

        // Box 5e : line item with Box 5a/b/c/d
        var col4Total = totalSocSecTax + totalSocSecTipTax + totalMedTax + totalAddlMedTax;

        // Box 6 : line item 5e + line item 9      
        var monthTotal = taxInfo.FederalIncomeTax + col4Total;

        // Block 7 : line item 10
        var totalTaxesAfterAdj = monthTotal + taxInfo.FractionOfCents + taxInfo.ThirdPartySickPay + taxInfo.SocSecTipsAdjustment;

        // Block 9 after credits (if applicable): line item 11a + 11c + 11d
        var totalTaxesAfterAdjAndCredits = totalTaxesAfterAdj;

        // Sum over nullable decimals skips null amounts and gives 0 for an empty list, and
        // GetValueOrDefault turns the nullable result into a plain decimal.
        var totalDepositsforQuarter = taxInfo.IrsDepositsList.Sum(s => s.DaAmount).GetValueOrDefault();

        // Both start as null, so exactly one is given a value below and the other stays null for
        // the builders to test.
        decimal? amountOwed = null;
        decimal? overpayment = null;

        // Zero counts as owed. A Balance of exactly 0 gives a zero BalanceDue pair, so the
        // builders take the balance-due branch. The page selection below, however, treats zero as
        // nothing owed and leaves out the voucher pages.
        if (taxInfo.Balance >= 0)
        {
            amountOwed = taxInfo.Balance;
        }
        else
        {
            // Negation makes the overpayment positive; -125.40 becomes 125.40.
            overpayment = taxInfo.Balance * -1;
        }

        // One slot per month of the quarter, indexed 0 to 2 in calendar order.
        var monthLiabilities = new decimal[3];
        for (var i = 0; i < 3; i++)
        {
            // Entries are matched on the month number alone. For Q3, month1 is 7 and i runs 0 to
            // 2, so months 7, 8 and 9 are summed. An entry with a null date never matches, because
            // the lifted comparison is false.
            var monthEntries = taxInfo.LiabilityByDayList.Where(wh => wh.DaDate?.Month == (month1 + i)).ToList();
            // Null amounts count as 0, and a month with no entries sums to 0, so every slot ends
            // up holding a value.
            monthLiabilities[i] = monthEntries.Sum(s => s.DaAmount.GetValueOrDefault());
        }

        // Name, address and EIN come from the stored row, and contact details come from
        // AppSettings. Only the 2024 and 2026 builders read the name, address and contact
        // properties; the older builders take those values straight from AppSettings.
        var f941Params = new F941Parameters
        {
            Ein = taxInfo.EmployerId,
            Name = taxInfo.EmployerName,
            Address1 = taxInfo.EmployerAddr1,
            Address2 = taxInfo.EmployerAddr2,
            City = taxInfo.EmployerCity,
            State = taxInfo.EmployerState,
            ZipCode = taxInfo.EmployerZip,
            Quarter = quarter,

            NumberOfEmployees = taxInfo.NumberofEmployees,
            TotalFedWages = PdfFormBuilderBase.GetNumberValueFor941(taxInfo.WagesTipsOther),
            FedTax = PdfFormBuilderBase.GetNumberValueFor941(taxInfo.FederalIncomeTax),
            FicaWages = PdfFormBuilderBase.GetNumberValueFor941(taxInfo.SocSecWages),
            FicaTaxDue = PdfFormBuilderBase.GetNumberValueFor941(totalSocSecTax),
            SocSecTipWages = PdfFormBuilderBase.GetNumberValueFor941(taxInfo.SocSecTips),
            SocSecTipTaxDue = PdfFormBuilderBase.GetNumberValueFor941(totalSocSecTipTax),
            // line 5c
            MedWages = PdfFormBuilderBase.GetNumberValueFor941(taxInfo.MedicareWages),
            // line 5c
            MedTaxDue = PdfFormBuilderBase.GetNumberValueFor941(totalMedTax),
            // line 5d
            AdditionalMedWages = PdfFormBuilderBase.GetNumberValueFor941(taxInfo.AdditionalMedicareWages),
            // line 5d
            AdditionalMedTaxDue = PdfFormBuilderBase.GetNumberValueFor941(totalAddlMedTax),
            // line 5e
            Box5E = PdfFormBuilderBase.GetNumberValueFor941(col4Total),
            // line 6
            Box6 = PdfFormBuilderBase.GetNumberValueFor941(monthTotal),
            // line 7
            Box7 = PdfFormBuilderBase.GetNumberValueFor941(taxInfo.FractionOfCents),
            // line 8
            Box8 = PdfFormBuilderBase.GetNumberValueFor941(taxInfo.ThirdPartySickPay),
            // line 10
            TotalTaxesAfterAdj = PdfFormBuilderBase.GetNumberValueFor941(totalTaxesAfterAdj),
            // line 12
            TotalTaxesAfterAdjAndCredits =
                PdfFormBuilderBase.GetNumberValueFor941(totalTaxesAfterAdjAndCredits),
            // line 13
            TotalIrsDeposits = PdfFormBuilderBase.GetNumberValueFor941(totalDepositsforQuarter),
            BalanceDue = amountOwed == null ? null : PdfFormBuilderBase.GetNumberValueFor941(amountOwed.GetValueOrDefault()),
            Overpayment = overpayment == null ? null : PdfFormBuilderBase.GetNumberValueFor941(overpayment.GetValueOrDefault()),
            SendRefund = taxInfo.SendRefund,
            Month1Totals = PdfFormBuilderBase.GetNumberValueFor941(monthLiabilities[0]),
            Month2Totals = PdfFormBuilderBase.GetNumberValueFor941(monthLiabilities[1]),
            Month3Totals = PdfFormBuilderBase.GetNumberValueFor941(monthLiabilities[2]),
            MonthTotals = PdfFormBuilderBase.GetNumberValueFor941(monthLiabilities.Sum()),
            UseScheduleB = useScheduleB,
            ContactName = AppSettings.OrgContactName,
            ContactTitle = AppSettings.OrgContactTitle,
            ContactPhone = AppSettings.OrgMainPhone
        };

        /* === BUILD FORM. OLD IRS FORM VALUES === */
        switch (quarterstartdate.Year)
        {
            // latest
            case 2026:
                // The 2026 builder matches the 2024 one except for the key of the refund checkbox
                // pair.
                Build2026Dictionary(f941Params);
                break;
            // default
            // 2024
            default:
                // Every year without its own case lands here, such as 2024, 2025, 2027 and later,
                // and also years before 2012. All of them are filled with the 2024 field names.
                Build2024Dictionary(f941Params);
                break;

            // 2022 & 2023
            case 2022:
            case 2023:
                // 2022 and 2023 share one layout.
                Build2022Dictionary(f941Params);
                break;
            // 2021 qtrs 2, 3 & 4
            case 2021:
                // In 2021 the first quarter uses the 2020 layout and quarters 2 to 4 use the 2021
                // layout.
                if (quarter.Equals(1))
                {  // with QNE
                    Build2020Dictionary(f941Params);
                }
                else
                { // 2021 Qtr 2 and higher
                    Build2021Dictionary(f941Params);
                }
                break;

            // 2020 qtrs 1 & 2 
            case 2020:
                // In 2020 only the first quarter keeps the 2018 layout. Quarters 2 to 4 use the
                // 2020 layout, and these are also the quarters GetDashChar gives the "-N" suffix.
                if (quarter.Equals(1))
                {
                    Build2018Dictionary(f941Params);
                }
                else
                { // january 2020 forward
                    Build2020Dictionary(f941Params);
                }
                break;

            case 2019:
                // 2018 and 2019 both use the 2018 layout.
                Build2018Dictionary(f941Params);
                break;

            case 2018:
                Build2018Dictionary(f941Params);
                break;

            case 2017:
                // 2017 has a layout of its own, with field names that drop the _0_ part.
                Build2017Dictionary(f941Params);
                break;

            case 2016:
                // 2014, 2015 and 2016 all use the 2016 layout.
                Build2016Dictionary(f941Params);
                break;

            case 2015:
                Build2016Dictionary(f941Params);
                break;

            case 2014:
                Build2016Dictionary(f941Params);
                break;

            case 2013:
                // 2012 and 2013 both use the 2013 layout.
                Build2013Dictionary(f941Params);
                break;

            case 2012:
                Build2013Dictionary(f941Params);
                break;
        }

        // Writes the map into the template's fields. It must follow the switch, because the map is
        // empty until a builder has run.
        FillPdfFormFieldsFromFieldMap(form.Fields);

        // import pages from filled dates
        if (quarterstartdate.Year >= 2024) // 2024 & beyond add "EXPLANATION OF CHANGES TO FORM 941"
        {
            // ImportPageRange takes inclusive start and end indexes, so Count - 1 is the last
            // page. From 2024 on, an amount owed keeps every page; otherwise only the last page is
            // dropped, so a 5-page template imports indexes 0 to 3.
            if (amountOwed.GetValueOrDefault() != 0) // include both schedule and vouchers for amount due
            {
                doc.ImportPageRange(pdfdoc, 0, pdfdoc.Pages.Count - 1);
            }
            else // skip vouchers if no refund or payment due
            {
                doc.ImportPageRange(pdfdoc, 0, pdfdoc.Pages.Count - 2); // skip the voucher
            }
        }
        else if (quarterstartdate.Year >= 2021) // 2021 and beyond we KNOW have schedules and vouchers
        {
            // For 2021 to 2023, the first range stops four pages from the end and the second
            // resumes two from the end, skipping one page in between. With 7 pages, an amount owed
            // imports 0–3 and 5–6 and leaves out index 4; with nothing owed only 0–3 are imported,
            // dropping the last three.
            if (amountOwed.GetValueOrDefault() != 0) // include both schedule and vouchers for amount due
            {
                doc.ImportPageRange(pdfdoc, 0, pdfdoc.Pages.Count - 4);
                doc.ImportPageRange(pdfdoc, pdfdoc.Pages.Count - 2, pdfdoc.Pages.Count - 1);
            }
            else // skip vouchers if no refund or payment due
            {
                doc.ImportPageRange(pdfdoc, 0, pdfdoc.Pages.Count - 4); // skip the voucher
            }
        }
        else if (quarterstartdate.Year >= 2012) // we don't know if vouchers are included in this era without reversing order of imports
        {
            // For 2012 to 2020, an amount owed keeps every page; otherwise the last two are
            // dropped, so a 6-page template imports indexes 0 to 3. For years before 2012 none of
            // these branches runs, and doc receives no pages at all.
            if (amountOwed.GetValueOrDefault() != 0) // include both schedule and vouchers for amount due
            {
                doc.ImportPageRange(pdfdoc, 0, pdfdoc.Pages.Count - 1);
            }
            else // assume vouchers are included and skip them
            {
                doc.ImportPageRange(pdfdoc, 0, pdfdoc.Pages.Count - 3); // skip the voucher
            }
        }
        // skip vouchers for 2011 and earlier business as those were 941V vouchers                    

        doc.Form.Flatten = true;
        // Flattening just above turns the filled fields into fixed page content in the saved copy.
        // The file name is a random name with its extension replaced by FileExtension, placed in
        // the local temp folder, so each call writes a new file.
        var path = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + FileExtension);
        // doc is saved and closed before the template is closed, because its pages were copied
        // from that template.
        doc.Save(path);
        doc.Close(true);
        pdfdoc.Close(true);
        // Returns the full path of the temp file; nothing here deletes it afterwards.
        return path;
    }

    private static decimal CalculateMonthlyTaxLiability(IEnumerable<PRSumTaxByDAY> dataList)
    {
        decimal totalLiability = 0;
        foreach (var row in dataList)
        {
            if (row.SickPay == true)
            {
                totalLiability = totalLiability + Math.Round(((row.FicaWages - row.ExemptTax) * (decimal)0.124) - row.FicaTax + ((row.MedWages - row.MedExemptTax) * (decimal)0.029) - row.MedTax, 2);
            }
            else
            {
                totalLiability = totalLiability + Math.Round(row.FedTax + row.FicaTax + row.MedTax + row.FicaMedMatch, 2);
            }
        }

        return Math.Round(totalLiability, 2);
    }

    /// <summary>
    /// Fills the map for the 2012–2013 template, whose field keys carry a _0_ part. Name, address,
    /// page-2 EIN and contact come from AppSettings, and each EIN digit gets its own field. No
    /// deposit, balance-due or overpayment fields are added, and MonthTotals fills both a page-1
    /// pair and the page-2 schedule total.
    /// </summary>
    private void Build2013Dictionary(F941Parameters f941Params)
    {
        // Clearing first makes the result depend only on the argument and AppSettings, whatever
        // the map held before.
        PdfFieldMapping.Clear();

        // Deposit Schedule
        PdfFieldMapping.Add("c1_1_0_[0]", f941Params.Quarter == 1);
        // Each indexed checkbox entry gets a bool, so exactly one is true for quarters 1 to 4; for
        // quarter 3 only index [2] is true.
        PdfFieldMapping.Add("c1_1_0_[1]", f941Params.Quarter == 2);
        PdfFieldMapping.Add("c1_1_0_[2]", f941Params.Quarter == 3);
        PdfFieldMapping.Add("c1_1_0_[3]", f941Params.Quarter == 4);

        // Calculation on schedule page 2
        PdfFieldMapping.Add("c2_01_0_[1]", !f941Params.UseScheduleB);
        // The two choices of the schedule group always take opposite values: [1] is true when
        // UseScheduleB is false, and [2] when it is true.
        PdfFieldMapping.Add("c2_01_0_[2]", f941Params.UseScheduleB);

        // Part 1 page 1
        PdfFieldMapping.Add("f1_01_0_", f941Params.Ein[0].ToString()); // ein[0]
        // One character per field, digits 0 to 8 in order. ToString turns each char into a
        // one-character string value.
        PdfFieldMapping.Add("f1_02_0_", f941Params.Ein[1].ToString()); // ein[1]
        PdfFieldMapping.Add("f1_03_0_", f941Params.Ein[2].ToString()); // ein[2]
        PdfFieldMapping.Add("f1_04_0_", f941Params.Ein[3].ToString()); // ein[3]
        PdfFieldMapping.Add("f1_05_0_", f941Params.Ein[4].ToString()); // ein[4]
        PdfFieldMapping.Add("f1_06_0_", f941Params.Ein[5].ToString()); // ein[5]
        PdfFieldMapping.Add("f1_07_0_", f941Params.Ein[6].ToString()); // ein[6]
        PdfFieldMapping.Add("f1_08_0_", f941Params.Ein[7].ToString()); // ein[7]
        PdfFieldMapping.Add("f1_09_0_", f941Params.Ein[8].ToString()); // ein[8]

        PdfFieldMapping.Add("f1_10_0_", AppSettings.OrgName); // Org name
        // concat these
        PdfFieldMapping.Add("f1_12_0_", AppSettings.OrgAddressLine1 + " " + AppSettings.OrgAddressLine2); // address
        // The two address lines above share one field, joined by a space, so an empty second line
        // leaves a trailing space.
        PdfFieldMapping.Add("f1_13_0_", AppSettings.OrgCity);
        PdfFieldMapping.Add("f1_14_0_", AppSettings.OrgState);
        PdfFieldMapping.Add("f1_15_0_", AppSettings.OrgZip);
        // The employee count is the one stored in the QuarterlyTax row, written as plain digits.
        PdfFieldMapping.Add("f1_16_0_", f941Params.NumberOfEmployees.ToString());

        // Part 2/3 page 2 (last page)        
        PdfFieldMapping.Add("d2_75_0_", AppSettings.OrgName); // company
        // The page-2 EIN comes from AppSettings through FixSsn, a different source from the row's
        // EIN used for the per-digit fields on page 1.
        PdfFieldMapping.Add("f2_14_0_", AppSettings.OrgEmployerIdNumber.FixSsn());

        // CONTACT Person        
        PdfFieldMapping.Add("f2_44_0_", AppSettings.OrgContactName);
        PdfFieldMapping.Add("f2_66_0_", AppSettings.OrgContactTitle);
        // Contact name, title and phone are read from AppSettings directly here, not from the
        // contact properties of f941Params.
        PdfFieldMapping.Add("f2_48_0_", AppSettings.OrgMainPhone);

        // 1	Total Wages												
        PdfFieldMapping.Add("f1_17_0_", f941Params.TotalFedWages?.Item1);
        // Each money line takes two adjacent fields, filled from Item1 and Item2 of its pair in
        // that order.
        PdfFieldMapping.Add("f1_18_0_", f941Params.TotalFedWages?.Item2);

        // 2	Federal Income Tax withheld from wages, tips, and other compensation	
        PdfFieldMapping.Add("f1_19_0_", f941Params.FedTax?.Item1);
        PdfFieldMapping.Add("f1_20_0_", f941Params.FedTax?.Item2);

        // 5a1
        PdfFieldMapping.Add("f1_21_0_", f941Params.FicaWages?.Item1);
        PdfFieldMapping.Add("f1_22_0_", f941Params.FicaWages?.Item2);

        // total due 5a1
        PdfFieldMapping.Add("f1_23_0_", f941Params.FicaTaxDue?.Item1);
        PdfFieldMapping.Add("f1_24_0_", f941Params.FicaTaxDue?.Item2);

        // 5c
        PdfFieldMapping.Add("f1_29_0_", f941Params.MedWages?.Item1);
        PdfFieldMapping.Add("f1_30_0_", f941Params.MedWages?.Item2);

        // total due 5c
        PdfFieldMapping.Add("f1_31_0_", f941Params.MedTaxDue?.Item1);
        PdfFieldMapping.Add("f1_32_0_", f941Params.MedTaxDue?.Item2);

        // Box5E is the sum of the social security, tip, Medicare and additional Medicare taxes. It
        // is written even though this layout maps no tip or additional Medicare lines.
        PdfFieldMapping.Add("f1_33_0_", f941Params.Box5E?.Item1);
        PdfFieldMapping.Add("f1_34_0_", f941Params.Box5E?.Item2);

        // Box6 is the federal income tax plus Box5E. Its first field key breaks the numbering of
        // its neighbours, so it must not be renumbered along with them.
        PdfFieldMapping.Add("f1_105_0_", f941Params.Box6?.Item1);
        PdfFieldMapping.Add("f1_36_0_", f941Params.Box6?.Item2);

        PdfFieldMapping.Add("f1_37_0_", f941Params.Box7?.Item1);
        PdfFieldMapping.Add("f1_38_0_", f941Params.Box7?.Item2);

        PdfFieldMapping.Add("f1_39_0_", f941Params.Box8?.Item1);
        PdfFieldMapping.Add("f1_40_0_", f941Params.Box8?.Item2);

        PdfFieldMapping.Add("f1_54_0_", f941Params.TotalTaxesAfterAdj?.Item1);
        PdfFieldMapping.Add("f1_55_0_", f941Params.TotalTaxesAfterAdj?.Item2);

        PdfFieldMapping.Add("f1_56_0_", f941Params.MonthTotals?.Item1);
        PdfFieldMapping.Add("f1_57_0_", f941Params.MonthTotals?.Item2);

        // skip line 11 and 12. 
        // Tax deposited and Balance Due
        // they aren't supported in this form.

        // skip deputy signature line
        PdfFieldMapping.Add("f1_58_0_", "0");
        // The fixed "0" and "00" fill a dollars field and a cents field with zero instead of
        // leaving them blank.
        PdfFieldMapping.Add("f1_59_0_", "00");

        // Deposit schedule
        if (f941Params.UseScheduleB)
        {
            // Returning here keeps the month-by-month fields out of the map entirely, so the fill
            // step never writes them.
            return;
        }

        // Month 1, month 2, month 3 and the total each take a two-field pair, in that order.
        PdfFieldMapping.Add("f2_03_0_", f941Params.Month1Totals?.Item1);
        PdfFieldMapping.Add("f2_04_0_", f941Params.Month1Totals?.Item2);
        PdfFieldMapping.Add("f2_05_0_", f941Params.Month2Totals?.Item1);
        PdfFieldMapping.Add("f2_06_0_", f941Params.Month2Totals?.Item2);
        PdfFieldMapping.Add("f2_07_0_", f941Params.Month3Totals?.Item1);
        PdfFieldMapping.Add("f2_08_0_", f941Params.Month3Totals?.Item2);
        PdfFieldMapping.Add("f2_09_0_", f941Params.MonthTotals?.Item1);
        PdfFieldMapping.Add("f2_10_0_", f941Params.MonthTotals?.Item2);
    }

    /// <summary>
    /// Fills the map for the 2014–2016 template. It keeps the 2013 style of per-digit EIN fields
    /// and AppSettings identity, but the line fields shift: the employee count moves to f1_19_0_
    /// and wages start at f1_20_0_. Like the 2013 builder, it adds no deposit, balance-due or
    /// overpayment fields.
    /// </summary>
    private void Build2016Dictionary(F941Parameters f941Params)
    {
        PdfFieldMapping.Clear();

        // Deposit Schedule
        PdfFieldMapping.Add("c1_1_0_[0]", f941Params.Quarter == 1);
        // Quarter boxes use the same keys and the same one-true rule as the 2013 layout.
        PdfFieldMapping.Add("c1_1_0_[1]", f941Params.Quarter == 2);
        PdfFieldMapping.Add("c1_1_0_[2]", f941Params.Quarter == 3);
        PdfFieldMapping.Add("c1_1_0_[3]", f941Params.Quarter == 4);

        // Calculation on schedule page 2
        PdfFieldMapping.Add("c2_01_0_[1]", !f941Params.UseScheduleB);
        // Opposite values again, so exactly one schedule choice is ticked.
        PdfFieldMapping.Add("c2_01_0_[2]", f941Params.UseScheduleB);

        // Part 1 page 1
        PdfFieldMapping.Add("f1_01_0_", f941Params.Ein[0].ToString()); // ein[0]
        // Nine per-digit EIN fields, as in the 2013 layout.
        PdfFieldMapping.Add("f1_02_0_", f941Params.Ein[1].ToString()); // ein[1]
        PdfFieldMapping.Add("f1_03_0_", f941Params.Ein[2].ToString()); // ein[2]
        PdfFieldMapping.Add("f1_04_0_", f941Params.Ein[3].ToString()); // ein[3]
        PdfFieldMapping.Add("f1_05_0_", f941Params.Ein[4].ToString()); // ein[4]
        PdfFieldMapping.Add("f1_06_0_", f941Params.Ein[5].ToString()); // ein[5]
        PdfFieldMapping.Add("f1_07_0_", f941Params.Ein[6].ToString()); // ein[6]
        PdfFieldMapping.Add("f1_08_0_", f941Params.Ein[7].ToString()); // ein[7]
        PdfFieldMapping.Add("f1_09_0_", f941Params.Ein[8].ToString()); // ein[8]

        PdfFieldMapping.Add("f1_10_0_", AppSettings.OrgName); // Org name
        // concat these
        PdfFieldMapping.Add("f1_12_0_", AppSettings.OrgAddressLine1 + " " + AppSettings.OrgAddressLine2); // address
        PdfFieldMapping.Add("f1_13_0_", AppSettings.OrgCity);
        PdfFieldMapping.Add("f1_14_0_", AppSettings.OrgState);
        PdfFieldMapping.Add("f1_15_0_", AppSettings.OrgZip);
        // The employee count sits at f1_19_0_ in this layout, three keys later than in the 2013
        // one.
        PdfFieldMapping.Add("f1_19_0_", f941Params.NumberOfEmployees.ToString());

        // Part 2/3 page 2 (last page)        

        // CONTACT Person
        PdfFieldMapping.Add("f_01_0_", AppSettings.OrgName); // company
        // The page-2 EIN is again taken from AppSettings through FixSsn, not from the row.
        PdfFieldMapping.Add("f2_02_0_", AppSettings.OrgEmployerIdNumber.FixSsn());

        PdfFieldMapping.Add("f2_19_0_", AppSettings.OrgContactName);
        PdfFieldMapping.Add("f2_20_0_", AppSettings.OrgContactTitle);
        // Contact details occupy f2_19_0_ to f2_21_0_ in this layout.
        PdfFieldMapping.Add("f2_21_0_", AppSettings.OrgMainPhone);

        // 1	Total Wages
        PdfFieldMapping.Add("f1_20_0_", f941Params.TotalFedWages?.Item1);
        // Wages start at f1_20_0_ here, so every money line sits three keys later than in the 2013
        // layout.
        PdfFieldMapping.Add("f1_21_0_", f941Params.TotalFedWages?.Item2);

        // 2 Federal Income Tax
        PdfFieldMapping.Add("f1_22_0_", f941Params.FedTax?.Item1);
        PdfFieldMapping.Add("f1_23_0_", f941Params.FedTax?.Item2);

        // 5a1           ss
        PdfFieldMapping.Add("f1_24_0_", f941Params.FicaWages?.Item1);
        PdfFieldMapping.Add("f1_25_0_", f941Params.FicaWages?.Item2);

        // total due 5a1 ss
        PdfFieldMapping.Add("f1_26_0_", f941Params.FicaTaxDue?.Item1);
        PdfFieldMapping.Add("f1_27_0_", f941Params.FicaTaxDue?.Item2);

        // 5c           m
        PdfFieldMapping.Add("f1_32_0_", f941Params.MedWages?.Item1);
        PdfFieldMapping.Add("f1_33_0_", f941Params.MedWages?.Item2);

        // total due 5c m
        PdfFieldMapping.Add("f1_34_0_", f941Params.MedTaxDue?.Item1);
        PdfFieldMapping.Add("f1_35_0_", f941Params.MedTaxDue?.Item2);

        //total due 
        // 5e           m
        PdfFieldMapping.Add("f1_40_0_", f941Params.Box5E?.Item1);
        // The 5e pair jumps to f1_40_0_; the keys in between are not mapped by this builder.
        PdfFieldMapping.Add("f1_41_0_", f941Params.Box5E?.Item2);

        // 6: Total taxes after adjustments and credits. 
        PdfFieldMapping.Add("f1_44_0_", f941Params.Box6?.Item1);
        PdfFieldMapping.Add("f1_45_0_", f941Params.Box6?.Item2);

        // 7
        PdfFieldMapping.Add("f1_46_0_", f941Params.Box7?.Item1);
        PdfFieldMapping.Add("f1_47_0_", f941Params.Box7?.Item2);

        // 8
        PdfFieldMapping.Add("f1_48_0_", f941Params.Box8?.Item1);
        PdfFieldMapping.Add("f1_49_0_", f941Params.Box8?.Item2);

        // line whatever is total taxes after adjustment and credits
        PdfFieldMapping.Add("f1_52_0_", f941Params.TotalTaxesAfterAdj?.Item1);
        PdfFieldMapping.Add("f1_53_0_", f941Params.TotalTaxesAfterAdj?.Item2);

        // Balance for the quarter.
        PdfFieldMapping.Add("f1_54_0_", f941Params.MonthTotals?.Item1);
        // MonthTotals goes into this page-1 pair and again into the page-2 schedule total further
        // down.
        PdfFieldMapping.Add("f1_55_0_", f941Params.MonthTotals?.Item2);

        // dollars
        PdfFieldMapping.Add("f1_56_0_", "0");

        // cents
        PdfFieldMapping.Add("f1_57_0_", "00");

        // galteza doesn't populate line 11 through 12 with these here personal check boxes
        // f2_75_0_ = Title
        // skip deputy signature line

        // Deposit schedule
        if (f941Params.UseScheduleB)
        {
            // With Schedule B chosen, the monthly pairs on page 2 are not added.
            return;
        }

        // Monthly pairs on page 2 use the same keys as in the 2013 layout.
        PdfFieldMapping.Add("f2_03_0_", f941Params.Month1Totals?.Item1);
        PdfFieldMapping.Add("f2_04_0_", f941Params.Month1Totals?.Item2);
        PdfFieldMapping.Add("f2_05_0_", f941Params.Month2Totals?.Item1);
        PdfFieldMapping.Add("f2_06_0_", f941Params.Month2Totals?.Item2);
        PdfFieldMapping.Add("f2_07_0_", f941Params.Month3Totals?.Item1);
        PdfFieldMapping.Add("f2_08_0_", f941Params.Month3Totals?.Item2);
        PdfFieldMapping.Add("f2_09_0_", f941Params.MonthTotals?.Item1);
        PdfFieldMapping.Add("f2_10_0_", f941Params.MonthTotals?.Item2);
    }

    /// <summary>
    /// Fills the map for the 2017 template, whose keys drop the _0_ part, for example c1_01[0] and
    /// f1_01. It keeps per-digit EIN fields and AppSettings identity. MonthTotals is written into
    /// two line pairs, f1_56/f1_57 and f1_58/f1_59, before f1_60 and f1_61 are set to zero.
    /// </summary>
    private void Build2017Dictionary(F941Parameters f941Params)
    {
        PdfFieldMapping.Clear();

        // Deposit Schedule
        PdfFieldMapping.Add("c1_01[0]", f941Params.Quarter == 1);
        // The quarter boxes are c1_01[0] to c1_01[3], with one true for quarters 1 to 4.
        PdfFieldMapping.Add("c1_01[1]", f941Params.Quarter == 2);
        PdfFieldMapping.Add("c1_01[2]", f941Params.Quarter == 3);
        PdfFieldMapping.Add("c1_01[3]", f941Params.Quarter == 4);

        // Calculation on schedule page 2
        PdfFieldMapping.Add("c2_01[1]", !f941Params.UseScheduleB);
        // The schedule pair here is c2_01, with [2] meaning Schedule B.
        PdfFieldMapping.Add("c2_01[2]", f941Params.UseScheduleB);

        // Part 1 page 1
        PdfFieldMapping.Add("f1_01", f941Params.Ein[0].ToString()); // ein[0]
        // EIN digits go one per field, f1_01 to f1_09.
        PdfFieldMapping.Add("f1_02", f941Params.Ein[1].ToString()); // ein[1]
        PdfFieldMapping.Add("f1_03", f941Params.Ein[2].ToString()); // ein[2]
        PdfFieldMapping.Add("f1_04", f941Params.Ein[3].ToString()); // ein[3]
        PdfFieldMapping.Add("f1_05", f941Params.Ein[4].ToString()); // ein[4]
        PdfFieldMapping.Add("f1_06", f941Params.Ein[5].ToString()); // ein[5]
        PdfFieldMapping.Add("f1_07", f941Params.Ein[6].ToString()); // ein[6]
        PdfFieldMapping.Add("f1_08", f941Params.Ein[7].ToString()); // ein[7]
        PdfFieldMapping.Add("f1_09", f941Params.Ein[8].ToString()); // ein[8]

        PdfFieldMapping.Add("f1_10", AppSettings.OrgName); // Org name
        // concat these
        PdfFieldMapping.Add("f1_12", AppSettings.OrgAddressLine1 + " " + AppSettings.OrgAddressLine2); // address
        PdfFieldMapping.Add("f1_13", AppSettings.OrgCity);
        PdfFieldMapping.Add("f1_14", AppSettings.OrgState);
        PdfFieldMapping.Add("f1_15", AppSettings.OrgZip);
        // Employee count at f1_19, matching the 2016 numbering without the suffix.
        PdfFieldMapping.Add("f1_19", f941Params.NumberOfEmployees.ToString());

        // Part 2/3 page 2 (last page)    
        PdfFieldMapping.Add("f2_01", AppSettings.OrgName);
        // Page-2 name and EIN come from AppSettings, with the EIN passed through FixSsn.
        PdfFieldMapping.Add("f2_02", AppSettings.OrgEmployerIdNumber.FixSsn());

        // CONTACT Person        
        PdfFieldMapping.Add("f2_19", AppSettings.OrgContactName);
        PdfFieldMapping.Add("f2_20", AppSettings.OrgContactTitle);
        // Contact fields f2_19 to f2_21 are filled from AppSettings.
        PdfFieldMapping.Add("f2_21", AppSettings.OrgMainPhone);

        // 1	Total Wages
        PdfFieldMapping.Add("f1_20", f941Params.TotalFedWages?.Item1);
        // Money lines keep the 2016 numbering, now without the suffix.
        PdfFieldMapping.Add("f1_21", f941Params.TotalFedWages?.Item2);

        // 2 Federal Income Tax
        PdfFieldMapping.Add("f1_22", f941Params.FedTax?.Item1);
        PdfFieldMapping.Add("f1_23", f941Params.FedTax?.Item2);

        // 5a1SS
        PdfFieldMapping.Add("f1_24", f941Params.FicaWages?.Item1);
        PdfFieldMapping.Add("f1_25", f941Params.FicaWages?.Item2);

        // Due 5a SS
        PdfFieldMapping.Add("f1_26", f941Params.FicaTaxDue?.Item1);
        // This is the social security tax: wages times the combined employee and employer rates.
        PdfFieldMapping.Add("f1_27", f941Params.FicaTaxDue?.Item2);

        // 5cM
        PdfFieldMapping.Add("f1_32", f941Params.MedWages?.Item1);
        PdfFieldMapping.Add("f1_33", f941Params.MedWages?.Item2);

        // 5cdM
        PdfFieldMapping.Add("f1_34", f941Params.MedTaxDue?.Item1);
        PdfFieldMapping.Add("f1_35", f941Params.MedTaxDue?.Item2);

        // 5e M
        PdfFieldMapping.Add("f1_40", f941Params.Box5E?.Item1);
        PdfFieldMapping.Add("f1_41", f941Params.Box5E?.Item2);

        // 6: Total taxes after adjustments and credits. 
        PdfFieldMapping.Add("f1_44", f941Params.Box6?.Item1);
        PdfFieldMapping.Add("f1_45", f941Params.Box6?.Item2);

        // 7
        PdfFieldMapping.Add("f1_46", f941Params.Box7?.Item1);
        PdfFieldMapping.Add("f1_47", f941Params.Box7?.Item2);

        // 8
        PdfFieldMapping.Add("f1_48", f941Params.Box8?.Item1);
        PdfFieldMapping.Add("f1_49", f941Params.Box8?.Item2);

        // line 10 total taxes after adjustment and credits
        PdfFieldMapping.Add("f1_52", f941Params.TotalTaxesAfterAdj?.Item1);
        PdfFieldMapping.Add("f1_53", f941Params.TotalTaxesAfterAdj?.Item2);

        //line 13 monthlytotal
        PdfFieldMapping.Add("f1_56", f941Params.MonthTotals?.Item1);
        PdfFieldMapping.Add("f1_57", f941Params.MonthTotals?.Item2);

        // line 14 monthlytotal?
        PdfFieldMapping.Add("f1_58", f941Params.MonthTotals?.Item1);
        // The same MonthTotals pair is written a second time, so both lines show the same amount.
        PdfFieldMapping.Add("f1_59", f941Params.MonthTotals?.Item2);

        // dollars
        PdfFieldMapping.Add("f1_60", "0");

        // cents
        PdfFieldMapping.Add("f1_61", "00");

        // f2_75_0_ = Title
        // skip deputy signature line

        // Deposit schedule
        if (f941Params.UseScheduleB)
        {
            // With Schedule B chosen, the f2_03 to f2_10 pairs stay out of the map.
            return;
        }

        // Months 1 to 3 and their total, one pair each.
        PdfFieldMapping.Add("f2_03", f941Params.Month1Totals?.Item1);
        PdfFieldMapping.Add("f2_04", f941Params.Month1Totals?.Item2);
        PdfFieldMapping.Add("f2_05", f941Params.Month2Totals?.Item1);
        PdfFieldMapping.Add("f2_06", f941Params.Month2Totals?.Item2);
        PdfFieldMapping.Add("f2_07", f941Params.Month3Totals?.Item1);
        PdfFieldMapping.Add("f2_08", f941Params.Month3Totals?.Item2);
        PdfFieldMapping.Add("f2_09", f941Params.MonthTotals?.Item1);
        PdfFieldMapping.Add("f2_10", f941Params.MonthTotals?.Item2);
    }

    /// <summary>
    /// Fills the map for the 2018–2019 template and for 2020 Q1, using short keys such as f1_1 and
    /// c1_1[0]. It is the oldest layout here that maps deposits. It also chooses between a
    /// balance-due pair and an overpayment pair with refund checkboxes.
    /// </summary>
    private void Build2018Dictionary(F941Parameters f941Params)
    {
        PdfFieldMapping.Clear();

        // Deposit Schedule
        PdfFieldMapping.Add("c1_1[0]", f941Params.Quarter == 1);
        // Quarter boxes c1_1[0] to c1_1[3]; the same keys return in the 2020 to 2026 layouts.
        PdfFieldMapping.Add("c1_1[1]", f941Params.Quarter == 2);
        PdfFieldMapping.Add("c1_1[2]", f941Params.Quarter == 3);
        PdfFieldMapping.Add("c1_1[3]", f941Params.Quarter == 4);

        // Calculation on schedule page 2
        PdfFieldMapping.Add("c2_1[1]", !f941Params.UseScheduleB);
        // The schedule pair is c2_1 in this layout.
        PdfFieldMapping.Add("c2_1[2]", f941Params.UseScheduleB);

        // Part 1 page 1
        PdfFieldMapping.Add("f1_1", f941Params.Ein[0].ToString()); // ein[0]
        // EIN digits go one per field, f1_1 to f1_9; later layouts switch to two grouped fields.
        PdfFieldMapping.Add("f1_2", f941Params.Ein[1].ToString()); // ein[1]
        PdfFieldMapping.Add("f1_3", f941Params.Ein[2].ToString()); // ein[2]
        PdfFieldMapping.Add("f1_4", f941Params.Ein[3].ToString()); // ein[3]
        PdfFieldMapping.Add("f1_5", f941Params.Ein[4].ToString()); // ein[4]
        PdfFieldMapping.Add("f1_6", f941Params.Ein[5].ToString()); // ein[5]
        PdfFieldMapping.Add("f1_7", f941Params.Ein[6].ToString()); // ein[6]
        PdfFieldMapping.Add("f1_8", f941Params.Ein[7].ToString()); // ein[7]
        PdfFieldMapping.Add("f1_9", f941Params.Ein[8].ToString()); // ein[8]

        PdfFieldMapping.Add("f1_10", AppSettings.OrgName); // Org name
        // concat these
        PdfFieldMapping.Add("f1_12", AppSettings.OrgAddressLine1 + " " + AppSettings.OrgAddressLine2); // address
        PdfFieldMapping.Add("f1_13", AppSettings.OrgCity);
        PdfFieldMapping.Add("f1_14", AppSettings.OrgState);
        PdfFieldMapping.Add("f1_15", AppSettings.OrgZip);
        // Employee count stays at f1_19.
        PdfFieldMapping.Add("f1_19", f941Params.NumberOfEmployees.ToString());

        // Part 2/3 page 2 (last page)    
        PdfFieldMapping.Add("f2_1", AppSettings.OrgName);
        // Page-2 name and formatted EIN come from AppSettings.
        PdfFieldMapping.Add("f2_2", AppSettings.OrgEmployerIdNumber.FixSsn());

        // CONTACT Person        
        PdfFieldMapping.Add("f2_19", AppSettings.OrgContactName);
        PdfFieldMapping.Add("f2_20", AppSettings.OrgContactTitle);
        // Contact details come from AppSettings.
        PdfFieldMapping.Add("f2_21", AppSettings.OrgMainPhone);

        // 1	Total Wages
        PdfFieldMapping.Add("f1_20", f941Params.TotalFedWages?.Item1);
        // Wages at f1_20/f1_21; the money keys match the 2017 layout without leading zeros.
        PdfFieldMapping.Add("f1_21", f941Params.TotalFedWages?.Item2);

        // 2	Federal Income Tax
        PdfFieldMapping.Add("f1_22", f941Params.FedTax?.Item1);
        PdfFieldMapping.Add("f1_23", f941Params.FedTax?.Item2);

        // 5a1S
        PdfFieldMapping.Add("f1_24", f941Params.FicaWages?.Item1);
        PdfFieldMapping.Add("f1_25", f941Params.FicaWages?.Item2);

        // 5ae S
        PdfFieldMapping.Add("f1_26", f941Params.FicaTaxDue?.Item1);
        // Social security tax due on wages.
        PdfFieldMapping.Add("f1_27", f941Params.FicaTaxDue?.Item2);

        // 5cM
        PdfFieldMapping.Add("f1_32", f941Params.MedWages?.Item1);
        PdfFieldMapping.Add("f1_33", f941Params.MedWages?.Item2);

        // 5ce M
        PdfFieldMapping.Add("f1_34", f941Params.MedTaxDue?.Item1);
        PdfFieldMapping.Add("f1_35", f941Params.MedTaxDue?.Item2);

        // 5e
        PdfFieldMapping.Add("f1_40", f941Params.Box5E?.Item1);
        // Box5E is the total of the payroll taxes.
        PdfFieldMapping.Add("f1_41", f941Params.Box5E?.Item2);

        // 6
        PdfFieldMapping.Add("f1_44", f941Params.Box6?.Item1);
        PdfFieldMapping.Add("f1_45", f941Params.Box6?.Item2);

        // 7
        PdfFieldMapping.Add("f1_46", f941Params.Box7?.Item1);
        PdfFieldMapping.Add("f1_47", f941Params.Box7?.Item2);

        // 8
        PdfFieldMapping.Add("f1_48", f941Params.Box8?.Item1);
        PdfFieldMapping.Add("f1_49", f941Params.Box8?.Item2);

        // line 10 total taxes after adjustment
        PdfFieldMapping.Add("f1_52", f941Params.TotalTaxesAfterAdj?.Item1);
        PdfFieldMapping.Add("f1_53", f941Params.TotalTaxesAfterAdj?.Item2);

        // line 13 monthly total
        PdfFieldMapping.Add("f1_56", f941Params.MonthTotals?.Item1);
        // MonthTotals comes first here, and the deposit total follows in the next pair.
        PdfFieldMapping.Add("f1_57", f941Params.MonthTotals?.Item2);

        // line 12 deposited amount
        PdfFieldMapping.Add("f1_58", f941Params.TotalIrsDeposits?.Item1);
        // The deposits summed from the deserialized IrsDeposits list.
        PdfFieldMapping.Add("f1_59", f941Params.TotalIrsDeposits?.Item2);

        // Balance due
        if (f941Params.BalanceDue != null)
        {
            // When BalanceDue exists, only this pair is written, so the overpayment fields and
            // refund boxes stay out of the map. A zero Balance still lands here as a zero pair.
            PdfFieldMapping.Add("f1_60", f941Params.BalanceDue?.Item1);
            // cents
            PdfFieldMapping.Add("f1_61", f941Params.BalanceDue?.Item2);
        }
        // Amt to refund
        else
        {
            // The overpayment pair goes to f1_62/f1_63, and the two refund checkboxes take
            // opposite values of SendRefund, so exactly one is ticked.
            PdfFieldMapping.Add("f1_62", f941Params.Overpayment?.Item1);
            // cents
            PdfFieldMapping.Add("f1_63", f941Params.Overpayment?.Item2);
            // send to account
            PdfFieldMapping.Add("c1_3[0]", !f941Params.SendRefund);
            // send refund
            PdfFieldMapping.Add("c1_3[1]", f941Params.SendRefund);
        }

        // galteza doesn't populate line 11 through 12 with these here personal check boxes
        // f2_75_0_ = Title
        // skip deputy signature line

        // Deposit schedule
        if (f941Params.UseScheduleB)
        {
            // Schedule B suppresses the monthly pairs f2_3 to f2_10.
            return;
        }

        // Months 1 to 3 and their total, one pair each.
        PdfFieldMapping.Add("f2_3", f941Params.Month1Totals?.Item1);
        PdfFieldMapping.Add("f2_4", f941Params.Month1Totals?.Item2);
        PdfFieldMapping.Add("f2_5", f941Params.Month2Totals?.Item1);
        PdfFieldMapping.Add("f2_6", f941Params.Month2Totals?.Item2);
        PdfFieldMapping.Add("f2_7", f941Params.Month3Totals?.Item1);
        PdfFieldMapping.Add("f2_8", f941Params.Month3Totals?.Item2);
        PdfFieldMapping.Add("f2_9", f941Params.MonthTotals?.Item1);
        PdfFieldMapping.Add("f2_10", f941Params.MonthTotals?.Item2);
    }

    /// <summary>
    /// Fills the map for 2020 Q2–Q4 and 2021 Q1. The EIN goes into two fields, the first two digits
    /// and the remaining seven, and name and EIN are repeated on pages 2 and 3 from AppSettings.
    /// Several line pairs are set to zero constants, the deposit total is written to three separate
    /// pairs, and the balance or overpayment goes on page 2.
    /// </summary>
    private void Build2020Dictionary(F941Parameters f941Params)
    {
        // Clearing first makes the map hold only this layout's keys.
        PdfFieldMapping.Clear();

        // Deposit Schedule
        PdfFieldMapping.Add("c1_1[0]", f941Params.Quarter == 1);
        // Quarter boxes use the c1_1 keys shared with the 2018 layout.
        PdfFieldMapping.Add("c1_1[1]", f941Params.Quarter == 2);
        PdfFieldMapping.Add("c1_1[2]", f941Params.Quarter == 3);
        PdfFieldMapping.Add("c1_1[3]", f941Params.Quarter == 4);

        // Calculation
        PdfFieldMapping.Add("c2_2[1]", !f941Params.UseScheduleB);
        // In this layout the schedule group is c2_2, because c2_1 is used further down for the
        // refund choice.
        PdfFieldMapping.Add("c2_2[2]", f941Params.UseScheduleB);

        // Part 1
        // ein 0
        PdfFieldMapping.Add("f1_1",
            f941Params.Ein[0] + f941Params.Ein[1].ToString());

        // ein 1-8
        PdfFieldMapping.Add("f1_2", f941Params.Ein[2].ToString() + f941Params.Ein[3] + f941Params.Ein[4] +
                                    f941Params.Ein[5] + f941Params.Ein[6] + f941Params.Ein[7] + f941Params.Ein[8]);

        // The EIN above is split into two digits and seven digits; an EIN written 12-3456789 fills
        // "12" and "3456789".
        PdfFieldMapping.Add("f1_3", AppSettings.OrgName);
        // road and apt number
        PdfFieldMapping.Add("f1_5", AppSettings.OrgAddressLine1 + " " + AppSettings.OrgAddressLine2);
        // City, state and ZIP each take their own field, after the combined address line above.
        PdfFieldMapping.Add("f1_6", AppSettings.OrgCity);
        PdfFieldMapping.Add("f1_7", AppSettings.OrgState);
        PdfFieldMapping.Add("f1_8", AppSettings.OrgZip);
        // The employee count moves to f1_12 in this layout.
        PdfFieldMapping.Add("f1_12", f941Params.NumberOfEmployees.ToString());

        //  CONTACT Person
        PdfFieldMapping.Add("f2_1", AppSettings.OrgName);
        // Pages 2 and 3 each repeat the company name and the EIN formatted by FixSsn.
        PdfFieldMapping.Add("f2_2", AppSettings.OrgEmployerIdNumber.FixSsn());
        PdfFieldMapping.Add("f3_1", AppSettings.OrgName);
        PdfFieldMapping.Add("f3_2", AppSettings.OrgEmployerIdNumber.FixSsn());
        PdfFieldMapping.Add("f3_21", AppSettings.OrgContactName);
        PdfFieldMapping.Add("f3_22", AppSettings.OrgContactTitle);
        // Contact details go to page-3 fields f3_21 to f3_23.
        PdfFieldMapping.Add("f3_23", AppSettings.OrgMainPhone);


        // 1	Total Wages
        PdfFieldMapping.Add("f1_13", f941Params.TotalFedWages?.Item1);
        // Wages start at f1_13, seven keys earlier than in the 2018 layout.
        PdfFieldMapping.Add("f1_14", f941Params.TotalFedWages?.Item2);

        // 2	Federal Income Tax
        PdfFieldMapping.Add("f1_15", f941Params.FedTax?.Item1);
        PdfFieldMapping.Add("f1_16", f941Params.FedTax?.Item2);

        // 5a1S
        PdfFieldMapping.Add("f1_17", f941Params.FicaWages?.Item1);
        PdfFieldMapping.Add("f1_18", f941Params.FicaWages?.Item2);

        // 5ae S
        PdfFieldMapping.Add("f1_19", f941Params.FicaTaxDue?.Item1);
        // Social security tax due on wages.
        PdfFieldMapping.Add("f1_20", f941Params.FicaTaxDue?.Item2);

        // 5aM
        PdfFieldMapping.Add("f1_33", f941Params.MedWages?.Item1);
        // Medicare jumps to f1_33. Keys f1_21 to f1_32 are not mapped by this builder, so the tip
        // and additional Medicare values are not written.
        PdfFieldMapping.Add("f1_34", f941Params.MedWages?.Item2);

        // 5ae M
        PdfFieldMapping.Add("f1_35", f941Params.MedTaxDue?.Item1);
        PdfFieldMapping.Add("f1_36", f941Params.MedTaxDue?.Item2);

        //5e
        PdfFieldMapping.Add("f1_41", f941Params.Box5E?.Item1);
        // Box5E, the payroll tax total.
        PdfFieldMapping.Add("f1_42", f941Params.Box5E?.Item2);

        // 6
        PdfFieldMapping.Add("f1_45", f941Params.Box6?.Item1);
        PdfFieldMapping.Add("f1_46", f941Params.Box6?.Item2);

        // 7
        PdfFieldMapping.Add("f1_47", f941Params.Box7?.Item1);
        // Fractions-of-cents adjustment from the row.
        PdfFieldMapping.Add("f1_48", f941Params.Box7?.Item2);

        // 8
        PdfFieldMapping.Add("f1_49", f941Params.Box8?.Item1);
        // Third-party sick pay adjustment from the row.
        PdfFieldMapping.Add("f1_50", f941Params.Box8?.Item2);


        // line 10,11,12 total taxes after adjustment
        PdfFieldMapping.Add("f1_53", f941Params.TotalTaxesAfterAdj?.Item1);
        // TotalTaxesAfterAdj, which is also the value later carried as
        // TotalTaxesAfterAdjAndCredits.
        PdfFieldMapping.Add("f1_54", f941Params.TotalTaxesAfterAdj?.Item2);

        // line 47
        PdfFieldMapping.Add("f1_55", "0");
        // Each fixed "0"/"00" pair writes zero dollars and zero cents into a line this builder
        // does not compute.
        PdfFieldMapping.Add("f1_56", "00");

        // line 48
        PdfFieldMapping.Add("f1_57", "0");
        PdfFieldMapping.Add("f1_58", "00");

        // line 48
        PdfFieldMapping.Add("f1_59", "0");
        PdfFieldMapping.Add("f1_60", "00");

        // line 18b
        PdfFieldMapping.Add("f2_3", "0");
        // Another zero pair on page 2.
        PdfFieldMapping.Add("f2_4", "00");

        // line 18
        PdfFieldMapping.Add("f2_5", f941Params.MonthTotals?.Item1);
        // The quarter's liability total from the monthly sums.
        PdfFieldMapping.Add("f2_6", f941Params.MonthTotals?.Item2);

        //  line 19
        PdfFieldMapping.Add("f2_7", f941Params.TotalIrsDeposits?.Item1);
        // First of three pairs filled with the deposit total.
        PdfFieldMapping.Add("f2_8", f941Params.TotalIrsDeposits?.Item2);


        PdfFieldMapping.Add("f2_9", "0");
        // A zero pair sits between the deposit entries.
        PdfFieldMapping.Add("f2_10", "00");

        //f2_75_0_ = Title
        // skip deputy signature line

        // Deposit schedule (8952)

        PdfFieldMapping.Add("f2_11", "0");
        // Zero pairs fill the surrounding lines of this page-2 block.
        PdfFieldMapping.Add("f2_12", "00");

        PdfFieldMapping.Add("f2_13", "0");
        PdfFieldMapping.Add("f2_14", "00");

        PdfFieldMapping.Add("f2_15", f941Params.TotalIrsDeposits?.Item1);
        // Second pair carrying the deposit total.
        PdfFieldMapping.Add("f2_16", f941Params.TotalIrsDeposits?.Item2);

        PdfFieldMapping.Add("f2_17", "0");
        PdfFieldMapping.Add("f2_18", "00");

        // constant
        PdfFieldMapping.Add("f2_20", f941Params.TotalIrsDeposits?.Item2);
        // Third pair carrying the deposit total; the cents key happens to be added before the
        // dollars key.
        PdfFieldMapping.Add("f2_19", f941Params.TotalIrsDeposits?.Item1);

        // Balance due
        if (f941Params.BalanceDue != null)
        {
            // dollars
            PdfFieldMapping.Add("f2_21", f941Params.BalanceDue?.Item1);
            // cents
            PdfFieldMapping.Add("f2_22", f941Params.BalanceDue?.Item2);
        }
        // Amt to refund
        else
        {
            // dollars
            PdfFieldMapping.Add("f2_23", f941Params.Overpayment?.Item1);
            // cents
            PdfFieldMapping.Add("f2_24", f941Params.Overpayment?.Item2);

            // send to account
            PdfFieldMapping.Add("c2_1[0]", !f941Params.SendRefund);

            // send refund
            PdfFieldMapping.Add("c2_1[1]", f941Params.SendRefund);
        }

        // skip line 21a,b,  22a,b,  23b,a,  transition worksheet

        // Deposit schedule
        if (f941Params.UseScheduleB)
        {
            // Schedule B suppresses the monthly pairs f2_25 to f2_32.
            return;
        }

        // Months 1 to 3 and their total, one pair each.
        PdfFieldMapping.Add("f2_25", f941Params.Month1Totals?.Item1);
        PdfFieldMapping.Add("f2_26", f941Params.Month1Totals?.Item2);
        PdfFieldMapping.Add("f2_27", f941Params.Month2Totals?.Item1);
        PdfFieldMapping.Add("f2_28", f941Params.Month2Totals?.Item2);
        PdfFieldMapping.Add("f2_29", f941Params.Month3Totals?.Item1);
        PdfFieldMapping.Add("f2_30", f941Params.Month3Totals?.Item2);
        PdfFieldMapping.Add("f2_31", f941Params.MonthTotals?.Item1);
        PdfFieldMapping.Add("f2_32", f941Params.MonthTotals?.Item2);
    }

    /// <summary>
    /// Fills the map for 2021 Q2–Q4, starting from the 2020 keys. Contact moves to f3_27–f3_29, the
    /// monthly total and deposits to f2_10–f2_13, with deposits repeated at f2_24/f2_25. Balance
    /// due moves to f2_30/f2_31, overpayment to f2_32/f2_33 and the monthly pairs to f2_34–f2_41;
    /// the zero constants at f1_55 to f1_60 remain.
    /// </summary>
    private void Build2021Dictionary(F941Parameters f941Params)
    {
        // Clearing first drops any keys from other layouts.
        PdfFieldMapping.Clear();

        // Deposit Schedule
        PdfFieldMapping.Add("c1_1[0]", f941Params.Quarter == 1);
        // Quarter boxes are unchanged from the 2020 layout.
        PdfFieldMapping.Add("c1_1[1]", f941Params.Quarter == 2);
        PdfFieldMapping.Add("c1_1[2]", f941Params.Quarter == 3);
        PdfFieldMapping.Add("c1_1[3]", f941Params.Quarter == 4);

        // Calculation
        PdfFieldMapping.Add("c2_2[1]", !f941Params.UseScheduleB);
        // The schedule group stays c2_2 here, because c2_1 again holds the refund choice.
        PdfFieldMapping.Add("c2_2[2]", f941Params.UseScheduleB);

        // Part 1
        // ein 0
        PdfFieldMapping.Add("f1_1",
            f941Params.Ein[0] + f941Params.Ein[1].ToString());

        // ein 1-8
        PdfFieldMapping.Add("f1_2", f941Params.Ein[2].ToString() + f941Params.Ein[3] + f941Params.Ein[4] +
                                    f941Params.Ein[5] + f941Params.Ein[6] + f941Params.Ein[7] + f941Params.Ein[8]);

        // Company name from AppSettings, after the two grouped EIN fields above.
        PdfFieldMapping.Add("f1_3", AppSettings.OrgName);
        // road and apt number
        PdfFieldMapping.Add("f1_5", AppSettings.OrgAddressLine1 + " " + AppSettings.OrgAddressLine2);
        // City, state and ZIP use the same keys as in 2020.
        PdfFieldMapping.Add("f1_6", AppSettings.OrgCity);
        PdfFieldMapping.Add("f1_7", AppSettings.OrgState);
        PdfFieldMapping.Add("f1_8", AppSettings.OrgZip);
        // Employee count at f1_12.
        PdfFieldMapping.Add("f1_12", f941Params.NumberOfEmployees.ToString());

        //  CONTACT Person
        PdfFieldMapping.Add("f2_1", AppSettings.OrgName);
        // Pages 2 and 3 repeat the name and the FixSsn-formatted EIN from AppSettings.
        PdfFieldMapping.Add("f2_2", AppSettings.OrgEmployerIdNumber.FixSsn());
        PdfFieldMapping.Add("f3_1", AppSettings.OrgName);
        PdfFieldMapping.Add("f3_2", AppSettings.OrgEmployerIdNumber.FixSsn());
        PdfFieldMapping.Add("f3_27", AppSettings.OrgContactName);
        PdfFieldMapping.Add("f3_28", AppSettings.OrgContactTitle);
        // Contact details move to f3_27 to f3_29 in this layout.
        PdfFieldMapping.Add("f3_29", AppSettings.OrgMainPhone);

        // 1	Total Wages
        PdfFieldMapping.Add("f1_13", f941Params.TotalFedWages?.Item1);
        // Money keys on page 1 match the 2020 layout.
        PdfFieldMapping.Add("f1_14", f941Params.TotalFedWages?.Item2);

        // 2	Federal Income Tax
        PdfFieldMapping.Add("f1_15", f941Params.FedTax?.Item1);
        PdfFieldMapping.Add("f1_16", f941Params.FedTax?.Item2);

        // 5a1 S
        PdfFieldMapping.Add("f1_17", f941Params.FicaWages?.Item1);
        PdfFieldMapping.Add("f1_18", f941Params.FicaWages?.Item2);

        // 5ae  S 
        PdfFieldMapping.Add("f1_19", f941Params.FicaTaxDue?.Item1);
        // Social security tax due on wages.
        PdfFieldMapping.Add("f1_20", f941Params.FicaTaxDue?.Item2);

        // 5a1 M
        PdfFieldMapping.Add("f1_33", f941Params.MedWages?.Item1);
        // Medicare pairs keep f1_33 to f1_36; the tip and additional Medicare lines stay unmapped.
        PdfFieldMapping.Add("f1_34", f941Params.MedWages?.Item2);

        // 5ae  M
        PdfFieldMapping.Add("f1_35", f941Params.MedTaxDue?.Item1);
        PdfFieldMapping.Add("f1_36", f941Params.MedTaxDue?.Item2);

        //5e
        PdfFieldMapping.Add("f1_41", f941Params.Box5E?.Item1);
        // Box5E, the payroll tax total.
        PdfFieldMapping.Add("f1_42", f941Params.Box5E?.Item2);

        // 6
        PdfFieldMapping.Add("f1_45", f941Params.Box6?.Item1);
        PdfFieldMapping.Add("f1_46", f941Params.Box6?.Item2);

        // 7
        PdfFieldMapping.Add("f1_47", f941Params.Box7?.Item1);
        PdfFieldMapping.Add("f1_48", f941Params.Box7?.Item2);

        // 8
        PdfFieldMapping.Add("f1_49", f941Params.Box8?.Item1);
        PdfFieldMapping.Add("f1_50", f941Params.Box8?.Item2);

        // line 10 total taxes after adjustment
        PdfFieldMapping.Add("f1_53", f941Params.TotalTaxesAfterAdj?.Item1);
        PdfFieldMapping.Add("f1_54", f941Params.TotalTaxesAfterAdj?.Item2);

        // line 47
        PdfFieldMapping.Add("f1_55", "0");
        // Zero constants for the three line pairs this builder does not compute.
        PdfFieldMapping.Add("f1_56", "00");

        // line 48
        PdfFieldMapping.Add("f1_57", "0");
        PdfFieldMapping.Add("f1_58", "00");

        // line 48
        PdfFieldMapping.Add("f1_59", "0");
        PdfFieldMapping.Add("f1_60", "00");

        // row 13
        PdfFieldMapping.Add("f2_10", f941Params.MonthTotals?.Item1);
        // The quarter's liability total on page 2.
        PdfFieldMapping.Add("f2_11", f941Params.MonthTotals?.Item2);

        // row 14
        PdfFieldMapping.Add("f2_12", f941Params.TotalIrsDeposits?.Item1);
        // Deposit total, written here and again two lines down.
        PdfFieldMapping.Add("f2_13", f941Params.TotalIrsDeposits?.Item2);

        //line 17
        PdfFieldMapping.Add("f2_24", f941Params.TotalIrsDeposits?.Item1);
        // Second copy of the deposit total.
        PdfFieldMapping.Add("f2_25", f941Params.TotalIrsDeposits?.Item2);

        // Balance due (line 18)
        if (f941Params.BalanceDue != null)
        {
            // Balance-due pair; the overpayment keys and refund boxes stay unset on this path.
            PdfFieldMapping.Add("f2_30", f941Params.BalanceDue?.Item1);
            PdfFieldMapping.Add("f2_31", f941Params.BalanceDue?.Item2);
        }
        // Amt to refund
        else
        {
            // Overpayment pair, followed by the two refund checkboxes with opposite values.
            PdfFieldMapping.Add("f2_32", f941Params.Overpayment?.Item1);
            PdfFieldMapping.Add("f2_33", f941Params.Overpayment?.Item2);
            // send to account
            PdfFieldMapping.Add("c2_1[0]", !f941Params.SendRefund);
            // send refund
            PdfFieldMapping.Add("c2_1[1]", f941Params.SendRefund);
        }

        // f2_75_0_ = Title
        // skip deputy signature line

        // Deposit schedule
        if (f941Params.UseScheduleB)
        {
            // Schedule B suppresses the monthly pairs f2_34 to f2_41.
            return;
        }

        // Months 1 to 3 and their total, one pair each.
        PdfFieldMapping.Add("f2_34", f941Params.Month1Totals?.Item1);
        PdfFieldMapping.Add("f2_35", f941Params.Month1Totals?.Item2);
        PdfFieldMapping.Add("f2_36", f941Params.Month2Totals?.Item1);
        PdfFieldMapping.Add("f2_37", f941Params.Month2Totals?.Item2);
        PdfFieldMapping.Add("f2_38", f941Params.Month3Totals?.Item1);
        PdfFieldMapping.Add("f2_39", f941Params.Month3Totals?.Item2);
        PdfFieldMapping.Add("f2_40", f941Params.MonthTotals?.Item1);
        PdfFieldMapping.Add("f2_41", f941Params.MonthTotals?.Item2);
    }

    /// <summary>
    /// Fills the map for 2022 and 2023 with the same short keys as the 2021 layout. It adds fully
    /// qualified topmostSubform entries that put the name and the split EIN on pages 2 and 3, since
    /// those copies end in the same short names f1_1, f1_2 and f1_3 as page 1.
    /// </summary>
    private void Build2022Dictionary(F941Parameters f941Params)
    {
        PdfFieldMapping.Clear();

        // Deposit Schedule
        PdfFieldMapping.Add("c1_1[0]", f941Params.Quarter == 1);
        PdfFieldMapping.Add("c1_1[1]", f941Params.Quarter == 2);
        PdfFieldMapping.Add("c1_1[2]", f941Params.Quarter == 3);
        PdfFieldMapping.Add("c1_1[3]", f941Params.Quarter == 4);

        // Calculation
        PdfFieldMapping.Add("c2_2[1]", !f941Params.UseScheduleB);
        PdfFieldMapping.Add("c2_2[2]", f941Params.UseScheduleB);

        // Part 1
        // ein 0
        PdfFieldMapping.Add("f1_1",
            f941Params.Ein[0] + f941Params.Ein[1].ToString());

        // ein 1-8
        PdfFieldMapping.Add("f1_2", f941Params.Ein[2].ToString() + f941Params.Ein[3] + f941Params.Ein[4] +
                                    f941Params.Ein[5] + f941Params.Ein[6] + f941Params.Ein[7] + f941Params.Ein[8]);

        PdfFieldMapping.Add("f1_3", AppSettings.OrgName);
        // The full path targets the page-2 copy of the name field.
        PdfFieldMapping.Add("topmostSubform[0].Page2[0].Name_ReadOrder[0].f1_3[0]", AppSettings.OrgName);
        // The same for the page-3 copy.
        PdfFieldMapping.Add("topmostSubform[0].Page3[0].Name_ReadOrder[0].f1_3[0]", AppSettings.OrgName);

        // ein 1-8
        PdfFieldMapping.Add("topmostSubform[0].Page2[0].EIN_Number[0].f1_1[0]", f941Params.Ein[0].ToString() + f941Params.Ein[1]);

        // Starting from Ein[2].ToString() makes every later + append text. Without that ToString,
        // the char operands would add as numbers instead of joining; the two-digit field works the
        // same way with Ein[1].ToString().
        PdfFieldMapping.Add("topmostSubform[0].Page2[0].EIN_Number[0].f1_2[0]", f941Params.Ein[2].ToString() + f941Params.Ein[3] + f941Params.Ein[4] +
                                                                                          f941Params.Ein[5] + f941Params.Ein[6] + f941Params.Ein[7] +
                                                                                          f941Params.Ein[8]);
        // Page 3 receives the same two-part EIN as page 2.
        PdfFieldMapping.Add("topmostSubform[0].Page3[0].EIN_Number[0].f1_1[0]", f941Params.Ein[0].ToString() + f941Params.Ein[1]);

        // The seven-digit part of the page-3 EIN.
        PdfFieldMapping.Add("topmostSubform[0].Page3[0].EIN_Number[0].f1_2[0]", f941Params.Ein[2].ToString() + f941Params.Ein[3] + f941Params.Ein[4] +
                                                                                      f941Params.Ein[5] + f941Params.Ein[6] + f941Params.Ein[7] +
                                                                                      f941Params.Ein[8]);


        // road and apt number
        PdfFieldMapping.Add("f1_5", AppSettings.OrgAddressLine1 + " " + AppSettings.OrgAddressLine2);
        // City, state and ZIP keys are unchanged from 2021.
        PdfFieldMapping.Add("f1_6", AppSettings.OrgCity);
        PdfFieldMapping.Add("f1_7", AppSettings.OrgState);
        PdfFieldMapping.Add("f1_8", AppSettings.OrgZip);
        // Employee count from the stored row.
        PdfFieldMapping.Add("f1_12", f941Params.NumberOfEmployees.ToString());

        //  CONTACT Person
        PdfFieldMapping.Add("f2_1", AppSettings.OrgName);
        // Page 2 also keeps the short-key name and FixSsn EIN from AppSettings.
        PdfFieldMapping.Add("f2_2", AppSettings.OrgEmployerIdNumber.FixSsn());
        PdfFieldMapping.Add("f3_1", AppSettings.OrgName);

        // Page 3 EIN from AppSettings, as in the 2021 layout.
        PdfFieldMapping.Add("f3_2", AppSettings.OrgEmployerIdNumber.FixSsn());
        PdfFieldMapping.Add("f3_27", AppSettings.OrgContactName);
        PdfFieldMapping.Add("f3_28", AppSettings.OrgContactTitle);
        // Contact fields f3_27 to f3_29 from AppSettings.
        PdfFieldMapping.Add("f3_29", AppSettings.OrgMainPhone);

        // 1	Total Wages
        PdfFieldMapping.Add("f1_13", f941Params.TotalFedWages?.Item1);
        // Wages pair, with the same keys as 2020 and 2021.
        PdfFieldMapping.Add("f1_14", f941Params.TotalFedWages?.Item2);

        // 2	Federal Income Tax
        PdfFieldMapping.Add("f1_15", f941Params.FedTax?.Item1);
        PdfFieldMapping.Add("f1_16", f941Params.FedTax?.Item2);

        // 5a1 S
        PdfFieldMapping.Add("f1_17", f941Params.FicaWages?.Item1);
        PdfFieldMapping.Add("f1_18", f941Params.FicaWages?.Item2);

        // 5ae  S 
        PdfFieldMapping.Add("f1_19", f941Params.FicaTaxDue?.Item1);
        // Social security tax due on wages.
        PdfFieldMapping.Add("f1_20", f941Params.FicaTaxDue?.Item2);

        // 5a1 M
        PdfFieldMapping.Add("f1_33", f941Params.MedWages?.Item1);
        PdfFieldMapping.Add("f1_34", f941Params.MedWages?.Item2);

        // 5ae  M
        PdfFieldMapping.Add("f1_35", f941Params.MedTaxDue?.Item1);
        PdfFieldMapping.Add("f1_36", f941Params.MedTaxDue?.Item2);

        //5e
        PdfFieldMapping.Add("f1_41", f941Params.Box5E?.Item1);
        // Box5E, the payroll tax total.
        PdfFieldMapping.Add("f1_42", f941Params.Box5E?.Item2);

        // 6
        PdfFieldMapping.Add("f1_45", f941Params.Box6?.Item1);
        PdfFieldMapping.Add("f1_46", f941Params.Box6?.Item2);

        // 7
        PdfFieldMapping.Add("f1_47", f941Params.Box7?.Item1);
        PdfFieldMapping.Add("f1_48", f941Params.Box7?.Item2);

        // 8
        PdfFieldMapping.Add("f1_49", f941Params.Box8?.Item1);
        PdfFieldMapping.Add("f1_50", f941Params.Box8?.Item2);

        // line 10 total taxes after adjustment
        PdfFieldMapping.Add("f1_53", f941Params.TotalTaxesAfterAdj?.Item1);
        PdfFieldMapping.Add("f1_54", f941Params.TotalTaxesAfterAdj?.Item2);

        // line 47
        PdfFieldMapping.Add("f1_55", "0");
        // Zero constants for the lines this builder does not compute.
        PdfFieldMapping.Add("f1_56", "00");

        // line 48
        PdfFieldMapping.Add("f1_57", "0");
        PdfFieldMapping.Add("f1_58", "00");

        // line 48
        PdfFieldMapping.Add("f1_59", "0");
        PdfFieldMapping.Add("f1_60", "00");

        // row 13
        PdfFieldMapping.Add("f2_10", f941Params.MonthTotals?.Item1);
        // The quarter's liability total on page 2.
        PdfFieldMapping.Add("f2_11", f941Params.MonthTotals?.Item2);

        // row 14
        PdfFieldMapping.Add("f2_12", f941Params.TotalIrsDeposits?.Item1);
        // The deposit total appears here and again at f2_24/f2_25.
        PdfFieldMapping.Add("f2_13", f941Params.TotalIrsDeposits?.Item2);

        //line 17
        PdfFieldMapping.Add("f2_24", f941Params.TotalIrsDeposits?.Item1);
        PdfFieldMapping.Add("f2_25", f941Params.TotalIrsDeposits?.Item2);

        // Balance due (line 18)
        if (f941Params.BalanceDue != null)
        {
            // Balance-due path; the refund boxes are not added.
            PdfFieldMapping.Add("f2_30", f941Params.BalanceDue?.Item1);
            PdfFieldMapping.Add("f2_31", f941Params.BalanceDue?.Item2);
        }
        // Amt to refund
        else
        {
            // Overpayment path with the two refund checkboxes set oppositely.
            PdfFieldMapping.Add("f2_32", f941Params.Overpayment?.Item1);
            PdfFieldMapping.Add("f2_33", f941Params.Overpayment?.Item2);
            // send to account
            PdfFieldMapping.Add("c2_1[0]", !f941Params.SendRefund);
            // send refund
            PdfFieldMapping.Add("c2_1[1]", f941Params.SendRefund);
        }

        // f2_75_0_ = Title
        // skip deputy signature line

        // Deposit schedule
        if (f941Params.UseScheduleB)
        {
            // Schedule B suppresses the monthly pairs.
            return;
        }

        // Months 1 to 3 and their total at f2_34 to f2_41.
        PdfFieldMapping.Add("f2_34", f941Params.Month1Totals?.Item1);
        PdfFieldMapping.Add("f2_35", f941Params.Month1Totals?.Item2);
        PdfFieldMapping.Add("f2_36", f941Params.Month2Totals?.Item1);
        PdfFieldMapping.Add("f2_37", f941Params.Month2Totals?.Item2);
        PdfFieldMapping.Add("f2_38", f941Params.Month3Totals?.Item1);
        PdfFieldMapping.Add("f2_39", f941Params.Month3Totals?.Item2);
        PdfFieldMapping.Add("f2_40", f941Params.MonthTotals?.Item1);
        PdfFieldMapping.Add("f2_41", f941Params.MonthTotals?.Item2);
    }

    /// <summary>
    /// Fills the map for 2024 and for every year the switch does not list. Unlike the older
    /// builders, it takes name, address and contact from f941Params, maps the tip and additional
    /// Medicare lines, and writes the deposit total once. The page-3 fields (EIN, amount, quarter
    /// boxes, name and address) are filled only when a balance is due.
    /// </summary>
    private void Build2024Dictionary(F941Parameters f941Params)
    {
        // Clearing first drops keys left by earlier layouts.
        PdfFieldMapping.Clear();

        // Deposit Schedule
        PdfFieldMapping.Add("c1_1[0]", f941Params.Quarter == 1);
        // Quarter boxes c1_1, one true for quarters 1 to 4.
        PdfFieldMapping.Add("c1_1[1]", f941Params.Quarter == 2);
        PdfFieldMapping.Add("c1_1[2]", f941Params.Quarter == 3);
        PdfFieldMapping.Add("c1_1[3]", f941Params.Quarter == 4);

        // Calculation
        PdfFieldMapping.Add("c2_1[1]", !f941Params.UseScheduleB);
        // The schedule group here is c2_1 again, unlike the c2_2 of the 2020–2023 layouts.
        PdfFieldMapping.Add("c2_1[2]", f941Params.UseScheduleB);

        // Part 1
        // ein 0
        PdfFieldMapping.Add("f1_1", f941Params.Ein[0] + f941Params.Ein[1].ToString());

        // ein 1-8
        PdfFieldMapping.Add("f1_2", f941Params.Ein[2].ToString() + f941Params.Ein[3] + f941Params.Ein[4] +
                                    f941Params.Ein[5] + f941Params.Ein[6] + f941Params.Ein[7] + f941Params.Ein[8]);

        // The name comes from the stored row through f941Params, not from AppSettings.
        PdfFieldMapping.Add("f1_3", f941Params.Name);
        // The page-2 name copy, addressed by its full path.
        PdfFieldMapping.Add("topmostSubform[0].Page2[0].Name_ReadOrder[0].f1_3[0]", f941Params.Name);

        // ein 1-8
        PdfFieldMapping.Add("topmostSubform[0].Page2[0].EIN_Number[0].f1_1[0]", f941Params.Ein[0].ToString() + f941Params.Ein[1]);

        // The page-2 EIN digits are joined as text, because the first operand is already a string.
        PdfFieldMapping.Add("topmostSubform[0].Page2[0].EIN_Number[0].f1_2[0]", f941Params.Ein[2].ToString() + f941Params.Ein[3] + f941Params.Ein[4] +
                                                                                          f941Params.Ein[5] + f941Params.Ein[6] + f941Params.Ein[7] +
                                                                                          f941Params.Ein[8]);

        // road and apt number
        PdfFieldMapping.Add("f1_5", f941Params.Address1 + " " + f941Params.Address2);
        // City, state and ZIP come from the stored row.
        PdfFieldMapping.Add("f1_6", f941Params.City);
        PdfFieldMapping.Add("f1_7", f941Params.State);
        PdfFieldMapping.Add("f1_8", f941Params.ZipCode);
        // Employee count at f1_12, unchanged from the 2020 layout.
        PdfFieldMapping.Add("f1_12", f941Params.NumberOfEmployees.ToString());

        //  CONTACT Person
        PdfFieldMapping.Add("f2_13", f941Params.ContactName);
        PdfFieldMapping.Add("f2_14", f941Params.ContactTitle);
        // Contact details move to page-2 fields f2_13 to f2_15.
        PdfFieldMapping.Add("f2_15", f941Params.ContactPhone);

        // 1	Total Wages
        PdfFieldMapping.Add("f1_13", f941Params.TotalFedWages?.Item1);
        // Wages pair at f1_13/f1_14.
        PdfFieldMapping.Add("f1_14", f941Params.TotalFedWages?.Item2);

        // 2	Federal Income Tax
        PdfFieldMapping.Add("f1_15", f941Params.FedTax?.Item1);
        PdfFieldMapping.Add("f1_16", f941Params.FedTax?.Item2);

        // 5.a.1 SS
        PdfFieldMapping.Add("f1_17", f941Params.FicaWages?.Item1);
        PdfFieldMapping.Add("f1_18", f941Params.FicaWages?.Item2);

        // 5.a.e SS
        PdfFieldMapping.Add("f1_19", f941Params.FicaTaxDue?.Item1);
        PdfFieldMapping.Add("f1_20", f941Params.FicaTaxDue?.Item2);

        // 5.a.2 SS
        PdfFieldMapping.Add("f1_21", f941Params.SocSecTipWages?.Item1);
        // The tip lines are mapped only in this and the 2026 layout, so older layouts never show
        // the tip tax computed above.
        PdfFieldMapping.Add("f1_22", f941Params.SocSecTipWages?.Item2);

        // 5.a.e SS
        PdfFieldMapping.Add("f1_23", f941Params.SocSecTipTaxDue?.Item1);
        PdfFieldMapping.Add("f1_24", f941Params.SocSecTipTaxDue?.Item2);

        // 5.1 M       
        PdfFieldMapping.Add("f1_25", f941Params.MedWages?.Item1);
        PdfFieldMapping.Add("f1_26", f941Params.MedWages?.Item2);

        // 5.1 M        
        PdfFieldMapping.Add("f1_27", f941Params.MedTaxDue?.Item1);
        // Medicare tax due moves up to f1_27/f1_28 because the tip lines now fill the gap before
        // it.
        PdfFieldMapping.Add("f1_28", f941Params.MedTaxDue?.Item2);

        // 5.2 .d  M
        PdfFieldMapping.Add("f1_29", f941Params.AdditionalMedWages?.Item1);
        // Additional Medicare wages, mapped only in the 2024 and 2026 layouts.
        PdfFieldMapping.Add("f1_30", f941Params.AdditionalMedWages?.Item2);

        // 5.2 e. M
        PdfFieldMapping.Add("f1_31", f941Params.AdditionalMedTaxDue?.Item1);
        // Additional Medicare tax, at the single rate.
        PdfFieldMapping.Add("f1_32", f941Params.AdditionalMedTaxDue?.Item2);

        // lines 5a-d M
        PdfFieldMapping.Add("f1_33", f941Params.Box5E?.Item1);
        // Box5E is now at f1_33, where older layouts put Medicare wages.
        PdfFieldMapping.Add("f1_34", f941Params.Box5E?.Item2);

        // 6
        PdfFieldMapping.Add("f1_37", f941Params.Box6?.Item1);
        PdfFieldMapping.Add("f1_38", f941Params.Box6?.Item2);

        // 7
        PdfFieldMapping.Add("f1_39", f941Params.Box7?.Item1);
        PdfFieldMapping.Add("f1_40", f941Params.Box7?.Item2);

        // 8
        PdfFieldMapping.Add("f1_41", f941Params.Box8?.Item1);
        PdfFieldMapping.Add("f1_42", f941Params.Box8?.Item2);

        // line 10 total taxes after adjustment
        PdfFieldMapping.Add("f1_45", f941Params.TotalTaxesAfterAdj?.Item1);
        PdfFieldMapping.Add("f1_46", f941Params.TotalTaxesAfterAdj?.Item2);

        // line 11
        PdfFieldMapping.Add("f1_47", "0");
        PdfFieldMapping.Add("f1_48", "00");

        // lines 10,11,12 
        PdfFieldMapping.Add("f1_49", f941Params.TotalTaxesAfterAdjAndCredits?.Item1);
        PdfFieldMapping.Add("f1_50", f941Params.TotalTaxesAfterAdjAndCredits?.Item2);

        // line 12
        PdfFieldMapping.Add("f1_51", f941Params.TotalIrsDeposits?.Item1);
        // The deposit total, written only once in this layout.
        PdfFieldMapping.Add("f1_52", f941Params.TotalIrsDeposits?.Item2);

        // Balance due (lines 13)
        if (f941Params.BalanceDue != null)
        {
            PdfFieldMapping.Add("f1_53", f941Params.BalanceDue?.Item1);
            PdfFieldMapping.Add("f1_54", f941Params.BalanceDue?.Item2);

            // Page-3 EIN fields are added only on the balance-due path, so they stay unwritten
            // when there is an overpayment.
            PdfFieldMapping.Add("topmostSubform[0].Page3[0].EIN_Number[0].f1_1[0]", f941Params.Ein[0].ToString() + f941Params.Ein[1]);

            PdfFieldMapping.Add("topmostSubform[0].Page3[0].EIN_Number[0].f1_2[0]", f941Params.Ein[2].ToString() + f941Params.Ein[3] + f941Params.Ein[4] +
                                                                                              f941Params.Ein[5] + f941Params.Ein[6] + f941Params.Ein[7] +
                                                                                              f941Params.Ein[8]);

            // The balance due is repeated in the page-3 amount pair.
            PdfFieldMapping.Add("topmostSubform[0].Page3[0].f3_1[0]", f941Params.BalanceDue?.Item1);
            PdfFieldMapping.Add("topmostSubform[0].Page3[0].f3_2[0]", f941Params.BalanceDue?.Item2);

            // quarters
            PdfFieldMapping.Add("c3_1[0]", f941Params.Quarter == 1);
            // Page-3 quarter boxes mirror the page-1 ones under the c3_1 keys.
            PdfFieldMapping.Add("c3_1[1]", f941Params.Quarter == 2);
            PdfFieldMapping.Add("c3_1[2]", f941Params.Quarter == 3);
            PdfFieldMapping.Add("c3_1[3]", f941Params.Quarter == 4);

            // company name
            PdfFieldMapping.Add("topmostSubform[0].Page3[0].f1_3[0]", f941Params.Name);
            // The page-3 address joins both address lines with a space.
            PdfFieldMapping.Add("topmostSubform[0].Page3[0].f3_3[0]", f941Params.Address1 + " " + f941Params.Address2);
            // City, state and ZIP are joined as "City, ST ZIP", so a null part leaves an empty gap
            // beside the separators.
            PdfFieldMapping.Add("topmostSubform[0].Page3[0].f3_4[0]", f941Params.City + ", " + f941Params.State + " " + f941Params.ZipCode);
        }
        // Amt to refund
        else
        {
            // Overpayment goes to f1_55/f1_56, and the refund choice uses the c1_3 pair.
            PdfFieldMapping.Add("f1_55", f941Params.Overpayment?.Item1);
            PdfFieldMapping.Add("f1_56", f941Params.Overpayment?.Item2);
            // send to account
            PdfFieldMapping.Add("c1_3[0]", !f941Params.SendRefund);
            // send refund
            PdfFieldMapping.Add("c1_3[1]", f941Params.SendRefund);
        }

        // Deposit schedule
        if (f941Params.UseScheduleB)
        {
            // Schedule B suppresses the monthly pairs f2_1 to f2_8.
            return;
        }

        // Months 1 to 3 and their total, one pair each on page 2.
        PdfFieldMapping.Add("f2_1", f941Params.Month1Totals?.Item1);
        PdfFieldMapping.Add("f2_2", f941Params.Month1Totals?.Item2);
        PdfFieldMapping.Add("f2_3", f941Params.Month2Totals?.Item1);
        PdfFieldMapping.Add("f2_4", f941Params.Month2Totals?.Item2);
        PdfFieldMapping.Add("f2_5", f941Params.Month3Totals?.Item1);
        PdfFieldMapping.Add("f2_6", f941Params.Month3Totals?.Item2);
        PdfFieldMapping.Add("f2_7", f941Params.MonthTotals?.Item1);
        PdfFieldMapping.Add("f2_8", f941Params.MonthTotals?.Item2);
    }

    /// <summary>
    /// Fills the map for 2026 templates. Every key matches the 2024 layout except the refund
    /// checkbox pair, which is c1_4 here instead of c1_3.
    /// </summary>
    private void Build2026Dictionary(F941Parameters f941Params)
    {
        // Clearing first drops keys from any earlier build.
        PdfFieldMapping.Clear();

        // Deposit Schedule
        PdfFieldMapping.Add("c1_1[0]", f941Params.Quarter == 1);
        // Quarter boxes as in 2024.
        PdfFieldMapping.Add("c1_1[1]", f941Params.Quarter == 2);
        PdfFieldMapping.Add("c1_1[2]", f941Params.Quarter == 3);
        PdfFieldMapping.Add("c1_1[3]", f941Params.Quarter == 4);

        // Calculation
        PdfFieldMapping.Add("c2_1[1]", !f941Params.UseScheduleB);
        // The schedule group stays c2_1, as in 2024.
        PdfFieldMapping.Add("c2_1[2]", f941Params.UseScheduleB);

        // Part 1
        // ein 0
        PdfFieldMapping.Add("f1_1", f941Params.Ein[0] + f941Params.Ein[1].ToString());

        // ein 1-8
        PdfFieldMapping.Add("f1_2", f941Params.Ein[2].ToString() + f941Params.Ein[3] + f941Params.Ein[4] +
                                    f941Params.Ein[5] + f941Params.Ein[6] + f941Params.Ein[7] + f941Params.Ein[8]);

        // Name from the stored row through f941Params.
        PdfFieldMapping.Add("f1_3", f941Params.Name);
        PdfFieldMapping.Add("topmostSubform[0].Page2[0].Name_ReadOrder[0].f1_3[0]", f941Params.Name);

        // ein 1-8
        PdfFieldMapping.Add("topmostSubform[0].Page2[0].EIN_Number[0].f1_1[0]", f941Params.Ein[0].ToString() + f941Params.Ein[1]);

        // The page-2 EIN is joined as text from its string first operand.
        PdfFieldMapping.Add("topmostSubform[0].Page2[0].EIN_Number[0].f1_2[0]", f941Params.Ein[2].ToString() + f941Params.Ein[3] + f941Params.Ein[4] +
                                                                                          f941Params.Ein[5] + f941Params.Ein[6] + f941Params.Ein[7] +
                                                                                          f941Params.Ein[8]);

        // road and apt number
        PdfFieldMapping.Add("f1_5", f941Params.Address1 + " " + f941Params.Address2);
        // City, state and ZIP from the stored row.
        PdfFieldMapping.Add("f1_6", f941Params.City);
        PdfFieldMapping.Add("f1_7", f941Params.State);
        PdfFieldMapping.Add("f1_8", f941Params.ZipCode);
        // Employee count at f1_12.
        PdfFieldMapping.Add("f1_12", f941Params.NumberOfEmployees.ToString());

        //  CONTACT Person
        PdfFieldMapping.Add("f2_13", f941Params.ContactName);
        PdfFieldMapping.Add("f2_14", f941Params.ContactTitle);
        // Contact details at f2_13 to f2_15.
        PdfFieldMapping.Add("f2_15", f941Params.ContactPhone);

        // 1	Total Wages
        PdfFieldMapping.Add("f1_13", f941Params.TotalFedWages?.Item1);
        // Wages pair at f1_13/f1_14.
        PdfFieldMapping.Add("f1_14", f941Params.TotalFedWages?.Item2);

        // 2	Federal Income Tax
        PdfFieldMapping.Add("f1_15", f941Params.FedTax?.Item1);
        PdfFieldMapping.Add("f1_16", f941Params.FedTax?.Item2);

        // 5.a.1 SS
        PdfFieldMapping.Add("f1_17", f941Params.FicaWages?.Item1);
        PdfFieldMapping.Add("f1_18", f941Params.FicaWages?.Item2);

        // 5.a.e SS
        PdfFieldMapping.Add("f1_19", f941Params.FicaTaxDue?.Item1);
        // Social security tax due on wages.
        PdfFieldMapping.Add("f1_20", f941Params.FicaTaxDue?.Item2);

        // 5.a.2 SS
        PdfFieldMapping.Add("f1_21", f941Params.SocSecTipWages?.Item1);
        // Tip wages and tip tax follow, as in 2024.
        PdfFieldMapping.Add("f1_22", f941Params.SocSecTipWages?.Item2);

        // 5.a.e SS
        PdfFieldMapping.Add("f1_23", f941Params.SocSecTipTaxDue?.Item1);
        PdfFieldMapping.Add("f1_24", f941Params.SocSecTipTaxDue?.Item2);

        // 5.1 M       
        PdfFieldMapping.Add("f1_25", f941Params.MedWages?.Item1);
        PdfFieldMapping.Add("f1_26", f941Params.MedWages?.Item2);

        // 5.1 M        
        PdfFieldMapping.Add("f1_27", f941Params.MedTaxDue?.Item1);
        // Medicare tax due at f1_27/f1_28.
        PdfFieldMapping.Add("f1_28", f941Params.MedTaxDue?.Item2);

        // 5.2 .d  M
        PdfFieldMapping.Add("f1_29", f941Params.AdditionalMedWages?.Item1);
        // Additional Medicare wages and tax follow.
        PdfFieldMapping.Add("f1_30", f941Params.AdditionalMedWages?.Item2);

        // 5.2 e. M
        PdfFieldMapping.Add("f1_31", f941Params.AdditionalMedTaxDue?.Item1);
        PdfFieldMapping.Add("f1_32", f941Params.AdditionalMedTaxDue?.Item2);

        // lines 5a-d M
        PdfFieldMapping.Add("f1_33", f941Params.Box5E?.Item1);
        // Box5E at f1_33/f1_34.
        PdfFieldMapping.Add("f1_34", f941Params.Box5E?.Item2);

        // 6
        PdfFieldMapping.Add("f1_37", f941Params.Box6?.Item1);
        PdfFieldMapping.Add("f1_38", f941Params.Box6?.Item2);

        // 7
        PdfFieldMapping.Add("f1_39", f941Params.Box7?.Item1);
        PdfFieldMapping.Add("f1_40", f941Params.Box7?.Item2);

        // 8
        PdfFieldMapping.Add("f1_41", f941Params.Box8?.Item1);
        PdfFieldMapping.Add("f1_42", f941Params.Box8?.Item2);

        // line 10 total taxes after adjustment
        PdfFieldMapping.Add("f1_45", f941Params.TotalTaxesAfterAdj?.Item1);
        PdfFieldMapping.Add("f1_46", f941Params.TotalTaxesAfterAdj?.Item2);

        // line 11
        PdfFieldMapping.Add("f1_47", "0");
        PdfFieldMapping.Add("f1_48", "00");

        // lines 10,11,12 
        PdfFieldMapping.Add("f1_49", f941Params.TotalTaxesAfterAdjAndCredits?.Item1);
        PdfFieldMapping.Add("f1_50", f941Params.TotalTaxesAfterAdjAndCredits?.Item2);

        // line 12
        PdfFieldMapping.Add("f1_51", f941Params.TotalIrsDeposits?.Item1);
        // The deposit total, written once.
        PdfFieldMapping.Add("f1_52", f941Params.TotalIrsDeposits?.Item2);


        // A zero Balance still takes this branch, because BalanceDue is set whenever Balance is
        // not negative.
        if (f941Params.BalanceDue != null)
        {   // Balance due lines 13
            PdfFieldMapping.Add("f1_53", f941Params.BalanceDue?.Item1);
            PdfFieldMapping.Add("f1_54", f941Params.BalanceDue?.Item2);

            // Page-3 EIN fields are added only when a balance is due.
            PdfFieldMapping.Add("topmostSubform[0].Page3[0].EIN_Number[0].f1_1[0]", f941Params.Ein[0].ToString() + f941Params.Ein[1]);

            PdfFieldMapping.Add("topmostSubform[0].Page3[0].EIN_Number[0].f1_2[0]", f941Params.Ein[2].ToString() + f941Params.Ein[3] + f941Params.Ein[4] +
                                                                                              f941Params.Ein[5] + f941Params.Ein[6] + f941Params.Ein[7] +
                                                                                              f941Params.Ein[8]);

            // The balance due is repeated in the page-3 amount pair.
            PdfFieldMapping.Add("topmostSubform[0].Page3[0].f3_1[0]", f941Params.BalanceDue?.Item1);
            PdfFieldMapping.Add("topmostSubform[0].Page3[0].f3_2[0]", f941Params.BalanceDue?.Item2);

            // quarters
            PdfFieldMapping.Add("c3_1[0]", f941Params.Quarter == 1);
            // Page-3 quarter boxes mirror the page-1 ones.
            PdfFieldMapping.Add("c3_1[1]", f941Params.Quarter == 2);
            PdfFieldMapping.Add("c3_1[2]", f941Params.Quarter == 3);
            PdfFieldMapping.Add("c3_1[3]", f941Params.Quarter == 4);

            // company name
            PdfFieldMapping.Add("topmostSubform[0].Page3[0].f1_3[0]", f941Params.Name);
            // The page-3 address joins both address lines with a space.
            PdfFieldMapping.Add("topmostSubform[0].Page3[0].f3_3[0]", f941Params.Address1 + " " + f941Params.Address2);
            // City, state and ZIP are joined into a single page-3 field.
            PdfFieldMapping.Add("topmostSubform[0].Page3[0].f3_4[0]", f941Params.City + ", " + f941Params.State + " " + f941Params.ZipCode);
        }
        // Amt to refund (lines 14)
        else
        {
            // Overpayment pair, then the c1_4 refund checkboxes with opposite values of
            // SendRefund.
            PdfFieldMapping.Add("f1_55", f941Params.Overpayment?.Item1);
            PdfFieldMapping.Add("f1_56", f941Params.Overpayment?.Item2);
            // send to account
            PdfFieldMapping.Add("c1_4[0]", !f941Params.SendRefund);
            // send refund
            PdfFieldMapping.Add("c1_4[1]", f941Params.SendRefund);
        }

        // Deposit schedule
        if (f941Params.UseScheduleB)
        {
            // Schedule B suppresses the monthly pairs.
            return;
        }

        // Months 1 to 3 and their total at f2_1 to f2_8.
        PdfFieldMapping.Add("f2_1", f941Params.Month1Totals?.Item1);
        PdfFieldMapping.Add("f2_2", f941Params.Month1Totals?.Item2);
        PdfFieldMapping.Add("f2_3", f941Params.Month2Totals?.Item1);
        PdfFieldMapping.Add("f2_4", f941Params.Month2Totals?.Item2);
        PdfFieldMapping.Add("f2_5", f941Params.Month3Totals?.Item1);
        PdfFieldMapping.Add("f2_6", f941Params.Month3Totals?.Item2);
        PdfFieldMapping.Add("f2_7", f941Params.MonthTotals?.Item1);
        PdfFieldMapping.Add("f2_8", f941Params.MonthTotals?.Item2);
    }
}
