/*
 * Rebuilds a loaded combo-box field as a new PdfComboBoxField on a given page, copying its
 * appearance and behaviour settings so that its item list can be filled again. A tooltip of the
 * form "query;text" is split so that the first part becomes the SQL for the picklist and the
 * second becomes the visible tooltip. LoadPicklistItems runs that query through a WahooTable of
 * CogPdfComboItem rows and adds one list item per row. Add then puts the rebuilt field into a form
 * field collection.
 */
using Syncfusion.Pdf;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using WahooORM;

namespace WelraBex.Common.Pdf;

/// <summary>
/// copy of a Combobox PdfLoadedComboBoxField
/// to allow working with a PdfComboBoxField field
/// </summary>
public class CogPdfComboBox
{
    private PdfComboBoxField CogCombo { get; }

    /// <summary>
    /// Stays empty unless the tooltip splits into exactly two parts, and in that case
    /// LoadPicklistItems leaves the list empty.
    /// </summary>
    private string SqlStatement { get; } = string.Empty;

    public CogPdfComboBox(PdfLoadedComboBoxField orig, PdfPageBase page)
    {
        CogCombo = new PdfComboBoxField(page, orig.Name)
        {
            MappingName = orig.MappingName,
            Export = orig.Export,
            ReadOnly = orig.ReadOnly,
            Required = orig.Required,
            Flatten = orig.Flatten,
            DisableAutoFormat = orig.DisableAutoFormat,
            Editable = orig.Editable,
            Font = orig.Font,
            BorderWidth = orig.BorderWidth,
            BorderColor = orig.BorderColor,
            BorderStyle = orig.BorderStyle,
            Visibility = orig.Visibility,
            Bounds = orig.Bounds
        };
        if (string.IsNullOrEmpty(orig.ToolTip)) return;
        CogCombo.ToolTip = orig.ToolTip;
        string[] parts = orig.ToolTip.Split(';');
        // A tooltip with no semicolon, or with more than one, is kept whole and no query is
        // stored; for example "select ...;Pick one" gives the query "select ..." and the tooltip
        // "Pick one".
        if (parts.Length != 2) return;
        CogCombo.ToolTip = parts[1];
        SqlStatement = parts[0];
    }

    public void Add(ref PdfLoadedFormFieldCollection fields)
    {
        fields.Add(CogCombo);
    }

    public async Task LoadPicklistItems(ISqlInterfaceCalls wahooConnection)
    {
        try
        {
            CogCombo.Items.Clear();
            if (string.IsNullOrEmpty(SqlStatement)) return;
            var itemtable = new WahooTable<CogPdfComboItem>() { PortalInterfaceCalls = wahooConnection };
            if (await itemtable.PrepareReadAsync(SqlStatement, "noSql", 0))
            {
                await itemtable.ReadAllAsync();
            }
            foreach (var rec in itemtable.Rows)
            {
                var cItem = new PdfListFieldItem(rec.DisplayString, rec.ItemValue);
                CogCombo.Items.Add(cItem);
            }
        }
        catch
        {
            // A failure while reading or adding items leaves the combo with no items rather than a
            // partial list.
            CogCombo.Items.Clear();
        }
    }
}
