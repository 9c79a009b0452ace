/*
 * Fills a quarterly tax liability form template with per-day amounts and saves the result as a
 * flattened PDF in a temp folder, returning its path. Generate941ScheduleB works out the quarter
 * from the given date, reads that quarter's tax row, deserializes its per-day XML liabilities and
 * groups them by the quarter's three months. GetNumberValueFor941 in the base class splits each
 * amount into dollars and cents, and the pair is stored in the inherited PdfFieldMapping
 * dictionary. FillMonths turns a day of the month into a pair of field names. The map must be
 * complete before FillPdfFormFieldsFromFieldMap copies it into the loaded form, after which the
 * pages are imported and saved.
 */
using Galteza.Data.Tables;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace WelraBex.Common.Pdf
{
    public class Irs941ScheduleBFormBuilder : PdfFormBuilderBase
    {
        /// <summary>
        /// Returns the temp file path on success. It returns null when the employer number is not
        /// nine characters after FixSsn, and an empty string when no tax row exists for the
        /// quarter, so callers must tell these three results apart.
        /// </summary>
        public async Task<string> Generate941ScheduleB(DateTime quarterBeginDate, WahooORM.ISqlInterfaceCalls wahooConnection)
        {
            var doc = new Syncfusion.Pdf.PdfDocument() { EnableMemoryOptimization = true };
            // The map must be replaced because FillMonths and the header code use Dictionary.Add,
            // which throws on any key left over from an earlier call on the same instance.
            this.PdfFieldMapping= new Dictionary<string, object>();
            //One Quarter  = three month. Hence 3Q = 3
            int MonthsInQtr = 3;
            //Offset Value =2
            int Offset = 2;
            // Integer division maps months 1-3 to 1, 4-6 to 2, 7-9 to 3 and 10-12 to 4. For month
            // 5, (5 + 2) / 3 = 2, so the last month is 6 and the first month is 4.
            int quarter;
            //calculate the quarter number from the month
            quarter = (quarterBeginDate.Month + Offset) / MonthsInQtr;
            //take the Quarter value *3
            int lastMonthOfQuarter = quarter * MonthsInQtr;
            //set first month of Quarter 
            var firstMonthOfQuarter = new DateTime(quarterBeginDate.Year, lastMonthOfQuarter - 2, 1);
            // firstMonth is the base for the three month filters below, which compare only the
            // month of each DaDate, not its year.
            int firstMonth = firstMonthOfQuarter.Month;
            string formPath = Galteza.Data.Common.GaltezaLocalFilePaths.FormsPath;
            var formType = PdfFormType.F941ScheduleB;
            // Loads the blank template from the configured forms folder, using the enum value's
            // name plus the .pdf extension as the file name. Its Form supplies the fields that the
            // map is later written to.
            var pdfdoc = new Syncfusion.Pdf.Parsing.PdfLoadedDocument(Path.Combine(formPath, formType +FileExtension)) { EnableMemoryOptimization = true };
            var form = pdfdoc.Form;
            // FixSsn normalizes the configured employer number. Nine characters are required
            // because each one is written to its own box, f1_01 through f1_09.
            var ein = Galteza.Data.CustomData.NumberFormatExtensions.FixSsn(Galteza.Data.AppSettings.OrgEmployerIdNumber);
            if (ein == null || ein.Length != 9)
            {
                return null;
            }
            var quarterlyTaxTable = new WahooORM.WahooTable<QuarterlyTax>(wahooConnection);
            // Only the first row that matches the quarter's year and number is used.
            await quarterlyTaxTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {Galteza.Data.Common.GaltezaTableNames.QuarterlyTax} WHERE PrYear={quarterBeginDate.Year} AND PrQtr={quarter}");
            var taxAmounts = quarterlyTaxTable.Rows.FirstOrDefault();
            if (taxAmounts is null)
            {
                return string.Empty;
            }
            // ByDayLiabilities holds the per-day list as XML. LiabilityByDayList keeps whatever
            // value the row already had when that XML is null or empty, or when it does not
            // deserialize to the expected collection type.
            var xs = new XmlSerializer(typeof(WahooORM.SynchronizedObservableCollection<DatedAmount>));
            if (!string.IsNullOrEmpty(taxAmounts.ByDayLiabilities))
            {
                using TextReader reader = new StringReader(taxAmounts.ByDayLiabilities);
                using XmlReader xreader = XmlReader.Create(reader);
                if (xs.Deserialize(xreader) is WahooORM.SynchronizedObservableCollection<DatedAmount> byquarterList)
                {
                    taxAmounts.LiabilityByDayList = byquarterList;
                }
            }
            // Indexes 0 to 2 are the quarter's first to third month. Entries with a null DaDate
            // match no month, and a null DaAmount counts as zero in the totals.
            var monthTotals = new decimal[3];
            var amountList = new List<DatedAmount>[3];
            for (int i = 0; i < 3; i++)
            {
                amountList[i] = taxAmounts.LiabilityByDayList.Where(wh => wh.DaDate?.Month == firstMonth + i).ToList();
                monthTotals[i] = amountList[i].Sum(s => s.DaAmount ?? 0m);
            }
            // The day-field blocks for the three months start at 15, 79 and 143. Each month has 31
            // days times two fields, which is 62, so the first month's day fields run from f1_15
            // to f1_76 and its total sits in f1_77 and f1_78, just before the next block. Two
            // entries on the same day in one month make Add throw.
            foreach (var item in amountList[0])
            {
                FillMonths(item.DaDate.GetValueOrDefault().Day, GetNumberValueFor941(item.DaAmount ?? 0m), 15);
            }
            foreach (var item in amountList[1])
            {
                FillMonths(item.DaDate.GetValueOrDefault().Day, GetNumberValueFor941(item.DaAmount ?? 0m), 79);
            }
            foreach (var item in amountList[2])
            {
                FillMonths(item.DaDate.GetValueOrDefault().Day, GetNumberValueFor941(item.DaAmount ?? 0m), 143);
            }
            // Month totals and the quarter total are split the same way as day amounts, so a
            // negative total is shown in parentheses.
            var firstMonthTotal = GetNumberValueFor941(monthTotals[0]);
            var secondMonthTotal = GetNumberValueFor941(monthTotals[1]);
            var thirdMonthTotal = GetNumberValueFor941(monthTotals[2]);
            var quarterTotal = GetNumberValueFor941(monthTotals.Sum());
            PdfFieldMapping.Add("f1_77", firstMonthTotal.Item1);
            PdfFieldMapping.Add("f1_78", firstMonthTotal.Item2);

            PdfFieldMapping.Add("f1_141", secondMonthTotal.Item1);
            PdfFieldMapping.Add("f1_142", secondMonthTotal.Item2);

            PdfFieldMapping.Add("f1_205", thirdMonthTotal.Item1);
            PdfFieldMapping.Add("f1_206", thirdMonthTotal.Item2);


            PdfFieldMapping.Add("f1_207", quarterTotal.Item1);
            PdfFieldMapping.Add("f1_208", quarterTotal.Item2);


            // Each employer number character fills its own box, in order.
            PdfFieldMapping.Add("f1_01", ein[0].ToString());
            PdfFieldMapping.Add("f1_02", ein[1].ToString());
            PdfFieldMapping.Add("f1_03", ein[2].ToString());
            PdfFieldMapping.Add("f1_04", ein[3].ToString());
            PdfFieldMapping.Add("f1_05", ein[4].ToString());
            PdfFieldMapping.Add("f1_06", ein[5].ToString());
            PdfFieldMapping.Add("f1_07", ein[6].ToString());
            PdfFieldMapping.Add("f1_08", ein[7].ToString());
            PdfFieldMapping.Add("f1_09", ein[8].ToString());
            PdfFieldMapping.Add("f1_10", Galteza.Data.AppSettings.OrgName);

            // The year's four characters are stored as char values, which the text-box branch of
            // the fill method converts with ToString.
            PdfFieldMapping.Add("f1_11", quarterBeginDate.Year.ToString()[0]);

            PdfFieldMapping.Add("f1_12", quarterBeginDate.Year.ToString()[1]);

            PdfFieldMapping.Add("f1_13", quarterBeginDate.Year.ToString()[2]);
            PdfFieldMapping.Add("f1_14", quarterBeginDate.Year.ToString()[3]);
            // With a valid month exactly one quarter box is true. The other three are stored as
            // false, so those boxes end up unchecked.
            PdfFieldMapping.Add("c1_1[0]", quarter == 1);
            PdfFieldMapping.Add("c1_1[1]", quarter == 2);
            PdfFieldMapping.Add("c1_1[2]", quarter == 3);
            PdfFieldMapping.Add("c1_1[3]", quarter == 4);
            // Key f1_80 is the cents half of day 1 in the second month (79 + 1). Its value is
            // moved to key f1_80_, so the field lookup in FillPdfFormFieldsFromFieldMap uses that
            // name instead. Nothing is moved when the stored value is null.
            if (PdfFieldMapping.ContainsKey("f1_80"))
            {
                string stateCode = PdfFieldMapping["f1_80"]?.ToString();
                if (stateCode != null)
                {
                    PdfFieldMapping.Add("f1_80_", stateCode);
                    PdfFieldMapping.Remove("f1_80");
                }
            }
            // The map cannot be empty at this point because the header fields are always added, so
            // the empty-map check in the base class does not throw.
            FillPdfFormFieldsFromFieldMap(form.Fields);
            // Pages are copied into the new document and its form is flattened, so the saved file
            // has fixed text instead of editable fields. The file gets a random name in the local
            // temp folder.
            doc.ImportPageRange(pdfdoc, 0, pdfdoc.Pages.Count - 1);
            doc.Form.Flatten = true;
            string tempFile = Path.Combine(Galteza.Data.Common.GaltezaLocalFilePaths.LocalAppDataTempPath, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + FileExtension);
            doc.Save(tempFile);
            doc.Close(true);
            pdfdoc.Close(true);
           
            return tempFile;
        }
        /// <summary>
        /// When SickPay is set, the result is 0.124 times (FicaWages minus ExemptTax), less
        /// FicaTax, plus 0.029 times (MedWages minus MedExemptTax), less MedTax. Otherwise it is
        /// the sum of FedTax, FicaTax, MedTax and FicaMedMatch. Example: FicaWages 1000, ExemptTax
        /// 0, FicaTax 62, MedWages 1000, MedExemptTax 0 and MedTax 14.50 give 124 - 62 + 29 - 14.50
        /// = 76.50.
        /// </summary>
        private decimal CalculateTaxLiability(PRSumTaxByDAY mdata)
        {
            decimal taxliab;
            if (mdata.SickPay)
            {
                taxliab = Math.Round((mdata.FicaWages - mdata.ExemptTax) * 0.124M - mdata.FicaTax + (mdata.MedWages - mdata.MedExemptTax) * 0.029M - mdata.MedTax, 2);
            }
            else
            {
                taxliab = Math.Round(mdata.FedTax + mdata.FicaTax + mdata.MedTax + mdata.FicaMedMatch, 2);
            }
            return Math.Round(taxliab, 2);
        }
        /// <summary>
        /// For day d of a month whose block starts at startValue, the dollars go to f1_{startValue
        /// + 2(d - 1)} and the cents to the next field number. For example, day 3 with startValue
        /// 15 gives f1_19 and f1_20. Days outside 1 to 31 add nothing, and Dictionary.Add throws if
        /// either key is already present.
        /// </summary>
        private void FillMonths(int day, Tuple<string, string> amountTuple, int startValue)
        {
            switch (day)
            {
                case 1:
                    PdfFieldMapping.Add("f1_" + startValue.ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 1).ToString(), amountTuple.Item2);
                    break;
                case 2:
                    PdfFieldMapping.Add("f1_" + (startValue + 2).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 3).ToString(), amountTuple.Item2);
                    break;
                case 3:
                    PdfFieldMapping.Add("f1_" + (startValue + 4).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 5).ToString(), amountTuple.Item2);
                    break;
                case 4:
                    PdfFieldMapping.Add("f1_" + (startValue + 6).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 7).ToString(), amountTuple.Item2);
                    break;
                case 5:
                    PdfFieldMapping.Add("f1_" + (startValue + 8).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 9).ToString(), amountTuple.Item2);
                    break;
                case 6:
                    PdfFieldMapping.Add("f1_" + (startValue + 10).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 11).ToString(), amountTuple.Item2);
                    break;
                case 7:
                    PdfFieldMapping.Add("f1_" + (startValue + 12).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 13).ToString(), amountTuple.Item2);
                    break;
                case 8:
                    PdfFieldMapping.Add("f1_" + (startValue + 14).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 15).ToString(), amountTuple.Item2);
                    break;
                case 9:
                    PdfFieldMapping.Add("f1_" + (startValue + 16).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 17).ToString(), amountTuple.Item2);
                    break;
                case 10:
                    PdfFieldMapping.Add("f1_" + (startValue + 18).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 19).ToString(), amountTuple.Item2);
                    break;
                case 11:
                    PdfFieldMapping.Add("f1_" + (startValue + 20).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 21).ToString(), amountTuple.Item2);
                    break;
                case 12:
                    PdfFieldMapping.Add("f1_" + (startValue + 22).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 23).ToString(), amountTuple.Item2);
                    break;
                case 13:
                    PdfFieldMapping.Add("f1_" + (startValue + 24).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 25).ToString(), amountTuple.Item2);
                    break;
                case 14:
                    PdfFieldMapping.Add("f1_" + (startValue + 26).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 27).ToString(), amountTuple.Item2);
                    break;
                case 15:
                    PdfFieldMapping.Add("f1_" + (startValue + 28).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 29).ToString(), amountTuple.Item2);
                    break;
                case 16:
                    PdfFieldMapping.Add("f1_" + (startValue + 30).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 31).ToString(), amountTuple.Item2);
                    break;
                case 17:
                    PdfFieldMapping.Add("f1_" + (startValue + 32).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 33).ToString(), amountTuple.Item2);
                    break;
                case 18:
                    PdfFieldMapping.Add("f1_" + (startValue + 34).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 35).ToString(), amountTuple.Item2);
                    break;
                case 19:
                    PdfFieldMapping.Add("f1_" + (startValue + 36).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 37).ToString(), amountTuple.Item2);
                    break;
                case 20:
                    PdfFieldMapping.Add("f1_" + (startValue + 38).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 39).ToString(), amountTuple.Item2);
                    break;
                case 21:
                    PdfFieldMapping.Add("f1_" + (startValue + 40).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 41).ToString(), amountTuple.Item2);
                    break;
                case 22:
                    PdfFieldMapping.Add("f1_" + (startValue + 42).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 43).ToString(), amountTuple.Item2);
                    break;
                case 23:
                    PdfFieldMapping.Add("f1_" + (startValue + 44).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 45).ToString(), amountTuple.Item2);
                    break;
                case 24:
                    PdfFieldMapping.Add("f1_" + (startValue + 46).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 47).ToString(), amountTuple.Item2);
                    break;
                case 25:
                    PdfFieldMapping.Add("f1_" + (startValue + 48).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 49).ToString(), amountTuple.Item2);
                    break;
                case 26:
                    PdfFieldMapping.Add("f1_" + (startValue + 50).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 51).ToString(), amountTuple.Item2);
                    break;
                case 27:
                    PdfFieldMapping.Add("f1_" + (startValue + 52).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 53).ToString(), amountTuple.Item2);
                    break;
                case 28:
                    PdfFieldMapping.Add("f1_" + (startValue + 54).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 55).ToString(), amountTuple.Item2);
                    break;
                case 29:
                    PdfFieldMapping.Add("f1_" + (startValue + 56).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 57).ToString(), amountTuple.Item2);
                    break;
                case 30:
                    PdfFieldMapping.Add("f1_" + (startValue + 58).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 59).ToString(), amountTuple.Item2);
                    break;
                case 31:
                    PdfFieldMapping.Add("f1_" + (startValue + 60).ToString(), amountTuple.Item1);
                    PdfFieldMapping.Add("f1_" + (startValue + 61).ToString(), amountTuple.Item2);
                    break;
            }
        }
    }
}
