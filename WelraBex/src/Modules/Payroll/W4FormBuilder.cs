/*
 * Fills fillable W-4 PDF templates (federal, state and one local variant) with an employee's
 * personal data, organization settings and withholding parameters, then writes a flattened copy to
 * a randomly named temp file and returns its path. Each public Create method resets the inherited
 * PdfFieldMapping and picks a template file from the forms folder. It then calls exactly one
 * private Build...Dictionary method to load field-name/value pairs into the mapping. Finally the
 * base class's FillPdfFormFieldsFromFieldMap pushes those pairs into the loaded form's fields. The
 * mapping is instance state, so a builder must run after the reset and before the fill, and two
 * forms built at once on one instance would share it. Errors inside the try blocks are logged,
 * shown in a message box and returned to the caller as a null path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common.Pdf;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;

namespace WelraBex.Modules.Payroll;
/// <summary>
/// Holds no state of its own besides the logger; field values travel through the inherited
/// PdfFieldMapping, which every Build method clears and refills from scratch.
/// </summary>
public class W4FormBuilder : PdfFormBuilderBase
{
    /// <summary>
    /// May be null: every use goes through the null-conditional operator, so a missing logger only
    /// skips logging while the message box is still shown.
    /// </summary>
    private readonly ILogger<W4TemplateViewModel> _logger;

    public W4FormBuilder(ILogger<W4TemplateViewModel> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Returns the path of a new temp PDF, or null when no template is found or an exception
    /// occurs. With isNewForm the year argument is ignored and only identity and employer fields
    /// are filled, leaving withholding fields blank.
    /// </summary>
    public async Task<string> CreateFederalW4Form(int w4Year, PrFile employee, PrDeds fedDeduct, bool isNewForm)
    {
        // Everything below runs synchronously; this await completes at once, so the returned task
        // is already finished when the method returns.
        await Task.CompletedTask;
        if (isNewForm)
        {
            // A blank form always uses the current calendar year as the starting point of the
            // template search.
            w4Year = DateTime.Now.Year;
        }

        // Output document that receives the imported template pages; letter size here, with
        // margins zeroed just before the import.
        PdfDocument doc = new()
        {
            EnableMemoryOptimization = true,
            PageSettings =
            {
                Size = PdfPageSize.Letter
            }
        };

        // Starts from an empty mapping so nothing from a previous form carries over, even if no
        // builder runs.
        PdfFieldMapping = [];
        try
        {
            // Get the file locations
            string templatePath = string.Empty;
            int formYear = w4Year;

            // Searches back from the requested year for the newest template on disk, at most ten
            // years. Example: w4Year 2024 with only a 2023 file present tries 2024, then stops at
            // 2023, leaving formYear 2023 and templatePath on the 2023 file.
            for (int i = 0; i < 10; i++)
            {
                formYear = w4Year - i;
                templatePath = Path.Combine(GaltezaLocalFilePaths.FormsPath, "IRS W4 Form " + formYear + FileExtension);
                if (File.Exists(templatePath))
                {
                    break;
                }
            }

            // After the loop, templatePath names the oldest year tried (w4Year - 9). It exists
            // here only if no newer template was found.
            if (!File.Exists(templatePath))
            {
                WpfMessageBox.Show(null, $"Unable to locate the correct W4 form.", "Missing W4");
                return null;
            }

            // Get the form based on year

            var pdfdoc = new PdfLoadedDocument(templatePath) {EnableMemoryOptimization = true};
            // formYear is the year of the template actually found, not the one requested, so field
            // names match the loaded file. The four ranges cover every integer, so exactly one
            // builder runs; for example 2023 falls into the 2022 layout.
            switch (formYear)
            {
                case var year when year <= 2019:
                    Build2019W4Dictionary(employee, fedDeduct, isNewForm);
                    break;
                case var year when year is 2020 or 2021:
                    Build2020W4Dictionary(employee, fedDeduct, isNewForm);
                    break;
                case var year when year is 2022 or 2023 or 2024 or 2025:
                    Build2022W4Dictionary(employee, fedDeduct, isNewForm);
                    break;
                case var year when year >= 2026:
                    Build2026W4Dictionary(employee, fedDeduct, isNewForm);
                    break;
            }

            // The mapping must be filled by the switch above before this call, since the fill
            // reads PdfFieldMapping.
            var form = pdfdoc.Form;
            FillPdfFormFieldsFromFieldMap(form.Fields);
            doc.PageSettings.Margins.All = 0;
            // Flattening is set before the page import so the imported pages carry the filled
            // values as page content rather than editable fields.
            form.Flatten = true;

            // Import the form as a template
            doc.ImportPageRange(pdfdoc, 0, pdfdoc.Pages.Count - 1);

            // Add a little tax banner if exempt
            if (formYear < 2026)
            {
                // Only saved forms get the banner, and the match is case-sensitive. From 2026 on,
                // the exempt state goes into the c1_3 checkbox instead, so no banner is drawn.
                if (!isNewForm && fedDeduct.SParam1 == "Exempt")
                {
                    // Draws "EXEMPT" on the first page in a rectangle at x 489, y 592 (892 - 300),
                    // 89 wide and 17 high, centred, in 12-point Helvetica.
                    new CogPdfTextOverlayElement
                    {
                        Font = new PdfStandardFont(PdfFontFamily.Helvetica, 12),
                        Pen = new PdfPen(Color.Black, .1f)
                    }.PrintText(doc.Pages[0], "EXEMPT",
                        new RectangleF(489, 892 - 300, 89, 17), PdfTextAlignment.Center);
                }
            }

            // Write to temp
            string returnFileName = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + FileExtension);
            // Saving must precede Close, since the output document is not used after it is closed.
            doc.Save(returnFileName);

            // Both documents are closed only on success; on the exception path they are left to
            // the runtime.
            doc.Close(false);
            pdfdoc.Close(true);

            // The caller owns the temp file at this path; nothing here deletes it.
            return returnFileName;
        }
        catch (Exception exception)
        {
            // Any exception from template loading, field filling or saving lands here, including a
            // null fedDeduct when isNewForm is false, since the builders read it then.
            _logger?.LogError(exception, "An error occurred while creating the PDF document.");
            WpfMessageBox.Show(null, $"An error occurred while creating the PDF document.", "PDF Create Error", exception: exception);
            return null;
        }
    }


    /// <summary>
    /// Only local deductions whose DeductionInfo.W2TaxID is "A" produce a form; any other ID, or
    /// missing DeductionInfo, returns null without a message. Unlike the federal and state
    /// versions, there is no ten-year template search.
    /// </summary>
    public async Task<string> CreateLocalW4Form(int w4Year, PrFile employee, PrDeds cityDeduct, bool isNewForm)
    {
        // Yields briefly; the rest of the method continues after this await.
        await Task.Delay(1);
        if (cityDeduct.DeductionInfo == null)
        {
            return null;
        }

        if (isNewForm)
        {
            w4Year = DateTime.Now.Year;
        }

        PdfDocument doc = new()
        {
            EnableMemoryOptimization = true
        };

        // Cleared here and again inside the builder, so the mapping holds only this form's fields.
        PdfFieldMapping = [];

        // The mapping is built before the template is opened, and this check also acts as the gate
        // that ends the method for unsupported local forms.
        if (cityDeduct.DeductionInfo.W2TaxID == "A")
        {
            BuildLocalW4ADictionary(employee, cityDeduct, isNewForm);
        }
        else
        {
            return null;
        }

        try
        {
            // Tries the requested year first, e.g. "Local W4A 2024" plus the extension; if that is
            // absent, the fixed 2020 file name is used instead. A failure to load that file is
            // handled by the catch below.
            string availableFile = Path.Combine(GaltezaLocalFilePaths.FormsPath, "Local W4" + cityDeduct.DeductionInfo.W2TaxID + " " + w4Year + FileExtension);
            if (!File.Exists(availableFile))
            {
                availableFile = Path.Combine(GaltezaLocalFilePaths.FormsPath, "Local W4" + cityDeduct.DeductionInfo.W2TaxID + " " + "2020.pdf");
            }

            // Field names from BuildLocalW4ADictionary must exist in whichever file is loaded
            // here, because both year variants share one builder.
            var pdfdoc = new PdfLoadedDocument(availableFile) {EnableMemoryOptimization = true};
            var form = pdfdoc.Form;
            FillPdfFormFieldsFromFieldMap(form.Fields);
            doc.PageSettings.Margins.All = 0;
            // Flattened before import, as in the federal path, so the filled values become page
            // content.
            form.Flatten = true;

            // Import the form as a template
            doc.ImportPageRange(pdfdoc, 0, pdfdoc.Pages.Count - 1);

            // Write as a temp fileform.
            string returnFileName = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + FileExtension);
            // Returns the saved temp path; the caller is responsible for the file afterwards.
            doc.Save(returnFileName);

            doc.Close(false);
            pdfdoc.Close(true);
            return returnFileName;
        }
        catch (Exception exception)
        {
            _logger?.LogError(exception, "An error occurred while creating the pdf document.");
            WpfMessageBox.Show(null, $"An error occurred while creating the pdf document.", "PDF Create Error", exception: exception);
            return null;
        }
    }
    /// <summary>
    /// Builds a state W-4 for the state code in DeductionInfo.W2TaxID, choosing a template by the
    /// same ten-year backward search as the federal form. Codes without a case in the switch still
    /// load and copy the template, just with an empty mapping.
    /// </summary>
    public async Task<string> CreateStateW4Form(int w4Year, PrFile employee, PrDeds stateDeduct, bool isNewForm)
    {
        if (isNewForm)
        {
            w4Year = DateTime.Now.Year;
        }

        PdfDocument doc = new()
        {
            EnableMemoryOptimization = true,
            PageSettings =
            {
                Size = PdfPageSize.Letter
            }
        };

        // Reset happens before the null check, so even an early null return leaves the mapping
        // empty.
        PdfFieldMapping = [];

        if (stateDeduct.DeductionInfo == null)
        {
            return null;
        }
        try
        {
            // Get the file locations
            string templatePath = string.Empty;
            int formYear = w4Year;

            for (int i = 0; i < 10; i++)
            {
                formYear = w4Year - i;
                // The template name is prefixed by the state code, e.g. "MI W4 Form 2023" plus the
                // extension.
                templatePath = Path.Combine(GaltezaLocalFilePaths.FormsPath, stateDeduct.DeductionInfo.W2TaxID + " W4 Form " + formYear + FileExtension);
                if (File.Exists(templatePath))
                {
                    break;
                }
            }

            if (!File.Exists(templatePath))
            {
                WpfMessageBox.Show(null, $"Unable to locate the correct W4 form.", "Missing W4");
                return null;
            }

            // Get the form based on year
            var pdfdoc = new PdfLoadedDocument(templatePath) {EnableMemoryOptimization = true};

            // Dispatch is on the state code first and then on the year of the template found.
            // Example: WI with formYear 2022 passes the first test (not below 2020), fails
            // neither, and uses the 2020 layout; 2024 and later use the 2024 layout.
            switch (stateDeduct.DeductionInfo.W2TaxID)
            {
                case "MI":
                    if (formYear >= 2020)
                    {
                        Build2020MiW4Dictionary(employee, stateDeduct, isNewForm);
                    }
                    else
                    {
                        Build2019MiW4Dictionary(employee, stateDeduct, isNewForm);
                    }
                    break;
                case "WI":
                    if (formYear < 2020)
                    {
                        Build2019WiW4Dictionary(employee, stateDeduct, isNewForm);
                    }
                    else if (formYear < 2024)
                        Build2020WiW4Dictionary(employee, stateDeduct, isNewForm);
                    else
                        Build2024WiW4Dictionary(employee, stateDeduct, isNewForm);
                    break;
                case "NY":
                    // NY uses one builder for all years but passes formYear in, so the builder can
                    // vary the SSN format by year.
                    Build2020NyW4Dictionary(employee, stateDeduct, isNewForm, formYear);
                    break;
                case "IL":
                    Build2020IlW4Dictionary(employee, stateDeduct, isNewForm);
                    break;
                case "OH":
                    Build2020OhW4Dictionary(employee, stateDeduct, isNewForm);
                    break;
            }

            var form = pdfdoc.Form;

            FillPdfFormFieldsFromFieldMap(form.Fields);
            // Set after filling so the saved copy below has its field values baked into the page
            // content.
            form.Flatten = true;

            // We have to put down the pdf so it flattens it all, so we can import it as an tempalte. But then we have to reload it so it is able to be read as a PdfLoadedDocument so we can get it's pages
            var tempFilePath = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + FileExtension);
            // Writes the flattened intermediate to its own random temp name, separate from the
            // final output file.
            pdfdoc.Save(tempFilePath);

            // Reloads the flattened copy so its pages can be imported; this second document is the
            // source for ImportPageRange, not the original template.
            var pdfdoc2 = new PdfLoadedDocument(tempFilePath);
            pdfdoc2.EnableMemoryOptimization = true;

            doc.PageSettings.Margins.All = 0;
            // Import the as a template
            doc.ImportPageRange(pdfdoc2, 0, pdfdoc2.Pages.Count - 1);

            // Yields briefly before the overlay and save; the remaining steps run after this
            // await.
            await Task.Delay(1);
            if (stateDeduct.DeductionInfo.W2TaxID == "NY")
            {
                // NY only, and only on saved forms. The comparison is exact and case-sensitive, so
                // "exempt" in lower case draws nothing.
                if (stateDeduct.SParam1 == "Exempt" && !isNewForm)
                {
                    // Draws "EXEMPT Filed IT-2104-E" on page one, centred in a rectangle at x 110,
                    // y 210 (1000 - 790), 389 wide and 87 high, in 32-point Helvetica.
                    new CogPdfTextOverlayElement
                    {
                        Font = new PdfStandardFont(PdfFontFamily.Helvetica, 32),
                        Pen = new PdfPen(Color.Black, .3f)
                    }.PrintText(doc.Pages[0], "EXEMPT Filed IT-2104-E",
                        new RectangleF(110, 1000 - 790, 389, 87), PdfTextAlignment.Center);
                }
            }

            // Write as a temp fileform.
            string returnFileName = Path.Combine(GaltezaLocalFilePaths.LocalAppDataTempPath, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + FileExtension);
            doc.Save(returnFileName);

            doc.Close(false);

            pdfdoc.Close(true);

            // Removes the intermediate flattened file once the final output has been saved; the
            // returned file is kept.
            File.Delete(tempFilePath);

            return returnFileName;
        }
        catch (Exception exception)
        {
            _logger?.LogError(exception, "An error occurred while creating the pdf document.");
            WpfMessageBox.Show(null, $"An error occurred while creating the pdf document.", "PDF Create Error", exception: exception);
            return null;
        }
    }

    /// <summary>
    /// Illinois layout. Identity fields are always filled; withholding fields only for saved forms.
    /// The early return is what keeps a new form blank.
    /// </summary>
    private void Build2020IlW4Dictionary(PrFile employee, PrDeds stateDeduct, bool isNewForm)
    {
        PdfFieldMapping.Clear();
        // Joins with single spaces even when MI is empty, so "Ann", "" and "Lee" give "Ann  Lee"
        // with two spaces.
        PdfFieldMapping.Add("name", employee.FirstName + " " + employee.MI + " " +
                                    employee.LastName);
        PdfFieldMapping.Add("address", employee.Address1 + " " + employee.Address2);
        PdfFieldMapping.Add("city", employee.City);
        PdfFieldMapping.Add("state", employee.State);
        PdfFieldMapping.Add("zip", employee.ZipCode);
        var ssn = employee.SSN.FixSsn();
        // The SSN is split across three boxes only when the processed value has exactly nine
        // characters, e.g. "123456789" gives "123", "45" and "6789". Any other length, or null,
        // leaves all three boxes out.
        if (ssn?.Length == 9)
        {
            PdfFieldMapping.Add("ssn1", ssn.Substring(0, 3));
            PdfFieldMapping.Add("ssn2", ssn.Substring(3, 2));
            PdfFieldMapping.Add("ssn3", ssn.Substring(5, 4));
        }

        if (isNewForm)
        {
            return;
        }

        // Nullable amounts default to zero; "N0" writes a whole number with group separators, so 2
        // becomes "2" and 1500 becomes "1,500" in a culture that uses commas.
        PdfFieldMapping.Add("line1a", stateDeduct.Param1.GetValueOrDefault().ToString("N0"));

        PdfFieldMapping.Add("line2a", stateDeduct.Param2.GetValueOrDefault().ToString("N0"));
        // "C" uses the current culture's currency format, so 25 becomes "$25.00" under en-US.
        PdfFieldMapping.Add("line3a", stateDeduct.Param3.GetValueOrDefault().ToString("C"));
        // A null SParam1 is treated as empty, so the checkbox is true only for the exact text
        // "Exempt".
        PdfFieldMapping.Add("Check Box7", (stateDeduct.SParam1 ?? string.Empty) == "Exempt");
    }

    /// <summary>
    /// Wisconsin layout for templates before 2020; employer fields come from AppSettings and are
    /// filled even on a blank form.
    /// </summary>
    private void Build2019WiW4Dictionary(PrFile employee, PrDeds stateDeduct, bool isNew)
    {
        PdfFieldMapping.Clear();
        PdfFieldMapping.Add("name", employee.FirstName + " " + employee.MI + " " +
                                    employee.LastName);
        PdfFieldMapping.Add("address", employee.Address1 + " " + employee.Address2);
        PdfFieldMapping.Add("city", employee.City);
        PdfFieldMapping.Add("state", employee.State);
        PdfFieldMapping.Add("zipcode", employee.ZipCode);
        PdfFieldMapping.Add("ss#", employee.SSN);
        // A missing date of birth yields an empty field instead of a formatted default date.
        PdfFieldMapping.Add("dob", employee.DateOfBirth == null ? string.Empty : employee.DateOfBirth.GetValueOrDefault().ToString("MM/dd/yyyy"));
        PdfFieldMapping.Add("employername", AppSettings.OrgName);
        PdfFieldMapping.Add("hiredate", employee.DateOfHire.HasValue ? employee.DateOfHire.GetValueOrDefault().ToString("MM/dd/yyyy") : string.Empty);
        PdfFieldMapping.Add("fein", AppSettings.OrgEmployerIdNumber.ToEin());
        PdfFieldMapping.Add("employeraddress", AppSettings.OrgAddressLine1 + " " + AppSettings.OrgAddressLine2);
        PdfFieldMapping.Add("employercity", AppSettings.OrgCity);
        PdfFieldMapping.Add("employerstate", AppSettings.OrgState);
        PdfFieldMapping.Add("employerzipcode", AppSettings.OrgZip);
        // Added as an empty string on every form, so this field is always written blank.
        PdfFieldMapping.Add("Date Signed", string.Empty);

        if (isNew)
        {
            return;
        }

        // S and H share the first box; M and W each have their own. Any other status code leaves
        // all three false.
        PdfFieldMapping.Add("maritalstatus0", employee.StateMaritalStatus == "S" || employee.StateMaritalStatus == "H");
        PdfFieldMapping.Add("maritalstatus1", (employee.StateMaritalStatus == "M"));
        PdfFieldMapping.Add("maritalstatus2", (employee.StateMaritalStatus == "W"));
        PdfFieldMapping.Add("1d-total", stateDeduct.Param1.GetValueOrDefault().ToString("N0"));
        PdfFieldMapping.Add("2-deduction", stateDeduct.Param2.GetValueOrDefault().ToString("C"));
    }

    /// <summary>
    /// Wisconsin layout for 2020–2023 templates; same data as the 2019 version under the template's
    /// longer field names.
    /// </summary>
    private void Build2020WiW4Dictionary(PrFile employee, PrDeds stateDeduct, bool isNew)
    {
        PdfFieldMapping.Clear();
        PdfFieldMapping.Add("Employees legal name first name middle initial last name", employee.FirstName + " " + employee.MI + " " +
                                              employee.LastName);
        PdfFieldMapping.Add("Employees address number and street", employee.Address1 + " " + employee.Address2);
        PdfFieldMapping.Add("City", employee.City);
        PdfFieldMapping.Add("State", employee.State);
        PdfFieldMapping.Add("Zip code", employee.ZipCode);
        PdfFieldMapping.Add("Social security number", employee.SSN);
        PdfFieldMapping.Add("Date of birth", employee.DateOfBirth == null ? string.Empty : employee.DateOfBirth.GetValueOrDefault().ToString("MM/dd/yyyy"));
        PdfFieldMapping.Add("Employers name", AppSettings.OrgName);
        PdfFieldMapping.Add("Date of hire", employee.DateOfHire.HasValue ? employee.DateOfHire.GetValueOrDefault().ToString("MM/dd/yyyy") : string.Empty);
        PdfFieldMapping.Add("Federal Employer ID Number", AppSettings.OrgEmployerIdNumber.ToEin());
        PdfFieldMapping.Add("Employers payroll address number and street", AppSettings.OrgAddressLine1 + " " + AppSettings.OrgAddressLine2);
        PdfFieldMapping.Add("City_2", AppSettings.OrgCity);
        PdfFieldMapping.Add("State_2", AppSettings.OrgState);
        PdfFieldMapping.Add("Zip code_2", AppSettings.OrgZip);
        PdfFieldMapping.Add("Date Signed", string.Empty);

        if (isNew)
        {
            return;
        }

        // Same status mapping as the 2019 layout: S or H, M, and W each set one box, and an
        // unknown code sets none.
        PdfFieldMapping.Add("Single", employee.StateMaritalStatus == "S" || employee.StateMaritalStatus == "H");
        PdfFieldMapping.Add("Married", (employee.StateMaritalStatus == "M"));
        PdfFieldMapping.Add("MarriedHigher", (employee.StateMaritalStatus == "W"));
        PdfFieldMapping.Add("undefined", stateDeduct.Param1.GetValueOrDefault().ToString("N0"));
        PdfFieldMapping.Add("undefined_2", stateDeduct.Param2.GetValueOrDefault().ToString("C"));
        // SParam1 is passed through unchanged, so a null value is handed to the fill step as null.
        PdfFieldMapping.Add("I CERTIFY that the number of withholding exemptions claimed on this certificate does not exceed the number to which I am entitled If claiming complete exemption from", stateDeduct.SParam1);
    }

    /// <summary>
    /// Wisconsin layout for 2024 and later. Marital status is written as one field with a selection
    /// value instead of separate boxes.
    /// </summary>
    private void Build2024WiW4Dictionary(PrFile employee, PrDeds stateDeduct, bool isNew)
    {
        PdfFieldMapping.Clear();
        PdfFieldMapping.Add("legalName", employee.FirstName + " " + employee.MI + " " +
                                         employee.LastName);
        PdfFieldMapping.Add("address", employee.Address1 + " " + employee.Address2);
        PdfFieldMapping.Add("city", employee.City);
        PdfFieldMapping.Add("state", employee.State);
        PdfFieldMapping.Add("zipCode", employee.ZipCode);
        PdfFieldMapping.Add("ssn", employee.SSN);
        PdfFieldMapping.Add("dob", employee.DateOfBirth == null ? string.Empty : employee.DateOfBirth.GetValueOrDefault().ToString("MM/dd/yyyy"));
        PdfFieldMapping.Add("eName", AppSettings.OrgName);
        PdfFieldMapping.Add("doh", employee.DateOfHire.HasValue ? employee.DateOfHire.GetValueOrDefault().ToString("MM/dd/yyyy") : string.Empty);
        PdfFieldMapping.Add("fein", AppSettings.OrgEmployerIdNumber.ToEin());
        PdfFieldMapping.Add("eAddress", AppSettings.OrgAddressLine1 + " " + AppSettings.OrgAddressLine2);
        PdfFieldMapping.Add("eCity", AppSettings.OrgCity);
        PdfFieldMapping.Add("eState", AppSettings.OrgState);
        PdfFieldMapping.Add("eZipCode", AppSettings.OrgZip);
        PdfFieldMapping.Add("datesign0", string.Empty);

        if (isNew)
        {
            return;
        }

        // S or H gives "00true", M gives "01true" and W gives "02true"; any other code adds no
        // cbStatus entry, so the field is left untouched.
        switch (employee.StateMaritalStatus)
        {
            case "S" or "H":
                PdfFieldMapping.Add("cbStatus", "00true");
                break;
            case "M":
                PdfFieldMapping.Add("cbStatus", "01true");
                break;
            case "W":
                PdfFieldMapping.Add("cbStatus", "02true");
                break;
        }

        PdfFieldMapping.Add("1d", stateDeduct.Param1.GetValueOrDefault().ToString("N0"));
        PdfFieldMapping.Add("2", stateDeduct.Param2.GetValueOrDefault().ToString("C"));
        PdfFieldMapping.Add("3", stateDeduct.SParam1);
    }

    /// <summary>
    /// New York layout for every template year; the year only changes the SSN format.
    /// </summary>
    private void Build2020NyW4Dictionary(PrFile employee, PrDeds stateDeduct, bool isNew, int year)
    {
        PdfFieldMapping.Clear();
        // The first-name field also carries the middle initial, e.g. "Ann Q", while the last name
        // has its own field.
        PdfFieldMapping.Add("First name and middle initial", employee.FirstName + " " + employee.MI);
        PdfFieldMapping.Add("Last name", employee.LastName);
        PdfFieldMapping.Add("Permanent mailing address", employee.Address1 + " " + employee.Address2);
        PdfFieldMapping.Add("City, village or post office", employee.City);
        PdfFieldMapping.Add("State", employee.State);
        PdfFieldMapping.Add("ZIP code", employee.ZipCode);
        // Before 2024, or when the SSN is null, the value goes in as stored. Otherwise dashes are
        // removed, so "123-45-6789" becomes "123456789".
        if (year < 2024 || employee.SSN == null)
        {
            PdfFieldMapping.Add("Your SSN", employee.SSN);
        }
        else
        {
            PdfFieldMapping.Add("Your SSN", employee.SSN.Replace("-", string.Empty));
        }

        // Organization name on the first line and the street lines after a line break; city, state
        // and ZIP go in the separate "-2" field.
        PdfFieldMapping.Add("Employer's name and address",
            AppSettings.OrgName + Environment.NewLine + AppSettings.OrgAddressLine1 + AppSettings.OrgAddressLine2);
        PdfFieldMapping.Add("Employer's name and address-2", AppSettings.OrgCity + " " + AppSettings.OrgState + " " + AppSettings.OrgZip);

        PdfFieldMapping.Add("service date", employee.DateOfHire.HasValue ? employee.DateOfHire.GetValueOrDefault().ToString("MM/dd/yyyy") : string.Empty);
        PdfFieldMapping.Add("EIN", AppSettings.OrgEmployerIdNumber.ToEin());

        if (isNew)
        {
            return;
        }

        // Same selection values as the 2024 Wisconsin layout: S or H, M, and W each map to one
        // value, and any other code adds no Status entry.
        switch (employee.StateMaritalStatus)
        {
            case "S" or "H":
                PdfFieldMapping.Add("Status", "00true");
                break;
            case "M":
                PdfFieldMapping.Add("Status", "01true");
                break;
            case "W":
                PdfFieldMapping.Add("Status", "02true");
                break;
        }

        PdfFieldMapping.Add("line 1", stateDeduct.Param1.GetValueOrDefault().ToString("N0"));
        PdfFieldMapping.Add("line 3", stateDeduct.Param2.GetValueOrDefault().ToString("N0"));
    }

    /// <summary>
    /// Michigan layout for templates before 2020; it includes the driver's license number and a
    /// single multi-line employer block.
    /// </summary>
    private void Build2019MiW4Dictionary(PrFile employee, PrDeds stateDeduct, bool isNew)
    {
        PdfFieldMapping.Clear();
        PdfFieldMapping.Add("name_1", employee.FirstName + " " + employee.MI + " " +
                                      employee.LastName);
        PdfFieldMapping.Add("driver_license_#_1", employee.LicNbr);
        PdfFieldMapping.Add("address_1", employee.Address1 + " " + employee.Address2);
        PdfFieldMapping.Add("city_1", employee.City);
        PdfFieldMapping.Add("state_1", employee.State);
        PdfFieldMapping.Add("zip_1", employee.ZipCode);
        PdfFieldMapping.Add("ssn_1", employee.SSN);
        PdfFieldMapping.Add("dob_1", employee.DateOfBirth == null ? string.Empty : employee.DateOfBirth.GetValueOrDefault().ToString("MM/dd/yyyy"));
        // Employer block is the organization name, a line break, then the address text built by
        // BuildAddressForDisplay from the stored address parts.
        PdfFieldMapping.Add("employer_info_1", AppSettings.OrgName + Environment.NewLine + AppSettings.OrgAddressLine1.BuildAddressForDisplay(AppSettings.OrgAddressLine2,
            AppSettings.OrgCity, AppSettings.OrgState, AppSettings.OrgZip));
        PdfFieldMapping.Add("new_hire_date", employee.DateOfHire.HasValue ? employee.DateOfHire.GetValueOrDefault().ToString("MM/dd/yyyy") : string.Empty);
        PdfFieldMapping.Add("fed_id_#_1", AppSettings.OrgEmployerIdNumber.ToEin());

        if (isNew)
        {
            return;
        }

        PdfFieldMapping.Add("exemptions_1", stateDeduct.Param1.GetValueOrDefault().ToString("N0"));
        PdfFieldMapping.Add("deduct_1", stateDeduct.Param2.GetValueOrDefault().ToString("N0"));
        // Null SParam1 counts as empty, so only the exact text "Exempt" ticks this box.
        PdfFieldMapping.Add("exempt_tax_2", (stateDeduct.SParam1 ?? string.Empty) == "Exempt");
    }

    /// <summary>
    /// Michigan layout for 2020 and later; adds employer contact name and phone from AppSettings.
    /// </summary>
    private void Build2020MiW4Dictionary(PrFile employee, PrDeds stateDeduct, bool isNew)
    {
        PdfFieldMapping.Clear();
        PdfFieldMapping.Add("1 Full Social Security Number", employee.SSN);
        PdfFieldMapping.Add("2 Date of Birth", employee.DateOfBirth == null ? string.Empty : employee.DateOfBirth.GetValueOrDefault().ToString("MM/dd/yyyy"));
        PdfFieldMapping.Add("3 Name First Middle Initial Last", employee.FirstName + " " + employee.MI + " " +
                                                 employee.LastName);
        PdfFieldMapping.Add("4 Drivers License Number or State ID", employee.LicNbr);
        PdfFieldMapping.Add("Home Address No Street PO Box or Rural Route", employee.Address1 + " " + employee.Address2);
        PdfFieldMapping.Add("City or Town", employee.City);
        PdfFieldMapping.Add("State", employee.State);
        PdfFieldMapping.Add("ZIP Code", employee.ZipCode);
        PdfFieldMapping.Add("10 Employers Name", AppSettings.OrgName);
        PdfFieldMapping.Add("11 Federal Employer Identification Number", AppSettings.OrgEmployerIdNumber.ToEin());
        PdfFieldMapping.Add("Address", AppSettings.OrgAddressLine1 + " " + AppSettings.OrgAddressLine2);
        PdfFieldMapping.Add("City", AppSettings.OrgCity);
        PdfFieldMapping.Add("State_2", AppSettings.OrgState);
        PdfFieldMapping.Add("ZIP Code_2", AppSettings.OrgZip);
        PdfFieldMapping.Add("Name of Contact Person", AppSettings.OrgContactName);
        PdfFieldMapping.Add("Contact Phone Number", AppSettings.OrgMainPhone);
        // The hire date goes into the field the template names "mmddyyyy", using the same
        // MM/dd/yyyy format as the other forms.
        PdfFieldMapping.Add("mmddyyyy", employee.DateOfHire.HasValue ? employee.DateOfHire.GetValueOrDefault().ToString("MM/dd/yyyy") : string.Empty);

        if (isNew)
        {
            return;
        }

        PdfFieldMapping.Add("Enter the number of personal and dependent exemptions",
            stateDeduct.Param1.GetValueOrDefault().ToString("N0"));
        PdfFieldMapping.Add("Additional amount you want deducted from each pay",
            stateDeduct.Param2.GetValueOrDefault().ToString("N0"));
        // True only when SParam1 is exactly "Exempt", with null treated as empty.
        PdfFieldMapping.Add("Explain Wages are exempt from withholding",
            (stateDeduct.SParam1 ?? string.Empty) == "Exempt");
    }

    /// <summary>
    /// Ohio layout. The waiver selection is worked out from SParam1 first; it is added only for
    /// saved forms and only when SParam1 is one of the five known codes.
    /// </summary>
    private void Build2020OhW4Dictionary(PrFile employee, PrDeds stateDeduct, bool isNew)
    {
        string waiverOption = string.Empty;
        // "Exempt1" through "Exempt5" map to "00true" through "04true". Any other value, including
        // null, leaves waiverOption empty.
        switch (stateDeduct.SParam1)
        {
            case "Exempt1":
                waiverOption = "00true";
                break;
            case "Exempt2":
                waiverOption = "01true";
                break;
            case "Exempt3":
                waiverOption = "02true";
                break;
            case "Exempt4":
                waiverOption = "03true";
                break;
            case "Exempt5":
                waiverOption = "04true";
                break;
        }

        PdfFieldMapping.Clear();
        PdfFieldMapping.Add("Employee Name", employee.FirstName + " " + employee.MI + " " +
                                             employee.LastName);
        // The whole address goes into one field, joined with ", ", e.g. "City, ST, 12345" after
        // the street lines.
        PdfFieldMapping.Add("Address city state ZIP code",
            employee.Address1 + " " + employee.Address2 + ", " + employee.City + ", " + employee.State + ", " + employee.ZipCode);
        PdfFieldMapping.Add("Employee SSN", employee.SSN);

        if (isNew)
        {
            return;
        }

        // School district name and number come from SParam2 and SParam3; nulls become empty
        // strings.
        PdfFieldMapping.Add("School district of residence See The Finder at taxohiogov", stateDeduct.SParam2 ?? string.Empty);
        PdfFieldMapping.Add("School district number", stateDeduct.SParam3 ?? string.Empty);
        PdfFieldMapping.Add("undefined_4", stateDeduct.Param1.GetValueOrDefault().ToString("N0"));
        PdfFieldMapping.Add("undefined_5", stateDeduct.Param2.GetValueOrDefault().ToString("N0"));

        // Skipping the entry when no code matched leaves the template's Waiver field as it was
        // instead of writing an empty value.
        if (!string.IsNullOrEmpty(waiverOption))
        {
            PdfFieldMapping.Add("Waiver", waiverOption);
        }
    }

    /// <summary>
    /// Federal layout for 2019 and earlier templates, addressed by the template's internal field
    /// names such as f1_01.
    /// </summary>
    private void Build2019W4Dictionary(PrFile employee, PrDeds fed, bool isNew)
    {
        PdfFieldMapping.Clear();
        PdfFieldMapping.Add("f1_01", employee.FirstName + " " + employee.MI);
        PdfFieldMapping.Add("f1_02", employee.LastName);
        PdfFieldMapping.Add("f1_03", employee.Address1 + " " + employee.Address2);
        PdfFieldMapping.Add("f1_04", employee.City + ", " + employee.State + " " + employee.ZipCode);
        PdfFieldMapping.Add("f1_05", employee.SSN);
        PdfFieldMapping.Add("f1_09", AppSettings.OrgName + " " + AppSettings.OrgAddressLine1.BuildAddressForDisplay(AppSettings.OrgAddressLine2,
            AppSettings.OrgCity, AppSettings.OrgState, AppSettings.OrgZip));
        PdfFieldMapping.Add("f1_10", employee.DateOfHire.HasValue ? employee.DateOfHire.GetValueOrDefault().ToString("MM/dd/yyyy") : string.Empty);
        PdfFieldMapping.Add("f1_11", AppSettings.OrgEmployerIdNumber.ToEin());
        if (isNew)
        {
            return;
        }

        // Marital status here uses S or H for the first box, M for the second and P for the third;
        // any other code leaves all three false.
        PdfFieldMapping.Add("c1_1[0]", employee.MaritalStatus == "S" || employee.MaritalStatus == "H");
        PdfFieldMapping.Add("c1_1[1]", (employee.MaritalStatus == "M"));
        PdfFieldMapping.Add("c1_1[2]", (employee.MaritalStatus == "P"));
        PdfFieldMapping.Add("f1_06", fed.Param1.GetValueOrDefault().ToString("N0"));
        PdfFieldMapping.Add("f1_07", fed.Param2.GetValueOrDefault().ToString("C"));
        // Always written as empty on saved forms.
        PdfFieldMapping.Add("f1_08", string.Empty);
    }
    /// <summary>
    /// Federal layout for 2020–2021 templates. Saved forms write the four amount fields as fixed
    /// two-decimal numbers; new forms write a single space into each and clear the c1_2 box.
    /// </summary>
    private void Build2020W4Dictionary(PrFile employee, PrDeds fed, bool isNew)
    {
        PdfFieldMapping.Clear();
        PdfFieldMapping.Add("f1_01", employee.FirstName + " " + employee.MI);
        PdfFieldMapping.Add("f1_02", employee.LastName);
        PdfFieldMapping.Add("f1_03", employee.Address1 + " " + employee.Address2);
        PdfFieldMapping.Add("f1_04", employee.City + ", " + employee.State + " " + employee.ZipCode);
        PdfFieldMapping.Add("f1_05", employee.SSN);
        PdfFieldMapping.Add("f1_13", AppSettings.OrgName + " " + AppSettings.OrgAddressLine1.BuildAddressForDisplay(AppSettings.OrgAddressLine2,
            AppSettings.OrgCity, AppSettings.OrgState, AppSettings.OrgZip));
        PdfFieldMapping.Add("f1_14", employee.DateOfHire.HasValue ? employee.DateOfHire.GetValueOrDefault().ToString("MM/dd/yyyy") : string.Empty);
        PdfFieldMapping.Add("f1_15", AppSettings.OrgEmployerIdNumber.ToEin());

        if (!isNew)
        {
            // The Param-to-field order is not sequential: Param1 goes to f1_08, Param5 to f1_09,
            // Param3 to f1_10 and Param2 to f1_11. "F2" gives, for example, 2000 as "2000.00" with
            // no group separator.
            PdfFieldMapping.Add("f1_08", fed.Param1.GetValueOrDefault().ToString("F2"));
            PdfFieldMapping.Add("f1_09", fed.Param5.GetValueOrDefault().ToString("F2"));
            PdfFieldMapping.Add("f1_10", fed.Param3.GetValueOrDefault().ToString("F2"));
            PdfFieldMapping.Add("f1_11", fed.Param2.GetValueOrDefault().ToString("F2"));
            // Each status has its own box here (S, M, H), unlike the 2019 layout where S and H
            // shared one.
            PdfFieldMapping.Add("c1_1[0]", employee.MaritalStatus == "S");
            PdfFieldMapping.Add("c1_1[1]", employee.MaritalStatus == "M");
            PdfFieldMapping.Add("c1_1[2]", employee.MaritalStatus == "H");
            // A null W42CChecked counts as false.
            PdfFieldMapping.Add("c1_2", employee.W42CChecked.GetValueOrDefault());
        }
        else
        {
            PdfFieldMapping.Add("c1_2", false);
            PdfFieldMapping.Add("f1_08", " ");
            PdfFieldMapping.Add("f1_09", " ");
            PdfFieldMapping.Add("f1_10", " ");
            PdfFieldMapping.Add("f1_11", " ");
        }
    }
    /// <summary>
    /// Federal layout for 2022–2025 templates: identical data to the 2020 layout, but the amount
    /// fields shift up by one to f1_09–f1_12.
    /// </summary>
    private void Build2022W4Dictionary(PrFile employee, PrDeds fed, bool isNew)
    {
        PdfFieldMapping.Clear();
        PdfFieldMapping.Add("f1_01", employee.FirstName + " " + employee.MI);
        PdfFieldMapping.Add("f1_02", employee.LastName);
        PdfFieldMapping.Add("f1_03", employee.Address1 + " " + employee.Address2);
        PdfFieldMapping.Add("f1_04", employee.City + ", " + employee.State + " " + employee.ZipCode);
        PdfFieldMapping.Add("f1_05", employee.SSN);
        PdfFieldMapping.Add("f1_13", AppSettings.OrgName + " " + AppSettings.OrgAddressLine1.BuildAddressForDisplay(AppSettings.OrgAddressLine2,
            AppSettings.OrgCity, AppSettings.OrgState, AppSettings.OrgZip));
        PdfFieldMapping.Add("f1_14", employee.DateOfHire.HasValue ? employee.DateOfHire.GetValueOrDefault().ToString("MM/dd/yyyy") : string.Empty);
        PdfFieldMapping.Add("f1_15", AppSettings.OrgEmployerIdNumber.ToEin());

        if (!isNew)
        {
            // Same non-sequential order: Param1, Param5, Param3 and Param2 go to f1_09 through
            // f1_12.
            PdfFieldMapping.Add("f1_09", fed.Param1.GetValueOrDefault().ToString("F2"));
            PdfFieldMapping.Add("f1_10", fed.Param5.GetValueOrDefault().ToString("F2"));
            PdfFieldMapping.Add("f1_11", fed.Param3.GetValueOrDefault().ToString("F2"));
            PdfFieldMapping.Add("f1_12", fed.Param2.GetValueOrDefault().ToString("F2"));
            PdfFieldMapping.Add("c1_1[0]", employee.MaritalStatus == "S");
            PdfFieldMapping.Add("c1_1[1]", employee.MaritalStatus == "M");
            PdfFieldMapping.Add("c1_1[2]", employee.MaritalStatus == "H");
            PdfFieldMapping.Add("c1_2", employee.W42CChecked.GetValueOrDefault());
        }
        else
        {
            // New forms clear c1_2 and put a single space in each amount field.
            PdfFieldMapping.Add("c1_2", false);
            PdfFieldMapping.Add("f1_09", " ");
            PdfFieldMapping.Add("f1_10", " ");
            PdfFieldMapping.Add("f1_11", " ");
            PdfFieldMapping.Add("f1_12", " ");
        }
    }

    /// <summary>
    /// Federal layout for 2026 and later templates: employer fields move to f1_12–f1_14, amounts
    /// sit in f1_08–f1_11, and exempt status is a checkbox rather than the drawn banner.
    /// </summary>
    private void Build2026W4Dictionary(PrFile employee, PrDeds fed, bool isNew)
    {
        PdfFieldMapping.Clear();
        PdfFieldMapping.Add("f1_01", employee.FirstName + " " + employee.MI);
        PdfFieldMapping.Add("f1_02", employee.LastName);
        PdfFieldMapping.Add("f1_03", employee.Address1 + " " + employee.Address2);
        PdfFieldMapping.Add("f1_04", employee.City + ", " + employee.State + " " + employee.ZipCode);
        PdfFieldMapping.Add("f1_05", employee.SSN);
        PdfFieldMapping.Add("f1_12", AppSettings.OrgName + " " + AppSettings.OrgAddressLine1.BuildAddressForDisplay(AppSettings.OrgAddressLine2,
            AppSettings.OrgCity, AppSettings.OrgState, AppSettings.OrgZip));
        PdfFieldMapping.Add("f1_13", employee.DateOfHire.HasValue ? employee.DateOfHire.GetValueOrDefault().ToString("MM/dd/yyyy") : string.Empty);
        PdfFieldMapping.Add("f1_14", AppSettings.OrgEmployerIdNumber.ToEin());

        if (!isNew)
        {
            // Param1, Param5, Param3 and Param2 fill f1_08 through f1_11 in that order, each with
            // two decimals.
            PdfFieldMapping.Add("f1_08", fed.Param1.GetValueOrDefault().ToString("F2"));
            PdfFieldMapping.Add("f1_09", fed.Param5.GetValueOrDefault().ToString("F2"));
            PdfFieldMapping.Add("f1_10", fed.Param3.GetValueOrDefault().ToString("F2"));
            PdfFieldMapping.Add("f1_11", fed.Param2.GetValueOrDefault().ToString("F2"));
            PdfFieldMapping.Add("c1_1[0]", employee.MaritalStatus == "S");
            PdfFieldMapping.Add("c1_1[1]", employee.MaritalStatus == "M");
            PdfFieldMapping.Add("c1_1[2]", employee.MaritalStatus == "H");
            PdfFieldMapping.Add("c1_2", employee.W42CChecked.GetValueOrDefault());
            // Unlike the banner check in CreateFederalW4Form, this comparison ignores case, so
            // "EXEMPT" also ticks c1_3.
            PdfFieldMapping.Add("c1_3", string.Equals(fed.SParam1, "Exempt", StringComparison.OrdinalIgnoreCase));
        }
        else
        {
            PdfFieldMapping.Add("c1_2", false);
            PdfFieldMapping.Add("f1_08", " ");
            PdfFieldMapping.Add("f1_09", " ");
            PdfFieldMapping.Add("f1_10", " ");
            PdfFieldMapping.Add("f1_11", " ");
        }
    }

    /// <summary>
    /// Layout for local form "A", the only local form CreateLocalW4Form builds. Saved forms tick at
    /// most one percentage box and the residency boxes; new forms set every checkbox false and
    /// blank the text fields.
    /// </summary>
    private void BuildLocalW4ADictionary(PrFile employee, PrDeds cityDeduct, bool isNew)
    {
        PdfFieldMapping.Clear();
        // With no middle initial the name is "First Last"; with one it is "First, M Last".
        PdfFieldMapping.Add("Fullname", employee.FirstName + (string.IsNullOrEmpty(employee.MI) ? " " : ", " + employee.MI + " ") + employee.LastName);
        PdfFieldMapping.Add("Home Address", employee.Address1 + " " + employee.Address2);
        PdfFieldMapping.Add("City", employee.City);
        PdfFieldMapping.Add("State", employee.State);
        PdfFieldMapping.Add("Zipcode", employee.ZipCode);
        PdfFieldMapping.Add("Social Security No", employee.SSN);
        PdfFieldMapping.Add("EmployeeID", employee.EmpNbr);
        if (!isNew)
        {
            PdfFieldMapping.Add("Exemptions", cityDeduct.Param1.GetValueOrDefault().ToString("N0"));
            // Param2 is matched against exact decimal values; 0.25, 0.40, 0.60, 0.80 and 1.00 each
            // tick one box. Decimal equality ignores trailing zeros, so 0.4 also matches 0.40. A
            // null or any other value ticks none.
            switch (cityDeduct.Param2)
            {
                case 0.25M:
                    PdfFieldMapping.Add("Percent25", true);
                    break;
                case 0.40M:
                    PdfFieldMapping.Add("Percent40", true);
                    break;
                case 0.60M:
                    PdfFieldMapping.Add("Percent60", true);
                    break;
                case 0.80M:
                    PdfFieldMapping.Add("Percent80", true);
                    break;
                case 1.00M:
                    PdfFieldMapping.Add("Percent100", true);
                    break;
            }
            PdfFieldMapping.Add("Additional Amount", cityDeduct.Param3.GetValueOrDefault().ToString("C"));
            // Matching is case-sensitive on "resident" and "noresident"; any other value,
            // including null, sets both boxes false.
            switch (cityDeduct.SParam2)
            {
                case "resident":
                    PdfFieldMapping.Add("Resident", true);
                    PdfFieldMapping.Add("NonResident", false);
                    break;
                case "noresident":
                    PdfFieldMapping.Add("Resident", false);
                    PdfFieldMapping.Add("NonResident", true);
                    break;
                default:
                    PdfFieldMapping.Add("Resident", false);
                    PdfFieldMapping.Add("NonResident", false);
                    break;
            }

            // Null DeductionInfo gives a null value here rather than an exception.
            PdfFieldMapping.Add("City1", cityDeduct.DeductionInfo?.PRSParam1Title);
        }
        else
        {
            // Every box, including the second group of percentage boxes, is explicitly unchecked,
            // and text fields get a single space.
            PdfFieldMapping.Add("Resident", false);
            PdfFieldMapping.Add("NonResident", false);
            PdfFieldMapping.Add("Exemptions", " ");
            PdfFieldMapping.Add("Additional Amount", " ");
            PdfFieldMapping.Add("Date", " ");
            PdfFieldMapping.Add("City1", " ");
            PdfFieldMapping.Add("City2", " ");
            PdfFieldMapping.Add("Percent25", false);
            PdfFieldMapping.Add("Percent40", false);
            PdfFieldMapping.Add("Percent60", false);
            PdfFieldMapping.Add("Percent80", false);
            PdfFieldMapping.Add("Percent100", false);
            PdfFieldMapping.Add("Percent225", false);
            PdfFieldMapping.Add("Percent240", false);
            PdfFieldMapping.Add("Percent260", false);
            PdfFieldMapping.Add("Percent280", false);
            PdfFieldMapping.Add("Percent2100", false);
        }
    }
}
