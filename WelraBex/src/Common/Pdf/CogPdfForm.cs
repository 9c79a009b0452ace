using System.IO;
using Galteza.Data.Tables;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using WahooORM;

namespace WelraBex.Common.Pdf;

/// <summary>
/// Base class for all forms supported by this library.
/// Subclasses must override FormatPdfText to supply their typed data.
/// </summary>
public abstract class CogPdfForm : ICogEditablePdf
{
    /// <summary>
    /// Override in subclass to populate pdfDict with typed data.
    /// </summary>
    public abstract void FormatPdfText<T>(T pdfData, ref CogPdfFieldContainer pdfDict);

    /// <summary>
    /// Populate the pdfData and output file name based on wahooconnection and sourceFile name.
    /// </summary>
    /// <param name="pdfData">a data object of the type required by the type of form to be generated</param>
    /// <param name="filename">desired output file path</param>
    /// <param name="watermark">whether to add a watermark</param>
    /// <param name="wahooconnection">the SQL interface connection</param>
    /// <param name="sourceFile">source file path for the template</param>
    /// <param name="completed">whether to flatten the form to prevent changes</param>
    public async Task<bool> CreatePdfFile<T>(T pdfData, string filename, bool watermark, ISqlInterfaceCalls wahooconnection, string sourceFile, bool completed)
    {
        // Step 1: Create the unflattened PDF
        var prepdfdoc = await CreatePdfFile(pdfData, wahooconnection, sourceFile);
        if (prepdfdoc == null) return false;
        prepdfdoc.Save(filename);
        prepdfdoc.Close(true);

        if (!completed) return true;

        // Flatten the saved PDF before watermarking.
        using var prestream = new MemoryStream();
        var flattenDoc = new PdfLoadedDocument(filename);
        flattenDoc.Form.Flatten = true;
        flattenDoc.Save(prestream);
        flattenDoc.Close();
        flattenDoc.Dispose();

        var loaded = new PdfLoadedDocument(prestream);

        if (watermark)
        {
            PdfFormatHelpers.AddWatermark(loaded);
        }

        // Final flatten pass with the watermark already in place.
        loaded.Form.Flatten = true;
        loaded.Save(filename);
        loaded.Close(true);
        loaded.Dispose();
        return true;
    }

    /// <summary>
    /// Create the initial PDF from a data object.
    /// </summary>
    private async Task<PdfLoadedDocument> CreatePdfFile<T>(T pdfData, ISqlInterfaceCalls wahooconnection, string sourceFile)
    {
        if (pdfData == null) return null;
        try
        {
            var prepdfdoc = new PdfLoadedDocument(sourceFile);
            PdfLoadedForm formLoaded = prepdfdoc.Form;
            PdfLoadedFormFieldCollection fieldCollection = formLoaded.Fields;

            // Replace any ComboBoxFields with PdfComboBoxFields
            List<CogPdfComboBox> cbitems = new();
            for (int i = 0; i < fieldCollection.Count; i++)
            {
                if (fieldCollection[i].GetType() == typeof(PdfLoadedComboBoxField))
                {
                    var newcb = new CogPdfComboBox((PdfLoadedComboBoxField)fieldCollection[i], prepdfdoc.Pages[0]);
                    await newcb.LoadPicklistItems(wahooconnection);
                    cbitems.Add(newcb);
                    fieldCollection.Remove(fieldCollection[i]);
                    i--;
                }
            }
            foreach (var c in cbitems)
                c.Add(ref fieldCollection);

            // Replace PDF image with the company graphic
            var graphicsTable = new WahooTable<Graphics>() { PortalInterfaceCalls = wahooconnection };
            if (await graphicsTable.PrepareReadAsync("select TOP(1) * from graphics where ImageCategory=2000", "noSql", 0))
            {
                await graphicsTable.ReadAllAsync();
            }
            if (graphicsTable.Rows.Count > 0)
            {
                byte[] imgarray = graphicsTable.Rows[0].Graphic;
                using var imgstream = imgarray == null ? new MemoryStream() : new MemoryStream(imgarray);
                var img = new PdfBitmap(imgstream);
                prepdfdoc.Pages[0].ReplaceImage(0, img);
                imgstream.Close();
            }

            // Reload with memory optimisation so fields are re-indexed
            var newstream = new MemoryStream();
            prepdfdoc.Save(newstream);
            newstream.Position = 0;
            var loaded = new PdfLoadedDocument(newstream) { EnableMemoryOptimization = true };
            PdfLoadedForm currentForm = loaded.Form;
            PdfLoadedFormFieldCollection currentFieldCollection = currentForm.Fields;

            // Apply data to fields via FormatPdfText
            var pdfcontainer = new CogPdfFieldContainer(currentForm);
            FormatPdfText(pdfData, ref pdfcontainer);

            for (int i = 0; i < currentFieldCollection.Count; i++)
            {
                bool savelock = false;
                if (currentFieldCollection[i].ReadOnly)
                {
                    currentFieldCollection[i].ReadOnly = false;
                    savelock = true;
                }
                pdfcontainer.PdfDict.TryGetValue(currentFieldCollection[i].Name, out var element);
                if (element == null)
                {
                    if (savelock) currentFieldCollection[i].ReadOnly = true;
                    continue;
                }
                switch (currentFieldCollection[i].GetType().Name)
                {
                    case "PdfLoadedCheckBoxField":
                        ((PdfLoadedCheckBoxField)currentFieldCollection[i]).Checked = element.FieldText == "true";
                        break;
                    case "PdfLoadedTextBoxField":
                        ((PdfLoadedTextBoxField)currentFieldCollection[i]).Text = element.FieldText;
                        break;
                    case "PdfLoadedComboBoxField":
                        if (string.IsNullOrEmpty(element.FieldText)) continue;
                        ((PdfLoadedComboBoxField)currentFieldCollection[i]).SelectedValue = element.FieldText;
                        break;
                }
                if (savelock) currentFieldCollection[i].ReadOnly = true;
            }
            // newstream backs the returned document and must stay open until the caller closes it
            return loaded;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
