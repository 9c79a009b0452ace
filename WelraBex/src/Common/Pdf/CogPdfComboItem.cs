/*
 * Row shape for picklist queries: display text and stored value.
 */
using WahooORM;

namespace WelraBex.Common.Pdf;

public class CogPdfComboItem : WahooRecord
{
    public string DisplayString { get; set; }

    public string ItemValue { get; set; }
}
