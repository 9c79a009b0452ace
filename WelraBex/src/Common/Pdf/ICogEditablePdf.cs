using WahooORM;

namespace WelraBex.Common.Pdf;

/// <summary>
/// A fillable PDF form: its fields are filled from a data object and the result is written to a
/// file, optionally watermarked and flattened.
/// </summary>
public interface ICogEditablePdf
{
    void FormatPdfText<T>(T pdfData, ref CogPdfFieldContainer pdfDict);

    Task<bool> CreatePdfFile<T>(T pdfData, string filename, bool watermark, ISqlInterfaceCalls wahooconnection, string sourceFile, bool completed);
}
