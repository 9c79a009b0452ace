/*
 * Holds the shared field map and helpers that form builders use. A subclass fills PdfFieldMapping
 * with field names and values, then calls FillPdfFormFieldsFromFieldMap to write them into a
 * loaded form. Static helpers turn dates into quarter numbers and date ranges, split amounts into
 * dollar and cent strings, wrap a generated file in a PdfForm record, and merge several generated
 * files into one temp PDF.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Common;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

namespace WelraBex.Common.Pdf
{
    public class PdfFormBuilderBase
    {
        private const int MonthsInQtr = 3;
        private const int Offset = 2;
        public const string FileExtension = ".pdf";
        public Dictionary<string, object> PdfFieldMapping { get; set; } = new Dictionary<string, object>();
        /// <summary>
        /// Writes each map entry into the form field of the same name. Keys with no matching field
        /// are skipped, and a field is left unchanged unless its runtime type is exactly the text
        /// box or check box type. Throws when the map is null or empty.
        /// </summary>
        public void FillPdfFormFieldsFromFieldMap(PdfLoadedFormFieldCollection formFields)
        {
            if (this.PdfFieldMapping is null)
            {
                throw new ArgumentNullException("PdfFieldMapping", "The field map list cannot be null");
            }

            if (this.PdfFieldMapping.Count == 0)
            {
                throw new ArgumentException("The field map list cannot be empty", "PdfFieldMapping");
            }
            foreach (var item in this.PdfFieldMapping)
            {
               if( formFields.TryGetField(item.Key, out PdfLoadedField field))
                {
                    Type fieldType = field.GetType();
                    // If field is of type PdfLoadedTextBoxField
                    if (fieldType == typeof(PdfLoadedTextBoxField))
                    {
                        ((PdfLoadedTextBoxField)field).Text = (item.Value ?? string.Empty).ToString();
                    }
                    // If field is of type PdfLoadedCheckBoxField
                    else if (fieldType == typeof(PdfLoadedCheckBoxField))
                    {
                        // A single check box takes the value as a bool, with null meaning
                        // unchecked, and any other non-bool value makes the cast throw. A
                        // multi-item check box takes a string: the first two characters are the
                        // item index and the rest is "true" to check it. So "02true" checks item 2
                        // and "02false" unchecks it, while a value shorter than two characters
                        // makes Substring throw.
                        if (((PdfLoadedCheckBoxField)field).Items.Count <= 1)
                        {
                            ((PdfLoadedCheckBoxField)field).Checked = (bool)(item.Value ?? false);
                        }
                        else
                        {
                            var choiceIndex = Convert.ToInt32(((item.Value ?? string.Empty).ToString())?.Substring(0, 2));
                            ((PdfLoadedCheckBoxField)field).Items[choiceIndex].Checked = ((item.Value ?? string.Empty).ToString())?.Substring(2) == "true";
                        }
                    }
                }
            }
        }
        public static PdfForm GetPdfFormFromDocument(string employeeNumber, PdfFormType formType, DateTime quarterBeginDate, string pdfDocument)
        {
            return new PdfForm()
            {
                EmployeeNumber = employeeNumber,
                FormYear = quarterBeginDate.Year,
                FilePath = pdfDocument,
                FormType = formType
            };
        }
        /// <summary>
        /// Uses integer division: month 1 gives 1, month 3 gives 1, month 4 gives 2 and month 12
        /// gives 4.
        /// </summary>
        public static int GetQuarterNumberFromDate(DateTime quarterBeginDate)
        {
            //One Quarter  = three month. Hence 3Q = 3
            const int MonthsInQtr = 3;
            //Offset Value =2
            const int Offset = 2;
            //calculate the quarter number from the month
            return (quarterBeginDate.Month + Offset) / MonthsInQtr;
        }
        /// <summary>
        /// endQ is the quarter's last month, so quarter 3 gives 9 and the range runs from day 1 of
        /// month 7 to day 30 of month 9. A quarter outside 1 to 4 gives an invalid month, and the
        /// DateTime constructor throws.
        /// </summary>
        public static Tuple<DateTime, DateTime> GetQuarterDateRange(int quarter, int year)
        {
            //One Quarter  = three month. Hence 3Q = 3
            const int MonthsInQtr = 3;
            //Offset Value =2
            const int Offset = 2;
            //calculate the last month of the quarter
            int endQ = quarter * MonthsInQtr;
            return new Tuple<DateTime, DateTime>(new DateTime(year, endQ - Offset, 1), new DateTime(year, endQ, DateTime.DaysInMonth(year, endQ)));
        }
        /// <summary>
        /// Cents beyond two places are truncated, not rounded, so 154.999 gives ("154", "99"). For
        /// a negative amount the sign is stripped and the pair is wrapped in parentheses: -3.05
        /// gives cents of -5, so the result is ("(3", "05)").
        /// </summary>
        public static Tuple<string, string> GetNumberValueFor941(decimal originalValue)
        {
            //Take out the number values after the decimal point. Example : 154.95 - 154 = 0.95 * 100(2 decimal is refer to 100. so 0.95 * 100 = 95)
            int decimalValue = (int)(originalValue % 1 * 100);
            //[154.9500] = 154.[00]. so, answer is 154
            decimal mainValue = Math.Truncate(originalValue);
            //176=>>"176"  //155000.00M -> "155000"
            string mainValueString = mainValue.ToString(CultureInfo.InvariantCulture);
            //For Example : 95 -> string("95")
            string decimalValueString = decimalValue.ToString();
            //check the string length of above. If it's single char, add 0 before it
            if (decimalValueString.Length == 1)
            {
                //ex : "05"
                decimalValueString = "0" + decimalValueString;
            }
            // Parentheses are added only when the cents part is negative, so an amount with zero
            // cents keeps any minus sign in the dollar string.
            if (decimalValue >= 0)
            {
                return new Tuple<string, string>(mainValueString, decimalValueString);
            }
            if (decimalValue.ToString().Remove(0, 1).Length == 1)
            {
                decimalValueString = "0" + decimalValue.ToString().Remove(0, 1) + ")";
            }
            else
            {
                decimalValueString = decimalValue.ToString().Remove(0, 1) + ")";
            }
            mainValueString = ("(" + mainValueString.Replace("-", ""));
            return new Tuple<string, string>(mainValueString, decimalValueString);
        }
        /// <summary>
        /// Used when multiple forms are to be printing in a single print job
        /// </summary>
        /// <param name="pdfFormList"></param>
        /// <returns></returns>
        public static string MergePdfFiles(IEnumerable<PdfForm> pdfFormList)
        {
            var doc = new PdfDocument() { EnableMemoryOptimization = false };
            // Files are merged in the order the sequence yields them, and the object array is
            // passed to Merge as its list of sources.
            var formListFiles = pdfFormList.Select(pdfForm => pdfForm.FilePath).ToArray();
            object[] args = formListFiles;
            PdfDocument.Merge(doc, args);
            string tempFile = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + FileExtension);
            doc.Save(tempFile);
            doc.Close(true);
            doc.Dispose();
           
            return tempFile;
        }

    }
    public partial class PdfForm : ObservableObject
    {
        public string EmployeeNumber { get; set; }
        public int FormYear { get; set; }
        public PdfFormType FormType { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// The toolkit's source generator creates an observable IsSelectedForPrint property from
        /// this field, which is why the class is partial.
        /// </summary>
        [ObservableProperty] bool _isSelectedForPrint;
    }
}
