/*
 * Indexes a loaded form's fields by name. Each field is wrapped in a CogPdfFormFieldElement built
 * from its concrete field type, and the wrapper records the field's position in the form's field
 * collection.
 */
using Syncfusion.Pdf.Parsing;

namespace WelraBex.Common.Pdf;
using Syncfusion.Pdf;

/// <summary>
/// Container for PDF Form Fields read into the PdfFormFieldElements
/// </summary>
public class CogPdfFieldContainer
{
    public Dictionary<string, CogPdfFormFieldElement> PdfDict { get; set; }

    public CogPdfFieldContainer(PdfLoadedForm form)
    {
        PdfDict = new Dictionary<string, CogPdfFormFieldElement>();
        for (int i = 0; i < form.Fields.Count; i++)
        {
            var currField = form.Fields[i];
            if (currField == null) continue;
            CogPdfFormFieldElement element;
            // The match is on the exact runtime type name, so any other type, including a subtype,
            // takes the generic constructor and gets nothing to draw.
            switch (currField.GetType().Name)
            {
                case nameof(PdfLoadedTextBoxField):
                    element = new CogPdfFormFieldElement((PdfLoadedTextBoxField)currField);
                    break;
                case nameof(PdfLoadedCheckBoxField):
                    element = new CogPdfFormFieldElement((PdfLoadedCheckBoxField)currField);
                    break;
                case nameof(PdfLoadedComboBoxField):
                    element = new CogPdfFormFieldElement((PdfLoadedComboBoxField)currField);
                    break;
                default:
                    element = new CogPdfFormFieldElement((PdfLoadedField)currField);
                    break;
            }
            element.FieldIndex = i;
            // Dictionary.Add throws on a duplicate name, so two fields sharing a name stop
            // construction of the whole container.
            PdfDict.Add(element.Name, element);
        }
    }
}
