/*
 * Plain result holder for a document operation; FileId starts at -1, every other field at null or
 * false.
 */
using Syncfusion.Pdf.Parsing;

using System.Windows.Media.Imaging;

namespace CogDocumentManager;

public class DocumentManagerResults
{
    public PdfLoadedDocument? LoadedDocument;
    public BitmapImage? PreviewImage;
    public bool DocumentCopied;
    public bool FileDeleted;
    public string? DisplayTitle;
    public int FileId = -1;
}
