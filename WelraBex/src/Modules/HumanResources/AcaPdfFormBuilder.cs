/*
 * Fills a yearly fillable PDF template and saves the result to a new temporary file, returning
 * that file's path. GeneratePdf loads the template named from Form, FormYear and FileExtension.
 * For some form and year pairs it renames fields by position, then fills them from the base
 * class's field map. It then drops unwanted pages, copies the rest into a fresh document, and can
 * flatten the fields before saving. The renaming must happen before filling, because filling
 * matches on field names.
 */
using Galteza.Data.Common;
using WelraBex.Common;
using WelraBex.Common.Pdf;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;
using System.IO;

namespace WelraBex.Modules.HumanResources
{
    /// <summary>
    /// Set Form, FormYear and the flags before calling GeneratePdf. Each call reads them once and
    /// produces an independent output file.
    /// </summary>
    public class AcaPdfFormBuilder : PdfFormBuilderBase
    {
        /// <summary>
        /// Declared with new, so it hides the base member instead of overriding it. GeneratePdf
        /// reads this copy, and code that sees the object as the base type reads the base value.
        /// </summary>
        public new bool ShowInstructions { get; set; } = true;

        public int FormYear { get; set; }

        public PdfFormType Form { get; set; }

        /// <summary>
        /// When false, template page index 2 is removed, so the template must have at least three
        /// pages.
        /// </summary>
        public bool ShowExtraCoveredDependentPage { get; set; }

        public string EmployeeNumber { get; set; }

        public AcaPdfFormBuilder(int formYear, PdfFormType formType)
        {
            FormYear = formYear;

            Form = formType;
        }

        /// <summary>
        /// Returns a path under the local temp folder. The file is left on disk for the caller to
        /// use and delete.
        /// </summary>
        public string GeneratePdf(bool flatten = true)
        {
            PdfDocument document = new()
            {
                EnableMemoryOptimization = true
            };

            // A missing template for the chosen form and year makes this throw before any output
            // is created.
            PdfLoadedDocument pdfLoadedFormDocument = new(Path.Combine(GaltezaLocalFilePaths.FormsPath, $"{Form}-{FormYear}{FileExtension}"))
            {
                EnableMemoryOptimization = true
            };
            PdfLoadedForm form = pdfLoadedFormDocument.Form;
            PdfLoadedFormFieldCollection fields = form.Fields;

            if (FormYear >= 2018)
            {
                if (Form == PdfFormType.F1095C && FormYear <= 2019)
                {
                    // Fields are indexed by position, so this relies on the exact field order of
                    // the 2018–2019 1095-C templates.
                    if (fields[241] is PdfLoadedCheckBoxField checkBoxField)
                    {
                        checkBoxField?.SetName("c3_52");
                    }
                }
            }

            if (FormYear >= 2018)
            {
                if (Form == PdfFormType.F1095B && FormYear <= 2020)
                {
                    //1095b form for 2018, 2019 and 2020 in this section are labeled f2_30, f2_31, f2_32, not f2_1, f2_2, etc...
                    int offset = 198;

                    // Runs seven times (i = 229, 247 … 337), renaming fields i, i+3 and i+4 on
                    // each pass. Pass one: offset 198 gives f2_31, f2_34 and f2_35. Pass two:
                    // offset 211 gives f2_36, f2_39 and f2_40.
                    for (int i = 229; i <= 337; i += 18)
                    {
                        int x = i;

                        if (fields[x] is PdfLoadedTextBoxField textBoxField0)
                        {
                            textBoxField0?.SetName($"f2_{x - offset}");
                        }

                        x += 3;

                        if (fields[x] is PdfLoadedTextBoxField textBoxField1)
                        {
                            textBoxField1?.SetName($"f2_{x - offset}");
                        }

                        x++;

                        if (fields[x] is PdfLoadedTextBoxField textBoxField2)
                        {
                            textBoxField2?.SetName($"f2_{x - offset}");
                        }

                        offset += 13;
                    }
                }
            }

            // Must follow the renames, or the renamed fields keep their template names and are not
            // filled.
            FillPdfFormFieldsFromFieldMap(fields);


            if (!ShowExtraCoveredDependentPage)
            {
                // Page 2 is removed before page 1. If page 1 went first, the extra page would
                // shift down to index 1.
                pdfLoadedFormDocument.Pages.RemoveAt(2);
            }

            if (!ShowInstructions)
            {
                pdfLoadedFormDocument.Pages.RemoveAt(1);
            }

            // The range is inclusive, so this copies every remaining page.
            document.ImportPageRange(pdfLoadedFormDocument, 0, pdfLoadedFormDocument.Pages.Count - 1);

            if (flatten)
            {
                document.Form.Flatten = true;
            }

            // A random file name avoids clashes between repeated or concurrent calls.
            string outputFile = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, $"{Path.GetFileNameWithoutExtension(Path.GetRandomFileName())}{FileExtension}");

            document.Save(outputFile);
            document.Close(true);
            pdfLoadedFormDocument.Close(true);

            return outputFile;
        }
    }
}
