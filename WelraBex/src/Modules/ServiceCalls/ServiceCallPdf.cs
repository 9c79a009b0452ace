/*
 * Fills a service-call PDF form from a ServiceCallsView and reads edited values back from such a
 * form. For writing, ServiceCallCreatePdfFile hands the record, template name and a completed flag
 * to the base CogPdfForm. The FormatPdfText override forwards ServiceCallsView data to
 * FormatDictionaryText, which sets the text of each form field. For reading, the file is opened on
 * a separate task, and only the call number, notes, completed-by and completed date are copied
 * into a new view object. Read errors are reported in Description rather than thrown.
 */
using System.Collections.Generic;
using System.IO;
using Galteza.Data.Tables;
using WelraBex.Common.Pdf;
using Syncfusion.Pdf.Parsing;
using WahooORM;

namespace WelraBex.Modules.ServiceCalls;

public class ServiceCallPdf: CogPdfForm
{
    /// <summary>
    /// Sets PrintText and FieldText for every field in the container from the service call;
    /// FieldText matches PrintText except for CompletedBy.
    /// </summary>
    private static void FormatDictionaryText(ServiceCallsView serviceCall, ref CogPdfFieldContainer cogpdfDict)
    {
        foreach (var pair in cogpdfDict.PdfDict)
        {
            // Every field is cleared first, so a key with no case, or a case whose source value is
            // null, ends up empty and does not keep earlier text.
            pair.Value.PrintText = string.Empty;
            pair.Value.FieldText = string.Empty;
            switch (pair.Key)
            {
                // Keys must match the form's field names exactly as written; literal keys such as
                // Catagory are fixed, while nameof keys follow the ServiceCallsView property
                // names.
                case "CallNumber":
                    pair.Value.PrintText = serviceCall.ServiceCallId.ToString();
                    pair.Value.FieldText = pair.Value.PrintText;
                    break;
                case "AssignedTo":
                    if (serviceCall.AssignedToWorkerId != null)
                    {
                        pair.Value.PrintText = PdfFormatHelpers.FormatPersonName(serviceCall.AssignedToWorkersFirstName, serviceCall.AssignedToWorkersLastName);
                        pair.Value.FieldText = pair.Value.PrintText;
                    }
                    break;
                case "Reply":
                    // A null ReplyRequested counts as false, so this field always holds "true" or
                    // "false".
                    pair.Value.PrintText = serviceCall.ReplyRequested.GetValueOrDefault(false) ? "true" : "false";
                    pair.Value.FieldText = pair.Value.PrintText;
                    break;
                case nameof(ServiceCallsView.Notes):
                    pair.Value.PrintText = serviceCall.Notes;
                    pair.Value.FieldText = pair.Value.PrintText;
                    break;
                case nameof(ServiceCallsView.Description):
                    pair.Value.PrintText = serviceCall.Description;
                    pair.Value.FieldText = pair.Value.PrintText;
                    break;
                case nameof(ServiceCallsView.CompletedBy):
                    if(serviceCall.CompletedBy != null)
                    {
                        pair.Value.PrintText = PdfFormatHelpers.FormatPersonName(serviceCall.CompletedByWorkersFirstName, serviceCall.CompletedByWorkersLastName);
                        // The form shows the worker's name but stores the numeric id as field
                        // text, which ServiceCallReadPdfAsync reads back from the combo box's
                        // SelectedValue.
                        pair.Value.FieldText = serviceCall.CompletedBy.GetValueOrDefault().ToString();
                    }
                    break;
                case nameof(ServiceCallsView.Priority):
                    if (serviceCall.Priority != null)
                    {
                        // Codes 0, 1 and 2 map to High, Medium and Low; any other non-null value
                        // prints Invalid Priority, and null leaves the field empty.
                        pair.Value.PrintText = serviceCall.Priority switch
                        {
                            0 => "High",
                            1 => "Medium",
                            2 => "Low",
                            _ => "Invalid Priority"
                        };
                        pair.Value.FieldText = pair.Value.PrintText;
                    }
                    break;
                case "Catagory":
                    // Non-empty category names are joined with ", "; for example, names A and C
                    // with an empty second name give "A, C".
                    var categories = string.Empty;
                    if (!string.IsNullOrEmpty(serviceCall.Category1CategoriesName)) categories += serviceCall.Category1CategoriesName;
                    if (!string.IsNullOrEmpty(serviceCall.Category2CategoriesName)) categories += ", " + serviceCall.Category2CategoriesName;
                    if (!string.IsNullOrEmpty(serviceCall.Category3CategoriesName)) categories += ", " + serviceCall.Category3CategoriesName;
                    pair.Value.PrintText = categories;
                    pair.Value.FieldText = pair.Value.PrintText;
                    break;
                case nameof(ServiceCallsView.Status):
                    if (serviceCall.Status != null)
                    {
                        pair.Value.PrintText = serviceCall.Status switch
                        {
                            0 => "Open",
                            1 => "Completed",
                            _ => "Invalid Status"
                        };
                        pair.Value.FieldText = pair.Value.PrintText;
                    }
                    break;
                case "Logged":
                    // A null CreateDate prints as 01/01/0001, and the result reads "<creator> On
                    // <date> Via <source>".
                    var logged = $"{serviceCall.CreateByName} On {serviceCall.CreateDate.GetValueOrDefault():MM/dd/yyyy}";
                    var source = "Invalid Source";
                    // Source 1 gives "Via Email", while a null or unmapped source keeps "Via
                    // Invalid Source".
                    if (serviceCall.Source != null)
                    {
                        source = serviceCall.Source switch
                        {
                            0 => "Phone",
                            1 => "Email",
                            2 => "In Person",
                            3 => "Fax",
                            _ => source
                        };
                    }
                    logged = $"{logged} Via {source}";
                    pair.Value.PrintText = logged;
                    pair.Value.FieldText = pair.Value.PrintText;
                    break;
                case "UBAccount":
                    pair.Value.PrintText = serviceCall.AccountNumber;
                    pair.Value.FieldText = pair.Value.PrintText;
                    break;
                case "Contact":
                    var contact = serviceCall.ContactName;
                    // Phone and email are appended only when present; a name with only a phone
                    // gives "<name> Ph# <phone>".
                    if (!string.IsNullOrEmpty(serviceCall.ContactPhone)) contact += " Ph# " + serviceCall.ContactPhone;
                    if (!string.IsNullOrEmpty(serviceCall.ContactEmail)) contact += " Email " + serviceCall.ContactEmail;
                    pair.Value.PrintText = contact;
                    pair.Value.FieldText = pair.Value.PrintText;
                    break;
                case nameof(ServiceCallsView.CompletedDate):
                    // The date is printed in 12-hour form with AM/PM; a null date leaves both
                    // texts empty, because FieldText copies the cleared PrintText.
                    if (serviceCall.CompletedDate != null)pair.Value.PrintText = serviceCall.CompletedDate.GetValueOrDefault().ToString("MM/dd/yyyy hh:mm tt");
                    pair.Value.FieldText = pair.Value.PrintText;
                    break;
            }
        }
    }

    /// <summary>
    /// Returns null when the file does not exist. Otherwise it returns a view whose ServiceCallId
    /// stays 0 if the form had no call number or reading failed, with the reason placed in
    /// Description.
    /// </summary>
    public static async Task<ServiceCallsView> ServiceCallReadPdfAsync(string filename)
    {
        if (!File.Exists(filename)) return null!;
        var serviceCall = new ServiceCallsView { ServiceCallId = 0 };
        // Parsing runs on a separate task, and the lambda writes into the captured serviceCall,
        // which is returned after the task completes.
        await Task.Factory.StartNew(() =>
        {
            try
            {
                using Stream pdfStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                var pdfdoc = new PdfLoadedDocument(pdfStream);
                // A PDF with no form is reported through Description, and its id stays 0.
                if (pdfdoc.Form == null)
                {
                    serviceCall.Description = $"Pdf file {filename} does not have any data.";
                    return;
                }
                var loadedFormWithFields = pdfdoc.Form.Fields;
                if (loadedFormWithFields != null)
                    for (var i = 0; i < loadedFormWithFields.Count; i++)
                        switch (loadedFormWithFields[i].Name)
                        {
                            case "CallNumber":
                            {
                                var value = (loadedFormWithFields[i] as PdfLoadedTextBoxField)?.Text;
                                // A missing text, or a field of another type where the as-cast
                                // yields null, skips to the next field and keeps the default
                                // value.
                                if (string.IsNullOrEmpty(value))continue;
                                // Non-numeric text makes Convert.ToInt32 throw, and the catch
                                // turns this into id 0 with the exception message in Description.
                                serviceCall.ServiceCallId = Convert.ToInt32(value);
                                break;
                            }
                            case nameof(ServiceCallsView.Notes):
                            {
                                var value = (loadedFormWithFields[i] as PdfLoadedTextBoxField)?.Text;
                                if (string.IsNullOrEmpty(value))continue;
                                serviceCall.Notes = value;
                                break;
                            }
                            case nameof(ServiceCallsView.CompletedBy):
                            {
                                var value = (loadedFormWithFields[i] as PdfLoadedComboBoxField)?.SelectedValue;
                                if (string.IsNullOrEmpty(value))continue;
                                serviceCall.CompletedBy = Convert.ToInt32(value);
                                break;
                            }
                            case nameof(ServiceCallsView.CompletedDate):
                            {
                                var value = (loadedFormWithFields[i] as PdfLoadedTextBoxField)?.Text;
                                // Convert.ToDateTime parses the text using the current culture.
                                if (!string.IsNullOrEmpty(value))serviceCall.CompletedDate = Convert.ToDateTime(value);
                                break;
                            }
                        }
                // The document is closed and disposed only on the success path.
                pdfdoc.Close(true);
                pdfdoc.Dispose();
                pdfStream.Close();
            }
            catch (Exception ex)
            {
                // Any failure resets the id to 0, even after some fields were already copied; the
                // other copied values are kept.
                serviceCall.ServiceCallId = 0;
                serviceCall.Description = ex.Message;
            }
        });
        return serviceCall;
    }

    public static async Task<bool> ServiceCallCreatePdfFile(string filename, ServiceCallsView serviceCall, bool watermark, ISqlInterfaceCalls wahooconnection)
    {
        var pdf = new ServiceCallPdf();
        // A Status of 1 (Completed) sets the last argument of the base CreatePdfFile, and a null
        // status counts as not completed.
        return await pdf.CreatePdfFile(serviceCall, filename, watermark, wahooconnection, "servicecall.pdf", serviceCall.Status.GetValueOrDefault() == 1);
    }

    public override void FormatPdfText<T>(T pdfData, ref CogPdfFieldContainer pdfDict)
    {
        // Data of any other type leaves the container unchanged.
        if (pdfData is ServiceCallsView serviceCall)
        {
            FormatDictionaryText(serviceCall, ref pdfDict);
        }
    }
}
